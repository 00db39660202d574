/*
 * Reads one listing page of the site into a HouseData, either through the browser overrides, which
 * wrap a WebBrowser in a UTF-8 CollectContext and fill this instance, or through the static
 * GetData called by spiders. The title comes from the page head and the other fields from the
 * block between the jg and tools markers. Rent or sale is decided by the price unit. Wymc comes
 * from the page URL rather than the page content.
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
    public class P5khouseSpiderForBrowser : HouseData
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
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            string html;
            if (FFHelper.TrySubString1(context.Html, "\"title\"", "</h1>", out html))
            {
                // The slice starts at the title marker; cutting after <h1> leaves only the
                // heading's content before tags are stripped.
                if (FFHelper.TrySubString1(html, "<h1>", "", out html))
                {
                    data.Title = FFHelper.ClearHTML(html);
                }
            }

            string infoBlock = string.Empty;
            FFHelper.TrySubString1(context.Html, "\"jg\"", "\"tools\"", out infoBlock);

            string temp = string.Empty;
            // A price ending in 元/月 is a monthly rent and is tried first. Only when that cut fails
            // is the text up to 万元 read as a sale price.
            if (FFHelper.TrySubString1(infoBlock, "￥", "元/月", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);
                data.DataType = HouseDataType.Rent;
            }
            else if (FFHelper.TrySubString1(infoBlock, "￥", "万元", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);
                data.DataType = HouseDataType.Sell;
            }

            string areaString = string.Empty;
            // Labels are matched only by their last character and the colon, such as 积： for the
            // area up to the ㎡ unit.
            if (FFHelper.TrySubString1(infoBlock, "积：", "㎡", out areaString))
            {
                PerDataExtracter.TryParseBuildArea(areaString, ref data);
            }

            string typeString = string.Empty;
            if (FFHelper.TrySubString1(infoBlock, "型：", "</li>", out typeString))
            {
                PerDataExtracter.TryParseHouseType1(typeString, ref data);
            }

            string floorString = string.Empty;
            if (FFHelper.TrySubString1(infoBlock, "层：", "</li>", out floorString))
            {
                PerDataExtracter.TryParseHouseFloor(floorString, ref data);
            }

            string areaName = string.Empty;

            // Wymc is computed from the page URL by the list-page task prototype, so it does not
            // depend on the info block being found.
            data.Wymc = Partner.Obletix.Task.Common.P5khouseListPageTaskPrototype.GetWymc(context.PageUrl);

            if (FFHelper.TrySubString1(infoBlock, "区：", "</li>", out areaName))
            {
                // The link labels after the estate name are removed along with their parentheses,
                // leaving only the name.
                data.AreaName = FFHelper.ClearHtmlAndStrings(areaName, "(", "房源", "相册", "行情", ")");
            }

            if (FFHelper.TrySubString1(infoBlock, "址：", "</li>", out areaName))
            {
                data.Address = FFHelper.ClearHtmlAndStrings(areaName, "(", "在大地图上查看", ")");
            }

            string botString = string.Empty;
            // The contact block runs from the tel marker to the next list. The phone is the text
            // before the first <div>, and the broker name is inside that div.
            if (FFHelper.TrySubString1(infoBlock, "\"tel\"", "<ul", out botString))
            {
                string customerTel = string.Empty;//手机
                if (FFHelper.TrySubString1(botString, ">", "<div>", out customerTel))
                {

                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(customerTel);
                }

                string customer = string.Empty;//经纪人名字
                if (FFHelper.TrySubString1(botString, "<div>", "</div>", out customer))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(customer);
                }
            }

            // Fitment, orientation, age, amenities, description and pictures are read only when a
            // browser document is available.
            if (context.IsBrowser)
            {
                string fitment = string.Empty;
                if (FFHelper.TrySubString1(infoBlock, "装修情况：", "</li>", out fitment))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }

                string ori = string.Empty;
                if (FFHelper.TrySubString1(infoBlock, "向：", "</li>", out ori))
                {
                    data.HouseOri = FFHelper.ClearHTML(ori);
                }

                string age = string.Empty;
                if (FFHelper.TrySubString1(infoBlock, "代：", "</li>", out age))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(age);
                }

                string peizhi = string.Empty;
                if (FFHelper.TrySubString1(infoBlock, "置：", 10, "</li>", out peizhi))
                {
                    peizhi = FFHelper.ClearHTML(peizhi);
                    // Amenities are split on ASCII commas, keeping empty pieces.
                    data.RentData.HouseHave.AddRange(peizhi.Split(','));
                }

                HtmlElement houseOtherInfoElement = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr,
                    "div", "kuang jbinfo2", ref houseOtherInfoElement))
                {
                    string description = string.Empty;
                    // The description is the text between the end of the info list and the picture
                    // list, cut again at its first '<'.
                    if (FFHelper.TrySubString1(houseOtherInfoElement.HTML, "</ul>", "piclist", out description))
                    {
                        FFHelper.TrySubString4(description, "", "<", out description);
                    }
                    data.Content = description;
                }

                HtmlElement picElement = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr,
                    "div", "piclist", ref picElement))
                {
                    // Every img inside the piclist div is taken, with its src resolved against the
                    // page URL.
                    foreach (HtmlElement picImgElement in picElement.GetElementsByTagName("img"))
                    {
                        HouseImage houseImage = new HouseImage();
                        houseImage.Image = FFHelper.GetAbsoluteUrl(picImgElement.GetAttributeString("src", ""), context.PageUrl);

                        data.AddPictureByHouseImage(houseImage);
                    }
                }
            }
        }
    }
}
