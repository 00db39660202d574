/*
 * Fills a HouseData record from an office listing's detail page held in a CollectContext. The
 * public GetData picks rent or sale from the browser context's spider type and stamps the record's
 * type and office sub type. It then hands the record to the private GetData overload, which reads
 * each field by cutting text between fixed markers in the raw HTML. Most fields come from one
 * slice of the page between "office-top-left-right" and "office-top-right". Fee, company, grade,
 * completion year, description and pictures are read only when the context is flagged as a
 * browser, and a field is assigned only when its markers are found.
 */
using HouseClient;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class AnjukeBrowser_Offic
    {
        /// <summary>
        /// A spider type other than Rent or Sell matches no case, so houseData is returned
        /// untouched.
        /// </summary>
        public static void GetData(CollectContext context, AnjukeBrowserContext browserContext, ref HouseData houseData)
        {
            switch (browserContext.SpiderType)
            {
                case SpiderType.Rent:
                    GetRentData(context, ref houseData);
                    break;
                case SpiderType.Sell:
                    GetSellData(context, ref houseData);
                    break;
            }
        }

        /// <summary>
        /// The record is stamped as office rent before parsing, so the shared parser only has to
        /// fill in the page's fields.
        /// </summary>
        private static void GetRentData(CollectContext context, ref HouseData houseData)
        {
            houseData.DataType = HouseDataType.Rent;
            houseData.SubType = HouseDataSubType.Offic;
            GetData(context, ref houseData);
        }

        /// <summary>
        /// Sale pages differ from rent only in the stamped type; the page parsing is the same.
        /// </summary>
        private static void GetSellData(CollectContext context, ref HouseData houseData)
        {
            houseData.DataType = HouseDataType.Sell;
            houseData.SubType = HouseDataSubType.Offic;
            GetData(context, ref houseData);
        }

        /// <summary>
        /// The slice `second` must be cut before price, area, address, building name, fee, grade
        /// and year are read, because all of those are searched within it rather than the whole
        /// page.
        /// </summary>
        private static void GetData(CollectContext context, ref HouseData data)
        {
            #region 标题
            string temp = string.Empty;
            // The cut starts inside the h1's opening tag at "office-title", so the second cut
            // after ">" drops the rest of that tag before ClearHTML strips any inner markup.
            if (FFHelper.TrySubString1(context.Html, "office-title", "</h1>", out temp))
            {
                if (FFHelper.TrySubString1(temp, ">", "", out temp))
                {
                    data.Title = FFHelper.ClearHTML(temp);
                }
            }
            #endregion

            #region 获取售价

            string second = string.Empty;
            // The result is not checked, so every lookup below that searches `second` depends on
            // this slice being found.
            FFHelper.TrySubString1(context.Html, "office-top-left-right", "office-top-right", out second);
            //&#191;<b>5000元/平方米</b>
            string priceStr = string.Empty;
            // The text up to the first "元" after "价：" goes to TryParsePrice. The form with the
            // "price_new_sma" class is tried only when this pattern is absent.
            if (FFHelper.TrySubString1(second, "价：", "元", out priceStr))
            {
                PerDataExtracter.TryParsePrice(priceStr, ref data);
            }
            //&#191;<em class="price_new_sma">400元/平米/天</em>
            else if (FFHelper.TrySubString1(second, "price_new_sma", "元", out priceStr))
            {
                // The match on "price_new_sma" ends inside the em's opening tag, so the text after
                // ">" is the number, for example "400" from the sample above.
                if (FFHelper.TrySubString1(priceStr, ">", "", out priceStr))
                {
                    PerDataExtracter.TryParsePrice(priceStr, ref data);
                }
            }
            #endregion

            #region 获取面积
            string areaStr = string.Empty;
            // Cutting at the first "平" ends the number before either "平方米" or "平米".
            if (FFHelper.TrySubString1(second, "面积：", "平", out areaStr))
            {
                PerDataExtracter.TryParseBuildArea(areaStr, ref data);
            }
            #endregion

            #region 地址
            string address = string.Empty;
            if (FFHelper.TrySubString1(second, "地址：", "</li>", out address))
            {
                // "&nbsp;" becomes ";" before tags are cleared, so the names inside the brackets
                // can be split on it. In the sample below, once the tags are gone, the bracket
                // splits into "雨花-" and "环湖东路-". RemoveEmptyEntries drops the empty pieces that
                // appear between adjacent semicolons.
                address = address.Replace("&nbsp;", ";");
                address = FFHelper.ClearHTML(address);
                //开利顶尚中心[<strong>雨花-<em>&nbsp;</em></strong>;<strong>环湖东路-<em>&nbsp;</em></strong>][地图]
                string wyAndCommAddress = string.Empty;
                // Only the first bracket pair is read. Without a "[" both Wymc and CommName stay
                // unset.
                if (FFHelper.TrySubString1(address, @"[", "]", out wyAndCommAddress))
                {
                    string[] wyAndComms = wyAndCommAddress.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                    // The length checks let a bracket holding one name, or none, assign only what
                    // is there.
                    if(wyAndComms.Length > 0)
                        data.Wymc = wyAndComms[0];
                    if (wyAndComms.Length > 1)
                        data.CommName = wyAndComms[1];
                }
                // The street address is whatever follows the first "]". The map label, ";" and
                // round, square and full-width brackets are stripped from it.
                if (FFHelper.TrySubString1(address, "]", "", out wyAndCommAddress))
                {
                    data.Address = FFHelper.ClearStrings(wyAndCommAddress, "(", "地图", ")", ";", "（","）", "[", "]");
                }
            }
            #endregion

            #region 楼盘名称
            string areaName = string.Empty;
            if (FFHelper.TrySubString1(second, "楼盘：", "</span>", out areaName))
            {
                data.AreaName = FFHelper.ClearHTML(areaName);
            }
            #endregion

            #region 获取客户
            //客户姓名
            string customer = string.Empty;
            // The quoted class value anchors the match. The text after the next ">" up to "</div>"
            // is the broker's name, with any tags cleared.
            if (FFHelper.TrySubString1(context.Html, "\"broker-name\"", "</div>", out customer))
            {
                if (FFHelper.TrySubString1(customer, ">", "", out customer))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(customer);
                }
            }
            //客户电话
            string customerTel = string.Empty;
            // Same pattern as the name: the phone number is the text after the first ">" that
            // follows the quoted "phone" class.
            if (FFHelper.TrySubString1(context.Html, "\"phone\"", "</div>", out customerTel))
            {
                if (FFHelper.TrySubString1(customerTel, ">", "", out customerTel))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(customerTel);
                }
            }
            #endregion

            // The fields below are read only for a browser context. The description and pictures
            // also walk context.HtmlDocument instead of the raw HTML.
            if (context.IsBrowser)
            {
                #region 基本信息
                string baseInfo = string.Empty;
                // The result is unchecked. `baseInfo` is used only for the property company; fee,
                // grade and year are still cut from `second`.
                FFHelper.TrySubString1(context.Html, "\"house-info\"", "\"house-photo\"", out baseInfo);

                // `priceStr` is reused here. The text between "费：" and "元" is parsed as the
                // property fee.
                if (FFHelper.TrySubString1(second, "费：", "元", out priceStr))
                {
                    PerDataExtracter.TryParsePropFee(priceStr, ref data);
                }

                //物业公司：<td class="Ahei" colspan="5">江苏嘉运物业管理有限公司</td>
                string propCompany = string.Empty;
                if (FFHelper.TrySubString1(baseInfo, "物业公司：", "</td>", out propCompany))
                {
                    data.PropCompany=FFHelper.ClearHTML(propCompany);
                }

                string propertyGrade = string.Empty;
                // The grade is cut before "级" and the suffix is appended again, so for example "甲"
                // is stored as "甲级".
                if (FFHelper.TrySubString1(second, "类型：", "级", out propertyGrade))
                {
                    data.OfficeData.PropertyGrade = FFHelper.ClearHTML(propertyGrade)+"级";
                }

                string houseAge = string.Empty;
                if (FFHelper.TrySubString1(second, "竣工：", "年", out houseAge))
                {
                    data.HouseAge=PerDataExtracter.ParseHouseYear(houseAge);
                }
                #endregion

                #region 房屋说明
                HtmlElement he = null;
                // The description is the whole HTML of the div found by the "pandect" attribute,
                // markup included.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "pandect", ref he))
                {
                    data.Content = he.HTML;
                }
                #endregion

                #region 图片
                // Every div whose class contains "house-images" contributes all its img elements.
                // Each image URL is resolved against the page URL before the picture is added.
                foreach (HtmlElement mainImgDiv in (context.HtmlDocument.GetElementsByTagName("div")))
                {
                    if (FFHelper.ContainsString(mainImgDiv.CssClass, "house-images"))
                    {
                        foreach (HtmlElement img in (mainImgDiv.GetElementsByTagName("img")))
                        {
                            HouseImage houseImage = PerDataExtracter.ParseHouseImageByImageHtmlElement(img);
                            houseImage.Image = FFHelper.GetAbsoluteUrl(houseImage.Image, context.PageUrl);
                            data.AddPictureByHouseImage(houseImage);
                        }
                    }
                }
                #endregion
            }
        }
    }
}
