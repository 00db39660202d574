/*
 * Extracts the detail fields of one listing page of a property site into HouseData, either from a
 * live WebBrowser or from a CollectContext built elsewhere. The instance methods wrap the browser
 * in a UTF-8 context and fill this object. The static GetData does all the parsing by cutting
 * substrings out of the page HTML between fixed labels and passing them to PerDataExtracter or
 * ClearHTML. The listing type comes from the page URL, the core fields from the "fr house_detail"
 * block and place names from the breadcrumb. Further fields, the description and pictures are read
 * only when the context reports IsBrowser.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using HouseClient;
using HouseClient.WebInfoExtracter.Website;
using Openlab.Utils.Html;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// HualongxiangSpiderForBrowser 化隆祥物业网 详细数据获取
    /// </summary>
    public class HualongxiangSpiderForBrowser : HouseData
    {
        /// <summary>
        /// Sale and rent pages share one parser, so both overrides call the same GetData.
        /// </summary>
        public override void GetSellData(WebBrowser browser)
        {
            GetData(browser);
        }
        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }
        /// <summary>
        /// 获取详细数据
        /// </summary>
        /// <param name="browser"></param>
        /// <returns></returns>
        public void GetData(WebBrowser browser)
        {
            // The browser's page is read as UTF-8, and the static parser writes into this
            // instance, so this object carries the results.
            CollectContext context = new CollectContext(browser, Encoding.UTF8);
            GetData(context, this);
        }

      


        /// <summary>
        /// 获取详细数据
        /// </summary>
        /// <returns></returns>
        public static void GetData(CollectContext context, HouseData data)
        {

            //http://www.hualongxiang.com/esf/detail_0_0/7734.html
            //<div class="left_title icon">
            //<span><a href="http://www.hualongxiang.com/esf/plus/view.php?aid=7734">田源花园1-1-0801</a></span></div>

            //http://www.hualongxiang.com/loupan/detail_0_0/218.html
            //<div class="left_title icon"><span><a href="http://www.hualongxiang.com/esf/plus/view.php?aid=218">七色花四期洋房</a></span></div>

            //http://www.hualongxiang.com/house_chuzu/detail_0_0/27892.html
            //<div class="left_title icon">
            //<span><span class="tel"></span><a href="http://www.hualongxiang.com/house_chuzu/plus/view.php?aid=27892">凤凰山下整租 宝源时代广场3房孔雀园小区 道路宽敞交通便利</a> </span>
            //<span class="right_text"><i class="icon_eye"></i><span>72</span></span>
            //               <div class="text_content">孔雀园74号楼 拉萨最早的商品房,人气超高,杠杠的,主卧有百度,有电视,可做饭,安静.</div>
            if (context.PageUrl.Contains("esf") || context.PageUrl.Contains("loupan"))
            {
                // A URL containing "esf" or "loupan" marks a sale page; every other URL, such as
                // one under house_chuzu, is treated as rental.
                data.DataType = HouseDataType.Sell;
            }
            else
            {
                data.DataType = HouseDataType.Rent;
            }


            string titlehtml = string.Empty;
            // The title cut starts at the "left_title icon" class and runs to the first "</a>",
            // which closes the title link in the samples above.
            if (FFHelper.TrySubString1(context.Html, "left_title icon", "</a>", out titlehtml))
            {
                // Drops the rest of the div's start tag, up to its first ">"; ClearHTML then strips
                // the tags left, so the link text remains.
                if (FFHelper.TrySubString3(titlehtml, ">", "", out titlehtml))
                {
                    titlehtml = FFHelper.ClearHTML(titlehtml);
                    data.Title = titlehtml;
                }
            }



            //http://www.hualongxiang.com/houseinfodetail/esf/78878.html

            //<ul class="fr house_detail">
            //<li class="current_name long">现代城</li>
            //<li class="state f14_red">售价：</li> 
            //<li class="width_price f14_red">
            //<span class="f20">48</span>万</li> 
            //<li><span class="state">面积：</span>
            //<span class="f20">65</span>㎡</li>
            //<li>单价：
            //<span class="f20"></span>元/㎡</li>
            //<li><span class="state">户型：</span>
            //<span>2室1厅</span></li> 
            //<li class="clear"><span class="state">楼层：</span>
            //<span>中层/高层（共6层）</span></li>
            //<li><span class="state">状态：</span>现房</li> 
            //<li><span class="state">装修：</span>其他装修</li> 
            //<li><span class="state">年代：</span>2007年</li> 
            //<li><span class="state">用途：</span>住宅</li> 
            string temphtml = string.Empty;
            // The return value is ignored, so the label lookups on temphtml below run on whatever
            // this cut yields; contact fields and the breadcrumb read the whole page instead.
            FFHelper.TrySubString1(context.Html, "fr house_detail", "oc tac mb15", out temphtml);//"oc tac mb15">421楼栋 *1单元


            //租金或售价
            // The label may sit in its own <li>, so the end is looked for past its closing tag.
            string pricehtml = string.Empty;
            if (FFHelper.TrySubString1(temphtml, "租金：", 5, "</li>", out pricehtml))
            {
                PerDataExtracter.TryParsePrice(pricehtml, ref data);
            }
            // The sale price is parsed after the rent price, so on a page with both labels the
            // sale pass runs last.
            if (FFHelper.TrySubString1(temphtml, "售价：", 5, "</li>", out pricehtml))
            {
                PerDataExtracter.TryParsePrice(pricehtml, ref data);
            }

            //面积
            string buildareahtml = string.Empty;
            // Area, layout and floor each take the text from their label to the end of that <li>,
            // and unit parsing is left to PerDataExtracter.
            if (FFHelper.TrySubString1(temphtml, "面积：", "</li>", out buildareahtml))
            {
                PerDataExtracter.TryParseBuildArea(buildareahtml, ref data);

            }

            //户型
            string housetypehtml = string.Empty;
            if (FFHelper.TrySubString1(temphtml, "户型：", "</li>", out housetypehtml))
            {
                PerDataExtracter.TryParseHouseType1(housetypehtml, ref data);
            }

            //楼层
            string floorhtml = string.Empty;
            if (FFHelper.TrySubString1(temphtml, "楼层：", "</li>", out floorhtml))
            {
                PerDataExtracter.TryParseHouseFloor(floorhtml, ref data);
            }

            string areahtml = string.Empty;
            // Breadcrumb names come from the whole page, from the quoted "current_nav" class to
            // the list's "</ul>", then from the text after its first ">".
            if (FFHelper.TrySubString1(context.Html, "\"current_nav\"", "</ul>", out areahtml))
            {
                if (FFHelper.TrySubString1(areahtml, ">", "", out areahtml))
                {
                    //>成都 &gt; 成都 &gt; 田源花园1-1-0801
                    //<div class="current_nav">
                    //<ul class="clear"><li>
                    //<a class="home" href="http://www.hualongxiang.com"></a>&gt;
                    //</li><li>地区：
                    //<a href="http://www.hualongxiang.com/houseinfo/sale/">成都</a>
                    //</li><li>&gt;
                    //<a href="http://www.hualongxiang.com/houseinfo/sale/chengdu/">成都</a>
                    //</li><li>&gt; 田源花园1-1-0801
                    //</li></ul></div>
                    areahtml = areahtml.Replace("&gt;", "-");
                    // Each "&gt;" separator was turned into "-", so once tags are stripped the
                    // path can be split on that one character.
                    areahtml = FFHelper.ClearHTML(areahtml);
                    // Any "-" already in a name, as in 田源花园1-1-0801, splits it as well and raises
                    // the piece count.
                    string[] str = areahtml.Split('-');
                    // The piece count picks the fields, always from indexes 2, 3 and 4: 3 pieces
                    // set Wymc, 4 add CommName and 5 add AreaName; any other count sets none of
                    // them.
                    if (str.Length == 3)
                    {
                        data.Wymc = str[2];
                    }
                    if (str.Length == 4)
                    {
                        data.Wymc = str[2];
                        data.CommName = str[3];
                    }
                    if (str.Length == 5)
                    {
                        data.Wymc = str[2];
                        data.CommName = str[3];
                        data.AreaName = str[4];
                    }
                }
            }

            //小区
            if (FFHelper.TrySubString1(temphtml, "小区：", "</li>", out areahtml))
            {
                // This runs after the breadcrumb, so a "小区：" label overrides an AreaName taken
                // from it.
                data.AreaName = FFHelper.ClearHTML(areahtml);
            }

            //地址 <li>地址：金元小区金色二期门面<a href="http://www.52hnf.com/map/?houseid=2476949&amp;tab=loc">地图</a></li>
            //取得建筑位置
            if (FFHelper.TrySubString1(temphtml, "地址：", "<", out areahtml))
            {

                // The address already stops at the first "<", which keeps the map link out;
                // ClearHtmlAndStrings is also given "（", "地图" and "）" to remove.
                data.Address = FFHelper.ClearHtmlAndStrings(areahtml, "（", "地图", "）");

            }

            //联系人
            //手机号/电话
            string customerhtml = string.Empty;
            // The contact name is searched in the whole page up to "</li>"; the phone runs from
            // "咨询电话：" to "</em>".
            if (FFHelper.TrySubString1(context.Html, "联系人：", "</li>", out customerhtml))
            {
                data.CustomerData.Customer = FFHelper.ClearHTML(customerhtml);
            }
            string telhtml = string.Empty;
            if (FFHelper.TrySubString1(context.Html, "咨询电话：", "</em>", out telhtml))
            {
                data.CustomerData.CustomerTel = FFHelper.ClearHTML(telhtml);
            }

            //浏览抓取
            if (context.IsBrowser)
            {

                // This block runs only when the context reports IsBrowser; otherwise fitment,
                // year, orientation, description and pictures stay unset.
                string xiuhtml = string.Empty;
                if (FFHelper.TrySubString1(temphtml, "装修：", "</li>", out xiuhtml))
                {
                    data.FitmentType = FFHelper.ClearHTML(xiuhtml);
                }
                string yearhtml = string.Empty;
                if (FFHelper.TrySubString1(temphtml, "年代：", "</li>", out yearhtml))
                {
                    // The year text goes through ParseHouseYear instead of ClearHTML, so HouseAge
                    // gets the parsed value.
                    data.HouseAge = PerDataExtracter.ParseHouseYear(yearhtml);
                }
                string chaohtml = string.Empty;
                if (FFHelper.TrySubString1(temphtml, "朝向：", "</li>", out chaohtml))
                {
                    data.HouseOri = FFHelper.ClearHTML(chaohtml);
                }

                //取得详细描述
                HtmlElement container = null;
                // The description is the full inner HTML of the element found by the
                // "text_content" attribute, markup included.
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr, "div",
                    "text_content", ref container))
                {
                    data.Content = container.HTML;
                }

                //图片
                if (container != null)
                {
                    // Pictures come only from inside that description element, and only images
                    // whose HTML contains "hualongxiang" are kept.
                    foreach (HtmlElement element in container.GetElementsByTagName("img"))
                    {
                        if (FFHelper.ContainsString(element.HTML, "hualongxiang"))//过滤非本站图片
                            data.AddPictureByHouseImage(PerDataExtracter.ParseHouseImageByImageHtmlElement(element));
                    }
                }
            }
        }
    }
}
