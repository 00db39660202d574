namespace HouseClient.WebInfoExtracter.Website
{
    /// <summary>
    /// Parser for house (residential) listings; it always sets SubType to house and takes rent or
    /// sale from the browser context. Only sale pages of template 1 have a parser: rent pages and
    /// sale pages of any other template are logged and only their types are set.
    /// </summary>
    public class AnjukeBrowser_House
    {
        #region 住宅Getdata
        /// <summary>
        /// 住宅 get and parse data
        /// </summary>
        public static void GetData(CollectContext context, AnjukeBrowserContext browserContext,
            ref HouseData houseData)
        {
            // Any other spider type falls through without filling any field.
            switch (browserContext.SpiderType)
            {
                case SpiderType.Rent:
                    GetRentData(context, browserContext, ref houseData);
                    break;
                case SpiderType.Sell:
                    GetSellData(context, browserContext, ref houseData);
                    break;
            }
        }

        private static void GetRentData(CollectContext context, AnjukeBrowserContext browserContext,
            ref HouseData houseData)
        {
            houseData.DataType = browserContext.DataType;
            houseData.SubType = HouseDataSubType.House;
            houseData.RentData.RentType = browserContext.RentType;

            // No rent page template has a parser, so the page is only logged.
            RemindLogManager.Error(string.Format("AnjukeBrowser_House rent template {0} has no parser,url:{1}",
                browserContext.DataTemplateNO, context.PageUrl));
        }

        private static void GetSellData(CollectContext context, AnjukeBrowserContext browserContext,
            ref HouseData houseData)
        {
            houseData.DataType = browserContext.DataType;
            houseData.SubType = HouseDataSubType.House;

            switch (browserContext.DataTemplateNO)
            {
                //模版1
                case 1:
                    HouseClient.AnjukeBrowser_House_Sell_Template1.GetDetailResult(context, ref houseData);
                    break;
                // Template 2 (and any other number) has no parser, so the page is only logged.
                default:
                    RemindLogManager.Error(string.Format("AnjukeBrowser_House sell template {0} has no parser,url:{1}",
                        browserContext.DataTemplateNO, context.PageUrl));
                    break;
            }
        }
        #endregion
    }
}
