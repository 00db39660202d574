namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 内蒙古365华房网(www.365hf.com) detail page. It reads the data type from the URL and the title,
    /// because the project holds none of this site's detail layout.
    /// </summary>
    public class NMG365hfSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // NMG365hfSpider resolves rent links against http://www.365hf.com/rent/, sale ones
            // against /house/.
            UrlAndTitleParser.GetData(context, data, "/rent/");
        }
    }
}
