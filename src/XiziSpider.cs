/*
 * Crawls fixed rent and sale list pages of a property site, decoded as GB2312, by overriding
 * Spider's hooks. NextpageInit sets the root URL and a start URL chosen by spider type.
 * GetRentResults keeps "h_detail" list items whose link URL does not contain "agent". Each kept
 * item is dated by its update time, or by its publish time when no update time is shown. GetInfo
 * fills each entry from its detail page through XiziSpiderForBrowser, and sale lists use the rent
 * parser.
 */
using System.Collections.Generic;
using HouseClient;
using Openlab.Utils.Html;
using System;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// http://house.xizi.com/zlt/
    /// 大众网http://house.xizi.com/
    /// </summary>
    public class XiziSpider : Spider
    {
        public XiziSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // Pages are decoded as GB2312, and GetInfo passes the same encoding into
            // CollectContext.
            _encode = System.Text.Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            // Base initialization runs before the site-specific URLs are set.
            base.NextpageInit(listpager);


            listpager.RootUrl = "http://house.xizi.com/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://house.xizi.com/esf/rent/person/81";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://house.xizi.com/esf/sale/person/81";
                    break;
            }
            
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
            // 175 is only the initial capacity; the list grows as needed.
            List<RemindHouseInfo> list = new List<RemindHouseInfo>(175);

            HtmlElement divOuter = null;
            // A page without the "result_show" div yields an empty list.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc,
                TryGetHEByTagEnum.Attr, "div", "result_show", ref divOuter))
            {
                foreach (HtmlElement li in (divOuter.GetElementsByTagName("li")))
                {

                    #region 获取总的Li
                    // Only li elements with class "h_detail" are listing entries.
                    if (!FFHelper.EqualsString(li.CssClass, "h_detail"))
                        continue;
                    #endregion

                    #region 基础信息
                    HtmlElement dd = null;
                    // The URL and title come from the first link inside the item's first dd.
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(li, "dd", ref dd))
                    {
                        HtmlElement a = null;
                        if (OpenlabHtmlHelper.TryGetTopHtmlElement(dd, "a", ref a))
                        {
                            RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                            info.PageURL = FFHelper.GetAbsoluteUrl(a.GetAttributeString("href", string.Empty).Trim(), listpager.RootUrl);
                            info.Title = a.Text.Trim();

                            // Entries whose absolute URL contains "agent" are skipped.
                            // string.Contains is case-sensitive, so only that exact lowercase form
                            // excludes an entry.
                            if (info.PageURL.Contains("agent"))
                            {
                                continue;
                            }
                            HtmlElement span = null;
                            // The "update_time" span is preferred, and "publish_time" is read only
                            // when no update span exists. If an update span is present but fails
                            // to parse, the entry is dropped without trying the publish time.
                            if (OpenlabHtmlHelper.TryGetHtmlElement(dd, TryGetHEByTagEnum.Attr, "span", "update_time", ref span))
                            {
                                if (PerDataExtracter.TryParseTime(span.Text, ref info))
                                {
                                    list.Add(info);
                                }
                            }
                            else if (OpenlabHtmlHelper.TryGetHtmlElement(dd, TryGetHEByTagEnum.Attr, "span", "publish_time", ref span))
                            {
                                if (PerDataExtracter.TryParseTime(span.Text, ref info))
                                {
                                    list.Add(info);
                                }
                            }
                        }
                    }
                    #endregion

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
            // The detail page is read into a fresh HouseData with the spider's encoding. Adapter
            // then writes its fields into the same info instance, which is returned.
            CollectContext context = new CollectContext(info, _encode);
            HouseData houseData = new HouseData();
            XiziSpiderForBrowser.GetData(context, houseData);
            RemindHouseInfo.Adapter(houseData, ref info);
            return info;

        }
    }
}
