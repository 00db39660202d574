/*
 * Crawls the list pages of one property site for five configured city values and turns each
 * listing row into a RemindHouseInfo; detail pages are read through
 * House365SpiderForBrowser.GetData. NextpageInit picks the root and first list URL from the city
 * and the rent or sell type, and it may narrow the start URL to a district link found by name.
 * GetNextPageUrl moves to the next page by rewriting the page token in the current URL.
 * GetInfoList parses each page with one of two layouts, chosen by whether a marker id is present,
 * and it keeps only listings whose update time parses.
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
    public class House365HouseSpider : Spider
    {
        public House365HouseSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // _encode is the encoding handed to CollectContext when detail pages are fetched in
            // GetInfo.
            _encode = Encoding.GetEncoding("gb2312");
        }

        /// <summary>
        /// Base initialisation runs first, then the URLs are overwritten. A city value other than
        /// the five handled here, or a spider type other than rent or sell, leaves RootUrl and
        /// ListPageStartUrl as the base set them.
        /// </summary>
        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            // The first city uses a house/infofrom_1/page_N URL scheme, while the others share
            // district_i1/dl_pN.html on a city subdomain. GetNextPageUrl relies on this same split
            // of city values.
            if (this.Key.City == "南京")
            {
                switch (listpager.Key.SpiderType)
                {
                    case SpiderType.Rent:
                        {
                            listpager.RootUrl = "http://rent.house365.com/";
                            listpager.ListPageStartUrl = "http://rent.house365.com/house/infofrom_1/page_1";
                        };
                        break;
                    case SpiderType.Sell:
                        {
                            listpager.RootUrl = "http://sell.house365.com/";
                            listpager.ListPageStartUrl = "http://sell.house365.com/house/infofrom_1/page_1";
                        };
                        break;
                }
            }
            else if (this.Key.City == "常州")
            {
                switch (listpager.Key.SpiderType)
                {
                    case SpiderType.Rent:
                        {
                            listpager.RootUrl = "http://cz.rent.house365.com/";
                            listpager.ListPageStartUrl = "http://cz.rent.house365.com/district_i1/dl_p1.html";
                        };
                        break;
                    case SpiderType.Sell:
                        {
                            listpager.RootUrl = "http://cz.sell.house365.com/";
                            listpager.ListPageStartUrl = "http://cz.sell.house365.com/district_i1/dl_p1.html";
                        };
                        break;
                }
            }
            else if (this.Key.City == "杭州")
            {
                switch (listpager.Key.SpiderType)
                {
                    case SpiderType.Rent:
                        {
                            listpager.RootUrl = "http://hz.rent.house365.com/";
                            listpager.ListPageStartUrl = "http://hz.rent.house365.com/district_i1/dl_p1.html";
                        };
                        break;
                    case SpiderType.Sell:
                        {
                            listpager.RootUrl = "http://hz.sell.house365.com/";
                            listpager.ListPageStartUrl = "http://hz.sell.house365.com/district_i1/dl_p1.html";
                        };
                        break;
                }
            }
            else if (this.Key.City == "苏州")
            {
                switch (listpager.Key.SpiderType)
                {
                    case SpiderType.Rent:
                        {
                            listpager.RootUrl = "http://sz.rent.house365.com/";
                            listpager.ListPageStartUrl = "http://sz.rent.house365.com/district_i1/dl_p1.html";
                        };
                        break;
                    case SpiderType.Sell:
                        {
                            listpager.RootUrl = "http://sz.sell.house365.com/";
                            listpager.ListPageStartUrl = "http://sz.sell.house365.com/district_i1/dl_p1.html";
                        };
                        break;
                }
            }
            else if (this.Key.City == "芜湖")
            {
                switch (listpager.Key.SpiderType)
                {
                    case SpiderType.Rent:
                        {
                            listpager.RootUrl = "http://wh.rent.house365.com/";
                            listpager.ListPageStartUrl = "http://wh.rent.house365.com/district_i1/dl_p1.html";
                        };
                        break;
                    case SpiderType.Sell:
                        {
                            listpager.RootUrl = "http://wh.sell.house365.com/";
                            listpager.ListPageStartUrl = "http://wh.sell.house365.com/district_i1/dl_p1.html";
                        };
                        break;
                }
            }
            // When a district name (Wymc) is given, the start page is searched for an anchor
            // matching it, and again with a suffix character appended. If neither search finds
            // one, an error is logged and the unfiltered start URL is kept.
            if (!string.IsNullOrEmpty(listpager.Key.Wymc))
            {
                string url = string.Empty;
                if (!ToolSet.TryGetGoalAnchorUrl(listpager.ListPageStartUrl, this.Encode, listpager.Key.Wymc, out url))
                {
                    ToolSet.TryGetGoalAnchorUrl(listpager.ListPageStartUrl, this.Encode, listpager.Key.Wymc + "区", out url);
                }
                if (string.IsNullOrEmpty(url))
                {
                    RemindLogManager.Error(string.Format("NextpageInit-house365-{0}-{1} not find wymc:{2} url:{3}", listpager.Key.SubType, listpager.Key.SpiderType,listpager.Key.Wymc, listpager.ListPageStartUrl));
                }
                else
                {
                    listpager.ListPageStartUrl = url;
                }
            }
        }

        /// <summary>
        /// The next URL is made by text replacement, so crawling stops after page 4. A URL already
        /// on page 4, or one with no recognised token, yields an empty string.
        /// </summary>
        protected override string GetNextPageUrl(Listpager listpager)
        {
            string url = string.Empty;
            if (this.Key.City == "南京")
            {
                // Example: .../house/infofrom_1/page_2 becomes .../house/infofrom_1/page_3.
                if (FFHelper.ContainsString(listpager.CurrPageUrl, "page_1"))
                {
                    url = listpager.CurrPageUrl.Replace("page_1", "page_2");
                }
                else if (FFHelper.ContainsString(listpager.CurrPageUrl, "page_2"))
                {
                    url = listpager.CurrPageUrl.Replace("page_2", "page_3");
                }
                else if (FFHelper.ContainsString(listpager.CurrPageUrl, "page_3"))
                {
                    url = listpager.CurrPageUrl.Replace("page_3", "page_4");
                }
            }
            else
            {
                // Other cities match p1 to p3 anywhere in the URL, so .../dl_p1.html becomes
                // .../dl_p2.html. Replace rewrites every occurrence of the token, not only the
                // page part.
                if (FFHelper.ContainsString(listpager.CurrPageUrl, "p1"))
                {
                    url = listpager.CurrPageUrl.Replace("p1", "p2");
                }
                else if (FFHelper.ContainsString(listpager.CurrPageUrl, "p2"))
                {
                    url = listpager.CurrPageUrl.Replace("p2", "p3");
                }
                else if (FFHelper.ContainsString(listpager.CurrPageUrl, "p3"))
                {
                    url = listpager.CurrPageUrl.Replace("p3", "p4");
                }
            }
            return url;
        }

        /// <summary>
        /// Rent and sell pages are parsed the same way; any other spider type throws.
        /// </summary>
        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    {
                        return this.GetRentResults(listpager);
                    }
                case SpiderType.Sell:
                    {
                        return this.GetSellResults(listpager);
                    }
                default:
                    throw new Exception(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }

        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            return GetResults(listpager);
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            return GetResults(listpager);
        }

        private List<RemindHouseInfo> GetResults(Listpager listpager)
        {
            List<RemindHouseInfo> results = new List<RemindHouseInfo>();
            // Pages containing the JS_listPag id use the dd layout; all other pages use the table
            // layout.
            if (listpager.CurrPageHtml.Contains("JS_listPag"))
            {
                results = GetDdResults(listpager);
            }
            else
            {
                results = GetTbodyResults(listpager);
            }
            return results;
        }

        /// <summary>
        /// A dd is skipped unless it has an h3 holding a link. It is kept only when a span matched
        /// on "time" yields text that, with one label word removed, parses as a time into info.
        /// </summary>
        private List<RemindHouseInfo> GetDdResults(Listpager listpager)
        {
            List<RemindHouseInfo> results = new List<RemindHouseInfo>();

            // This relies on GetResults having found the id text in the HTML before choosing this
            // layout.
            HtmlElement div_new = listpager.CurrPageHtmlDoc.GetElementById("JS_listPag");
            foreach (HtmlElement dd in div_new.GetElementsByTagName("dd"))
            {
                HtmlElement h3 = null;
                if (!OpenlabHtmlHelper.TryGetTopHtmlElement(dd, "h3", ref h3))
                {
                    continue;
                }
                HtmlElement anchorElement = null;
                if (!OpenlabHtmlHelper.TryGetTopHtmlElement(h3, "a", ref anchorElement))
                {
                    continue;
                }
                RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                // Relative hrefs are resolved against RootUrl, the site root set in NextpageInit,
                // not against the list page URL.
                info.PageURL = FFHelper.GetAbsoluteUrl(anchorElement.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                info.Title = anchorElement.Text;

                HtmlElement timeHtmlEle = null;
                string time = string.Empty;
                if (OpenlabHtmlHelper.TryGetHtmlElement(dd, TryGetHEByTagEnum.Attr, "span", "time", ref timeHtmlEle))
                {
                    time = timeHtmlEle.Text.ClearStrings("更新");
                    // Rows whose time text does not parse are dropped rather than added without a
                    // time.
                    if (PerDataExtracter.TryParseTime(time, ref info)) 
                    {
                        results.Add(info);
                    }
                }

            }
            return results;
        }

        /// <summary>
        /// The list_con div only decides whether the loop runs; the tbody elements are then taken
        /// from the whole document, not from inside that div.
        /// </summary>
        private List<RemindHouseInfo> GetTbodyResults(Listpager listpager)
        {
            List<RemindHouseInfo> results = new List<RemindHouseInfo>();
            HtmlElement container = null;
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.Attr, "div", "list_con", ref container))
            {
                foreach (HtmlElement tbody in listpager.CurrPageHtmlDoc.GetElementsByTagName("tbody"))
                {
                    HtmlElement td = null;
                    if (!OpenlabHtmlHelper.TryGetHtmlElement(tbody, TryGetHEByTagEnum.Attr, "td", "title_fy", ref td))
                    {
                        continue;
                    }
                    HtmlElement anchorElement = null;
                    if (!OpenlabHtmlHelper.TryGetTopHtmlElement(td, "a", ref anchorElement))
                    {
                        continue;
                    }
                    RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                    info.PageURL = FFHelper.GetAbsoluteUrl(anchorElement.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                    info.Title = anchorElement.Text;

                    string spanString = string.Empty;
                    // The span markup is cut from the row, and the text after its opening tag's
                    // '>' is read as the update time.
                    if (FFHelper.TrySubString3(tbody.HTML, "<span", "</span>", out spanString))
                    {
                        if (FFHelper.TrySubString1(spanString, ">", "", out spanString))
                        {
                            string time = spanString.ClearStrings("更新");
                            if (PerDataExtracter.TryParseTime(time,ref info)) 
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
        /// The detail page is read through a CollectContext built from info and parsed into a fresh
        /// HouseData. The result is copied back onto the same info object, which is then returned.
        /// </summary>
        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            House365SpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }

    }
}
