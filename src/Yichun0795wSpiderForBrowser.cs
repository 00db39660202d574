/*
 * Parses one Yichun0795w listing page into a HouseData using a UTF-8 CollectContext built from the
 * browser. Rent or sell comes from the URL, the title from the page's h3, contact details from the
 * name and tel elements of the whole page, and the other labelled fields from the slice between
 * the position and bh markers. Age, orientation, decoration, description and pictures are read
 * only when context.IsBrowser is set, the last two from specific divs.
 */
using System.Text;
using HouseClient.WebInfoExtracter;
using HouseClient;
using Openlab.Utils;
using Openlab.Utils.Html;
using System.Windows.Forms;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    public class Yichun0795wSpiderForBrowser : HouseData
    {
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
                        CollectContext context = new CollectContext(browser, System.Text.Encoding.UTF8);

            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            #region 判断租售和编号
            // A URL containing chuzhu, checked with ContainsString, is a rental; any URL without
            // it is treated as a sale.
            if (FFHelper.ContainsString(context.PageUrl, "chuzhu"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }
            #endregion

            string sInfo = string.Empty;
            // sInfo spans from the position element to the bh element and is where the labelled
            // fields below are searched.
            FFHelper.TrySubString1(context.Html, "\"position\"", "\"bh\"", out sInfo);
            #region 标题
            {
                string sTitle = string.Empty;

                // The title is searched in the whole page, not in sInfo, and stored with HTML
                // cleared.
                if (FFHelper.TrySubString1(context.Html, "<h3>", "</h3>", out sTitle))
                {
                    data.Title = FFHelper.ClearHTML(sTitle);
                }
            }
            #endregion

            #region 价格
            {
                string sItem = string.Empty;

                // Both price labels are tried without else; the rental slice ends at the unit 元,
                // and when both match the rental one is parsed last.
                if (FFHelper.TrySubString1(sInfo, "价格：", "</div>", out sItem))
                {
                    PerDataExtracter.TryParsePrice(sItem, ref data);
                }
                if (FFHelper.TrySubString1(sInfo, "租金：", "元", out sItem))
                {
                    PerDataExtracter.TryParsePrice(sItem, ref data);
                }
            }
            #endregion

            #region 面积/户形/楼层

            {
                string sItem = string.Empty;

                if (FFHelper.TrySubString1(sInfo, "面积：", "</td>", out sItem))
                {
                    PerDataExtracter.TryParseBuildArea(sItem, ref data);
                }
            }

            {
                string sItem = string.Empty;
                if (FFHelper.TrySubString1(sInfo, "房型：", "</td>", out sItem))
                {
                    PerDataExtracter.TryParseHouseType1(sItem, ref data);
                }
            }
            {
                string sItem = string.Empty;
                if (FFHelper.TrySubString1(sInfo, "楼层：", "</td>", out sItem))
                {
                    PerDataExtracter.TryParseHouseFloor(sItem, ref data);
                }
            }
            #endregion

            #region 小区/地址
            {
                string sItem = string.Empty;

                // Wymc takes the region slice as found, with no HTML clearing.
                if (FFHelper.TrySubString1(sInfo, "区域：", "</td>", out sItem))
                {
                    data.Wymc = sItem;
                }
                if (FFHelper.TrySubString1(sInfo, "地段：", "</td>", out sItem))
                {
                    // The district is kept as CommName only when it differs from the region, so a
                    // page repeating the region in both cells leaves CommName unchanged.
                    if (FFHelper.EqualsString(data.Wymc, sItem))
                    {

                    }
                    else
                    {
                        data.CommName = sItem;
                    }
                }
                if (FFHelper.TrySubString1(sInfo, "小区：", "</td>", out sItem))
                {
                    data.AreaName = FFHelper.ClearHTML(sItem);
                }

                if (FFHelper.TrySubString1(sInfo, "地址：", "</td>", out sItem))
                {
                    // Address is stored as sliced, without the ClearHTML applied to AreaName.
                    data.Address = sItem;
                }
            }
            #endregion

            #region 联系人

            {
                string sLinkman = string.Empty;

                // Name and phone each take the text up to '<' after the "name" or "tel" attribute,
                // then the part after its '>' with an empty end marker.
                if (FFHelper.TrySubString1(context.Html, "\"name\"", "<", out sLinkman))
                {
                    if (FFHelper.TrySubString1(sLinkman, ">", "", out sLinkman))
                    {
                        data.CustomerData.Customer = sLinkman;
                    }
                }
            }
            {
                string sLinkmanTel = string.Empty;
                if (FFHelper.TrySubString1(context.Html, "\"tel\"", "<", out sLinkmanTel))
                {
                    if (FFHelper.TrySubString1(sLinkmanTel, ">", "", out sLinkmanTel))
                    {
                        data.CustomerData.CustomerTel = sLinkmanTel;
                    }
                }
            }

            #endregion

            if (context.IsBrowser)
            {
                #region 装修/年代/朝向
                {
                    string sItem = string.Empty;
                    // The age slice ends at 年, so ParseHouseYear gets only the text before it.
                    if (FFHelper.TrySubString1(sInfo, "房龄：", "年", out sItem))
                    {
                        data.HouseAge = PerDataExtracter.ParseHouseYear(sItem);
                    }
                }

                {
                    string sItem = string.Empty;
                    if (FFHelper.TrySubString1(sInfo, "向：", "</td>", out sItem))
                    {
                        data.HouseOri = FFHelper.ClearHTML(sItem);
                    }
                }

                {
                    string sItem = string.Empty;
                    if (FFHelper.TrySubString1(sInfo, "装修：", "</td>", out sItem))
                    {
                        data.FitmentType = FFHelper.ClearHTML(sItem);
                    }
                }

                #endregion

                #region 详细备注/图片
                {
                    HtmlElement he_bh = null;
                    // Content is the HTML of the bd div inside the bh div; if either div is
                    // missing Content is not set.
                    if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "bh", ref he_bh))
                    {
                        HtmlElement he = null;
                        if (OpenlabHtmlHelper.TryGetHtmlElement(he_bh, TryGetHEByTagEnum.Attr, "div", "bd", ref he))
                        {
                            data.Content = he.HTML;
                        }
                    }
                    HtmlElement pictureDiv = null;
                    // Pictures come from the div matched by "bd picZS"; each img path is resolved
                    // against PageUrl before it is added.
                    if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "bd picZS", ref pictureDiv))
                    {
                        foreach (HtmlElement img in pictureDiv.GetElementsByTagName("img"))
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
