/*
 * Crawls the list pages of the Gyfce site for rent or sell listings and turns each listing row
 * into a RemindHouseInfo. NextpageInit gives the Listpager its root and first-page URLs by
 * SpiderType, GetInfoList picks the rent or sell row parser for each list page, and GetInfo later
 * loads a single listing with the gb2312 encoding set in the constructor. Detail parsing is handed
 * to GyfceSpiderForBrowser.GetData on a fresh HouseData, and the result is moved onto the
 * RemindHouseInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Openlab.Utils.Html;
using System.Windows.Forms;
using Openlab.Utils;
using HouseClient.WebInfoExtracter;
using HouseClient;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 高要房产网
    /// </summary>
    public class GyfceSpider : Spider
    {
        public GyfceSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // _encode is stored here and read by GetInfo when it builds a CollectContext for a
            // listing page.
            _encode = System.Text.Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            // The base setup runs first, then the root and start URLs are overwritten for this
            // site.
            base.NextpageInit(listpager);

            // RootUrl is the base GetAbsoluteUrl uses for row links in both list parsers below.
            listpager.RootUrl = "http://www.gyfce.cn/";
            // Only Rent and Sell get a start URL; any other SpiderType leaves ListPageStartUrl
            // unchanged here.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    // Both start URLs fix the search filters in the query string and begin at
                    // page=1.
                    listpager.ListPageStartUrl = "http://www.gyfce.cn/rentsearch.php?ly=%B8%F6%C8%CB&fw=&dd=&fx=&hx=&zx=&lc1=-1&lc2=99&mj1=-1&mj2=65535&jg1=-1&jg2=99999999&&fs=&fk=&rq=9999&page=1";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://www.gyfce.cn/salesearch.php?ly=%B8%F6%C8%CB&fw=&dd=&fx=&hx=&zx=&lc1=-1&lc2=99&mj1=-1&mj2=65535&jg1=-1&jg2=65535&wn=&xx=&xz=&page=1";
                    break;
                default:
                    break;
            }
        }

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            // Any SpiderType other than Rent or Sell throws, so this switch and the one in
            // NextpageInit must cover the same types.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    return GetRentResults(listpager);
                case SpiderType.Sell:
                    return GetSellResults(listpager);
                default:
                    throw new Exception(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }

        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> infoList = new List<RemindHouseInfo>();

            // A page without the "mainn" element (an empty or error page) has no listing.
            HtmlElement mainn = listpager.CurrPageHtmlDoc.GetElementById("mainn");
            if (mainn == null)
                return infoList;
            foreach (HtmlElement ul in mainn.GetElementsByTagName("ul"))
            {
                // Only ul rows with class ul0 or ul1 are treated as listing rows; other lists
                // inside mainn are skipped.
                if (!FFHelper.EqualsString(ul.CssClass, "ul0") && !FFHelper.EqualsString(ul.CssClass, "ul1"))
                    continue;

                RemindHouseInfo house;
                string title = string.Empty;
                HtmlElement li;
                HtmlElement a;

                li = null;
                // The title joins the link texts of the lidd0 and lizx0 cells with a space; if
                // only lizx0 has a link the title starts with that space, and if neither does the
                // row is dropped.
                if (OpenlabHtmlHelper.TryGetHtmlElement(ul, TryGetHEByTagEnum.Attr, "li", "lidd0", ref li))
                {
                    a = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(li, "a", ref a))
                    {
                        title += a.Text;
                    }
                }
                li = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(ul, TryGetHEByTagEnum.Attr, "li", "lizx0", ref li))
                {
                    a = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(li, "a", ref a))
                    {
                        title += " " + a.Text;
                    }
                }

                if (!string.IsNullOrEmpty(title))
                {
                    li = null;
                    // The lirq0 link supplies both the detail URL and the date text; a row is kept
                    // only when TryParseTime accepts that text, so rows without a readable time
                    // never reach infoList.
                    if (OpenlabHtmlHelper.TryGetHtmlElement(ul, TryGetHEByTagEnum.Attr, "li", "lirq0", ref li))
                    {
                        a = null;
                        if (OpenlabHtmlHelper.TryGetTopHtmlElement(li, "a", ref a))
                        {
                            house = new RemindHouseInfo(listpager.Key);

                            house.PageURL = FFHelper.GetAbsoluteUrl(a.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                            house.Title = title;
                            if (PerDataExtracter.TryParseTime(a.Text, ref house))
                            {
                                infoList.Add(house);
                            }
                        }
                    }
                }
            }

            return infoList;
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            List<RemindHouseInfo> infoList = new List<RemindHouseInfo>();

            // Sell rows use the same mainn container and the same row classes as rent rows, with
            // an empty list returned when mainn is absent.
            HtmlElement mainn = listpager.CurrPageHtmlDoc.GetElementById("mainn");
            if (mainn == null)
                return infoList;
            foreach (HtmlElement ul in mainn.GetElementsByTagName("ul"))
            {
                if (!FFHelper.EqualsString(ul.CssClass, "ul0") && !FFHelper.EqualsString(ul.CssClass, "ul1"))
                    continue;

                List<HtmlElement> aList = ul.GetElementsByTagName("a");
                // Rows with fewer than five links are skipped, which keeps the index reads below
                // within range.
                if (aList.Count < 5)
                    continue;

                RemindHouseInfo house;
                // Links 1 to 4 make the comma-joined title; for a row with six links, index 0 is
                // left out, indices 1 to 4 form the title and index 5, the last, is parsed as the
                // time.
                string title = aList[1].Text + "," + aList[2].Text + "," + aList[3].Text + "," + aList[4].Text;
                HtmlElement a = null;

                // TryGetTopHtmlElement supplies the link whose href, resolved against RootUrl,
                // becomes the detail URL.
                if (OpenlabHtmlHelper.TryGetTopHtmlElement(ul, "a", ref a))
                {
                    house = new RemindHouseInfo(listpager.Key);

                    house.PageURL = FFHelper.GetAbsoluteUrl(a.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                    house.Title = title;
                    if (PerDataExtracter.TryParseTime(aList[aList.Count - 1].Text, ref house))
                    {
                        infoList.Add(house);
                    }
                }
            }

            return infoList;
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, _encode);
            // A new HouseData is filled by the browser parser's static method, then Adapter writes
            // the parsed fields onto info, which is returned.
            HouseData data = new HouseData();
            GyfceSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }

    }
}
