namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// www.qzfce.cn detail page. It reads the data type from the URL and the title, because the
    /// project holds none of this site's detail layout.
    /// </summary>
    public class QzfceSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // QzfceSpider shows no detail URL shape; its rent list is rentsearch.php, its sale list
            // salesearch.php.
            UrlAndTitleParser.GetData(context, data, "rent");
        }
    }
}
