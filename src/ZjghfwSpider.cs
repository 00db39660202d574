/*
 * Collects rent or sell listing summaries from one site's list pages, follows its pager link, and
 * fills each summary from its detail page. NextpageInit sets root and start URLs per type.
 * GetNextPageUrl finds the next list page, and GetInfoList parses the current one. GetInfo decodes
 * detail pages as gb2312 and hands parsing to ZjghfwSpiderForBrowser.GetData. Rent and sell share
 * one list parser, and both the pager and the list links are resolved against RootUrl.
 */
namespace HouseClient.WebInfoExtracter.Website
{
    using Openlab.Utils.Html;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class ZjghfwSpider : Spider
    {
        public ZjghfwSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // _encode is read again in GetInfo when the detail-page context is built.
            _encode = Encoding.GetEncoding("gb2312");
        }

        #region base override
        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            listpager.RootUrl = "http://www.zjghfw.com/";

            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://www.zjghfw.com/rent/index.php?switch=owner";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://www.zjghfw.com/sale/index.php?switch=owner";
                    break;
            }
        }

        #region 获取下一页
        /// <summary>
        /// Scans anchors in document order and takes the first one whose text contains "下一页",
        /// resolved against RootUrl. If no such link exists, it returns an empty string.
        /// </summary>
        protected override string GetNextPageUrl(Listpager listpager)
        {
            string result = string.Empty;

            foreach (HtmlElement ele in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                if (ele.Text.ContainsString("下一页"))
                {
                    result = ele.GetAttributeString("href", "").GetAbsoluteUrl(listpager.RootUrl);
                    break;
                }
            }

            return result;
        }
        #endregion

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    return GetRentResults(listpager);
                case SpiderType.Sell:
                    return GetSellResults(listpager);
                default:
                    // Types other than Rent and Sell get no start URL from NextpageInit, so they
                    // are rejected here.
                    throw new ArgumentException(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }
        #endregion

        #region 本机类的属性和方法

        #region 获取租售结果
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> results = new List<RemindHouseInfo>(175);

            #region 获取租售
            HtmlElement htmlResult = null;
            if (listpager.CurrPageHtmlDoc.TryGetHtmlElement(TryGetHEByTagEnum.Attr,
                "div", "listing", ref htmlResult))
            {
                // Each ol element under the listing div is one entry; entries without an anchor
                // whose attribute matches "color000" are skipped.
                foreach (HtmlElement entry in htmlResult.GetElementsByTagName("ol"))
                {
                    HtmlElement ele = null;
                    if (entry.TryGetHtmlElement(TryGetHEByTagEnum.Attr, "a", "color000", ref ele))
                    {
                        RemindHouseInfo rhouse = new RemindHouseInfo(listpager.Key);

                        rhouse.PageURL = ele.GetAttributeString("href", string.Empty).Trim().GetAbsoluteUrl(listpager.RootUrl);
                        rhouse.Title = ele.Text.Trim();

                        //----------------
                        string dateString = string.Empty;

                        // The date runs from the "发布时间:" label to the next "<". An entry is added
                        // only when that label is found and TryParseTime accepts the text, so
                        // entries without a date are dropped.
                        if (entry.HTML.TrySubString1("发布时间:", "<", out dateString))
                        {
                            if (PerDataExtracter.TryParseTime(dateString, ref rhouse))
                            {
                                results.Add(rhouse);
                            }
                        }
                    }
                }
            }
            #endregion

            return results;
        }
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sell list pages share the rent layout and parser.
            return GetRentResults(listpager);
        }
        #endregion

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, _encode);

            HouseData houseData = new HouseData();

            ZjghfwSpiderForBrowser.GetData(context, houseData);

            // Adapter receives info by ref, and the resulting object is returned to the base
            // spider.
            RemindHouseInfo.Adapter(houseData, ref info);
            return info;
           
        }


        #endregion
    }
}
