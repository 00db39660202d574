/*
 * Holds the paging state that Spider.GetInfos fills page by page: start URL, current URL, its HTML
 * and parsed document, and page number, which GetInfoList and GetNextPageUrl read.
 */
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter
{
    /// <summary>
    /// 列表分页信息：起始页、根地址和当前页
    /// </summary>
    public class Listpager
    {
        public Listpager(SpiderKey key)
        {
            Key = key;
        }

        public SpiderKey Key { get; private set; }

        /// <summary>
        /// 相对地址以它为基准
        /// </summary>
        public string RootUrl = string.Empty;
        public string ListPageStartUrl = string.Empty;
        public string CurrPageUrl = string.Empty;
        public string CurrPageHtml = string.Empty;
        public HtmlDocument CurrPageHtmlDoc;
        /// <summary>
        /// 当前页号，从1开始
        /// </summary>
        public int CurrPageNO;
    }
}
