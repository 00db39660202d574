namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// house365 detail page. It reads the data type from the URL and the title, because the project
    /// holds none of this site's detail layout.
    /// </summary>
    public class House365SpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // House365HouseSpider resolves rent links against (xx.)rent.house365.com, sale ones
            // against (xx.)sell.house365.com.
            UrlAndTitleParser.GetData(context, data, "rent.house365.com");
        }
    }
}
