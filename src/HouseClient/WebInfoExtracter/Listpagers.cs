/*
 * Two ways to find the next list page: raising a page-number parameter in the URL, or following
 * the page's "next page" link; Spider.GetInfos stops paging on an empty result.
 */
using System;
using System.Text.RegularExpressions;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter
{
    /// <summary>
    /// 下一页地址的通用算法
    /// </summary>
    public static class Listpagers
    {
        /// <summary>
        /// 把地址里的页号参数加上step，例如page=1变成page=2；参数名写成小写；
        /// 地址里没有该参数时当作第1页，追加下一页的参数
        /// </summary>
        public static string GetNextPageUrl(string url, string param, int step)
        {
            string name = param.ToLower();
            // The parameter must follow ? or &, so "subpage=" is not taken for "page="; its name
            // matches in any case, and an empty value counts as 0.
            Regex regex = new Regex(@"([?&])" + Regex.Escape(param) + @"=(\d*)", RegexOptions.IgnoreCase);
            Match match = regex.Match(url);
            if (!match.Success)
            {
                // No parameter counts as page 1, e.g. "list.php" with step 1 gives
                // "list.php?page=2", and "list.php?a=1" gives "list.php?a=1&page=2".
                return string.Format("{0}{1}{2}={3}", url, url.Contains("?") ? "&" : "?", name, 1 + step);
            }
            int page;
            int.TryParse(match.Groups[2].Value, out page);
            // Only the matched part changes, e.g. "list.php?Page=3&x=1" with param "page" and step
            // 1 gives "list.php?page=4&x=1".
            return url.Substring(0, match.Index) + match.Groups[1].Value + name + "=" + (page + step) + url.Substring(match.Index + match.Length);
        }

        /// <summary>
        /// 页面上文字为“下一页”(或“下页”)的链接，转成绝对地址；没有时为空
        /// </summary>
        public static string GetNextPageUrl2(HtmlDocument doc, string url)
        {
            // Only the first anchor with that text decides; if its href is empty, a fragment or
            // script, the result is empty even when a later link would do.
            foreach (HtmlElement a in doc.GetElementsByTagName("a"))
            {
                string text = a.Text.Trim();
                if (text == "下一页" || text == "下页")
                {
                    string href = a.GetAttributeString("href", string.Empty).Trim();
                    if (href.Length == 0 || href.StartsWith("#") || href.StartsWith("javascript", StringComparison.OrdinalIgnoreCase))
                    {
                        return string.Empty;
                    }
                    return FFHelper.GetAbsoluteUrl(href, url);
                }
            }
            return string.Empty;
        }
    }
}
