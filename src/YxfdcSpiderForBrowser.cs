/*
 * Fills a HouseData record from one listing detail page whose labels sit in table cells, decoding
 * the browser page as gb2312. As in the other browser parsers, the instance entry fills itself and
 * the static GetData can fill any HouseData. Almost every field is cut from the region between the
 * poster-location label and the disclaimer label. Only the phone number is searched across the
 * whole page.
 */
namespace HouseClient.WebInfoExtracter.Website
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using HouseClient.WebInfoExtracter.Website;

    public class YxfdcSpiderForBrowser : HouseData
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
        /// 根据传递的 浏览器控件 抓取数据
        /// </summary>
        /// <param name="browser"></param>
        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.GetEncoding("gb2312"));
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            // A URL containing "hack" marks the record as rent; any other URL is treated as a
            // sale.
            if (context.PageUrl.Contains("hack"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            string infoBlock = string.Empty;
            context.Html.TrySubString1("发布此房源的用户所在地", "免责声明：", out infoBlock);

            string priceBlock = string.Empty;
            // The transaction price ending at "元" is preferred. The sale price ending at "万" is
            // tried only when the first label is missing, so at most one TryParsePrice call runs.
            if (infoBlock.TrySubString1("交易价格", "元", out priceBlock))
            {
                PerDataExtracter.TryParsePrice(priceBlock, ref data);
            }
            else if (infoBlock.TrySubString1("出售价格", "万", out priceBlock))
            {
                PerDataExtracter.TryParsePrice(priceBlock, ref data);
            }

            string buildAreaBlock = string.Empty;
            if (infoBlock.TrySubString1("建筑面积", "㎡", out buildAreaBlock))
            {
                PerDataExtracter.TryParseBuildArea(buildAreaBlock, ref data);
            }

            string housetypeblock = string.Empty;
            if (infoBlock.TrySubString1("户 　 型", 10, "</td>", out housetypeblock))
            {
                PerDataExtracter.TryParseHouseType1(housetypeblock, ref data);
            }

            string floorBlock = string.Empty;
            int floorNum = 0;
            // Each floor label gets a direct integer parse plus the general floor parser.
            // int.TryParse leaves 0 on failure, so "12" gives ProFloor 12, while a non-numeric
            // slice such as "高" gives 0 before TryParseHouseFloor runs.
            if (infoBlock.TrySubString1("所在楼层", "楼", out floorBlock))
            {
                floorBlock = floorBlock.ClearHTML();
                floorNum = 0;
                int.TryParse(floorBlock, out floorNum);
                data.HouseFloor.ProFloor = floorNum;

                PerDataExtracter.TryParseHouseFloor(floorBlock, ref data);
            }
            // The total-floor step reuses floorBlock and floorNum, and a failed parse writes 0 to
            // FloorNum.
            if (infoBlock.TrySubString1("楼层总数", "楼", out floorBlock))
            {
                floorBlock = floorBlock.ClearHTML();
                floorNum = 0;
                int.TryParse(floorBlock, out floorNum);
                data.HouseFloor.FloorNum = floorNum;

                PerDataExtracter.TryParseHouseFloor(floorBlock, ref data);
            }

            string valueBlock = string.Empty;
            if (infoBlock.TrySubString1("所在区域", 5, "</td>", out valueBlock))
            {
                data.Wymc = valueBlock.ClearHTML();
            }

            if (infoBlock.TrySubString1("小区名称", 5, "</td>", out valueBlock))
            {
                data.AreaName = valueBlock.ClearHTML();
            }
            if (infoBlock.TrySubString1("物业地址", 5, "</td>", out valueBlock))
            {
                data.Address = valueBlock.ClearHTML();
            }
            // Title copies whatever Address holds at this point, so this line must stay after the
            // address step; if the address label is missing, Title gets the earlier Address value.
            data.Title = data.Address;

            string userBlock = string.Empty;
            if (infoBlock.TrySubString1("联 系 人", 5, "</td>", out userBlock))
            {
                data.CustomerData.Customer = userBlock.ClearHTML();
            }

            string phoneBlock = string.Empty;
            // The phone label is searched in the full HTML rather than in infoBlock, so it is
            // found even when it lies outside the bounded region.
            if (context.Html.TrySubString1("电话号码", 5, "</td>", out phoneBlock))
            {
               data.CustomerData.CustomerTel = phoneBlock.ClearHTML();
            }

            #region 其它项

            if (context.IsBrowser)
            {
                string fitmentBlock = string.Empty;
                if (infoBlock.TrySubString1("装修程度", 10, "</td>", out fitmentBlock))
                {
                    data.FitmentType = fitmentBlock.ClearHTML();
                }

                string bzBlock = string.Empty;
                if (infoBlock.TrySubString1("补充说明", "</tr>", out bzBlock))
                {
                    // The supplementary notes run to the end of the table row and are stored as
                    // cleaned text.
                    data.Content = bzBlock.ClearHTML();
                }
            }
            #endregion
        }



    }
}
