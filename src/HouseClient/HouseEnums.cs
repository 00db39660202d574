namespace HouseClient
{
    /// <summary>
    /// 数据类型：出租、出售
    /// </summary>
    public enum HouseDataType
    {
        Rent,
        Sell
    }

    /// <summary>
    /// 物业类型：住宅、商铺、写字楼
    /// </summary>
    public enum HouseDataSubType
    {
        House,
        Shop,
        Offic
    }

    /// <summary>
    /// 出租方式：整租、单间、个人
    /// </summary>
    public enum RentType
    {
        Whole,
        Single,
        Person
    }

    /// <summary>
    /// 图片类型：实景图、户型图
    /// </summary>
    public enum HouseImageEnum
    {
        View,
        House
    }
}
