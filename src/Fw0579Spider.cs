/*
 * Crawls an agency site's rent or sale list pages, decoded as GB2312, by overriding Spider's
 * hooks. NextpageInit gives the spider a new cookie container holding the site's login cookie and
 * sets the start URL by type. GetNextPageUrl builds later page URLs by rewriting the "page" query
 * value. GetRentResults reads one entry per dl, taking the link from the second dd and the time
 * from the sixth. GetInfo fills the entry from a detail page through Fw0579SpiderForBrowser.
 */
using System.Collections.Generic;
using HouseClient;
using Openlab.Utils.Html;
using System;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// http://www.0579fw.com/agency/查看最新抢房信息
    /// </summary>
    public class Fw0579Spider : Spider
    {
        public Fw0579Spider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // Pages are decoded as GB2312, and GetInfo passes the same encoding into
            // CollectContext.
            _encode = System.Text.Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);

            // Each init replaces the container with a new one. The login cookie is then added,
            // scoped to the ".0579fw.com" domain.
            _cookies = new System.Net.CookieContainer();
            System.Net.CookieCollection cc = FFHelper.GetCookieCollection(
                "FWUserLogin2009=UserID=demo_user&UserPwd=PASSWORD_PLACEHOLDER&ClassID=4&FromArea=1&ShenFeng=0579fw&isType=2&token=demo_user",
                ".0579fw.com");
            _cookies.Add(cc);

            listpager.RootUrl = "http://www.0579fw.com/agency/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://www.0579fw.com/agency/list-outrent.aspx?action=search&ispersons=0";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://www.0579fw.com/agency/list-outold.aspx?action=search&ispersons=0";
                    break;
            }
        }

        /// <summary>
        /// The start URL has no "page", so the first call appends "&amp;page=2", for example
        /// "...&amp;ispersons=0&amp;page=2". After that, page=2 becomes page=3 and page=3 becomes
        /// page=4. A URL containing "page" but none of page=1 to page=3 returns an empty string, so
        /// paging ends after the fourth page.
        /// </summary>
        protected override string GetNextPageUrl(Listpager listpager)
        {
            string url = string.Empty;
            if (FFHelper.ContainsString(listpager.CurrPageUrl, "page"))
            {
                if (FFHelper.ContainsString(listpager.CurrPageUrl, "page=1"))
                {
                    url = listpager.CurrPageUrl.Replace("page=1", "page=2");
                }
                else if (FFHelper.ContainsString(listpager.CurrPageUrl, "page=2"))
                {
                    url = listpager.CurrPageUrl.Replace("page=2", "page=3");
                }
                else if (FFHelper.ContainsString(listpager.CurrPageUrl, "page=3"))
                {
                    url = listpager.CurrPageUrl.Replace("page=3", "page=4");
                }
                return url;
            }

            url = string.Format("{0}&page=2", listpager.CurrPageUrl);
            return url;
        }

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            // Any spider type other than Rent or Sell throws ArgumentException.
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

        /// <summary>
        /// 获取出租信息列表
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            // 175 only presizes the list; it is not a limit.
            List<RemindHouseInfo> list = new List<RemindHouseInfo>(175);

            HtmlElement divOuter = null;
            // A page without the "leftside" div yields an empty list.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc,
                TryGetHEByTagEnum.Attr, "div", "leftside", ref divOuter))
            {
                foreach (HtmlElement dl in (divOuter.GetElementsByTagName("dl")))
                {
                    List<HtmlElement> dds = dl.GetElementsByTagName("dd");
                    // The link sits in the second dd and the time in the sixth, so a dl with fewer
                    // than six dd elements cannot be read and is skipped.
                    if(dds.Count < 6)
                        continue;
                    HtmlElement ha = null;
                    if(OpenlabHtmlHelper.TryGetTopHtmlElement(dds[1], "a", ref ha))
                    {
                        RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                        info.PageURL = FFHelper.GetAbsoluteUrl(ha.GetAttributeString("href", string.Empty).Trim(), listpager.RootUrl);
                        info.Title = ha.Text.Trim();
                        string timeStr = string.Empty;
                        // The time is the sixth dd's text after its first ">" and up to "<br",
                        // which is what comes before the first line break.
                        if (FFHelper.TrySubString1(dds[5].HTML, ">", "<br", out timeStr))
                        {
                            // The entry is kept only when TryParseTime accepts that text.
                            if (PerDataExtracter.TryParseTime(timeStr, ref info))
                            {
                                list.Add(info);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取出售信息列表
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // The sale list shares the rent parser unchanged.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // The detail page goes into a fresh HouseData using the GB2312 encoding. Adapter then
            // merges those fields into the same info instance, which is returned.
            CollectContext context = new CollectContext(info,_encode);
            HouseData houseData = new HouseData();
            Fw0579SpiderForBrowser.GetData(context, houseData);
            RemindHouseInfo.Adapter(houseData, ref info);
            return info;

        }
    }
}
