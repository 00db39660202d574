namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// house.xizi.com detail page. It reads the data type from the URL and the title, because the
    /// project holds none of this site's detail layout.
    /// </summary>
    public class XiziSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // XiziSpider shows no detail URL shape; its rent list is /esf/rent/person/81, its sale
            // list /esf/sale/person/81.
            UrlAndTitleParser.GetData(context, data, "/rent/");
        }
    }
}
