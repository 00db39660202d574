/*
 * One house found on a list page: its URL, title and publish time, plus the HouseData parsed from
 * its detail page and attached through Adapter; its SpiderKey is fixed at construction.
 */
using System;

namespace HouseClient.WebInfoExtracter
{
    /// <summary>
    /// 列表页采到的一条房源：地址、标题、发布时间，以及详细页解析出的数据
    /// </summary>
    public class RemindHouseInfo
    {
        public RemindHouseInfo(SpiderKey key)
        {
            Key = key;
        }

        public SpiderKey Key { get; private set; }
        public string PageURL = string.Empty;
        public string Title = string.Empty;
        /// <summary>
        /// 发布(更新)时间，由PerDataExtracter.TryParseTime设置
        /// </summary>
        public DateTime PublishTime;
        /// <summary>
        /// 详细页数据
        /// </summary>
        public HouseData HouseData;

        /// <summary>
        /// 把详细页解析出的数据放到房源上
        /// </summary>
        public static void Adapter(HouseData data, ref RemindHouseInfo info)
        {
            // Replaces any HouseData already set on info.
            info.HouseData = data;
        }
    }
}
