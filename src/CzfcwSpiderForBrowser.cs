using System.Collections.Generic;
using Openlab.Utils.Html;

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
            if (context.PageUrl.Contains("rent.czfcw.com"))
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
