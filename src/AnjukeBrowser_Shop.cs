/*
 * Reads a shop listing page, for rent or for sale, by cutting text between fixed markers in the
 * page HTML, and fills a HouseData with title, price, area, address parts and broker details.
 * GetData picks the rent or sell path from the spider type. Both paths set the data type and the
 * Shop subtype, then share GetShopData, so one set of markers serves both kinds of page. A marker
 * that is not found leaves its field as it was.
 */
using System;
using System.Collections.Generic;
using Openlab.Utils.Html;

namespace HouseClient.WebInfoExtracter.Website
{
    public class AnjukeBrowser_Shop
    {
        #region 商铺Getdata
        /// <summary>
        /// 商铺 get and parse data
        /// </summary>
        public static void GetData(CollectContext context, AnjukeBrowserContext browserContext,
            ref HouseData houseData)
        {
            // A spider type other than Rent or Sell matches no case, so the data is left untouched
            // and no error is raised.
            switch (browserContext.SpiderType)
            {
                case SpiderType.Rent:
                    GetRentData(context, ref houseData);
                    break;
                case SpiderType.Sell:
                    GetSellData(context, ref houseData);
                    break;
            }
        }

        private static void GetRentData(CollectContext context, ref HouseData houseData)
        {
            houseData.DataType = HouseDataType.Rent;
            houseData.SubType = HouseDataSubType.Shop;

            GetShopData(context, ref houseData);
        }

        private static void GetSellData(CollectContext context, ref HouseData houseData)
        {
            houseData.DataType = HouseDataType.Sell;
            houseData.SubType = HouseDataSubType.Shop;

            GetShopData(context, ref houseData);
        }

        private static void GetShopData(CollectContext context, ref HouseData data)
        {
            //标题
            string temp = string.Empty;
            // The cut stops at the closing h1 but still begins inside the opening tag; dropping
            // everything up to its first '>' leaves only the heading content.
            if (FFHelper.TrySubString1(context.Html, "office-title", "</h1>", out temp))
            {
                if (FFHelper.TrySubString1(temp, ">", "", out temp))
                {
                    data.Title = FFHelper.ClearHTML(temp);
                }
            }

            //上半段数据
            string topBlock = string.Empty;
            // The return value is ignored. The price, area, address, property and nearby lookups
            // below search only this top block.
            FFHelper.TrySubString1(context.Html, "office-top-left-right", "office-top-right", out topBlock);

            //价格
            string priceStr = string.Empty;
            // A price ending at the 万 unit is the sale format and is tried first; the rent markup
            // is read only when it is absent.
            if (FFHelper.TrySubString1(topBlock, "价：", "万", out priceStr))
            {
                //出售
                PerDataExtracter.TryParsePrice(priceStr, ref data);

            }//租金格式
            else if (FFHelper.TrySubString1(topBlock, "\"numbers numfont\"", "<", out priceStr))
            {
                if (FFHelper.TrySubString1(priceStr, ">", "", out priceStr))
                {
                    PerDataExtracter.TryParsePrice(priceStr, ref data);
                }
            }


            //面积属性
            string areaString = string.Empty;
            if (FFHelper.TrySubString1(topBlock, "面积：", "平", out areaString))
            {
                PerDataExtracter.TryParseBuildArea(areaString, ref data);
            }

            //具体地址
            string areaName = string.Empty;
            if (FFHelper.TrySubString1(topBlock, "地址：", "</li>", out areaName))
            {
                // Non-breaking spaces become ';' before tags are stripped, so the names inside the
                // square brackets stay separable after ClearHTML.
                areaName = areaName.Replace("&nbsp;", ";");
                areaName = FFHelper.ClearHTML(areaName);
                string markAddrStr = string.Empty;
                if (FFHelper.TrySubString1(areaName, "[", "]", out markAddrStr))
                {
                    // Empty pieces are dropped, so "[A;;B]" sets Wymc to A and CommName to B,
                    // while "[A]" sets only Wymc.
                    string[] markAddrs = markAddrStr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (markAddrs.Length > 0)
                    {
                        data.Wymc = markAddrs[0];
                    }
                    if (markAddrs.Length > 1)
                    {
                        data.CommName = markAddrs[1];
                    }
                }

                // The street address is the text after the closing bracket, with the map link's
                // label, parentheses, ';' separators and stray brackets removed.
                if (FFHelper.TrySubString1(areaName, "]", "", out markAddrStr))
                {
                    data.Address = FFHelper.ClearStrings(markAddrStr, "(", "地图", ")",";", "[", "]");
                }
            }

            if (FFHelper.TrySubString1(topBlock, "物业：", "</li>", out areaName))
            {
                data.AreaName = FFHelper.ClearHTML(areaName);
            }

            if (FFHelper.TrySubString1(topBlock, "靠近：", "</li>", out areaName))
            {
                // The nearby landmark is appended after a space; if no address was set earlier,
                // the result starts with a space.
                data.Address += " " + FFHelper.ClearHTML(areaName);
            }



            string customer = string.Empty;
            // Broker name and phone are searched in the whole page, not the top block, each as the
            // text after the element's first '>'.
            if (FFHelper.TrySubString1(context.Html, "\"broker-name\"", "</div>", out customer))
            {
                if (FFHelper.TrySubString1(customer, ">", "", out customer))
                {
                    data.CustomerData.Customer = FFHelper.ClearHTML(customer);
                }
            }

            if (FFHelper.TrySubString1(context.Html, "\"phone\"", "</div>", out customer))
            {
                if (FFHelper.TrySubString1(customer, ">", "", out customer))
                {
                    data.CustomerData.CustomerTel = FFHelper.ClearHTML(customer);
                }
            }

            // Amenities, description and pictures need the parsed document, so they are read only
            // when the context comes from a browser.
            if (context.IsBrowser)
            {
                string peizhi = string.Empty;
                if (FFHelper.TrySubString1(context.Html, "物业配套：", "</li>", out peizhi))
                {
                    peizhi = FFHelper.ClearHTML(peizhi);
                    // Shop amenities are separated by full-width commas.
                    data.RentData.HouseHave.AddRange(peizhi.Split(new char[] { '，' }, StringSplitOptions.RemoveEmptyEntries));
                }

                HtmlElement houseOtherInfoElement = null;
                if (OpenlabHtmlHelper.TryGetHtmlElement(context.HtmlDocument, TryGetHEByTagEnum.Attr,
                     "div", "pandect", ref houseOtherInfoElement))
                {
                    // The description keeps its markup, because the element's HTML is stored
                    // rather than its text.
                    data.Content = houseOtherInfoElement.HTML;
                }

                // Every div whose class contains house-images is scanned, so images from several
                // galleries are all added.
                foreach (HtmlElement element in context.HtmlDocument.GetElementsByTagName("div"))
                {
                    if (FFHelper.ContainsString(element.CssClass, "house-images"))
                    {
                        foreach (HtmlElement img in element.GetElementsByTagName("img"))
                        {
                            HouseImage houseImage = PerDataExtracter.ParseHouseImageByImageHtmlElement(img);
                            houseImage.Image = FFHelper.GetAbsoluteUrl(houseImage.Image, context.PageUrl);
                            data.AddPictureByHouseImage(houseImage);
                        }

                    }
                }
            }

        }
        #endregion
    }

}
