/*
 * Reads one listing page of the xjfc site, served as UTF-8, into a HouseData object, for either a
 * WebBrowser or a crawler-built CollectContext. The instance methods wrap the browser and call the
 * static GetData, where the parsing happens. Most fields are cut by label from the "fwTable"
 * block. The title and contact details come from their own blocks of the page. The rent or sell
 * type is set from whichever price label is found. Fitment, orientation, year, facilities and
 * pictures are read only for browser contexts.
 */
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
            // Sell and rent pages are parsed alike, and the type is decided later from the price
            // label.
            GetData(browser);
        }
        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }

        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.UTF8);
            GetData(context, this);
        }
        public static void GetData(CollectContext context, HouseData data)
        {
            #region Info
            string fwTable = string.Empty;
            // Most fields are searched inside the fwTable block. If it is missing, fwTable is empty
            // and those fields are skipped.
            FFHelper.TrySubString1(context.Html, "\"fwTable\"", "</table>", out fwTable);
            #endregion

            #region Title
            string strTitle = string.Empty;
            // The title is the text after the first ">" that follows the "fwTit" marker, up to the
            // closing div.
            if (FFHelper.TrySubString1(context.Html, "\"fwTit\"", "</div>", out strTitle))
            {
                if (FFHelper.TrySubString1(strTitle, ">", "", out strTitle))
                {
                    data.Title = strTitle;
                }
            } 
            #endregion

            #region 价格
            string price = string.Empty;
            // DataType is set by whichever price label is found. If both are found, the later
            // total-price check wins and the page counts as a sale. If neither is found, DataType
            // is left as it was.
            if (FFHelper.TrySubString1(fwTable, "租金：", "</span>", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
                data.DataType = HouseDataType.Rent;
            }
            if (FFHelper.TrySubString1(fwTable, "总价：", "</span>", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
                data.DataType = HouseDataType.Sell;
            }
            #endregion

            #region  面积

            string area = string.Empty;
            if (FFHelper.TrySubString1(fwTable, "面积：", "</td>", out area))
            {
                PerDataExtracter.TryParseBuildArea(area, ref data);
            }

            #endregion
            #region 房型

            string houseType = string.Empty;
            if (FFHelper.TrySubString1(fwTable, "户型：", "</td>", out houseType))
            {
                PerDataExtracter.TryParseHouseType1(houseType, ref data);
            }

            #endregion
            #region 楼层
            string floorText = string.Empty;
            if (FFHelper.TrySubString1(fwTable, "楼层：", "</td>", out floorText))
            {
                PerDataExtracter.TryParseHouseFloor(floorText, ref data);
            }
            #endregion

            #region 位置
            string place = string.Empty;
            if (FFHelper.TrySubString1(fwTable, "区域：", "</td>", out place))
            {
                data.Wymc = FFHelper.ClearHTML(place);
            }
            if (FFHelper.TrySubString1(fwTable, "小区：", "</td>", out place))
            {
                // The area name has its HTML stripped and the "(详情)" link text removed.
                data.AreaName = FFHelper.ClearHtmlAndStrings(place, "(详情)");
            }
            if (FFHelper.TrySubString1(fwTable, "路段：", "</td>", out place))
            {
                data.Address = FFHelper.ClearHTML(place);
            }
            #endregion
            #region 联系人
            string contactBlock = string.Empty;
            FFHelper.TrySubString1(context.Html, "\"fwInfo\"", "\"clear\"", out contactBlock);
            {
                string contact = string.Empty;
                // The contact name is taken first from the center element. Only if this is empty
                // after HTML stripping is the "联系人 :" line used instead, and that fallback text is
                // stored without HTML stripping.
                FFHelper.TrySubString1(contactBlock, "<center>", "</center>", out contact);
                contact = FFHelper.ClearHTML(contact);
                if (string.IsNullOrEmpty(contact))
                {
                    FFHelper.TrySubString1(contactBlock, "联系人 :", "</p>", out contact);
                }
                data.CustomerData.Customer = contact;

                // A missing phone line empties contact, so CustomerTel is set to an empty string.
                FFHelper.TrySubString1(contactBlock, "电话 :", "</p>", out contact);
                data.CustomerData.CustomerTel = FFHelper.ClearHTML(contact);
            }
            #endregion

            if (context.IsBrowser)
            {
                #region 装修

                string fitment = string.Empty;
                if (FFHelper.TrySubString1(fwTable, "装修：", "</td>", out fitment))
                {
                    // The word "装修" is removed so that only the fitment grade remains.
                    fitment = fitment.Replace("装修", "");
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }
                #endregion

                #region 朝向

                string houseOri = string.Empty;
                if (FFHelper.TrySubString1(fwTable, "朝向：", "</td>", out houseOri))
                {
                    data.HouseOri = FFHelper.ClearHTML(houseOri);
                }
                #endregion

                #region 建筑年代
                string year = string.Empty;
                if (FFHelper.TrySubString1(fwTable, "年代：", "</td>", out year))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(year);
                }
                #endregion

                #region 配套设施
                string houseHave = string.Empty;
                if (FFHelper.TrySubString1(fwTable, "配套设施：", "</td>", out houseHave))
                {
                    // The comma-split facilities are appended to any entries HouseHave already
                    // holds, without replacing them. The items are not trimmed.
                    data.RentData.HouseHave.AddRange(houseHave.Split(','));
                } 
                #endregion

                #region 图片
                List<HtmlElement> divList = context.HtmlDocument.GetElementsByTagName("div");
                foreach (HtmlElement divEle in divList)
                {
                    // Picture divs are found by an exact class match on "pd10 tar". Each one adds
                    // only its first img, whose src is made absolute against the page URL.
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
