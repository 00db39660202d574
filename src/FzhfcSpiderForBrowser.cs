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
            GetData(browser);
        }
        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }

        /// <summary>
        /// Builds a gb2312 context from the loaded page and fills this instance through the shared
        /// static parser.
        /// </summary>
        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }

        /// <summary>
        /// Shared by the browser path and the background spider, and it writes every result into
        /// data. Fields whose markers are missing are left as they were.
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            // Rent is chosen only when the page URL contains "rent". Every other URL is treated as
            // a sale.
            if (context.PageUrl.Contains("rent"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            string str0 = string.Empty;
            // Every later field search runs on this block. The rent heading is tried before the
            // sale heading, and if both are absent the block stays empty and no listing fields are
            // found.
            if (!FFHelper.TrySubString1(context.Html, "出租房源详情</li>", "交易联系方式</li>", out str0))
            {
                FFHelper.TrySubString1(context.Html, "出售房源详情</li>", "交易联系方式</li>", out str0);
            }

            #region 价格
            string str1 = string.Empty;
            if (FFHelper.TrySubString1(str0, "租金：", "</ul>", out str1))
            {
                PerDataExtracter.TryParsePrice(str1, ref data);
            }
            // This runs after the rent price, so on a page that has both labels the sale price
            // overwrites the rent price.
            if (FFHelper.TrySubString1(str0, "价格：", "</ul>", out str1))
            {
                PerDataExtracter.TryParsePrice(str1, ref data);
            }
            #endregion

            #region  面积

            string str2 = string.Empty;
            if (FFHelper.TrySubString1(str0, "面积：", "</ul>", out str2))
            {
                PerDataExtracter.TryParseBuildArea(str2, ref data);
            }

            #endregion

            #region 房型

            string str3 = string.Empty;
            if (FFHelper.TrySubString1(str0, "结构：", "</ul>", out str3))
            {
                PerDataExtracter.TryParseHouseType1(str3, ref data);
            }

            #endregion

            #region 楼层
            string str41 = string.Empty;
            int floor = 0;
            // The floor text ends at the first "楼" after the label. ProFloor is set only when the
            // cleaned text parses as an integer.
            if (FFHelper.TrySubString1(str0, "所在楼层：", "楼", out str41))
            {
                str41 = FFHelper.ClearHTML(str41);
                if (int.TryParse(str41, out floor))
                {
                    data.HouseFloor.ProFloor = floor;
                }
            }
            if (FFHelper.TrySubString1(str0, "楼层总数：", "层", out str41))
            {
                str41 = FFHelper.ClearHTML(str41);
                if (int.TryParse(str41, out floor))
                {
                    data.HouseFloor.FloorNum = floor;
                }
            }
            #endregion
            #region 装修

            string str11 = string.Empty;
            if (FFHelper.TrySubString1(str0, "装修程度：", "</ul>", out str11))
            {
                data.FitmentType = FFHelper.ClearHTML(str11);
            }
            #endregion
            #region 位置
            string stageBeside = string.Empty;
            // The orientation text ends at the next "小区地段" marker and is stored as Wymc.
            if (FFHelper.TrySubString1(str0, "方位：", "小区地段", out stageBeside))
            {
                data.Wymc = FFHelper.ClearHTML(stageBeside);
            }
            // Reusing stageBeside is harmless here because each search assigns it again.
            if (FFHelper.TrySubString1(str0, "地段：", "</ul>", out stageBeside))
            {
                data.Address = FFHelper.ClearHTML(stageBeside);
            }
            #endregion

            #region 联系人
            string str12 = string.Empty;
            // Contact details come from a separate block of the full page. If it is missing, str12
            // stays empty and the customer fields are left alone.
            FFHelper.TrySubString1(context.Html, "交易联系方式</li>", "在线留言咨询</li>", out str12);

            string str13 = string.Empty;
            if (FFHelper.TrySubString1(str12, "人：", "手机号码", out str13))
            {
                data.CustomerData.Customer = FFHelper.ClearHTML(str13);
            }

            if (FFHelper.TrySubString1(str12, "手机号码：", "</ul>", out str13))
            {
                data.CustomerData.CustomerTel = FFHelper.ClearHTML(str13);
            }
            #endregion

            #region 标题
            // The title is built from address and fitment, so it can be just a space when neither
            // was found.
            data.Title = data.Address + " " + data.FitmentType;
            #endregion
            // These fields are read only when the page came through a browser context.
            if (context.IsBrowser)
            {
                #region 建筑年代
                string str62 = string.Empty;
                if (FFHelper.TrySubString1(str0, "年份：", "每", out str62))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(str62);
                }
                #endregion

                #region 朝向
                string str7 = string.Empty;
                // type 1
                if (FFHelper.TrySubString1(str0, "朝向：", "土地", out str7))
                {
                    data.HouseOri = FFHelper.ClearHTML(str7);
                }
                    // type 2
                else if (FFHelper.TrySubString1(str0, "朝向：", "付款", out str7))
                {
                    data.HouseOri = FFHelper.ClearHTML(str7);
                } 
                #endregion

                #region 信息
                string str8 = string.Empty;
                if (FFHelper.TrySubString1(str0, "备注说明：", "</ul>", out str8))
                {
                    data.Content = FFHelper.ClearHTML(str8);
                } 
                #endregion
            }

        }
    }
}
