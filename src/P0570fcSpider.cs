/*
 * Crawls rental and sale list pages of a local property site and turns each listing entry into a
 * RemindHouseInfo, decoding pages as gb2312. NextpageInit fixes the root and a start URL per
 * spider type, with the search form's fields written into the query. GetInfoList parses entries
 * from the listframe element using one parser for both types, and GetInfo completes each entry
 * from its detail page through P0570fcSpiderForBrowser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 站点（0570房产网）
    /// 相关方式：WebBrowser浏览器、httpput
    /// </summary>
    public class P0570fcSpider : Spider
    {
        public P0570fcSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            _encode = Encoding.GetEncoding("gb2312");
        }

        #region override

        /// <summary>
        /// Both start URLs begin at pages=1 and differ in the list script path and the
        /// s_housesselect value; the keyword field carries a fixed percent-encoded value.
        /// </summary>
        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            // RootUrl is the base against which relative listing links are resolved in
            // GetRentResults.
            listpager.RootUrl = "http://www.0570fc.com/houses/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://www.0570fc.com/houseslist.asp?pages=1&s_keyword=%CA%E4%C8%EB%B7%BF%D4%B4%B5%D8%D6%B7%BB%F2%D0%A1%C7%F8%C3%FB%B3%C6&s_buildtype=0&s_usetype=0&s_housestype=0&s_decorate=0&s_money1=0&s_money2=0&s_money=0&s_areaid=0&s_housesselect=2&s_grorzj=1";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://www.0570fc.com/twohouseslist.asp?pages=1&s_keyword=%CA%E4%C8%EB%B7%BF%D4%B4%B5%D8%D6%B7%BB%F2%D0%A1%C7%F8%C3%FB%B3%C6&s_buildtype=0&s_usetype=0&s_housestype=0&s_decorate=0&s_money1=0&s_money2=0&s_money=0&s_areaid=0&s_housesselect=4&s_grorzj=1";
                    break;
            }
        }

        /// <summary>
        /// 抓取房源列表
        /// </summary>
        /// <param name="listpager">分页信息</param>
        /// <returns>房源列表</returns>
        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            // Unsupported spider types throw a plain Exception here.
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

        #endregion

        #region func

        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> info = new List<RemindHouseInfo>();
            // A page without the "listframe" element (an empty or error page) has no listing.
            HtmlElement listframeM = listpager.CurrPageHtmlDoc.GetElementById("listframe");
            if (listframeM == null)
            {
                return info;
            }
            // Only div elements whose class is exactly conf count as entries, and each needs a
            // top-level link, which gives the URL resolved against RootUrl and the title from its
            // text.
            foreach (HtmlElement child in listframeM.GetElementsByTagName("div"))
            {
                if (!WebInfoExtracter.FFHelper.EqualsString(child.CssClass, "conf"))
                {
                    continue;
                }
                HtmlElement aTitle = null;
                if (OpenlabHtmlHelper.TryGetTopHtmlElement(child, "a", ref aTitle))
                {
                    RemindHouseInfo hinfo = new RemindHouseInfo(listpager.Key);
                    hinfo.PageURL = WebInfoExtracter.FFHelper.GetAbsoluteUrl(aTitle.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                    hinfo.Title = aTitle.Text;

                    string timeText = string.Empty;
                    // The first cut takes the text from the "time" attribute value up to the next
                    // '<'; the second starts after the '>' that closes the tag, leaving the bare
                    // time text.
                    if (WebInfoExtracter.FFHelper.TrySubString1(child.HTML, "\"time\"", "<", out timeText))
                    {
                        if (WebInfoExtracter.FFHelper.TrySubString1(timeText, ">", "", out timeText))
                        {
                            // Entries whose time fails to parse are dropped, so the result holds
                            // only dated listings, and a page without conf entries returns an
                            // empty list.
                            if (WebInfoExtracter.PerDataExtracter.TryParseTime(timeText, ref hinfo))
                            {
                                info.Add(hinfo);
                            }
                        }
                    }
                }
            }
            return info;
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sale list pages share the rental markup, so the same parser is used.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // The detail page is read with the same gb2312 encoding, and the extracted data is
            // copied back onto info, which is returned.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();

            P0570fcSpiderForBrowser.GetData(context, data);

            RemindHouseInfo.Adapter(data, ref info);

            return info;
        }
        #endregion
    }
}
