/*
 * Carries one detail page to the parsers: its URL, source, parsed Openlab document and encoding.
 * The fetching constructor downloads the page through ToolSet.GetHtml, and the browser one reads
 * the displayed document stream. Both pass through the private constructor, so the document is
 * always built from the same html it stores. The parameterless constructor leaves HtmlDocument
 * null, so callers must fill every field themselves.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using HtmlDocument = Openlab.Utils.Html.HtmlDocument;

namespace HouseClient.WebInfoExtracter
{
    /// <summary>
    /// 一个详细页：地址、源码、文档和编码；IsBrowser表示页面来自浏览器
    /// </summary>
    public class CollectContext
    {
        public string Html = string.Empty;
        public string PageUrl = string.Empty;
        public bool IsBrowser;
        public HtmlDocument HtmlDocument;
        public Encoding Encoding = Encoding.UTF8;

        public CollectContext()
        {
        }

        /// <summary>
        /// 按encoding抓取房源的详细页
        /// </summary>
        public CollectContext(RemindHouseInfo info, Encoding encoding)
            : this(info.PageURL, ToolSet.GetHtml(info.PageURL, encoding, null), encoding)
        {
        }

        /// <summary>
        /// 浏览器里显示的页面
        /// </summary>
        public CollectContext(WebBrowser browser, Encoding encoding)
            : this(browser.Url.ToString(), new StreamReader(browser.DocumentStream, encoding).ReadToEnd(), encoding)
        {
            // This runs after the chained constructor, so only pages read from a browser are
            // marked.
            IsBrowser = true;
        }

        private CollectContext(string url, string html, Encoding encoding)
        {
            PageUrl = url;
            Html = html;
            HtmlDocument = HtmlDocument.Create(html);
            Encoding = encoding;
        }
    }
}
