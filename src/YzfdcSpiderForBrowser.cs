/*
 * Extracts the detail fields of one listing page of a property site into HouseData, from a live
 * WebBrowser or from a prepared CollectContext. The instance methods wrap the browser in a UTF-8
 * context and fill this object. The static GetData cuts labelled values out of the page HTML,
 * mostly from the block between the quoted "housingInfo" and "housNav" markers, and passes them to
 * PerDataExtracter or ClearHTML. The listing type follows from which price label is found.
 * Fitment, orientation, year, facilities, description and photos are read only for a browser
 * context.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Openlab.Utils.Html;
using HouseClient;
using HouseClient.WebInfoExtracter.Website;
using HtmlElement = Openlab.Utils.Html.HtmlElement;


namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// YzfdcSpiderForBrowser 百姓房产网 详细数据获取
    /// </summary>
    public class YzfdcSpiderForBrowser : HouseData
    {
        /// <summary>
        /// Sale and rent pages go through the same parser.
        /// </summary>
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }
        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }
        /// <summary>
        /// 获取详细数据
        /// </summary>
        /// <param name="browser"></param>
        public void GetData(WebBrowser browser)
        {
            // The browser's page is read as UTF-8, and the results are written into this instance.
            CollectContext context = new CollectContext(browser, Encoding.UTF8);
            GetData(context, this);
        }



        /// <summary>
        /// 获取详细数据
        /// </summary>
        /// <param name="context"></param>
        /// <param name="data"></param>
        public static void GetData(CollectContext context, HouseData data)
        {
            string temphtml = string.Empty;
            // The return value is ignored, so the lookups on temphtml below run on whatever this
            // cut yields; the contact name, facilities, description and photos read the whole
            // page.
            FFHelper.TrySubString1(context.Html, "\"housingInfo\"", "\"housNav\"", out temphtml);

            //标题
            string titlehtml = string.Empty;
            // The title is the text after the first ">" following the "housingTitle" marker, up to
            // "</div>", with tags removed.
            if (FFHelper.TrySubString1(temphtml, "\"housingTitle\"", "</div>", out titlehtml))
            {
              if( FFHelper.TrySubString1(titlehtml, ">", "", out titlehtml))
              {
                 data.Title = FFHelper.ClearHTML(titlehtml);
              }
            }

            //租金或售价
            string pricehtml = string.Empty;
            // A value from "金：" up to "元" marks a rental; a value from "价：" up to "万" marks a sale
            // and, being checked second, overrides both price and type when both appear.
            if (FFHelper.TrySubString1(temphtml, "金：", "元", out pricehtml))
            {
                PerDataExtracter.TryParsePrice(pricehtml, ref data);
                data.DataType = HouseDataType.Rent;
            }
            if (FFHelper.TrySubString1(temphtml, "价：", "万", out pricehtml))
            {
                PerDataExtracter.TryParsePrice(pricehtml, ref data);
                data.DataType = HouseDataType.Sell;
            }

            //面积
            string buildareahtml = string.Empty;
            // Area, layout and floor values each end at the first "</span>" after their label.
            if (FFHelper.TrySubString1(temphtml, "积：", "</span>", out buildareahtml))
            {
                PerDataExtracter.TryParseBuildArea(buildareahtml, ref data);

            }

            //户型
            string housetypehtml = string.Empty;
            if (FFHelper.TrySubString1(temphtml, "户型：", "</span>", out housetypehtml))
            {
                PerDataExtracter.TryParseHouseType1(housetypehtml, ref data);
            }

            //楼层
            string floorhtml = string.Empty;
            if (FFHelper.TrySubString1(temphtml, "楼层：", "</span>", out floorhtml))
            {
                PerDataExtracter.TryParseHouseFloor(floorhtml, ref data);
            }

            //区域 - 小区名 地址
            string areahtml = string.Empty;
            // Wymc comes from the "区域：" label, AreaName from "楼盘名称：" and Address from "地址：", each
            // with HTML removed.
            if (FFHelper.TrySubString1(temphtml, "区域：", "</span>", out areahtml))
            {
                data.Wymc = FFHelper.ClearHTML(areahtml);
            }
            if (FFHelper.TrySubString1(temphtml, "楼盘名称：", "</span>", out areahtml))
            {
                data.AreaName = FFHelper.ClearHTML(areahtml);
            }
            if (FFHelper.TrySubString1(temphtml, "地址：", "</span>", out areahtml))
            {
                data.Address = FFHelper.ClearHTML(areahtml);
            }

            //联系人
            string customerhtml = string.Empty;
            // The contact name is searched in the whole page from the quoted "angent" marker, but
            // the phone only inside the detail block from "telNum"; both keep the text after the
            // first ">".
            if (FFHelper.TrySubString1(context.Html, "\"angent\"", "</span>", out customerhtml))
            {
                if (FFHelper.TrySubString1(customerhtml, ">", "", out customerhtml))
                {
                    data.CustomerData.Customer =FFHelper.ClearHTML(customerhtml); 
                }
            }

            //手机号
            string telhtml = string.Empty;
            if (FFHelper.TrySubString1(temphtml, "\"telNum\"", "</span>", out telhtml))
            {
                if (FFHelper.TrySubString1(telhtml, ">", "", out telhtml))
                {
                    data.CustomerData.CustomerTel =FFHelper.ClearHTML(telhtml);
                }
            }


            //浏览抓取
            if (context.IsBrowser)
            {
                string xiuhtml = string.Empty;
                if (FFHelper.TrySubString1(temphtml, "装修：", "</span>", out xiuhtml))
                {
                    data.FitmentType = FFHelper.ClearHTML(xiuhtml);
                }
                string chaohtml = string.Empty;
                if (FFHelper.TrySubString1(temphtml, "朝向：", "</span>", out chaohtml))
                {
                    data.HouseOri = FFHelper.ClearHTML(chaohtml);
                }

                string yearhtml = string.Empty;
                if (FFHelper.TrySubString1(temphtml, "建筑年代：", "</span>", out yearhtml))
                {
                    data.HouseAge =PerDataExtracter.ParseHouseYear(yearhtml);
                }
                string facilities = string.Empty;
                // Facilities are split on the full-width "．" and added to RentData.HouseHave as
                // raw pieces, without HTML removal.
                if (FFHelper.TrySubString1(context.Html, "房屋设施：", "</span>", out facilities))
                {
                    data.RentData.HouseHave.AddRange(facilities.Split('．'));
                }

                //取得详细描述
                foreach (HtmlElement element in context.HtmlDocument.GetElementsByTagName("div"))
                {
                    // Every "detailInfo" div with a top-level pre is visited, so when several
                    // match, Content ends up holding the last one's HTML.
                    if (!FFHelper.EqualsString(element.CssClass, "detailInfo")) continue;
                    HtmlElement he = null;
                    if (!OpenlabHtmlHelper.TryGetTopHtmlElement(element, "pre", ref he))
                        continue;
                    data.Content = he.HTML;
                }

                //图片
                foreach (HtmlElement element in context.HtmlDocument.GetElementsByTagName("div"))
                {
                    if (!FFHelper.EqualsString(element.CssClass, "buildPhoto")) continue;
                    foreach (HtmlElement img in element.GetElementsByTagName("img"))
                    {
                        HouseImage pic = new HouseImage();
                        // An image whose HTML contains "http" anywhere keeps its src as given;
                        // otherwise src is resolved against the page URL.
                        if (FFHelper.ContainsString(img.HTML, "http"))
                        {
                            pic.Image = img.GetAttributeString("src", "");
                        }
                        else
                        {
                            pic.Image = FFHelper.GetAbsoluteUrl(img.GetAttributeString("src", ""), context.PageUrl);
                        }
                        data.AddPictureByHouseImage(pic);
                    }
                }
            }
        }
    }
}
