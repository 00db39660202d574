/*
 * Crawls a second set of spiders against FakeSite pages and checks the listings returned, as the
 * sibling part of this class does. Row templates are string.Format patterns whose slots take the
 * listing id, title, time and, in some, a CSS class. The row with id 9 is often the one the spider
 * must drop. Date and Day are the same first-page date as text and as DateTime, and Day.AddDays(1)
 * is the second-page date. This Check overload also asserts the data type and can skip the time,
 * which Ago then checks for listings whose time is relative to when the crawl runs.
 */
using System;
using System.Collections.Generic;
using HouseClient;
using HouseClient.WebInfoExtracter;
using HouseClient.WebInfoExtracter.Website;
using Xunit;

namespace wex_Other1.Tests
{
    /// <summary>
    /// Crawls of P0577home, Qz0570, Qzfce, Qzfclm, Srtong, Tiboo, Wlmqf, Xizi, Ycesfw, Yichun0795w,
    /// Yzfdc, Zjghfw and Zjgzf on small served pages: the listings kept, and their parsed detail.
    /// </summary>
    public partial class SpiderTests
    {
        /// <summary>
        /// The text form of Day, written into list pages.
        /// </summary>
        private const string Date = "2014-05-06";
        private static readonly DateTime Day = new DateTime(2014, 5, 6);

        /// <summary>
        /// A bare title element with no html or head around it.
        /// </summary>
        private static string Title(string title)
        {
            return "<title>" + title + "</title>";
        }

        /// <summary>The listing's address, title and time (null: checked apart), and what its detail gave.</summary>
        private static void Check(RemindHouseInfo info, string url, string title, DateTime? time, string detailTitle, HouseDataType type)
        {
            // Compares the absolute URL the crawl built for the listing.
            Assert.Equal(url, info.PageURL);
            Assert.Equal(title, info.Title);
            // A null time skips the exact comparison. Tests pass null for times written as "N
            // minutes ago" and check them with Ago.
            if (time.HasValue)
            {
                Assert.Equal(time.Value, info.PublishTime);
            }
            Assert.Equal(detailTitle, info.HouseData.Title);
            Assert.Equal(type, info.HouseData.DataType);
        }

        /// <summary>A relative time: about ago before now.</summary>
        private static void Ago(TimeSpan ago, DateTime time)
        {
            // Passes when the parsed time lies within one minute of now minus ago. For example, a
            // crawl at 10:00:00 that reads "2分钟前" gives 09:58:00. Checked at 10:00:05, that is
            // 10:00:05 − 0:02:00 − 09:58:00 = 5 s, inside the range.
            Assert.InRange(DateTime.Now - ago - time, TimeSpan.FromMinutes(-1), TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void P0577home()
        {
            // Slot {0} is the id, {1} the title and {2} the time. A username span sits between the
            // link and the time span.
            const string row = "<tr><td></td><td><a href=\"/s/{0}.html\">{1}</a><span class=\"username\">x</span><span>{2}</span></td></tr>";
            const string list = "http://house.0577home.net/search_gr/x/51/type/1/property//page/";
            using (FakeSite site = new FakeSite())
            {
                // Row 9 has an empty time and is expected to be dropped. Page 2 is reached through
                // the "后页" link.
                site.Add(list + "1.html", "<table class=\"housesearchlist\">" + string.Format(row, 1, "两室", Date)
                    + string.Format(row, 9, "无日期", "") + "</table><a href=\"/search_gr/x/51/type/1/property//page/2.html\">后页</a>");
                site.Add(list + "2.html", "<table class=\"housesearchlist\">" + string.Format(row, 2, "三室", "2014-05-07") + "</table>");
                foreach (int n in new[] { 1, 2 })
                {
                    // Each detail page has the title in div.main_title, then a price cell, then an
                    // appBox div.
                    site.Add("http://house.0577home.net/s/" + n + ".html", "<div class=\"main_title\">详" + n + "</div><td>售价：80万</td><div class=\"appBox\">");
                }
                List<RemindHouseInfo> infos = Pages.Crawl<P0577homeSpider>(SpiderType.Sell);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://house.0577home.net/s/1.html", "两室", Day, "详1", HouseDataType.Sell);
                Check(infos[1], "http://house.0577home.net/s/2.html", "三室", Day.AddDays(1), "详2", HouseDataType.Sell);
            }
        }

        /// <summary>The rent list reads the date after the #006600 marker, the sale list the first bracket.</summary>
        [Theory]
        [InlineData(SpiderType.Rent, "cz", HouseDataType.Rent)]
        [InlineData(SpiderType.Sell, "cs", HouseDataType.Sell)]
        public void Qz0570(SpiderType type, string dir, HouseDataType dataType)
        {
            string root = "http://www.0570.com/" + dir + "/";
            // The detail href begins with dir, so the Rent case links to "czdetail.php" inside
            // /cz/.
            string row = "<tr><td><a href=\"/\">鹿城</a><a href=\"" + dir + "detail.php?id={0}\">{1}</a>{2}</td></tr>";
            // The rent and sale start URLs differ only in dir.
            string start = root + "index.php?infotype=%b8%f6%c8%cb&addr=%c2%b9%b3%c7";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // Page 2 is registered as start + "&page=2", not at the next link's literal href,
                // whose query holds unencoded text.
                site.Add(start, "<table bgcolor=\"#f4f4f4\">" + string.Format(row, 1, "两室", "<font color=\"#006600\">[" + Date + "]</font>")
                    + string.Format(row, 9, "无日期", "") + "</table><a href=\"index.php?infotype=个人&addr=鹿城&page=2\">下一页</a>");
                site.Add(start + "&page=2", "<table bgcolor=\"#f4f4f4\">" + string.Format(row, 2, "三室", "<font color=\"#006600\">[2014-05-07]</font>") + "</table>");
                foreach (int n in new[] { 1, 2 })
                {
                    site.Add(root + dir + "detail.php?id=" + n, "<meta name=\"keywords\" content=\"详" + n + ",泉州\">");
                }
                List<RemindHouseInfo> infos = Pages.Crawl<Qz0570Spider>(type, key => key.Keyword = "鹿城");
                Assert.Equal(2, infos.Count);
                Check(infos[0], root + dir + "detail.php?id=1", "两室", Day, "详1", dataType);
                Check(infos[1], root + dir + "detail.php?id=2", "三室", Day.AddDays(1), "详2", dataType);
            }
        }

        [Fact]
        public void Qzfce()
        {
            // Slot {1} is the decoration text, and it joins the district with a space into the
            // title. Slot {2} is the link text that holds the time.
            const string row = "<ul class=\"ul0\"><li class=\"lidd0\"><a>鲤城</a></li><li class=\"lizx0\"><a>{1}</a></li><li class=\"lirq0\"><a href=\"saleview.php?id={0}\">{2}</a></li></ul>";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                site.Add("http://www.qzfce.cn/salesearch.php?ly=%B8%F6%C8%CB&fw=&dd=&fx=&hx=&zx=&lc1=-1&lc2=99&mj1=-1&mj2=65535&jg1=-1&jg2=65535&wn=&xx=&xz=",
                    "<div id=\"mainn\">" + string.Format(row, 1, "两室", Date) + string.Format(row, 9, "无日期", "刷新") + "</div>");
                site.Add("http://www.qzfce.cn/saleview.php?id=1", Title("详1"));
                List<RemindHouseInfo> infos = Pages.Crawl<QzfceSpider>(SpiderType.Sell);
                Check(Assert.Single(infos), "http://www.qzfce.cn/saleview.php?id=1", "鲤城 两室", Day, "详1", HouseDataType.Sell);
            }
        }

        [Fact]
        public void Qzfclm()
        {
            // The time sits in brackets in the eighth cell, with the link in the second.
            const string row = "<tr><td></td><td><a href=\"show.asp?id={0}\">{1}</a></td><td></td><td></td><td></td><td></td><td></td><td>[{2}]</td></tr>";
            const string start = "http://www.qzfclm.com/cs/?infotype=%B8%F6%C8%CB";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // a spacer row with one cell is skipped
                site.Add(start, "<table bgcolor=\"#f4f4f4\"><tr><td></td></tr>" + string.Format(row, 1, "两室", Date) + string.Format(row, 9, "无日期", "") + "</table>");
                // Page 2 appends "&PageNo=2" to the start URL.
                site.Add(start + "&PageNo=2", "<table bgcolor=\"#f4f4f4\">" + string.Format(row, 2, "三室", "2014-05-07") + "</table>");
                foreach (int n in new[] { 1, 2 })
                {
                    // The detail title is expected without its "-泉州房产" suffix.
                    site.Add("http://www.qzfclm.com/cs/show.asp?id=" + n, Title("详" + n + "-泉州房产"));
                }
                List<RemindHouseInfo> infos = Pages.Crawl<QzfclmSpider>(SpiderType.Sell);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://www.qzfclm.com/cs/show.asp?id=1", "两室", Day, "详1", HouseDataType.Sell);
                Check(infos[1], "http://www.qzfclm.com/cs/show.asp?id=2", "三室", Day.AddDays(1), "详2", HouseDataType.Sell);
            }
        }

        [Fact]
        public void Srtong()
        {
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // The times are relative: the first row reads as two minutes ago and the second as
                // three hours ago. The row with no time div is expected to be dropped.
                site.Add("http://esf.srtong.com/rent/list-0-0-0-0-0-5-0-0-0.html", "<div class=\"salelist_content\">"
                    + "<div class=\"div02\"><a href=\"/rent/1.html\">两室</a><span>1500元</span><div class=\"div16\"><span class=\"spread\">2分钟前</span><span class=\"bageshow\">更新</span></div></div>"
                    + "<div class=\"div02\"><a href=\"/rent/2.html\">三室</a><div class=\"div16\"><span class=\"spread\">3小时前</span><span class=\"bageshow\">更新</span></div></div>"
                    + "<div class=\"div02\"><a href=\"/rent/9.html\">无时间</a></div></div>");
                foreach (int n in new[] { 1, 2 })
                {
                    site.Add("http://esf.srtong.com/rent/" + n + ".html", "<div class=\"houseview\"><div class=\"t\">详" + n + "</div></div><div class=\"menu\">");
                }
                List<RemindHouseInfo> infos = Pages.Crawl<SrtongSpider>(SpiderType.Rent);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://esf.srtong.com/rent/1.html", "两室", null, "详1", HouseDataType.Rent);
                Check(infos[1], "http://esf.srtong.com/rent/2.html", "三室", null, "详2", HouseDataType.Rent);
                // The crawl runs moments before this check, so the one-minute margin in Ago covers
                // the gap.
                Ago(TimeSpan.FromMinutes(2), infos[0].PublishTime);
                Ago(TimeSpan.FromHours(3), infos[1].PublishTime);
            }
        }

        /// <summary>The rent list reads the time row's span, the sale list its i element.</summary>
        [Theory]
        [InlineData(SpiderType.Rent, "chuzu/", "1_0_1/", HouseDataType.Rent)]
        [InlineData(SpiderType.Sell, "chushou/", "1_0_0_1/", HouseDataType.Sell)]
        public void Tiboo(SpiderType type, string dir, string first, HouseDataType dataType)
        {
            // Each listing is two rows. The classed row holds a district link and then the listing
            // link. The row after it holds the time twice, in a span for rent and an i element for
            // sale. Slot {3} is the first row's class.
            const string row = "<tr class=\"{3}\"><td><a href=\"/\">区</a><a href=\"{0}.html\">{1}</a></td></tr><tr><td><span>{2}</span><i>{2}</i></td></tr>";
            string root = "http://www.tiboo.cn/" + dir;
            using (FakeSite site = new FakeSite())
            {
                // The "tr2" row is expected to be skipped, leaving the two tr3 rows on page 1.
                site.Add(root + first, "<table><tbody class=\"threadlist\">" + string.Format(row, 1, "两室", "半小时前", "tr3")
                    + string.Format(row, 9, "置顶", "1天前", "tr2") + string.Format(row, 2, "三室", "两天前", "tr3")
                    + "</tbody></table><a href=\"2/\">下一页</a>");
                // a tr3 row with one link is skipped
                site.Add(root + "2/", "<table><tbody class=\"threadlist\"><tr class=\"tr3\"><td><a href=\"8.html\">x</a></td></tr>" + string.Format(row, 3, "四室", "3小时前", "tr3")
                    + string.Format(row, 4, "五室", "13-05-06", "tr3") + "</tbody></table>");
                foreach (int n in new[] { 1, 2, 3, 4 })
                {
                    site.Add(root + n + ".html", "<div class=\"info_title\"><h1>详" + n + "</h1></div>");
                }
                // The theory runs once for each spider type against the same page layout.
                List<RemindHouseInfo> infos = Pages.Crawl<TibooSpider>(type);
                Assert.Equal(4, infos.Count);
                Check(infos[0], root + "1.html", "两室", null, "详1", dataType);
                Check(infos[1], root + "2.html", "三室", null, "详2", dataType);
                Check(infos[2], root + "3.html", "四室", null, "详3", dataType);
                // a two-digit-year date gets "20" in front
                Check(infos[3], root + "4.html", "五室", new DateTime(2013, 5, 6), "详4", dataType);
                Ago(TimeSpan.FromMinutes(30), infos[0].PublishTime);
                // "两天前" is expected to read as two days before now.
                Ago(TimeSpan.FromDays(2), infos[1].PublishTime);
                Ago(TimeSpan.FromHours(3), infos[2].PublishTime);
            }
        }

        [Fact]
        public void Wlmqf()
        {
            const string start = "http://www.wlmqf.com/outsearch.asp?dlwz=%cc%ec%c9%bd&type1=p";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // The time comes before the link in each row. The second row's date cell holds
                // "标题", so that row is expected to be dropped.
                site.Add(start, "<table id=\"table14\"><tr><td>" + Date + "</td><td><a href=\"/sale/1.asp\"><b>两室</b></a></td></tr>"
                    + "<tr><td>标题</td><td><a href=\"/sale/9.asp\">x</a></td></tr></table>");
                // This row has no anchor. Its detail URL must come from the window.open argument
                // in the row's onclick.
                site.Add(start + "&pageno=2", "<table id=\"table14\"><tr onclick=\"window.open('/sale/2.asp')\"><td>2014-05-07</td><td><b>三室</b></td></tr></table>");
                foreach (int n in new[] { 1, 2 })
                {
                    // The detail title is in div.appraise, after a breadcrumb div.
                    site.Add("http://www.wlmqf.com/sale/" + n + ".asp", "<div class=\"g breadcrumb\"><a>首页</a><a>二手房</a></div><div class=\"appraise\">详" + n + "</div>");
                }
                // Keyword is set before the crawl and matches the district used by the start URL.
                List<RemindHouseInfo> infos = Pages.Crawl<WlmqfSpider>(SpiderType.Sell, key => key.Keyword = "天山");
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://www.wlmqf.com/sale/1.asp", "两室", Day, "详1", HouseDataType.Sell);
                Check(infos[1], "http://www.wlmqf.com/sale/2.asp", "三室", Day.AddDays(1), "详2", HouseDataType.Sell);
            }
        }

        /// <summary>Xizi keeps the base paging: the page's "下一页" link.</summary>
        [Fact]
        public void Xizi()
        {
            // Slot {2} is the class of the time span. Page 2 uses "publish_time" where page 1 uses
            // "update_time".
            const string row = "<li class=\"h_detail\"><dl><dd><a href=\"{0}\">{1}</a><span class=\"{2}\">{3}</span></dd></dl></li>";
            const string start = "http://house.xizi.com/esf/sale/person/81";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // The /agent/ row shares the same markup and date but is expected to be dropped,
                // leaving the /esf/sale/ listings.
                site.Add(start, "<div class=\"result_show\"><ul>" + string.Format(row, "/esf/sale/1.html", "两室", "update_time", Date)
                    + string.Format(row, "/agent/5.html", "中介", "update_time", Date) + "</ul></div><a href=\"/esf/sale/person/81/2\">下一页</a>");
                site.Add(start + "/2", "<div class=\"result_show\"><ul>" + string.Format(row, "/esf/sale/2.html", "三室", "publish_time", "2014-05-07") + "</ul></div>");
                foreach (int n in new[] { 1, 2 })
                {
                    site.Add("http://house.xizi.com/esf/sale/" + n + ".html", Title("详" + n));
                }
                List<RemindHouseInfo> infos = Pages.Crawl<XiziSpider>(SpiderType.Sell);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://house.xizi.com/esf/sale/1.html", "两室", Day, "详1", HouseDataType.Sell);
                Check(infos[1], "http://house.xizi.com/esf/sale/2.html", "三室", Day.AddDays(1), "详2", HouseDataType.Sell);
            }
        }

        [Fact]
        public void Ycesfw()
        {
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // Only the 360px-wide div counts. The 300px one holds a listing that is expected
                // to be dropped.
                site.Add("http://www.ycesfw.cn/sale/index__________0_______0_____0.htm", "<div class=\"comTableBox\">"
                    + "<div style=\"width:360px;float:left;\"><p><a href=\"/sale/1.htm\">两室</a>" + Date + "</p></div>"
                    + "<div style=\"width:300px;\"><p><a href=\"/sale/9.htm\">x</a>" + Date + "</p></div></div>");
                site.Add("http://www.ycesfw.cn/sale/1.htm", "<span class=\"lbtsbt\">详1</span>");
                List<RemindHouseInfo> infos = Pages.Crawl<YcesfwSpider>(SpiderType.Sell);
                Check(Assert.Single(infos), "http://www.ycesfw.cn/sale/1.htm", "两室", Day, "详1", HouseDataType.Sell);
            }
        }

        /// <summary>The time follows "发布时间：", or "更新时间：" where that is missing.</summary>
        [Fact]
        public void Yichun0795w()
        {
            // Slot {2} holds the time label and span, and is empty for the row that must be
            // dropped.
            const string row = "<div class=\"text\"><a href=\"show-{0}.html\">{1}</a>{2}</div>";
            using (FakeSite site = new FakeSite())
            {
                site.Add("http://www.yichun0795.com/house/chushou.html?tt1=&tt2=2", "<div class=\"listzone\">"
                    + string.Format(row, 1, "两室", "发布时间：<span>" + Date + "</span>") + string.Format(row, 2, "三室", "更新时间：<span>2014-05-07</span>")
                    + string.Format(row, 9, "无时间", "") + "</div>");
                foreach (int n in new[] { 1, 2 })
                {
                    site.Add("http://www.yichun0795.com/house/show-" + n + ".html", "<h3>详" + n + "</h3>");
                }
                List<RemindHouseInfo> infos = Pages.Crawl<Yichun0795wSpider>(SpiderType.Sell);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://www.yichun0795.com/house/show-1.html", "两室", Day, "详1", HouseDataType.Sell);
                Check(infos[1], "http://www.yichun0795.com/house/show-2.html", "三室", Day.AddDays(1), "详2", HouseDataType.Sell);
            }
        }

        [Fact]
        public void Yzfdc()
        {
            using (FakeSite site = new FakeSite())
            {
                // The header row uses th cells and has no link. The time is in the seventh cell.
                site.Add("http://sec.yzfdc.cn/Person_Sale_List.aspx?ClassId=2", "<div id=\"houList_Content\"><table><tr><th>标题</th></tr>"
                    + "<tr><td><a href=\"Sale_Show.aspx?id=1\">两室</a></td><td></td><td></td><td></td><td></td><td></td><td>" + Date + "</td></tr></table></div>");
                // The detail title is in div.housingTitle inside #housingInfo.
                site.Add("http://sec.yzfdc.cn/Sale_Show.aspx?id=1", "<div id=\"housingInfo\"><div class=\"housingTitle\">详1</div><span>售价：80万</span></div><div id=\"housNav\">");
                List<RemindHouseInfo> infos = Pages.Crawl<YzfdcSpider>(SpiderType.Sell);
                Check(Assert.Single(infos), "http://sec.yzfdc.cn/Sale_Show.aspx?id=1", "两室", Day, "详1", HouseDataType.Sell);
            }
        }

        [Fact]
        public void Zjghfw()
        {
            // Slot {2} is the anchor's class. The row with class "ad" is expected to be dropped
            // even though it has a date.
            const string row = "<ol><a class=\"{2}\" href=\"/sale/{0}.html\">{1}</a>发布时间:{3}</ol>";
            const string start = "http://www.zjghfw.com/sale/index.php?switch=owner";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // The next link's text includes "&gt;", and page 2 is registered at its href.
                site.Add(start, "<div class=\"listing\">" + string.Format(row, 1, "两室", "color000", Date) + string.Format(row, 9, "广告", "ad", Date)
                    + "</div><a href=\"/sale/index.php?switch=owner&page=2\">下一页&gt;</a>");
                site.Add(start + "&page=2", "<div class=\"listing\">" + string.Format(row, 2, "三室", "color000", "2014-05-07") + "</div>");
                foreach (int n in new[] { 1, 2 })
                {
                    site.Add("http://www.zjghfw.com/sale/" + n + ".html", Title("详" + n));
                }
                List<RemindHouseInfo> infos = Pages.Crawl<ZjghfwSpider>(SpiderType.Sell);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://www.zjghfw.com/sale/1.html", "两室", Day, "详1", HouseDataType.Sell);
                Check(infos[1], "http://www.zjghfw.com/sale/2.html", "三室", Day.AddDays(1), "详2", HouseDataType.Sell);
            }
        }

        [Fact]
        public void Zjgzf()
        {
            // The link is in the first cell and the time in the third.
            const string row = "<tr><td><a href=\"rent_show.asp?id={0}\">{1}</a></td><td></td><td>{2}</td></tr>";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                site.Add("http://www.zjgzf.cn/list_search.asp?typeto=2&txtTaox=%25&txtDiduan=%25&txtMianj=%25&txtJiag=%25&xqm=&imageField322.x=20&imageField322.y=14",
                    "<table bgcolor=\"#FFFFFF\" cellpadding=\"4\">" + string.Format(row, 1, "两室[房主发布]", Date) + string.Format(row, 9, "面议", "面议") + "</table>");
                // The detail title is expected to be the text after "我要出租：", which gives "详1".
                site.Add("http://www.zjgzf.cn/rent_show.asp?id=1", "<td>我要出租：详1</td>");
                List<RemindHouseInfo> infos = Pages.Crawl<ZjgzfSpider>(SpiderType.Rent);
                Check(Assert.Single(infos), "http://www.zjgzf.cn/rent_show.asp?id=1", "两室", Day, "详1", HouseDataType.Rent);
            }
        }
    }
}
