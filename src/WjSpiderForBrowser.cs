/*
 * Extracts one listing's detail page into HouseData, either from a live WebBrowser or from a
 * CollectContext passed to the static GetData. Most fields are cut from the 基本信息 section by their
 * label, each cut passing an offset of 5 and ending at </td>. Fitment, orientation, facilities and
 * the remark are read only when the context comes from a browser, and facilities and the remark
 * are searched in the whole page. The listing type is set by which price label is found.
 */
using System.Text;
using System.Collections.Generic;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class WjSpiderForBrowser : HouseData
    {
        #region 采集单个

        /// <summary>
        /// 按浏览器采集物理店信息
        /// </summary>
        /// <param name="browser"></param>
        ///<exception cref="OpenlabSpiderException">自定义异常类,信息采集失败不一定会抛错误，所以不要依赖抛异常来判断成功失败</exception>
        public override void GetSellData(System.Windows.Forms.WebBrowser browser)
        {
            // Rent and sell share one path; the type is taken from the price label on the page.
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
            // Pages are decoded as UTF-8, and the values are written into this same instance.
            CollectContext context = new CollectContext(browser, Encoding.UTF8);
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            string contentHtml = string.Empty;
            // The section cut runs from 基本信息 to " </div>", which includes a leading space. Its
            // result is not checked, so the cuts below search whatever contentHtml holds.
            context.Html.TrySubString1("基本信息"," </div>",  out contentHtml);
            #region 发布内容内容
            #region 价格

            string priceTemp = string.Empty;
            // Both 租金: and the shorter 价: are tried, with parentheses removed before parsing. If
            // both match, the 价: branch runs last and sets Sell.
            if (contentHtml.TrySubString1("租金:", 5, "</td>", out priceTemp))
            {
                priceTemp = priceTemp.ClearStrings("(", ")");
                PerDataExtracter.TryParsePrice(priceTemp,ref data);
                data.DataType = HouseDataType.Rent;
            }
            if (contentHtml.TrySubString1("价:", 5, "</td>", out priceTemp))
            {
                priceTemp = priceTemp.ClearStrings("(", ")");
                PerDataExtracter.TryParsePrice(priceTemp, ref data);
                data.DataType = HouseDataType.Sell;
            }
            #endregion

            #region 面积
            string  buildAreaTemp= string.Empty;
            if (contentHtml.TrySubString1("面积:", 5, "</td>", out buildAreaTemp))
            {
                PerDataExtracter.TryParseBuildArea(buildAreaTemp, ref data);
            }
            #endregion

            #region 户型
            string  houseTypeTemp = string.Empty;
            if (contentHtml.TrySubString1("户型:", 5, "</td>", out houseTypeTemp))
            {
                PerDataExtracter.TryParseHouseType1(houseTypeTemp, ref data);
            }
            #endregion

            #region 楼层
            string  floorTemp = string.Empty;
            if (contentHtml.TrySubString1("楼层:", 5, "</td>", out floorTemp))
            {
                PerDataExtracter.TryParseHouseFloor(floorTemp, ref data);
            }
            #endregion

            #region 区域
            string areaTemp = string.Empty;
            // Wymc is fixed to 吴江 for every page from this site.
            data.Wymc = "吴江";
            if (contentHtml.TrySubString1("区域:", 5, "</td>", out areaTemp))
            {
                // The 区域 value goes to CommName, and 物业名称 goes to AreaName.
                data.CommName = areaTemp.ClearHTML();
            }
            if (contentHtml.TrySubString1("物业名称:", 5, "</td>", out areaTemp))
            {
                data.AreaName = areaTemp.ClearHTML();
            }
            // The title is copied from AreaName, so it stays at whatever AreaName held if 物业名称 was
            // not found.
            data.Title = data.AreaName;
            #endregion

            #region 联系方式
            string customerTemp = string.Empty;
            if (contentHtml.TrySubString1("联系人:", 5, "</td>", out customerTemp))
            {
                data.CustomerData.Customer = customerTemp.ClearHTML();
            }
            if (contentHtml.TrySubString1("联系手机:", 5, "</td>", out customerTemp))
            {
                data.CustomerData.CustomerTel = customerTemp.ClearHTML();
            }
            // 联系电话 is read only when 联系手机 gave no phone number.
            if (string.IsNullOrEmpty(data.CustomerData.CustomerTel))
            {
                if (contentHtml.TrySubString1("联系电话:", 5, "</td>", out customerTemp))
                {
                    data.CustomerData.CustomerTel = customerTemp.ClearHTML();
                }
            }
            // A phone number masked with asterisks is replaced by a prompt asking the user to log
            // in to the site to see it.
            if(data.CustomerData.CustomerTel.ContainsString("******"))
            {
                data.CustomerData.CustomerTel = "请登陆网站查看";
            }
            #endregion
            if (context.IsBrowser)
            {
                #region 装修
                string fitmenttypeTemp = string.Empty;
                if (contentHtml.TrySubString1("装修程度:", 5, "</td>", out fitmenttypeTemp))
                {
                    data.FitmentType = fitmenttypeTemp.ClearHTML();
                }
                #endregion

                #region 朝向
                string houseOriTemp = string.Empty;
                if (contentHtml.TrySubString1("朝向:", 5, "</td>", out houseOriTemp))
                {
                    data.HouseOri = houseOriTemp.ClearHTML();
                }
                #endregion

                #region 其他信息

                #region 基础设施
                string otherFacilityTemp = string.Empty;
                // Both facility lists are cut from the whole page, split on the full-width comma
                // ，, and appended to RentData.HouseHave, whatever the listing type.
                if (context.Html.TrySubString1("基础设施:", 5, "</td>", out otherFacilityTemp))
                {
                    data.RentData.HouseHave.AddRange(otherFacilityTemp.Split('，'));
                }
                if (context.Html.TrySubString1("其它设施:", 5, "</td>", out otherFacilityTemp))
                {
                    data.RentData.HouseHave.AddRange(otherFacilityTemp.Split('，'));
                }
                #endregion

                #endregion

                #region 房屋描述
                string houseDescriptionDiv = string.Empty;
                // The remark is cut from 備注 with an offset of 20 up to </td>, searched in the
                // whole page rather than in contentHtml.
                if (context.Html.TrySubString1("备注", 20,"</td>", out houseDescriptionDiv))
                {
                    data.Content = houseDescriptionDiv.ClearHTML();
                }
                #endregion
            }
            #endregion
        }
        #endregion
    }
}
