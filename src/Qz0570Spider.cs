/*
 * Crawls a local classifieds site's rental and sale listings posted by 个人 posters, optionally
 * filtered by an address keyword, and turns each listing row into a RemindHouseInfo. NextpageInit
 * builds the gb2312-encoded start URL per type, GetNextPageUrl follows the page's 下一页 link and
 * re-encodes its query, GetInfoList parses the listing table, and GetInfo completes each entry
 * from its detail page through Qz0570SpiderForBrowser. Rent and sale use separate parsers that
 * differ only in how the posting time is cut from a row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 站点（0570房产网）
    /// 相关方式：WebBrowser浏览器、httpput
    /// </summary>
    public class Qz0570Spider : Spider
    {
        public Qz0570Spider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // gb2312 is also used to percent-encode query values, so the server receives infotype
            // and addr in that encoding.
            _encode = Encoding.GetEncoding("gb2312");
        }

        #region override
        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);

            // Each type gets its own root, later used to resolve relative links; the addr
            // parameter is appended only when a keyword is set, so with an empty keyword the URL
            // ends right after the encoded infotype value. Other spider types keep the base
            // settings.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.RootUrl = "http://www.0570.com/cz/";
                    listpager.ListPageStartUrl = string.Format("http://www.0570.com/cz/index.php?infotype={0}{1}",
                        HttpUtility.UrlEncode("个人", _encode),
                        string.IsNullOrEmpty(listpager.Key.Keyword) ? "" : "&addr=" + HttpUtility.UrlEncode(listpager.Key.Keyword, _encode));
                    break;
                case SpiderType.Sell:
                    listpager.RootUrl = "http://www.0570.com/cs/";
                    listpager.ListPageStartUrl = string.Format("http://www.0570.com/cs/index.php?infotype={0}{1}",
                        HttpUtility.UrlEncode("个人", _encode),
                        string.IsNullOrEmpty(listpager.Key.Keyword) ? "" : "&addr=" + HttpUtility.UrlEncode(listpager.Key.Keyword, _encode));
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            // Returns an empty string when the page has no link whose text is exactly 下一页;
            // otherwise the first such link is used.
            string retstr = string.Empty;

            foreach (HtmlElement aElement in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                if (WebInfoExtracter.FFHelper.EqualsString(aElement.Text, "下一页"))
                {
                    // 通过相对路径获得下一页的全路径:相对路径->绝对路径
                    Uri uriL = new Uri(listpager.RootUrl);
                    Uri uriR = new Uri(uriL, aElement.GetAttributeString("href", ""));
                    retstr = uriR.OriginalString;
                    // If the combined URL carries the raw value 个人 followed by '&', it is replaced
                    // with its gb2312 encoding so the next request matches the first; the keyword
                    // is treated the same way, and neither is replaced when it is not followed by
                    // '&'.
                    retstr = retstr.Replace("infotype=个人&", "infotype=" + HttpUtility.UrlEncode("个人", _encode) + "&");
                    if (!string.IsNullOrEmpty(listpager.Key.Keyword))
                    {
                        retstr = retstr.Replace("addr=" + listpager.Key.Keyword + "&", "addr=" + HttpUtility.UrlEncode(listpager.Key.Keyword, _encode) + "&");
                    }
                    break;
                }
            }
            return retstr;
        }

        /// <summary>
        /// 抓取房源列表
        /// </summary>
        /// <param name="listpager">分页信息</param>
        /// <returns>房源列表</returns>
        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            // Unsupported spider types throw ArgumentException.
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

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // The detail page is read with the gb2312 encoding, and the extracted data is copied
            // back onto the same info object.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();

            Qz0570SpiderForBrowser.GetData(context, data);

            RemindHouseInfo.Adapter(data, ref info);

            return info;
        }
        #endregion
        #region func

        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            // Listings are taken from the first table whose bgcolor is exactly #f4f4f4; a page
            // without such a table yields an empty list.
            List<RemindHouseInfo> retInfos = new List<RemindHouseInfo>(175);
            HtmlElement tableM = null;

            //非常消耗资源和性能（先根据特征得到，以后再遍历）
            foreach (HtmlElement child in listpager.CurrPageHtmlDoc.GetElementsByTagName("table"))
            {
                if (WebInfoExtracter.FFHelper.EqualsString(child.GetAttributeString("bgcolor", string.Empty), "#f4f4f4"))
                {
                    tableM = child;
                    break;
                }
            }

            if (tableM != null)
            {
                foreach (HtmlElement trM in tableM.GetElementsByTagName("tr"))
                {
                    //非常消耗资源
                    List<HtmlElement> aS = trM.GetElementsByTagName("a");
                    // Rows with fewer than two links are skipped; the second link is the listing,
                    // and both its href and text must be non-empty.
                    if (aS != null && aS.Count > 1)
                    {
                        //非常消耗资源
                        HtmlElement aTitle = aS[1];
                        string retstr = aTitle.GetAttributeString("href", string.Empty);
                        string retTitle = aTitle.Text;
                        if (!string.IsNullOrEmpty(retstr) && !string.IsNullOrEmpty(retTitle))
                        {
                            RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                            info.PageURL = WebInfoExtracter.FFHelper.GetAbsoluteUrl(retstr.Trim(), listpager.RootUrl);
                            info.Title = retTitle.Trim();
                            string timeText = string.Empty;
                            // Rental rows carry the time after the #006600 marker inside square
                            // brackets: the first cut ends at ']', the second starts after '['.
                            if (WebInfoExtracter.FFHelper.TrySubString3(trM.HTML, @"#006600", "]", out timeText))
                            {
                                if (WebInfoExtracter.FFHelper.TrySubString3(timeText, @"[", "", out timeText))
                                {
                                    // Rows whose time does not parse are dropped, so only dated
                                    // listings are returned.
                                    if (WebInfoExtracter.PerDataExtracter.TryParseTime(timeText, ref info))
                                    {
                                        retInfos.Add(info);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return retInfos;
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Same table and row rules as the rental parser; only the time extraction differs.
            List<RemindHouseInfo> retInfos = new List<RemindHouseInfo>(175);
            HtmlElement tableM = null;
            foreach (HtmlElement child in listpager.CurrPageHtmlDoc.GetElementsByTagName("table"))
            {
                if (WebInfoExtracter.FFHelper.EqualsString(child.GetAttributeString("bgcolor", string.Empty), "#f4f4f4"))
                {
                    tableM = child;
                    break;
                }
            }

            if (tableM != null)
            {
                foreach (HtmlElement trM in tableM.GetElementsByTagName("tr"))
                {
                    List<HtmlElement> aS = trM.GetElementsByTagName("a");
                    if (aS != null && aS.Count > 1)
                    {
                        HtmlElement aTitle = aS[1];
                        string retstr = aTitle.GetAttributeString("href", string.Empty);
                        string retTitle = aTitle.Text;
                        if (!string.IsNullOrEmpty(retstr) && !string.IsNullOrEmpty(retTitle))
                        {
                            RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                            info.PageURL = WebInfoExtracter.FFHelper.GetAbsoluteUrl(retstr.Trim(), listpager.RootUrl);
                            info.Title = retTitle.Trim();
                            string timeText = string.Empty;
                            // Sale rows take the time from the first bracket pair in the row HTML,
                            // without the colour marker used for rentals.
                            if (WebInfoExtracter.FFHelper.TrySubString3(trM.HTML, @"[", "]", out timeText))
                            {
                                if (WebInfoExtracter.PerDataExtracter.TryParseTime(timeText, ref info))
                                {
                                    retInfos.Add(info);
                                }
                            }
                        }
                    }
                }
            }
            return retInfos;
        }
        #endregion
    }
}
