using System.Collections.Generic;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// The part that every detail page has, for the sites whose detail layout the project doesn't
    /// hold: the data type from the page URL and the page's title.
    /// </summary>
    internal static class UrlAndTitleParser
    {
        /// <summary>
        /// Rent when the URL contains rentMarker, else sale; the title is the title element's text.
        /// </summary>
        internal static void GetData(CollectContext context, HouseData data, string rentMarker)
        {
            if (context.PageUrl.Contains(rentMarker))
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
