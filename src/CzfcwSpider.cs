/*
 * Crawls rental and resale listings from one property site, whose pages are read as gb2312, as a
 * Spider subclass whose overrides the base class drives. NextpageInit picks the start page by
 * listing type. When a Wymc filter is set, it swaps that page for the matching link found on it.
 * GetInfoList turns the current list page into RemindHouseInfo entries carrying only a URL, title
 * and update time, and GetNextPageUrl finds the link to follow. GetInfo then fills each entry from
 * its detail page through CzfcwSpiderForBrowser.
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
    /// 常州房产网
    /// http://rent.czfcw.com/rent_0_0_0_0_0_2_0_0_0_0_0_0_0_0_0_0_0_0_0_2_1_0_0/
    /// http://second.czfcw.com/sale_0_0_0_0_0_2_0_0_0_0_0_0_0_0_0_0_0_0_0_2_1_0_0/
    /// </summary>
    public class CzfcwSpider : Spider
    {
        /// <summary>
        /// 常州
        /// 构造器
        /// </summary>
        public CzfcwSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // _encode is handed to CollectContext in GetInfo, so detail pages are decoded as
            // gb2312.
            _encode = Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);

            // Only Rent and Sell are set here; any other type keeps the RootUrl and start URL the
            // base call left.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.RootUrl="http://rent.czfcw.com/";
                    listpager.ListPageStartUrl = "http://rent.czfcw.com/rent_0_0_0_0_0_2_0_0_0_0_0_0_0_0_0_0_0_0_0_2_1_0_0/";
                    break;
                case SpiderType.Sell:
                    listpager.RootUrl="http://second.czfcw.com/";
                     listpager.ListPageStartUrl = "http://second.czfcw.com/sale_0_0_0_0_0_2_0_0_0_0_0_0_0_0_0_0_0_0_0_2_1_0_0/";
                    break;
            }

            // The lookup below reads ListPageStartUrl, so it must come after the switch that sets
            // it.
            if (!string.IsNullOrEmpty(listpager.Key.Wymc))
            {
                // 利用唯一性带入wymc
                // http://rent.czfcw.com/m1139383/rent_0_1_0_0_0_0_0_0_0_0_0_0_0_0_0_0_0_0_0_1_1_0_0/?wymc=%D3%F9%CE%FE%BB%A8%D4%B0
                // http://second.czfcw.com/m1131608/sale_0_0_0_0_0_2_0_0_0_0_0_0_0_0_0_0_0_0_0_2_1_0_0/?wymc=%C0%B3%BB%A8%CB%BC
                // ListPageStartUrl
                string url = string.Empty;
                // The link is first looked for by the Wymc text as given and, only if that fails,
                // by the same text with "区" appended.
                if (!ToolSet.TryGetGoalAnchorUrl(listpager.ListPageStartUrl, Encode, listpager.Key.Wymc, out url))
                {
                    ToolSet.TryGetGoalAnchorUrl(listpager.ListPageStartUrl, Encode, listpager.Key.Wymc + "区", out url);
                }
                // When neither lookup yields a URL, the default start page stays in use and the
                // miss is only logged, so the crawl goes on without the filter.
                if (!String.IsNullOrEmpty(url))
                {
                    listpager.ListPageStartUrl = url;
                }
                else
                {
                    RemindLogManager.Error(String.Format("NextpageInit-czfcw-{0}-{1} not find wymc:{2} url:{3}", listpager.Key.SubType, listpager.Key.SpiderType, listpager.Key.Wymc, listpager.ListPageStartUrl));
                }
            }
      
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            string url = string.Empty;

            HtmlElement he = null;
            // Only the div found by its "PageList" attribute is searched; links elsewhere on the
            // page are ignored.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.Attr, "div", "PageList", ref he))
            {
                foreach (HtmlElement element in he.GetElementsByTagName("a"))
                {
                    // The first anchor whose text contains "下页" wins, and its href is resolved
                    // against RootUrl; with no such anchor an empty string is returned.
                    if (FFHelper.ContainsString(element.Text, "下页"))
                    {
                        url = FFHelper.GetAbsoluteUrl(element.GetAttributeString("href", ""), listpager.RootUrl);
                        break;
                    }
                }
            }
            return url;
        }

        /// <summary>
        /// Any type other than Rent or Sell throws here.
        /// </summary>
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


        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>();

            HtmlElement he = null;
            // Without a "HouseList" div the returned list is empty.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.Attr, "div", "HouseList", ref he))
            {

                foreach (HtmlElement element in he.GetElementsByTagName("div"))
                {
                    // Only divs whose class matches "HouseRow1" are treated as listing rows.
                    if (!FFHelper.EqualsString(element.CssClass, "HouseRow1")) continue;

                     foreach (HtmlElement link in element.GetElementsByTagName("a"))
                     {
                         // Links whose inner HTML contains "strong" are taken as title links, and
                         // every such link in a row becomes its own entry.
                         if (!FFHelper.ContainsString(link.HTML, "strong")) continue;

                         RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                         info.PageURL = FFHelper.GetAbsoluteUrl(link.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                         info.Title = link.Text;

                         string value = string.Empty;
                         // The time is cut from the whole row's HTML between "更新时间：" and the next
                         // "<", so all entries from one row share it; an entry whose time is
                         // missing or fails TryParseTime is dropped.
                         if (FFHelper.TrySubString3(element.HTML, "更新时间：", "<", out value))
                         {
                             if (PerDataExtracter.TryParseTime(value, ref info))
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
            // Sale list pages go through the rental parser unchanged.
            return GetRentResults(listpager);

        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // A fresh HouseData is filled from the detail page, then Adapter merges it into the
            // same info object, which is returned.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            CzfcwSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }


    }
}
