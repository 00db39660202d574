/*
 * Checks page parsers whose static GetData fills a HouseData from a CollectContext. Pages.Parse is
 * given the parser, a URL and hand-made HTML, and it returns the filled data. Three helpers then
 * compare groups of fields. Core covers type, title, price, area, rooms and floor. Place covers
 * location and contact. Browser covers fitment, orientation, age, facilities, Content and image
 * URLs. Lists are joined with "|", so an empty list compares as "". Each fact spells out how raw
 * page text maps to fields; for example, 2室1厅 becomes 2/1/0.
 */
using System;
using System.Linq;
using HouseClient;
using HouseClient.WebInfoExtracter;
using HouseClient.WebInfoExtracter.Website;
using Xunit;

namespace wex_Other1.Tests
{
    /// <summary>
    /// Page parsers Anjufw to Qz0570, each run through its static GetData on a browser context (Pages.Browser), so
    /// the browser-only fields are read too. Each page holds only the markers its parser reads.
    /// </summary>
    public partial class ParserTests
    {
        /// <summary>The propInfoBox layout that AnjufwSpiderForBrowser and CnywSpiderForBrowser share.</summary>
        private const string PropInfoPage =
            "<div class=\"propInfoBox\"><h1 class=\"propInfoTitle\">阳光两房</h1><ul><li>价格：<em>120万</em></li>"
            + "<li>面积：90㎡</li><li>房型：3室2厅1卫</li><li>楼层：6/18</li><li>小区：阳光小区</li><li>地址：人民路1号</li>"
            + "<li>装修：精装</li><li>房龄：2005年</li><li>朝向：南</li><li>设施：床 空调</li></ul><i class=\"propID\"></i></div>"
            + "<p class=\"prop_new_line\">张三<br /></p><ul><li>联系手机：13800000000</li></ul>"
            + "<div class=\"propDescValue\">好房<img src=\"/p/1.jpg\"></div>";

        /// <summary>rooms is "room/hall/toilet", floor is "ProFloor/FloorNum".</summary>
        private static void Core(HouseData d, HouseDataType type, string title, float price, float area, string rooms, string floor)
        {
            Assert.Equal(type, d.DataType);
            Assert.Equal(title, d.Title);
            Assert.Equal(price, d.Price);
            Assert.Equal(area, d.BuildArea);
            // A null HouseType compares as null instead of throwing. Otherwise the parts are
            // joined as room/hall/toilet, so a missing toilet shows as 0.
            Assert.Equal(rooms, d.HouseType == null ? null : d.HouseType.Room + "/" + d.HouseType.Hall + "/" + d.HouseType.Toilet);
            // HouseFloor is read without a null check, so every parser tested here must leave one.
            // A floor the page lacks shows as 0/0.
            Assert.Equal(floor, d.HouseFloor.ProFloor + "/" + d.HouseFloor.FloorNum);
        }

        private static void Place(HouseData d, string wymc, string commName, string areaName, string address, string customer, string tel)
        {
            // Fields that a page does not supply are expected as empty strings, not null.
            Assert.Equal(wymc, d.Wymc);
            Assert.Equal(commName, d.CommName);
            Assert.Equal(areaName, d.AreaName);
            Assert.Equal(address, d.Address);
            // CustomerData is dereferenced directly, so it has to exist even when the page has no
            // contact details.
            Assert.Equal(customer, d.CustomerData.Customer);
            Assert.Equal(tel, d.CustomerData.CustomerTel);
        }

        /// <summary>The browser-only fields; have and images are joined with "|".</summary>
        private static void Browser(HouseData d, string fitment, string ori, int age, string have, string content, string images)
        {
            Assert.Equal(fitment, d.FitmentType);
            Assert.Equal(ori, d.HouseOri);
            Assert.Equal(age, d.HouseAge);
            // string.Join throws on a null list, so HouseHave must be set. An empty list matches
            // "".
            Assert.Equal(have, string.Join("|", d.RentData.HouseHave));
            Assert.Equal(content, d.Content);
            // Each image's URL is compared exactly as stored, whether relative or absolute.
            Assert.Equal(images, string.Join("|", d.Images.Select(i => i.Image)));
        }

        private static void PropInfo(Action<CollectContext, HouseData> getData, string url, HouseDataType type, string wymc)
        {
            // Anjufw and Cnyw share this propInfoBox page, so only the parser, URL, type and Wymc
            // differ. The value 120万 gives 120, 90㎡ gives 90, and 设施 is split at the space. The
            // relative image is made absolute against house.cnyw.net, the host of both URLs.
            HouseData d = Pages.Parse(getData, url, PropInfoPage);
            Core(d, type, "阳光两房", 120, 90, "3/2/1", "6/18");
            Place(d, wymc, "", "阳光小区", "人民路1号", "张三", "13800000000");
            // the image is moved from Content to Images
            Browser(d, "精装", "南", 2005, "床|空调", "<div class=\"propDescValue\">好房</div>", "http://house.cnyw.net/p/1.jpg");
        }

        [Fact]
        public void Anjufw()
        {
            // Anjufw leaves Wymc empty on a /rent/ URL. Cnyw, below, has a /sell/ URL and fills in
            // 义乌.
            PropInfo(AnjufwSpiderForBrowser.GetData, "http://house.cnyw.net/rent/1.html", HouseDataType.Rent, "");
        }

        [Fact]
        public void Cnyw()
        {
            PropInfo(CnywSpiderForBrowser.GetData, "http://house.cnyw.net/sell/1.html", HouseDataType.Sell, "义乌");
        }

        [Fact]
        public void Cqqq()
        {
            // The 楼盘名称 value is split into three parts. The text before the full-width bracket
            // gives AreaName, the bracketed part before the dash gives Wymc, and the part after
            // the dash gives CommName. The phone comes from the "full phone" item and the contact
            // from the first mt10 paragraph. 年代 2008 has no 年 and is still read as the age.
            HouseData d = Pages.Parse(CqqqSpiderForBrowser.GetData, "http://esf.cq.qq.com/c=zu&id=1",
                "<h2 class=\"title\"><span>渝北两房</span></h2><ul class=\"house_source_info\"><li>租金：1500元(月)</li>"
                + "<li>面积：80㎡</li><li>户型：2室1厅1卫</li><li>楼层：5/30</li><li>楼盘名称：龙湖花园（渝北-新牌坊）</li>"
                + "<li class=\"full phone\">13800000000</li><li>装修：简装</li><li>朝向：南北</li><li>年代：2008</li>"
                + "<li>配套设施：床、空调</li></ul><p class=\"first mt10\">李四</p><div class=\"mb15 detail f14\">好房</div>"
                + "<p class=\"mb15\"><img src=\"/p/1.jpg\"></p><p class=\"mb15 x\"><img src=\"/p/2.jpg\"></p>");
            Core(d, HouseDataType.Rent, "渝北两房", 1500, 80, "2/1/1", "5/30");
            Place(d, "渝北", "新牌坊", "龙湖花园", "", "李四", "13800000000");
            // only the top img of a p whose class is exactly "mb15"; its src is kept as written
            Browser(d, "简装", "南北", 2008, "床|空调", "<div class=\"mb15 detail f14\">好房</div>", "/p/1.jpg");
        }

        [Fact]
        public void Fzhfc()
        {
            // Every value sits in a ul as label：value. The floor is built from two rows: 5楼 and 7层
            // give 5/7. The contact rows lie between 交易联系方式 and 在线留言咨询.
            HouseData d = Pages.Parse(FzhfcSpiderForBrowser.GetData, "http://www.fzhfc.com/rent/1.html",
                "<li>出租房源详情</li><ul>租金：1200元</ul><ul>面积：70平方米</ul><ul>结构：2室1厅</ul><ul>所在楼层：5楼</ul>"
                + "<ul>楼层总数：7层</ul><ul>装修程度：精装</ul><ul>方位：鼓楼</ul><ul>小区地段：五四路1号</ul>"
                + "<ul>建筑年份：2000年</ul><ul>每平米：5000</ul><ul>朝向：南</ul><ul>土地性质：出让</ul><ul>备注说明：<b>好房</b></ul>"
                + "<li>交易联系方式</li><ul>联系人：王五</ul><ul>手机号码：13900000000</ul><li>在线留言咨询</li>");
            // the title is the address and the fitment
            Core(d, HouseDataType.Rent, "五四路1号 精装", 1200, 70, "2/1/0", "5/7");
            // 方位 gives Wymc and 小区地段 gives Address. No row gives a CommName or AreaName.
            Place(d, "鼓楼", "", "", "五四路1号", "王五", "13900000000");
            // Content is the 备注说明 text with its b tags removed. The page has no images or
            // facilities list.
            Browser(d, "精装", "南", 2000, "", "好房", "");
        }

        [Fact]
        public void Gxfdcw()
        {
            // The page carries the zflogo image and a 整租 row, and the test expects Rent with
            // RentType.Whole. The 小区 value keeps only the text before its bracket, and the address
            // drops (地图).
            HouseData d = Pages.Parse(GxfdcwSpiderForBrowser.GetData, "http://www.gxfdcw.com/a/1.html",
                "<img src=\"/images/zflogo.jpg\"><div class=\"pLR10\"><h1>南宁两房</h1></div><table class=\"house_info\">"
                + "<tr><td>租金：<span>1500</span>元/月</td></tr><tr><td>面积：80㎡</td><td>户型：2室1厅1卫</td></tr>"
                + "<tr><td>装修：精装</td><td>楼层：5/18</td></tr><tr><td>朝向：南</td></tr><tr><td>配套：</td><td><span>床</span>  <span>空调</span></td></tr>"
                + "<tr><td>整租</td></tr><tr><td>区域：青秀区</td><td>类型：住宅</td></tr><tr><td>小区：阳光小区(东区)</td></tr>"
                + "<tr><td>地址：民族大道1号(地图)</td></tr></table><ul class=\"de_pople\"><li>姓名：张三</li><li>电话：13800000000</li>"
                + "</ul><div class=\"clearfix\"></div><div class=\"FangyuanCon imageauto\">好房<img src=\"/p/1.jpg\"></div>");
            Core(d, HouseDataType.Rent, "南宁两房", 1500, 80, "2/1/1", "5/18");
            Place(d, "青秀区", "", "阳光小区", "民族大道1号", "张三", "13800000000");
            // This is the only rent-type check in this group of tests.
            Assert.Equal(RentType.Whole, d.RentData.RentType);
            // image URLs are kept as written
            Browser(d, "精装", "南", 0, "床|空调", "好房", "/p/1.jpg");
        }

        [Fact]
        public void Hihifang()
        {
            // The title comes from the appraise div and the phone from the tel2 bold tag. The
            // contact is the span that follows the 联系人: span. The value 80㎡ inside a span still
            // gives 80.
            HouseData d = Pages.Parse(HihifangSpiderForBrowser.GetData, "http://www.hihifang.com/rent/1.html",
                "<div class=\"appraise\">青秀两房</div><div class=\"basic\"><ul><li>租金：<span>1500</span>元</li>"
                + "<li>面积：<span>80㎡</span></li><li>房型：2室1厅</li><li>楼层：5/18</li><li>区域：青秀</li><li>小区位置：阳光小区</li>"
                + "<li>地址：民族大道1号</li><li>电话：<b class=\"tel2 arial\">13800000000</b></li><li>装修程度：精装</li>"
                + "<li>朝向：南</li></ul></div><a href=\"/help.php?t=promise\"></a><span>联系人:</span><span>张三</span>"
                + "<li>配套设施：床 空调</li><div class=\"green-round-menu\"></div>"
                + "<div id=\"conbox\" class=\"conbox imageauto\">好房<img src=\"/p/1.jpg\"></div>"
                + "<div id=\"hxt\"><div class=\"conbox\"><img src=\"/p/2.jpg\"></div></div>");
            Core(d, HouseDataType.Rent, "青秀两房", 1500, 80, "2/1/0", "5/18");
            Place(d, "青秀", "", "阳光小区", "民族大道1号", "张三", "13800000000");
            // the pictures come from the floor-plan section only
            Browser(d, "精装", "南", 0, "床|空调", "好房", "http://www.hihifang.com/p/2.jpg");
        }

        [Fact]
        public void Hualongxiang()
        {
            const string Desc = "<div class=\"text_content\">好房<img src=\"http://img.hualongxiang.com/1.jpg\"><img src=\"http://x.com/2.jpg\"></div>";
            // The esf path goes with Sell. The current_nav items give Wymc 成都 and CommName 武侯,
            // with their trailing &gt; removed. The address drops the bracketed map link.
            HouseData d = Pages.Parse(HualongxiangSpiderForBrowser.GetData, "http://www.hualongxiang.com/esf/detail_0_0/7734.html",
                "<div class=\"left_title icon\"><span><a href=\"#\">田源花园</a></span></div>"
                + "<div class=\"current_nav\"><ul><li>首页&gt;</li><li>地区：四川&gt;</li><li>成都&gt;</li><li>武侯</li></ul></div>"
                + "<ul class=\"fr house_detail\"><li>售价：<span>48</span>万</li><li>面积：<span>65</span>㎡</li>"
                + "<li>户型：<span>2室1厅</span></li><li>楼层：<span>6/18</span></li><li>小区：现代城</li>"
                + "<li>地址：人民路1号（<a href=\"#\">地图</a>）</li><li>装修：<span>精装</span></li><li>年代：<span>2007年</span></li>"
                + "<li>朝向：<span>南</span></li><li class=\"oc tac mb15\"></li></ul><li>联系人：张三</li><em>咨询电话：13800000000</em>"
                + Desc);
            Core(d, HouseDataType.Sell, "田源花园", 48, 65, "2/1/0", "6/18");
            Place(d, "成都", "武侯", "现代城", "人民路1号", "张三", "13800000000");
            // only the site's own images
            Browser(d, "精装", "南", 2007, "", Desc, "http://img.hualongxiang.com/1.jpg");

            // the sample layout: a new-house sale page, each label in its own span, the price label in its own li
            d = Pages.Parse(HualongxiangSpiderForBrowser.GetData, "http://www.hualongxiang.com/loupan/detail_0_0/218.html",
                "<ul class=\"fr house_detail\"><li class=\"state\">售价：</li><li><span>48</span>万</li>"
                + "<li><span class=\"state\">面积：</span><span>65</span>㎡</li><li><span class=\"state\">户型：</span><span>2室1厅</span></li>"
                + "<li><span class=\"state\">楼层：</span><span>6/18</span></li><li><span class=\"state\">装修：</span>精装</li>"
                + "<li><span class=\"state\">年代：</span>2007年</li><li><span class=\"state\">朝向：</span>南</li><li class=\"oc tac mb15\"></li></ul>");
            // With no left_title div, Title is empty. The values are still read when each label
            // sits in its own span and the price sits in the li after the 售价 item.
            Core(d, HouseDataType.Sell, "", 48, 65, "2/1/0", "6/18");
            Browser(d, "精装", "南", 2007, "", "", "");
            // a rent title after an empty phone-icon span
            d = Pages.Parse(HualongxiangSpiderForBrowser.GetData, "http://www.hualongxiang.com/house_chuzu/detail_0_0/27892.html",
                "<div class=\"left_title icon\"><span><span class=\"tel\"></span><a href=\"#\">凤凰山下整租</a> </span></div>");
            // The house_chuzu path gives Rent. The title comes from the link, skipping the empty
            // tel span, and the trailing space is trimmed.
            Assert.Equal(HouseDataType.Rent, d.DataType);
            Assert.Equal("凤凰山下整租", d.Title);
        }

        [Fact]
        public void Jiading()
        {
            // This notice is glued to the number in the contact cell. The test expects CustomerTel
            // to hold only the digits, so the notice has to be cut off.
            const string Notice = "打电话给我时，请一定说明在嘉定都市网看到的，谢谢！";
            // The title is the page title up to the full-width dash. The [出租] tag goes with Rent,
            // and 嘉定新城 1号 gives CommName 嘉定新城.
            HouseData d = Pages.Parse(JiadingSpiderForBrowser.GetData, "http://www.jiading.com.cn/house/view.php?id=1",
                "<title>嘉定两房－嘉定都市网 房产频道</title><table><tr><td>房源编号</td><td>1</td></tr>"
                + "<tr><td>区域物业</td><td><font>[出租]</font>嘉定新城 1号</td></tr><tr><td>房屋价格</td><td>3000元/月</td></tr>"
                + "<tr><td>房屋面积</td><td>80m²</td></tr><tr><td>房屋房型</td><td>2室1厅</td></tr><tr><td>总楼层</td><td>5/6</td></tr>"
                + "<tr><td>地址描述</td><td>博乐路1号</td></tr><tr><td>装修情况</td><td>精装</td></tr>"
                + "<tr><td>备注说明</td><td>好房</td></tr></table><table><tr><td>联系信息</td></tr>"
                + "<tr><td>联 系 人:张三<br>联系电话:13800000000" + Notice + "</td></tr></table>"
                + "<img src=\"/up/resizeimg/1.jpg\"><img src=\"/logo.gif\">");
            Core(d, HouseDataType.Rent, "嘉定两房", 3000, 80, "2/1/0", "5/6");
            Place(d, "嘉定", "嘉定新城", "", "博乐路1号", "张三", "13800000000");
            // Only the resizeimg picture is kept, and it is made absolute. The logo is dropped,
            // and no orientation row gives an empty HouseOri.
            Browser(d, "精装", "", 0, "", "好房", "http://www.jiading.com.cn/up/resizeimg/1.jpg");
        }

        [Fact]
        public void Kfw001()
        {
            // Wymc is the last crumb link, 稠城. The floor 6/18F drops its F, and 朝向 drops the
            // trailing &nbsp;.
            HouseData d = Pages.Parse(Kfw001SpiderForBrowser.GetData, "http://yw.kfw001.com/rent/1.html",
                "<div>当前位置：<a>首页</a> &gt;<a>义乌</a> &gt;<a>出租</a> &gt;<a>稠城</a></div><div class=\"textarea fr\">"
                + "<h1 class=\"f20 fea5504 fl title\">义乌两房</h1><span>租金：1500元/月</span><span>面积：90m²</span>"
                + "<span>户型：3室2厅1卫</span><span>楼层：6/18F</span><span>小区名称：阳光小区</span><span>地址：人民路1号</span>"
                + "<span>装修：精装</span><span>建筑年代：2005年</span><span>朝向：南&nbsp;</span></div>"
                + "<div class=\"fyms\">房源描述好房<img src=\"/p/1.jpg\"></div><img src=\"/logo.gif\"><b class=\"k\">张三</b><dd class=\"mt\">电话：13800000000</dd>");
            Core(d, HouseDataType.Rent, "义乌两房", 1500, 90, "3/2/1", "6/18");
            Place(d, "稠城", "", "阳光小区", "人民路1号", "张三", "13800000000");
            // Content keeps the fyms div and its image but not the 房源描述 text. The image src stays
            // relative.
            Browser(d, "精装", "南", 2005, "", "<div class=\"fyms\">好房<img src=\"/p/1.jpg\"></div>", "/p/1.jpg");
            // with both divs, the photos come from fytp_list
            d = Pages.Parse(Kfw001SpiderForBrowser.GetData, "http://jh.kfw001.com/rent/show_58231.html",
                "<div class=\"fyms\"><h3>房源描述</h3><p>家电齐全</p></div><div class=\"fytp_list\"><img src=\"/upload/fy/k1.jpg\"></div><img src=\"/logo.gif\">");
            // When fytp_list is present, only its picture is taken and the fyms div gives none.
            // The src is kept as written.
            Assert.Equal("/upload/fy/k1.jpg", string.Join("|", d.Images.Select(i => i.Image)));
        }

        [Fact]
        public void P0577home()
        {
            // With no floor row the floor stays 0/0. The value 阳光小区[鹿城] gives AreaName 阳光小区, but
            // Wymc stays empty. The phone is shown as an image, so CustomerTel is empty.
            HouseData d = Pages.Parse(P0577homeSpiderForBrowser.GetData, "http://rent.0577home.net/detail/1.html",
                "<div class=\"main_title\">鹿城两房</div><table><tr><td>租金：1500元/月</td></tr><tr><td>面积：80㎡</td></tr>"
                + "<tr><td>户型：2室1厅</td></tr><tr><td>小区：阳光小区[鹿城]</td></tr><tr><td>地址：人民路1号</td></tr>"
                + "<tr><td>装修：精装</td></tr><tr><td>朝向：南</td></tr><tr><td>配套：床,空调</td></tr></table><div class=\"appBox\"></div>"
                + "<div class=\"two_general_title\"></div><table><tr><td>张三</td></tr><tr><td>电话：<div><img src=\"/tel/1.gif\"></div>"
                + "</td></tr></table><div class=\"house-view-detail-view\"><p>好房</p></div>"
                + "<a class=\"colorbox\" href=\"/p/1.jpg\"><img src=\"/p/1s.jpg\"></a><a href=\"/p/2.jpg\"></a>");
            Core(d, HouseDataType.Rent, "鹿城两房", 1500, 80, "2/1/0", "0/0");
            Place(d, "", "", "阳光小区", "人民路1号", "张三", "");
            // This telephone image URL is kept relative, unlike the photos.
            Assert.Equal("/tel/1.gif", d.CustomerData.CustomerTelImgUrl);
            // Photos come from the colorbox link's href, not its thumbnail img. The plain link is
            // ignored, and the href is made absolute.
            Browser(d, "精装", "南", 0, "床|空调", "好房", "http://rent.0577home.net/p/1.jpg");
        }

        [Fact]
        public void P21918()
        {
            // The title comes from AgentIndex_Basic, the contact from AgentAvatar, and the phone
            // from the Tel div. The address drops its 地图 link and the trailing space.
            HouseData d = Pages.Parse(P21918SpiderForBrowser.GetData, "http://www.21918.com/house/1.html",
                "<div class=\"AgentIndex_Basic\"><h1>常熟两房</h1></div><div class=\"AgentAvatar\">张三</div><div class=\"Ant_Right\"><ul>"
                + "<li>租金：1500元/月</li><li>面积：80㎡</li><li>房型：2室1厅</li><li>楼层：5/6</li><li>小区：阳光小区</li>"
                + "<li>地址：虞山路1号 <a>地图</a></li><li>装修：精装</li><li>朝向：南</li><li>房龄：2005年</li></ul>"
                + "<div class=\"Tel\">13800000000</div></div><div class=\"Bg3\"></div>"
                + "<table id=\"xSkinContentCss\"><tr><td>好房</td></tr><tr><td>其它</td></tr></table>"
                + "<div class=\"morepiclinkshow\"><img src=\"/p/1.jpg\"></div>");
            Core(d, HouseDataType.Rent, "常熟两房", 1500, 80, "2/1/0", "5/6");
            Place(d, "常熟", "", "阳光小区", "虞山路1号", "张三", "13800000000");
            // Content is the first row of the description table
            Browser(d, "精装", "南", 2005, "", "<tr><td>好房</td></tr>", "http://www.21918.com/p/1.jpg");
        }

        [Fact]
        public void P577888()
        {
            // the floor cells need 20 characters before their value to be cut right
            HouseData d = Pages.Parse(P577888SpiderForBrowser.GetData, "http://www.577888.com/hack/view.asp?id=1",
                "<table id=\"beprint\"><tr><td>价格：</td><td>2000元/月</td></tr><tr><td>面积：</td><td>80㎡</td></tr>"
                + "<tr><td>户 型：</td><td>2室1厅</td></tr><tr><td>所在楼层：</td><td colspan=\"3\">5</td></tr>"
                + "<tr><td>楼层总数：</td><td colspan=\"3\">18</td></tr><tr><td>区域地段：</td><td>鹿城\t新城</td></tr>"
                + "<tr><td>所在区：</td><td>人民路1号</td></tr><tr><td>联系人：</td><td>张三</td></tr>"
                + "<tr><td>号码：</td><td><img src=\"/tel/1.gif\"></td></tr><tr><td>竣工时间：</td><td>2005年</td></tr>"
                + "<tr><td>朝向：</td><td>南</td></tr><tr><td>装修程度：</td><td>精装</td></tr><tr><td>其它说明：</td><td>好房子</td></tr>"
                + "</table><img id=\"view_img\" src=\"/p/1.jpg\"><img src=\"/logo.gif\">");
            // the title is the address
            Core(d, HouseDataType.Rent, "人民路1号", 2000, 80, "2/1/0", "5/18");
            // The 区域地段 value is split at the tab into Wymc 鹿城 and CommName 新城. The phone is an
            // image, so CustomerTel is empty.
            Place(d, "鹿城", "新城", "", "人民路1号", "张三", "");
            // Here the telephone image is made absolute against the page host.
            Assert.Equal("http://www.577888.com/tel/1.gif", d.CustomerData.CustomerTelImgUrl);
            // Only the view_img picture counts as a photo, and the logo is dropped.
            Browser(d, "精装", "南", 2005, "", "好房子", "http://www.577888.com/p/1.jpg");
        }

        [Fact]
        public void P5khouse()
        {
            // The price is read from the text ￥1500元/月 directly inside the jg div. The 小区 value
            // drops its bracketed links, and the phone is the text before the nested name div.
            HouseData d = Pages.Parse(P5khouseSpiderForBrowser.GetData, "http://www.5khouse.com/house/1.html?id=1&wymc=%E9%B9%BF%E5%9F%8E",
                "<div class=\"title\"><h1>鹿城两房</h1></div><div class=\"jg\">￥1500元/月<ul><li>面积：80㎡</li><li>户型：2室1厅</li>"
                + "<li>楼层：5/18</li><li>小区：阳光小区(<a>房源</a><a>相册</a><a>行情</a>)</li><li>地址：人民路1号(在大地图上查看)</li>"
                + "<li>装修情况：精装</li><li>朝向：南</li><li>年代：2005年</li><li>配置：<span>床,空调</span></li></ul>"
                + "<div class=\"tel\">13800000000<div>张三</div></div><ul></ul></div><div class=\"tools\"></div>"
                + "<div class=\"kuang jbinfo2\"><ul></ul> 好房 <div class=\"piclist\"><img src=\"/p/1.jpg\"></div></div>");
            Core(d, HouseDataType.Rent, "鹿城两房", 1500, 80, "2/1/0", "5/18");
            // Wymc comes from the URL's wymc value
            Place(d, "鹿城", "", "阳光小区", "人民路1号", "张三", "13800000000");
            // Content is the text of jbinfo2 without its ul and picture list, trimmed. The
            // facilities in the span are split at commas.
            Browser(d, "精装", "南", 2005, "床|空调", "好房", "http://www.5khouse.com/p/1.jpg");
        }

        [Fact]
        public void Qz0570()
        {
            // The title is the keywords meta up to the first comma. The text 朝向南 has no colon and
            // still gives 南.
            HouseData d = Pages.Parse(Qz0570SpiderForBrowser.GetData, "http://www.0570.com/cz/czdetail.php?id=1",
                "<meta name=\"keywords\" content=\"衢州两房,出租\"><table><tr><td>租金：</td><td>800元/月</td></tr>"
                + "<tr><td>面积：<font>60</font>㎡</td></tr><tr><td>户型：2室1厅1卫</td><td>其它</td></tr>"
                + "<tr><td>楼层：总6层，在3层</td><td>朝向南</td></tr><tr><td>详细地址：柯城区-人民路1号</td></tr>"
                + "<tr><td>联 系 人：张三</td></tr><tr><td>手机号码：13800000000</td></tr><tr><td>装修程度：精装</td></tr>"
                + "<tr><td>基础设施：水,电</td></tr><tr><td>设备情况：床</td></tr><tr><td>周边配套：超市</td></tr>"
                + "<tr><td>详细备注：好房</td></tr></table>");
            // The text 总6层，在3层 lists the total first, and it is read as ProFloor 3 of FloorNum 6.
            Core(d, HouseDataType.Rent, "衢州两房", 800, 60, "2/1/1", "3/6");
            // The value 柯城区-人民路1号 is split at the dash into Wymc and Address.
            Place(d, "柯城区", "", "", "人民路1号", "张三", "13800000000");
            // HouseHave gathers 基础设施, 设备情况 and 周边配套 in that order, splitting each at commas, which
            // gives 水|电|床|超市.
            Browser(d, "精装", "南", 0, "水|电|床|超市", "好房", "");
        }
    }
}
