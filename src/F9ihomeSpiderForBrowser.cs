namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 久久家园(www.9ihome.com) detail page. It reads the data type from the URL and the title, because
    /// the project holds none of this site's detail layout.
    /// </summary>
    public class F9ihomeSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // F9ihomeHouseSpider shows no detail URL shape; its rent list has S_mytype=4, its sale
            // list S_mytype=2.
            UrlAndTitleParser.GetData(context, data, "S_mytype=4");
        }
    }
}
