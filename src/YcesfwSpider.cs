/*
 * Crawls the rent or sell list pages of the ycesfw.cn site and gathers one RemindHouseInfo per
 * listing entry. NextpageInit sets a shared root URL and a start URL for each type. GetInfoList
 * sends both types to one parser, which walks the fixed-width entry divs inside the "comTableBox"
 * container. GetInfo later loads each detail page with gb2312 and fills the info through
 * YcesfwSpiderForBrowser.GetData and Adapter.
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
    /// the Spider of 颍城房产.
    /// </summary>
    public class YcesfwSpider : Spider
    {
        public YcesfwSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            _encode = Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);
            // The root URL is the same for both types. It is used to make the listing links
            // absolute.
            listpager.RootUrl = @"http://www.ycesfw.cn/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = @"http://www.ycesfw.cn/rent/index__________0_______0_____0.htm";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = @"http://www.ycesfw.cn/sale/index__________0_______0_____0.htm";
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
                    // Any type other than Rent and Sell throws a plain Exception.
                    throw new Exception(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }

        /// <param name="listpager">the listpager</param>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> infoList = new List<RemindHouseInfo>();

            HtmlElement contentEle = null;
            // An empty list is returned if the page has no "comTableBox" div.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.Attr
                , @"div", @"comTableBox", ref contentEle))
            {
                foreach (HtmlElement entryDiv in contentEle.GetElementsByTagName("div"))
                {
                    // Only divs whose trimmed style matches "width:360px;float:left;" exactly
                    // count as listing entries. Every other div is skipped.
                    if (!FFHelper.EqualsString(entryDiv.GetAttributeString("style", "").Trim(), @"width:360px;float:left;"))
                    {
                        continue;
                    }
                    HtmlElement pEle = null;
                    // The first a inside the entry's first p gives the link and the title.
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(entryDiv, @"p", ref pEle))
                    {
                        HtmlElement aEle = null;
                        if (OpenlabHtmlHelper.TryGetTopHtmlElement(pEle, @"a", ref aEle))
                        {
                            RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                            info.PageURL = FFHelper.GetAbsoluteUrl(aEle.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                            info.Title = aEle.Text;
                            string pubTime = string.Empty;
                            // The publish time is the text after ">" in the entry's first p
                            // element. Both cuts must succeed, and the time must parse, before the
                            // entry is added.
                            if (
                                 FFHelper.TrySubString3(entryDiv.HTML, @"<p", @"</p>", out pubTime)
                                && FFHelper.TrySubString3(pubTime, @">", @"", out pubTime)
                                )
                            {
                                if (PerDataExtracter.TryParseTime(pubTime, ref info))
                                {
                                    infoList.Add(info);
                                }
                            }
                        }
                    }
                }
            }

            return infoList;
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sell lists use the same entry layout as rent lists.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // The detail page is loaded for info's URL with gb2312. It is parsed into a new
            // HouseData, and the results are copied back into info.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            YcesfwSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);

            return info; 
        }
    }
}
