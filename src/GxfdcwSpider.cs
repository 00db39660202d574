/*
 * Crawls a regional real-estate site's rental or sale list pages and turns each listing entry into
 * a RemindHouseInfo. NextpageInit sets the site root and the start URL by spider type,
 * GetNextPageUrl steps through pages by a query parameter, and GetInfoList parses the current page
 * with one parser shared by both types. GetInfo then fills each collected entry from its detail
 * page through GxfdcwSpiderForBrowser, using the gb2312 encoding held in _encode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 站点（广西房地产网）
    /// 相关方式：WebBrowser浏览器、httpput
    /// </summary>
    public class GxfdcwSpider : Spider
    {
        public GxfdcwSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // The encoding stored in _encode is reused by GetInfo when building the context for
            // each detail page.
            _encode = Encoding.GetEncoding("gb2312");
        }

        #region override
        protected override void NextpageInit(Listpager listpager)
        {
            // The base initialisation runs first and is then overridden; a spider type other than
            // rent or sell leaves the start URL as the base set it.
            base.NextpageInit(listpager);

            listpager.RootUrl = "http://www.gxfdcw.com/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://www.gxfdcw.com/search.php?chid=2&caid=4&mchid=1";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://www.gxfdcw.com/search.php?chid=3&caid=3&mchid=1";
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            // The next page URL is derived from the current page URL by passing the parameter name
            // page and the value 1 to Listpagers.GetNextPageUrl.
            return Listpagers.GetNextPageUrl(listpager.CurrPageUrl, "page", 1);
        }

        /// <summary>
        /// 抓取房源列表
        /// </summary>
        /// <param name="listpager">分页信息</param>
        /// <returns>房源列表</returns>
        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            // Any spider type other than rent or sell throws ArgumentException instead of
            // returning an empty list.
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

        #endregion

        #region func
        public List<RemindHouseInfo> GetRentResults(Listpager listpager)
        {
            // Only div children with class exactly esfylist inside the esfy container are parsed,
            // and an entry is kept only if its posting time parses, so undated entries are
            // dropped; 175 only presizes the list, and a page without the container returns it
            // empty.
            List<RemindHouseInfo> retInfos = new List<RemindHouseInfo>(175);

            HtmlElement listDiv = null;
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc, TryGetHEByTagEnum.Attr, "div", "esfy", ref listDiv))
            {
                foreach (HtmlElement child in listDiv.GetElementsByTagName("div"))
                {
                    if (!WebInfoExtracter.FFHelper.EqualsString(child.CssClass, "esfylist"))
                    {
                        continue;
                    }
                    //解析程序
                    HtmlElement aTitle = null;
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(child, "a", ref aTitle))
                    {
                        RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                        // Relative hrefs are resolved against RootUrl; the title is taken from the
                        // link's title attribute, not its text.
                        info.PageURL = WebInfoExtracter.FFHelper.GetAbsoluteUrl(aTitle.GetAttributeString("href", string.Empty).Trim(), listpager.RootUrl);
                        info.Title = aTitle.GetAttributeString("title", string.Empty);

                        HtmlElement infoNode = null;
                        if (OpenlabHtmlHelper.TryGetHtmlElement(child, TryGetHEByTagEnum.Attr, "div", "info", ref infoNode))
                        {
                            string tempstr = string.Empty;
                            //2013-03-06
                            if (WebInfoExtracter.FFHelper.TrySubString3(infoNode.HTML, "<span>", "", out tempstr))
                            {
                                if (WebInfoExtracter.PerDataExtracter.TryParseTime(tempstr, ref info))
                                {
                                    retInfos.Add(info);
                                }
                            }
                        }
                    }
                }
            }
            return retInfos;
        }

        public List<RemindHouseInfo> GetSellResults(Listpager listpager)
        {
            // Sale list pages use the same markup, so the rental parser is reused unchanged.
            return GetRentResults(listpager);
        }

        protected override RemindHouseInfo GetInfo(RemindHouseInfo info)
        {
            // Detail data is extracted into a fresh HouseData and then copied onto the same info
            // object, which is returned.
            CollectContext context = new CollectContext(info, _encode);
            HouseData data = new HouseData();

            GxfdcwSpiderForBrowser.GetData(context, data);

            RemindHouseInfo.Adapter(data, ref info);

            return info;
        }
        #endregion
    }
}
