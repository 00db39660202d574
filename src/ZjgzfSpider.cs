/*
 * Crawls rental listings of zjgzf.cn. NextpageInit gives a search-result start URL for Rent only,
 * and GetInfoList rejects any other type. The list parser finds the results table by its
 * attributes and turns each linked row into a RemindHouseInfo with a title and a publish time.
 * GetInfo later loads each detail page with gb2312 and fills the info through
 * ZjgzfSpiderForBrowser.GetData and Adapter.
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
    /// the Spider of zjgzf.cn.
    /// </summary>
    public class ZjgzfSpider : Spider
    {
        public ZjgzfSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            _encode = Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            listpager.RootUrl = @"http://www.zjgzf.cn/";
            // Only Rent gets a start URL. Other types keep the base settings.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = @"http://www.zjgzf.cn/list_search.asp?typeto=2&txtTaox=%25&txtDiduan=%25&txtMianj=%25&txtJiag=%25&xqm=&imageField322.x=20&imageField322.y=14";
                    break;
            }
        }

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    return GetRentResults(listpager);
                default:
                    // Only Rent is supported. Any other type throws ArgumentException.
                    throw new ArgumentException(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }

        /// <param name="listpager">the listpager</param>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            // 175 is only the starting capacity, and the list grows past it if needed.
            List<RemindHouseInfo> infoList = new List<RemindHouseInfo>(175);
            HtmlElement tableContainer = null;
            foreach (HtmlElement table in listpager.CurrPageHtmlDoc.GetElementsByTagName("table"))
            {
                // The results table is the first one with bgcolor "#FFFFFF" and cellpadding "4".
                // The break stops at that first match.
                if (FFHelper.EqualsString(table.GetAttributeString("bgcolor", ""), "#FFFFFF")
                    && FFHelper.EqualsString(table.GetAttributeString("cellpadding", ""), "4"))
                {
                    tableContainer = table;
                    break;
                }
            }
            // With no matching table, an empty list is returned.
            if (tableContainer != null)
            {
                foreach (HtmlElement tableRow in tableContainer.GetElementsByTagName("tr"))
                {
                    HtmlElement aEle = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(tableRow, @"a", ref aEle))
                    {
                        RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                        info.PageURL = FFHelper.GetAbsoluteUrl(aEle.GetAttributeString("href", string.Empty).Trim(), listpager.RootUrl);
                        // The "[房主发布]" tag is removed from the trimmed link text to form the
                        // title.
                        info.Title = FFHelper.ClearStrings(aEle.Text.Trim(), @"[房主发布]");

                        //pubTime
                        HtmlElement pubTimeContainer = null;
                        // The publish time comes from the td at index 2 of the row. A row is added
                        // only if that cell exists and its text parses as a time.
                        if (OpenlabHtmlHelper.TryGetIndexHtmlElementByTagName(tableRow, "td",2, ref pubTimeContainer))
                        {
                            if (PerDataExtracter.TryParseTime(pubTimeContainer.Text, ref info))
                            {
                                infoList.Add(info);
                            }
                        }

                    }
                }
            }

            return infoList;
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // The detail page is loaded with gb2312 and parsed into a new HouseData, and Adapter
            // copies the result into info.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            ZjgzfSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);

            return info; 
        }
    }
}
