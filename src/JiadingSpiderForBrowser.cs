/*
 * Parses one Jiading listing page into a HouseData, for rent and sell alike. The browser overloads
 * build a UTF-8 CollectContext and pass it with this object to the static GetData. The title comes
 * from the page title, most fields from the table slice after 房源编号, and contact details from a
 * separate slice after 联系信息; rent or sell is read from the property cell text rather than the URL.
 * Decoration, description and pictures are filled only when context.IsBrowser is set.
 */
using System;
using System.Linq;
using System.Text;
using HouseClient.WebInfoExtracter;
using HouseClient;
using Openlab.Utils;
using Openlab.Utils.Html;
using System.Windows.Forms;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 嘉定都市网
    /// </summary>
    public class JiadingSpiderForBrowser : HouseData
    {
        /// <summary>
        /// Both overrides run the same parser; the kind of listing comes from the page content.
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
                        // The page is decoded as UTF-8 before any of the Chinese labels below are
                        // searched.
                        CollectContext context = new CollectContext(browser, System.Text.Encoding.UTF8);

            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            #region 标题
            {
                string sTitle = string.Empty;

                if (FFHelper.TrySubString1(context.Html, "<title>", "</title>", out sTitle))
                {
                    // The site suffix is removed from the page title with ClearStrings before it
                    // is stored.
                    data.Title = sTitle.ClearStrings("－嘉定都市网 房产频道");
                }
            }
            #endregion

            string sInfo = string.Empty;
            FFHelper.TrySubString1(context.Html, "房源编号", "</table>", out sInfo);
            #region 判断租售和争槽、编号
            {
                string sItem = string.Empty;

                // DataType is set only when the 区域物业 cell is found: text containing [出租] marks a
                // rental, anything else a sale; if the cell is missing DataType keeps its earlier
                // value.
                if (FFHelper.TrySubString1(sInfo, "区域物业", 5, "</td>", out sItem))
                {
                    if (sItem.Contains("[出租]"))
                    {
                        data.DataType = HouseDataType.Rent;
                    }
                    else
                    {
                        data.DataType = HouseDataType.Sell;
                    }
                }
            }
            #endregion

            #region 价格
            {
                string sItem = string.Empty;

                // Price and area slices end at the unit text, 元 and m, instead of a closing tag,
                // so the unit itself is not part of what is parsed.
                if (FFHelper.TrySubString1(sInfo, "房屋价格", "元", out sItem))
                {
                    PerDataExtracter.TryParsePrice(sItem, ref data);
                }
            }

            #endregion

            #region 面积/户形/楼层

            {
                string sItem = string.Empty;

                if (FFHelper.TrySubString1(sInfo, "房屋面积", "m", out sItem))
                {
                    PerDataExtracter.TryParseBuildArea(sItem, ref data);
                }
            }

            {
                string sItem = string.Empty;
                if (FFHelper.TrySubString1(sInfo, "房屋房型", 5, "</td>", out sItem))
                {
                    PerDataExtracter.TryParseHouseType1(sItem, ref data);
                }
            }
            {
                string sItem = string.Empty;
                if (FFHelper.TrySubString1(sInfo, "总楼层", 5, "</td>", out sItem))
                {
                    PerDataExtracter.TryParseHouseFloor(sItem, ref data);
                }
            }
            #endregion

            #region 小区/地址
            {
                string sItem = string.Empty;
                // Wymc gets a fixed value for every page from this site.
                data.Wymc = "嘉定";
                // The same 区域物业 cell is read a second time for the community name: the text after
                // its </font> up to a space, with HTML cleared.
                if (FFHelper.TrySubString1(sInfo, "区域物业", 5, "</td>", out sItem))
                {
                    if (FFHelper.TrySubString1(sItem, "</font>", " ", out sItem))
                    {
                        data.CommName = sItem.ClearHTML();
                    }
                }

                if (FFHelper.TrySubString1(sInfo, "地址描述", 5, "</td>", out sItem))
                {
                    data.Address = FFHelper.ClearHTML(sItem);
                }
            }
            #endregion

            #region 联系人

            string sLinkman = string.Empty;
            // Contact fields are searched in their own slice, not in sInfo.
            FFHelper.TrySubString1(context.Html, "联系信息", 50, "</table>", out sLinkman);
            {
                string sItem = string.Empty;

                // Each contact field has two layouts: the colon form ending at '<' is tried first,
                // and the cell form ending at </td> only when it is absent.
                if (FFHelper.TrySubString1(sLinkman, "联 系 人:", "<", out sItem))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(sItem);
                }
                else if (FFHelper.TrySubString1(sLinkman, "联 系 人", 5, "</td>", out sItem))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(sItem);
                }
                // The site's notice text is removed afterwards whether or not either lookup
                // matched, so a value Customer already held is cleaned as well.
                data.CustomerData.Customer = data.CustomerData.Customer.ClearStrings("打电话给我时，请一定说明在嘉定都市网看到的，谢谢！");
            }
            {
                string sTel = string.Empty;
                if (FFHelper.TrySubString1(sLinkman, "联系电话:", "<", out sTel))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(sTel);
                }
                else if (FFHelper.TrySubString1(sLinkman, "联系电话", 5, "</td>", out sTel))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(sTel);
                }
                // The phone value gets the same notice removal as the name, also on every call.
                data.CustomerData.CustomerTel = data.CustomerData.CustomerTel.ClearStrings("打电话给我时，请一定说明在嘉定都市网看到的，谢谢！");
            }
            #endregion

            // Everything below runs only when context.IsBrowser is set.
            if (context.IsBrowser)
            {
                #region 装修/年代/朝向
                {
                    string sItem = string.Empty;

                    if (FFHelper.TrySubString1(sInfo, "装修情况", 5, "</td>", out sItem))
                    {
                        data.FitmentType = FFHelper.ClearHTML(sItem);
                    }
                }

                #endregion

                #region 详细备注/图片
                {
                    string sItem = null;
                    if (FFHelper.TrySubString1(sInfo, "备注说明", 5, "</td>", out sItem))
                    {
                        // The remark cell is stored as plain text, with its HTML cleared.
                        data.Content = FFHelper.ClearHTML(sItem);
                    }
                    // Pictures are taken from the whole page: every img whose markup contains
                    // resizeimg is added, including ones outside the remark cell, with its path
                    // resolved against PageUrl.
                    foreach (HtmlElement img in context.HtmlDocument.GetElementsByTagName("img"))
                    {
                        if (FFHelper.ContainsString(img.HTML, "resizeimg"))
                        {
                            #region 获取图片和链接
                            HouseImage image = PerDataExtracter.ParseHouseImageByImageHtmlElement(img);
                            image.Image = FFHelper.GetAbsoluteUrl(image.Image, context.PageUrl);
                            data.AddPictureByHouseImage(image);
                            #endregion
                        }
                    }
                }
                #endregion
            }
        }
    }
}
