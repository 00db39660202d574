/*
 * Crawls fixed rent and sale search-result pages of a site decoded as GB2312, by overriding
 * Spider's hooks. NextpageInit sets the root URL and a search URL chosen by spider type.
 * GetRentResults reads rows from the element with id "mainn". Each row's title joins the links of
 * two cells, and its detail URL and refresh time come from the link in a third cell. GetInfo fills
 * each entry from its detail page through QzfceSpiderForBrowser, and sale results use the rent
 * parser.
 */
using System.Collections.Generic;
using HouseClient;
using Openlab.Utils.Html;
using System;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// http://www.qzfce.cn/
    /// </summary>
    public class QzfceSpider : Spider
    {
        public QzfceSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // Pages are decoded as GB2312, and GetInfo passes the same encoding into
            // CollectContext.
            _encode = System.Text.Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            // Base initialization runs before the site-specific URLs are set.
            base.NextpageInit(listpager);


            listpager.RootUrl = "http://www.qzfce.cn/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    // The search query is fixed, so every run starts from the same filtered
                    // results.
                    listpager.ListPageStartUrl = "http://www.qzfce.cn/rentsearch.php?ly=%B8%F6%C8%CB&fw=&dd=&fx=&hx=&zx=&lc1=-1&lc2=99&mj1=-1&mj2=65535&jg1=-1&jg2=99999999&&fs=&fk=&rq=9999";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://www.qzfce.cn/salesearch.php?ly=%B8%F6%C8%CB&fw=&dd=&fx=&hx=&zx=&lc1=-1&lc2=99&mj1=-1&mj2=65535&jg1=-1&jg2=65535&wn=&xx=&xz=";
                    break;
            }
        }

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            // Unlike ArgumentException elsewhere, an unsupported spider type here throws a plain
            // Exception.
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

        /// <summary>
        /// 获取出租信息列表
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            List<RemindHouseInfo> list = new List<RemindHouseInfo>();

            // A page without the element with id "mainn" (an empty or error page) has no listing.
            HtmlElement outerElement = listpager.CurrPageHtmlDoc.GetElementById("mainn");
            if (outerElement == null)
                return list;
            foreach (HtmlElement ul in (outerElement.GetElementsByTagName("ul")))
            {
                // Only ul rows with class "ul0" or "ul1" are read. For each cell below, the "1"
                // class is tried first and then the "0" class.
                if (!FFHelper.EqualsString(ul.CssClass, "ul0") && !FFHelper.EqualsString(ul.CssClass, "ul1"))
                    continue;

                #region 备注信息

                string title = string.Empty;
                HtmlElement li = null;
                // The title is the first link of the "lidd" cell, then a space and the first link
                // of the "lizx" cell. With links "A" and "B" it is "A B"; with only the second
                // cell it is " B", which is still kept.
                if (OpenlabHtmlHelper.TryGetHtmlElement(ul, TryGetHEByTagEnum.Attr, "li", "lidd1", ref li) ||
                    OpenlabHtmlHelper.TryGetHtmlElement(ul, TryGetHEByTagEnum.Attr, "li", "lidd0", ref li))
                {
                    HtmlElement a = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(li, "a", ref a))
                    {
                        title += a.Text;
                    }
                }
                if (OpenlabHtmlHelper.TryGetHtmlElement(ul, TryGetHEByTagEnum.Attr, "li", "lizx1", ref li) ||
                    OpenlabHtmlHelper.TryGetHtmlElement(ul, TryGetHEByTagEnum.Attr, "li", "lizx0", ref li))
                {
                    HtmlElement a = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(li, "a", ref a))
                    {
                        title += " " + a.Text;
                    }
                }
                // A row with neither link has no title and is skipped.
                if (string.IsNullOrEmpty(title))
                    continue;
                #endregion

                #region 详情页面地址与刷新时间
                // The "lirq" cell's link holds both the detail URL in its href and the refresh
                // time in its text.
                if (OpenlabHtmlHelper.TryGetHtmlElement(ul, TryGetHEByTagEnum.Attr, "li", "lirq1", ref li) ||
                    OpenlabHtmlHelper.TryGetHtmlElement(ul, TryGetHEByTagEnum.Attr, "li", "lirq0", ref li))
                {
                    HtmlElement a = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(li, "a", ref a))
                    {
                        RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                        info.PageURL = FFHelper.GetAbsoluteUrl(a.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                        info.Title = title;
                        // The row is kept only when its time text parses.
                        if (PerDataExtracter.TryParseTime(a.Text, ref info))
                        {
                            list.Add(info);
                        }
                    }
                }
                #endregion
            }
            return list;
        }

        /// <summary>
        /// 获取出售信息列表
        /// </summary>
        /// <param name="listpager"></param>
        /// <returns></returns>
        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // The sale list shares the rent parser unchanged.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // The detail page goes into a fresh HouseData with the spider's encoding. Adapter then
            // writes the fields into the same info instance, which is returned.
            CollectContext context = new CollectContext(info, _encode);
            HouseData houseData = new HouseData();
            QzfceSpiderForBrowser.GetData(context, houseData);
            RemindHouseInfo.Adapter(houseData, ref info);
            return info;

        }
    }
}
