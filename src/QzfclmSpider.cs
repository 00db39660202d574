/*
 * Crawls the list pages of qzfclm.com for rent or sell listings and builds a RemindHouseInfo for
 * each entry. NextpageInit sets the start and root URLs for the spider type, and GetNextPageUrl
 * moves to the next page through its PageNo query value. GetInfoList sends each page to a
 * table-row parser that rent and sell share. GetInfo later loads each listing's detail page with
 * the same gb2312 encoding and fills the info through QzfclmSpiderForBrowser.GetData.
 */
using System;
using System.Collections.Generic;
using System.Text;

using HouseClient;
using HouseClient.WebInfoExtracter;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// the Spider of qzfclm.com.
    /// </summary>
    public class QzfclmSpider : Spider
    {
        public QzfclmSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // _encode is used again in GetInfo when the detail page is loaded.
            _encode = Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            // Only Rent and Sell get URLs here. Any other type keeps whatever base.NextpageInit
            // set.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.RootUrl = @"http://www.qzfclm.com/cz/";
                    listpager.ListPageStartUrl = @"http://www.qzfclm.com/cz/?infotype=%B8%F6%C8%CB";
                    break;
                case SpiderType.Sell:
                    listpager.RootUrl = @"http://www.qzfclm.com/cs/";
                    listpager.ListPageStartUrl = @"http://www.qzfclm.com/cs/?infotype=%B8%F6%C8%CB";
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            //http://www.qzfclm.com/cs/index.asp?PageNo=1
            string nextpageUrl = Listpagers.GetNextPageUrl(listpager.CurrPageUrl, @"PageNo", 1);
            // The string replace is case-sensitive, so any lower-case "pageno" in the result is
            // written back as "PageNo".
            nextpageUrl = nextpageUrl.Replace(@"pageno", "PageNo");

            return nextpageUrl;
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
                    // Only Rent and Sell are supported. Any other spider type throws
                    // ArgumentException.
                    throw new ArgumentException(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }

        /// <param name="listpager">the listpager</param>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> infoList = new List<RemindHouseInfo>();
            foreach (HtmlElement table in listpager.CurrPageHtmlDoc.GetElementsByTagName("table"))
            {
                // Listing rows are looked for only in tables whose bgcolor is "#f4f4f4".
                if (FFHelper.EqualsString(table.GetAttributeString("bgcolor", ""), "#f4f4f4"))
                {
                    foreach (HtmlElement row in table.GetElementsByTagName("tr"))
                    {
                        // A listing row has at least 8 cells; a shorter header or spacer row is
                        // skipped.
                        List<HtmlElement> tdList = row.GetElementsByTagName("td");
                        HtmlElement aEle = null;
                         // The link in the second cell gives the detail URL, made absolute against
                         // RootUrl, and the title.
                         if (tdList.Count >= 8 && OpenlabHtmlHelper.TryGetTopHtmlElement(tdList[1], @"a", ref aEle))
                        {
                            RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                            info.PageURL = FFHelper.GetAbsoluteUrl(aEle.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                            info.Title = aEle.Text;
                            // The publish time in the eighth cell has its brackets removed before
                            // it is parsed.
                            string timeStr = FFHelper.ClearStrings(tdList[7].Text, @"[", @"]");

                            // A row is kept only if its time parses, so rows without a readable
                            // date are dropped.
                            if (PerDataExtracter.TryParseTime(timeStr, ref info))
                            {
                                infoList.Add(info);
                            }
                        }
                    }
                }
            }
            return infoList;
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sell list pages use the same table layout as rent pages.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // The detail page is loaded for info's URL. It is parsed into a new HouseData, and
            // Adapter then copies the results back into info.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            QzfclmSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);

            return info; 
        }
    }
}
