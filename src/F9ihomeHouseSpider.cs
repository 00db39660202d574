/*
 * Crawls rental and sale listings from a housing site decoded as gb2312. NextpageInit picks the
 * start URL by SpiderType. GetNextPageUrl rebuilds each following list URL from a pagecode token
 * scraped from the current page. GetRentResults reads the first listing table, skipping rows
 * flagged by IsAd and keeping only rows with a parsable time. GetInfo then fills each kept entry
 * from its detail page through F9ihomeSpiderForBrowser.GetData. Sell lists use the same row parser
 * as Rent lists.
 */
using System;
using System.Collections.Generic;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 久久家园房源爬虫
    /// </summary>
    public class F9ihomeHouseSpider : Spider
    {
        public F9ihomeHouseSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            _encode = System.Text.Encoding.GetEncoding("gb2312");
        }

        /// <summary>
        /// The base initialisation must run first; afterwards, only Rent and Sell receive a site
        /// start URL here.
        /// </summary>
        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            listpager.RootUrl = "http://www.9ihome.com/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://www.9ihome.com/INDEX_FANGYUAN_LIST.asp?S_mytype=4";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://www.9ihome.com/INDEX_FANGYUAN_LIST.asp?S_mytype=2";
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            string pagecode = string.Empty;
            // The token is cut in two steps. The first step takes the text after 'pagecode' up to
            // the next <input. The second step takes the part between the first pair of single
            // quotes.
            FFHelper.TrySubString1(listpager.CurrPageHtml, "'pagecode'", "<input", out pagecode);
            FFHelper.TrySubString1(pagecode, "'", "'", out pagecode);
            // The next URL always starts from the start URL rather than the current one. For
            // example, token abc and CurrPageNO 3 give ...S_mytype=4&pagecode=abc&page=3. The
            // token is URL-encoded with gb2312, so non-ASCII characters become gb2312 percent
            // bytes.
            return string.Format("{0}&pagecode={1}&page={2}", listpager.ListPageStartUrl,System.Web.HttpUtility.UrlEncode(pagecode,_encode), listpager.CurrPageNO);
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
        /// Returns true exactly when the HTML contains the image name tuijian.gif; otherwise
        /// returns false.
        /// </summary>
        public bool IsAd(string html)
        {
            bool isAd = false;

            if (FFHelper.ContainsString(html, "tuijian.gif"))
            {
                isAd = true;
            }
            return isAd;
        }

        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>();

            foreach (HtmlElement he in listpager.CurrPageHtmlDoc.GetElementsByTagName("table"))
            {
                // Only the first table whose bgcolor equals #ababad is read; the break at its end
                // stops the scan after that table.
                if (FFHelper.EqualsString(he.GetAttributeString("bgcolor", ""), "#ababad"))
                {
                    foreach (HtmlElement heP1 in he.GetElementsByTagName("tr"))
                    {
                        // Rows for which IsAd is true are skipped before any field is read.
                        if (IsAd(heP1.HTML))
                        {
                            continue;
                        }

                        HtmlElement heUrl = null;
                        // Rows without a link, such as header or spacer rows, produce no entry.
                        if (OpenlabHtmlHelper.TryGetTopHtmlElement(heP1, "a", ref heUrl))
                        {
                            RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                            info.PageURL = FFHelper.GetAbsoluteUrl(heUrl.GetAttributeString("href", "").Trim(),
                                listpager.RootUrl);
                            info.Title = heUrl.Text;

                            //找时间
                            string t = string.Empty;
                            // The time text is cut in two steps. The first step takes everything
                            // from <font up to the next <, which includes the tag attributes. The
                            // second step keeps only what follows the first >.
                            if (FFHelper.TrySubString3(heP1.HTML, "<font", "<", out t))
                            {
                                if (FFHelper.TrySubString3(t, ">", "", out t))
                                {
                                    //12月23 修改为当年的年份
                                    if (t.Contains("月") )
                                    {
                                        t = DateTime.Now.Year + "年" + t;
                                    }

                                    // Texts without 月 reach TryParseTime unchanged. The row is
                                    // added only if the parse succeeds.
                                    if (PerDataExtracter.TryParseTime(t, ref info))
                                    {
                                        infos.Add(info);
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }
            return infos;
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sale lists share the rent row layout and parser.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // Detail parsing is delegated to the static F9ihomeSpiderForBrowser.GetData with a
            // context built from the listing and gb2312. Adapter then moves the filled HouseData
            // back into info.
            CollectContext context = new CollectContext(info,_encode);
            HouseData data = new HouseData();
            F9ihomeSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }
    }
}
