/*
 * Reads a current floor and a total floor from free text. Both values stay 0 when no number is
 * found, and null text counts as empty.
 */
using System.Text.RegularExpressions;

namespace HouseClient
{
    /// <summary>
    /// 楼层：所在楼层、总楼层
    /// </summary>
    public class HouseFloor
    {
        /// <summary>
        /// 所在楼层
        /// </summary>
        public int ProFloor;
        /// <summary>
        /// 总楼层
        /// </summary>
        public int FloorNum;

        /// <summary>
        /// 从"6/18"、"6层/共18层"、"第6层(共18层)"、"6F/18F"读出楼层；带"共"或"总"的数字是总楼层，
        /// 其余的第一个数字是所在楼层，没有"共"、"总"时第二个数字是总楼层
        /// </summary>
        public static HouseFloor Create1(string text)
        {
            HouseFloor floor = new HouseFloor();
            text = text ?? string.Empty;
            // For "第6层(共18层)", "共18" sets FloorNum to 18 and is cut out, leaving "第6层(层)". The
            // first remaining number, 6, then becomes ProFloor. Up to three characters that are
            // neither digits nor '/' may sit between 共 or 总 and the number.
            Match total = Regex.Match(text, @"[共总][^\d/]{0,3}(\d{1,9})");
            if (total.Success)
            {
                floor.FloorNum = int.Parse(total.Groups[1].Value);
                text = text.Remove(total.Index, total.Length);
            }
            MatchCollection numbers = Regex.Matches(text, @"\d{1,9}");
            if (numbers.Count > 0)
            {
                floor.ProFloor = int.Parse(numbers[0].Value);
            }
            // For "6/18" there is no 共 or 总, so ProFloor is 6 and FloorNum is 18. With a single
            // number only ProFloor is set.
            if (!total.Success && numbers.Count > 1)
            {
                floor.FloorNum = int.Parse(numbers[1].Value);
            }
            return floor;
        }
    }
}
