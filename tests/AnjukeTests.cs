/*
 * Tests how AnjukeSpiderForBrowser.SetData works out a page's kind and its sale or rent type from
 * the URL and crumb bar, then fills the HouseData fields from hand-built HTML. Logged captures
 * Trace output around one action, so a test can check which error was reported. Crumb builds a
 * three-link crumb bar under a chosen CSS class, and Set runs SetData on a new object. ShopPage
 * and OfficePage each supply one layout for both the sale and the rent case. Only the crumb and
 * the price markup change between those two cases.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using HouseClient;
using HouseClient.WebInfoExtracter.Website;
using Xunit;

namespace wex_Other1.Tests
{
    /// <summary>
    /// Anjuke pages through the host's path, AnjukeSpiderForBrowser.SetData. Each page's kind comes
    /// from its crumb links (a different crumb layout in each test); the last link matches nothing,
    /// so the links are scanned from the end.
    /// </summary>
    public class AnjukeTests
    {
        /// <summary>
        /// Collects every Trace write into Text, so the messages can be searched after the action.
        /// WriteLine adds a line break and Write does not.
        /// </summary>
        private sealed class Log : TraceListener
        {
            public readonly StringBuilder Text = new StringBuilder();

            public override void Write(string message)
            {
                Text.Append(message);
            }

            public override void WriteLine(string message)
            {
                Text.AppendLine(message);
            }
        }

        /// <summary>
        /// Returns all text traced while the action ran. The finally removes the listener even if
        /// the action throws, so later tests don't keep writing into it. Trace.Listeners is shared
        /// process-wide, so traces from any other code running at that moment land here too.
        /// </summary>
        private static string Logged(Action action)
        {
            Log log = new Log();
            Trace.Listeners.Add(log);
            try
            {
                action();
            }
            finally
            {
                Trace.Listeners.Remove(log);
            }
            return log.Text.ToString();
        }

        /// <summary>
        /// The middle link carries the kind label. For example, Crumb("crumb", "新房") gives the
        /// links 首页, 新房 and 思明. The trailing district link matches no kind.
        /// </summary>
        private static string Crumb(string cssClass, string link)
        {
            return "<div class=\"" + cssClass + "\"><a>首页</a><a>" + link + "</a><a>思明</a></div>";
        }

        /// <summary>
        /// A new object for every page keeps fields from an earlier page out of the one under test.
        /// </summary>
        private static AnjukeSpiderForBrowser Set(string url, string html)
        {
            AnjukeSpiderForBrowser data = new AnjukeSpiderForBrowser();
            data.SetData(url, html);
            return data;
        }

        [Fact]
        public void UnknownPageAndPagesWithoutParserAreLogged()
        {
            // These preset values show that an unrecognised page leaves the existing fields as
            // they were.
            AnjukeSpiderForBrowser data = new AnjukeSpiderForBrowser { DataType = HouseDataType.Sell, SubType = HouseDataSubType.Shop, Title = "旧" };
            // A loupan URL with a 新房 crumb maps to no known kind, so the only effect is the logged
            // error that carries the URL.
            string log = Logged(() => data.SetData("http://xm.anjuke.com/loupan/1", Crumb("crumb", "新房")));
            Assert.Contains("TryAdapterBrowserContext error,url:http://xm.anjuke.com/loupan/1", log);
            Assert.Equal(HouseDataType.Sell, data.DataType);
            Assert.Equal(HouseDataSubType.Shop, data.SubType);
            Assert.Equal("旧", data.Title);

            data = new AnjukeSpiderForBrowser { DataType = HouseDataType.Sell, SubType = HouseDataSubType.Shop };
            // The rent page is recognised even though rent template 1 has no parser. Type,
            // sub-type and rent type are still set, and they overwrite the Sell/Shop preset.
            log = Logged(() => data.SetData("http://xm.zu.anjuke.com/fangyuan/1", Crumb("crumb", "厦门租房")));
            Assert.Contains("rent template 1 has no parser", log);
            Assert.Equal(HouseDataType.Rent, data.DataType);
            Assert.Equal(HouseDataSubType.House, data.SubType);
            Assert.Equal(RentType.Person, data.RentData.RentType);

            // The stylesheet dated 20150105 makes this sell template 2, which has no parser. The
            // test expects an empty Title, so the h3 is never read.
            log = Logged(() => data = Set("http://xm.anjuke.com/prop/view/1", Crumb("crumb", "厦门二手房")
                + "<link href=\"http://pages.anjukestatic.com/res/20150105/b/Ershou_Web_Property_View.css\"><h3 class=\"fl\">三房</h3>"));
            Assert.Contains("sell template 2 has no parser", log);
            Assert.Equal(HouseDataType.Sell, data.DataType);
            Assert.Equal("", data.Title);
        }

        [Fact]
        public void TemplateNumbers()
        {
            // Fills in the two parts that the template number is judged from: the date folder and
            // the stylesheet file name.
            const string Css = "<link href=\"http://pages.anjukestatic.com/res/{0}/b/{1}.css\">";
            // For rent, the same file name gives template 2 under the newer date folder and
            // template 1 under 20142514.
            Assert.Equal(2, AnjukeSpiderForBrowser.GetHouseRentTemplateNO(string.Format(Css, 20150105, "Zufang_Web_Rent_Yep_View")));
            Assert.Equal(1, AnjukeSpiderForBrowser.GetHouseRentTemplateNO(string.Format(Css, 20142514, "Zufang_Web_Rent_Yep_View")));
            Assert.Equal(2, AnjukeSpiderForBrowser.GetHouseSellTemplateNO(string.Format(Css, 20150105, "Ershou_Web_Property_View")));
            // Not above 20142514, so the fixed stylesheet marker decides.
            Assert.Equal(2, AnjukeSpiderForBrowser.GetHouseSellTemplateNO(string.Format(Css, 20142514, "Ershou_Web_Property_View")));
            // An older date with a different file name gives sell template 1.
            Assert.Equal(1, AnjukeSpiderForBrowser.GetHouseSellTemplateNO(string.Format(Css, 20142513, "View_Property_ViewPropSale")));
        }

        [Fact]
        public void HouseSaleTemplate1()
        {
            // In a five-link crumb bar, the test expects the third to fifth links (思明, 莲花, 莲花五村)
            // as Wymc, CommName and AreaName. The values are read as follows: 150万 gives 150, 89平米
            // gives 89, 3室2厅1卫 gives 3/2/1, 6/18 gives floor 6 of 18, and 2005年 gives 2005. The
            // address loses its (地图) mark.
            AnjukeSpiderForBrowser d = Set("http://xm.anjuke.com/prop/view/1",
                "<div class=\"p_1180 p_crumbs\"><a>厦门</a><a>厦门二手房</a><a>思明</a><a>莲花</a><a>莲花五村</a></div>"
                + "<h3 class=\"fl\"> 莲花三房 </h3><div class=\"prop_infor\"><dl><dt>售价</dt><dd>150万</dd><dt>面积</dt><dd>89平米</dd>"
                + "<dt>房型</dt><dd>3室2厅1卫</dd><dt>楼层</dt><dd>6/18</dd><dt>装修</dt><dd>精装修</dd><dt>朝向</dt><dd>南北</dd>"
                + "<dt>建筑年代</dt><dd>2005年</dd><dt>地址</dt><dd>莲花路1号(地图)</dd></dl></div>"
                + "<div class=\"pro_detail\"><p>满五唯一</p><p>房源编号123</p><div class=\"text-mute extra-info\">更新于今天</div></div>"
                + "<span id=\"broker_true_name\">黄六</span><div class=\"broker_icon broker_tel dark_grey\"> 138 0000 0000 </div>"
                + "<div class=\"picCon\"><img data-src=\"http://pic1.ajkimg.com/a/600x450.jpg\"><img data-src=\"http://pic1.ajkimg.com/a/100x75.jpg\"></div>"
                + "<div class=\"picCon\"><img data-src=\"http://pic1.ajkimg.com/b/600x450.jpg\"></div>");
            Assert.Equal(HouseDataType.Sell, d.DataType);
            Assert.Equal(HouseDataSubType.House, d.SubType);
            Assert.Equal("莲花三房", d.Title);
            Assert.Equal("思明", d.Wymc);
            Assert.Equal("莲花", d.CommName);
            Assert.Equal("莲花五村", d.AreaName);
            Assert.Equal(150f, d.Price);
            Assert.Equal(89f, d.BuildArea);
            Assert.Equal(3, d.HouseType.Room);
            Assert.Equal(2, d.HouseType.Hall);
            Assert.Equal(1, d.HouseType.Toilet);
            Assert.Equal(6, d.HouseFloor.ProFloor);
            Assert.Equal(18, d.HouseFloor.FloorNum);
            Assert.Equal("精装修", d.FitmentType);
            Assert.Equal("南北", d.HouseOri);
            Assert.Equal(2005, d.HouseAge);
            Assert.Equal("莲花路1号", d.Address);
            // Content keeps the pro_detail div with its first paragraph. The listing-number text
            // and the extra-info div are emptied out.
            Assert.Equal("<div class=\"pro_detail\"><p>满五唯一</p><p></p></div>", d.Content);
            Assert.Equal("黄六", d.CustomerData.Customer);
            // The surrounding spaces are trimmed, and the inner spaces are kept.
            Assert.Equal("138 0000 0000", d.CustomerData.CustomerTel);
            // Only the 600x450 picture of the first picCon is a photo, and the 100x75 thumbnail is
            // dropped. The second picCon is read as the floor plan.
            Assert.Equal("http://pic1.ajkimg.com/a/600x450.jpg", d.Images.Single().Image);
            Assert.Equal("http://pic1.ajkimg.com/b/600x450.jpg", d.HouseTypeImages.Single().Image);

            // a crumb bar of two links sets no place, and the rest is still read
            d = Set("http://xm.anjuke.com/prop/view/1", "<div class=\"p_1180 p_crumbs\"><a>厦门</a><a>厦门二手房</a></div><h3 class=\"fl\">三房</h3>");
            Assert.Equal("三房", d.Title);
            Assert.Equal("", d.Wymc);
        }

        /// <summary>
        /// The address item reads [district&amp;nbsp;area]&amp;nbsp;street(地图). The test expects it
        /// split into Wymc, CommName and Address, with the 靠近 text appended to Address after a
        /// space.
        /// </summary>
        private static string ShopPage(string crumb, string price)
        {
            return crumb + "<h1 class=\"office-title\">旺铺</h1><div class=\"office-top-left-right\"><ul>" + price
                + "<li>面积：120平米</li><li>地址：[思明&nbsp;莲花]&nbsp;莲花路1号(地图)</li><li>物业：莲花广场</li><li>靠近：地铁口</li></ul></div>"
                + "<div class=\"office-top-right\"><div class=\"broker-name\">张三</div><div class=\"phone\">13800000000</div></div>"
                + "<ul><li>物业配套：水，电</li></ul><div class=\"pandect\">临街</div><div class=\"big house-images\"><img src=\"/p/1.jpg\"></div>";
        }

        [Fact]
        public void Shop()
        {
            // A "crumb crumb2" class with 商铺出售 gives a shop sale. The value 120万 gives 120. The
            // relative /p/1.jpg is resolved against the page host.
            AnjukeSpiderForBrowser d = Set("http://xm.sp.anjuke.com/shou/1", ShopPage(Crumb("crumb crumb2", "商铺出售"), "<li>售价：120万</li>"));
            Assert.Equal(HouseDataType.Sell, d.DataType);
            Assert.Equal(HouseDataSubType.Shop, d.SubType);
            Assert.Equal("旺铺", d.Title);
            Assert.Equal(120f, d.Price);
            Assert.Equal(120f, d.BuildArea);
            Assert.Equal("思明", d.Wymc);
            Assert.Equal("莲花", d.CommName);
            Assert.Equal("莲花路1号 地铁口", d.Address);
            Assert.Equal("莲花广场", d.AreaName);
            Assert.Equal("张三", d.CustomerData.Customer);
            Assert.Equal("13800000000", d.CustomerData.CustomerTel);
            // The 物业配套 list is split at the Chinese comma into separate HouseHave items.
            Assert.Equal(new[] { "水", "电" }, d.RentData.HouseHave);
            Assert.Equal("<div class=\"pandect\">临街</div>", d.Content);
            Assert.Equal("http://xm.sp.anjuke.com/p/1.jpg", d.Images.Single().Image);

            // A propNav crumb with 商铺出租 gives a shop rent. The price comes from the numbers span,
            // so 8000元/月 gives 8000.
            d = Set("http://xm.sp.anjuke.com/zu/1", ShopPage(Crumb("propNav", "商铺出租"), "<li><span class=\"numbers numfont\">8000</span>元/月</li>"));
            Assert.Equal(HouseDataType.Rent, d.DataType);
            Assert.Equal(HouseDataSubType.Shop, d.SubType);
            Assert.Equal(8000f, d.Price);
        }

        /// <summary>
        /// The address ends in a full-width （地图）. Extra rows carry the property fee, grade and
        /// completion year, and a house-info table carries the property company.
        /// </summary>
        private static string OfficePage(string crumb, string price)
        {
            return crumb + "<h1 class=\"office-title\">开利中心</h1><div class=\"office-top-left-right\"><ul>" + price
                + "<li>面积：200平米</li><li>地址：[雨花&nbsp;环湖东路]&nbsp;开利路1号（地图）</li><li><span>楼盘：开利中心</span></li>"
                + "<li>物业费：5元/平米·月</li><li>类型：甲级</li><li>竣工：2008年</li></ul></div><div class=\"office-top-right\">"
                + "<div class=\"broker-name\">李四</div><div class=\"phone\">13900000000</div></div>"
                + "<table class=\"house-info\"><tr><th>物业公司：</th><td>嘉运物业</td></tr></table><div class=\"house-photo\"></div>"
                + "<div class=\"pandect\">景观好</div><div class=\"house-images\"><img src=\"/o/1.jpg\"></div>";
        }

        [Fact]
        public void Office()
        {
            // A 写字楼出售 crumb gives an office sale. The value 18000元/平米 is kept per square metre as
            // 18000, the fee 5元/平米·月 gives 5, and 竣工 2008年 gives HouseAge 2008.
            AnjukeSpiderForBrowser d = Set("http://cs.xzl.anjuke.com/shou/1", OfficePage(Crumb("viewprop_top_crumbs", "写字楼出售"), "<li>售价：18000元/平米</li>"));
            Assert.Equal(HouseDataType.Sell, d.DataType);
            Assert.Equal(HouseDataSubType.Offic, d.SubType);
            Assert.Equal("开利中心", d.Title);
            Assert.Equal(18000f, d.Price);
            Assert.Equal(200f, d.BuildArea);
            Assert.Equal("雨花", d.Wymc);
            Assert.Equal("环湖东路", d.CommName);
            Assert.Equal("开利路1号", d.Address);
            Assert.Equal("开利中心", d.AreaName);
            Assert.Equal("李四", d.CustomerData.Customer);
            Assert.Equal("13900000000", d.CustomerData.CustomerTel);
            Assert.Equal(5f, d.PropFee);
            Assert.Equal("嘉运物业", d.PropCompany);
            Assert.Equal("甲级", d.OfficeData.PropertyGrade);
            Assert.Equal(2008, d.HouseAge);
            Assert.Equal("<div class=\"pandect\">景观好</div>", d.Content);
            Assert.Equal("http://cs.xzl.anjuke.com/o/1.jpg", d.Images.Single().Image);

            // a map label in square brackets, as in the sample layout
            d = Set("http://cs.xzl.anjuke.com/zu/1", OfficePage(Crumb("crumb", "写字楼出租"), "<li><em class=\"price_new_sma\">4元/平米/天</em></li>").Replace("（地图）", "[地图]"));
            Assert.Equal(HouseDataType.Rent, d.DataType);
            Assert.Equal(HouseDataSubType.Offic, d.SubType);
            // The rent price inside the em, 4元/平米/天, is read as 4, and the address still loses the
            // bracketed map label.
            Assert.Equal(4f, d.Price);
            Assert.Equal("开利路1号", d.Address);
        }
    }
}
