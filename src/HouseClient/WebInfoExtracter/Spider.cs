/*
 * Crawls a site's list pages in turn and fetches each listed house's detail page, leaving the
 * site-specific steps to subclasses. GetInfos calls NextpageInit once, then for each page loads
 * the HTML into the shared Listpager, asks GetInfoList for its houses, passes each to GetInfo and
 * asks GetNextPageUrl for the following page. NextpageInit must set ListPageStartUrl; the base
 * version leaves it empty, and then GetInfos returns an empty list.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter
{
    /// <summary>
    /// 网站采集器：按页抓取列表，再抓取每条房源的详细页
    /// </summary>
    public abstract class Spider
    {
        /// <summary>
        /// 一次采集最多抓取的列表页数
        /// </summary>
        public const int MaxPageCount = 10;

        protected Encoding _encode = Encoding.UTF8;
        /// <summary>
        /// 列表页请求带上的Cookie
        /// </summary>
        protected CookieContainer _cookies = new CookieContainer();

        protected Spider(SpiderKey spiderKey)
        {
            Key = spiderKey;
        }

        public SpiderKey Key { get; private set; }

        public Encoding Encode
        {
            get { return _encode; }
        }

        /// <summary>
        /// 采集：从起始页开始逐页抓取列表，抓取每条房源的详细页。
        /// 下一页为空、重复、取不到、没有房源或到了页数上限时结束。
        /// </summary>
        public List<RemindHouseInfo> GetInfos()
        {
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>();
            Listpager listpager = new Listpager(Key);
            NextpageInit(listpager);
            HashSet<string> visited = new HashSet<string>();
            string url = listpager.ListPageStartUrl;
            // visited.Add returns false for a URL already fetched, which stops pages that link
            // back to each other.
            while (!string.IsNullOrEmpty(url) && visited.Add(url))
            {
                listpager.CurrPageUrl = url;
                try
                {
                    listpager.CurrPageHtml = ToolSet.GetHtml(url, _encode, _cookies);
                }
                catch (WebException ex)
                {
                    RemindLogManager.Error(string.Format("list page {0}: {1}", url, ex.Message));
                    break;
                }
                listpager.CurrPageHtmlDoc = HtmlDocument.Create(listpager.CurrPageHtml);
                List<RemindHouseInfo> pageInfos = GetInfoList(listpager);
                if (pageInfos == null || pageInfos.Count == 0)
                {
                    break;
                }
                foreach (RemindHouseInfo info in pageInfos)
                {
                    infos.Add(GetInfo(info));
                }
                // CurrPageNO starts at 1 and is checked before the increment, so at most
                // MaxPageCount list pages are fetched.
                if (listpager.CurrPageNO >= MaxPageCount)
                {
                    break;
                }
                // GetNextPageUrl 看到的是它要构造的那一页的页号
                listpager.CurrPageNO++;
                url = GetNextPageUrl(listpager);
            }
            return infos;
        }

        /// <summary>
        /// 根据查询条件初始化列表信息：从第1页开始
        /// </summary>
        protected virtual void NextpageInit(Listpager listpager)
        {
            listpager.CurrPageNO = 1;
            listpager.CurrPageUrl = string.Empty;
        }

        /// <summary>
        /// 下一页：当前页上的“下一页”链接
        /// </summary>
        protected virtual string GetNextPageUrl(Listpager listpager)
        {
            return Listpagers.GetNextPageUrl2(listpager.CurrPageHtmlDoc, listpager.CurrPageUrl);
        }

        /// <summary>
        /// 当前列表页上的房源
        /// </summary>
        protected abstract List<RemindHouseInfo> GetInfoList(Listpager listpager);

        /// <summary>
        /// 抓取并解析一条房源的详细页
        /// </summary>
        protected abstract RemindHouseInfo GetInfo(RemindHouseInfo info);
    }
}
