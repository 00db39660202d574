/*
 * Tests the helpers the spiders are built on. These cover text cutting and HTML clean-up, number,
 * time, floor, price and year parsing, element lookup by id, class or attribute, and the crawl
 * loop, run against a fake site that records each request. Time and AssertAgo wrap
 * PerDataExtracter.TryParseTime, which writes its result into a RemindHouseInfo by reference. Find
 * looks up elements in the shared Dom markup. The crawl tests register pages on a FakeSite, run
 * Pages.Crawl, and then count the requests made through Requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HouseClient;
using HouseClient.WebInfoExtracter;
using HouseClient.WebInfoExtracter.Website;
using Openlab.Utils.Html;
using Xunit;

namespace wex_Other1.Tests
{
    /// <summary>
    /// The rules that the spiders and parsers rest on: text cuts and clean-up, value parsers,
    /// element lookups, the crawl loop and the house record.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Sentinel publish time: a failed parse should leave it in place, which shows the info was
        /// not written to.
        /// </summary>
        private static readonly DateTime Unset = new DateTime(2000, 1, 1);

        /// <summary>
        /// Presets PublishTime to Unset before the call, so the out value is either the parsed time
        /// or Unset.
        /// </summary>
        private static bool Time(string text, out DateTime time)
        {
            RemindHouseInfo info = new RemindHouseInfo(new SpiderKey());
            info.PublishTime = Unset;
            bool ok = PerDataExtracter.TryParseTime(text, ref info);
            time = info.PublishTime;
            return ok;
        }

        /// <summary>
        /// Allows the parsed time to be up to 60 seconds earlier or 5 seconds later than now minus
        /// the expected gap, since the clock moves between the parse and the check.
        /// </summary>
        private static void AssertAgo(string text, TimeSpan ago)
        {
            DateTime time;
            Assert.True(Time(text, out time), text);
            Assert.InRange((DateTime.Now - ago - time).TotalSeconds, -5, 60);
        }

        // ---- FFHelper ----

        [Fact]
        public void TrySubString1FailsOnMissingMarkerAndOpensOnEmptyOne()
        {
            string r;
            // A missing start or end marker returns false and sets the output to the empty string,
            // not null.
            Assert.False("a[b]c".TrySubString1("<", "]", out r));
            Assert.Equal(string.Empty, r);
            Assert.False("a[b]c".TrySubString1("[", ">", out r));
            Assert.Equal(string.Empty, r);
            // the end marker is looked for only after the start marker
            Assert.True("]a[b]c]".TrySubString1("[", "]", out r));
            Assert.Equal("b", r);
            // An empty start marker cuts from the start of the text, and an empty end marker cuts
            // to its end.
            Assert.True("a[b]c".TrySubString1("", "]", out r));
            Assert.Equal("a[b", r);
            Assert.True("a[b]c".TrySubString1("[", "", out r));
            Assert.Equal("b]c", r);
        }

        [Fact]
        public void TrySubString1WithSkipLooksForEndPastTheLabelCell()
        {
            const string Cells = "<td>户 型：</td><td>3室2厅</td>";
            string r;
            // The skip count moves the end search past the label's own closing tag. The cut then
            // holds the next cell's markup, which ClearHTML reduces to the value; without the
            // skip, the first "</td>" ends the cut at once and it is empty.
            Assert.True(Cells.TrySubString1("户 型：", 10, "</td>", out r));
            Assert.Equal("</td><td>3室2厅", r);
            Assert.Equal("3室2厅", r.ClearHTML());
            Assert.True(Cells.TrySubString1("户 型：", "</td>", out r));
            Assert.Equal(string.Empty, r);
        }

        [Fact]
        public void ClearHTMLDropsTagsAndScriptsAndDecodesEntities()
        {
            // Removes tags and script content, decodes &amp;, turns the break plus &nbsp; into one
            // space and trims the ends.
            Assert.Equal("a&b c", "<td> <b>a&amp;b</b><script>var x='<i>';</script><br/>&nbsp;c </td>".ClearHTML());
        }

        [Fact]
        public void ParseToLowerIntReadsChineseNumeralsAndDigits()
        {
            // Reads tens, a leading 十 as ten, 两 as two, and 零 as a placeholder in 一百零五; digits
            // inside other text are read as well.
            Assert.Equal(30, "三十".ParseToLowerInt());
            Assert.Equal(12, "十二".ParseToLowerInt());
            Assert.Equal(2, "两".ParseToLowerInt());
            Assert.Equal(105, "一百零五".ParseToLowerInt());
            Assert.Equal(15, "共15层".ParseToLowerInt());
        }

        [Fact]
        public void GetAbsoluteUrlResolvesRelativeLinksAgainstTheBase()
        {
            const string Base = "http://www.x.cn/list/p.asp?page=2";
            // Root-relative paths take the base's host, plain relative paths take the base's
            // folder without the page name or query, and absolute URLs are kept as they are.
            Assert.Equal("http://www.x.cn/a/1.html", "/a/1.html".GetAbsoluteUrl(Base));
            Assert.Equal("http://www.x.cn/list/a/1.html", "a/1.html".GetAbsoluteUrl(Base));
            Assert.Equal("http://y.cn/b.html", "http://y.cn/b.html".GetAbsoluteUrl(Base));
        }

        [Fact]
        public void SplitByHtmlElementGivesEachElementsInnerHtmlOfThatTagOnly()
        {
            // Tag names match regardless of case, a longer tag starting with the same letter does
            // not match, and nested markup in the inner HTML is kept.
            Assert.Equal(new[] { "出租", "<b>住宅</b>" },
                "<a href=\"/r\">出租</a> &gt; <abbr>x</abbr><A class=\"c\"><b>住宅</b></A>".SplitByHtmlElement("a"));
        }

        // ---- PerDataExtracter ----

        [Fact]
        public void TryParseTimeReadsRelativeTimes()
        {
            // Minutes, hours and days before now are all read, with Chinese or Arabic numerals.
            AssertAgo("3分钟前", TimeSpan.FromMinutes(3));
            AssertAgo("2小时前", TimeSpan.FromHours(2));
            AssertAgo("三天前", TimeSpan.FromDays(3));
            // Tiboo's normalised forms carry no 前
            AssertAgo("30分", TimeSpan.FromMinutes(30));
            DateTime time;
            // "昨天" gives midnight at the start of yesterday, not a time 24 hours ago.
            Assert.True(Time("昨天", out time));
            Assert.Equal(DateTime.Today.AddDays(-1), time);
        }

        [Fact]
        public void TryParseTimeReadsAbsoluteDates()
        {
            DateTime time;
            // Leading label text is skipped; dash, Chinese year-month-day and slash forms are
            // read, with an optional time of day.
            Assert.True(Time("更新：2015-02-18 18:36", out time));
            Assert.Equal(new DateTime(2015, 2, 18, 18, 36, 0), time);
            Assert.True(Time("2013年3月6日", out time));
            Assert.Equal(new DateTime(2013, 3, 6), time);
            Assert.True(Time("2013/3/6", out time));
            Assert.Equal(new DateTime(2013, 3, 6), time);
        }

        [Fact]
        public void TryParseTimeLeavesInfoUnchangedWhenNothingParses()
        {
            // A bare number, a price word and an impossible day of month all return false and
            // leave Unset in place.
            foreach (string text in new[] { "20", "面议", "2013-02-30" })
            {
                DateTime time;
                Assert.False(Time(text, out time), text);
                Assert.Equal(Unset, time);
            }
        }

        [Fact]
        public void TryParseHouseFloorReadsFloorAndTotal()
        {
            HouseData data = new HouseData();
            // The slash form gives current floor then total.
            Assert.True(PerDataExtracter.TryParseHouseFloor("6/18", ref data));
            Assert.Equal(6, data.HouseFloor.ProFloor);
            Assert.Equal(18, data.HouseFloor.FloorNum);
            data = new HouseData();
            // The floor is read from markup, and total-first text still yields the current floor
            // in ProFloor.
            Assert.True(PerDataExtracter.TryParseHouseFloor("<td>共18层 第6层</td>", ref data));
            Assert.Equal(6, data.HouseFloor.ProFloor);
            Assert.Equal(18, data.HouseFloor.FloorNum);
            HouseFloor before = data.HouseFloor;
            Assert.False(PerDataExtracter.TryParseHouseFloor("高层", ref data));
            // On failure the same HouseFloor object is kept, not replaced by a new one.
            Assert.Same(before, data.HouseFloor);
        }

        [Fact]
        public void TryParsePriceAndAreaReadTheNumberInsideMarkupAndUnit()
        {
            HouseData data = new HouseData();
            // The number is read from inside markup, the unit is ignored, and a thousands comma is
            // accepted.
            Assert.True(PerDataExtracter.TryParseBuildArea("<b>85.5</b>平米", ref data));
            Assert.Equal(85.5f, data.BuildArea);
            Assert.True(PerDataExtracter.TryParsePrice("<em>1,200</em>元/月", ref data));
            Assert.Equal(1200f, data.Price);
            // A price with no number returns false and keeps the earlier price.
            Assert.False(PerDataExtracter.TryParsePrice("面议", ref data));
            Assert.Equal(1200f, data.Price);
        }

        [Fact]
        public void ParseHouseYearReadsYearOrAge()
        {
            // A four-digit number is read as the build year. A small number with 年 is an age,
            // taken from the current year. Text with no number gives 0.
            Assert.Equal(2005, PerDataExtracter.ParseHouseYear("建于<b>2005</b>年"));
            Assert.Equal(DateTime.Now.Year - 5, PerDataExtracter.ParseHouseYear("5年"));
            Assert.Equal(0, PerDataExtracter.ParseHouseYear("不详"));
        }

        // ---- OpenlabHtmlHelper over the stand-in DOM ----

        private const string Dom =
            "<span class=\"t\">out</span>"
            + "<div id=\"list-main\" class=\"box house-list\"><div class=\"house-list\">in</div></div>"
            + "<div id=\"list\"><table><tr><td>1</td><td><a href=\"/r/1.html\">房</a></td></tr></table>"
            + "<span class=\"t\">inner</span><p>p0</p><p>p1<br/>b</p></div>";

        /// <summary>
        /// Parses Dom again on every call and asserts the lookup succeeds, so a test can use the
        /// element directly.
        /// </summary>
        private static HtmlElement Find(TryGetHEByTagEnum mode, string tag, string value)
        {
            HtmlElement e = null;
            Assert.True(HtmlDocument.Create(Dom).TryGetHtmlElement(mode, tag, value, ref e));
            return e;
        }

        [Fact]
        public void TryGetHtmlElementMatchesByEachMode()
        {
            // Id needs an exact id, so "list" skips "list-main". IdContains takes the first id
            // containing the value, and tag names match regardless of case.
            Assert.Equal("list", Find(TryGetHEByTagEnum.Id, "div", "list").Id);
            Assert.Equal("list-main", Find(TryGetHEByTagEnum.IdContains, "DIV", "list").Id);
            Assert.Equal("box house-list", Find(TryGetHEByTagEnum.ClassContains, "div", "house-list").CssClass);
            // Attr compares the whole class: "box house-list" only contains the value
            Assert.Equal("in", Find(TryGetHEByTagEnum.Attr, "div", "house-list").Text);
            // Attr also matches an id equal to the value, since the div with id "list" has no
            // class.
            Assert.Equal("list", Find(TryGetHEByTagEnum.Attr, "div", "list").Id);
        }

        [Fact]
        public void LookupsInsideAnElementStayInsideIt()
        {
            // Searches run only inside the element, so the span with class "t" before it in the
            // document is not returned.
            HtmlElement list = Find(TryGetHEByTagEnum.Id, "div", "list");
            HtmlElement e = null;
            Assert.True(list.TryGetHtmlElement(TryGetHEByTagEnum.Attr, "span", "t", ref e));
            Assert.Equal("inner", e.Text);
            // a table row's link sits in a cell: the row's top link is still found
            HtmlElement tr = list.GetElementsByTagName("tr")[0];
            Assert.True(tr.TryGetTopHtmlElement("a", ref e));
            Assert.Equal("/r/1.html", e.GetAttributeString("href", ""));
            // The index is zero-based. Text drops the break tag, leaving "p1b".
            Assert.True(OpenlabHtmlHelper.TryGetIndexHtmlElementByTagName(list, "p", 1, ref e));
            Assert.Equal("p1b", e.Text);
            // the markup as the page wrote it: spiders search it for "<br/>"
            Assert.Equal("<p>p1<br/>b</p>", e.HTML);
            // An index past the last match returns false and clears the reference to null.
            Assert.False(OpenlabHtmlHelper.TryGetIndexHtmlElementByTagName(list, "p", 2, ref e));
            Assert.Null(e);
        }

        [Fact]
        public void MissingElementGivesFalseAndNull()
        {
            HtmlDocument doc = HtmlDocument.Create(Dom);
            HtmlElement e = doc.GetElementById("list");
            // A failed lookup overwrites a non-null reference with null, and an id that is only a
            // prefix of a real id does not match.
            Assert.False(doc.TryGetHtmlElement(TryGetHEByTagEnum.Id, "div", "lis", ref e));
            Assert.Null(e);
            e = doc.GetElementById("list-main");
            // The element has no link inside it, so the lookup fails and clears the reference.
            Assert.False(e.TryGetTopHtmlElement("a", ref e));
            Assert.Null(e);
        }

        // ---- the crawl (Spider.GetInfos, Listpagers) ----

        private const string QzfclmStart = "http://www.qzfclm.com/cz/?infotype=%B8%F6%C8%CB";

        /// <summary>
        /// Builds one listing row. The detail link is in the second cell and the bracketed time is
        /// in the eighth.
        /// </summary>
        private static string QzfclmPage(string href)
        {
            return "<table bgcolor=\"#f4f4f4\"><tr><td></td><td><a href=\"" + href
                + "\">房</a></td><td></td><td></td><td></td><td></td><td></td><td>[2014-05-06]</td></tr></table>";
        }

        /// <summary>
        /// Counts requests whose first line contains the part. Callers end a part with a space so
        /// that page 2 does not also count page 20.
        /// </summary>
        private static int Requested(FakeSite site, string part)
        {
            return site.Requests.Count(r => r.Split('\n')[0].Contains(part));
        }

        [Fact]
        public void CrawlWhosePagingNeverEndsStopsAtMaxPageCount()
        {
            // Listing pages are registered beyond the page limit. Every page lists the same detail
            // link, and each page still yields one record.
            using (FakeSite site = new FakeSite("gb2312"))
            {
                site.Add("http://www.qzfclm.com/cz/d.html", "<title>房-x</title>");
                site.Add(QzfclmStart, QzfclmPage("d.html"));
                for (int n = 2; n <= Spider.MaxPageCount + 2; n++)
                {
                    site.Add(QzfclmStart + "&PageNo=" + n, QzfclmPage("d.html"));
                }
                List<RemindHouseInfo> infos = Pages.Crawl<QzfclmSpider>(SpiderType.Rent);
                Assert.Equal(Spider.MaxPageCount, infos.Count);
                // the missing PageNo is added, then stepped, keeping the site's casing
                Assert.Equal(1, Requested(site, "&PageNo=2 "));
                Assert.Equal(1, Requested(site, "&PageNo=" + Spider.MaxPageCount + " "));
                // The page after the limit is registered but never requested.
                Assert.Equal(0, Requested(site, "&PageNo=" + (Spider.MaxPageCount + 1) + " "));
                Assert.Equal("http://www.qzfclm.com/cz/d.html", infos[0].PageURL);
                Assert.Equal("房", infos[0].HouseData.Title);
            }
        }

        private const string ZjgzfStart = "http://www.zjgzf.cn/list_search.asp?typeto=2&txtTaox=%25&txtDiduan=%25&txtMianj=%25&txtJiag=%25&xqm=&imageField322.x=20&imageField322.y=14";

        private static string ZjgzfPage(string row, string next)
        {
            // One table of rows plus a "下一页" link giving the next page.
            return "<table bgcolor=\"#FFFFFF\" cellpadding=\"4\">" + row + "</table><a href=\"" + next + "\">下一页</a>";
        }

        /// <summary>
        /// A row with a detail link in the first cell and its time text in the third.
        /// </summary>
        private static string ZjgzfRow(string href, string time)
        {
            return "<tr><td><a href=\"" + href + "\">房</a></td><td></td><td>" + time + "</td></tr>";
        }

        [Fact]
        public void CrawlEndsWhenTheNextPageRepeatsAnEarlierOne()
        {
            // The first page's second row has a price word instead of a time. Page 2's next link
            // leads back to the start page.
            using (FakeSite site = new FakeSite("gb2312"))
            {
                site.Add("http://www.zjgzf.cn/rent/1.html", "");
                site.Add("http://www.zjgzf.cn/rent/2.html", "");
                site.Add(ZjgzfStart, ZjgzfPage(ZjgzfRow("rent/1.html", "2014-05-06") + ZjgzfRow("rent/9.html", "面议"), "list_search.asp?page=2"));
                site.Add("http://www.zjgzf.cn/list_search.asp?page=2", ZjgzfPage(ZjgzfRow("/rent/2.html", "2014-05-07"), ZjgzfStart));
                List<RemindHouseInfo> infos = Pages.Crawl<ZjgzfSpider>(SpiderType.Rent);
                Assert.Equal(new[] { "http://www.zjgzf.cn/rent/1.html", "http://www.zjgzf.cn/rent/2.html" }, infos.Select(i => i.PageURL));
                // The start page is fetched only once, so the loop back ends the crawl instead of
                // repeating pages.
                Assert.Equal(1, Requested(site, "typeto=2"));
                // The row without a parseable time is dropped before its detail page is fetched.
                Assert.Equal(0, Requested(site, "rent/9.html"));
            }
        }

        [Fact]
        public void CrawlEndsOnAPageWithNoListingKept()
        {
            // Page 3 is valid but comes after the empty page 2, so it shows whether the crawl
            // stops there.
            const string Start = "http://www.csgfw.cn/search.php?chid=3&caid=3&mchid=1";
            const string Row = "<div class=\"house-list-body\"><div class=\"appraise\"><a href=\"a/1.html\">房</a>{0}</div></div>";
            using (FakeSite site = new FakeSite("gb2312"))
            {
                site.Add("http://www.csgfw.cn/a/1.html", "");
                site.Add(Start, string.Format(Row, "<span>2014-05-06</span>"));
                // a row without a time is dropped, which leaves page 2 without a listing
                site.Add(Start + "&page=2", string.Format(Row, ""));
                site.Add(Start + "&page=3", string.Format(Row, "<span>2014-05-06</span>"));
                List<RemindHouseInfo> infos = Pages.Crawl<CsgfwSpider>(SpiderType.Sell);
                Assert.Single(infos);
                // A date-only time parses to midnight of that day.
                Assert.Equal(new DateTime(2014, 5, 6), infos[0].PublishTime);
                Assert.Equal(1, Requested(site, "&page=2 "));
                Assert.Equal(0, Requested(site, "&page=3 "));
            }
        }

        // ---- HouseData ----

        [Fact]
        public void PicturesGoByKindAndCheckWantsATitle()
        {
            HouseData data = new HouseData();
            // The "户型图" alt text decides the kind of picture. data-src is used when src is absent,
            // and an empty src adds no picture.
            foreach (HtmlElement img in HtmlDocument.Create("<img src=\"p.jpg\" alt=\"户型图\"><img data-src=\"v.jpg\"><img src=\"\">").GetElementsByTagName("img"))
            {
                data.AddPictureByHouseImage(PerDataExtracter.ParseHouseImageByImageHtmlElement(img));
            }
            Assert.Equal(new[] { "p.jpg" }, data.HouseTypeImages.Select(i => i.Image));
            Assert.Equal(new[] { "v.jpg" }, data.Images.Select(i => i.Image));
            string msg;
            // Check fails with a message while the title is empty and passes once a title is set.
            Assert.False(data.Check(out msg));
            Assert.NotEmpty(msg);
            data.Title = "两室";
            Assert.True(data.Check(out msg));
        }
    }
}
