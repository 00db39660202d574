/*
 * Collects listing summaries from one site's rent or sell list pages, then fills each summary from
 * its detail page. The Spider base drives the flow. NextpageInit sets the root and start URLs, and
 * GetInfoList turns the current list page into RemindHouseInfo items. GetInfo loads a detail page
 * with the UTF-8 encoding set in the constructor and passes it to YzfdcSpiderForBrowser.GetData.
 * Rent and sell lists share one row parser.
 */
namespace HouseClient.WebInfoExtracter.Website
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Openlab.Utils.Html;

    using HouseClient.WebInfoExtracter.Website;

    /// <summary>
    ///  http://sec.yzfdc.cn/ 数据抓取类.
    /// </summary>
    public class YzfdcSpider:Spider
    {
        public YzfdcSpider(SpiderKey spiderKey)
            : base(spiderKey)
        { 
            // _encode is read again in GetInfo when the detail-page context is built.
            _encode = Encoding.UTF8;
        }

        #region base override

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            listpager.RootUrl = "http://sec.yzfdc.cn/";

            // Only Rent and Sell get a start URL here; any other type keeps whatever the base call
            // set, and GetInfoList throws for it.
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://sec.yzfdc.cn/Person_Rent_List.aspx?ClassId=810";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://sec.yzfdc.cn/Person_Sale_List.aspx?ClassId=2";
                    break;
            }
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
                    throw new Exception(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }

        #endregion

        #region 本机类的属性和方法

        #region 获取租售结果
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> results = new List<RemindHouseInfo>();
            #region 获取租售
            //每一条信息 都在对应的 TR中
            HtmlElement htmlResult = null;
            if (listpager.CurrPageHtmlDoc.TryGetHtmlElement(HouseClient.TryGetHEByTagEnum.Id, "div", "houList_Content", ref htmlResult))
            {
                foreach (HtmlElement tr in htmlResult.GetElementsByTagName("tr"))
                {
                    HtmlElement ele = null;
                    // Rows without an anchor, such as header rows, are skipped.
                    if (tr.TryGetTopHtmlElement("a", ref ele))
                    {
                        RemindHouseInfo rhouse = new RemindHouseInfo(listpager.Key);

                        rhouse.PageURL = ele.GetAttributeString("href", "").Trim().GetAbsoluteUrl(listpager.RootUrl);
                        rhouse.Title = ele.Text;

                        //----------------
                        string dateString=tr.GetElementsByTagName("td")[6].Text;
                        // A row is kept only when TryParseTime succeeds on its date text; rhouse
                        // is passed by ref.
                        if (PerDataExtracter.TryParseTime(dateString, ref rhouse))
                        {
                            results.Add(rhouse);
                        }
                    }
                }
            }

            #endregion

            return results;
        }
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sell list pages use the same row layout, so they reuse the rent parser.
            return GetRentResults(listpager);
        }

        #endregion

      
        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, _encode);

            HouseData houseData = new HouseData();

            YzfdcSpiderForBrowser.GetData(context, houseData);

            // Adapter receives info by ref, and the resulting info is returned to the base spider.
            RemindHouseInfo.Adapter(houseData, ref info);
            return info;
        }
        #endregion
    }
}
