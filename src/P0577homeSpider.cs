/*
 * Crawls rent and sale listings of a site, each on its own host. NextpageInit fixes the root and
 * first list URL, GetNextPageUrl follows the 后页 link, and GetInfoList reads the listing table of
 * the current page. GetInfo fills a new HouseData through P0577homeSpiderForBrowser.GetData and
 * copies it into the entry with RemindHouseInfo.Adapter. The constructor leaves _encode to the
 * base class.
 */
using System
	;
using System.Collections.Generic;
	
using Openlab.Utils.Html;
using HouseClient;

namespace HouseClient.WebInfoExtracter.Website
{
    public class P0577homeSpider : Spider
    {
        #region Initial
        public P0577homeSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
        }
        #endregion

        #region Methods
        #region nextpage
        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    // Relative links on list pages are resolved against this root, so it must
                    // match the host of the start URL below it.
                    listpager.RootUrl = @"http://rent.0577home.net/";
                    listpager.ListPageStartUrl = "http://rent.0577home.net/search_gr/type/2/property//page/1.html";
                    break;
                case SpiderType.Sell:
                    listpager.RootUrl = @"http://house.0577home.net/";
                    listpager.ListPageStartUrl = "http://house.0577home.net/search_gr/x/51/type/1/property//page/1.html";
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            string s = string.Empty;
            // The first anchor whose text contains 后页 wins, and its href is made absolute against
            // the root. With no such anchor the method returns an empty string.
            foreach (HtmlElement element in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                if (FFHelper.ContainsString(element.Text, "后页"))
                {
                    s = FFHelper.GetAbsoluteUrl(element.GetAttributeString("href", ""), listpager.RootUrl);
                    break;
                }
            }

            return s;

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
                    // Only Rent and Sell are handled; any other type throws.
                    throw new Exception(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }

        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> resultList = new List<RemindHouseInfo>();


            HtmlElement tableElement = null;
            // The table is found by its housesearchlist attribute; a page without it yields an
            // empty list.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc,
                TryGetHEByTagEnum.Attr, "table", "housesearchlist", ref tableElement))
            {
                foreach (HtmlElement trElement in tableElement.GetElementsByTagName("tr"))
                {
                    // Each row's second cell holds both the listing link, whose text becomes the
                    // title, and the poster block.
                    HtmlElement td = trElement.GetElementsByTagName("td")[1];

                    HtmlElement aElement = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(td, "a", ref aElement))
                    {
                        RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                        info.PageURL = FFHelper.GetAbsoluteUrl(aElement.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                        info.Title = aElement.Text;
                        string dateString = string.Empty;
                        // The date is cut in two steps: from the username element to the end of
                        // the cell, then the text between the first two closing span tags. An
                        // entry whose date is missing or does not parse is dropped.
                        if (FFHelper.TrySubString1(td.HTML, "\"username\"", "</td>", out dateString))
                        {
                            if (FFHelper.TrySubString1(dateString, "</span>", "</span>", out dateString))
                            {

                                if (PerDataExtracter.TryParseTime(dateString, ref info))
                                {
                                    resultList.Add(info);
                                }
                            }
                        }
                    }
                }
            }

            return resultList;
        }
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sale listings share the table layout, so the rent parser serves both.
            return GetRentResults(listpager);
        }
        #endregion
        #region GetInfo
        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, this._encode);


            HouseData data = new HouseData();

            P0577homeSpiderForBrowser.GetData(context, data);

            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }


        #endregion



        #endregion

    }
}
