/*
 * Reads the room, hall and bathroom counts from layout text. Each part is found on its own, so
 * "2室1卫" gives Room 2, Hall 0 and Toilet 1.
 */
using System.Text.RegularExpressions;
using HouseClient.WebInfoExtracter;

namespace HouseClient
{
    /// <summary>
    /// 户型：几室几厅几卫
    /// </summary>
    public class HouseType
    {
        public int Room;
        public int Hall;
        public int Toilet;

        /// <summary>
        /// 从"3室2厅1卫"、"三室两厅一卫"这样的文字读出户型，缺少的部分为0
        /// </summary>
        public HouseType(string text)
        {
            Room = Part(text, "[室房]");
            Hall = Part(text, "厅");
            Toilet = Part(text, "卫");
        }

        /// <summary>
        /// 单位前面的数字（阿拉伯数字或中文数字），没有则为0
        /// </summary>
        private static int Part(string text, string unit)
        {
            // The first number written before the unit counts, in digits or Chinese numerals, with
            // optional whitespace between them. "三房两厅" gives Room 3 and Hall 2 through
            // ParseToLowerInt.
            Match m = Regex.Match(text ?? string.Empty, @"(\d+|[零〇一二两三四五六七八九十]+)\s*" + unit);
            return m.Success ? m.Groups[1].Value.ParseToLowerInt() : 0;
        }
    }
}
