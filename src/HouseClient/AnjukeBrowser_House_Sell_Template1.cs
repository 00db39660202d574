/*
 * Fills HouseData from a second-hand sale detail page in layout 1, reading everything from the
 * context's parsed HtmlDocument. Each field group is looked up on its own and skipped when its
 * element is missing, so a partly changed page still yields the remaining fields. Title,
 * breadcrumb names, the price and property block, the description, the broker and the pictures are
 * read in that order, with numeric values parsed through PerDataExtracter helpers that write
 * straight into data.
 */
using Openlab.Utils.Html;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HouseClient
{
    /// <summary>
    /// 模板1(二手房详细页)
    /// </summary>
    public class AnjukeBrowser_House_Sell_Template1
    {
        /// <summary>
        /// Requires context.HtmlDocument to be set; data is changed in place, and a field keeps its
        /// previous value when its markup is absent.
        /// </summary>
        public static void GetDetailResult(WebInfoExtracter.CollectContext context, ref HouseData data)
        {
            HtmlElement he = null;
            //标题
            if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "h3", "fl", ref he))
            {
                data.Title = he.Text.Trim();
            }

            //栏目名称、小区名称、区域名称
            HtmlElement crumbBar = null;
            // The crumb bar comes from the dedicated crumbs div, or failing that from the first
            // top-level div inside the content div; if neither exists the three names stay unset.
            if (!OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "p_1180 p_crumbs", ref crumbBar))
            {
                HtmlElement contentDiv = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "content", ref contentDiv))
                {
                    OpenlabHtmlHelper.TryGetTopHtmlElement(contentDiv, "div", ref crumbBar);
                }
            }
            if (crumbBar != null)
            {
                List<HtmlElement> hes = crumbBar.GetElementsByTagName("a");
                // The last three links of the crumb bar are read as column, community and area; a
                // bar with fewer links sets none of them.
                if (hes.Count >= 3)
                {
                    // Example: with five links the entries at indices 2, 3 and 4 are used, and the
                    // first two links are ignored.
                    data.Wymc = hes[hes.Count - 3].Text.Trim();
                    data.CommName = hes[hes.Count - 2].Text.Trim();
                    data.AreaName = hes[hes.Count - 1].Text.Trim();
                }
            }

            //售价,面积,房型,楼层,装修,朝向,建筑年,地址
            HtmlElement hep_infor = null;
            if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "prop_infor", ref hep_infor))
            {
                // Each field is cut out of the info block's raw HTML between a Chinese label and
                // an end marker; price is the text between 售价 and the unit 万, area the text
                // between 面积 and 平, and the rest run to the closing </dd>.
                string strhtml = hep_infor.HTML;
                string tmpstr = string.Empty;

                if (WebInfoExtracter.FFHelper.TrySubString1(strhtml, "售价", "万", out tmpstr))
                {
                    WebInfoExtracter.PerDataExtracter.TryParsePrice(tmpstr, ref data);
                }

                if (WebInfoExtracter.FFHelper.TrySubString1(strhtml, "面积", "平", out tmpstr))
                {
                    WebInfoExtracter.PerDataExtracter.TryParseBuildArea(tmpstr, ref data);
                }

                if (WebInfoExtracter.FFHelper.TrySubString1(strhtml, "房型", "</dd>", out tmpstr))
                {
                    WebInfoExtracter.PerDataExtracter.TryParseHouseType1(tmpstr, ref data);
                }

                if (WebInfoExtracter.FFHelper.TrySubString1(strhtml, "楼层", "</dd>", out tmpstr))
                {
                    WebInfoExtracter.PerDataExtracter.TryParseHouseFloor(tmpstr, ref data);
                }

                if (WebInfoExtracter.FFHelper.TrySubString1(strhtml, "装修", "</dd>", out tmpstr))
                {
                    data.FitmentType = WebInfoExtracter.FFHelper.ClearHTML(tmpstr);
                }

                if (WebInfoExtracter.FFHelper.TrySubString1(strhtml, "朝向", "</dd>", out tmpstr))
                {
                    data.HouseOri = WebInfoExtracter.FFHelper.ClearHTML(tmpstr);
                }

                if (WebInfoExtracter.FFHelper.TrySubString1(strhtml, "建筑年", "</dd>", out tmpstr))
                {
                    data.HouseAge = WebInfoExtracter.PerDataExtracter.ParseHouseYear(tmpstr);
                }

                // The address label is matched together with its dt tags so that other occurrences
                // of 地址 are not picked up; the map link text is stripped from the value.
                if (WebInfoExtracter.FFHelper.TrySubString1(strhtml, "<dt>地址</dt>", "</dd>", out tmpstr))
                {
                    tmpstr = WebInfoExtracter.FFHelper.ClearHtmlAndStrings(tmpstr, "(地图)");
                    data.Address = tmpstr;
                }
            }

            //房源描述
            HtmlElement hep_detail = null;
            if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "pro_detail", ref hep_detail))
            {
                // The description keeps its HTML; the extra-info block is removed from it first,
                // then the listing-number text.
                data.Content = hep_detail.HTML;
                HtmlElement extra = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(hep_detail, TryGetHEByTagEnum.Attr, "div", "text-mute extra-info", ref extra))
                {
                    data.Content = WebInfoExtracter.FFHelper.ClearStrings(hep_detail.HTML, extra.HTML);
                }
                // The listing number runs from 房源编号 up to the next tag, and the label together
                // with that text is removed from the description.
                if (WebInfoExtracter.FFHelper.ContainsString(data.Content, "房源编号"))
                {
                    string tmpstr = string.Empty;
                    WebInfoExtracter.FFHelper.TrySubString1(data.Content, "房源编号", "<", out tmpstr);
                    tmpstr = "房源编号" + tmpstr;
                    data.Content = WebInfoExtracter.FFHelper.ClearStrings(data.Content, tmpstr);
                }
            }

            //经纪人
            HtmlElement brokerName = context.HtmlDocument.GetElementById("broker_true_name");
            if (brokerName != null)
            {
                // The broker name is stored untrimmed from the element with id broker_true_name,
                // while the phone text from the broker tel div is trimmed.
                data.CustomerData.Customer = brokerName.Text;
            }
            HtmlElement brokerTel = null;
            if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div", "broker_icon broker_tel dark_grey", ref brokerTel))
            {
                data.CustomerData.CustomerTel = brokerTel.Text.Trim();
            }

            //图片 和 户型图
            bool flag = true;
            foreach (HtmlElement dElement in context.HtmlDocument.GetElementsByTagName("div"))
            {
                if (!WebInfoExtracter.FFHelper.EqualsString(dElement.CssClass, "picCon"))
                {
                    continue;
                }
                foreach (HtmlElement imgElement in dElement.GetElementsByTagName("img"))
                {
                    // Only img tags whose markup contains data-src are considered; src is used
                    // when data-src is empty, and only URLs containing the text 600x450 are kept.
                    if (WebInfoExtracter.FFHelper.ContainsString(imgElement.HTML, "data-src"))
                    {
                        string imgUrl = string.Empty;
                        imgUrl = imgElement.GetAttributeString("data-src", string.Empty);
                        if (string.IsNullOrEmpty(imgUrl))
                        {
                            imgUrl = imgElement.GetAttributeString("src", string.Empty);
                        }
                        if (!WebInfoExtracter.FFHelper.ContainsString(imgUrl, "600x450"))
                        {
                            continue;
                        }

                        HouseImage image = new HouseImage();
                        image.Image = imgUrl;

                        if (flag)
                        {
                            image.ImageType = HouseImageEnum.View;
                            data.Images.Add(image);
                        }
                        else
                        {
                            image.ImageType = HouseImageEnum.House;
                            data.HouseTypeImages.Add(image);
                        }
                    }
                }
                // The first picCon block switches flag off; reaching here with flag already off
                // means the second block has been read.
                if (flag)
                {
                    flag = false;
                }
                else
                {
                    break;
                }
            }
        }
    }
}
