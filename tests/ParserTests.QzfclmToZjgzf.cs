/*
 * Tests each page parser through its browser-side static GetData. Each parser test gives
 * Pages.Parse the parser, a listing URL and a small hand-built page, then checks the HouseData
 * that comes back. The checks cover type, price, area, layout, floor, district, community,
 * contact, facilities, description and pictures. Layout, Floor and Join turn nested or list values
 * into one string, so a single Assert.Equal checks each one. Capture and CapturePosition check how
 * GetCapturePostion moves a starting point of (5,5) for images of different sizes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using HouseClient;
using HouseClient.WebInfoExtracter;
using HouseClient.WebInfoExtracter.Website;
using Xunit;

namespace wex_Other1.Tests
{
    /// <summary>
    /// Page parsers Qzfclm to Zjgzf through their static GetData on a browser context, so the
    /// browser-only fields are read too; and HouseData's capture position.
    /// </summary>
    public partial class ParserTests
    {
        /// <summary>
        /// Joins room, hall and toilet counts with hyphens, so a page's "3室2厅1卫" is expected as
        /// "3-2-1".
        /// </summary>
        private static string Layout(HouseData d)
        {
            return d.HouseType.Room + "-" + d.HouseType.Hall + "-" + d.HouseType.Toilet;
        }

        /// <summary>
        /// Writes the current floor first and the total second, whatever order the page uses;
        /// Qzfclm's "18层在6层" is expected as "6/18".
        /// </summary>
        private static string Floor(HouseData d)
        {
            return d.HouseFloor.ProFloor + "/" + d.HouseFloor.FloorNum;
        }

        /// <summary>
        /// Joins the Image values with single spaces in list order, so a test checks both count and
        /// order; an empty list gives "".
        /// </summary>
        private static string Join(IEnumerable<HouseImage> images)
        {
            return string.Join(" ", images.Select(i => i.Image));
        }

        [Fact]
        public void Qzfclm()
        {
            // Each field here sits in a "label：value" cell. The title is the part of the page
            // title before the hyphen. The phone comes from the mobile cell because the phone cell
            // is empty. Orientation is read from the bold tag after its label. The fitment text
            // stops before the trailing div.
            HouseData d = Pages.Parse(QzfclmSpiderForBrowser.GetData, "http://www.qzfclm.com/cs/1.html",
                "<title>三室出售-泉州</title><table><tr><td>出售价格：85万</td><td>付款方式：一次</td></tr>"
                + "<tr><td>房屋户型：3室2厅1卫</td><td>房屋面积：120平米</td></tr><tr><td>详细地址：丰泽街1号</td></tr>"
                + "<tr><td>联系人：李四</td></tr><tr><td>联系电话：</td></tr><tr><td>手机号码：13900000000</td></tr></table>"
                + "→ 详细信息<table><tr><td>楼层：18层在6层</td><td>朝向<b>南</b></td></tr><tr><td>装修程度：精装<div></div></td></tr>"
                + "<tr><td>基础设施：水,电</td></tr><tr><td>设备情况：床,空调</td></tr></table>");
            Assert.Equal(HouseDataType.Sell, d.DataType);
            Assert.Equal("三室出售", d.Title);
            Assert.Equal(85f, d.Price);
            Assert.Equal(120f, d.BuildArea);
            Assert.Equal("3-2-1", Layout(d));
            Assert.Equal("丰泽街1号", d.Address);
            Assert.Equal("李四", d.CustomerData.Customer);
            Assert.Equal("13900000000", d.CustomerData.CustomerTel);
            Assert.Equal("6/18", Floor(d));
            Assert.Equal("精装", d.FitmentType);
            Assert.Equal("南", d.HouseOri);
            // Items from the infrastructure and equipment cells are split on commas and kept in
            // page order, infrastructure first.
            Assert.Equal(new[] { "水", "电", "床", "空调" }, d.RentData.HouseHave);
        }

        [Fact]
        public void Sf0797()
        {
            // The district is the third breadcrumb link. The full-width bracketed suffix is cut
            // from the community name. "85.5M²" keeps its decimals. "5(18)" puts the total floor
            // in brackets.
            HouseData d = Pages.Parse(Sf0797SpiderForBrowser.GetData, "http://www.wlmqf.com/show.asp?id=1",
                "<div class=\"g breadcrumb\"><a>首页</a><a>二手房</a><a>天山区</a></div><div class=\"appraise\">两室出售</div>"
                + "<div class=\"housemain\"><ul><li>总价：60万</li><li>面积：85.5M²</li><li>户型：2室1厅1卫</li><li>楼层：5(18)</li>"
                + "<li>小区所属：幸福小区（天山）</li><li>地址：光明路1号</li><li>房龄：2005</li><li>朝向：南</li><li>装修情况：简装</li>"
                + "<li>配套设施：<span>水 电</span></li></ul></div><div class=\"block\"></div>"
                + "<div class='contact-info'><div class=\"arial\">咨询电话:0991-1234567</div><span>联系人:王五</span><div class=\"clear\"></div></div>"
                + "<div class=\"explain\"><p>采光好</p><img src=\"http://img.wlmqf.com/1.jpg\"></div>");
            Assert.Equal(HouseDataType.Sell, d.DataType);
            Assert.Equal("两室出售", d.Title);
            Assert.Equal(60f, d.Price);
            Assert.Equal(85.5f, d.BuildArea);
            Assert.Equal("2-1-1", Layout(d));
            Assert.Equal("5/18", Floor(d));
            Assert.Equal("天山区", d.Wymc);
            Assert.Equal("幸福小区", d.AreaName);
            Assert.Equal("光明路1号", d.Address);
            Assert.Equal("0991-1234567", d.CustomerData.CustomerTel);
            Assert.Equal("王五", d.CustomerData.Customer);
            // The build year is stored as written, so 2005 stays 2005 and is not turned into an
            // age.
            Assert.Equal(2005, d.HouseAge);
            Assert.Equal("南", d.HouseOri);
            Assert.Equal("简装", d.FitmentType);
            Assert.Equal(new[] { "水", "电" }, d.RentData.HouseHave);
            // The description keeps the paragraph markup but leaves out the picture, which is read
            // into Images instead.
            Assert.Equal("<p>采光好</p>", d.Content);
            Assert.Equal("http://img.wlmqf.com/1.jpg", Join(d.Images));
        }

        [Fact]
        public void Srtong()
        {
            // The contact name is the text before the phone label in the right-hand box. The
            // district comes from the separate menu list. The bracketed note after the community
            // name and the trailing word after the address are cut off.
            HouseData d = Pages.Parse(SrtongSpiderForBrowser.GetData, "http://esf.srtong.com/sale/1.html",
                "<div class=\"houseview\"><div class=\"t\">三室两厅</div><ul><li>总价：70万</li><li>建筑面积：110平米</li>"
                + "<li><span>户型：3室2厅1卫</span></li><li>楼层：6/18</li><li>小区：阳光小区（详情 相册）</li><li>地址：沈河路1号 地图</li>"
                + "<li>年代：2008年</li><li>装修：精装</li></ul><div class=\"houseright\">赵六 联系电话：<span>13700000000</span></div></div>"
                + "<div class=\"menu\"><ul><li>地区：沈河区</li></ul></div>"
                + "<div class=\"houseviewpic\">房屋说明：好<img src=\"/UploadFile/1.jpg\"><img src=\"/images/logo.gif\"></div>");
            Assert.Equal(HouseDataType.Sell, d.DataType);
            Assert.Equal("三室两厅", d.Title);
            Assert.Equal(70f, d.Price);
            Assert.Equal(110f, d.BuildArea);
            Assert.Equal("3-2-1", Layout(d));
            Assert.Equal("6/18", Floor(d));
            Assert.Equal("沈河区", d.Wymc);
            Assert.Equal("阳光小区", d.AreaName);
            Assert.Equal("沈河路1号", d.Address);
            Assert.Equal("13700000000", d.CustomerData.CustomerTel);
            Assert.Equal("赵六", d.CustomerData.Customer);
            Assert.Equal(2008, d.HouseAge);
            Assert.Equal("精装", d.FitmentType);
            // Unlike Sf0797, the content here is the whole description element, tags included, and
            // the pictures stay in it.
            Assert.Equal("<div class=\"houseviewpic\">房屋说明：好<img src=\"/UploadFile/1.jpg\"><img src=\"/images/logo.gif\"></div>", d.Content);
            // Only the upload-folder picture is kept, resolved against the page's host; the logo
            // under /images/ is dropped.
            Assert.Equal("http://esf.srtong.com/UploadFile/1.jpg", Join(d.Images));
        }

        [Fact]
        public void Tiboo()
        {
            // A rent page: the price unit per month is ignored, the floor is read through its font
            // tag, and the two region links give the district and then the sub-area.
            HouseData d = Pages.Parse(TibooSpiderForBrowser.GetData, "http://www.tiboo.cn/chuzu/1.html",
                "<div class=\"info_title\"><h1>两室出租</h1></div><!-- 属性 --><dl><dt>租金：1200元/月</dt><dt>面积：90平米</dt>"
                + "<dt>户型：2室1厅1卫</dt><dt>楼层：<font>5/7</font></dt><dt>区域：<a>高新</a>&nbsp;<a>科技园</a></dt>"
                + "<dt>小区名称：科技花园</dt><dt>地址：科技路2号</dt><dt>装修程度：中装</dt><dt>朝向：东</dt></dl>"
                + "<p>联系人：孙七</p><div>联系电话：<i>0791-8888</i></div><div>联系电话：<i><img src=\"http://www.tiboo.cn/tel/1.gif\"></i></div>"
                + "<div class=\"cc mt10 f14 info_content\">近地铁</div><div class=\"infoPhoto\"><img src=\"/p/1.jpg\"><img src=\"/p/2.jpg\" alt=\"户型图\"></div>");
            Assert.Equal(HouseDataType.Rent, d.DataType);
            Assert.Equal("两室出租", d.Title);
            Assert.Equal(1200f, d.Price);
            Assert.Equal(90f, d.BuildArea);
            Assert.Equal("2-1-1", Layout(d));
            Assert.Equal("5/7", Floor(d));
            Assert.Equal("高新", d.Wymc);
            Assert.Equal("科技园", d.CommName);
            Assert.Equal("科技花园", d.AreaName);
            Assert.Equal("科技路2号", d.Address);
            Assert.Equal("孙七", d.CustomerData.Customer);
            // The phone label appears twice. The text phone fills CustomerTel and the image
            // phone's source is recorded in CustomerTelImgUrl.
            Assert.Equal("0791-8888", d.CustomerData.CustomerTel);
            Assert.Contains("http://www.tiboo.cn/tel/1.gif", d.CustomerData.CustomerTelImgUrl);
            Assert.Equal("中装", d.FitmentType);
            Assert.Equal("东", d.HouseOri);
            Assert.Equal("<div class=\"cc mt10 f14 info_content\">近地铁</div>", d.Content);
            // The picture with alt "户型图" goes to HouseTypeImages and the other to Images; both
            // keep their relative paths as written.
            Assert.Equal("/p/1.jpg", Join(d.Images));
            Assert.Equal("/p/2.jpg", Join(d.HouseTypeImages));
        }

        [Fact]
        public void Wj()
        {
            // Labels and values sit in neighbouring cells, and the rent value is wrapped in
            // brackets.
            HouseData d = Pages.Parse(WjSpiderForBrowser.GetData, "http://www.wjfdc.com/rent/1.html",
                "基本信息<table><tr><td>租金:</td><td>(1500)</td></tr><tr><td>面积:</td><td>90平米</td></tr>"
                + "<tr><td>户型:</td><td>2室1厅1卫</td></tr><tr><td>楼层:</td><td>3/6</td></tr><tr><td>区域:</td><td>松陵</td></tr>"
                + "<tr><td>物业名称:</td><td>鲈乡小区</td></tr><tr><td>联系人:</td><td>周八</td></tr><tr><td>联系手机:</td><td>13912345678</td></tr>"
                + "<tr><td>装修程度:</td><td>精装</td></tr><tr><td>朝向:</td><td>南</td></tr></table> </div>"
                + "<table><tr><td>基础设施:水，电，煤气</td><td>其它设施:宽带，电视机</td></tr>"
                + "<tr><td>备注</td><td>南北通透，拎包入住，交通便利</td></tr></table>");
            Assert.Equal(HouseDataType.Rent, d.DataType);
            Assert.Equal(1500f, d.Price);
            Assert.Equal(90f, d.BuildArea);
            Assert.Equal("2-1-1", Layout(d));
            Assert.Equal("3/6", Floor(d));
            // The district is a fixed name that is not on the page; the page's region cell goes to
            // CommName instead.
            Assert.Equal("吴江", d.Wymc);
            Assert.Equal("松陵", d.CommName);
            Assert.Equal("鲈乡小区", d.AreaName);
            // The page has no title text, so the title is expected to be the community name.
            Assert.Equal("鲈乡小区", d.Title);
            Assert.Equal("周八", d.CustomerData.Customer);
            Assert.Equal("13912345678", d.CustomerData.CustomerTel);
            Assert.Equal("精装", d.FitmentType);
            Assert.Equal("南", d.HouseOri);
            // Items from both facility cells, split on full-width commas, come in page order:
            // three from the first cell, then two from the second.
            Assert.Equal(new[] { "水", "电", "煤气", "宽带", "电视机" }, d.RentData.HouseHave);
            Assert.Equal("南北通透，拎包入住，交通便利", d.Content);
        }

        [Fact]
        public void Wzfc()
        {
            // The layout label has no colon, and several values sit in the cell after their label.
            // Both the rent and the build year are 2000 here, so each is read from its own label.
            HouseData d = Pages.Parse(WzfcSpiderForBrowser.GetData, "http://www.wzfc.com/rent/1.html",
                "<div class=\"column2 c24_14 alpha omega\"><table><tr><td>租金：2000元/月</td><td>面积：100㎡</td></tr>"
                + "<tr><td>户型</td><td>3室2厅1卫</td><td>楼层：</td><td>4/6</td></tr><tr><td>区域：</td><td>鹿城</td></tr>"
                + "<tr><td>物业名称：</td><td>府东小区</td><td>地址：</td><td>府东路3号</td></tr>"
                + "<tr><td>年代：</td><td>2000</td><td>朝向：</td><td>南</td></tr></table>周边配套:</div>"
                + "<div class=\"HouseDetailmobile\">13600000000<a href=\"#\">吴九</a></div>"
                + "<span id=\"ctl00_Main_RadioButtonList1\"><input id=\"r0\" type=\"radio\" checked=\"checked\"><label for=\"r0\">精装</label></span>"
                + "<span id=\"ctl00_Main_CheckBoxList1\"><input id=\"c0\" type=\"checkbox\" checked=\"checked\"><label for=\"c0\">空调</label>"
                + "<input id=\"c1\" type=\"checkbox\"><label for=\"c1\">冰箱</label></span>"
                + "<div class=\"TextBlock\">临江</div><div class=\"column2 c24_2 alpha omega\"><img src=\"/img/1.jpg\"></div>");
            Assert.Equal(HouseDataType.Rent, d.DataType);
            Assert.Equal(2000f, d.Price);
            Assert.Equal(100f, d.BuildArea);
            Assert.Equal("3-2-1", Layout(d));
            Assert.Equal("4/6", Floor(d));
            Assert.Equal("鹿城", d.Wymc);
            Assert.Equal("府东小区", d.AreaName);
            // The title again falls back to the community name.
            Assert.Equal("府东小区", d.Title);
            Assert.Equal("府东路3号", d.Address);
            // The phone is the text before the link in the mobile box, and the contact name is the
            // link text.
            Assert.Equal("13600000000", d.CustomerData.CustomerTel);
            Assert.Equal("吴九", d.CustomerData.Customer);
            Assert.Equal(2000, d.HouseAge);
            Assert.Equal("南", d.HouseOri);
            Assert.Equal("精装", d.FitmentType);
            // Fitment and facilities come from form controls: the checked radio's label gives the
            // fitment, and only checked checkboxes count, so the unchecked second item is left
            // out.
            Assert.Equal(new[] { "空调" }, d.RentData.HouseHave);
            Assert.Equal("临江", d.Content);
            Assert.Equal("http://www.wzfc.com/img/1.jpg", Join(d.Images));
        }

        [Fact]
        public void Xjfc()
        {
            // The price is read through a span, and the bracketed note after the community name is
            // dropped.
            HouseData d = Pages.Parse(XjfcSpiderForBrowser.GetData, "http://www.xjfc.net/house/1.html",
                "<div class=\"fwTit\">红山二手房</div><table class=\"fwTable\"><tr><td><span>总价：45万</span></td><td>面积：88平米</td></tr>"
                + "<tr><td>户型：2室2厅1卫</td><td>楼层：3/5</td></tr><tr><td>区域：天山</td><td>小区：红山小区(详情)</td><td>路段：红山路</td></tr>"
                + "<tr><td>装修：精装修</td><td>朝向：南北</td><td>年代：2003</td><td>配套设施：水,电</td></tr></table>"
                + "<div class=\"fwInfo\"><center>郑十</center><p>电话 :13500000000</p><div class=\"clear\"></div></div>"
                + "<div class=\"pd10 tar\"><img src=\"/up/1.jpg\"></div>");
            Assert.Equal(HouseDataType.Sell, d.DataType);
            Assert.Equal("红山二手房", d.Title);
            Assert.Equal(45f, d.Price);
            Assert.Equal(88f, d.BuildArea);
            Assert.Equal("2-2-1", Layout(d));
            Assert.Equal("3/5", Floor(d));
            Assert.Equal("天山", d.Wymc);
            Assert.Equal("红山小区", d.AreaName);
            // The address comes from the road-section cell, since the page has no address label.
            Assert.Equal("红山路", d.Address);
            Assert.Equal("郑十", d.CustomerData.Customer);
            // The phone label has a space before its colon.
            Assert.Equal("13500000000", d.CustomerData.CustomerTel);
            Assert.Equal("精", d.FitmentType);
            Assert.Equal("南北", d.HouseOri);
            Assert.Equal(2003, d.HouseAge);
            Assert.Equal(new[] { "水", "电" }, d.RentData.HouseHave);
            Assert.Equal("http://www.xjfc.net/up/1.jpg", Join(d.Images));
        }

        [Fact]
        public void Ycesfw()
        {
            // The region cell holds three space-separated names. The second is expected as the
            // district and the third as CommName; the first is not used.
            HouseData d = Pages.Parse(YcesfwSpiderForBrowser.GetData, "http://www.ycesfw.cn/rent/1.htm",
                "<span class=\"lbtsbt\">两室出租</span><table class=\"xq_td\"><tr><td>租金：800元/月</td><td>面积：70M²</td></tr>"
                + "<tr><td>户型：</td><td>2室1厅1卫</td><td>楼层：</td><td>2/6</td></tr>"
                + "<tr><td>区域：</td><td><span>宜昌 西陵 东山</span></td><td>小区名称：</td><td>东山小区</td></tr>"
                + "<tr><td>地址：</td><td>东山大道5号</td></tr></table><a href=\"tel.aspx?sjhm=13300000000\">电话</a>"
                + "<ul class=\"InfoUl\"><li><span>房龄：2004年</span></li><li><span>朝向：南</span></li><li><span>装修情况：简装</span></li>"
                + "<li>配套设施：<span>水</span><span>电</span></li></ul><div class=\"cb\"></div>"
                + "<div class=\"lbHouseMemo\">安静</div><ul class=\"PhotoUl\"><li><img src=\"/pic/1.jpg\"></li></ul>");
            Assert.Equal(HouseDataType.Rent, d.DataType);
            Assert.Equal("两室出租", d.Title);
            Assert.Equal(800f, d.Price);
            Assert.Equal(70f, d.BuildArea);
            Assert.Equal("2-1-1", Layout(d));
            Assert.Equal("2/6", Floor(d));
            Assert.Equal("西陵", d.Wymc);
            Assert.Equal("东山", d.CommName);
            Assert.Equal("东山小区", d.AreaName);
            Assert.Equal("东山大道5号", d.Address);
            // The phone is taken from the query value of the tel link, not from visible text.
            Assert.Equal("13300000000", d.CustomerData.CustomerTel);
            // With no contact name on the page, the customer is the fixed text "未公开".
            Assert.Equal("未公开", d.CustomerData.Customer);
            Assert.Equal(2004, d.HouseAge);
            Assert.Equal("南", d.HouseOri);
            Assert.Equal("简装", d.FitmentType);
            // Each facility sits in its own span, unlike the delimited lists on other pages.
            Assert.Equal(new[] { "水", "电" }, d.RentData.HouseHave);
            Assert.Equal("<div class=\"lbHouseMemo\">安静</div>", d.Content);
            Assert.Equal("http://www.ycesfw.cn/pic/1.jpg", Join(d.Images));
        }

        [Fact]
        public void Yes888()
        {
            // Kept as a constant so the second parse can run on the same page with one change.
            const string Page = "<div class=\"img_nav\"></div><span style=\"font-weight:bold\">三室出售</span><table><tr><td>总价：90万</td><td>面积：130㎡</td>"
                + "<td>房型:3室2厅2卫</td></tr><tr><td>房屋区域：</td><td>城东</td><td>路段：</td><td>东风路</td><td>房屋地址：</td><td>东风路8号</td></tr>"
                + "<tr><td><span> 联系人：钱二</span></td><td>楼层：7/11</td><td>装修：豪装</td><td>年份：2010</td><td>朝向：</td><td>东南</td></tr>"
                + "<tr><td>房屋卖点:</td><td>临街(联系我时，请说是在YES88看到，谢谢。)</td></tr></table>"
                + "<div>联系电话：<img src=\"/tel/1.gif\"></div><img onload=\"initimg(this)\" src=\"/photo/1.jpg\"><img src=\"/logo.gif\">";
            HouseData d = Pages.Parse(Yes888SpiderForBrowser.GetData, "http://www.yes888.com/sale/1.html", Page);
            Assert.Equal(HouseDataType.Sell, d.DataType);
            Assert.Equal("三室出售", d.Title);
            Assert.Equal(90f, d.Price);
            Assert.Equal(130f, d.BuildArea);
            Assert.Equal("3-2-2", Layout(d));
            Assert.Equal("城东", d.Wymc);
            Assert.Equal("东风路", d.AreaName);
            Assert.Equal("东风路8号", d.Address);
            Assert.Equal("钱二", d.CustomerData.Customer);
            // The phone appears only as an image; its root-relative source is resolved against the
            // page's host.
            Assert.Equal("http://www.yes888.com/tel/1.gif", d.CustomerData.CustomerTelImgUrl);
            Assert.Equal("7/11", Floor(d));
            Assert.Equal("豪装", d.FitmentType);
            Assert.Equal(2010, d.HouseAge);
            Assert.Equal("东南", d.HouseOri);
            // The bracketed notice after the selling point is cut off, leaving only the point
            // itself.
            Assert.Equal("临街", d.Content);
            // Only the picture with the initimg onload handler is taken; the logo image after it
            // is not.
            Assert.Equal("http://www.yes888.com/photo/1.jpg", Join(d.Images));
            // without the img_nav marker the whole page is read
            d = Pages.Parse(Yes888SpiderForBrowser.GetData, "http://www.yes888.com/sale/1.html", Page.Replace("\"img_nav\"", ""));
            // Only the title and price are checked on this second parse.
            Assert.Equal("三室出售", d.Title);
            Assert.Equal(90f, d.Price);
        }

        [Fact]
        public void Yichun0795w()
        {
            // The sub-area label 地段 gives CommName, and the community label gives AreaName.
            HouseData d = Pages.Parse(Yichun0795wSpiderForBrowser.GetData, "http://www.yichun0795.com/house/chuzhu_1.html",
                "<h3>两室出租</h3><div class=\"position\"></div><table><tr><td>租金：600元/月</td><td>面积：80平米</td>"
                + "<td>房型：2室1厅1卫</td><td>楼层：3/7</td></tr><tr><td>区域：袁州</td><td>地段：秀江</td><td>小区：秀江花园</td>"
                + "<td>地址：秀江路1号</td></tr><tr><td>房龄：2006年</td><td>朝向：南</td><td>装修：简装</td></tr></table>"
                + "<span class=\"name\">吴一</span><span class=\"tel\">13200000000</span>"
                + "<div class=\"bh\"><div class=\"bd\">干净</div></div><div class=\"bd picZS\"><img src=\"/up/1.jpg\"></div>");
            Assert.Equal(HouseDataType.Rent, d.DataType);
            Assert.Equal("两室出租", d.Title);
            Assert.Equal(600f, d.Price);
            Assert.Equal(80f, d.BuildArea);
            Assert.Equal("2-1-1", Layout(d));
            Assert.Equal("3/7", Floor(d));
            Assert.Equal("袁州", d.Wymc);
            Assert.Equal("秀江", d.CommName);
            Assert.Equal("秀江花园", d.AreaName);
            Assert.Equal("秀江路1号", d.Address);
            Assert.Equal("吴一", d.CustomerData.Customer);
            Assert.Equal("13200000000", d.CustomerData.CustomerTel);
            Assert.Equal(2006, d.HouseAge);
            Assert.Equal("南", d.HouseOri);
            Assert.Equal("简装", d.FitmentType);
            // The content is the inner description div with its tags. Pictures come from the
            // separate "bd picZS" div and are resolved to absolute URLs.
            Assert.Equal("<div class=\"bd\">干净</div>", d.Content);
            Assert.Equal("http://www.yichun0795.com/up/1.jpg", Join(d.Images));
        }

        [Fact]
        public void Yxfdc()
        {
            // Labels and values are in separate cells, and some labels contain half- and
            // full-width spaces. The phone sits in a second table after the disclaimer text.
            HouseData d = Pages.Parse(YxfdcSpiderForBrowser.GetData, "http://www.yxfdc.com/hack/1.html",
                "发布此房源的用户所在地<table><tr><td>交易价格</td><td>1000元/月</td><td>建筑面积</td><td>95㎡</td></tr>"
                + "<tr><td>户 　 型</td><td>3室2厅1卫</td><td>所在楼层</td><td>6楼</td><td>楼层总数</td><td>18楼</td></tr>"
                + "<tr><td>所在区域</td><td>宜城</td><td>小区名称</td><td>阳羡小区</td><td>物业地址</td><td>人民路9号</td></tr>"
                + "<tr><td>联 系 人</td><td>陈三</td><td>装修程度</td><td>精装修</td></tr><tr><td>补充说明</td><td>家电齐全</td></tr>"
                + "</table>免责声明：<table><tr><td>电话号码</td><td>13100000000</td></tr></table>");
            Assert.Equal(HouseDataType.Rent, d.DataType);
            Assert.Equal(1000f, d.Price);
            Assert.Equal(95f, d.BuildArea);
            Assert.Equal("3-2-1", Layout(d));
            // 楼层总数 is parsed last as a lone number and overwrites the whole floor (reported).
            Assert.Equal("18/0", Floor(d));
            Assert.Equal("宜城", d.Wymc);
            Assert.Equal("阳羡小区", d.AreaName);
            Assert.Equal("人民路9号", d.Address);
            // The title is expected to be the property address because the page gives no title.
            Assert.Equal("人民路9号", d.Title);
            Assert.Equal("陈三", d.CustomerData.Customer);
            Assert.Equal("13100000000", d.CustomerData.CustomerTel);
            Assert.Equal("精装修", d.FitmentType);
            Assert.Equal("家电齐全", d.Content);
        }

        [Fact]
        public void Yzfdc()
        {
            // Every field is a labelled span inside the info box, except the agent name and
            // facilities, which follow it.
            HouseData d = Pages.Parse(YzfdcSpiderForBrowser.GetData, "http://sec.yzfdc.cn/Person_Sale_Show.aspx?id=1",
                "<div class=\"housingInfo\"><div class=\"housingTitle\">三室出售</div><span>总价：95万</span><span>面积：110平米</span>"
                + "<span>户型：3室2厅1卫</span><span>楼层：8/18</span><span>区域：广陵</span><span>楼盘名称：东关小区</span>"
                + "<span>地址：东关街1号</span><span class=\"telNum\">13000000000</span><span>装修：精装</span><span>朝向：南</span>"
                + "<span>建筑年代：2009</span></div><div class=\"housNav\"></div><span class=\"angent\">钱五</span><span>房屋设施：水．电</span>"
                + "<div class=\"detailInfo\"><pre>好房</pre></div><div class=\"buildPhoto\"><img src=\"/p/1.jpg\"><img src=\"http://img.yzfdc.cn/2.jpg\"></div>");
            Assert.Equal(HouseDataType.Sell, d.DataType);
            Assert.Equal("三室出售", d.Title);
            Assert.Equal(95f, d.Price);
            Assert.Equal(110f, d.BuildArea);
            Assert.Equal("3-2-1", Layout(d));
            Assert.Equal("8/18", Floor(d));
            Assert.Equal("广陵", d.Wymc);
            Assert.Equal("东关小区", d.AreaName);
            Assert.Equal("东关街1号", d.Address);
            Assert.Equal("钱五", d.CustomerData.Customer);
            Assert.Equal("13000000000", d.CustomerData.CustomerTel);
            Assert.Equal("精装", d.FitmentType);
            Assert.Equal("南", d.HouseOri);
            Assert.Equal(2009, d.HouseAge);
            // Facilities are split on the full-width dot "．".
            Assert.Equal(new[] { "水", "电" }, d.RentData.HouseHave);
            Assert.Equal("<pre>好房</pre>", d.Content);
            // Relative picture paths are resolved against the page's own host, absolute ones are
            // kept, and page order is preserved.
            Assert.Equal("http://sec.yzfdc.cn/p/1.jpg http://img.yzfdc.cn/2.jpg", Join(d.Images));
        }

        [Fact]
        public void Zjgzf()
        {
            // The title is the text after the "我要出租：" prefix. Labels mix ASCII and full-width
            // colons.
            HouseData d = Pages.Parse(ZjgzfSpiderForBrowser.GetData, "http://www.zjgzf.cn/rent_show.asp?id=1",
                "<table><tr><td>我要出租：两室一厅</td></tr></table><ul>出租价格:900元</ul><ul>房屋面积:75平米</ul><ul>户型结构:2室1厅1卫</ul>"
                + "<ul>楼层位置:4/6</ul><ul>详细地址:[房主发布]杨舍镇1号</ul><ul>电话号码：13800001111</ul><ul>电话联系人：林四</ul>"
                + "<ul>装修情况:简装</ul><ul>详细描述:家具齐全</ul>");
            Assert.Equal(HouseDataType.Rent, d.DataType);
            Assert.Equal("两室一厅", d.Title);
            Assert.Equal(900f, d.Price);
            Assert.Equal(75f, d.BuildArea);
            Assert.Equal("2-1-1", Layout(d));
            Assert.Equal("4/6", Floor(d));
            // The district is a fixed name not present in the page.
            Assert.Equal("张家港", d.Wymc);
            // The bracketed publisher tag in front of the address is removed.
            Assert.Equal("杨舍镇1号", d.Address);
            Assert.Equal("13800001111", d.CustomerData.CustomerTel);
            Assert.Equal("林四", d.CustomerData.Customer);
            Assert.Equal("简装", d.FitmentType);
            Assert.Equal("家具齐全", d.Content);
        }

        /// <summary>
        /// Starts from (5,5) and lets GetCapturePostion change x and y by reference for a blank
        /// bitmap of the given size. Returns the pair as "x,y". The bitmap is disposed once the
        /// position is read.
        /// </summary>
        private static string Capture(HouseData data, int width, int height)
        {
            int x = 5, y = 5;
            using (Bitmap image = new Bitmap(width, height))
            {
                data.GetCapturePostion(image, ref x, ref y);
            }
            return x + "," + y;
        }

        [Fact]
        public void CapturePosition()
        {
            // One instance is used for three sizes, so the results show each call depending on the
            // image size given, not on earlier calls.
            AnjukeSpiderForBrowser anjuke = new AnjukeSpiderForBrowser();
            // A 400×300 image moves only x, a 250×400 image moves only y, and a 300×200 image
            // leaves the start unchanged.
            Assert.Equal("-142,5", Capture(anjuke, 400, 300));
            Assert.Equal("5,-88", Capture(anjuke, 250, 400));
            Assert.Equal("5,5", Capture(anjuke, 300, 200));
            // A different parser sets both values for a tiny image, regardless of the (5,5) start.
            Assert.Equal("0,-50", Capture(new TibooSpiderForBrowser(), 10, 10));
        }
    }
}
