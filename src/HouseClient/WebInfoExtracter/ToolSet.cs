/*
 * Fetches pages over HTTP GET and finds links by their text; Spider uses GetHtml for list pages,
 * and TryGetGoalAnchorUrl fetches a page to locate one named link.
 */
using System.IO;
using System.Net;
using System.Text;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter
{
    /// <summary>
    /// 采集用的工具：取页面、找链接
    /// </summary>
    public static class ToolSet
    {
        /// <summary>
        /// 取页面上文字为anchorText的链接的绝对地址；没有时返回false
        /// </summary>
        public static bool TryGetGoalAnchorUrl(string url, Encoding encoding, string anchorText, out string goalUrl)
        {
            goalUrl = string.Empty;
            // This fetch passes no cookie container, so no cookies are kept or sent.
            HtmlDocument doc = HtmlDocument.Create(GetHtml(url, encoding, null));
            foreach (HtmlElement a in doc.GetElementsByTagName("a"))
            {
                // The first anchor whose trimmed text equals anchorText decides; later anchors are
                // not looked at.
                if (a.Text.Trim() == anchorText)
                {
                    goalUrl = FFHelper.GetAbsoluteUrl(a.GetAttributeString("href", string.Empty).Trim(), url);
                    return goalUrl.Length > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// 用GET取页面，按encoding解码
        /// </summary>
        internal static string GetHtml(string url, Encoding encoding, CookieContainer cookies)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // A null container leaves cookies unhandled; GetResponse throws WebException on failed
            // requests and error statuses, which GetInfos catches.
            request.CookieContainer = cookies;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
