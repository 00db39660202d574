/*
 * Parses one Qz0570 listing page into a HouseData, using a gb2312 CollectContext built from the
 * browser. Unlike the sibling parsers it searches the whole page HTML for each label, and it
 * derives rent or sell from the URL. The floor and address fields are reshaped before storing: a
 * two-part floor value is reordered and a district prefix is split off the address. Decoration,
 * orientation, facilities and remarks are read only when context.IsBrowser is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HouseClient.WebInfoExtracter;
using HouseClient;
using Openlab.Utils;
using Openlab.Utils.Html;
using System.Windows.Forms;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// This object is both the browser-facing parser and the record that the static GetData fills.
    /// </summary>
    public class Qz0570SpiderForBrowser : HouseData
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
                        CollectContext context = new CollectContext(browser, System.Text.Encoding.GetEncoding("gb2312"));

            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            #region 判断租售和编号
            // A URL containing czdetail is a rental; every other URL is treated as a sale.
            if (context.PageUrl.Contains("czdetail"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }
            #endregion

            // sInfo is the whole page here, not a cut-out block.
            string sInfo = context.Html;
            #region 标题
            {
                string sTitle = string.Empty;

                // The title is the first item of the keywords meta content: the text after
                // content=" up to a comma.
                if (FFHelper.TrySubString1(sInfo, "keywords", ">", out sTitle))
                {
                    if (FFHelper.TrySubString1(sTitle, "content=\"", ",", out sTitle))
                    {
                        data.Title = sTitle;
                    }
                }
            }
            #endregion

            #region 价格
            {
                string sItem = string.Empty;

                // Both price labels are tried without else, so when a page has both, TryParsePrice
                // runs twice and the 价格： slice is parsed last.
                if (FFHelper.TrySubString1(sInfo, "金：", "</tr>", out sItem))
                {
                    PerDataExtracter.TryParsePrice(sItem, ref data);
                }
                if (FFHelper.TrySubString1(sInfo, "价格：", "<div", out sItem))
                {
                    PerDataExtracter.TryParsePrice(sItem, ref data);
                }
            }
            #endregion

            #region 面积/户形/楼层


            {
                string sItem = string.Empty;

                if (FFHelper.TrySubString1(sInfo, "面积：", "</font>", out sItem))
                {
                    PerDataExtracter.TryParseBuildArea(sItem, ref data);
                }
            }
            {
                string sItem = string.Empty;

                if (FFHelper.TrySubString1(sInfo, "户型：", "</tr>", out sItem))
                {
                    // This site's room layout goes through TryParseHouseType2 rather than the
                    // TryParseHouseType1 used by the other parsers here.
                    PerDataExtracter.TryParseHouseType2(sItem, ref data);
                }
            }
            {
                string sItem = string.Empty;
                if (FFHelper.TrySubString1(sInfo, "层：", "朝向", out sItem))
                {
                    // The floor text between 层： and 朝向 is cleared of HTML and of the words 总, 共, 在
                    // and 层, and a full-width comma becomes '/'.
                    sItem = FFHelper.ClearHtmlAndStrings(sItem, "总", "共", "在", "层");
                    sItem = sItem.Replace("，", "/");
                    string[] sList = sItem.Split('/');
                    // When exactly two parts remain they are swapped before parsing, e.g. "5/20"
                    // becomes "20/5"; with one part or more than two, the text goes to
                    // TryParseHouseFloor as it is.
                    if (sList.Length == 2)
                    {
                        sItem = string.Format("{0}/{1}", sList[1], sList[0]);
                    }
                    PerDataExtracter.TryParseHouseFloor(sItem, ref data);
                }
            }
            #endregion

            #region 区域/小区/地址
            {
                string sAreaName = string.Empty;
                string sAddress = string.Empty;

                if (FFHelper.TrySubString1(sInfo, "详细地址：", "</tr>", out sAreaName))
                {
                    sAreaName = FFHelper.ClearHTML(sAreaName);
                    // An address containing 区- is split: the part before the first '-' becomes
                    // Wymc, e.g. A区 for A区-B路, and the text after '-' becomes Address; the
                    // appended ~ gives TrySubString1 an end marker at the end of the text. Without
                    // 区- the whole cleaned text is the Address and Wymc is left unchanged.
                    if (sAreaName.Contains("区-"))
                    {
                        sAreaName += "~";
                        data.Wymc = sAreaName.Split('-')[0];
                        if (FFHelper.TrySubString1(sAreaName, "-", "~", out sAddress))
                        {
                            data.Address = sAddress;
                        }
                    }
                    else
                    {
                        data.Address = sAreaName;
                    }
                }
            }
            #endregion

            #region 联系人

            {
                string sItem = string.Empty;
                if (FFHelper.TrySubString1(sInfo, "联 系 人：", "</tr>", out sItem))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(sItem);
                }
            }
            {
                string sTel = string.Empty;
                // The landline label is read only when the mobile label is missing; a mobile label
                // that is present but yields an empty value still stops the fallback.
                if (FFHelper.TrySubString1(sInfo, "手机号码：", "</tr>", out sTel))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(sTel);
                }
                else
                {
                    if (FFHelper.TrySubString1(sInfo, "联系电话：", "</tr>", out sTel))
                    {
                        data.CustomerData.CustomerTel = FFHelper.ClearHTML(sTel);
                    }
                }
            }

            #endregion

            // Skipped unless context.IsBrowser is set.
            if (context.IsBrowser)
            {
                #region 装修/年代/朝向
                {
                    string sItem = string.Empty;

                    if (FFHelper.TrySubString1(sInfo, "装修程度：", "</tr>", out sItem))
                    {
                        data.FitmentType = FFHelper.ClearHTML(sItem);
                    }
                }

                {
                    string sItem = string.Empty;
                    // The orientation slice starts at the bare 朝向 word, the same word that ends
                    // the floor slice above.
                    if (FFHelper.TrySubString1(sInfo, "朝向", "</td>", out sItem))
                    {
                        data.HouseOri = FFHelper.ClearHTML(sItem);
                    }
                }
                #endregion

                #region 基础设施
                {
                    // Facilities, equipment and surroundings are each split on ASCII commas and
                    // appended in that order to the same RentData.HouseHave list, for sale pages
                    // too; duplicates and empty pieces are kept.
                    string sItem = string.Empty;
                    if (FFHelper.TrySubString1(sInfo, "基础设施：", "</tr>", out sItem))
                    {
                        sItem = FFHelper.ClearHTML(sItem);
                        data.RentData.HouseHave.AddRange(sItem.Split(','));
                    }
                    if (FFHelper.TrySubString1(sInfo, "设备情况：", "</tr>", out sItem))
                    {
                        sItem = FFHelper.ClearHTML(sItem);
                        data.RentData.HouseHave.AddRange(sItem.Split(','));
                    }
                    if (FFHelper.TrySubString1(sInfo, "周边配套：", "</tr>", out sItem))
                    {
                        sItem = FFHelper.ClearHTML(sItem);
                        data.RentData.HouseHave.AddRange(sItem.Split(','));
                    }
                }
                #endregion

                #region 详细备注
                {
                    string sItem = null;
                    if (FFHelper.TrySubString1(sInfo, "详细备注：", "</tr>", out sItem))
                    {
                        // Remarks are stored as plain text with HTML cleared.
                        data.Content = FFHelper.ClearHTML(sItem);
                    }
                }
                #endregion
            }
        }
    }
}
