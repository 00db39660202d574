/*
 * Crawls a regional house-listing site for non-agency rent and sell posts, choosing a city
 * subdomain from Key.City. NextpageInit builds the root and start URLs from that subdomain, and
 * GetNextPageUrl rewrites the page suffix of the current URL by plain text replacement.
 * GetRentResults parses the list markup for both types. GetInfo hands each detail page to
 * Kfw001SpiderForBrowser.GetData and copies the result back with RemindHouseInfo.Adapter.
 */
using System;
using System.Collections.Generic;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 0579房产信息网
    /// </summary>
    public class Kfw001Spider : Spider
    {
        public Kfw001Spider(SpiderKey spiderKey)
            : base(spiderKey)
        { }

        /// <summary>
        /// Maps a Chinese city name in Key.City to a subdomain. Any city not listed here, including
        /// null, falls through the switch and keeps "esf". The value is recomputed on every read.
        /// </summary>
        private string _area
        {
            get
            {
                string area = "esf";
                switch (Key.City)
                {
                    case "温州":
                        area = "wenzhou";
                        break;
                    case "宁波":
                        area = "ningbo";
                        break;
                    case "金华":
                        area = "jinhua";
                        break;
                    case "绍兴":
                        area = "shaoxing";
                        break;
                    case "嘉兴":
                        area = "jiaxing";
                        break;
                    case "台州":
                        area = "taizhou";
                        break;
                    case "衢州":
                        area = "quzhou";
                        break;
                    case "湖州":
                        area = "huzhou";
                        break;

                }
                return area;
            }
        }

        #region 采集列表

        /// <summary>
        /// 根据查询条件初始化列表信息
        /// </summary>
        /// <param name="listpager"></param>
        protected override void NextpageInit(Listpager listpager)
        {
            //默认地址
            base.NextpageInit(listpager);

            // RootUrl and the two start URLs share the same subdomain (for 宁波 both use ningbo) but
            // have different host names. Relative hrefs on list pages are resolved against the
            // RootUrl host.
            listpager.RootUrl = string.Format("http://{0}.0579fw.com/", _area);

            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = string.Format("http://{0}.kfw001.com/zufang/notagency.html", _area);
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = string.Format("http://{0}.kfw001.com/chushou/notagency.html", _area);
                    break;
            }
        }

        /// <summary>
        /// 获取下一页
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        protected override string GetNextPageUrl(Listpager listpager)
        {
            // Paging works by rewriting text in the URL. The first page, notagency.html, becomes
            // notagency-page2.html, then -page2 becomes -page3 and -page3 becomes -page4. A URL
            // with any other -page suffix, such as -page4, leaves nexturl as the empty string.
            string nexturl = string.Empty;

            if (listpager.CurrPageUrl.ContainsString("-page"))
            {
                if (listpager.CurrPageUrl.ContainsString("-page1"))
                {
                    nexturl = listpager.CurrPageUrl.Replace("-page1", "-page2");
                }
                else if (listpager.CurrPageUrl.ContainsString("-page2"))
                {
                    nexturl = listpager.CurrPageUrl.Replace("-page2", "-page3");
                }
                else if (listpager.CurrPageUrl.ContainsString("-page3"))
                {
                    nexturl = listpager.CurrPageUrl.Replace("-page3", "-page4");
                }
            }
            else
            {
                nexturl = listpager.CurrPageUrl.Replace("notagency", "notagency-page2");
            }
            return nexturl;

        }

        /// <summary>
        /// 获取信息列表
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            // Rent and Sell both end up in GetRentResults; any other type throws
            // ArgumentException.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    return GetRentResults(listpager);
                case SpiderType.Sell:
                    return GetSellResults(listpager);
                default:
                    throw new ArgumentException(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }

        #region 获取信息列表

        /// <summary>
        /// 获取租接口
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            // 175 is only the starting capacity; the list grows past it if a page has more
            // entries.
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>(175);

            HtmlElement houseListDiv = null;
            // Rent pages use a div whose class contains rentlistbox, and sell pages use
            // selllistbox. The second lookup runs only when the first one fails, which lets this
            // one parser serve both types.
            if (listpager.CurrPageHtmlDoc.TryGetHtmlElement(TryGetHEByTagEnum.ClassContains, "div", "rentlistbox", ref houseListDiv)
                || listpager.CurrPageHtmlDoc.TryGetHtmlElement(TryGetHEByTagEnum.ClassContains, "div", "selllistbox", ref houseListDiv))
            {

                foreach (HtmlElement dl in houseListDiv.GetElementsByTagName("dl"))
                {
                    HtmlElement dd2 = null;
                    // Each dl is one listing. The dd matched by "dd2" holds the title link, and
                    // the dd matched by "f9 dd1" holds the update time. A dl that lacks either one
                    // is skipped.
                    if (dl.TryGetHtmlElement(TryGetHEByTagEnum.Attr, "dd", "dd2", ref dd2))
                    {
                        HtmlElement aTag = null;
                        if (dd2.TryGetTopHtmlElement("a", ref aTag))
                        {
                            RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                            info.PageURL = aTag.GetAttributeString("href", string.Empty).Trim().GetAbsoluteUrl(listpager.RootUrl);
                            info.Title = aTag.Text.Trim();
                            HtmlElement dd = null;
                            if (dl.TryGetHtmlElement(TryGetHEByTagEnum.Attr, "dd", "f9 dd1", ref dd))
                            {
                                string timeTemp = string.Empty;
                                // The time is the text between the first <span> and </span> inside
                                // that dd.
                                if (dd.HTML.TrySubString3("<span>", "</span>", out timeTemp))
                                {
                                    // The word 更新 is removed so that only the time text reaches
                                    // TryParseTime. Entries whose time does not parse are dropped.
                                    timeTemp = timeTemp.ClearStrings("更新");
                                    if (PerDataExtracter.TryParseTime(timeTemp, ref info))
                                    {
                                        infos.Add(info);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return infos;
        }

        /// <summary>
        /// 获取售接口
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            return GetRentResults(listpager);
        }
        #endregion

        #endregion

        #region 采集单个

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // This class never sets _encode, so the context gets whatever value the base Spider
            // holds.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            // Detail fields are parsed into a fresh HouseData, and Adapter then writes them into
            // info through its ref parameter.
            Kfw001SpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }
        #endregion
    }
}
