/*
 * Extracts one listing's detail page into HouseData. It works either from a live WebBrowser,
 * through the instance overrides, or from a CollectContext through the static GetData that spiders
 * call. Title, price, area, layout, floor, estate and contact come from string cuts of the page
 * HTML. Fitment, orientation, age, description and pictures are read only when the context comes
 * from a browser. Whether the listing is rent or sell is decided by which price label is found on
 * the page, not by which override was called.
 */
using System.Text;

using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class P21918SpiderForBrowser : HouseData
    {
        #region 采集单个

        /// <summary>
        /// 按浏览器采集物理店信息
        /// </summary>
        /// <param name="browser"></param>
        ///<exception cref="OpenlabSpiderException">自定义异常类,信息采集失败不一定会抛错误，所以不要依赖抛异常来判断成功失败</exception>
        public override void GetSellData(System.Windows.Forms.WebBrowser browser)
        {
            // Sell and rent both run the same GetData, because the listing type is taken from the
            // page itself.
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
            // Pages are decoded as UTF-8, and the extracted values are written into this same
            // instance.
            CollectContext context = new CollectContext(browser, Encoding.UTF8);
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            #region 标题

            string titleTemp = string.Empty;
            // The title is cut from the "AgentIndex_Basic" marker to </h1>, then from <h1> to the
            // end of that cut, and finally stripped of tags.
            if (context.Html.TrySubString1("\"AgentIndex_Basic\"", "</h1>", out titleTemp))
            {
                if (titleTemp.TrySubString1("<h1>", "", out titleTemp))
                {
                    data.Title = titleTemp.ClearHTML();
                }
            }
            #endregion

            #region 发布内容内容
            string houseInfoHtml = string.Empty;
            // The return value is ignored, so every field cut below runs on whatever this cut
            // leaves in houseInfoHtml.
            context.Html.TrySubString1("\"Ant_Right\"", "\"Bg3", out houseInfoHtml);

            #region 价格
            string priceTemp1 = string.Empty;
            // The label ending in 金 takes an amount in 元 and sets Rent; the label ending in 价
            // takes an amount in 万 and sets Sell. Both are tried, and if both match, the Sell
            // branch runs last and wins both the price and the DataType.
            if (houseInfoHtml.TrySubString1("金：", "元", out priceTemp1))
            {
                PerDataExtracter.TryParsePrice(priceTemp1, ref data);
                data.DataType = HouseDataType.Rent;
            }
            if (houseInfoHtml.TrySubString1("价：", "万", out priceTemp1))
            {
                PerDataExtracter.TryParsePrice(priceTemp1, ref data);
                data.DataType = HouseDataType.Sell;
            }
            #endregion

            #region 面积
            string buildAreaTemp1 = string.Empty;
            // Area is cut up to the ㎡ sign, so the unit is not passed to TryParseBuildArea.
            if (houseInfoHtml.TrySubString1("积：", "㎡", out buildAreaTemp1))
            {
                PerDataExtracter.TryParseBuildArea(buildAreaTemp1, ref data);
            }
            #endregion

            #region 户型
            string houseTypeTemp1 = string.Empty;
            if (houseInfoHtml.TrySubString1("房型：", "</li>", out houseTypeTemp1))
            {
                PerDataExtracter.TryParseHouseType1(houseTypeTemp1, ref data);
            }
            #endregion

            #region 楼层
            string floorTemp1 = string.Empty;
            // The marker 层： matches any label ending in 层, so the first such item in the block
            // supplies the floor.
            if (houseInfoHtml.TrySubString1("层：", "</li>", out floorTemp1))
            {
                PerDataExtracter.TryParseHouseFloor(floorTemp1, ref data);
            }
            #endregion

            #region 区域
            string areaTemp1 = string.Empty;
            // Wymc is fixed to 常熟 for every page, and it is set before any lookup that could fail.
            data.Wymc = "常熟";
            if (houseInfoHtml.TrySubString1("小区：", "</li>", out areaTemp1))
            {
                data.AreaName = areaTemp1.ClearHTML();
            }
            if (houseInfoHtml.TrySubString1("地址：", "</li>", out areaTemp1))
            {
                // Tags and the text 地图 are removed from the address.
                data.Address = areaTemp1.ClearHtmlAndStrings("地图");
            }
            #endregion

            #region 联系方式
            string customerTemp1 = string.Empty;
            // The contact name is first taken from the "AgentAvatar" block: the text after the
            // first > up to </div>, stripped of tags.
            if (context.Html.TrySubString1("\"AgentAvatar\"", "</div>", out customerTemp1))
            {
                if (customerTemp1.TrySubString1(">", "", out customerTemp1))
                {
                    data.CustomerData.Customer = customerTemp1.ClearHTML();
                }
            }

            // A failed cut leaves customerTemp1 empty, so the "姓名：" item is used instead when the
            // agent block or the name in it is missing.
            if (string.IsNullOrEmpty(customerTemp1))
            {
                if (context.Html.TrySubString1("姓名：", "</li>", out customerTemp1))
                {
                    data.CustomerData.Customer = customerTemp1.ClearHTML();
                }
            }
            // The phone is searched for only inside the info block, after a "Tel marker. The text
            // after the first > is kept.
            if (houseInfoHtml.TrySubString1("\"Tel", "</div>", out customerTemp1))
            {
                if (customerTemp1.TrySubString1(">", "", out customerTemp1))
                {
                    data.CustomerData.CustomerTel = customerTemp1.ClearHTML();
                }
            }
            #endregion

            // The fields below are filled only when the context reports IsBrowser. A context built
            // any other way gets only the fields set above.
            if (context.IsBrowser)
            {
                #region 装修
                string fitmenttypeTemp = string.Empty;
                if (houseInfoHtml.TrySubString1("装修：", "</li>", out fitmenttypeTemp))
                {
                    data.FitmentType = fitmenttypeTemp.ClearHTML();
                }
                #endregion

                #region 朝向
                string houseOriTemp = string.Empty;
                if (houseInfoHtml.TrySubString1("朝向：", "</li>", out houseOriTemp))
                {
                    data.HouseOri = houseOriTemp.ClearHTML();
                }
                #endregion

                #region 房龄
                string houseAgeTemp = string.Empty;
                if (houseInfoHtml.TrySubString1("房龄：", "年", out houseAgeTemp))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(houseAgeTemp);
                }
                #endregion

                #region 房屋描述

                HtmlElement houseDescriptionDiv = null;
                // The description is the HTML of the first tr in the table whose id contains
                // SkinContentCss. It is an empty string when that table has no rows.
                if (context.HtmlDocument.TryGetHtmlElement(TryGetHEByTagEnum.IdContains, "table", "SkinContentCss", ref houseDescriptionDiv))
                {
                    data.Content = houseDescriptionDiv.GetElementsByTagName("tr").Count > 0 ? houseDescriptionDiv.GetElementsByTagName("tr")[0].HTML : "";
                }
                #endregion

                #region 图片
                HtmlElement houseImageDiv = null;
                if (context.HtmlDocument.TryGetHtmlElement(TryGetHEByTagEnum.ClassContains, "div", "morepiclinkshow", ref houseImageDiv))
                {
                    foreach (HtmlElement img in houseImageDiv.GetElementsByTagName("img"))
                    {
                        HouseImage hi = new HouseImage();
                        // Image src values are made absolute against the page URL, not against a
                        // site root.
                        hi.Image = img.GetAttributeString("src", "").GetAbsoluteUrl(context.PageUrl);
                        data.AddPictureByHouseImage(hi);
                    }
                }
                #endregion
            }
            #endregion
        }
        #endregion
    }
}
