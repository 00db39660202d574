namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// www.zjghfw.com detail page. It reads the data type from the URL and the title, because the
    /// project holds none of this site's detail layout.
    /// </summary>
    public class ZjghfwSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // ZjghfwSpider shows no detail URL shape; its rent list is /rent/index.php, its sale
            // list /sale/index.php.
            UrlAndTitleParser.GetData(context, data, "/rent/");
        }
    }
}
