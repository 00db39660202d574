namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 株洲绵州娃(mzhw.com) detail page. It reads the data type from the URL and the title, because the
    /// project holds none of this site's detail layout.
    /// </summary>
    public class MzhwSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // MzhwSpider resolves links against the list page: http://mzhw.com/rent/... for rent,
            // /sale/... for sale.
            UrlAndTitleParser.GetData(context, data, "/rent/");
        }
    }
}
