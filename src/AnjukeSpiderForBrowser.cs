/*
 * Turns a property detail page captured by a WebBrowser into HouseData for a portal that lists
 * homes, shops and offices for sale or rent. Both browser entry points pass the page URL and text
 * to SetData, which wraps them in a CollectContext with a parsed HtmlDocument and hands it to
 * GetHouseData. GetHouseData first classifies the page from its breadcrumb links through
 * TryAdapterBrowserContext, then dispatches on the detected sub-type to the house, shop or office
 * extractor, which fills the same HouseData instance. For house pages the classifier also picks a
 * page layout number, 1 or 2, by inspecting stylesheet paths in the HTML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Openlab.Utils.Html;
using System.Windows.Forms;
using System.Drawing;
using HtmlDocument = Openlab.Utils.Html.HtmlDocument;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 安居客浏览器（支持出售、租赁）(默认使用模版1)
    /// 相关方式：浏览器
    /// 已知模版：(目前只支持两套模版)
    /// 模版1、(http://xm.zu.anjuke.com/tenancy/xiaoqu-310)
    ///        
    /// 模版2、(http://xm.zu.anjuke.com/tenancy/xiaoqu-87191)
    /// </summary>
    public class AnjukeSpiderForBrowser : HouseData
    {
        /// <summary>
        /// 抓取出售数据
        /// </summary>
        /// <param name="browser">页面</param>
        public override void GetSellData(WebBrowser browser)
        {
            // Sell and rent pages go down the same path; whether the page is a sale or a rental is
            // decided later from its breadcrumb, not from which entry point was called.
            SetData(browser.Url.ToString(), browser.DocumentText);
        }

        /// <summary>
        /// 抓取租房数据
        /// </summary>
        /// <param name="browser">页面</param>
        public override void GetRentData(WebBrowser browser)
        {
            SetData(browser.Url.ToString(), browser.DocumentText);
        }

        /// <summary>
        /// 获得保存图片的x,y轴上的位置
        /// </summary>
        public override void GetCapturePostion(Image img, ref int x, ref int y)
        {
            // Changes at most one of the ref offsets and leaves the other as passed in: an image
            // wider than tall and wider than 320 gets x = -142; otherwise an image taller than 240
            // gets y = -88. Example: 400x300 sets only x, 300x400 sets only y, 300x200 changes
            // neither.
            if (img.Width > img.Height && img.Width > 320)
            {
                x = -142;
            }
            else
            {
                if (img.Height > 240)
                {
                    y = -88;
                }
            }
        }

        public void SetData(string url, string html)
        {
            // The context is marked as browser-captured and its HtmlDocument is built from the
            // same Html string, so every extractor sees one consistent copy of the page; the
            // encoding is fixed to UTF-8.
            CollectContext context = new CollectContext();
            context.IsBrowser = true;
            context.PageUrl = url;
            context.Html = html;
            context.HtmlDocument = HtmlDocument.Create(context.Html);
            context.Encoding = Encoding.UTF8;
            // The returned HouseData is not used here because the extractors write into this
            // instance, which is passed as the target.
            AnjukeSpiderForBrowser.GetHouseData(context, this);
        }

        /// <summary>
        /// 通过抓取页面的模板信息，解析成对应模板信息
        /// </summary>
        /// <param name="context"></param>
        /// <param name="housedata"></param>
        /// <returns></returns>
        public static HouseData GetHouseData(CollectContext context, HouseData housedata)
        {
            // On a failed classification only an error carrying the page URL is logged, and the
            // HouseData is returned unchanged.
            AnjukeBrowserContext browserContext = null;
            //自适应模版
            if (TryAdapterBrowserContext(context.Html, out browserContext))
            {
                //住宅
                if (browserContext.SubType == HouseDataSubType.House)
                {
                    // The extractors receive housedata by ref, so the reference returned at the
                    // end is whatever they leave in it.
                    AnjukeBrowser_House.GetData(context, browserContext, ref housedata);
                }
                //商铺
                else if (browserContext.SubType == HouseDataSubType.Shop)
                {
                    AnjukeBrowser_Shop.GetData(context, browserContext, ref housedata);
                }
                //写字楼
                else if (browserContext.SubType == HouseDataSubType.Offic)
                {
                    AnjukeBrowser_Offic.GetData(context, browserContext, ref housedata);
                }
            }
            else
            {
                RemindLogManager.Error(string.Format("TryAdapterBrowserContext error,url:{0}", context.PageUrl));
            }

            return housedata;
        }

        /// <summary>
        /// 通过抓取页面信息进行自适应，得到对应類型（住宅、商铺、写字楼的租赁或出售）
        /// </summary>
        private static bool TryAdapterBrowserContext(string html, out AnjukeBrowserContext browserContext)
        {
            // Locates the breadcrumb by trying five container markers in turn, each tried only
            // while fewer than two links have been found, so the first container that yields at
            // least two anchors wins. The links are then scanned from last to first, and the first
            // non-empty link text naming a rental, a second-hand sale, a shop or an office decides
            // the result; if none does, false is returned.
            bool found = false;
            browserContext = new AnjukeBrowserContext();

            string tmpstr = string.Empty;
            List<string> aws = new List<string>();

            if (FFHelper.TrySubString1(html, "\"crumb crumb2\"", "</div>", out tmpstr))
            {
                aws = FFHelper.SplitByHtmlElement(tmpstr, "a");
            }
            // A breadcrumb with fewer than two links counts as not found and the next marker is
            // tried; a marker that is absent leaves aws as the previous split left it, possibly
            // empty.
            if (aws.Count < 2)
            {
                if (FFHelper.TrySubString1(html, "\"propNav\"", "</div>", out tmpstr))
                {
                    aws = FFHelper.SplitByHtmlElement(tmpstr, "a");
                }
            }
            if (aws.Count < 2)
            {
                if (FFHelper.TrySubString1(html, "\"viewprop_top_crumbs\"", "</div>", out tmpstr))
                {
                    aws = FFHelper.SplitByHtmlElement(tmpstr, "a");
                }
            }
            if (aws.Count < 2)
            {
                if (FFHelper.TrySubString1(html, "\"crumb\"", "</div>", out tmpstr))
                {
                    aws = FFHelper.SplitByHtmlElement(tmpstr, "a");
                }
            }
            if (aws.Count < 2)
            {
                if (FFHelper.TrySubString1(html, "\"p_1180 p_crumbs\"", "</div>", out tmpstr))
                {
                    aws = FFHelper.SplitByHtmlElement(tmpstr, "a");
                }
            }

            // Scanning from the end checks the most specific breadcrumb entry first. Example:
            // links [home, city, 租房, community] test the community link, find no keyword, then
            // match 租房 at index 2 and stop.
            for (int i = aws.Count - 1; i >= 0; i--)
            {
                string item = FFHelper.ClearHTML(aws[i]);
                if (!string.IsNullOrEmpty(item))
                {
                    // 租房 is tested before 二手房, so a link text containing both is classified as a
                    // house rental.
                    if (FFHelper.ContainsString(item, "租房"))
                    {
                        browserContext.SubType = HouseDataSubType.House;
                        browserContext.SpiderType = SpiderType.Rent;
                        // House rentals are always recorded with the person rental type; only
                        // house pages get a layout number, while shop and office pages do not set
                        // DataTemplateNO here.
                        browserContext.RentType = RentType.Person;
                        browserContext.DataTemplateNO = GetHouseRentTemplateNO(html);
                        found = true;
                    }
                    else if (FFHelper.ContainsString(item, "二手房"))
                    {
                        browserContext.SubType = HouseDataSubType.House;
                        browserContext.SpiderType = SpiderType.Sell;
                        browserContext.DataTemplateNO = GetHouseSellTemplateNO(html);
                        found = true;
                    }
                    else if (FFHelper.ContainsString(item, "商铺"))
                    {
                        browserContext.SubType = HouseDataSubType.Shop;
                        // For shops and offices the same link text decides rent versus sale:
                        // containing 出租 means rent, anything else is treated as a sale.
                        if (FFHelper.ContainsString(item, "出租"))
                        {
                            browserContext.SpiderType = SpiderType.Rent;
                        }
                        else
                        {
                            browserContext.SpiderType = SpiderType.Sell;
                        }
                        found = true;
                    }
                    else if (FFHelper.ContainsString(item, "写字楼"))
                    {
                        browserContext.SubType = HouseDataSubType.Offic;
                        if (FFHelper.ContainsString(item, "出租"))
                        {
                            browserContext.SpiderType = SpiderType.Rent;
                        }
                        else
                        {
                            browserContext.SpiderType = SpiderType.Sell;
                        }
                        found = true;
                    }
                }
                // Leaving at the first classified link keeps an earlier breadcrumb entry from
                // overwriting the result.
                if (found)
                {
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// 默认(模版1)
        /// </summary>
        public static int GetHouseRentTemplateNO(string html)
        {
            //默认
            int temp = 1;

            // Reads the path segment between /res/ and the rental stylesheet name; if it parses as
            // an integer strictly greater than 20142514 the layout is 2. Example: a segment of
            // 20142600 gives 2, 20142514 itself gives 1, and a missing marker, non-numeric segment
            // or empty HTML keeps 1.
            if (!string.IsNullOrEmpty(html))
            {
                // Lowercasing makes the marker search case-insensitive; the markers are written in
                // lower case to match.
                html = html.ToLower();
                string tstr = string.Empty;
                if (FFHelper.TrySubString1(html, @"/res/", @"/b/zufang_web_rent_yep_view.css", out tstr))
                {
                    int resDate = 0;
                    if (int.TryParse(tstr, out resDate))
                    {
                        if (resDate > 20142514)
                        {
                            temp = 2;
                        }
                    }
                }
            }
            return temp;
        }

        /// <summary>
        /// 默认(模版1)
        /// </summary>
        public static int GetHouseSellTemplateNO(string html)
        {
            //默认
            int temp = 1;

            // Applies the same numeric test as the rental variant, against the sale stylesheet;
            // the fixed marker list below is consulted only when that test does not select layout
            // 2.
            if (!string.IsNullOrEmpty(html))
            {
                html = html.ToLower();
                string tstr = string.Empty;
                bool found = false;
                if (FFHelper.TrySubString1(html, @"/res/", @"/b/ershou_web_property_view.css", out tstr))
                {
                    int resDate = 0;
                    if (int.TryParse(tstr, out resDate))
                    {
                        if (resDate > 20142514)
                        {
                            temp = 2;
                            found = true;
                        }
                    }
                }
                // Fallback markers are checked in order, and a page matching none is layout 1.
                // Example: a segment equal to 20142514 fails the strict numeric test above but is
                // mapped to layout 2 by the second marker here.
                if (!found)
                {
                    // html was lowercased above, so the markers are written in lower case too.
                    if (FFHelper.ContainsString(html, @"20142513/b/view_property_viewpropsale.css"))
                    {
                        temp = 1;
                    }
                    else if (FFHelper.ContainsString(html, @"20142514/b/ershou_web_property_view.css"))
                    {
                        temp = 2;
                    }
                    else if (FFHelper.ContainsString(html, @"20142604/b/ershou_web_property_view.css"))
                    {
                        temp = 2;
                    }
                    else if (FFHelper.ContainsString(html, @"/20142701/b/ershou_web_property_view.css"))
                    {
                        temp = 2;
                    }
                    else
                    {
                        temp = 1;
                    }
                }
            }
            return temp;
        }
    }
}
