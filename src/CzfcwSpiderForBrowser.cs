namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 常州房产网(czfcw.com) detail page. It reads the data type from the URL and the title, because the
    /// project holds none of this site's detail layout.
    /// </summary>
    public class CzfcwSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // CzfcwSpider resolves rent links against http://rent.czfcw.com/, sale ones against
            // second.czfcw.com.
            UrlAndTitleParser.GetData(context, data, "rent.czfcw.com");
        }
    }
}
