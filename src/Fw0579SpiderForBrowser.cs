namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 0579fw.com detail page. It reads the data type from the URL and the title, because the
    /// project holds none of this site's detail layout.
    /// </summary>
    public class Fw0579SpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // Fw0579Spider shows no detail URL shape; its rent list is list-outrent.aspx, its sale
            // list list-outold.aspx.
            UrlAndTitleParser.GetData(context, data, "outrent");
        }
    }
}
