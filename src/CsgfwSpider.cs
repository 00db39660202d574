/*
 * Crawls rental and sale listings from a housing site whose pages are decoded as gb2312.
 * NextpageInit sets the root and start URLs, and GetInfoList turns the current list page into
 * RemindHouseInfo entries carrying URL, title and time. GetInfo then fills each entry from its
 * detail page through the static CsgfwSpiderForBrowser.GetData. Rent and Sell lists go through the
 * same parser, and the next list URL is derived from the current one using the key page.
 */
using System;
using System.Collections.Generic;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 长沙购房网(www.csgfw.cn)房源爬虫
    /// </summary>
    public class CsgfwSpider : Spider
    {
        public CsgfwSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            _encode = System.Text.Encoding.GetEncoding("gb2312");
        }

        /// <summary>
        /// The base initialisation runs first, and then the root URL and the start URL for the
        /// SpiderType are overwritten. For a type other than Rent or Sell, the start URL keeps
        /// whatever the base set.
        /// </summary>
        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            listpager.RootUrl = "http://www.csgfw.cn/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://www.csgfw.cn/search.php?chid=2&caid=4&mchid=1";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://www.csgfw.cn/search.php?chid=3&caid=3&mchid=1";
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            return Listpagers.GetNextPageUrl(listpager.CurrPageUrl, "page", 1);
        }

        /// <summary>
        /// Only Rent and Sell have list parsers; any other SpiderType throws, so the page yields no
        /// entries.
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

        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>();

            HtmlElement he = null;
            // Entries are searched only inside the div matched by the attribute value
            // house-list-body. If that div is missing, the method returns an empty list.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.Attr,
                "div", "house-list-body", ref he))
            {
                foreach (HtmlElement heP in he.GetElementsByTagName("div"))
                {
                    // Only div elements whose CSS class equals appraise count as listing entries;
                    // all other nested divs are skipped.
                    if (!FFHelper.EqualsString(heP.CssClass, "appraise"))
                    {
                        continue;
                    }

                    HtmlElement heUrl = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(heP, "a", ref heUrl))
                    {
                        RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                        // The first link in the entry supplies both the title and the URL, which
                        // is made absolute against RootUrl.
                        info.PageURL = FFHelper.GetAbsoluteUrl(heUrl.GetAttributeString("href", "").Trim(),
                            listpager.RootUrl);
                        info.Title = heUrl.Text;

                        //找时间
                        string t = string.Empty;
                        // The time comes from the first span in the entry's HTML. An entry is
                        // added only when TryParseTime accepts that text, so entries without a
                        // span or without a parsable time are dropped silently.
                        if (FFHelper.TrySubString3(heP.HTML, "<span>", "</span>", out t))
                        {
                            if (PerDataExtracter.TryParseTime(t, ref info))
                            {
                                infos.Add(info);
                            }
                        }
                    }
                }
            }
            return infos;
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sale lists reuse the rent parser, so both list pages must share the same markup.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // The context is built from the listing and the gb2312 encoding set in the
            // constructor. The shared static parser fills a fresh HouseData, and Adapter carries
            // the result back into info.
            CollectContext context = new CollectContext(info,_encode);
            HouseData data = new HouseData();
            CsgfwSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }
    }
}
