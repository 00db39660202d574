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

        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser,System.Text.Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }


        /// <summary>
        /// Fills data from a Hihifang listing page. Most fields are cut from the span between the
        /// "basic" marker and "=promise".
        /// </summary>
        public static void GetData(CollectContext context, HouseData data)
        {
            #region 标题
            string title = string.Empty;
            if(FFHelper.TrySubString1(context.Html, @"""appraise""", "<", out title))
            {
                if (FFHelper.TrySubString1(title, ">", "", out title))
                {
                    data.Title = title;
                }
            }
            #endregion

            string info22 = string.Empty;
            FFHelper.TrySubString1(context.Html, @"""basic""", "=promise", out info22);
            #region 价格
            string temp = string.Empty;
            // Both price checks run. The "价：" label also matches "售价" and similar labels, so the
            // sale branch runs last and its result wins when both labels are present.
            if (FFHelper.TrySubString1(info22, "金：", "</span>", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);
                data.DataType = HouseDataType.Rent;
            }
            if (FFHelper.TrySubString1(info22, "价：", "</span>", out temp))
            {
                PerDataExtracter.TryParsePrice(temp, ref data);
                data.DataType = HouseDataType.Sell;
            }
            #endregion

            #region 面积
            string area = string.Empty;
            string a;
            if (FFHelper.TrySubString1(info22, "积：", "</span>", out area))
            {
                a = string.Empty;
                // Area is cut off at "㎡" when that sign is present. Otherwise it is cut at the
                // first "M" as the fallback unit.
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

            string floorApart = string.Empty;
            #region 户型
            if (FFHelper.TrySubString1(info22, "户型：", "</li>", out floorApart))
            {
                PerDataExtracter.TryParseHouseType1(floorApart, ref data);
            }

            // "房型：" is checked after "户型：", so when a page has both labels the "房型：" value is the
            // one that is kept.
            if (FFHelper.TrySubString1(info22, "房型：", "</li>", out floorApart))
            {
                PerDataExtracter.TryParseHouseType1(floorApart, ref data);
            }
            #endregion

            #region 楼层
            string floor = string.Empty;
            if (FFHelper.TrySubString1(info22, "层：", "</li>", out floor))
            {
                PerDataExtracter.TryParseHouseFloor(floor, ref data);
            }
            #endregion

            #region 地理信息
            string wz = string.Empty;
            if (FFHelper.TrySubString1(info22, "区域：", "</li>", out wz))
            {
                data.Wymc = FFHelper.ClearHTML(wz);
            }

            if (FFHelper.TrySubString1(info22, "小区所属：", "</li>", out wz))
            {
                data.AreaName = FFHelper.ClearHTML(wz);
            }

            // "小区位置：" runs after "小区所属：" and replaces AreaName when both are present.
            if (FFHelper.TrySubString1(info22, "小区位置：", "</li>", out wz))
            {
                data.AreaName = FFHelper.ClearHTML(wz);
            }

            if (FFHelper.TrySubString1(info22, "地址：", "</li>", out wz))
            {
                // Unlike the other location fields, Address is stored without ClearHTML.
                data.Address = wz;
            }

            #endregion

            #region 联系人电话
            string customer = string.Empty;
            // The contact name is searched for in the whole page, not only in info22. The phone
            // number is searched only inside info22.
            if (FFHelper.TrySubString1(context.Html, "联系人:", 5, "</span>", out customer))
            {
                data.CustomerData.Customer = FFHelper.ClearHTML(customer);
            }

            string customerTel = string.Empty;
            if (FFHelper.TrySubString1(info22, @"tel2 arial", "<", out customerTel))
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
                if (FFHelper.TrySubString1(info22, "装修情况：", "</li>", out fitment))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }

                // "装修程度：" takes priority over "装修情况：" because it is assigned second.
                if (FFHelper.TrySubString1(info22, "装修程度：", "</li>", out fitment))
                {
                    data.FitmentType = FFHelper.ClearHTML(fitment);
                }
                #endregion

                #region 朝向
                string hourseOri = string.Empty;
                if (FFHelper.TrySubString1(info22, "朝向：", "</li>", out hourseOri))
                {
                    data.HouseOri = FFHelper.ClearHTML(hourseOri);
                }

                #endregion

                #region 基础设施
                string havb = string.Empty;
                if (FFHelper.TrySubString1(context.Html, "配套设施：", "</li>", out havb))
                {
                    data.RentData.HouseHave.AddRange(FFHelper.ConvertToStringList(havb, ' '));
                }
                #endregion

                #region 描述
                string descriptionTemp = string.Empty;
                if (FFHelper.TrySubString1(context.Html,@"""green-round-menu""", @"""hxt""", out descriptionTemp))
                {
                    if (FFHelper.TrySubString2(descriptionTemp, "conbox imageauto\">", "<", out descriptionTemp))
                    {
                        data.Content = descriptionTemp;
                    }
                }
                #endregion

                #region 图片
                // The images are read from the "conbox" div inside the "hxt" section.
                HtmlElement he44 = context.HtmlDocument.GetElementById("hxt");
                if (OpenlabHtmlHelper.TryGetHtmlElement(he44, TryGetHEByTagEnum.ClassContains,
                    "div", "conbox", ref he44))
                {
                    foreach (HtmlElement he in he44.GetElementsByTagName("img"))
                    {
                        HouseImage hi = new HouseImage();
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
