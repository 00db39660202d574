/*
 * Turns text snippets cut from house pages into typed values on a RemindHouseInfo or HouseData.
 * Each Try method writes its target only on success and returns false otherwise, so a caller can
 * try several snippets in turn. TryParseTime checks absolute dates first, then today, yesterday or
 * the day before, then ages such as "3分钟前", then "just now". Numbers, layouts and floors are read
 * after FFHelper.ClearHTML, and the regexes are built once as static fields.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using HtmlElement = Openlab.Utils.Html.HtmlElement;

namespace HouseClient.WebInfoExtracter
{
    /// <summary>
    /// 从截取到的文字中读出时间、价格、面积、户型、楼层等数据
    /// </summary>
    public static class PerDataExtracter
    {
        /// <summary>
        /// 阿拉伯数字或中文数字
        /// </summary>
        private const string Num = @"(\d+|[零〇一二两三四五六七八九十百]+)";
        /// <summary>
        /// 日期后可有的时间：18:36、18:36:05、18时36分
        /// </summary>
        private const string Clock = @"(?:\s*(?<h>\d{1,2})[:：时](?<m>\d{1,2})?(?:[:：分](?<s>\d{1,2}))?)?";
        /// <summary>
        /// The year must be 19xx or 20xx, so two-digit years and other numbers in the text are not
        /// taken as dates; the clock part is optional.
        /// </summary>
        private static readonly Regex DateRegex = new Regex(@"(?<y>(?:19|20)\d{2})\s*[-/.年]\s*(?<M>\d{1,2})\s*[-/.月]\s*(?<d>\d{1,2})\s*[日号]?" + Clock);
        private static readonly Regex DayRegex = new Regex(@"(?<day>[今昨前])[天日]" + Clock);
        /// <summary>
        /// The trailing "前" is not required, so "3天" alone also counts as three days ago.
        /// </summary>
        private static readonly Regex AgoRegex = new Regex(Num + @"\s*(?<u>秒|分钟?|个?小时|个?钟头|天|周|星期|个月)");
        /// <summary>
        /// Chinese numerals are accepted, and 房 stands in for 室, so "两房" matches as well as
        /// "3室2厅1卫"; the hall and bathroom parts are optional.
        /// </summary>
        private static readonly Regex LayoutRegex = new Regex(Num + @"\s*[室房](?:\s*" + Num + @"\s*厅)?(?:\s*" + Num + @"\s*卫)?");

        /// <summary>
        /// 发布时间："2015-02-18 18:36"、"2013/3/6"、"2013年3月6日"、"2013.03.06"，"今天"、"昨天 18:36"、"前天"，
        /// "3分钟前"、"2小时前"、"三天前"（"前"可省），"刚刚"；读不出时返回false，info不变
        /// </summary>
        public static bool TryParseTime(string text, ref RemindHouseInfo info)
        {
            // Rewriting "半小时" first lets AgoRegex read it, so "半小时前" becomes 30 minutes before
            // now.
            text = (text ?? string.Empty).Replace("半小时", "30分钟");
            // Each date match is tried in turn, so an impossible one such as the 30th of February
            // is skipped in favour of a later valid date.
            foreach (Match d in DateRegex.Matches(text))
            {
                if (TrySetTime(ref info, int.Parse(d.Groups["y"].Value), int.Parse(d.Groups["M"].Value), int.Parse(d.Groups["d"].Value), d))
                {
                    return true;
                }
            }
            Match m = DayRegex.Match(text);
            if (m.Success)
            {
                // The index of the matched character is the number of days back: 今 gives 0, 昨 1, 前
                // 2.
                DateTime day = DateTime.Today.AddDays(-"今昨前".IndexOf(m.Groups["day"].Value, StringComparison.Ordinal));
                // The result is returned as it is, so an impossible clock such as "今天 25:00"
                // yields false without trying the relative forms.
                return TrySetTime(ref info, day.Year, day.Month, day.Day, m);
            }
            DateTime now = DateTime.Now;
            if ((m = AgoRegex.Match(text)).Success)
            {
                int n = m.Groups[1].Value.ParseToLowerInt();
                string u = m.Groups["u"].Value;
                // Units are told apart by one character: 秒 by its last, 分 and 分钟 by their first
                // (分钟 ends in 钟), 小时 and 钟头 by 时 or 头, then 天 and 个月; what remains, 周 and 星期,
                // counts as weeks, so "2星期" is 14 days back.
                char last = u[u.Length - 1];
                info.PublishTime = last == '秒' ? now.AddSeconds(-n)
                    : u[0] == '分' ? now.AddMinutes(-n)
                    : last == '时' || last == '头' ? now.AddHours(-n)
                    : last == '天' ? now.AddDays(-n)
                    : last == '月' ? now.AddMonths(-n)
                    : now.AddDays(-7 * n);
                return true;
            }
            if (text.Contains("刚刚") || text.Contains("刚才"))
            {
                info.PublishTime = now;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 年月日加上m中的时分秒（没有为0）设为发布时间；日期无效时返回false
        /// </summary>
        private static bool TrySetTime(ref RemindHouseInfo info, int year, int month, int day, Match m)
        {
            DateTime time;
            // A missing hour, minute or second becomes 0, so "18:36" gives hour 18, minute 36,
            // second 0.
            string s = string.Format("{0}-{1}-{2} {3}:{4}:{5}", year, month, day,
                m.Groups["h"].Success ? m.Groups["h"].Value : "0",
                m.Groups["m"].Success ? m.Groups["m"].Value : "0",
                m.Groups["s"].Success ? m.Groups["s"].Value : "0");
            // Exact parsing with the invariant culture rejects out-of-range parts such as month 13
            // or hour 24 by returning false instead of throwing.
            if (!DateTime.TryParseExact(s, "yyyy-M-d H:m:s", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return false;
            }
            info.PublishTime = time;
            return true;
        }

        /// <summary>
        /// 价格：第一个数字，单位按调用者截取的（出售为万，出租为元）
        /// </summary>
        public static bool TryParsePrice(string text, ref HouseData data)
        {
            return TryParseNumber(text, ref data.Price);
        }

        /// <summary>
        /// 建筑面积：第一个数字
        /// </summary>
        public static bool TryParseBuildArea(string text, ref HouseData data)
        {
            return TryParseNumber(text, ref data.BuildArea);
        }

        /// <summary>
        /// 物业费：第一个数字
        /// </summary>
        public static bool TryParsePropFee(string text, ref HouseData data)
        {
            return TryParseNumber(text, ref data.PropFee);
        }

        /// <summary>
        /// 去掉标签和千分位逗号后的第一个数字放入value；没有数字时返回false，value不变
        /// </summary>
        private static bool TryParseNumber(string text, ref float value)
        {
            float number;
            // Commas are removed so "1,200.5" reads as 1200.5; only the first number counts, and a
            // minus sign is not part of it.
            Match m = Regex.Match(FFHelper.ClearHTML(text).Replace(",", string.Empty), @"\d+(?:\.\d+)?");
            if (!m.Success || !float.TryParse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return false;
            }
            value = number;
            return true;
        }

        /// <summary>
        /// 户型：整段文字（去掉标签）中有户型时读出
        /// </summary>
        public static bool TryParseHouseType1(string text, ref HouseData data)
        {
            return TryParseHouseType(text, false, ref data);
        }

        /// <summary>
        /// 户型：文字跨几个单元格时（如截到"&lt;/tr&gt;"），只读其中"3室2厅1卫"这一段
        /// </summary>
        public static bool TryParseHouseType2(string text, ref HouseData data)
        {
            return TryParseHouseType(text, true, ref data);
        }

        /// <summary>
        /// layoutOnly chooses what HouseType receives: the matched part alone, e.g. "3室2厅1卫" out of
        /// "3室2厅1卫 南北通透", or the whole cleaned text; without a match data stays unchanged.
        /// </summary>
        private static bool TryParseHouseType(string text, bool layoutOnly, ref HouseData data)
        {
            string clear = FFHelper.ClearHTML(text);
            Match m = LayoutRegex.Match(clear);
            if (!m.Success)
            {
                return false;
            }
            data.HouseType = new HouseType(layoutOnly ? m.Value : clear);
            return true;
        }

        /// <summary>
        /// 楼层：文字（去掉标签）中有数字时按HouseFloor.Create1读出
        /// </summary>
        public static bool TryParseHouseFloor(string text, ref HouseData data)
        {
            string clear = FFHelper.ClearHTML(text);
            // Only an Arabic digit qualifies, so text with Chinese numerals alone, such as "五层",
            // returns false and leaves data unchanged.
            if (!Regex.IsMatch(clear, @"\d"))
            {
                return false;
            }
            data.HouseFloor = HouseFloor.Create1(clear);
            return true;
        }

        /// <summary>
        /// 建筑年份："2005年"、"建于2005年"得2005；小于100的数按房龄算（今年减去它）；读不出得0
        /// </summary>
        public static int ParseHouseYear(string text)
        {
            int n;
            // Only the first run of digits is read; a run too long for int gives 0.
            Match m = Regex.Match(FFHelper.ClearHTML(text), @"\d+");
            if (!m.Success || !int.TryParse(m.Value, out n))
            {
                return 0;
            }
            // Four-digit numbers are years; under 100 is an age, e.g. 8 gives the current year
            // minus 8; 100 to 999 and over 9999 give 0.
            return n >= 1000 && n <= 9999 ? n : n < 100 ? DateTime.Now.Year - n : 0;
        }

        /// <summary>
        /// 图片：地址取src（为空时取data-src、data-original、original）；alt、title或地址中有"户型"的是户型图，其余是实景图
        /// </summary>
        public static HouseImage ParseHouseImageByImageHtmlElement(HtmlElement img)
        {
            string src = string.Empty;
            // The first non-empty attribute wins; when all four are empty, src stays empty.
            foreach (string name in new[] { "src", "data-src", "data-original", "original" })
            {
                if ((src = img.GetAttributeString(name, string.Empty).Trim()).Length > 0)
                {
                    break;
                }
            }
            // "户型" in the alt, the title or the chosen address marks a floor plan.
            bool plan = (img.GetAttributeString("alt", string.Empty) + img.GetAttributeString("title", string.Empty) + src).Contains("户型");
            return new HouseImage { Image = src, ImageType = plan ? HouseImageEnum.House : HouseImageEnum.View };
        }
    }
}
