/*
 * Fills a HouseData from a property detail page decoded as UTF-8, either from a WebBrowser or from
 * a CollectContext. Most fields come from the block between the column2 c24_14 alpha omega class
 * and 周边配套:. The listing type follows from which price label is found, and the title copies the
 * estate name. Contact data comes from the HouseDetailmobile block. In browser mode, fitment and
 * facilities are read from checked radio and checkbox inputs through their labels, and the
 * description and images come from named divs.
 */
using System.Collections.Generic;
using System.Text;
using Openlab.Utils.Html;
using System.Windows.Forms;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 温州房产网房源(www.wzfc.com)
    /// </summary>
    public class WzfcSpiderForBrowser : HouseData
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
            // Unlike the gb2312 parsers, this page is decoded as UTF-8.
            CollectContext context = new CollectContext(browser,System.Text.Encoding.UTF8);
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            string infoBlock = string.Empty;
            // Price, area, layout, floor, location, year and orientation are read only from this
            // block.
            FFHelper.TrySubString1(context.Html, @"""column2 c24_14 alpha omega""", "周边配套:", out infoBlock);

            string price = string.Empty;
            // A rent price stops at 元 and a sale price at 万. When both labels match, Sell and its
            // price overwrite the rent values.
            if (FFHelper.TrySubString1(infoBlock, "金：", "元", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
                data.DataType = HouseDataType.Rent;
            }
            if (FFHelper.TrySubString1(infoBlock, "售价：", "万", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
                data.DataType = HouseDataType.Sell;
            }

            string area = string.Empty;
            if (FFHelper.TrySubString1(infoBlock, "面积：", "㎡", out area))
            {
                PerDataExtracter.TryParseBuildArea(area, ref data);
            }

            string houseType = string.Empty;
            if (FFHelper.TrySubString1(infoBlock, "户型", 5, "</td>", out houseType))
            {
                PerDataExtracter.TryParseHouseType1(houseType, ref data);
            }

            string floor = string.Empty;
            if (FFHelper.TrySubString1(infoBlock, "楼层：", 5, "</td>", out floor))
            {
                PerDataExtracter.TryParseHouseFloor(floor, ref data);
            }

            string result = string.Empty;
            if (FFHelper.TrySubString1(infoBlock, "区域：", 5, "</td>", out result))
            {
                data.Wymc = FFHelper.ClearHTML(result);
            }

            if (FFHelper.TrySubString1(infoBlock, "物业名称：", 5, "</td>", out result))
            {
                data.AreaName = FFHelper.ClearHTML(result);
            }

            if (FFHelper.TrySubString1(infoBlock, "地址：", 5, "</td>", out result))
            {
                data.Address = FFHelper.ClearHTML(result);
            }

            // The title is assigned after the estate name is parsed and holds whatever AreaName
            // has at this point. Moving this line above that lookup changes the title.
            data.Title = data.AreaName;

            #region 联系人电话
            string customer = string.Empty;
            if (FFHelper.TrySubString1(context.Html, @"""HouseDetailmobile""", "</div>", out customer))
            {
                string temp = string.Empty;
                // The phone is the text after the first > in the block, up to the first link.
                if (FFHelper.TrySubString1(customer, ">", "<a", out temp))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(temp);
                }

                // The contact name is the text of the first link in the block, taken after its
                // opening tag's >.
                if (FFHelper.TrySubString3(customer, "<a", "</a>", out temp))
                {
                    if (FFHelper.TrySubString3(temp, ">", "", out temp))
                    {
                        data.CustomerData.Customer = FFHelper.ClearHTML(temp);
                    }
                }
            }
            #endregion

            #region 需要在浏览器下处理的数据
            if (context.IsBrowser)
            {
                #region 年代
                string houseYear = string.Empty;
                if (FFHelper.TrySubString1(infoBlock, "年代：", 5, "</td>", out houseYear))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(houseYear);
                }
                #endregion

                #region 朝向
                string houseOri = string.Empty;
                if (FFHelper.TrySubString1(infoBlock, "朝向：", 5, "</td>", out houseOri))
                {
                    data.HouseOri = FFHelper.ClearHTML(houseOri);
                }

                #endregion

                #region 装修
                HtmlElement fitmentList = context.HtmlDocument.GetElementById(@"ctl00_Main_RadioButtonList1");
                // fitmentList is used without a null check, so the page has to contain this element.
                List<HtmlElement> fitmentInputs = fitmentList.GetElementsByTagName("input");
                // Only the first checked radio is used, and the loop breaks after it.
                foreach (HtmlElement he in fitmentInputs)
                {
                    if (FFHelper.EqualsString(he.GetAttributeString("checked", ""), "checked"))
                    {
                        // The radio's text is in the label whose "for" is the radio's id.
                        foreach (HtmlElement heLable in fitmentList.GetElementsByTagName("label"))
                        {
                            if (FFHelper.EqualsString(heLable.GetAttributeString("for", ""), he.Id))
                            {
                                data.FitmentType = heLable.Text;
                            }
                        }
                        break;
                    }
                }
                #endregion

                #region 基础设施
                HtmlElement facilityList = context.HtmlDocument.GetElementById(@"ctl00_Main_CheckBoxList1");
                // Unlike fitment, every checked checkbox contributes its label text to HouseHave.
                List<HtmlElement> facilityInputs = facilityList.GetElementsByTagName("input");
                List<HtmlElement> facilityLabels = facilityList.GetElementsByTagName("label");
                foreach (HtmlElement he in facilityInputs)
                {
                    if (FFHelper.EqualsString(he.GetAttributeString("checked", ""), "checked"))
                    {
                        foreach (HtmlElement heLable in facilityLabels)
                        {
                            if (FFHelper.EqualsString(heLable.GetAttributeString("for", ""), he.Id))
                            {
                                data.RentData.HouseHave.Add(heLable.Text);
                            }
                        }
                    }
                }
                #endregion

                #region 描述
                HtmlElement descriptionDiv = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr,
                    "div", "TextBlock", ref descriptionDiv))
                {
                    // The description is the Text of the div with the TextBlock attribute.
                    data.Content = descriptionDiv.Text;
                }

                #endregion

                #region 图片
                HtmlElement pictureDiv = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr,
                    "div", @"column2 c24_2 alpha omega",ref pictureDiv))
                {
                    foreach (HtmlElement he in pictureDiv.GetElementsByTagName("img"))
                    {
                        HouseImage hi = PerDataExtracter.ParseHouseImageByImageHtmlElement(he);
                        // Image URLs are resolved against the page URL before they are added.
                        hi.Image = FFHelper.GetAbsoluteUrl(hi.Image, context.PageUrl);
                        data.AddPictureByHouseImage(hi);
                    }
                }
                #endregion
            }
            #endregion
        }
    }
}
