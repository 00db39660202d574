/*
 * Fills a HouseData from a rental detail page decoded as gb2312, either from a WebBrowser or from
 * a CollectContext. DataType is set to Rent only for URLs containing rent. Title, price, area,
 * layout, floor, address and contact are cut from the whole page between a label and the next
 * </ul>. The district is fixed to 张家港. Fitment and description are read only when the context
 * reports a browser.
 */
using System;
using System.Text;
using Openlab.Utils.Html;
using System.Windows.Forms;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 张家港出租房(www.zjgzf.com)
    /// </summary>
    public class ZjgzfSpiderForBrowser : HouseData
    {
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }

        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }

        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser,System.Text.Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            // When the URL lacks rent, DataType is not assigned and keeps its prior value.
            if (context.PageUrl.Contains("rent"))
            {
                data.DataType = HouseDataType.Rent;
            }

            string title = string.Empty;
            // The title follows the 我要出租 label that comes right after a >, and it ends at </td>.
            if (FFHelper.TrySubString1(context.Html, ">我要出租：", "</td>", out title))
            {
                data.Title = FFHelper.ClearHTML(title);
            }

            // Every later lookup runs on the full page HTML under this local name.
            string pageHtml = context.Html;

            #region 价格
            string temp = string.Empty;
            if (FFHelper.TrySubString1(pageHtml, "出租价格:", "</ul>", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);
            }
            #endregion

            #region 面积
            string area = string.Empty;
            if (FFHelper.TrySubString1(pageHtml, "房屋面积:", "</ul>", out area))
            {
                PerDataExtracter.TryParseBuildArea(area, ref data);
            }
            #endregion

            #region 户型
            string houseType = string.Empty;
            if (FFHelper.TrySubString1(pageHtml, "户型结构:", "</ul>", out houseType))
            {
                // Layout uses the TryParseHouseType2 variant.
                PerDataExtracter.TryParseHouseType2(houseType, ref data);
            }
            #endregion

            #region 楼层
            string floor = string.Empty;
            if (FFHelper.TrySubString1(pageHtml, "楼层位置:", "</ul>", out floor))
            {
                PerDataExtracter.TryParseHouseFloor(floor, ref data);
            }
            #endregion

            #region 地址
            // The district is a constant here and is not read from the page.
            data.Wymc = "张家港";
            string address = string.Empty;
            if (FFHelper.TrySubString1(pageHtml, "详细地址:", "</ul>", out address))
            {
                // The HTML and the three listed phrases are removed from the address.
                data.Address = FFHelper.ClearHtmlAndStrings(address, "[房主发布]", "房东出租","_中介租房");
            }
            #endregion

            #region 联系人电话
            string customerTel = string.Empty;
            // Phone and name labels use the full-width colon, while the other labels here use the
            // ASCII colon.
            if (FFHelper.TrySubString1(pageHtml, "电话号码：", "</ul>", out customerTel))
            {
                data.CustomerData.CustomerTel = FFHelper.ClearHTML(customerTel);
            }
            string customer = string.Empty;
            if (FFHelper.TrySubString1(pageHtml, "电话联系人：", "</ul>", out customer))
            {
                data.CustomerData.Customer = FFHelper.ClearHTML(customer);
            }

            #endregion

            #region 需要在浏览器下处理的数据
            if (context.IsBrowser)
            {
                #region 装修
                string fitment = string.Empty;
                if (FFHelper.TrySubString1(pageHtml, "装修情况:", "</ul>", out fitment))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }
                #endregion

                #region 只有描述

                string description = string.Empty;
                // The description is cleared of HTML. No images are read from this page.
                if (FFHelper.TrySubString1(pageHtml,  "详细描述:", "</ul>", out description))
                {
                    data.Content = FFHelper.ClearHTML(description);
                }

                #endregion
            }
            #endregion
        }
    }
}
