/*
 * Extracts one listing from a detail page of a local property site, either live from a WebBrowser
 * or from a prepared CollectContext. Both browser entry points wrap the page in a gb2312 context
 * and call the static GetData, which decides rent or sale from the URL, cuts the listing table out
 * of the HTML and reads each field between a Chinese label and a closing tag. Fields whose label
 * is absent keep their previous values. Descriptive fields and images are read only for
 * browser-captured pages.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 站点（585577888）
    /// 相关方式：浏览器
    /// </summary>
    public class P577888SpiderForBrowser : HouseData
    {
        /// <summary>
        /// 抓取出售数据
        /// </summary>
        /// <param name="browser">页面</param>
        public override void GetSellData(WebBrowser browser)
        {
            // Sale and rent go through the same code; the data type is set from the URL inside
            // GetData.
            GetData(browser);
        }

        /// <summary>
        /// 抓取租房数据
        /// </summary>
        /// <param name="browser">页面</param>
        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }

        public void GetData(WebBrowser browser)
        {
            // This instance is passed as the target, so the static extractor writes the fields
            // onto the object itself.
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            // A URL containing hack marks a rental page; every other URL is treated as a sale.
            if (WebInfoExtracter.FFHelper.ContainsString(context.PageUrl, "hack"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            string tmpStr = string.Empty;
            // Every field below is searched only within the section between the beprint marker and
            // the first following </table>, not the whole page.
            WebInfoExtracter.FFHelper.TrySubString1(context.Html, @"""beprint""", "</table>", out tmpStr);

            //价格
            string price = string.Empty;
            // Price is the text between 价格： and 元, area the text between 面积： and ㎡; both are
            // parsed by PerDataExtracter into data.
            if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "价格：", "元", out price))
            {
                WebInfoExtracter.PerDataExtracter.TryParsePrice(price, ref data);
            }

            //面积
            string area = string.Empty;
            if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "面积：", "㎡", out area))
            {
                WebInfoExtracter.PerDataExtracter.TryParseBuildArea(area, ref data);
            }

            //户型
            string htype = string.Empty;
            if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "户 型：", 10, "</td>", out htype))
            {
                WebInfoExtracter.PerDataExtracter.TryParseHouseType1(htype, ref data);
            }

            //所在楼层
            string proFloor = string.Empty;
            int inttmp = 0;
            if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "所在楼层：", 20, "</td>", out proFloor))
            {
                // A non-numeric floor is stored as -1.
                if (!int.TryParse(WebInfoExtracter.FFHelper.ClearHTML(proFloor), out inttmp))
                {
                    inttmp = -1;
                }
                data.HouseFloor.ProFloor = inttmp;
            }

            //总楼层数
            string floorNum = string.Empty;
            if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "楼层总数：", 20, "</td>", out floorNum))
            {
                // Same rule as the current floor: for example "6" stores 6 and an empty cell
                // stores -1.
                if (!int.TryParse(WebInfoExtracter.FFHelper.ClearHTML(floorNum), out inttmp))
                {
                    inttmp = -1;
                }
                data.HouseFloor.FloorNum = inttmp;
            }

            //区域地段
            string takeArea = string.Empty;
            if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "区域地段：", 10, "</td>", out takeArea))
            {
                // After the tag's '>' the cell text is split on tabs; the first part becomes Wymc
                // and the second CommName, and a missing part leaves its field unchanged. Example:
                // "A\t\tB" gives [A, B], since empty entries are removed.
                if (WebInfoExtracter.FFHelper.TrySubString3(takeArea, ">", "", out takeArea))
                {
                    string[] asrTmp = takeArea.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (asrTmp.Length > 0)
                    {
                        data.Wymc = WebInfoExtracter.FFHelper.ClearHTML(asrTmp[0]);
                    }
                    if (asrTmp.Length > 1)
                    {
                        data.CommName = WebInfoExtracter.FFHelper.ClearHTML(asrTmp[1]);
                    }
                }
            }

            //地址
            string address = string.Empty;
            // The address label is matched only by its trailing 区：; the title is then set to the
            // address even when no address was found.
            if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "区：", 10, "</td>", out address))
            {
                data.Address = WebInfoExtracter.FFHelper.ClearHTML(address);
            }
            data.Title = data.Address;

            //经纪人
            string customer = string.Empty;
            if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "人：", 10, "</td>", out customer))
            {
                data.CustomerData.Customer = WebInfoExtracter.FFHelper.ClearHTML(customer);
            }
            //号码(此处直接保存的一张图片的地址)
            if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "号码：", 10, "</td>", out customer))
            {
                // Only the image's src is kept, resolved against the page URL into
                // CustomerTelImgUrl.
                if (WebInfoExtracter.FFHelper.TrySubString1(customer, "src=\"", "\"", out  customer))
                {
                    data.CustomerData.CustomerTelImgUrl = WebInfoExtracter.FFHelper.GetAbsoluteUrl(customer, context.PageUrl);
                }
            }

            //其他的字段
            if (context.IsBrowser)
            {
                // Build year, orientation, fitment, description and images are read only when
                // context.IsBrowser is set; other contexts get only the fields above.
                string buildTime = string.Empty;
                if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "竣工时间", 10, "</td>", out buildTime))
                {
                    data.HouseAge = WebInfoExtracter.PerDataExtracter.ParseHouseYear(buildTime);
                }
                string ori = string.Empty;
                if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "向：", 10, "</td>", out ori))
                {
                    data.HouseOri = WebInfoExtracter.FFHelper.ClearHTML(ori);
                }
                string fitment = string.Empty;
                if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "装修程度：", 10, "</td>", out fitment))
                {
                    data.FitmentType = WebInfoExtracter.FFHelper.ClearHTML(fitment);
                }
                string content = string.Empty;
                if (WebInfoExtracter.FFHelper.TrySubString1(tmpStr, "其它说明：", 10, "</td>", out content))
                {
                    data.Content = WebInfoExtracter.FFHelper.ClearHTML(content);
                }

                //图
                foreach (Openlab.Utils.Html.HtmlElement imgE in context.HtmlDocument.GetElementsByTagName("img"))
                {
                    // Every img with id view_img is added as a picture, its URL made absolute
                    // against the page URL first.
                    if (WebInfoExtracter.FFHelper.EqualsString(imgE.Id, "view_img"))
                    {
                        HouseImage image = WebInfoExtracter.PerDataExtracter.ParseHouseImageByImageHtmlElement(imgE);
                        image.Image = WebInfoExtracter.FFHelper.GetAbsoluteUrl(image.Image, context.PageUrl);
                        data.AddPictureByHouseImage(image);
                    }
                }
            }
        }
    }
}
