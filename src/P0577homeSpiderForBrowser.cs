/*
 * Reads one listing page of the site into a HouseData in one of two ways. The browser overrides
 * wrap a WebBrowser in a UTF-8 CollectContext and fill this instance. Spiders call the static
 * GetData with a separate HouseData. Most fields are cut by label from the block between the
 * main_title and appBox markers, while the contact table and amenities are searched in the whole
 * page.
 */
#region using
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using Openlab.Utils.Html;
using HouseClient;
using HtmlElement = Openlab.Utils.Html.HtmlElement;
#endregion

namespace HouseClient.WebInfoExtracter.Website
{
    public class P0577homeSpiderForBrowser : HouseData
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
            CollectContext context = new CollectContext(browser, System.Text.Encoding.UTF8);
            // Passing this lets the browser path and the spider path share one parser, with
            // results landing on this instance.
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            string divCenterCont = string.Empty;
            // The return value is ignored; the label lookups that follow search only this block.
            FFHelper.TrySubString1(context.Html, "\"main_title\"", "\"appBox\"", out divCenterCont);

            string title = string.Empty;
            // The title is the text between the first '>' and the next '<', which is the inner
            // text of the main_title element.
            if (FFHelper.TrySubString1(divCenterCont, ">", "<", out title))
            {
                data.Title = FFHelper.ClearHTML(title);
            }


            string priceContent = string.Empty;
            if (FFHelper.TrySubString1(divCenterCont, "售价：", "</td>", out priceContent))
            {
                PerDataExtracter.TryParsePrice(priceContent, ref data);
                data.DataType = HouseDataType.Sell;
            }
            // Both price labels are tried independently. If a page carried both, the rent one runs
            // last and its price and the Rent type win.
            if (FFHelper.TrySubString1(divCenterCont, "租金：", "</td>", out priceContent))
            {
                PerDataExtracter.TryParsePrice(priceContent, ref data);
                data.DataType = HouseDataType.Rent;
            }


            string mj = string.Empty;
            if (FFHelper.TrySubString1(divCenterCont, "面积：", "</td>", out mj))
            {
                PerDataExtracter.TryParseBuildArea(mj, ref data);
            }

            string typeString = string.Empty;
            if (FFHelper.TrySubString1(divCenterCont, "户型：", "</td>", out typeString))
            {
                PerDataExtracter.TryParseHouseType1(typeString, ref data);
            }

            string areaName = string.Empty;
            if (FFHelper.TrySubString1(divCenterCont, "小区：", "</td>", out areaName))
            {
                areaName = FFHelper.ClearHTML(areaName);
                // Text from the first '[' on is cut off, so "Name[link]" becomes "Name"; a name
                // without a bracket is kept whole.
                if (FFHelper.ContainsString(areaName, "["))
                {
                    FFHelper.TrySubString1(areaName, "", "[", out areaName);
                }

                data.AreaName = areaName;
            }
            if (FFHelper.TrySubString1(divCenterCont, "地址：", "</td>", out areaName))
            {
                data.Address = FFHelper.ClearHTML(areaName);
            }


            string customer = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "\"two_general_title\"", "</table>", out customer))
            {
                // The contact's name is the text of the first table row after the
                // two_general_title marker.
                if (FFHelper.TrySubString1(customer, "<tr>", "</tr>", out customer))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(customer);
                }
            }

            string customerTel = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "\"two_general_title\"", "</table>", out customerTel))
            {
                if (FFHelper.TrySubString1(customerTel, "电话：", "</div>", out customerTel))
                {
                    // The phone is published as an image, so only the img src is stored, as found,
                    // in CustomerTelImgUrl.
                    if (FFHelper.TrySubString1(customerTel, "src=\"", "\"", out customerTel))
                    {
                        data.CustomerData.CustomerTelImgUrl = customerTel;
                    }
                }
            }


            if (context.IsBrowser)
            {
                string zhuangxiu = string.Empty;
                if (FFHelper.TrySubString1(divCenterCont, "装修：", "</td>", out zhuangxiu))
                {
                    data.FitmentType = FFHelper.ClearHTML(zhuangxiu);
                }

                string chaoxiang = string.Empty;
                if (FFHelper.TrySubString1(divCenterCont, "朝向：", "</td>", out chaoxiang))
                {
                    data.HouseOri = FFHelper.ClearHTML(chaoxiang);
                }

                string peizhi = string.Empty;
                // Amenities are searched in the whole page and split on ASCII commas, keeping
                // empty pieces.
                if (FFHelper.TrySubString1(context.Html, "配套：", "</td>", out peizhi))
                {
                    peizhi = FFHelper.ClearHTML(peizhi);
                    data.RentData.HouseHave.AddRange(peizhi.Split(','));
                }

                HtmlElement houseOtherInfoElement = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr,
                  "div", "house-view-detail-view", ref houseOtherInfoElement))
                {
                    // The description is stored as plain text, not HTML.
                    data.Content = houseOtherInfoElement.Text;
                }
                foreach (HtmlElement picImgElement in context.HtmlDocument.GetElementsByTagName("a"))
                {
                    // Only anchors whose class is exactly colorbox are taken. Each href, resolved
                    // against the page URL, is a picture address.
                    if (FFHelper.EqualsString(picImgElement.CssClass, "colorbox"))
                    {
                        HouseImage houseImage = new HouseImage();
                        houseImage.Image = FFHelper.GetAbsoluteUrl(picImgElement.GetAttributeString("href", ""), context.PageUrl);

                        data.AddPictureByHouseImage(houseImage);
                    }
                }
            }
        }
    }
}
