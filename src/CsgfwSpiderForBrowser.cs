using System.Collections.Generic;
using Openlab.Utils.Html;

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
            if (context.PageUrl.Contains("chid=2"))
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
