/*
 * Runs each spider against HTML pages registered on a FakeSite and checks the listings that
 * Pages.Crawl returns. Each test registers its list pages under the exact URLs the spider is
 * expected to request, including the second page. It also registers a detail page for each listing
 * that should be kept. The expected count shows which rows must be dropped. Several of those rows
 * have no detail page registered, so a kept one would have nothing to parse. The small helpers
 * build HTML fragments, and Check compares the four fields these tests assert: absolute PageURL,
 * list Title, PublishTime and the Title read from the detail page.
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
    /// Crawls of 14 spiders, Anjufw to P0570fc, over small list and detail pages served by FakeSite: the listings kept
    /// (rows the spider drops are left out), their absolute PageURL, Title and time, the paging,
    /// and the detail page parsed onto each listing.
    /// </summary>
    public partial class SpiderTests
    {
        /// <summary>
        /// The two publish dates most tests use. In most tests the first list page carries May6 and
        /// the second May7, so the expected order of the results follows page order.
        /// </summary>
        private static readonly DateTime May6 = new DateTime(2014, 5, 6);
        private static readonly DateTime May7 = new DateTime(2014, 5, 7);

        /// <summary>
        /// Neither href nor text is escaped. Tests pass relative, root-relative and bare hrefs
        /// here, so the crawl must resolve each one against the site before it becomes PageURL.
        /// </summary>
        private static string A(string href, string text)
        {
            return "<a href=\"" + href + "\">" + text + "</a>";
        }

        /// <summary>
        /// Joins the cells into one table row. For example, Row("a", "b") gives
        /// "&lt;tr&gt;&lt;td&gt;a&lt;/td&gt;&lt;td&gt;b&lt;/td&gt;&lt;/tr&gt;", and Row() gives
        /// "&lt;tr&gt;&lt;td&gt;&lt;/td&gt;&lt;/tr&gt;", because string.Join over no cells yields
        /// "".
        /// </summary>
        private static string Row(params string[] cells)
        {
            return "<tr><td>" + string.Join("</td><td>", cells) + "</td></tr>";
        }

        /// <summary>A detail page that only has a title.</summary>
        private static string Doc(string title)
        {
            // The body is empty, so the detail Title asserted for these pages can only come from
            // the title element. Jiading shows a site suffix being cut from it.
            return "<html><head><title>" + title + "</title></head><body></body></html>";
        }

        /// <summary>
        /// Asserts run in the order URL, list title, time, detail title. A failure therefore
        /// reports the first of these that differs.
        /// </summary>
        private static void Check(RemindHouseInfo info, string url, string title, DateTime time, string detailTitle)
        {
            Assert.Equal(url, info.PageURL);
            Assert.Equal(title, info.Title);
            Assert.Equal(time, info.PublishTime);
            Assert.Equal(detailTitle, info.HouseData.Title);
        }

        /// <summary>
        /// Wraps each listing in its own table. The link sits in the second cell and the time in
        /// the seventh, with four empty cells between them, so the cell positions are what the
        /// spider must match.
        /// </summary>
        private static string AnjufwTable(string href, string title, string time)
        {
            return "<table>" + Row("", A(href, title), "", "", "", "", time) + "</table>";
        }

        private static string AnjufwDetail(string title)
        {
            // The detail title is inside h1.propInfoTitle within #propInfoBox, followed by an
            // empty #propID div.
            return "<div id=\"propInfoBox\"><h1 class=\"propInfoTitle\">" + title + "</h1></div><div id=\"propID\"></div>";
        }

        [Fact]
        public void Anjufw()
        {
            // The list URL ends in "page=", so the two list pages are registered by appending "1"
            // and "2".
            const string List = "http://house.cnyw.net/rent.php?member=1&status=1&page=";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // The second table has a non-date time, and no detail page is registered for id=9.
                // The expected count of 2 means that row is dropped.
                site.Add(List + "1", "<div id=\"pageleft1\">" + AnjufwTable("rent.php?id=1", "两室", "2014-05-06")
                    + AnjufwTable("rent.php?id=9", "面议", "面议") + "</div>");
                site.Add(List + "2", "<div id=\"pageleft1\">" + AnjufwTable("/rent.php?id=2", "三室", "2014-05-07") + "</div>");
                site.Add("http://house.cnyw.net/rent.php?id=1", AnjufwDetail("两室一厅"));
                site.Add("http://house.cnyw.net/rent.php?id=2", AnjufwDetail("三室一厅"));
                List<RemindHouseInfo> infos = Pages.Crawl<AnjufwSpider>(SpiderType.Rent);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://house.cnyw.net/rent.php?id=1", "两室", May6, "两室一厅");
                Check(infos[1], "http://house.cnyw.net/rent.php?id=2", "三室", May7, "三室一厅");
                // The data type of the parsed detail follows the SpiderType passed to Crawl.
                Assert.Equal(HouseDataType.Rent, infos[0].HouseData.DataType);
            }
        }

        private static string CqqqDl(string cls, string href, string title, string time)
        {
            // The dl class is a parameter so the test can give one row the extra "top" class.
            return "<dl class=\"" + cls + "\"><h3>" + A(href, title) + "</h3><span class=\"up\">" + time + "</span></dl>";
        }

        [Fact]
        public void Cqqq()
        {
            using (FakeSite site = new FakeSite())
            {
                site.Add("http://esf.cq.qq.com/c=zu&q=v22", "<div class=\"house_list\">" + CqqqDl("con", "/zu/1.html", " 两室 ", "2014-05-06")
                    + CqqqDl("con top", "/zu/9.html", "置顶", "2014-05-06") + "</div>" + A("c=zu&q=v22&p=2", "下一页"));
                site.Add("http://esf.cq.qq.com/c=zu&q=v22&p=2", "<div class=\"house_list\">" + CqqqDl("con", "/zu/2.html", "三室", "2014-05-07") + "</div>");
                site.Add("http://esf.cq.qq.com/zu/1.html", "<h2 class=\"title\">两室一厅</h2>");
                site.Add("http://esf.cq.qq.com/zu/2.html", "<h2 class=\"title\">三室一厅</h2>");
                List<RemindHouseInfo> infos = Pages.Crawl<CqqqSpider>(SpiderType.Rent);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://esf.cq.qq.com/zu/1.html", "两室", May6, "两室一厅");
                Check(infos[1], "http://esf.cq.qq.com/zu/2.html", "三室", May7, "三室一厅");
            }
        }

        private static string CsgfwRow(string href, string title, string time)
        {
            // The link and its time span share one div.appraise per listing.
            return "<div class=\"appraise\">" + A(href, title) + "<span>" + time + "</span></div>";
        }

        [Fact]
        public void Csgfw()
        {
            // The first list URL has no page parameter. Page 2 is the same URL with "&page=2"
            // appended.
            const string List = "http://www.csgfw.cn/search.php?chid=2&caid=4&mchid=1";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // The non-date "面议" row is expected to be dropped, so only the two dated rows
                // count.
                site.Add(List, "<div class=\"house-list-body\">" + CsgfwRow("/a/1.html?chid=2", "两室", "2014-05-06")
                    + CsgfwRow("/a/9.html?chid=2", "面议", "面议") + "</div>");
                site.Add(List + "&page=2", "<div class=\"house-list-body\">" + CsgfwRow("a/2.html?chid=2", "三室", "2014-05-07") + "</div>");
                site.Add("http://www.csgfw.cn/a/1.html?chid=2", Doc("出租 两室"));
                site.Add("http://www.csgfw.cn/a/2.html?chid=2", Doc("出租 三室"));
                List<RemindHouseInfo> infos = Pages.Crawl<CsgfwSpider>(SpiderType.Rent);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://www.csgfw.cn/a/1.html?chid=2", "两室", May6, "出租 两室");
                Check(infos[1], "http://www.csgfw.cn/a/2.html?chid=2", "三室", May7, "出租 三室");
                Assert.Equal(HouseDataType.Rent, infos[0].HouseData.DataType);
            }
        }

        [Fact]
        public void Czfcw()
        {
            // The district list the crawl must reach from the fixed start page below.
            const string Goal = "http://rent.czfcw.com/m1/rent_0_1/?wymc=yx";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // The start page only leads to the district's list through the anchor named by Wymc.
                site.Add("http://rent.czfcw.com/rent_0_0_0_0_0_2_0_0_0_0_0_0_0_0_0_0_0_0_0_2_1_0_0/", A("/m1/rent_0_1/?wymc=yx", "御溪花园"));
                // One row holds two anchors. The title is expected from the first anchor's text,
                // with the strong tags gone. The time "2014-05-06 10:20" keeps its hour and
                // minute. Page 2 is registered at /m1/p2.html, so the link "m1/p2.html" is
                // expected to be joined to the host root, not to Goal's directory.
                site.Add(Goal, "<div class=\"HouseList\"><div class=\"HouseRow1\">" + A("/r/1.html", "<strong>两室</strong>")
                    + A("/c/1.html", "御溪花园") + "更新时间：2014-05-06 10:20<br></div></div><div class=\"PageList\">" + A("m1/p2.html", "下页") + "</div>");
                site.Add("http://rent.czfcw.com/m1/p2.html", "<div class=\"HouseList\"><div class=\"HouseRow1\">" + A("/r/2.html", "<strong>三室</strong>")
                    + "更新时间：2014-05-07<br></div></div>");
                site.Add("http://rent.czfcw.com/r/1.html", Doc("两室一厅"));
                site.Add("http://rent.czfcw.com/r/2.html", Doc("三室一厅"));
                // The configuration delegate sets Wymc to the anchor text on the start page. That
                // text is how the crawl finds Goal.
                List<RemindHouseInfo> infos = Pages.Crawl<CzfcwSpider>(SpiderType.Rent, k => k.Wymc = "御溪花园");
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://rent.czfcw.com/r/1.html", "两室", May6.AddHours(10).AddMinutes(20), "两室一厅");
                Check(infos[1], "http://rent.czfcw.com/r/2.html", "三室", May7, "三室一厅");
                Assert.Equal(HouseDataType.Rent, infos[0].HouseData.DataType);
            }
        }

        [Fact]
        public void F9ihome()
        {
            // This start URL is also the prefix of both paged URLs below.
            const string List = "http://www.9ihome.com/INDEX_FANGYUAN_LIST.asp?S_mytype=4";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // A promoted row (tuijian.gif) is skipped; the page's pagecode leads to the next page.
                site.Add(List, "<table bgcolor=\"#ababad\">" + Row(A("show.asp?id=1", "两室"), "<font color=\"red\">5月6</font>")
                    + Row("<img src=\"tuijian.gif\">" + A("show.asp?id=9", "推荐"), "<font>5月6</font>")
                    + "</table><input name='pagecode' value='a b'><input name='go'>");
                // The second list request asks for page=2; page=1 is the start page again.
                site.Add(List + "&pagecode=a+b&page=1", "<table bgcolor=\"#ababad\">" + Row(A("show.asp?id=1", "两室"), "<font color=\"red\">5月6</font>")
                    + "</table><input name='pagecode' value='a b'><input name='go'>");
                // Page 2 writes the time as a full date, unlike page 1's month-and-day form.
                site.Add(List + "&pagecode=a+b&page=2", "<table bgcolor=\"#ababad\">" + Row(A("/show.asp?id=2", "三室"), "<font>2014-05-07</font>") + "</table>");
                site.Add("http://www.9ihome.com/show.asp?id=1", Doc("两室一厅"));
                site.Add("http://www.9ihome.com/show.asp?id=2", Doc("三室一厅"));
                List<RemindHouseInfo> infos = Pages.Crawl<F9ihomeHouseSpider>(SpiderType.Rent);
                Assert.Equal(2, infos.Count);
                // A time with month and day but no year is expected to fall in the current year,
                // taken from DateTime.Now when the test runs.
                Check(infos[0], "http://www.9ihome.com/show.asp?id=1", "两室", new DateTime(DateTime.Now.Year, 5, 6), "两室一厅");
                Check(infos[1], "http://www.9ihome.com/show.asp?id=2", "三室", May7, "三室一厅");
            }
        }

        private static string Fw0579Dl(string href, string title, string time)
        {
            // Each dl has six dd cells: the link is in the second and the time in the sixth,
            // followed by "<br/>刷新".
            return "<dl><dd></dd><dd>" + A(href, title) + "</dd><dd></dd><dd></dd><dd></dd><dd>" + time + "<br/>刷新</dd></dl>";
        }

        [Fact]
        public void Fw0579()
        {
            const string List = "http://www.0579fw.com/agency/list-outrent.aspx?action=search&ispersons=0";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // A dl with fewer than six cells (the header) is skipped.
                site.Add(List, "<div class=\"leftside\"><dl><dd></dd><dd>" + A("view.aspx?id=9", "标题") + "</dd></dl>"
                    + Fw0579Dl("view-outrent.aspx?id=1", " 两室 ", "2014-05-06") + "</div>");
                // The root-relative link on page 2 and the bare "view-outrent.aspx" link on page 1
                // both resolve under /agency/.
                site.Add(List + "&page=2", "<div class=\"leftside\">" + Fw0579Dl("/agency/view-outrent.aspx?id=2", "三室", "2014-05-07") + "</div>");
                site.Add("http://www.0579fw.com/agency/view-outrent.aspx?id=1", Doc("两室一厅"));
                site.Add("http://www.0579fw.com/agency/view-outrent.aspx?id=2", Doc("三室一厅"));
                List<RemindHouseInfo> infos = Pages.Crawl<Fw0579Spider>(SpiderType.Rent);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://www.0579fw.com/agency/view-outrent.aspx?id=1", "两室", May6, "两室一厅");
                Check(infos[1], "http://www.0579fw.com/agency/view-outrent.aspx?id=2", "三室", May7, "三室一厅");
                Assert.Equal(HouseDataType.Rent, infos[0].HouseData.DataType);
                // The first request recorded by the site must be a GET of the first list page.
                Assert.StartsWith("GET " + List + " ", site.Requests[0]);
                // That same request text must carry the FWUserLogin2009 value with the user id
                // shown.
                Assert.Contains("FWUserLogin2009=UserID=demo_user&UserPwd=", site.Requests[0]);
            }
        }

        private static string GxfdcwRow(string href, string title, string time)
        {
            // The listing title comes from the anchor's title attribute. The anchor's text is only
            // "图".
            return "<div class=\"esfylist\"><a href=\"" + href + "\" title=\"" + title + "\">图</a><div class=\"info\"><span>" + time + "</span></div></div>";
        }

        private static string GxfdcwDetail(string title)
        {
            // The zflogo image comes before the div.pLR10 h1 that holds the detail title.
            return "<img src=\"/images/zflogo.jpg\"><div class=\"pLR10\"><h1>" + title + "</h1></div>";
        }

        [Fact]
        public void Gxfdcw()
        {
            const string List = "http://www.gxfdcw.com/search.php?chid=2&caid=4&mchid=1";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // The 2013 date shows an older listing is kept. The "面议" row with no date is
                // dropped.
                site.Add(List, "<div class=\"esfy\">" + GxfdcwRow("a/1.html", "两室", "2013-03-06") + GxfdcwRow("a/9.html", "面议", "面议") + "</div>");
                site.Add(List + "&page=2", "<div class=\"esfy\">" + GxfdcwRow("/a/2.html", "三室", "2014-05-07") + "</div>");
                site.Add("http://www.gxfdcw.com/a/1.html", GxfdcwDetail("两室一厅"));
                site.Add("http://www.gxfdcw.com/a/2.html", GxfdcwDetail("三室一厅"));
                List<RemindHouseInfo> infos = Pages.Crawl<GxfdcwSpider>(SpiderType.Rent);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://www.gxfdcw.com/a/1.html", "两室", new DateTime(2013, 3, 6), "两室一厅");
                Check(infos[1], "http://www.gxfdcw.com/a/2.html", "三室", May7, "三室一厅");
                Assert.Equal(HouseDataType.Rent, infos[0].HouseData.DataType);
            }
        }

        private static string GyfceRentUl(string cls, string href, string time)
        {
            // No cell carries a listing title. The district and decoration link texts are the
            // title's parts, and the dated link supplies both the detail href and the time.
            return "<ul class=\"" + cls + "\"><li class=\"lidd0\"><a>城区</a></li><li class=\"lizx0\"><a>简装</a></li><li class=\"lirq0\">" + A(href, time) + "</li></ul>";
        }

        [Fact]
        public void Gyfce()
        {
            // Each start URL ends in page=1. The two spider types start from different search
            // pages.
            const string Rent = "http://www.gyfce.cn/rentsearch.php?ly=%B8%F6%C8%CB&fw=&dd=&fx=&hx=&zx=&lc1=-1&lc2=99&mj1=-1&mj2=65535&jg1=-1&jg2=99999999&&fs=&fk=&rq=9999&page=1";
            const string Sale = "http://www.gyfce.cn/salesearch.php?ly=%B8%F6%C8%CB&fw=&dd=&fx=&hx=&zx=&lc1=-1&lc2=99&mj1=-1&mj2=65535&jg1=-1&jg2=65535&wn=&xx=&xz=&page=1";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // Rent rows: title from the district and decoration links; a ul of another class is skipped.
                site.Add(Rent, "<div id=\"mainn\">" + GyfceRentUl("ul0", "rentshow.php?id=1", "2014-05-06") + GyfceRentUl("ulh", "rentshow.php?id=9", "2014-05-06")
                    + "</div>" + A("rentsearch.php?page=2", "下一页"));
                // The page-2 URL comes from the "下一页" link's bare href, resolved at the host root.
                site.Add("http://www.gyfce.cn/rentsearch.php?page=2", "<div id=\"mainn\">" + GyfceRentUl("ul1", "/rentshow.php?id=2", "2014-05-07") + "</div>");
                // Sale rows: title from links 1-4, time from the last link.
                site.Add(Sale, "<div id=\"mainn\"><ul class=\"ul1\"><li>" + A("saleshow.php?id=3", "详情")
                    + "<a>城区</a><a>两室</a><a>80平米</a><a>简装</a><a>2014-05-08</a></li></ul></div>");
                site.Add("http://www.gyfce.cn/rentshow.php?id=1", Doc("两室一厅"));
                site.Add("http://www.gyfce.cn/rentshow.php?id=2", Doc("三室一厅"));
                site.Add("http://www.gyfce.cn/saleshow.php?id=3", Doc("出售两室"));
                List<RemindHouseInfo> infos = Pages.Crawl<GyfceSpider>(SpiderType.Rent);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://www.gyfce.cn/rentshow.php?id=1", "城区 简装", May6, "两室一厅");
                Check(infos[1], "http://www.gyfce.cn/rentshow.php?id=2", "城区 简装", May7, "三室一厅");
                Assert.Equal(HouseDataType.Rent, infos[0].HouseData.DataType);
                // The sale crawl reuses the same FakeSite, so its pages and the rent pages are
                // registered side by side.
                RemindHouseInfo sale = Assert.Single(Pages.Crawl<GyfceSpider>(SpiderType.Sell));
                // The sale title joins links one to four with commas, where the rent title joins
                // its two parts with a space.
                Check(sale, "http://www.gyfce.cn/saleshow.php?id=3", "城区,两室,80平米,简装", new DateTime(2014, 5, 8), "出售两室");
                Assert.Equal(HouseDataType.Sell, sale.HouseData.DataType);
            }
        }

        [Fact]
        public void House365()
        {
            // Both pages are registered by appending a page number to this prefix.
            const string List = "http://rent.house365.com/house/infofrom_1/page_";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // Page 1 has the JS_listPag layout (a dd without a time is dropped), page 2 the list_con one.
                site.Add(List + "1", "<div id=\"JS_listPag\"><dl><dd><h3>" + A("/r/1.html", "两室") + "</h3><span class=\"time\">更新2014-05-06</span></dd>"
                    + "<dd><h3>" + A("/r/9.html", "旧") + "</h3></dd></dl></div>");
                site.Add(List + "2", "<div class=\"list_con\"><table><tbody><tr><td class=\"title_fy\">" + A("r/2.html", "三室")
                    + "</td><td><span class=\"t\">更新2014-05-07</span></td></tr></tbody></table></div>");
                site.Add("http://rent.house365.com/r/1.html", Doc("两室一厅"));
                site.Add("http://rent.house365.com/r/2.html", Doc("三室一厅"));
                // City is set before the crawl, through the configuration delegate.
                List<RemindHouseInfo> infos = Pages.Crawl<House365HouseSpider>(SpiderType.Rent, k => k.City = "南京");
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://rent.house365.com/r/1.html", "两室", May6, "两室一厅");
                Check(infos[1], "http://rent.house365.com/r/2.html", "三室", May7, "三室一厅");
                Assert.Equal(HouseDataType.Rent, infos[0].HouseData.DataType);
            }
        }

        [Fact]
        public void Jiading()
        {
            // Page 2 appends "&pagenumber=2" to this URL, not "&page=2".
            const string List = "http://www.jiading.com.cn/house/search.php?type=1&area=&housetype=&price=&m2=&zj=p";
            using (FakeSite site = new FakeSite())
            {
                // The header row has no link; a row whose seventh cell is no time is dropped.
                site.Add(List, "<table cellpadding=\"4\"><tr><td>标题</td></tr>" + Row(A("show.php?id=1", "<font>两室</font>"), "", "", "", "", "", "2014-05-06")
                    + Row(A("show.php?id=9", "<font>旧</font>"), "", "", "", "", "", "面议") + "</table>");
                // Links on both pages resolve under /house/. The font tags around the link text
                // are expected to be removed from Title.
                site.Add(List + "&pagenumber=2", "<table cellpadding=\"4\">" + Row(A("/house/show.php?id=2", "<font>三室</font>"), "", "", "", "", "", "2014-05-07") + "</table>");
                // The detail title ends in "－" plus a site name. Check expects only the part
                // before it.
                site.Add("http://www.jiading.com.cn/house/show.php?id=1", Doc("两室一厅－嘉定都市网 房产频道"));
                site.Add("http://www.jiading.com.cn/house/show.php?id=2", Doc("三室一厅－嘉定都市网 房产频道"));
                List<RemindHouseInfo> infos = Pages.Crawl<JiadingSpider>(SpiderType.Rent);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://www.jiading.com.cn/house/show.php?id=1", "两室", May6, "两室一厅");
                Check(infos[1], "http://www.jiading.com.cn/house/show.php?id=2", "三室", May7, "三室一厅");
            }
        }

        private static string Kfw001Dl(string timeClass, string href, string title, string time)
        {
            // timeClass lets one test row carry the same two classes in a different order.
            return "<dl><dd class=\"dd2\">" + A(href, title) + "</dd><dd class=\"" + timeClass + "\"><span>更新" + time + "</span></dd></dl>";
        }

        private static string Kfw001Detail(string title)
        {
            return "<div class=\"textarea fr\"><h1 class=\"f20 fea5504 fl title\">" + title + "</h1></div><div class=\"fyms\"></div>";
        }

        [Fact]
        public void Kfw001()
        {
            using (FakeSite site = new FakeSite())
            {
                // The time cell's class must be exactly "f9 dd1": the "dd1 f9" row is dropped.
                site.Add("http://jinhua.kfw001.com/zufang/notagency.html", "<div class=\"rentlistbox clearfix\">" + Kfw001Dl("f9 dd1", "/rent/1.html", " 两室 ", "2014-05-06")
                    + Kfw001Dl("dd1 f9", "/rent/9.html", "旧", "2014-05-06") + "</div>");
                // Page 2's container has only the "rentlistbox" class, without "clearfix", and its
                // rows are still read.
                site.Add("http://jinhua.kfw001.com/zufang/notagency-page2.html", "<div class=\"rentlistbox\">" + Kfw001Dl("f9 dd1", "rent/2.html", "三室", "2014-05-07") + "</div>");
                // Detail links resolve against the 0579fw.com root.
                site.Add("http://jinhua.0579fw.com/rent/1.html", Kfw001Detail("两室一厅"));
                site.Add("http://jinhua.0579fw.com/rent/2.html", Kfw001Detail("三室一厅"));
                // City selects the jinhua subdomain for the list pages.
                List<RemindHouseInfo> infos = Pages.Crawl<Kfw001Spider>(SpiderType.Rent, k => k.City = "金华");
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://jinhua.0579fw.com/rent/1.html", "两室", May6, "两室一厅");
                Check(infos[1], "http://jinhua.0579fw.com/rent/2.html", "三室", May7, "三室一厅");
                Assert.Equal(HouseDataType.Rent, infos[0].HouseData.DataType);
            }
        }

        [Fact]
        public void Mzhw()
        {
            using (FakeSite site = new FakeSite())
            {
                // a date in any year is read
                site.Add("http://mzhw.com/rent/list-u1.html", "<table class=\"FyList\"><tr><td class=\"info\">" + A("view-1.html", "两室")
                    + " 2014-05-06 更新</td><td class=\"info\">" + A("view-9.html", "旧") + " 2013-05-06 更新</td></tr></table>" + A("list-u2.html", "下一页"));
                // Page 2 marks the table with an id rather than a class, and its time has seconds.
                // The 2015 date keeps its 08:30:00 clock part.
                site.Add("http://mzhw.com/rent/list-u2.html", "<table id=\"FyList\"><tr><td class=\"info\">" + A("/rent/view-2.html", "三室")
                    + " 2015-05-07 08:30:00 更新</td></tr></table>");
                site.Add("http://mzhw.com/rent/view-1.html", Doc("两室一厅"));
                site.Add("http://mzhw.com/rent/view-2.html", Doc("三室一厅"));
                site.Add("http://mzhw.com/rent/view-9.html", Doc("旧房"));
                List<RemindHouseInfo> infos = Pages.Crawl<MzhwSpider>(SpiderType.Rent);
                // The 2013 row is kept, so there are three results: both page-1 rows in order,
                // then the page-2 row.
                Assert.Equal(3, infos.Count);
                Check(infos[0], "http://mzhw.com/rent/view-1.html", "两室", May6, "两室一厅");
                // May6.AddYears(-1) is 2014-05-06 minus one year, which is 2013-05-06, matching
                // the row's date.
                Check(infos[1], "http://mzhw.com/rent/view-9.html", "旧", May6.AddYears(-1), "旧房");
                Check(infos[2], "http://mzhw.com/rent/view-2.html", "三室", new DateTime(2015, 5, 7, 8, 30, 0), "三室一厅");
                Assert.Equal(HouseDataType.Rent, infos[0].HouseData.DataType);
            }
        }

        [Fact]
        public void NMG365hf()
        {
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // Rent: rows of the #D7D8EF table, the time in the eighth cell; the header row has no link.
                site.Add("http://www.365hf.com/rent/list-0-0-0-0-0-1-0-1.html", "<table bgcolor=\"#D7D8EF\"><tr><td>标题</td></tr>"
                    + Row(A("show-1.html", " 两室 "), "", "", "", "", "", "", "2014-05-06") + "</table>");
                // Sale: "nrk" cards, the time after "<br/>"; a card without it is dropped.
                site.Add("http://www.365hf.com/house/list-0-0-0-0-0-1-0-1.html", "<div class=\"nrk\">" + A("show-2.html", "三室") + "<br/>2014-05-07 18:36 更新</div>"
                    + "<div class=\"nrk\">" + A("show-9.html", "旧") + "<br>2014-05-07 更新</div>" + A("list-0-0-0-0-0-1-0-2.html", "下一页"));
                // The root-relative "/house/show-3.html" and page 1's bare "show-2.html" both
                // resolve under /house/.
                site.Add("http://www.365hf.com/house/list-0-0-0-0-0-1-0-2.html", "<div class=\"nrk\">" + A("/house/show-3.html", "四室") + "<br/>2014-05-08 更新</div>");
                site.Add("http://www.365hf.com/rent/show-1.html", Doc("两室一厅"));
                site.Add("http://www.365hf.com/house/show-2.html", Doc("三室一厅"));
                site.Add("http://www.365hf.com/house/show-3.html", Doc("四室两厅"));
                RemindHouseInfo rent = Assert.Single(Pages.Crawl<NMG365hfSpider>(SpiderType.Rent));
                Check(rent, "http://www.365hf.com/rent/show-1.html", "两室", May6, "两室一厅");
                Assert.Equal(HouseDataType.Rent, rent.HouseData.DataType);
                List<RemindHouseInfo> infos = Pages.Crawl<NMG365hfSpider>(SpiderType.Sell);
                Assert.Equal(2, infos.Count);
                // "2014-05-07 18:36" keeps its time of day, which is May7 plus 18 hours and 36
                // minutes.
                Check(infos[0], "http://www.365hf.com/house/show-2.html", "三室", May7.AddHours(18).AddMinutes(36), "三室一厅");
                Check(infos[1], "http://www.365hf.com/house/show-3.html", "四室", new DateTime(2014, 5, 8), "四室两厅");
                Assert.Equal(HouseDataType.Sell, infos[0].HouseData.DataType);
            }
        }

        private static string P0570fcRow(string href, string title, string time)
        {
            // Each listing is a div.conf with the link, then span.time.
            return "<div class=\"conf\">" + A(href, title) + "<span class=\"time\">" + time + "</span></div>";
        }

        [Fact]
        public void P0570fc()
        {
            // This is the full first-page URL with its query left as is. Page 2 comes from the
            // "下一页" link.
            const string List = "http://www.0570fc.com/houseslist.asp?pages=1&s_keyword=%CA%E4%C8%EB%B7%BF%D4%B4%B5%D8%D6%B7%BB%F2%D0%A1%C7%F8%C3%FB%B3%C6&s_buildtype=0&s_usetype=0&s_housestype=0&s_decorate=0&s_money1=0&s_money2=0&s_money=0&s_areaid=0&s_housesselect=2&s_grorzj=1";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                // The "面议" row has no date and is expected to be dropped. The bare href
                // "show.asp?id=1" is expected to resolve under /houses/.
                site.Add(List, "<div id=\"listframe\">" + P0570fcRow("show.asp?id=1", "两室", "2014-05-06") + P0570fcRow("show.asp?id=9", "旧", "面议")
                    + "</div>" + A("houseslist.asp?pages=2", "下一页"));
                // The registered page-2 URL is the host root joined with the link's bare href.
                site.Add("http://www.0570fc.com/houseslist.asp?pages=2", "<div id=\"listframe\">" + P0570fcRow("/houses/show.asp?id=2", "三室", "2014-05-07") + "</div>");
                site.Add("http://www.0570fc.com/houses/show.asp?id=1", Doc("两室一厅"));
                site.Add("http://www.0570fc.com/houses/show.asp?id=2", Doc("三室一厅"));
                List<RemindHouseInfo> infos = Pages.Crawl<P0570fcSpider>(SpiderType.Rent);
                Assert.Equal(2, infos.Count);
                Check(infos[0], "http://www.0570fc.com/houses/show.asp?id=1", "两室", May6, "两室一厅");
                Check(infos[1], "http://www.0570fc.com/houses/show.asp?id=2", "三室", May7, "三室一厅");
            }
        }
    }
}
