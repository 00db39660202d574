/*
 * Reads one listing page of the site into a HouseData, either through the browser overrides, which
 * wrap a WebBrowser in a GB2312 CollectContext and fill this instance, or through the static
 * GetData called by spiders. Rent or sale is decided from the page URL first, because the address
 * labels read later differ between the two kinds of page. Fields are cut from the text after the
 * img_nav marker, or from the whole page when that marker is absent. Floor, fitment, age,
 * orientation, description and pictures are read only with a browser document.
 */
#region using
using System;
using System.Text;

using System.Windows.Forms;
using Openlab.Utils.Html;
using HouseClient;
using HtmlElement = Openlab.Utils.Html.HtmlElement;
#endregion

namespace HouseClient.WebInfoExtracter.Website
{
    public class Yes888SpiderForBrowser : HouseData
    {
        #region Extracter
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
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            //租售分析
            if (context.PageUrl.Contains("rent"))
            {
                // The test is a case-sensitive substring check on the whole URL. Any URL
                // containing "rent" anywhere counts as a rental, and everything else as a sale.
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            string divContent = context.Html;
            // When the marker is missing, the out value is discarded and the whole page is used,
            // so the lookups below still run.
            if (!FFHelper.TrySubString1(context.Html, "\"img_nav\"", "", out divContent))
            {
                divContent = context.Html;
            }

            //标题
            string temp = string.Empty;
            // The title is the text between the first '>' after the bold style and the next '<',
            // stored without further tag stripping.
            if (FFHelper.TrySubString1(divContent, "font-weight:bold", "<", out temp))
            {
                if (FFHelper.TrySubString1(temp, ">", "", out temp))
                {
                    data.Title = temp;
                }
            }

            //价格
            string priceStr = string.Empty;
            // Sale pages end the price at 万 and rental pages at 元; the sale form is tried first,
            // so it wins if both match.
            if (FFHelper.TrySubString1(divContent, "价：", "万", out priceStr))
            {
                //出售
                PerDataExtracter.TryParsePrice(priceStr, ref data);

            }
            else if (FFHelper.TrySubString1(divContent, "金：", "元", out priceStr))
            {
                //出租
                PerDataExtracter.TryParsePrice(priceStr, ref data);
            }

            //面积属性
            string areaString = string.Empty;
            if (FFHelper.TrySubString1(divContent, "积：", "㎡", out areaString))
            {
                PerDataExtracter.TryParseBuildArea(areaString, ref data);
            }

            //户型类别
            string typeString = string.Empty;
            if (FFHelper.TrySubString1(divContent, "房型:", "</td>", out typeString))
            {
                PerDataExtracter.TryParseHouseType1(typeString, ref data);
            }

            //具体地址
            string areaName = string.Empty;
            // Sale pages put full-width colons after these labels and rental pages ASCII colons,
            // so this branch relies on the DataType set at the top.
            if (data.DataType == HouseDataType.Sell)
            {
                if (FFHelper.TrySubString1(divContent, "房屋区域：", 5, "</td>", out areaName))
                {
                    data.Wymc = FFHelper.ClearHTML(areaName);
                }
                if (FFHelper.TrySubString1(divContent, "路段：", 5, "</td>", out areaName))
                {
                    data.AreaName = FFHelper.ClearHTML(areaName);
                }
                if (FFHelper.TrySubString1(divContent, "房屋地址：", 5, "</td>", out areaName))
                {
                    data.Address = FFHelper.ClearHTML(areaName);
                }
            }
            else
            {
                if (FFHelper.TrySubString1(divContent, "房屋区域:", 5, "</td>", out areaName))
                {
                    data.Wymc = FFHelper.ClearHTML(areaName);
                }
                if (FFHelper.TrySubString1(divContent, "路段:", 5, "</td>", out areaName))
                {
                    data.AreaName = FFHelper.ClearHTML(areaName);
                }
                if (FFHelper.TrySubString1(divContent, "房屋地址:", 5, "</td>", out areaName))
                {
                    data.Address = FFHelper.ClearHTML(areaName);
                }
            }

            string customerTel = string.Empty;

            string customer = string.Empty;
            // The contact label is matched with a leading space, so it is found only when the page
            // has that space.
            if (FFHelper.TrySubString1(divContent, " 联系人：", "</span>", out customer))
            {
                data.CustomerData.Customer = FFHelper.ClearHTML(customer);
            }

            // The phone is published as an image; its src is trimmed and resolved against the page
            // URL before being stored.
            if (FFHelper.TrySubString1(divContent, "联系电话：", "</div>", out customerTel))
            {
                if (FFHelper.TrySubString1(customerTel, "src=\"", "\"", out customerTel))
                {
                    data.CustomerData.CustomerTelImgUrl = FFHelper.GetAbsoluteUrl(customerTel.Trim(), context.PageUrl);

                }
            }

            if (context.IsBrowser)
            {
                string floor = string.Empty;
                if (FFHelper.TrySubString1(divContent, "楼层：", "</td>", out floor))
                {
                    PerDataExtracter.TryParseHouseFloor(floor, ref data);
                }

                string fitment = string.Empty;
                if (FFHelper.TrySubString1(divContent, "装修：", "</td>", out fitment))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }

                string age = string.Empty;
                if (FFHelper.TrySubString1(divContent, "年份：", "</td>", out age))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(age);
                }

                string ori = string.Empty;
                if (FFHelper.TrySubString1(divContent, "朝向：", 5, "</td>", out ori))
                {
                    data.HouseOri = FFHelper.ClearHTML(ori);
                }

                //基本分析
                string detail = string.Empty;
                if (FFHelper.TrySubString1(divContent, "房屋卖点:", 5, "</td>", out detail))
                {
                    data.Content = FFHelper.ClearHTML(detail);
                }

                // When the selling-points cell is absent or empty, the first table styled exactly
                // "line-height:160%; font-size:14px;" supplies the description text.
                if (string.IsNullOrEmpty(data.Content))
                {
                    foreach (HtmlElement element in context.HtmlDocument.GetElementsByTagName("table"))
                    {
                        if (FFHelper.EqualsString(element.GetAttributeString("style", ""), "line-height:160%; font-size:14px;"))
                        {
                            data.Content = element.Text;
                            break;
                        }
                    }

                }

                // A fixed contact notice is removed from whichever description was found.
                data.Content = FFHelper.ClearStrings(data.Content, "(联系我时，请说是在YES88看到，谢谢。)");

                foreach (HtmlElement element in context.HtmlDocument.GetElementsByTagName("img"))
                {
                    // Only images whose onload handler mentions initimg count as listing photos.
                    // Each is parsed, resolved against the page URL and added.
                    if (FFHelper.ContainsString(element.GetAttributeString("onload", ""), "initimg"))
                    {//过滤其他图片
                        HouseImage houseImage = PerDataExtracter.ParseHouseImageByImageHtmlElement(element);
                        houseImage.Image = FFHelper.GetAbsoluteUrl(houseImage.Image, context.PageUrl);
                        data.AddPictureByHouseImage(houseImage);
                    }
                }
            }

        }
        #endregion
    }
}
