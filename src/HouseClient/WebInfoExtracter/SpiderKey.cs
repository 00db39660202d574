/*
 * The collection type and search conditions a Spider hands to its Listpager, and that each
 * RemindHouseInfo also holds.
 */
namespace HouseClient.WebInfoExtracter
{
    /// <summary>
    /// 采集类型：出租、出售
    /// </summary>
    public enum SpiderType
    {
        Rent,
        Sell
    }

    /// <summary>
    /// 采集条件：类型、城市、区域(物业名称)、关键字
    /// </summary>
    public class SpiderKey
    {
        public SpiderType SpiderType;
        public HouseDataSubType SubType;
        public string City = string.Empty;
        public string Wymc = string.Empty;
        public string Keyword = string.Empty;
    }
}
