namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 长沙购房网(www.csgfw.cn) detail page. It reads the data type from the URL and the title, because
    /// the project holds none of this site's detail layout.
    /// </summary>
    public class CsgfwSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // CsgfwSpider shows no detail URL shape; its rent list is search.php?chid=2, its sale
            // list chid=3.
            UrlAndTitleParser.GetData(context, data, "chid=2");
        }
    }
}
