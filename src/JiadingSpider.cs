/*
 * Crawls a site's housing listings in UTF-8. NextpageInit sets the root and first list URL by
 * spider type, and GetNextPageUrl builds the next URL from the current one's pagenumber parameter.
 * GetInfoList turns each list page into RemindHouseInfo entries. GetInfo fills a fresh HouseData
 * for one entry through JiadingSpiderForBrowser.GetData and copies it back with
 * RemindHouseInfo.Adapter.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Openlab.Utils.Html;
using HouseClient;

namespace HouseClient.WebInfoExtracter.Website
{
    public class JiadingSpider : Spider
    {
        #region Initial
        public JiadingSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            this._encode = System.Text.Encoding.UTF8;
        }
        #endregion

        #region Methods
        #region GetNextPageUrl

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);

            listpager.RootUrl = "http://www.jiading.com.cn/house/";
            // Only Rent and Sell get a start URL, and the two differ only in the type parameter;
            // any other type keeps what the base init set.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://www.jiading.com.cn/house/search.php?type=1&area=&housetype=&price=&m2=&zj=p";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://www.jiading.com.cn/house/search.php?type=3&area=&housetype=&price=&m2=&zj=p";
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            // Paging goes by the pagenumber query parameter of the current URL rather than by a
            // link on the page.
            return Listpagers.GetNextPageUrl(listpager.CurrPageUrl, "pagenumber", 1);
        }

        #endregion
        #region GetInfoList
        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    return GetRentResults(listpager);
                case SpiderType.Sell:
                    return GetSellResults(listpager);
                default:
                    // Any type besides Rent and Sell is rejected here rather than yielding an
                    // empty list.
                    throw new ArgumentException(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }

        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> results = new List<RemindHouseInfo>(175);

            HtmlElement tableElement = null;
            // The listing table is recognised only by cellpadding="4" and the first match is
            // taken; with none, the result is an empty list.
            foreach (HtmlElement element in listpager.CurrPageHtmlDoc.GetElementsByTagName("table"))
            {
                if (FFHelper.EqualsString(element.GetAttributeString("cellpadding", ""), "4"))
                {
                    tableElement = element;
                    break;
                }
            }
            if (tableElement != null)
            {

                foreach (HtmlElement element in tableElement.GetElementsByTagName("tr"))
                {

                    HtmlElement aElement = null;
                    // Rows without a link, such as header rows, are skipped.
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(element, "a", ref aElement))
                    {
                        RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                        info.PageURL = FFHelper.GetAbsoluteUrl(aElement.GetAttributeString("href", string.Empty).Trim(), listpager.RootUrl);
                        info.Title = element.GetElementsByTagName("font")[0].Text;

                        // The posting time is read from the seventh cell; a row whose time does
                        // not parse is left out.
                        HtmlElement timeCell = element.GetElementsByTagName("td")[6];

                        if (PerDataExtracter.TryParseTime(timeCell.Text, ref info))
                        {
                            results.Add(info);
                        }

                    }
                }
            }
            return results;
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sale lists share the table layout, so the rent parser is reused.
            return GetRentResults(listpager);
        }
        #endregion
        #region GetInfo
        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, this._encode);

            HouseData data = new HouseData();

            JiadingSpiderForBrowser.GetData(context, data);

            RemindHouseInfo.Adapter(data, ref info);

            return info;
        }
        #endregion

        #endregion
    }
}
