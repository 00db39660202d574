/*
 * Crawls a second-hand housing site and extracts listing details, using two cooperating classes.
 * SrtongSpider walks rent or sale list pages decoded as GB2312 and collects each entry's link,
 * title and relative update time. Its GetInfo hands the detail page to
 * SrtongSpiderForBrowser.GetData. SrtongSpiderForBrowser is a HouseData that can fill itself from
 * a WebBrowser page, or fill any HouseData from a CollectContext through its static GetData. That
 * method decides rent or sale from the URL and cuts most fields from the slice between "houseview"
 * and "menu". Age, fitment, description and pictures are read only for a browser context.
 */
using System.Collections.Generic;
using HouseClient;
using Openlab.Utils.Html;
using System.Windows.Forms;
using System;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 沈阳二手房信息发布平台http://www.797sun.com/
    /// </summary>
    public class SrtongSpiderForBrowser : HouseData
    {
        /// <summary>
        /// Both overrides run the same parse. The record's type comes from the page URL, not from
        /// which override was called.
        /// </summary>
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }

        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }

        /// <summary>
        /// Wraps the browser's page in a GB2312 CollectContext and fills this instance itself.
        /// </summary>
        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(
                browser, System.Text.Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }

        /// <summary>
        /// Any page URL containing "rent" is stamped as Rent; every other URL is stamped as Sell.
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            if (FFHelper.ContainsString(context.PageUrl, "rent"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            string outerHtml = string.Empty;
            // The result is unchecked. Every field except the district is cut from `outerHtml`, so
            // they depend on this slice being found.
            FFHelper.TrySubString1(context.Html, "\"houseview\"", "\"menu\"", out outerHtml);
            //标题
            string temp = string.Empty;
            // The title is the text of the slice's first div, taken after its opening tag's ">"
            // and up to the next "<".
            if (FFHelper.TrySubString1(outerHtml, "<div", "<", out temp))
            {
                if (FFHelper.TrySubString1(temp, ">", "", out temp))
                {
                    data.Title = FFHelper.ClearHTML(temp);
                }
            }

            string priceStr = string.Empty;
            // Both price patterns are tried in turn: the text after "金：" up to "元", then the text
            // after "价：" up to "万". When both match, the second parse runs last.
            if (FFHelper.TrySubString1(outerHtml, "金：", "元", out priceStr))
            {
                PerDataExtracter.TryParsePrice(priceStr, ref data);
            }
            if (FFHelper.TrySubString1(outerHtml, "价：", "万", out priceStr))
            {
                PerDataExtracter.TryParsePrice(priceStr, ref data);
            }

            string areaStr = string.Empty;
            // The area is cut up to the first "平" and parsed by TryParseBuildArea.
            if (FFHelper.TrySubString1(outerHtml, "面积：", "平", out areaStr))
            {
                PerDataExtracter.TryParseBuildArea(areaStr, ref data);
            }

            string type = string.Empty;
            // The layout text up to "</span>" is parsed by TryParseHouseType1, and the floor text
            // up to "</li>" by TryParseHouseFloor.
            if (FFHelper.TrySubString1(outerHtml, "户型：", "</span>", out type))
            {
                PerDataExtracter.TryParseHouseType1(type, ref data);
            }

            string floor = string.Empty;
            if (FFHelper.TrySubString1(outerHtml, "楼层：", "</li>", out floor))
            {
                PerDataExtracter.TryParseHouseFloor(floor, ref data);
            }

            //区县
            string wymc = string.Empty;
            // Unlike the other fields, the district is searched in the whole page rather than the
            // slice.
            if (FFHelper.TrySubString1(context.Html, "地区：", "</li>", out wymc))
            {
                data.Wymc = FFHelper.ClearHTML(wymc);
            }

            //小区
            string commName = string.Empty;
            if (FFHelper.TrySubString1(outerHtml, "小区：", "</li>", out commName))
            {
                // Tags are removed and the strings "（", "详情", "相册" and "）" are stripped, so link
                // labels beside the community name are not kept.
                data.AreaName = FFHelper.ClearHtmlAndStrings(commName, "（", "详情", "相册", "）");
            }

            //地址
            string address = string.Empty;
            if (FFHelper.TrySubString1(outerHtml, "地址：", "</li>", out address))
            {
                // The "地图" label next to the address is stripped along with the tags.
                data.Address = FFHelper.ClearHtmlAndStrings(address, "地图");
            }

            //客户电话
            string customerTel = string.Empty;
            if (FFHelper.TrySubString1(outerHtml, "联系电话：", "</span>", out customerTel))
            {
                data.CustomerData.CustomerTel = FFHelper.ClearHTML(customerTel);
            }

            //客户姓名
            string customer = string.Empty;
            // The name is the text between the "houseright" class attribute and the "联系电话" label.
            // It is taken after the first ">", so the rest of the opening tag is dropped.
            if (FFHelper.TrySubString1(outerHtml, "\"houseright\"", "联系电话", out customer))
            {
                if (FFHelper.TrySubString1(customer, ">", "", out customer))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(customer);
                }
            }



            if (context.IsBrowser)
            {
                //年代：<s></s>年
                string age = string.Empty;
                // The age is cut up to "年", and any tags around it, as in the sample above, are
                // left for ParseHouseYear.
                if (FFHelper.TrySubString1(outerHtml, "年代：", "年", out age))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(age);
                }

                //装修
                string fitment = string.Empty;
                if (FFHelper.TrySubString1(outerHtml, "装修：", "</li>", out fitment))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }

                //查找备注信息
                foreach (HtmlElement div in (context.HtmlDocument.GetElementsByTagName("div")))
                {
                    if (FFHelper.EqualsString(div.CssClass, "houseviewpic"))
                    {
                        if (FFHelper.ContainsString(div.Text, "房屋说明："))
                        {
                            data.Content = div.HTML;
                            break;
                        }
                    }
                }
                //查找图片
                foreach (HtmlElement div in (context.HtmlDocument.GetElementsByTagName("div")))
                {
                    if (FFHelper.EqualsString(div.CssClass, "houseviewpic"))
                    {
                        foreach (HtmlElement img in div.GetElementsByTagName("img"))
                        {
                            if (FFHelper.ContainsString(img.HTML, "UploadFile"))
                            {
                                HouseImage houseImage = PerDataExtracter.ParseHouseImageByImageHtmlElement(img);
                                houseImage.Image = FFHelper.GetAbsoluteUrl(houseImage.Image, context.PageUrl);
                                data.AddPictureByHouseImage(houseImage);
                            }
                        }
                    }
                }
            }

        }

    }

    /// <summary>
    /// 沈阳二手房信息发布平台http://www.797sun.com/
    /// </summary>
    public class SrtongSpider : Spider
    {
        public SrtongSpider(SpiderKey spiderKey)
            : base(spiderKey)
        {
            // Pages are decoded as GB2312, and GetInfo passes the same encoding into
            // CollectContext.
            _encode = System.Text.Encoding.GetEncoding("gb2312");
        }

        protected override void NextpageInit(Listpager listpager)
        {
            // Base initialization runs first, and then the root and start URLs are set by spider
            // type.
            base.NextpageInit(listpager);

            // Relative links from the list are resolved against the list pages' host.
            listpager.RootUrl = "http://esf.srtong.com/";
            switch (listpager.Key.SpiderType)
            {
                case SpiderType.Rent:
                    listpager.ListPageStartUrl = "http://esf.srtong.com/rent/list-0-0-0-0-0-5-0-0-0.html";
                    break;
                case SpiderType.Sell:
                    listpager.ListPageStartUrl = "http://esf.srtong.com/sale/list-0-0-0-0-0-5-0-0-0.html";
                    break;
            }
        }

        protected override string GetNextPageUrl(Listpager listpager)
        {
            // Paging is delegated to Listpagers.GetNextPageUrl2, given the current document and
            // URL.
            return Listpagers.GetNextPageUrl2(listpager.CurrPageHtmlDoc, listpager.CurrPageUrl);
        }

        protected override List<RemindHouseInfo> GetInfoList(Listpager listpager)
        {
            // An unsupported spider type throws a plain Exception.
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

            HtmlElement divOuter = null;
            // A page without the "salelist_content" div yields an empty list.
            if (OpenlabHtmlHelper.TryGetHtmlElement(listpager.CurrPageHtmlDoc,
                TryGetHEByTagEnum.Attr, "div", "salelist_content", ref divOuter))
            {
                foreach (HtmlElement div in (divOuter.GetElementsByTagName("div")))
                {
                    #region 获取总的Div
                    // Only divs whose class is "div02" are entries; any other nested divs are
                    // skipped.
                    if (!FFHelper.EqualsString(div.CssClass, "div02"))
                        continue;
                    #endregion

                    #region 基础信息
                    HtmlElement topA = null;
                    // The entry's first top-level link gives the URL and the title. Unlike the
                    // URL, the title is not trimmed.
                    if (OpenlabHtmlHelper.TryGetTopHtmlElement(div, "a", ref topA))
                    {
                        RemindHouseInfo info = new RemindHouseInfo(listpager.Key);
                        info.PageURL = FFHelper.GetAbsoluteUrl(topA.GetAttributeString("href", "").Trim(), listpager.RootUrl);
                        info.Title = topA.Text;

//<div class="div16">
//    <span class="spread">2分钟前</span><span class="bageshow">更新</span>
//    <span class="clicknum">1</span><span class="times">次浏览</span>
//</div>
                        string updateTime = string.Empty;
                        // TrySubString3 cuts the text ending at "更新" that starts at the "spread"
                        // span's text. In the sample above, this gives "2分钟前" once the HTML is
                        // cleared.
                        if (FFHelper.TrySubString3(div.HTML, "\"spread\">", "更新", out updateTime))
                        {
                            updateTime = FFHelper.ClearHTML(updateTime);

                            // The entry is kept only when the cleared update text parses as a
                            // time.
                            if (PerDataExtracter.TryParseTime(updateTime, ref info))
                            {
                                list.Add(info);
                            }
                        }
                    }
                    #endregion
                }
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
            // The static GetData fills a fresh HouseData from the detail page. Adapter then writes
            // its fields into the same info instance, which is returned.
            CollectContext context = new CollectContext(info, _encode);
            HouseData houseData = new HouseData();
            SrtongSpiderForBrowser.GetData(context, houseData);
            RemindHouseInfo.Adapter(houseData, ref info);
            return info;
        }

    }
}
