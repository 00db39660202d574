/*
 * Fills a HouseData from a property detail page. The page is either shown in a WebBrowser (the
 * instance entry points) or supplied as a CollectContext (the static GetData). The listing type is
 * chosen by a logo image name. Title, price, area, layout, floor, location and contact are then
 * cut from the page between text markers. Most fields come from the section between house_info and
 * de_pople. Rent type, fitment, orientation, facilities, description and pictures are read only
 * when the context reports a browser.
 */
using System;
using System.Collections.Generic;
using Openlab.Utils.Html;
using System.Windows.Forms;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 广西房地产网(www.gxfdcw.com)房源解析器。
    /// </summary>
    public class GxfdcwSpiderForBrowser : HouseData
    {
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }

        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }

        /// <summary>
        /// Builds a gb2312 context from the browser and fills this instance through the static
        /// parser, so sale and rent pages share one path.
        /// </summary>
        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser,System.Text.Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }


        public static void GetData(CollectContext context, HouseData data)
        {
            // The page is marked as Rent only when its HTML contains zflogo.jpg; otherwise it is
            // treated as Sell.
            if (context.Html.Contains("zflogo.jpg"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            #region 标题
            string title = string.Empty;
            // The title is cut in two steps. The first step takes the part from the pLR10 class up
            // to </h1>. The second step keeps what follows <h1>, and ClearHTML strips the
            // remaining tags.
            if (FFHelper.TrySubString1(context.Html, @"""pLR10""", @"</h1>", out title))
            {
                if (FFHelper.TrySubString1(title, @"<h1>", "", out title))
                {
                    data.Title = FFHelper.ClearHTML(title);
                }
            }
            #endregion

            string house_info = string.Empty;
            // The section between house_info and de_pople is the source for price, area, layout,
            // floor and the browser-only fields below. The return value is ignored, so those
            // lookups simply find nothing when the markers are absent.
            FFHelper.TrySubString1(context.Html, @"""house_info""", @"""de_pople""", out house_info);

            #region 价格
            string temp = string.Empty;

            // The rent label wins: the sale label is tried only when the rent label is missing, so
            // at most one price is parsed.
            if (FFHelper.TrySubString1(house_info, "租金：", "</span>", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);
            }
            else if (FFHelper.TrySubString1(house_info, "售价：", "</span>", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);
            }
            #endregion

            #region 面积
            string area = string.Empty;
            // The area ends at the 户型 label rather than at a tag, so the text passed on may still
            // contain markup before that label.
            if (FFHelper.TrySubString1(house_info, "面积：", "户型", out area))
            {
                PerDataExtracter.TryParseBuildArea(area, ref data);
            }
            #endregion

            #region 户型
            string houseType = string.Empty;
            if (FFHelper.TrySubString1(house_info, "户型：", "</tr>", out houseType))
            {
                PerDataExtracter.TryParseHouseType1(houseType, ref data);
            }
            #endregion

            #region 楼层
            string floor = string.Empty;
            if (FFHelper.TrySubString1(house_info, "楼层：", "</tr>", out floor))
            {
                PerDataExtracter.TryParseHouseFloor(floor, ref data);
            }
            #endregion

            #region 地址
            string address = string.Empty;
            // The district (Wymc) is read from the whole page, between 区域： and 类型.
            if (FFHelper.TrySubString1(context.Html, "区域：", "类型", out address))
            {
                data.Wymc = FFHelper.ClearHTML(address);
            }


            if (FFHelper.TrySubString1(context.Html, "小区：", "</tr>", out address))
            {
                // When the estate name contains "(", only the part before it is kept, and
                // ClearHTML then strips tags.
                if (address.Contains("("))
                {
                    FFHelper.TrySubString1(address, "", "(", out address);
                }
                data.AreaName = FFHelper.ClearHTML(address);
            }

            if (FFHelper.TrySubString1(context.Html, "地址：", "</tr>", out address))
            {
                // The literal (地图) is removed together with the HTML.
                address = FFHelper.ClearHtmlAndStrings(address, "(地图)");
                data.Address = address;
            }

            #endregion

            #region 联系人电话
            string de_pople = string.Empty;
            // The name and phone are read only inside the block from de_pople to clearfix. If that
            // block is missing, both stay unset.
            if (FFHelper.TrySubString1(context.Html, @"""de_pople""", @"""clearfix", out de_pople))
            {
                string customer = string.Empty;
                if (FFHelper.TrySubString1(de_pople, "姓名：", "</li>", out customer))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(customer);
                }

                string customerTel = string.Empty;
                if (FFHelper.TrySubString1(de_pople, "电话：", "</li>", out customerTel))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(customerTel);
                }
            }
            #endregion

            #region 需要在浏览器下处理的数据
            if (context.IsBrowser)
            {
                // Only the presence of 整租 anywhere in the section sets RentType to Whole;
                // otherwise RentType is left unchanged.
                if (house_info.Contains("整租"))
                {
                    data.RentData.RentType = RentType.Whole;
                }

                #region 装修
                string fitment = string.Empty;
                // Fitment runs up to the 楼层 label, which follows it on the page.
                if (FFHelper.TrySubString1(house_info, "装修：", "楼层", out fitment))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }
                #endregion

                #region 朝向
                string houseOri = string.Empty;
                if (FFHelper.TrySubString1(house_info, "朝向：", "</tr>", out houseOri))
                {
                    data.HouseOri = FFHelper.ClearHTML(houseOri);
                }
                #endregion

                #region 基础设施
                string houseHave = string.Empty;
                if (FFHelper.TrySubString1(house_info, "配套：", "</tr>", out houseHave))
                {
                    houseHave = FFHelper.ClearHTML(houseHave);
                    // The cleaned facility text is split on spaces, and each piece is appended to
                    // HouseHave.
                    data.RentData.HouseHave.AddRange(FFHelper.ConvertToStringList(houseHave, ' '));
                }
                #endregion

                #region 描述
                string description = null;
                // The description starts after the first > following the FangyuanCon imageauto
                // class, which skips the rest of the opening div tag.
                if (FFHelper.TrySubString1(context.Html, @"""FangyuanCon imageauto""", "</div>", out description))
                {
                    if (FFHelper.TrySubString1(description, ">", "", out description))
                    {
                        data.Content = FFHelper.ClearHTML(description);
                    }
                }

                #endregion

                #region 图片
                HtmlElement pictureDiv = null;
                // Pictures come from every img inside the div whose attribute is FangyuanCon
                // imageauto.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr,
                    "div", "FangyuanCon imageauto", ref pictureDiv))
                {
                    List<HtmlElement> hes = pictureDiv.GetElementsByTagName("img");

                    foreach (HtmlElement he in hes)
                    {
                        // Image URLs are used as they are parsed, not resolved against the page URL.
                        data.AddPictureByHouseImage(PerDataExtracter.ParseHouseImageByImageHtmlElement(he));
                    }
                }
                #endregion
            }
            #endregion
        }
    }
}
