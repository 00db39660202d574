/*
 * Parses one Tiboo listing page into a HouseData with a UTF-8 CollectContext built from the
 * browser. The title and contact details come from the whole page, while price, size, location,
 * decoration and orientation come from the block that starts at the <!-- 属性 --> comment. Several
 * fields have two sources tried in turn, and the phone entry may be an image URL rather than text.
 * Decoration, orientation, description and photos are read only when context.IsBrowser is set, and
 * GetCapturePostion supplies a fixed offset.
 */
using System;
using System.Linq;
using System.Text;
using HouseClient.WebInfoExtracter;
using HouseClient;
using Openlab.Utils;
using Openlab.Utils.Html;
using System.Windows.Forms;
using System.Drawing;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    public class TibooSpiderForBrowser : HouseData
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
        /// Returns the same offset, x 0 and y -50, for any portrait; the image argument is not
        /// read.
        /// </summary>
        public override void GetCapturePostion(Image portrait, ref int x, ref int y)
        {
            x = 0;
            y = -50;
        }

        public void GetData(WebBrowser browser)
        {
                        CollectContext context = new CollectContext(browser, System.Text.Encoding.UTF8);

            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            #region 判断租售和编号
            // A URL containing chuzu is a rental; every other URL is treated as a sale.
            if (context.PageUrl.Contains("chuzu"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }
            #endregion

            #region 标题
            {
                string sTitle = string.Empty;

                // The title is the h1 text inside the info_title element: first the slice up to
                // </h1>, then what follows <h1> with an empty end marker.
                if (FFHelper.TrySubString1(context.Html, "\"info_title\"", "</h1>", out sTitle))
                {
                    if (FFHelper.TrySubString1(sTitle, "<h1>", "", out sTitle))
                    {
                        data.Title = sTitle;
                    }
                }
            }
            #endregion

            string sInfo = string.Empty;
            // The property block runs from the marker comment to </dl>, and the labelled lookups
            // below search only this slice.
            FFHelper.TrySubString1(context.Html, "<!-- 属性 -->", "</dl>", out sInfo);
            #region 价格
            {
                string sItem = string.Empty;

                // The rental and sale labels are both tried; the sale slice is cut at the
                // full-width bracket （ with an empty start marker, so the bracketed text after the
                // price is left out.
                if (FFHelper.TrySubString1(sInfo, "金：", "</dt>", out sItem))
                {
                    PerDataExtracter.TryParsePrice(sItem, ref data);
                }
                if (FFHelper.TrySubString1(sInfo, "价：", "</dt>", out sItem))
                {
                    if (FFHelper.TrySubString1(sItem, "", "（", out sItem))
                    {
                        PerDataExtracter.TryParsePrice(sItem, ref data);
                    }
                }
            }

            #endregion

            #region 面积/户形/楼层

            {
                string sItem = string.Empty;

                if (FFHelper.TrySubString1(sInfo, "积：", "</dt>", out sItem))
                {
                    PerDataExtracter.TryParseBuildArea(sItem, ref data);
                }
            }

            {
                string sItem = string.Empty;
                if (FFHelper.TrySubString1(sInfo, "型：", "</dt>", out sItem))
                {
                    PerDataExtracter.TryParseHouseType1(sItem, ref data);
                }
            }
            {
                string sItem = string.Empty;
                // Floor comes from its own label when present; otherwise TrySubString3 takes the
                // 型： slice again and the text after 第 in it is parsed as the floor.
                if (FFHelper.TrySubString1(sInfo, "楼层：", "</font>", out sItem))
                {
                    PerDataExtracter.TryParseHouseFloor(sItem, ref data);
                }
                else if (FFHelper.TrySubString3(sInfo, "型：", "</dt>", out sItem))
                {
                    if (FFHelper.TrySubString1(sItem, "第", "", out sItem))
                    {
                        PerDataExtracter.TryParseHouseFloor(sItem, ref data);
                    }
                }
            }
            #endregion

            #region 小区/地址
            string[] strs;
            {
                string sItem = string.Empty;
                if (FFHelper.TrySubString1(sInfo, "域：", "</dt>", out sItem))
                {
                    // &nbsp; separators become ';' before HTML is cleared so the split can tell
                    // the parts apart, and RemoveEmptyEntries drops gaps from repeated separators;
                    // e.g. cleaned text A;;B splits into A and B, giving Wymc A and CommName B.
                    sItem = sItem.Replace("&nbsp;", ";");
                    sItem = FFHelper.ClearHTML(sItem);
                    strs = sItem.Split(new char[] { ';' }, 
                        StringSplitOptions.RemoveEmptyEntries);
                    if (strs.Length > 0)
                    {
                        data.Wymc = strs[0];
                    }
                    if (strs.Length > 1)
                    {
                        data.CommName = strs[1];
                    }
                }
                // Both name labels write AreaName, so when a page has both, the 小区名称： value
                // replaces the 楼盘名称： one.
                if (FFHelper.TrySubString1(sInfo, "楼盘名称：", "</dt>", out sItem))
                {
                    sItem = FFHelper.ClearHTML(sItem);
                    data.AreaName = sItem;
                }
                if (FFHelper.TrySubString1(sInfo, "小区名称：", "</dt>", out sItem))
                {
                    sItem = FFHelper.ClearHTML(sItem);
                    data.AreaName = sItem;
                }
                if (FFHelper.TrySubString1(sInfo, "址：", "</dt>", out sItem))
                {
                    sItem = FFHelper.ClearHTML(sItem);
                    data.Address = sItem;
                }

            }
            #endregion

            #region 联系人

            {
                // The contact name is taken only when the 人： label matches exactly once on the
                // page; no match or several matches leave Customer unchanged.
                strs = FFHelper.GetSubStrings(context.Html, "人：", "</p>", null);
                if ((strs!=null)&&(strs.Length==1))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(strs[0]);
                }
            }
            strs = FFHelper.GetSubStrings(context.Html, "联系电话：", "</i>", null);
            if (strs != null)
            {
                // Each phone match containing .gif is kept as the raw slice in CustomerTelImgUrl
                // and the rest as cleaned text in CustomerTel; with several matches of one kind,
                // the last one is kept.
                foreach (string str in strs)
                {
                    if (FFHelper.ContainsString(str, ".gif"))//图片
                    {
                        data.CustomerData.CustomerTelImgUrl = str;
                    }
                    else
                    {
                        data.CustomerData.CustomerTel = FFHelper.ClearHTML(str);
                    }
                }
            }

            #endregion

            if (context.IsBrowser)
            {
                #region 装修/年代/朝向
                {
                    string sItem = string.Empty;

                    if (FFHelper.TrySubString1(sInfo, "装修程度：", "</dt>", out sItem))
                    {
                        data.FitmentType = FFHelper.ClearHTML(sItem);
                    }
                }

                {
                    string sItem = string.Empty;
                    if (FFHelper.TrySubString1(sInfo, "向：", "</dt>", out sItem))
                    {
                        data.HouseOri = FFHelper.ClearHTML(sItem);
                    }
                }

                #endregion

                #region 详细备注/图片
                {
                    HtmlElement he = null;
                    // Content holds the description div's HTML as is, markup included.
                    if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "cc mt10 f14 info_content", ref he))
                    {
                        data.Content = he.HTML;
                    }

                    HtmlElement he_ip = null;
                    if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "infoPhoto", ref he_ip))
                    {
                        // Every img in the infoPhoto div is added as a picture, with the parsed
                        // path stored without being passed through GetAbsoluteUrl.
                        foreach (HtmlElement img in he_ip.GetElementsByTagName("img"))
                        {
                            HouseImage image = PerDataExtracter.ParseHouseImageByImageHtmlElement(img);
                            data.AddPictureByHouseImage(image);
                        }
                    }
                }
                #endregion
            }
        }
    }
}
