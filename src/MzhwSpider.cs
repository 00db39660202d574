/*
 * Crawls rental and sale listings from one property site in UTF-8 as a Spider subclass.
 * NextpageInit picks the start page by type, and GetNextPageUrl hands paging to
 * Listpagers.GetNextPageUrl2. GetInfoList reads each list page into RemindHouseInfo entries with
 * URL, title and update time. GetInfo completes each entry from its detail page through
 * MzhwSpiderForBrowser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Openlab.Utils.Html;
using HouseClient;
using HouseClient.WebInfoExtracter.Website;


namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 株洲绵州娃
    /// 2014年3月10日
    /// http://mzhw.com/rent/list-u1.html
    /// http://mzhw.com/sale/list-u1.html
    /// </summary>
    public class MzhwSpider : Spider
    {
        /// <summary>
        /// 株洲
        /// 构造器
        /// </summary>
        public MzhwSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            _encode = Encoding.UTF8;
        }

        protected override void NextpageInit(Listpager listpager)
        {
            // No RootUrl is set here, so list links are resolved against the current page URL
            // instead.
            base.NextpageInit(listpager);
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://mzhw.com/rent/list-u1.html";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://mzhw.com/sale/list-u1.html";
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            // The next link is looked for in the current parsed page and resolved relative to that
            // page's URL.
            return Listpagers.GetNextPageUrl2(listpager.CurrPageHtmlDoc, listpager.CurrPageUrl);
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


        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>();

            HtmlElement he = null;
            // Listings sit in the table found by the "FyList" attribute; without it the result is
            // empty.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.Attr, "table", "FyList", ref he))
            {

                foreach (HtmlElement element in he.GetElementsByTagName("td"))
                {
                    // Only cells whose class is "info" are listing entries, and only the first
                    // top-level link in each is used.
                    if (!FFHelper.EqualsString(element.CssClass, "info")) continue;

                    HtmlElement link = null;
                    if (!OpenlabHtmlHelper.TryGetTopHtmlElement(element, "a", ref link))
                        continue;

                    RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                    // Resolved against CurrPageUrl, since this spider sets no RootUrl.
                    info.PageURL = FFHelper.GetAbsoluteUrl(link.GetAttributeString("href", "").Trim(), listpager.CurrPageUrl);
                    info.Title = link.Text;

                    //2014-06-20 更新==2014-06-20 12:07:07 曝光次数:171次 点击次数:12次超级好的东西超省心 
                    //取得更新时间
                    // The date in any year, up to "更新": "2014-06-20 更新" yields "2014-06-20 ".
                    string value = Regex.Match(element.Text, @"\d{4}-[^更]*(?=更新)").Value;
                    // Cells with no date before "更新" are skipped, and so are those whose date text
                    // TryParseTime rejects.
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (PerDataExtracter.TryParseTime(value, ref info))
                            infos.Add(info);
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
            // Sale lists reuse the rental parser unchanged.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // Detail fields go into a fresh HouseData, which Adapter merges back into the same
            // info before it is returned.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            MzhwSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }

    }
}
