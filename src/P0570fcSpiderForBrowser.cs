using System.Collections.Generic;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// 0570房产网(www.0570fc.com) detail page. It reads the data type from the URL and the title,
    /// because the project holds none of this site's detail layout.
    /// </summary>
    public class P0570fcSpiderForBrowser
    {
        public static void GetData(CollectContext context, HouseData data)
        {
            // P0570fcSpider shows no detail URL shape; its rent list has s_housesselect=2, its sale
            // list s_housesselect=4.
            if (context.PageUrl.Contains("s_housesselect=2"))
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
