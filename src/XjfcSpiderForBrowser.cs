using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using HouseClient.WebInfoExtracter;
using Openlab.Utils.Html;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// the xjfcSpider for WebBrowser
    /// </summary>
    public class XjfcSpiderForBrowser : HouseData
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

        public void GetData(WebBrowser browser)
        {
            // Unlike the gb2312 sites, this site's pages are decoded as UTF-8.
            CollectContext context = new CollectContext(browser, Encoding.UTF8);
            GetData(context, this);
        }
        public static void GetData(CollectContext context, HouseData data)
        {
            #region Info
            string str0 = string.Empty;
            // Most fields are searched inside the fwTable block. If it is missing, str0 is empty
            // and those fields are skipped.
            FFHelper.TrySubString1(context.Html, "\"fwTable\"", "</table>", out str0);
            #endregion

            #region Title
            string strTitle = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "\"fwTit\"", "</div>", out strTitle))
            {
                // Drops everything up to the first ">" and keeps the rest of the fwTit block as
                // the title.
                if (FFHelper.TrySubString1(strTitle, ">", "", out strTitle))
                {
                    data.Title = strTitle;
                }
            } 
            #endregion

            #region 价格
            string str1 = string.Empty;
            if (FFHelper.TrySubString1(str0, "租金：", "</span>", out str1))
            {
                PerDataExtracter.TryParsePrice(str1, ref data);
                data.DataType = HouseDataType.Rent;
            }
            // The sale block runs last, so a page with both labels ends up typed as Sell with the
            // total price.
            if (FFHelper.TrySubString1(str0, "总价：", "</span>", out str1))
            {
                PerDataExtracter.TryParsePrice(str1, ref data);
                data.DataType = HouseDataType.Sell;
            }
            #endregion

            #region  面积

            string str2 = string.Empty;
            if (FFHelper.TrySubString1(str0, "面积：", "</td>", out str2))
            {
                PerDataExtracter.TryParseBuildArea(str2, ref data);
            }

            #endregion
            #region 房型

            string str3 = string.Empty;
            if (FFHelper.TrySubString1(str0, "户型：", "</td>", out str3))
            {
                PerDataExtracter.TryParseHouseType1(str3, ref data);
            }

            #endregion
            #region 楼层
            string str411 = string.Empty;
            if (FFHelper.TrySubString1(str0, "楼层：", "</td>", out str411))
            {
                PerDataExtracter.TryParseHouseFloor(str411, ref data);
            }
            #endregion

            #region 位置
            string str51 = string.Empty;
            if (FFHelper.TrySubString1(str0, "区域：", "</td>", out str51))
            {
                data.Wymc = FFHelper.ClearHTML(str51);
            }
            if (FFHelper.TrySubString1(str0, "小区：", "</td>", out str51))
            {
                data.AreaName = FFHelper.ClearHtmlAndStrings(str51, "(详情)");
            }
            if (FFHelper.TrySubString1(str0, "路段：", "</td>", out str51))
            {
                data.Address = FFHelper.ClearHTML(str51);
            }
            #endregion
            #region 联系人
            string str111 = string.Empty;
            FFHelper.TrySubString1(context.Html, "\"fwInfo\"", "\"clear\"", out str111);
            {
                string str112 = string.Empty;
                FFHelper.TrySubString1(str111, "<center>", "</center>", out str112);
                str112 = FFHelper.ClearHTML(str112);
                // Falls back to the "联系人 :" line when the centered name is empty.
                if (string.IsNullOrEmpty(str112))
                {
                    FFHelper.TrySubString1(str111, "联系人 :", "</p>", out str112);
                }
                data.CustomerData.Customer = str112;

                // A missing phone line leaves str112 holding whatever it held before, and that
                // value is still cleaned and stored.
                FFHelper.TrySubString1(str111, "电话 :", "</p>", out str112);
                data.CustomerData.CustomerTel = FFHelper.ClearHTML(str112);
            }
            #endregion

            if (context.IsBrowser)
            {
                #region 装修

                string str100 = string.Empty;
                if (FFHelper.TrySubString1(str0, "装修：", "</td>", out str100))
                {
                    // Removes the repeated word "装修" from the value, for example "精装修" becomes
                    // "精".
                    str100 = str100.Replace("装修", "");
                    data.FitmentType = FFHelper.ClearHTML(str100);
                }
                #endregion

                #region 朝向

                string str60 = string.Empty;
                if (FFHelper.TrySubString1(str0, "朝向：", "</td>", out str60))
                {
                    data.HouseOri = FFHelper.ClearHTML(str60);
                }
                #endregion

                #region 建筑年代
                string str62 = string.Empty;
                if (FFHelper.TrySubString1(str0, "年代：", "</td>", out str62))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(str62);
                }
                #endregion

                #region 配套设施
                string str61 = string.Empty;
                if (FFHelper.TrySubString1(str0, "配套设施：", "</td>", out str61))
                {
                    // Items are split on ASCII commas only and appended as they are, without
                    // trimming or removing duplicates.
                    data.RentData.HouseHave.AddRange(str61.Split(','));
                } 
                #endregion

                #region 图片
                List<HtmlElement> divList = context.HtmlDocument.GetElementsByTagName("div");
                foreach (HtmlElement divEle in divList)
                {
                    // Photos are the first img of each div whose class is exactly "pd10 tar".
                    // Relative src values are resolved against the page URL.
                    if (FFHelper.EqualsString(divEle.CssClass, "pd10 tar"))
                    {
                        HtmlElement imgEle = null;
                        if (OpenlabHtmlHelper.TryGetTopHtmlElement(divEle, @"img", ref imgEle))
                        {
                            HouseImage houseImage = new HouseImage();
                            houseImage.Image = FFHelper.GetAbsoluteUrl(imgEle.GetAttributeString("src", ""), context.PageUrl);
                            data.AddPictureByHouseImage(houseImage);
                        }
                    }
                } 
                #endregion
            }
        }
    }
}
