/*
 * Extracts one listing's detail page into HouseData, either from a live WebBrowser decoded as
 * GB2312 or from a CollectContext passed to the static GetData. The listing type comes from the
 * page URL, and most fields come from the "xq_td" table. The phone is read from a query value in
 * the page. When the context comes from a browser, houseInfoHtml is re-cut to the "InfoUl" block
 * for age, orientation, fitment and facilities, and the description and photos are read from the
 * parsed document.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class YcesfwSpiderForBrowser : HouseData
    {
        #region 采集单个

        /// <summary>
        /// 按浏览器采集物理店信息
        /// </summary>
        /// <param name="browser"></param>
        ///<exception cref="OpenlabSpiderException">自定义异常类,信息采集失败不一定会抛错误，所以不要依赖抛异常来判断成功失败</exception>
        public override void GetSellData(System.Windows.Forms.WebBrowser browser)
        {
            this.GetData(browser);
        }

        /// <summary>
        /// 按浏览器采集租房信息
        /// </summary>
        /// <param name="browser"></param>
        ///<exception cref="OpenlabSpiderException">自定义异常类,信息采集失败不一定会抛错误，所以不要依赖抛异常来判断成功失败</exception>
        public override void GetRentData(System.Windows.Forms.WebBrowser browser)
        {
            this.GetData(browser);
        }

        public void GetData(System.Windows.Forms.WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            // A page URL containing rent is a rent listing. Every other URL counts as sell.
            if (FFHelper.ContainsString(context.PageUrl, "rent"))//出租
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            #region 标题

            string titleTemp = string.Empty;
            if (context.Html.TrySubString1("\"lbtsbt\"", "</span>", out titleTemp))
            {
                if (titleTemp.TrySubString1(">", "", out titleTemp))
                {
                    data.Title = titleTemp.ClearHTML();
                }
            }
            #endregion

            #region 发布内容内容
            string houseInfoHtml = string.Empty;
            context.Html.TrySubString1("\"xq_td\"", "</table>", out houseInfoHtml);

            #region 价格
            string priceTemp1 = string.Empty;
            // Both price labels end in 元 here, and neither sets DataType. If both match, the 金：
            // value is parsed last.
            if (houseInfoHtml.TrySubString1("价：", "元", out priceTemp1))
            {
                PerDataExtracter.TryParsePrice(priceTemp1,ref data);
            }
            if (houseInfoHtml.TrySubString1("金：", "元", out priceTemp1))
            {
                PerDataExtracter.TryParsePrice(priceTemp1, ref data);
            }
            #endregion

            #region 面积
            string buildAreaTemp1 = string.Empty;
            // Area is cut up to the letter M, so the unit is left out.
            if (houseInfoHtml.TrySubString1("积：", "M", out buildAreaTemp1))
            {
                PerDataExtracter.TryParseBuildArea(buildAreaTemp1, ref data);
            }
            #endregion

            #region 户型
            string houseTypeTemp1 = string.Empty;
            if (houseInfoHtml.TrySubString1("户型：", 5, "</td>", out houseTypeTemp1))
            {
                PerDataExtracter.TryParseHouseType1(houseTypeTemp1, ref data);
            }
            #endregion

            #region 楼层
            string floorTemp1 = string.Empty;
            if (houseInfoHtml.TrySubString1("层：", 5, "</td>", out floorTemp1))
            {
                PerDataExtracter.TryParseHouseFloor(floorTemp1, ref data);
            }
            #endregion

            #region 区域
            string areaTemp1 = string.Empty;
            // The 区域 value is the text of its first span, split on spaces. With three parts the
            // first is dropped, so "a b c" gives Wymc b and CommName c. With one or two parts,
            // they go to Wymc and then CommName in order. With none, both keep their earlier
            // values.
            if (houseInfoHtml.TrySubString1("区域：", 5, "</td>", out areaTemp1))
            {
                if (areaTemp1.TrySubString1("<span", "</span>", out areaTemp1))
                {
                    if (areaTemp1.TrySubString1(">", "", out areaTemp1))
                    {
                        string[] distinctArea = areaTemp1.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (distinctArea.Length == 3)
                        {
                            data.Wymc = distinctArea[1];
                            data.CommName = distinctArea[2];
                        }
                        else
                        {
                            if (distinctArea.Length > 0)
                            {
                                data.Wymc = distinctArea[0];
                            }
                            if (distinctArea.Length > 1)
                            {
                                data.CommName = distinctArea[1];
                            }
                        }
                    }
                }
            }
            if (houseInfoHtml.TrySubString1("小区名称：", 5, "</td>", out areaTemp1))
            {
                data.AreaName = areaTemp1.ClearHTML();
            }
            if (houseInfoHtml.TrySubString1("地址：", 5, "</td>", out areaTemp1))
            {
                data.Address = areaTemp1.ClearHTML();
            }
            #endregion

            #region 联系方式
            string customerTemp1 = string.Empty;
            if (context.Html.TrySubString1("?sjhm=","\"",out customerTemp1))//这两行要和下面浏览器信息一样
            {
                // The phone is taken as cut, up to the next quote, with no tag stripping.
                data.CustomerData.CustomerTel = customerTemp1;
            }
            // The contact name is always set to 未公开, whether or not a phone was found.
            data.CustomerData.Customer = "未公开";
            #endregion

            if (context.IsBrowser)
            {
                #region 房龄
                string houseAgeTemp = string.Empty;
                // houseInfoHtml is overwritten here with the "InfoUl" to "cb" block, so the fields
                // below read from that block, not from the xq_td table.
                context.Html.TrySubString1("\"InfoUl\"","\"cb\"", out houseInfoHtml);
                if (houseInfoHtml.TrySubString1("龄：", "年", out houseAgeTemp))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(houseAgeTemp);
                }
                #endregion

                #region 朝向
                string houseOriTemp = string.Empty;
                // 向： matches any label ending in 向, and the cut ends at </span>.
                if (houseInfoHtml.TrySubString1("向：", "</span>", out houseOriTemp))
                {
                    data.HouseOri = houseOriTemp.ClearHTML();
                }
                #endregion

                #region 装修
                string fitmenttypeTemp = string.Empty;
                if (houseInfoHtml.TrySubString1("装修情况：", "</span>", out fitmenttypeTemp))
                {
                    data.FitmentType = fitmenttypeTemp.ClearHTML();
                }
                #endregion

                #region 更多信息

                #region 配套设施
                string otherFacilityTemp = string.Empty;
                if (houseInfoHtml.TrySubString1("配套设施：", "</li>", out otherFacilityTemp))
                {
                    // Each span in the facilities item becomes one HouseHave entry.
                    List<string> spans = otherFacilityTemp.SplitByHtmlElement("span");
                    data.RentData.HouseHave.AddRange(spans);
                }
                #endregion

                #endregion

                #region 房屋描述

                HtmlElement houseDescriptionDiv = null;
                if (context.HtmlDocument.TryGetHtmlElement(TryGetHEByTagEnum.ClassContains, "div", "lbHouseMemo", ref houseDescriptionDiv))
                {
                    // The description keeps its HTML; its tags are not stripped the way other
                    // fields' tags are.
                    data.Content = houseDescriptionDiv.HTML;
                }

                #endregion

                #region 图片
                // Only ul elements whose class equals PhotoUl are scanned. Each img in them is
                // parsed by ParseHouseImageByImageHtmlElement, and its URL is made absolute
                // against the page URL.
                foreach (HtmlElement ul in context.HtmlDocument.GetElementsByTagName("ul"))
                {
                    if (ul.CssClass.EqualsString("PhotoUl"))
                    {
                        foreach (HtmlElement img in ul.GetElementsByTagName("img"))
                        {
                            HouseImage hi = PerDataExtracter.ParseHouseImageByImageHtmlElement(img);
                            hi.Image = hi.Image.GetAbsoluteUrl(context.PageUrl);
                            data.AddPictureByHouseImage(hi);
                        }
                    }
                }
                #endregion
            }
            #endregion
        }
        #endregion
    }
}
