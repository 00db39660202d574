/*
 * Fills a HouseData from a property detail page, either from a WebBrowser or from a
 * CollectContext. Most fields are cut from the section between basic and =promise. The listing
 * type is decided by which price label is found there. Several fields try two alternative labels,
 * and the later match overwrites the earlier one. Fitment, orientation, facilities, description
 * and pictures are read only when the context reports a browser.
 */
using System;
using System.Collections.Generic;
using Openlab.Utils.Html;
using System.Windows.Forms;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// Hihifang(www.hihifang.com)房源解析器
    /// </summary>
    public class HihifangSpiderForBrowser : HouseData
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
        /// Wraps the browser in a gb2312 context and fills this instance through the static parser,
        /// so sale and rent pages share one path.
        /// </summary>
        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser,System.Text.Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }


        public static void GetData(CollectContext context, HouseData data)
        {
            #region 标题
            string title = string.Empty;
            // The title is the text after the first > following the appraise class, up to the next
            // <. It is used without ClearHTML.
            if(FFHelper.TrySubString1(context.Html, @"""appraise""", "<", out title))
            {
                if (FFHelper.TrySubString1(title, ">", "", out title))
                {
                    data.Title = title;
                }
            }
            #endregion

            string basicInfo = string.Empty;
            // The section from basic to =promise holds nearly every field below. The return value
            // is ignored, so the lookups find nothing when the markers are absent.
            FFHelper.TrySubString1(context.Html, @"""basic""", "=promise", out basicInfo);
            #region 价格
            string temp = string.Empty;
            // Both price labels are tried in turn. When both match, the sale price and Sell type
            // overwrite the rent values. When neither matches, DataType keeps its prior value. The
            // short labels match any label ending in 金 or 价 followed by the full-width colon.
            if (FFHelper.TrySubString1(basicInfo, "金：", "</span>", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);
                data.DataType = HouseDataType.Rent;
            }
            if (FFHelper.TrySubString1(basicInfo, "价：", "</span>", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);
                data.DataType = HouseDataType.Sell;
            }
            #endregion

            #region 面积
            string area = string.Empty;
            string a;
            if (FFHelper.TrySubString1(basicInfo, "积：", "</span>", out area))
            {
                a = string.Empty;
                // The number is the text before ㎡, or else the text before M. When neither unit
                // appears, no area is parsed.
                if (FFHelper.TrySubString1(area, "", "㎡",out a))
                {
                    PerDataExtracter.TryParseBuildArea(a, ref data);
                }
                else if (FFHelper.TrySubString1(area, "", "M", out a))//mm2,平方
                {
                    PerDataExtracter.TryParseBuildArea(a, ref data);
                }
            }
            #endregion

            string houseType = string.Empty;
            #region 户型
            if (FFHelper.TrySubString1(basicInfo, "户型：", "</li>", out houseType))
            {
                PerDataExtracter.TryParseHouseType1(houseType, ref data);
            }

            // 房型 is tried after 户型, so it wins when both labels appear.
            if (FFHelper.TrySubString1(basicInfo, "房型：", "</li>", out houseType))
            {
                PerDataExtracter.TryParseHouseType1(houseType, ref data);
            }
            #endregion

            #region 楼层
            string floor = string.Empty;
            if (FFHelper.TrySubString1(basicInfo, "层：", "</li>", out floor))
            {
                PerDataExtracter.TryParseHouseFloor(floor, ref data);
            }
            #endregion

            #region 地理信息
            string wz = string.Empty;
            if (FFHelper.TrySubString1(basicInfo, "区域：", "</li>", out wz))
            {
                data.Wymc = FFHelper.ClearHTML(wz);
            }

            if (FFHelper.TrySubString1(basicInfo, "小区所属：", "</li>", out wz))
            {
                data.AreaName = FFHelper.ClearHTML(wz);
            }

            // 小区位置 is read after 小区所属 and overwrites it when both are present.
            if (FFHelper.TrySubString1(basicInfo, "小区位置：", "</li>", out wz))
            {
                data.AreaName = FFHelper.ClearHTML(wz);
            }

            if (FFHelper.TrySubString1(basicInfo, "地址：", "</li>", out wz))
            {
                // The address is stored as cut, without ClearHTML.
                data.Address = wz;
            }

            #endregion

            #region 联系人电话
            string customer = string.Empty;
            // The contact name is searched for in the whole page, not only in basicInfo. The phone
            // number is searched only inside basicInfo.
            if (FFHelper.TrySubString1(context.Html, "联系人:", 5, "</span>", out customer))
            {
                data.CustomerData.Customer = FFHelper.ClearHTML(customer);
            }

            string customerTel = string.Empty;
            // The phone is the text after the first > following the tel2 arial class, up to the
            // next <.
            if (FFHelper.TrySubString1(basicInfo, @"tel2 arial", "<", out customerTel))
            {
                if (FFHelper.TrySubString1(customerTel, ">", "", out customerTel))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(customerTel);
                }
            }
            #endregion

            #region 需要在浏览器下处理的数据
            if (context.IsBrowser)
            {
                #region 装修
                string fitment = string.Empty;
                if (FFHelper.TrySubString1(basicInfo, "装修情况：", "</li>", out fitment))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }

                // 装修程度 overrides 装修情况 when both appear.
                if (FFHelper.TrySubString1(basicInfo, "装修程度：", "</li>", out fitment))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }
                #endregion

                #region 朝向
                string houseOri = string.Empty;
                if (FFHelper.TrySubString1(basicInfo, "朝向：", "</li>", out houseOri))
                {
                    data.HouseOri = FFHelper.ClearHTML(houseOri);
                }

                #endregion

                #region 基础设施
                string houseHave = string.Empty;
                // Facilities are read from the whole page and split on spaces without ClearHTML,
                // so tag fragments may end up in HouseHave.
                if (FFHelper.TrySubString1(context.Html, "配套设施：", "</li>", out houseHave))
                {
                    data.RentData.HouseHave.AddRange(FFHelper.ConvertToStringList(houseHave, ' '));
                }
                #endregion

                #region 描述
                string descriptionTemp = string.Empty;
                if (FFHelper.TrySubString1(context.Html,@"""green-round-menu""", @"""hxt""", out descriptionTemp))
                {
                    // Only the text right after the conbox imageauto div up to the first < is
                    // kept. Content after an inner tag is dropped.
                    if (FFHelper.TrySubString2(descriptionTemp, "conbox imageauto\">", "<", out descriptionTemp))
                    {
                        data.Content = descriptionTemp;
                    }
                }
                #endregion

                #region 图片
                // The images are read from the "conbox" div inside the "hxt" section.
                HtmlElement pictureDiv = context.HtmlDocument.GetElementById("hxt");
                if (OpenlabHtmlHelper.TryGetHtmlElement(pictureDiv, TryGetHEByTagEnum.ClassContains,
                    "div", "conbox", ref pictureDiv))
                {
                    foreach (HtmlElement he in pictureDiv.GetElementsByTagName("img"))
                    {
                        HouseImage hi = new HouseImage();
                        // Each img src is made absolute against the page URL before the image is
                        // added.
                        hi.Image = FFHelper.GetAbsoluteUrl(he.GetAttributeString("src", ""), context.PageUrl);
                        data.AddPictureByHouseImage(hi);
                    }

                }
                #endregion
            }
            #endregion
        }
    }
}
