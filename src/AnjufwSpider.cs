/*
 * Crawls one house-listing site for rent and sell posts. NextpageInit sets the root and the first
 * list page, GetNextPageUrl derives each following page from the current URL, and GetInfoList
 * turns a list page into RemindHouseInfo items. Rent and sell lists go through the same parser.
 * GetInfo fills one item from its detail page by handing it to AnjufwSpiderForBrowser.GetData,
 * then copies the result back with RemindHouseInfo.Adapter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 安居房产网 house.cnyw.net
    /// </summary>
    public class AnjufwSpider : Spider
    {
        public AnjufwSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // _encode is inherited and is not declared in this class. Setting it here means the
            // CollectContext built in GetInfo gets GB2312 for this site's detail pages.
            _encode = Encoding.GetEncoding("gb2312");
        }

        #region 采集列表

        /// <summary>
        /// 根据查询条件初始化列表信息
        /// </summary>
        /// <param name="listpager"></param>
        protected override void NextpageInit(Listpager listpager)
        {
            //默认地址
            base.NextpageInit(listpager);

            // Relative hrefs found on list pages are made absolute against this root in
            // GetRentResults.
            listpager.RootUrl = "http://house.cnyw.net/";

            // Types other than Rent and Sell keep whatever ListPageStartUrl base.NextpageInit gave
            // them. GetInfoList throws for those types anyway.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://house.cnyw.net/rent.php?member=1&status=1&page=1";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://house.cnyw.net/sell.php?member=1&status=1&page=1";
                    break;
            }
        }

        /// <summary>
        /// 获取下一页
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        protected override string GetNextPageUrl(Listpager listpager)
        {
            // Passes the query parameter name "page" and a step of 1 to Listpagers.GetNextPageUrl.
            // The next URL is therefore built from the current URL, not read from a link on the
            // page.
            return Listpagers.GetNextPageUrl(listpager.CurrPageUrl, "page", 1);
        }

        /// <summary>
        /// 获取信息列表
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            // Dispatches on the key's type. Any other SpiderType raises ArgumentException instead
            // of returning an empty list.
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

        #region 获取信息列表

        /// <summary>
        /// 获取租接口
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>();

            HtmlElement pageleft1 = null;
            // The div with id pageleft1 only gates the scan: without it the result is empty. When
            // it is found, the loop walks every table in the whole document, not just the tables
            // inside that div.
            if (listpager.CurrPageHtmlDoc.TryGetHtmlElement(TryGetHEByTagEnum.Id, "div", "pageleft1", ref pageleft1))
            {
                foreach (HtmlElement table in listpager.CurrPageHtmlDoc.GetElementsByTagName("table"))
                {
                    List<HtmlElement> tds = table.GetElementsByTagName("td");
                    // A table counts as a listing only if its second cell holds a link and it has
                    // a seventh cell (tds[6]) with a parseable time.
                    if (tds.Count > 1)
                    {
                        HtmlElement aTag = null;
                        if (tds[1].TryGetTopHtmlElement("a", ref aTag))
                        {
                            RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                            // A missing href gives an empty string, which is trimmed and then made
                            // absolute against RootUrl.
                            info.PageURL = aTag.GetAttributeString("href", "").Trim().GetAbsoluteUrl(listpager.RootUrl);
                            // The title is the link text as it is, not trimmed.
                            info.Title = aTag.Text;
                            if (tds.Count > 6)
                            {
                                // TryParseTime writes the parsed time into info. An item whose
                                // seventh cell does not parse is dropped, even though its link and
                                // title were already read.
                                if (PerDataExtracter.TryParseTime(tds[6].Text, ref info))
                                {
                                    infos.Add(info);
                                }
                            }
                        }
                    }
                }
            }

            return infos;
        }

        /// <summary>
        /// 获取售接口
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sell list pages are parsed exactly like rent pages, so the rent parser is reused
            // unchanged.
            return GetRentResults(listpager);
        }
        #endregion

        #endregion

        #region 采集单个

        /// <summary>
        /// 获取房源详细信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // The context is built from the item and _encode, so the detail page is read with the
            // GB2312 encoding set in the constructor.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            AnjufwSpiderForBrowser.GetData(context, data);
            // Adapter takes info by ref and writes the extracted HouseData into it; that info is
            // what the method returns.
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }
        #endregion

    }
}
