using System.Collections.Generic;
using Openlab.Utils.Html;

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
            if (context.PageUrl.Contains("rent.house365.com"))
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
