/*
 * Crawls a property site's rent or sale list pages by overriding Spider's hooks. NextpageInit sets
 * the root URL and a start list URL chosen by spider type, and GetNextPageUrl follows the "下一页"
 * link. GetInfoList turns each list page into RemindHouseInfo entries holding URL, title and
 * refresh time. GetInfo loads one detail page, lets CqqqSpiderForBrowser fill a HouseData from it,
 * and copies those fields back into the entry. Sale lists are parsed by the rent parser.
 */
using System.Collections.Generic;
using HouseClient;
using Openlab.Utils.Html;
using System;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 重庆房产信息网 http://esf.cq.qq.com/
    /// </summary>
    public class CqqqSpider : Spider
    {
        /// <summary>
        /// No encoding is set here, so _encode keeps whatever the base class gives it.
        /// </summary>
        public CqqqSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
        }

        protected override void NextpageInit(Listpager listpager)
        {
            // Base initialization runs first, and then the site's root and start URLs are set on
            // top of it. Any other spider type leaves the start URL unchanged.
            base.NextpageInit(listpager);


            listpager.RootUrl = "http://esf.cq.qq.com/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://esf.cq.qq.com/c=zu&q=v22";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://esf.cq.qq.com/c=fang&q=v22";
                    break;
            }
            
        }

        /// <summary>
        /// Scans every link on the current page and takes the first whose text contains "下一页",
        /// resolved against RootUrl. When no such link exists, as on a last page, the result is an
        /// empty string.
        /// </summary>
        protected override string GetNextPageUrl(Listpager listpager)
        {
            string url = string.Empty;
            foreach (HtmlElement he in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                if (FFHelper.ContainsString(he.Text, "下一页"))
                {
                    url = FFHelper.GetAbsoluteUrl(he.GetAttributeString("href", ""), listpager.RootUrl);
                    break;
                }
            }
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
            // 175 is only the initial capacity; the list grows past it as needed.
            List<RemindHouseInfo> list = new List<RemindHouseInfo>(175);

            HtmlElement divOuter = null;
            // A page without the "house_list" div yields an empty list.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc,
                TryGetHEByTagEnum.Attr, "div", "house_list", ref divOuter))
            {
                foreach (HtmlElement dl in (divOuter.GetElementsByTagName("dl")))
                {
                    // Only dl elements whose class equals "con" are listing entries; all others
                    // are skipped.
                    if (!FFHelper.EqualsString(dl.GetAttributeString("class", string.Empty), "con"))
                        continue;

                    HtmlElement h3 = null;
                    // The link is the first "a" under the entry's first "h3", and the time comes
                    // from the "up" span. If any of the three is missing, the entry is skipped.
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(dl, "h3", ref h3))
                    {
                        HtmlElement ha = null;
                        if (OpenlabHtmlHelper.TryGetTopHtmlElement(h3, "a", ref ha))
                        {

                            HtmlElement span = null;
                            if (OpenlabHtmlHelper.TryGetHtmlElement(dl, TryGetHEByTagEnum.Attr, "span", "up", ref span))
                            {
                                string href = ha.GetAttributeString("href", string.Empty);
                                string title = ha.Text;
                                string refreshTimeStr = span.Text;
                                // Entries without an href or a title are dropped.
                                if (!string.IsNullOrEmpty(href) && !string.IsNullOrEmpty(title))
                                {
                                    RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                                    info.PageURL = FFHelper.GetAbsoluteUrl(href.Trim(), listpager.RootUrl);
                                    info.Title = title.Trim();

                                    // TryParseTime writes the refresh time into info. The entry is
                                    // kept only when that parse succeeds.
                                    if (PerDataExtracter.TryParseTime(refreshTimeStr, ref info))
                                    {
                                        list.Add(info);
                                    }
                                }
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
            // The detail page is read with the spider's encoding into a fresh HouseData. Adapter
            // then writes its fields into the same info instance, which is returned.
            CollectContext context = new CollectContext(info, _encode);
            HouseData houseData = new HouseData();
            CqqqSpiderForBrowser.GetData(context, houseData);
            RemindHouseInfo.Adapter(houseData, ref info);
            return info;

        }


    }
}
