/*
 * Crawls a forum-style house-listing site for rent and sell threads. NextpageInit picks a root and
 * a first list URL for each type, and GetNextPageUrl follows the 下一页 link on the current page. The
 * two list parsers read listing rows from the threadlist tbody and take each time from the row
 * that follows the listing. GetTimeString rewrites the time text before it reaches TryParseTime,
 * and GetInfo hands each detail page to TibooSpiderForBrowser.GetData.
 */
using System;
using System.Collections.Generic;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 天堂-苏州
    /// http://www.tiboo.cn/chuzu/
    /// </summary>
    public class TibooSpider : Spider
    {
        public TibooSpider(SpiderKey spiderKey)
            : base(spiderKey)
        { }

        /// <summary>
        /// 根据查询条件初始化列表信息
        /// </summary>
        /// <param name="listpager"></param>
        protected override void NextpageInit(Listpager listpager)
        {
            // RootUrl differs by type, so relative hrefs on rent pages resolve under the rent path
            // and those on sell pages under the sell path.
            base.NextpageInit(listpager);

            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.RootUrl = "http://www.tiboo.cn/chuzu/";
                    listpager.ListPageStartUrl = "http://www.tiboo.cn/chuzu/1_0_1/";
                    break;
                case SpiderType.Sell:
                    listpager.RootUrl = "http://www.tiboo.cn/chushou/";
                    listpager.ListPageStartUrl = "http://www.tiboo.cn/chushou/1_0_0_1/";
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
            string nexturl = string.Empty;

            // The first anchor whose text equals 下一页 wins. If no such anchor exists, the empty
            // string is returned.
            foreach (HtmlElement a in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                if (a.Text.EqualsString("下一页"))
                {
                    // A missing href gives an empty string before it is made absolute against
                    // RootUrl.
                    nexturl = a.GetAttributeString("href", "").GetAbsoluteUrl(listpager.RootUrl);
                    break;
                }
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
            // Rent and sell have separate parsers because the time markup in the following row
            // differs between them.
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
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>(175);

            HtmlElement threadlistTbody = null;
            // The list is the tbody whose class contains "threadlist".
            if (listpager.CurrPageHtmlDoc.TryGetHtmlElement(TryGetHEByTagEnum.ClassContains, "tbody", "threadlist", ref threadlistTbody))
            {

                List<HtmlElement> trs = threadlistTbody.GetElementsByTagName("tr");
                for (int trIndex = 0; trIndex < trs.Count; trIndex++)
                {
                    // Only rows whose class contains tr3 are treated as listings; every other row,
                    // including the time rows, is skipped here.
                    if (!trs[trIndex].CssClass.ContainsString("tr3")) { continue; }
                    // The time is read from the next row, trIndex + 1, not from the listing row
                    // itself.
                    int timeTrIndex = trIndex +1;
                    List<HtmlElement> aTags = trs[trIndex].GetElementsByTagName("a");
                    // The title link is the second anchor in the row, so rows with fewer than two
                    // anchors are skipped before any item is created.
                    if (aTags == null || aTags.Count < 2) { continue; }
                    RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                    info.PageURL = aTags[1].GetAttributeString("href", string.Empty).Trim().GetAbsoluteUrl(listpager.RootUrl);
                    info.Title = aTags[1].Text.Trim();

                    string timeTemp = string.Empty;
                    // In rent rows the time comes from the first span. The text is cut from <span
                    // to the next <, and then the part after > is kept, which drops the span's
                    // attributes.
                    if (trs[timeTrIndex].HTML.TrySubString3("<span", "<", out timeTemp))
                    {
                        if (timeTemp.TrySubString3(">", "", out timeTemp))
                        {
                            timeTemp = GetTimeString(timeTemp);
                            if (PerDataExtracter.TryParseTime(timeTemp, ref info))
                            {
                                infos.Add(info);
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
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>(175);

            HtmlElement threadlistTbody = null;
            if (listpager.CurrPageHtmlDoc.TryGetHtmlElement(TryGetHEByTagEnum.ClassContains, "tbody", "threadlist", ref threadlistTbody))
            {

                List<HtmlElement> trs = threadlistTbody.GetElementsByTagName("tr");
                for (int trIndex = 0; trIndex < trs.Count; trIndex++)
                {
                    if (!trs[trIndex].CssClass.ContainsString("tr3")) { continue; }
                    int timeTrIndex = trIndex + 1;
                    
                    List<HtmlElement> aTags = trs[trIndex].GetElementsByTagName("a");
                    if (aTags == null || aTags.Count < 2) { continue; }
                    RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                    info.PageURL = aTags[1].GetAttributeString("href", string.Empty).Trim().GetAbsoluteUrl(listpager.RootUrl);
                    info.Title = aTags[1].Text.Trim();
                    //获取时间
                    string timeTemp = string.Empty;
                    // In sell rows the time is the text after the first <i> up to the next <.
                    if (trs[timeTrIndex].HTML.TrySubString3("<i>", "<", out timeTemp))
                    {
                        // Sell times go through the same normalisation as rent times before
                        // parsing; an item whose time fails to parse is not added.
                        timeTemp = GetTimeString(timeTemp);
                        if (PerDataExtracter.TryParseTime(timeTemp, ref info))
                        {
                            infos.Add(info);
                        }
                    }
                }
            }

            return infos;
        }

        /// <summary>
        /// 规范化相对时间字符串
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string GetTimeString(string input)
        {
            // Relative times are reduced to a number plus a unit. For example, 半小时前 becomes 三十分前.
            // The text before 分 is 三十, so the output is ParseToLowerInt applied to 三十, followed by
            // 分.
            string output = string.Empty;
            input = input.Replace("半小时", "三十分");
            // 两 is rewritten to 二 so that counts such as 两小时 reach ParseToLowerInt as 二.
            input = input.Replace("两", "二");
            // 分 is tested first, so any text containing 分 is treated as minutes, even if it also
            // contains 小时 or 天.
            if (input.TrySubString1("", "分", out output))
            {
                output = output.ParseToLowerInt() + "分";
            }
            else if (input.TrySubString1("", "小时", out output))
            {
                output = output.ParseToLowerInt() + "小时";
            }
            else if (input.TrySubString1("", "天", out output))
            {
                output = output.ParseToLowerInt() + "天";
            }
            else
            {
                // Text with no minute, hour or day unit is treated as an absolute date with a
                // two-digit year and gets "20" in front.
                output = "20" + input;
            }
            return output;
        }
        #endregion

        #region 采集单个

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // This class never sets _encode, so the context gets whatever value the base Spider
            // holds.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            TibooSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }
        #endregion
    }
}
