/*
 * Holds the settings for crawling one kind of page: spider type, subtype, rent type and template
 * number.
 */
using System.Windows.Forms;
using Openlab.Utils.Html;

namespace HouseClient
{
    public class AnjukeBrowserContext
    {
        public HouseClient.WebInfoExtracter.SpiderType SpiderType;
        public HouseDataSubType SubType;

        public HouseDataType DataType
        {
            get
            {
                // Rent maps to Rent; every other spider type, not just Sell, maps to Sell.
                if (SpiderType == WebInfoExtracter.SpiderType.Rent)
                    return HouseDataType.Rent;
                return HouseDataType.Sell;
            }
        }

        public RentType RentType;

        public int DataTemplateNO;
    }
}
