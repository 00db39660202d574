/*
 * Holds a list spider for one property site and the detail page extractor it uses. The spider
 * builds a search URL from the key's keyword, pages through the results by appending or
 * incrementing a pageno query value, and keeps table rows whose cell text parses as a time. For
 * each kept row, GetInfo runs Sf0797SpiderForBrowser.GetData and copies the result into the
 * RemindHouseInfo. The extractor decides rent or sell from the breadcrumb and reads most fields
 * from the housemain block. It reads description, images and several other fields only when
 * IsBrowser is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Openlab.Utils.Html;
using HouseClient;
using HtmlElement = Openlab.Utils.Html.HtmlElement;
namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// Spider for one property site's rent and sell list pages. Both page types are parsed the same
    /// way, and the detail pages are read by Sf0797SpiderForBrowser.
    /// </summary>
    public class WlmqfSpider:Spider
    {
        public WlmqfSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            _encode = Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            // RootUrl is the same for both types; relative row links are resolved against it.
            listpager.RootUrl = "http://www.wlmqf.com";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    { listpager.ListPageStartUrl = "http://www.wlmqf.com/rentsearch.asp?dlwz={0}&type1=p"; };
                    break;
                case SpiderType.Sell:
                    { listpager.ListPageStartUrl = "http://www.wlmqf.com/outsearch.asp?dlwz={0}&type1=p"; };
                    break;
            }
            // The {0} placeholder is filled only when a start URL was set, with the keyword
            // URL-encoded in GB2312. A null keyword encodes to null, which string.Format writes as
            // an empty value.
            if (!string.IsNullOrEmpty(listpager.ListPageStartUrl))
            {
                listpager.ListPageStartUrl = string.Format(listpager.ListPageStartUrl, System.Web.HttpUtility.UrlEncode(listpager.Key.Keyword, _encode));
            }
        }
        /// <summary>
        /// The first page has no pageno parameter, so page 2 is made by appending one. Later pages
        /// replace 1 with 2, 2 with 3 and 3 with 4, and a URL at any other pageno yields an empty
        /// string.
        /// </summary>
        protected override string GetNextPageUrl(Listpager listpager)
        {
            string url = string.Empty;
            if (FFHelper.ContainsString(listpager.CurrPageUrl, "pageno"))
            {
                if (FFHelper.ContainsString(listpager.CurrPageUrl, "pageno=1"))
                {
                    url = listpager.CurrPageUrl.Replace("pageno=1", "pageno=2");
                }
                else if (FFHelper.ContainsString(listpager.CurrPageUrl, "pageno=2"))
                {
                    url = listpager.CurrPageUrl.Replace("pageno=2", "pageno=3");
                }
                else if (FFHelper.ContainsString(listpager.CurrPageUrl, "pageno=3"))
                {
                    url = listpager.CurrPageUrl.Replace("pageno=3", "pageno=4");
                }
            }
            else
            {
                // Example: rentsearch.asp?dlwz=...&type1=p becomes
                // rentsearch.asp?dlwz=...&type1=p&pageno=2; the & works because the search URLs
                // already carry a query string.
                url = string.Format("{0}&pageno=2", listpager.CurrPageUrl);
            }
            return url;
        }

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    { return this.GetRentResults(listpager); }
                case SpiderType.Sell:
                    { return this.GetSellResults(listpager); }
                default:
                    throw new ArgumentException(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            // 175 only preallocates capacity; it does not limit how many rows are returned.
            List<RemindHouseInfo> results = new List<RemindHouseInfo>(175);
            // A page that reports zero results returns an empty list without searching for the
            // table.
            if (listpager.CurrPageHtmlDoc.HTML.Contains("找到0条"))
            {
                return results;
            }
            HtmlElement tableElement = null;
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.Id, "table", "table14", ref tableElement))
            {
                // Every tr inside table14 is examined; a row without a link or a parsable time
                // drops out.
                foreach (HtmlElement tr in tableElement.GetElementsByTagName("tr"))
                {
                    string href = string.Empty;
                    string title = string.Empty;

                    HtmlElement anchorElement = null;
                    // A row links either through an anchor's href or through an inline
                    // window.open('...') call, and a row with neither is skipped.
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(tr, "a", ref anchorElement))
                    {
                        href = anchorElement.GetAttributeString("href", string.Empty);
                    }
                    else
                    {
                        FFHelper.TrySubString1(tr.HTML, "window.open('", "'", out href);
                    }
                    if (string.IsNullOrEmpty(href)) { continue; }
                    FFHelper.TrySubString1(tr.HTML, "<b>", "</b>", out title);

                    RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                    info.PageURL = FFHelper.GetAbsoluteUrl(href.Trim(),listpager.RootUrl);
                    info.Title = title.Trim();

                    string time = string.Empty;
                    // The time is cut from a td marker up to the next '<', and the text after the
                    // tag's '>' is what TryParseTime receives.
                    if (FFHelper.TrySubString1(tr.HTML, "<td", "<", out time))
                    {
                        if (FFHelper.TrySubString1(time, ">", "", out time))
                        {
                            if (PerDataExtracter.TryParseTime(time, ref info))
                            {
                                results.Add(info);
                            }

                        }
                    }
                }
            }
            return results;
        }
        /// <summary>
        /// Sell pages share the rent layout.
        /// </summary>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            return GetRentResults(listpager);
        }
        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();

            Sf0797SpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }
    }
    /// <summary>
    /// The browser entry points and WlmqfSpider.GetInfo all go through the static GetData below.
    /// </summary>
    public class Sf0797SpiderForBrowser : HouseData
    {
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }

        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }
        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }
        public static void GetData(CollectContext context, HouseData data)
        {
            string category = string.Empty;
            // The type is set only when the breadcrumb block is found. A breadcrumb containing the
            // second-hand label marks Sell, any other breadcrumb marks Rent, and with no
            // breadcrumb DataType keeps its previous value.
            if (FFHelper.TrySubString1(context.Html, "\"g breadcrumb\"", "</div>", out category))
            {
                if (FFHelper.ContainsString(category, "二手房"))
                {
                    data.DataType = HouseDataType.Sell;
                }
                else
                {
                    data.DataType = HouseDataType.Rent;
                }
            }

            string title = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "\"appraise\"", "<", out title))
            {
                if (FFHelper.TrySubString1(title, ">", "", out title))
                {
                    data.Title = FFHelper.ClearHTML(title);
                }

            }

            string dataString = string.Empty;
            FFHelper.TrySubString1(context.Html, "\"housemain\"", "\"block\"", out dataString);

            string price = string.Empty;
            // The two price labels are tried independently, so if a page has both, the second
            // TryParsePrice call runs last.
            if (FFHelper.TrySubString1(dataString, "金：", "</li>", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
            }
            if (FFHelper.TrySubString1(dataString, "价：", "万", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
            }

            string area = string.Empty;
            // Area text ends at the unit's 'M'.
            if (FFHelper.TrySubString1(dataString, "积：", "M", out area))
            {
                PerDataExtracter.TryParseBuildArea(area, ref data);
            }
            string houseType = string.Empty;
            if (FFHelper.TrySubString1(dataString, "型：", "</li>", out houseType))
            {
                PerDataExtracter.TryParseHouseType1(houseType, ref data);
            }
            string houseFloor = string.Empty;
            if (FFHelper.TrySubString1(dataString, "层：", "</li>", out houseFloor))
            {
                // Floor text such as 5(18) becomes 5/18, the form passed to TryParseHouseFloor.
                houseFloor = houseFloor.Replace("(", "/").Replace(")", "");
                PerDataExtracter.TryParseHouseFloor(houseFloor, ref data);
            }

            string navList = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "\"g breadcrumb\"", "</div>", out navList))
            {
                // The breadcrumb is split into its anchor texts, and when there are more than two,
                // the third is taken as Wymc.
                List<string> houseNavList = FFHelper.SplitByHtmlElement(navList, "a");
                if (houseNavList.Count > 2)
                {
                    data.Wymc = houseNavList[2];
                }
            }

            if (FFHelper.TrySubString1(dataString, "小区所属：", "</li>", out navList))
            {
                // Community text that carries a bracketed map link has it removed together with
                // the HTML. Otherwise the text is cut before a full-width '（', so "Name（note）"
                // keeps "Name".
                if (FFHelper.ContainsString(navList, "地图交通"))
                {
                    navList = FFHelper.ClearHtmlAndStrings(navList, "[", "地图交通", "]");
                    data.AreaName = navList;
                }
                else
                {
                    if (FFHelper.ContainsString(navList, "（"))
                    {
                        FFHelper.TrySubString1(navList, "", "（", out navList);
                    }
                    data.AreaName = FFHelper.ClearHTML(navList);
                }

            }

            if (FFHelper.TrySubString1(dataString, "址：", "</li>", out navList))
            {
                data.Address = FFHelper.ClearHTML(navList);
            }

            string contact = string.Empty;
            // The contact-info region is searched twice because the first lookup overwrites
            // contact with the phone text, and the name lookup needs the full region again.
            if (FFHelper.TrySubString1(context.Html, "'contact-info'", "clear", out contact))
            {
                if (FFHelper.TrySubString1(contact, "arial", "</div>", out contact))
                {
                    if (FFHelper.TrySubString1(contact, ">", "", out contact))
                    {
                        data.CustomerData.CustomerTel = FFHelper.ClearHtmlAndStrings(contact, "咨询电话", ":");
                    }
                }

            }

            if (FFHelper.TrySubString1(context.Html, "'contact-info'", "clear", out contact))
            {

                if (FFHelper.TrySubString3(contact, "人:", "</span>", out contact))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(contact);
                }

            }

            if (context.IsBrowser)
            {
                string dataAge = string.Empty;
                if (FFHelper.TrySubString1(dataString, "龄：", "</li>", out dataAge))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(dataAge);
                }
                string houseOri = string.Empty;
                if (FFHelper.TrySubString1(dataString, "向：", "</li>", out houseOri))
                {
                    data.HouseOri = FFHelper.ClearHTML(houseOri);
                }
                string fitmentType = string.Empty;
                if (FFHelper.TrySubString1(dataString, "装修情况：", "</li>", out fitmentType))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitmentType);
                }

                string houseHave = string.Empty;
                if (FFHelper.TrySubString1(dataString, "配套设施：", "</li>", out houseHave))
                {
                    // When the facilities value contains a tag, only the text between the first
                    // '>' and the next '<' is kept before splitting on spaces.
                    if (houseHave.Contains(">"))
                    {
                        FFHelper.TrySubString1(houseHave, ">", "<", out houseHave);
                    }
                    data.RentData.HouseHave.AddRange(FFHelper.ConvertToStringList(houseHave, ' '));
                }

                HtmlElement divElement = null;
                // Each paragraph's HTML is appended to whatever Content already held. Every img in
                // the explain div becomes a picture, stored as parsed and not resolved against the
                // page URL.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "explain", ref divElement))
                {
                    foreach (HtmlElement pElement in divElement.GetElementsByTagName("p"))
                    {
                        data.Content += pElement.HTML;
                    }
                    foreach (HtmlElement imgElement in divElement.GetElementsByTagName("img"))
                    {
                        HouseImage image = PerDataExtracter.ParseHouseImageByImageHtmlElement(imgElement);
                        data.AddPictureByHouseImage(image);
                    }
                }
            }
        }

    }
}
