using System.Collections.Generic;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 高要房产网(www.gyfce.cn) detail page. It reads the data type from the URL and the title, because
    /// the project holds none of this site's detail layout.
    /// </summary>
    public class GyfceSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // GyfceSpider shows no detail URL shape; its rent list is rentsearch.php, its sale list
            // salesearch.php.
            if (context.PageUrl.Contains("rent"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            //标题
            List<HtmlElement> titles = context.HtmlDocument.GetElementsByTagName("title");
            if (titles.Count > 0)
            {
                data.Title = titles[0].Text.Trim();
            }
        }
    }
}
