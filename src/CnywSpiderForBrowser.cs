/*
 * Fills a HouseData record from one Cnyw listing page, rent or sell, by cutting labelled text out
 * of the page HTML. The browser overloads wrap the WebBrowser in a gb2312 CollectContext and pass
 * it, with this object, to the static GetData, which does all the parsing. Most fields come from
 * the slice between "propInfoBox" and "propID", while contact details are searched in the whole
 * page. Decoration, age, orientation, facilities, description and pictures are read only when the
 * context reports IsBrowser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HouseClient.WebInfoExtracter;
using HouseClient;
using Openlab.Utils;
using Openlab.Utils.Html;
using System.Windows.Forms;
using HtmlElement = Openlab.Utils.Html.HtmlElement;
using HtmlDocument = Openlab.Utils.Html.HtmlDocument;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// A HouseData subclass, so the object that drives the browser is also the record the page is
    /// parsed into.
    /// </summary>
    public class CnywSpiderForBrowser : HouseData
    {
        /// <summary>
        /// Sell and rent pages go through the same parser; DataType is set from the URL, not from
        /// which override was called.
        /// </summary>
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
                        // The page text is decoded as gb2312 before any label search, and the
                        // Chinese labels below are compared against that decoded text.
                        CollectContext context = new CollectContext(browser, System.Text.Encoding.GetEncoding("gb2312"));

            GetData(context, this);
        }

        /// <summary>
        /// Static so callers holding their own CollectContext and HouseData can reuse it; apart
        /// from DataType and Wymc, each field is written only when its label is found, so fields
        /// whose label is absent keep whatever data already held.
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            #region 判断租售和编号
            // A URL containing "rent" marks a rental; every other URL, including one with neither
            // marker, is treated as a sale.
            if (context.PageUrl.Contains("rent"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }
            #endregion

            string sInfo = string.Empty;
            // Narrows most label lookups to the property-info block, so those labels are searched
            // only inside it and not in the rest of the page.
            FFHelper.TrySubString1(context.Html, "\"propInfoBox\"", "\"propID\"", out sInfo);
            #region 标题
            {
                string sTitle = string.Empty;

                // Two steps: first the text from the propInfoTitle attribute up to the next '<',
                // then the part after its '>' with an empty end marker, which leaves the title
                // text without the rest of the opening tag.
                if (FFHelper.TrySubString1(sInfo, "\"propInfoTitle\"", "<", out sTitle))
                {
                    if (FFHelper.TrySubString1(sTitle, ">", "", out sTitle))
                    {
                        data.Title = sTitle;
                    }
                }
            }
            #endregion

            #region 价格
            {
                string sItem = string.Empty;

                // The else-if means the rental-price label is tried only when the first price
                // label is missing, so TryParsePrice runs at most once here.
                if (FFHelper.TrySubString1(sInfo, "格：", "</em>", out sItem))
                {
                    PerDataExtracter.TryParsePrice(sItem, ref data);
                }
                else if (FFHelper.TrySubString1(sInfo, "金：", "</em>", out sItem))
                {
                    PerDataExtracter.TryParsePrice(sItem, ref data);
                }
            }
            #endregion

            #region 面积/户形/楼层

            {
                string sItem = string.Empty;

                // These labels are only the last characters of the field names, such as 积： for the
                // area; each slice runs to the closing </li> and the PerDataExtracter helpers do
                // the parsing.
                if (FFHelper.TrySubString1(sInfo, "积：", "</li>", out sItem))
                {
                    PerDataExtracter.TryParseBuildArea(sItem, ref data);
                }
            }
            {
                string sItem = string.Empty;

                if (FFHelper.TrySubString1(sInfo, "房型：", "</li>", out sItem))
                {
                    PerDataExtracter.TryParseHouseType1(sItem, ref data);
                }
            }
            {
                string sItem = string.Empty;

                if (FFHelper.TrySubString1(sInfo, "层：", "</li>", out sItem))
                {
                    PerDataExtracter.TryParseHouseFloor(sItem, ref data);
                }
            }
            #endregion

            #region 小区/地址
            {
                string sItem = string.Empty;

                // Wymc gets a fixed value for every page from this site, before and regardless of
                // the lookups below.
                data.Wymc = "义乌";
                if (FFHelper.TrySubString1(sInfo, "小区：", "</li>", out sItem))
                {
                    data.AreaName = FFHelper.ClearHTML(sItem);
                }
                if (FFHelper.TrySubString1(sInfo, "地址：", "</li>", out sItem))
                {
                    data.Address = FFHelper.ClearHTML(sItem);
                }
            }
            #endregion

            #region 联系人

            {
                string sItem = string.Empty;
                // Contact name and phone are searched in the whole page, not in sInfo; the name is
                // the text after the first '>' following "prop_new_line", up to <br />.
                if (FFHelper.TrySubString1(context.Html, "\"prop_new_line\"", "<br />", out sItem))
                {
                    if (FFHelper.TrySubString1(sItem, ">", "", out sItem))
                    {
                        data.CustomerData.Customer = FFHelper.ClearHTML(sItem);
                    }
                }
            }
            {
                string sTel = string.Empty;
                if (FFHelper.TrySubString1(context.Html, "联系手机：", "</li>", out sTel))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(sTel);
                }
                // The landline label is a fallback, read only when CustomerTel is still null or
                // empty after the mobile lookup, so a non-empty mobile number takes precedence.
                if (string.IsNullOrEmpty(data.CustomerData.CustomerTel))
                {
                    if (FFHelper.TrySubString1(context.Html, "联系电话：", "</li>", out sTel))
                    {
                        data.CustomerData.CustomerTel = FFHelper.ClearHTML(sTel);
                    }
                }
            }

            #endregion

            // Everything in this block is skipped unless context.IsBrowser is set.
            if (context.IsBrowser)
            {
                #region 装修/年代/朝向
                {
                    string sItem = string.Empty;

                    if (FFHelper.TrySubString1(sInfo, "修：", "</li>", out sItem))
                    {
                        data.FitmentType = FFHelper.ClearHTML(sItem);
                    }
                }
                {
                    string sItem = string.Empty;

                    if (FFHelper.TrySubString1(sInfo, "龄：", "</li>", out sItem))
                    {
                        // HouseAge takes the value ParseHouseYear derives from the age slice,
                        // unlike the neighbouring fields which store cleaned text.
                        data.HouseAge = PerDataExtracter.ParseHouseYear(sItem);
                    }
                }

                {
                    string sItem = string.Empty;
                    if (FFHelper.TrySubString1(sInfo, "朝向：", "</li>", out sItem))
                    {
                        data.HouseOri = FFHelper.ClearHTML(sItem);
                    }
                }
                #endregion

                #region 基础设施
                {
                    string sItem = string.Empty;
                    if (FFHelper.TrySubString1(sInfo, "设施：", "</li>", out sItem))
                    {
                        sItem = FFHelper.ClearHTML(sItem);
                        // The facilities text is cleaned of HTML and split on single spaces; the
                        // pieces are appended to RentData.HouseHave whatever DataType was chosen
                        // above.
                        data.RentData.HouseHave.AddRange(FFHelper.ConvertToStringList(sItem, ' '));
                    }
                }
                #endregion

                #region 详细备注/图片
                {
                    HtmlElement he = null;
                    if (HouseClient.OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "propDescValue", ref he))
                    {
                        // Content first gets the whole description div HTML; the loop below then
                        // strips each image's markup out of it.
                        data.Content = he.HTML;

                        // The div's HTML is parsed again as its own document so AllElements covers
                        // only the description, not the whole page.
                        HtmlDocument doc = HtmlDocument.Create(he.HTML);
                        foreach (HtmlElement img in doc.AllElements)
                        {
                            if (FFHelper.EqualsString(img.Name, "img"))
                            {
                                // Removing the img markup leaves Content without inline pictures,
                                // which are stored separately through AddPictureByHouseImage.
                                data.Content = data.Content.ClearStrings(img.HTML);
                                #region 获取图片和链接
                                HouseImage image = PerDataExtracter.ParseHouseImageByImageHtmlElement(img);
                                // Relative image paths are resolved against the listing's own
                                // PageUrl.
                                image.Image = FFHelper.GetAbsoluteUrl(image.Image, context.PageUrl);
                                data.AddPictureByHouseImage(image);
                                #endregion
                            }
                        }
                    }
                }
                #endregion
            }
        }
    }
}
