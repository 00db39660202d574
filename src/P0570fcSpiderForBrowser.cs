namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 0570房产网(www.0570fc.com) detail page. It reads the data type from the URL and the title,
    /// because the project holds none of this site's detail layout.
    /// </summary>
    public class P0570fcSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // P0570fcSpider shows no detail URL shape; its rent list has s_housesselect=2, its sale
            // list s_housesselect=4.
            UrlAndTitleParser.GetData(context, data, "s_housesselect=2");
        }
    }
}
