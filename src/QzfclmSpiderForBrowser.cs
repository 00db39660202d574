/*
 * Fills a HouseData from a property detail page, either from a WebBrowser or from a
 * CollectContext. The listing type comes from the page URL and the title from the HTML title.
 * Price, area, layout, address and contact are read from the whole page. Floor and the
 * browser-only fields (fitment, orientation, facilities and equipment) are read from the block
 * after "→ 详细信息". The parsed floor numbers are swapped after parsing.
 */
using System;
using System.Collections.Generic;
using Openlab.Utils.Html;
using System.Windows.Forms;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 房源解析器
    /// </summary>
    public class QzfclmSpiderForBrowser : HouseData
    {
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }

        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }

        /// <summary>
        /// Uses gb2312 for the browser page and fills this instance through the static parser.
        /// </summary>
        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, System.Text.Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            // This is a plain substring test over the whole URL, so cz anywhere in it selects
            // Rent.
            if (context.PageUrl.Contains("cz"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            #region 标题
            string title = string.Empty;

            // The title is the HTML title up to its first hyphen.
            if (FFHelper.TrySubString1(context.Html, "<title>", "-", out title))
            {
                data.Title = title;
            }
            #endregion

            #region 价格
            string temp = string.Empty;
            // Both price labels are tried. When both match, the value after the rent label is
            // parsed last.
            if (FFHelper.TrySubString1(context.Html, "出售价格：", "付款方式", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);

            }
            if (FFHelper.TrySubString1(context.Html, "金：", "</tr>", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);

            }
            #endregion

            #region 面积
            string area = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "房屋面积：", "</tr>", out area))
            {
                PerDataExtracter.TryParseBuildArea(area, ref data);
            }
            #endregion

            #region 户型
            string houseType = string.Empty;
            // Layout uses the TryParseHouseType2 variant and runs up to the 房屋面积 label.
            if (FFHelper.TrySubString1(context.Html, "房屋户型：", "房屋面积", out houseType))
            {
                PerDataExtracter.TryParseHouseType2(houseType, ref data);
            }
            #endregion

            #region 地址
            string address = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "详细地址：", "</tr>", out address))
            {
                data.Address = FFHelper.ClearHTML(address);
            }
            #endregion

            #region 联系人电话
            string customer = string.Empty;
            // The short label 人： matches the first label ending in 人 followed by the colon.
            if (FFHelper.TrySubString1(context.Html, "人：", "</tr>", out customer))
            {
                data.CustomerData.Customer = FFHelper.ClearHTML(customer);
            }

            string customerTel = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "联系电话：", "</tr>", out customerTel))
            {
                data.CustomerData.CustomerTel = FFHelper.ClearHTML(customerTel);
                // The mobile number is used only when the 联系电话 label exists but its cleaned text
                // is empty. If that label is absent, 手机号码 is not tried.
                if (string.IsNullOrEmpty(data.CustomerData.CustomerTel))
                {
                    if (FFHelper.TrySubString1(context.Html, "手机号码：", "</tr>", out customerTel))
                    {
                        data.CustomerData.CustomerTel = FFHelper.ClearHTML(customerTel);
                    }
                }
            }
            #endregion

            string info = string.Empty;
            // This block bounds the floor and browser-only lookups below. When it is missing, none
            // of them match.
            FFHelper.TrySubString1(context.Html, "→ 详细信息", "</table>", out info);

            #region 楼层
            string floor = string.Empty;
            if (FFHelper.TrySubString1(info, "层：", "朝向", out floor))
            {
                // 在 is stripped before parsing so that only the numbers remain.
                floor = FFHelper.ClearStrings(floor, "在");
                PerDataExtracter.TryParseHouseFloor(floor, ref data);
                //第一个为栋层，第二个万层
                int t = data.HouseFloor.ProFloor;
                // The two parsed numbers are swapped. For example, a parse giving ProFloor 3 and
                // FloorNum 18 ends as ProFloor 18 and FloorNum 3.
                data.HouseFloor.ProFloor = data.HouseFloor.FloorNum;
                data.HouseFloor.FloorNum = t;
            }
            #endregion

            #region 需要在浏览器下处理的数据
            if (context.IsBrowser)
            {
                #region 装修
                string fitment = string.Empty;
                if (FFHelper.TrySubString1(info, "装修程度：", "<div", out fitment))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }

                #endregion

                #region 朝向
                string houseOri = string.Empty;
                // The orientation label is matched without its colon, so the colon stays in the
                // cut text.
                if (FFHelper.TrySubString1(info, "朝向", "</td>", out houseOri))
                {
                    data.HouseOri = FFHelper.ClearHTML(houseOri);
                }
                #endregion

                #region 基础设施
                string houseHave = string.Empty;
                if (FFHelper.TrySubString1(info, "基础设施：", "</tr>", out houseHave))
                {
                    houseHave = FFHelper.ClearHTML(houseHave);
                    // The text is split on ASCII commas only. Pieces are added untrimmed, and an
                    // empty text adds one empty entry.
                    data.RentData.HouseHave.AddRange(houseHave.Split(','));
                }
                #endregion

                #region 设备情况
                string c = string.Empty;
                if (FFHelper.TrySubString1(info, "设备情况：", "</tr>", out c))
                {
                    c = FFHelper.ClearHTML(c);
                    // Equipment entries are appended to the same HouseHave list as the facilities.
                    data.RentData.HouseHave.AddRange(c.Split(','));
                }
                #endregion
            }
            #endregion
        }
    }
}
