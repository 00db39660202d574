/*
 * Crawls rental and sale listings from one property site in UTF-8 as a Spider subclass.
 * NextpageInit gives both types the same RootUrl and a type-specific start page. GetInfoList reads
 * the "listzone" block of each list page into RemindHouseInfo entries with URL, title and publish
 * or update time. GetInfo completes each entry through Yichun0795wSpiderForBrowser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Openlab.Utils.Html;
using HouseClient;
using HouseClient.WebInfoExtracter.Website;


namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// Yichun0795wSpider 宜春房产网
    /// 
    /// http://www.yichun0795.com/house/chuzhu.html?tt1=&tt=2
    /// </summary>
    public class Yichun0795wSpider : Spider
    {
        /// <summary>
        /// 构造器
        /// </summary>
        public Yichun0795wSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            _encode = Encoding.UTF8;
        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);

            //需要保证抓取一致
            listpager.RootUrl = "http://www.yichun0795.com/house/";
            // RootUrl is set before the switch and is the same for both types, so relative list
            // links resolve under /house/; the two start URLs differ in page name and query key
            // (tt for rental, tt2 for sale).
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://www.yichun0795.com/house/chuzhu.html?tt1=&tt=2";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://www.yichun0795.com/house/chushou.html?tt1=&tt2=2";
                    break;
            }
        }

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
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
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>();

            HtmlElement he = null;
            // Entries come only from inside the div found by the "listzone" attribute; without it
            // the list is empty.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.Attr, "div", "listzone", ref he))
            {
                foreach (HtmlElement element in he.GetElementsByTagName("div"))
                {
                    // Each div of class "text" is one entry, and its first top-level link gives
                    // the URL and title.
                    if (!FFHelper.EqualsString(element.CssClass, "text")) continue;
                    HtmlElement link = null;
                    if (!OpenlabHtmlHelper.TryGetTopHtmlElement(element, "a", ref link))
                        continue;

                    RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                    // Relative hrefs are resolved against the fixed RootUrl, not the current page
                    // URL.
                    info.PageURL = FFHelper.GetAbsoluteUrl(link.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                    info.Title = link.Text;

                    string timeText = string.Empty;
                    // "发布时间：" is tried first and "更新时间：" only when it is missing; the text after
                    // the label is taken up to the first "<" at least 5 characters on.
                    if (FFHelper.TrySubString1(element.HTML, "发布时间：", 5, "<", out timeText))
                    {
                        // The date is the text after the first ">" in that cut; if there is none,
                        // or TryParseTime rejects it, the entry is dropped.
                        if (FFHelper.TrySubString1(timeText, ">", "", out timeText))
                        {
                            if (PerDataExtracter.TryParseTime(timeText, ref info))
                                infos.Add(info);
                        }
                    }
                    else if (FFHelper.TrySubString1(element.HTML, "更新时间：", 5, "<", out timeText))
                    {
                        // Same step as above, for the "更新时间：" label.
                        if (FFHelper.TrySubString1(timeText, ">", "", out timeText))
                        {
                            if (PerDataExtracter.TryParseTime(timeText, ref info))
                                infos.Add(info);
                        }
                    }
                }
            }
            return infos;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sale lists go through the rental parser unchanged.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // Detail fields land in a fresh HouseData, which Adapter merges into the same info
            // that is returned.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            Yichun0795wSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }

    }
}
