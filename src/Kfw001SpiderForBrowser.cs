/*
 * Extracts one listing's details from a detail page, read as UTF-8, into HouseData, either through
 * a WebBrowser or statically with a supplied CollectContext. The URL decides rent or sell, and
 * that choice also picks the end markers used for house type and orientation. Most fields come
 * from the block between the "textarea fr" and "fyms" markers. Contact name, phone and the
 * breadcrumb that yields Wymc come from the whole page. Fitment, age, orientation, description and
 * pictures are read only when IsBrowser is set.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Openlab.Utils.Html;
using HouseClient;
using HtmlElement = Openlab.Utils.Html.HtmlElement;
namespace HouseClient.WebInfoExtracter.Website
{
    public class Kfw001SpiderForBrowser : HouseData
    {
        public override void GetSellData(WebBrowser browser)
        {
            this.GetData(browser);
        }

        public override void GetRentData(WebBrowser browser)
        {
            this.GetData(browser);
        }
        public  void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.UTF8);
            GetData(context, this);
        }
        public static void GetData(CollectContext context, HouseData data)
        {
            if (context.PageUrl.Contains("rent"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            string dataString = string.Empty;
            // The return value is ignored; if the markers are missing, the later lookups search
            // whatever dataString holds.
            FFHelper.TrySubString1(context.Html, "\"textarea fr\"", "\"fyms\"", out dataString);

            string title = string.Empty;
            // Two title class variants are tried, and the second is searched only when the first
            // marker is absent.
            if (FFHelper.TrySubString1(dataString, "\"f20 fea5504 fl title\"", "<", out title) ||
                FFHelper.TrySubString1(dataString, "\"f20 fea5504 fl s1\"", "<", out title))
            {
                if (FFHelper.TrySubString1(title, ">", "", out title))
                {
                    data.Title = title;
                }

            }

            string price = string.Empty;
            // The sale price label is tried first, and the rent label only when it is missing.
            if (FFHelper.TrySubString1(dataString, "总价：", "</span>", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
            }
            else if (FFHelper.TrySubString1(dataString, "租金：", "</span>", out price))
            {
                PerDataExtracter.TryParsePrice(price, ref data);
            }
            string area = string.Empty;
            // The area text ends at an 'm', so a value written like 89.5m² reaches
            // TryParseBuildArea as 89.5.
            if (FFHelper.TrySubString1(dataString, "面积：", "m", out area))
            {
                PerDataExtracter.TryParseBuildArea(area, ref data);
            }
            string houseType = string.Empty;
            // House type ends at a span close on rent pages and at a list item close on sale
            // pages, which is why DataType must be decided above first.
            if (data.DataType == HouseDataType.Rent)
            {
                if (FFHelper.TrySubString1(dataString, "户型：", "</span>", out houseType))
                {
                    PerDataExtracter.TryParseHouseType1(houseType, ref data);
                }
            }
            else
            {
                if (FFHelper.TrySubString1(dataString, "户型：", "</li>", out houseType))
                {
                    PerDataExtracter.TryParseHouseType1(houseType, ref data);
                }
            }
            string houseFloor = string.Empty;
            // Floor text ends at 'F', so 5/18F reaches TryParseHouseFloor as 5/18.
            if (FFHelper.TrySubString1(dataString, "楼层：", "F", out houseFloor))
            {
                PerDataExtracter.TryParseHouseFloor(houseFloor, ref data);
            }

            string navList = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "当前位置：", "</div>", out navList))
            {
                // " &gt;" separators are turned into "-" before splitting, so the fourth
                // breadcrumb item becomes Wymc. The split gives Wymc only when there are more than
                // three parts.
                navList = navList.Replace(" &gt;", "-");
                navList = FFHelper.ClearHTML(navList);
                string[] houseNavList = navList.Split('-');
                if (houseNavList.Length > 3)
                {
                    data.Wymc = houseNavList[3];
                }
            }
            // navList is reused as a scratch buffer; the community name and address labels are
            // searched only inside dataString.
            if (FFHelper.TrySubString1(dataString, "小区名称：", "</span>", out navList))
            {
                data.AreaName = FFHelper.ClearHTML(navList);
            }

            if (FFHelper.TrySubString1(dataString, "地址：", "</span>", out navList))
            {
                data.Address = FFHelper.ClearHTML(navList);
            }

            string contact = string.Empty;
            // The contact name follows the "k" marker and ends at the bold close; the second cut
            // drops what is left of the opening tag.
            if (FFHelper.TrySubString1(context.Html, "\"k\"", "</b>", out contact))
            {
                if (FFHelper.TrySubString1(contact, ">", "", out contact))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(contact);
                }

            }
            string tel = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "\"mt\"", "</dd>", out tel))
            {
                // The phone is the text after its label inside the "mt" block.
                if (FFHelper.TrySubString1(tel, "电话：", "", out tel))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(tel);
                }
            }

            if (context.IsBrowser)
            {
                string fitType = string.Empty;
                if (FFHelper.TrySubString1(dataString, "装修：", "</span>", out fitType))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitType);
                }
                string houseAge = string.Empty;
                if (FFHelper.TrySubString1(dataString, "建筑年代：", "年", out houseAge))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(houseAge);
                }
                string houseOri = string.Empty;
                if (data.DataType == HouseDataType.Rent)
                {
                    // On rent pages orientation ends at '&', such as the start of an entity; on
                    // sale pages it ends at the span close.
                    if (FFHelper.TrySubString1(dataString, "朝向：", "&", out houseOri))
                    {
                        data.HouseOri = FFHelper.ClearHTML(houseOri);
                    }
                }
                else
                {
                    if (FFHelper.TrySubString1(dataString, "朝向：", "</span>", out houseOri))
                    {
                        data.HouseOri = FFHelper.ClearHTML(houseOri);
                    }
                }

                HtmlElement divElement = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "fyms", ref divElement))
                {
                    // Content keeps the description div's HTML with the heading text removed.
                    data.Content = divElement.HTML.ClearStrings("房源描述");
                }

                // The img tags inside the photo list (fytp_list) are collected, or, on a page without
                // one, those inside the description div (fyms). Their src values are stored unresolved.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "fytp_list", ref divElement) ||
                    OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "fyms", ref divElement))
                {
                    var imgList = divElement.GetElementsByTagName("img");
                    foreach (HtmlElement imgElement in imgList)
                    {
                        HouseImage image = new HouseImage();
                        // An img without a src still adds a picture, with an empty image string.
                        image.Image = imgElement.GetAttributeString("src", "");
                        data.AddPictureByHouseImage(image);
                    }
                }
            }
        }

    }
}
