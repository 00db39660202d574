/*
 * Reads one house listing page into a HouseData object, whether the page is loaded in a WebBrowser
 * or supplied as a CollectContext by a crawler. The instance GetData wraps the browser in a gb2312
 * context and hands it to the static GetData, which does all the parsing. Sell or rent is decided
 * from the page URL. Most fields are cut from one detail block of the HTML by pairs of text
 * markers, and the contact fields come from a separate block. The Title is built last from the
 * address and fitment. Build year, orientation and remarks are read only when the context comes
 * from a browser.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Openlab.Win.Forms;
using HouseClient.WebInfoExtracter;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// the FzhfcSpider for WebBrowser
    /// </summary>
    public class FzhfcSpiderForBrowser : HouseData
    {
        // override HouseData methods
        public override void GetSellData(WebBrowser browser)
        {
            // Sell and rent pages share one layout, so both overrides run the same parser.
            GetData(browser);
        }
        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }

        /// <summary>
        /// Wraps the browser page in a gb2312 CollectContext and fills this object through the
        /// static parser.
        /// </summary>
        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }

        /// <summary>
        /// Fills data from the page HTML in context. Fields whose markers are not found keep their
        /// previous values.
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            // Any URL that contains "rent" is treated as a rental; every other URL counts as a
            // sale.
            if (context.PageUrl.Contains("rent"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            string detail = string.Empty;
            // The detail block starts after the rent-detail heading or, failing that, the
            // sell-detail heading, and both end at the contact heading. Every field search below
            // runs inside detail.
            if (!FFHelper.TrySubString1(context.Html, "出租房源详情</li>", "交易联系方式</li>", out detail))
            {
                FFHelper.TrySubString1(context.Html, "出售房源详情</li>", "交易联系方式</li>", out detail);
            }

            #region 价格
            string price = string.Empty;
            // Both the rent label and the price label are tried. If both are present, the second
            // parse runs after the first.
            if (FFHelper.TrySubString1(detail, "租金：", "</ul>", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
            }
            if (FFHelper.TrySubString1(detail, "价格：", "</ul>", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
            }
            #endregion

            #region  面积

            string area = string.Empty;
            if (FFHelper.TrySubString1(detail, "面积：", "</ul>", out area))
            {
                PerDataExtracter.TryParseBuildArea(area, ref data);
            }

            #endregion

            #region 房型

            string houseType = string.Empty;
            if (FFHelper.TrySubString1(detail, "结构：", "</ul>", out houseType))
            {
                PerDataExtracter.TryParseHouseType1(houseType, ref data);
            }

            #endregion

            #region 楼层
            string floorText = string.Empty;
            int floor = 0;
            // The floor number ends at "楼". HTML is stripped before int.TryParse, and a value that
            // does not parse leaves ProFloor unchanged.
            if (FFHelper.TrySubString1(detail, "所在楼层：", "楼", out floorText))
            {
                floorText = FFHelper.ClearHTML(floorText);
                if (int.TryParse(floorText, out floor))
                {
                    data.HouseFloor.ProFloor = floor;
                }
            }
            // The total floor count ends at "层" and is handled the same way: on a parse failure
            // FloorNum keeps its old value.
            if (FFHelper.TrySubString1(detail, "楼层总数：", "层", out floorText))
            {
                floorText = FFHelper.ClearHTML(floorText);
                if (int.TryParse(floorText, out floor))
                {
                    data.HouseFloor.FloorNum = floor;
                }
            }
            #endregion
            #region 装修

            string fitment = string.Empty;
            if (FFHelper.TrySubString1(detail, "装修程度：", "</ul>", out fitment))
            {
                data.FitmentType = FFHelper.ClearHTML(fitment);
            }
            #endregion
            #region 位置
            string location = string.Empty;
            // The 方位 (location) text ends at the next "小区地段" marker and is stored as Wymc.
            if (FFHelper.TrySubString1(detail, "方位：", "小区地段", out location))
            {
                data.Wymc = FFHelper.ClearHTML(location);
            }
            // Reusing location is harmless here because each search assigns it again.
            if (FFHelper.TrySubString1(detail, "地段：", "</ul>", out location))
            {
                data.Address = FFHelper.ClearHTML(location);
            }
            #endregion

            #region 联系人
            string contactBlock = string.Empty;
            // Contact details come from a separate block of the full page. If it is missing,
            // contactBlock stays empty and the customer fields are left alone.
            FFHelper.TrySubString1(context.Html, "交易联系方式</li>", "在线留言咨询</li>", out contactBlock);

            string contact = string.Empty;
            if (FFHelper.TrySubString1(contactBlock, "人：", "手机号码", out contact))
            {
                data.CustomerData.Customer = FFHelper.ClearHTML(contact);
            }

            if (FFHelper.TrySubString1(contactBlock, "手机号码：", "</ul>", out contact))
            {
                data.CustomerData.CustomerTel = FFHelper.ClearHTML(contact);
            }
            #endregion

            #region 标题
            // This must come after the address and fitment blocks, because the title is built from
            // their results. For example, Address "X Road" and FitmentType "simple" give "X Road
            // simple".
            data.Title = data.Address + " " + data.FitmentType;
            #endregion
            // These fields are parsed only when the page comes from a WebBrowser context.
            if (context.IsBrowser)
            {
                #region 建筑年代
                string year = string.Empty;
                if (FFHelper.TrySubString1(detail, "年份：", "每", out year))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(year);
                }
                #endregion

                #region 朝向
                string houseOri = string.Empty;
                // type 1
                if (FFHelper.TrySubString1(detail, "朝向：", "土地", out houseOri))
                {
                    data.HouseOri = FFHelper.ClearHTML(houseOri);
                }
                    // type 2
                else if (FFHelper.TrySubString1(detail, "朝向：", "付款", out houseOri))
                {
                    data.HouseOri = FFHelper.ClearHTML(houseOri);
                } 
                #endregion

                #region 信息
                string remark = string.Empty;
                if (FFHelper.TrySubString1(detail, "备注说明：", "</ul>", out remark))
                {
                    data.Content = FFHelper.ClearHTML(remark);
                } 
                #endregion
            }

        }
    }
}
