/*
 * Reads one property detail page into a HouseData object, either from a live WebBrowser (the
 * instance fills itself) or from a CollectContext that a list spider supplies through the static
 * GetData. The page URL decides rent or sell. Next, the HTML between the propInfoBox and propID
 * markers is cut out, and each labelled field inside it is sliced out by text markers and passed
 * to PerDataExtracter or FFHelper.ClearHTML. Contact name and phone are searched in the whole page
 * instead. Fitment, age, orientation, facilities, description and images are read only when the
 * context reports IsBrowser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Openlab.Utils.Html;
using HouseClient;
using HtmlElement = Openlab.Utils.Html.HtmlElement;
using HtmlDocument = Openlab.Utils.Html.HtmlDocument;
namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// Both the sell and rent entry points run the same parsing, so the listing type comes from the
    /// URL, not from which entry point was called.
    /// </summary>
    public class AnjufwSpiderForBrowser : HouseData
    {
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }

        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }
        public  void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));
            // The instance passes itself, so the browser entry points fill this object's own
            // fields.
            GetData(context, this);
        }
        /// <summary>
        /// Both the browser path and the list spiders' detail fetches use this method. A field is
        /// set only when its markers are found, so a field missing from the page keeps whatever
        /// value data already held.
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            // Any URL containing "rent" anywhere is treated as a rental; every other URL becomes
            // Sell.
            if (context.PageUrl.Contains("rent"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            string dataString = string.Empty;
            // The return value is ignored, so if the block markers are absent, the field lookups
            // below search whatever the helper left in dataString.
            FFHelper.TrySubString1(context.Html, "\"propInfoBox\"", "\"propID\"", out dataString);

            string title = string.Empty;
            if (FFHelper.TrySubString1(dataString, "\"propInfoTitle\"", "<", out title))
            {
                // A second cut from '>' drops what is left of the opening tag after the class
                // marker, leaving only the title text.
                if (FFHelper.TrySubString1(title, ">", "", out title))
                {
                    data.Title = title;
                }

            }

            string price = string.Empty;
            // Two price labels are tried in turn; the second is used only when the first is
            // missing, and both go through the same TryParsePrice.
            if (FFHelper.TrySubString1(dataString, "格：", "</em>", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
            }
            else if (FFHelper.TrySubString1(dataString, "金：", "</em>", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
            }

            string area = string.Empty;
            if (FFHelper.TrySubString1(dataString, "积：", "</li>", out area))
            {
                PerDataExtracter.TryParseBuildArea(area, ref data);
            }
            string houseType = string.Empty;
            if (FFHelper.TrySubString1(dataString, "房型：", "</li>", out houseType))
            {
                PerDataExtracter.TryParseHouseType1(houseType, ref data);
            }
            string houseFloor = string.Empty;
            if (FFHelper.TrySubString1(dataString, "层：", "</li>", out houseFloor))
            {
                PerDataExtracter.TryParseHouseFloor(houseFloor, ref data);
            }

            string houseName = string.Empty;
            if (FFHelper.TrySubString1(dataString, "小区：", "</li>", out houseName))
            {
                data.AreaName = FFHelper.ClearHTML(houseName);
            }

            // houseName is reused here as a scratch buffer for the address.
            if (FFHelper.TrySubString1(dataString, "地址：", "</li>", out houseName))
            {
                data.Address = FFHelper.ClearHTML(houseName);
            }

            string contact = string.Empty;
            // Contact name and phone are looked up in the whole HTML rather than in the property
            // block.
            if (FFHelper.TrySubString1(context.Html, "\"prop_new_line\"", "<br />", out contact))
            {
                if (FFHelper.TrySubString1(contact, ">", "", out contact))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(contact);
                }
            }

            string tel = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "联系手机：", "</li>", out tel))
            {
                data.CustomerData.CustomerTel = FFHelper.ClearHTML(tel);
            }
            // The second phone label is a fallback, used only when the first label was absent or
            // cleaned to an empty string.
            if (string.IsNullOrEmpty(data.CustomerData.CustomerTel))
            {
                if (FFHelper.TrySubString1(context.Html, "联系电话：", "</li>", out tel))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(tel);
                }
            }

            // The fields in this block, including the HtmlDocument lookup, are read only when the
            // context reports IsBrowser; otherwise they are left untouched.
            if (context.IsBrowser)
            {
                string fitType = string.Empty;
                if (FFHelper.TrySubString1(dataString, "修：", "</li>", out fitType))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitType);
                }
                string houseAge = string.Empty;
                if (FFHelper.TrySubString1(dataString, "龄：", "</li>", out houseAge))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(houseAge);
                }
                string houseOri = string.Empty;
                if (FFHelper.TrySubString1(dataString, "朝向：", "</li>", out houseOri))
                {
                    data.HouseOri = FFHelper.ClearHTML(houseOri);
                }

                string houseHave = string.Empty;
                if (FFHelper.TrySubString1(dataString, "设施：", "</li>", out houseHave))
                {
                    houseHave = FFHelper.ClearHTML(houseHave);
                    // Facilities are split on spaces and appended to any entries already in the
                    // list rather than replacing them.
                    data.RentData.HouseHave.AddRange(FFHelper.ConvertToStringList(houseHave, ' '));
                }

                HtmlElement descDiv = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "propDescValue", ref descDiv))
                {
                    // Content starts as the raw description HTML; its img tags are removed below.
                    data.Content = descDiv.HTML;
                    // The description HTML is reparsed as a document of its own so its img
                    // elements can be enumerated.
                    HtmlDocument doc = HtmlDocument.Create(descDiv.HTML);
                    foreach (HtmlElement ele in doc.AllElements)
                    {
                        if (ele.Name.EqualsString("img"))
                        {
                            // Each image's markup is stripped from Content.
                            data.Content = data.Content.ClearStrings(ele.HTML);

                            HouseImage image = PerDataExtracter.ParseHouseImageByImageHtmlElement(ele);
                            // Each image source is resolved against the detail page URL before it
                            // is stored, so relative paths become absolute.
                            image.Image = FFHelper.GetAbsoluteUrl(image.Image, context.PageUrl);
                            data.AddPictureByHouseImage(image);
                        }
                    }
                }
            }
        }

    }
}
