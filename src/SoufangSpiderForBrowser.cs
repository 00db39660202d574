/*
 * Fills a HouseData from a listing page shown in a WebBrowser, for both sale and rental pages.
 * Each override first sets the data type and reads the title, the description HTML and the
 * crumb-trail name. It then looks in a "property" div for two lists: one holding price, layout and
 * area, and one holding address, name, fitment, floor and year. Each list item is matched to a
 * field by its label and passed to a small Get method that cuts out the value after the full-width
 * colon. Pictures are collected last from the "pic-info" list. The rental override also reads the
 * facilities and the rented area, and it decides between whole and single rental.
 */
using System;
using System.Windows.Forms;
using HouseClient.WebInfoExtracter;
using Openlab.Win.Forms;

namespace HouseClient.WebInfoExtracter.Website
{
    public class SoufangSpiderForBrowser : HouseData
    {
        /// <summary>
        /// Sets Title to whatever the marker search returns from the document title, ending at the
        /// first "-". The search result is not checked before it is assigned.
        /// </summary>
        private void GetTitle(string html)
        {
            string str = string.Empty;
            FFHelper.TrySubString1(html, string.Empty, "-", out str);
            Title = str;
        }
        /// <summary>
        /// Content holds the inner HTML, not plain text, of the "bd" div inside the "house-detail"
        /// div. contentEle is reused for the inner lookup.
        /// </summary>
        private void GetContent(WebBrowser browser)
        {
            HtmlElement contentEle = null;
            if (DotNetHtmlHelper.TryGetTopElementByClass(browser.Document, "div", "house-detail", ref contentEle))
            {
                if (DotNetHtmlHelper.TryGetTopElementByClass(contentEle, "div", "bd", ref contentEle))
                {
                    Content = contentEle.InnerHtml;
                }
            }
        }
        /// <summary>
        /// Wymc is taken from the third li of the "crumbs" div. It is set only when that li exists
        /// and has text, and it is trimmed.
        /// </summary>
        private void GetWymc(WebBrowser browser)
        {
            HtmlElement contentEle = null;
            if (DotNetHtmlHelper.TryGetTopElementByClass(browser.Document, "div", "crumbs", ref contentEle))
            {
                HtmlElementCollection lis = contentEle.GetElementsByTagName("li");
                if (lis != null && lis.Count > 2 && !string.IsNullOrEmpty(lis[2].InnerText))
                {
                    Wymc = lis[2].InnerText.Trim();
                }
            }
        }
        /// <summary>
        /// The text after the colon is passed to the HouseType constructor, which does the parsing.
        /// </summary>
        private void GetHouseType(string html)
        {
            string str = string.Empty;
            FFHelper.TrySubString1(html, "：", string.Empty, out str);

            HouseType = new HouseType(str);
        }
        /// <summary>
        /// For a sale, the number between the colon and "万元" is parsed. If float.TryParse fails, it
        /// yields 0, so Price becomes 0.
        /// </summary>
        private void GetPriceSell(string html)
        {
            float price = 0;
            string str = string.Empty;
            FFHelper.TrySubString1(html, "：", "万元", out str);
            float.TryParse(str, out price);

            Price = price;
        }
        /// <summary>
        /// For a rental, the number ends at "元" instead. A parse failure likewise sets Price to 0.
        /// </summary>
        private void GetPriceRent(string html)
        {
            float price = 0;
            string str = string.Empty;
            FFHelper.TrySubString1(html, "：", "元", out str);
            float.TryParse(str, out price);

            Price = price;
        }
        /// <summary>
        /// HouseAge ends up holding a year. A small number is read as an age in years, so "5年"
        /// gives the current year minus 5. A value of 99 or more but below 1960 gives the current
        /// year. Anything else, such as "1998年", is stored as it is. A text that does not parse
        /// yields 0, and this gives the current year.
        /// </summary>
        private void GetHouseAge(string html)
        {
            int year = 0;
            // The html parameter is overwritten with the cut-out text before it is parsed.
            FFHelper.TrySubString1(html, "：", "年", out html);
            int.TryParse(html, out year);
            if (year < 99)
            {
                HouseAge = DateTime.Now.Year - year;
            }
            else if (year < 1960)
            {
                HouseAge = DateTime.Now.Year;
            }
            else
                HouseAge = year;
        }
        /// <summary>
        /// The area is cut with TrySubString4 up to "平米". A parse failure sets BuildArea to 0.
        /// </summary>
        private void GetBuildArea(string html)
        {
            float area = 0;
            string str = string.Empty;
            FFHelper.TrySubString4(html, "：", "平米", out str);
            float.TryParse(str, out area);

            BuildArea = area;
        }
        private void GetFloor(string html)
        {
            string str = string.Empty;
            FFHelper.TrySubString1(html, "：", string.Empty, out str);
            // Parsing the floor text is left to HouseFloor.Create1.
            HouseFloor = HouseFloor.Create1(str);
        }
        private void GetAddress(string html)
        {
            string str = string.Empty;
            FFHelper.TrySubString1(html, "：", string.Empty, out str);
            Address = str;
        }
        private void GetAreaName(string html)
        {
            string str = string.Empty;
            FFHelper.TrySubString1(html, "：", string.Empty, out str);
            AreaName = str;
        }
        private void GetFitmentType(string html)
        {
            string str = string.Empty;
            FFHelper.TrySubString1(html, "：", string.Empty, out str);
            FitmentType = str;
        }
        private void GetHouseHave(string html)
        {
            string str = string.Empty;
            FFHelper.TrySubString1(html, "：", string.Empty, out str);
            // The facilities after the colon are split on commas, and the new list replaces
            // RentData.HouseHave.
            RentData.HouseHave = FFHelper.ConvertToStringList(str, ',');
        }
        private void GetRentType(string html)
        {
            // The rental is Whole only when the text contains "整套出租". Otherwise it is Single.
            RentData.RentType = html.Contains("整套出租") ? RentType.Whole : RentType.Single;
        }
        private void GetImages(WebBrowser browser)
        {
            HtmlElement picList = null;
            if (DotNetHtmlHelper.TryGetTopElementByClass(browser.Document, "ul", "pic-info", ref picList))
            {
                HtmlElementCollection lis = picList.GetElementsByTagName("li");
                // Each li of the picture list is passed to AddPicture.
                foreach (HtmlElement ele in lis)
                {
                    AddPicture(ele);
                }
            }
        }

        // override HouseData methods
        public override void GetSellData(WebBrowser browser)
        {
            DataType = HouseDataType.Sell;

            // Title, content and Wymc are read before the property lists. They do not depend on
            // them.
            GetTitle(browser.DocumentTitle);
            GetContent(browser);
            GetWymc(browser);

            HtmlElement contentEle = null;
            HtmlElement contentEle1 = null;
            HtmlElement contentEle2 = null;

            // Nothing from the property lists is set if the "property" div is missing. Images are
            // still collected.
            if (DotNetHtmlHelper.TryGetTopElementByClass(browser.Document, "div", "property", ref contentEle))
            {
                // data
                if (DotNetHtmlHelper.TryGetTopElementByClass(contentEle, "ul", "attr data", ref contentEle1))
                {
                    HtmlElementCollection lis = contentEle1.GetElementsByTagName("li");
                    if (lis != null)
                    {
                        // An if/else-if chain matches each li against its labels, so an item fills
                        // at most one field, and the first label that matches wins.
                        foreach (HtmlElement li in lis)
                        {
                            if (FFHelper.ContainsStringByClearSpace(li.InnerText, "售 价："))
                            {
                                GetPriceSell(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "户 型："))
                            {
                                GetHouseType(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "建筑面积："))
                            {
                                GetBuildArea(li.InnerText);
                                // UseArea is derived as the build area minus 10 when the area
                                // exceeds 10. For example, 85 gives 75, while 8 stays 8.
                                UseArea = BuildArea > 10f ? (BuildArea - 10f) : BuildArea;
                            }
                            else
                            { }
                        }
                    }
                }
                // info
                if (DotNetHtmlHelper.TryGetTopElementByClass(contentEle, "ul", "attr", ref contentEle2))
                {
                    HtmlElementCollection lis = contentEle2.GetElementsByTagName("li");
                    if (lis != null)
                    {
                        foreach (HtmlElement li in lis)
                        {
                            if (FFHelper.ContainsStringByClearSpace(li.InnerText, "地 址："))
                            {
                                GetAddress(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "名 称："))
                            {
                                GetAreaName(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "装 修："))
                            {
                                GetFitmentType(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "楼 层："))
                            {
                                GetFloor(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "建筑年代："))
                            {
                                GetHouseAge(li.InnerText);
                            }
                            else
                            { }
                        }
                    }
                }
            }

            GetImages(browser);
        }
        public override void GetRentData(WebBrowser browser)
        {
            DataType = HouseDataType.Rent;
            // The rental type starts as Single. It becomes Whole only if the rent line contains
            // "整租".
            RentData.RentType = RentType.Single;

            GetTitle(browser.DocumentTitle);
            GetContent(browser);
            GetWymc(browser);

            HtmlElement contentEle = null;
            HtmlElement contentEle1 = null;
            HtmlElement contentEle2 = null;

            if (DotNetHtmlHelper.TryGetTopElementByClass(browser.Document, "div", "property", ref contentEle))
            {
                // data
                if (DotNetHtmlHelper.TryGetTopElementByClass(contentEle, "ul", "attr data", ref contentEle1))
                {
                    HtmlElementCollection lis = contentEle1.GetElementsByTagName("li");
                    if (lis != null)
                    {
                        foreach (HtmlElement li in lis)
                        {
                            if (FFHelper.ContainsStringByClearSpace(li.InnerText, "租 金："))
                            {
                                GetPriceRent(li.InnerText);
                                if(FFHelper.ContainsStringByClearSpace(li.InnerText,"整租"))
                                {
                                    RentData.RentType = RentType.Whole;
                                }
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "户 型："))
                            {
                                GetHouseType(li.InnerText);
                            }
                            else
                            { }
                        }
                    }
                }
                // info
                if (DotNetHtmlHelper.TryGetTopElementByClass(contentEle, "ul", "attr", ref contentEle2))
                {
                    HtmlElementCollection lis = contentEle2.GetElementsByTagName("li");
                    if (lis != null)
                    {
                        foreach (HtmlElement li in lis)
                        {
                            if (FFHelper.ContainsStringByClearSpace(li.InnerText, "地 址："))
                            {
                                GetAddress(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "名 称："))
                            {
                                GetAreaName(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "装 修："))
                            {
                                GetFitmentType(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "楼 层："))
                            {
                                GetFloor(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "建筑年代："))
                            {
                                GetHouseAge(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "配套设施："))
                            {
                                GetHouseHave(li.InnerText);
                            }
                            else if (FFHelper.ContainsStringByClearSpace(li.InnerText, "出租面积："))
                            {
                                // On rental pages the rented area fills BuildArea, and UseArea is
                                // then derived from it with the same minus-10 rule.
                                GetBuildArea(li.InnerText);
                                UseArea = BuildArea > 10f ? (BuildArea - 10f) : BuildArea;
                            }
                            else
                            { }
                        }
                    }
                }
            }

            GetImages(browser);
        }
        public override bool Check(out string msg)
        {
            // This parser has no validation, so Check always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
