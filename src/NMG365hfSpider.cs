/*
 * Crawls rental and sale listings from one property site read as gb2312, with a separate list
 * parser per type: sale entries sit in "nrk" divs, rental entries in rows of a table picked by its
 * bgcolor. NextpageInit sets a type-specific RootUrl that both the start URL and every resolved
 * link build on. GetNextPageUrl follows the "下一页" link found anywhere on the page, and GetInfo
 * completes entries through NMG365hfSpiderForBrowser.
 */
using System;
using System.Collections.Generic;
using Openlab.Utils.Html;
using HouseClient;
using HouseClient.WebInfoExtracter.Website;

namespace HouseClient.WebInfoExtracter.Website
{

    /// <summary>
    /// Nmg365hfSpider内蒙古365华房网
    /// 
    /// http://www.365hf.com/rent/list-0-0-0-0-0-1-0-1.html
    /// http://www.365hf.com/house/list-0-0-0-0-0-1-0-1.html
    /// </summary>
    public class NMG365hfSpider : Spider
    {

        /// <summary>
        /// 内蒙古
        /// 根据页面地址获取页面解析信息
        /// </summary>
        /// <returns></returns>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // 175 is only the list's starting capacity; more entries can still be added.
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>(175);
            // Every div in the whole document is checked rather than one container, and only those
            // with class "nrk" count as entries.
            foreach (HtmlElement element in listpager.CurrPageHtmlDoc.GetElementsByTagName("div"))
            {
                if (!FFHelper.EqualsString(element.CssClass, "nrk")) continue;
                HtmlElement he = null;
                if (!OpenlabHtmlHelper.TryGetTopHtmlElement(element, "a", ref he))
                    continue;

                RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                info.PageURL = FFHelper.GetAbsoluteUrl(he.GetAttributeString("href", string.Empty).Trim(),listpager.RootUrl);
                info.Title = he.Text.Trim();
                string datastr = string.Empty;
                // The date is searched only after the entry's first "<br/>", so text ahead of it
                // cannot match the "20" search; entries without a "<br/>" are skipped.
                if (!FFHelper.TrySubString3(element.HTML, "<br/>", "", out datastr))
                    continue;
                if (!FFHelper.TrySubString1(datastr, "20", "更新", out datastr))//2015-02-18 18:36 更新
                    continue;
                // The cut between "20" and "更新" drops the leading "20", so it is put back:
                // "2015-02-18 18:36 更新" yields "15-02-18 18:36 " and then "2015-02-18 18:36 ".
                datastr = "20" + datastr;
                if (PerDataExtracter.TryParseTime(datastr, ref info))
                    infos.Add(info);
            }
            return infos;
        }

        /// <summary>
        /// 内蒙古
        /// 构造器
        /// </summary>
        public NMG365hfSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            //内蒙古
            _encode = System.Text.Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            base.NextpageInit(listpager);

            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.RootUrl = "http://www.365hf.com/rent/";
                    listpager.ListPageStartUrl = listpager.RootUrl + "list-0-0-0-0-0-1-0-1.html";
                    break;
                case SpiderType.Sell:
                    listpager.RootUrl = "http://www.365hf.com/house/";
                    listpager.ListPageStartUrl = listpager.RootUrl + "list-0-0-0-0-0-1-0-1.html";
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            string url = string.Empty;
            // Every anchor in the document is scanned; the first whose text contains "下一页" gives
            // the next URL, and with none an empty string is returned.
            foreach (HtmlElement element in listpager.CurrPageHtmlDoc.GetElementsByTagName("a"))
            {
                if (FFHelper.ContainsString(element.Text, "下一页"))
                {
                    url = FFHelper.GetAbsoluteUrl(element.GetAttributeString("href", ""),listpager.RootUrl);
                    break;
                }
            }
            return url;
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
                    // Any type other than Rent or Sell raises ArgumentException here.
                    throw new ArgumentException(string.Format("Unsupport type:{0}", listpager.Key.SpiderType));
            }
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();
            NMG365hfSpiderForBrowser.GetData(context, data);
            RemindHouseInfo.Adapter(data, ref info);
            return info;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> infos = new List<RemindHouseInfo>(175);

            HtmlElement listelement = null;
            // The list table is the first table whose bgcolor contains "#D7D8EF"; with none, the
            // result is empty.
            foreach (HtmlElement table in listpager.CurrPageHtmlDoc.GetElementsByTagName("table"))
            {
                if (FFHelper.ContainsString(table.GetAttributeString("bgcolor", ""), "#D7D8EF"))
                { listelement = table; break; }
            }
            if (listelement == null)
                return infos;

            foreach (HtmlElement tr in listelement.GetElementsByTagName("tr"))
            {
                HtmlElement link = null;
                // Rows without a top-level link are skipped.
                if (OpenlabHtmlHelper.TryGetTopHtmlElement(tr, "a", ref link))
                {
                    RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                    info.PageURL = FFHelper.GetAbsoluteUrl(link.GetAttributeString("href", string.Empty).Trim(), listpager.RootUrl);
                    info.Title = link.Text.Trim();
                    List<HtmlElement> tag_tds = tr.GetElementsByTagName("td");
                    // The update time is read from the eighth cell of the row (index 7).
                    if (PerDataExtracter.TryParseTime(tag_tds[7].Text, ref info))
                        infos.Add(info);
                }
            }

            return infos;
        }

    }
}
