/*
 * String helpers for page parsers: cutting text between markers, stripping tags and strings,
 * comparing, and converting URLs, cookies and Chinese numerals. Every TrySubString overload and
 * GetSubStrings go through Cut. Cut searches ordinally from a position and returns where the next
 * search may begin; the overloads differ only in skip and trim. Null inputs lead to false, empty
 * strings or empty lists rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace HouseClient.WebInfoExtracter
{
    /// <summary>
    /// 字符串截取、清理等辅助方法
    /// </summary>
    public static class FFHelper
    {
        #region 截取

        /// <summary>
        /// 截取第一个start与其后第一个end之间的文字（不含两者）；start为空从头开始，end为空截到末尾。
        /// 失败时result为空串
        /// </summary>
        public static bool TrySubString1(this string s, string start, string end, out string result)
        {
            // "a[b]c" with "[" and "]" gives "b". The end marker is searched for only after the
            // start marker.
            return Cut(s, 0, start, 0, end, false, out result) >= 0;
        }

        /// <summary>
        /// 同上，但end从start之后再跳过skip个字符处开始找；结果仍从start之后开始
        /// </summary>
        public static bool TrySubString1(this string s, string start, int skip, string end, out string result)
        {
            // For "(a)b)" with start "(", skip 2 and end ")", the search for ")" begins at index 3
            // and finds index 4, so the result is "a)b".
            return Cut(s, 0, start, skip, end, false, out result) >= 0;
        }

        /// <summary>
        /// 同TrySubString1，结果去掉首尾空白
        /// </summary>
        public static bool TrySubString2(this string s, string start, string end, out string result)
        {
            // TrySubString2, 3 and 4 behave identically.
            return Cut(s, 0, start, 0, end, true, out result) >= 0;
        }

        /// <summary>
        /// 同TrySubString1，结果去掉首尾空白
        /// </summary>
        public static bool TrySubString3(this string s, string start, string end, out string result)
        {
            return Cut(s, 0, start, 0, end, true, out result) >= 0;
        }

        /// <summary>
        /// 同TrySubString1，结果去掉首尾空白
        /// </summary>
        public static bool TrySubString4(this string s, string start, string end, out string result)
        {
            return Cut(s, 0, start, 0, end, true, out result) >= 0;
        }

        /// <summary>
        /// html中每一段start与end之间的文字，依次排列；clearStrs不为空时从每段中去掉这些字符串
        /// </summary>
        public static string[] GetSubStrings(string html, string start, string end, string[] clearStrs)
        {
            List<string> list = new List<string>();
            string piece;
            int pos = 0;
            // Each pass resumes just past the previous end marker, so pieces never overlap:
            // "<b>1</b><b>2</b>" with "<b>" and "</b>" gives ["1", "2"]. The loop stops at the end
            // of the text or at the first pair that is not found.
            while (html != null && pos < html.Length && (pos = Cut(html, pos, start, 0, end, false, out piece)) >= 0)
            {
                // With clearStrs null, ClearStrings returns the piece unchanged.
                list.Add(piece.ClearStrings(clearStrs));
            }
            return list.ToArray();
        }

        /// <summary>
        /// 从pos起截取start与end之间的文字，返回end之后的位置，失败返回-1（result为空串）
        /// </summary>
        private static int Cut(string s, int pos, string start, int skip, string end, bool trim, out string result)
        {
            result = string.Empty;
            if (s == null)
            {
                return -1;
            }
            // An empty start means the cut begins at pos itself.
            int from = pos;
            if (!string.IsNullOrEmpty(start))
            {
                int i = s.IndexOf(start, pos, StringComparison.Ordinal);
                if (i < 0)
                {
                    return -1;
                }
                from = i + start.Length;
            }
            int to = s.Length, next = s.Length;
            if (!string.IsNullOrEmpty(end))
            {
                // Math.Min keeps the start index within the string when skip runs past its end,
                // and a negative skip counts as 0.
                to = s.IndexOf(end, Math.Min(from + Math.Max(skip, 0), s.Length), StringComparison.Ordinal);
                if (to < 0)
                {
                    return -1;
                }
                // Without an end marker the rest of the text is taken and s.Length is returned,
                // which ends the GetSubStrings loop.
                next = to + end.Length;
            }
            result = s.Substring(from, to - from);
            if (trim)
            {
                result = result.Trim();
            }
            return next;
        }

        /// <summary>
        /// 每一个&lt;tag ...&gt;...&lt;/tag&gt;标签之间的html，依次排列
        /// </summary>
        public static List<string> SplitByHtmlElement(this string html, string tag)
        {
            if (string.IsNullOrEmpty(html) || string.IsNullOrEmpty(tag))
            {
                return new List<string>();
            }
            string t = Regex.Escape(tag);
            // The match is non-greedy, so nested tags of the same name end at the first closing
            // tag: "<div><div>a</div></div>" gives "<div>a". After the tag name there must be
            // whitespace or '>', so tag "t" does not match "<td>". Singleline lets the content
            // span several lines.
            return Regex.Matches(html, "<" + t + @"(?:\s[^>]*)?>(.*?)</" + t + @"\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }

        /// <summary>
        /// 按separator拆分，去掉首尾空白和空项
        /// </summary>
        public static List<string> ConvertToStringList(string s, char separator)
        {
            // "a; ;b" with ';' gives ["a", "b"].
            return (s ?? string.Empty).Split(separator).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        }

        #endregion

        #region 清理

        /// <summary>
        /// 去掉标签（及脚本、样式、注释），解码html实体，去掉首尾空白；null得到空串
        /// </summary>
        public static string ClearHTML(this string s)
        {
            if (s == null)
            {
                return string.Empty;
            }
            // Scripts and styles are removed together with their contents, and \1 makes the
            // closing tag match the opening one. Comments and then all remaining tags follow.
            s = Regex.Replace(s, @"<(script|style)\b.*?</\1\s*>|<!--.*?-->|<[^>]*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Decoding comes after stripping, so text such as "&lt;b&gt;" survives as "<b>".
            // Interior non-breaking spaces become plain spaces.
            return WebUtility.HtmlDecode(s).Replace('\u00A0', ' ').Trim();
        }

        /// <summary>
        /// 去掉每一个给出的字符串（空的跳过）
        /// </summary>
        public static string ClearStrings(this string s, params string[] strs)
        {
            if (s == null || strs == null)
            {
                return s ?? string.Empty;
            }
            // Strings are removed in the given order, so an earlier removal can break up a later
            // one.
            foreach (string str in strs.Where(x => !string.IsNullOrEmpty(x)))
            {
                s = s.Replace(str, string.Empty);
            }
            return s;
        }

        /// <summary>
        /// 先ClearHTML，再ClearStrings，最后去掉首尾空白
        /// </summary>
        public static string ClearHtmlAndStrings(this string s, params string[] strs)
        {
            // ClearHTML already trims, but removing strings can leave fresh whitespace at the
            // ends.
            return s.ClearHTML().ClearStrings(strs).Trim();
        }

        #endregion

        #region 比较

        /// <summary>
        /// 包含（任一为null时为false）
        /// </summary>
        public static bool ContainsString(this string s, string value)
        {
            return s != null && value != null && s.Contains(value);
        }

        /// <summary>
        /// 完全相等（区分大小写，不去空白）
        /// </summary>
        public static bool EqualsString(this string s, string value)
        {
            return string.Equals(s, value, StringComparison.Ordinal);
        }

        /// <summary>
        /// 两者都去掉所有空白后包含
        /// </summary>
        public static bool ContainsStringByClearSpace(this string s, string value)
        {
            // All whitespace is removed from both, so "3 室2厅" contains "3室".
            return s != null && value != null && Regex.Replace(s, @"\s+", string.Empty).Contains(Regex.Replace(value, @"\s+", string.Empty));
        }

        #endregion

        #region 转换

        /// <summary>
        /// 相对地址按baseUrl变为绝对地址；绝对地址和空串原样返回
        /// </summary>
        public static string GetAbsoluteUrl(this string url, string baseUrl)
        {
            Uri baseUri, abs;
            // Mono takes "/path" for an absolute file URI, so a leading "/" always counts as relative.
            if (string.IsNullOrEmpty(url) || (!url.StartsWith("/") && Uri.TryCreate(url, UriKind.Absolute, out abs)))
            {
                return url ?? string.Empty;
            }
            return Uri.TryCreate(baseUrl, UriKind.Absolute, out baseUri) && Uri.TryCreate(baseUri, url, out abs) ? abs.AbsoluteUri : url;
        }

        /// <summary>
        /// "k=v; k2=v2"形式的cookie字符串转为该域名下的Cookie
        /// </summary>
        public static CookieCollection GetCookieCollection(string cookie, string domain)
        {
            CookieCollection cookies = new CookieCollection();
            foreach (string pair in ConvertToStringList(cookie, ';'))
            {
                // i > 0 skips pairs with no name. The value keeps everything after the first '=',
                // so "t=a=b" gives the value "a=b".
                int i = pair.IndexOf('=');
                if (i > 0)
                {
                    cookies.Add(new Cookie(pair.Substring(0, i).Trim(), pair.Substring(i + 1).Trim(), "/", domain));
                }
            }
            return cookies;
        }

        /// <summary>
        /// 阿拉伯数字或中文数字转为整数："三十"得30，"一百零五"得105，"两"得2；读不出得0
        /// </summary>
        public static int ParseToLowerInt(this string s)
        {
            int value;
            // Arabic digits take priority, so "3室" gives 3. A run of digits too long for an int
            // gives 0.
            Match m = Regex.Match(s ?? string.Empty, @"\d+");
            if (m.Success)
            {
                return int.TryParse(m.Value, out value) ? value : 0;
            }
            // With no Chinese numeral, m.Value is empty, the loop is skipped and 0 is returned.
            m = Regex.Match(s ?? string.Empty, "[零〇一二两三四五六七八九十百千万]+");
            int total = 0, section = 0, digit = 0;
            foreach (char c in m.Value)
            {
                // 两 reads as 二 and 〇 as 零. Since 零 is digit 0, "一百零五" gives 100 from 一百 and then
                // 5, for 105.
                int d = "零一二三四五六七八九".IndexOf(c == '两' ? '二' : c == '〇' ? '零' : c);
                if (d >= 0)
                {
                    digit = d;
                    continue;
                }
                if (c == '万')
                {
                    // "三万五千" gives (0+0+3)*10000 = 30000 at 万, then 五千 adds 5000, for 35000.
                    total = (total + section + digit) * 10000;
                    section = 0;
                }
                else
                {
                    // "十二"里的"十"前面没有数字，按一十算
                    section += (digit == 0 && c == '十' ? 1 : digit) * (c == '十' ? 10 : c == '百' ? 100 : 1000);
                }
                digit = 0;
            }
            // A trailing digit counts as units: "二十三" gives section 20 plus digit 3, which is 23.
            return total + section + digit;
        }

        #endregion
    }
}
