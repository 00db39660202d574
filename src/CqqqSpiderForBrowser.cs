/*
 * Fills a HouseData record from one listing detail page by finding marker strings in the page HTML
 * and passing each slice to PerDataExtracter or straight into a field. Sell and rent requests run
 * the same code, and the page URL decides which type the record gets. The instance entry wraps a
 * WebBrowser in a UTF-8 CollectContext and fills itself. The static GetData can fill any HouseData
 * from any CollectContext. The house_source_info block is cut out once, and most field lookups
 * search only inside it.
 */
namespace HouseClient.WebInfoExtracter.Website
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using Openlab.Utils.Html;
    using HtmlElement = Openlab.Utils.Html.HtmlElement;

    public class CqqqSpiderForBrowser : HouseData
    {
        public override void GetSellData(WebBrowser browser)
        {
            // Both sell and rent entry points go through GetData, so the caller's choice does not
            // set DataType; the page URL does.
            GetData(browser);
        }

        public override void GetRentData(WebBrowser browser)
        {
            GetData(browser);
        }

        /// <summary>
        /// 根据传递的 浏览器控件 抓取数据
        /// </summary>
        /// <param name="browser"></param>
        public void GetData(WebBrowser browser)
        {
            CollectContext context = new CollectContext(browser, Encoding.UTF8);
            // Passing this makes the spider object both the parser and the record being filled.
            GetData(context, this);
        }

        public static void GetData(CollectContext context, HouseData data)
        {
            // Any URL containing "=zu" is treated as rent, e.g. a query ending "type=zu"; every
            // other URL, including one with no query, becomes Sell.
            if (context.PageUrl.Contains("=zu"))
            {
                data.DataType = HouseDataType.Rent;
            }
            else
            {
                data.DataType = HouseDataType.Sell;
            }

            string block = string.Empty;
            if (context.Html.TrySubString1("\"title\"", "</h2>", out block))
            {
                // The title slice still starts inside the opening tag, so a second cut after ">"
                // drops the rest of that tag before ClearHTML strips any inner markup.
                if (block.TrySubString1(">", string.Empty, out block))
                {
                    data.Title = block.ClearHTML();
                }
            }

            string infoBlock = string.Empty;
            // Later fields are searched only within this block, so a label that sits outside the
            // house_source_info list is not picked up.
            context.Html.TrySubString1("house_source_info", "</ul>", out infoBlock);

            string item = string.Empty;

            // Two price labels are tried. The first ends at an ASCII "(" and the second at a
            // full-width "（". If both match, TryParsePrice runs twice on the same record and the
            // second call runs last.
            if (infoBlock.TrySubString1("金：", "(", out item))
            {
                PerDataExtracter.TryParsePrice(item, ref data);
            }

            if (infoBlock.TrySubString1("价：", "（", out item))
            {
                PerDataExtracter.TryParsePrice(item, ref data);
            }

            if (infoBlock.TrySubString1("积：", "㎡", out item))
            {
                PerDataExtracter.TryParseBuildArea(item, ref data);
            }

            if (infoBlock.TrySubString1("型：", "</li>", out item))
            {
                PerDataExtracter.TryParseHouseType1(item, ref data);
            }

            if (infoBlock.TrySubString1("楼层：", "</li>", out item))
            {
                PerDataExtracter.TryParseHouseFloor(item, ref data);
            }

            string estate = string.Empty;
            // The estate text goes one of two ways. With a full-width bracket, e.g. "A（B-C）",
            // AreaName gets "A", Wymc gets "B" and CommName gets "C". Without one, the whole
            // cleaned text becomes Address and those three fields are left as they were.
            if (infoBlock.TrySubString1("楼盘名称：", "</li>", out estate))
            {
                estate = estate.ClearHTML();

                if (estate.ContainsString("（"))
                {
                    estate.TrySubString1(string.Empty, "（", out data.AreaName);
                    // The bracket contents overwrite estate, so the split below works on the inner
                    // text only.
                    estate.TrySubString1("（", "）", out estate);

                    // RemoveEmptyEntries means an inner text of "-C" yields only "C", which then
                    // lands in Wymc rather than CommName.
                    string[] ws = estate.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                    if (ws.Length > 0)
                    {
                        data.Wymc = ws[0];
                    }

                    if (ws.Length > 1)
                    {
                        data.CommName = ws[1];
                    }
                }
                else
                {
                    data.Address = estate;
                }
            }

            string 电话 = string.Empty;
            // The phone is read from the house_source_info block, but the contact name in the next
            // step is searched across the whole page; the same variable holds both in turn.
            if (infoBlock.TrySubString1("full phone\"", "</li>", out 电话))
            {
                if (电话.TrySubString1(">", string.Empty, out 电话))
                {
                    data.CustomerData.CustomerTel = 电话;
                }
            }

            if (context.Html.TrySubString1("\"first mt10\"", "</p>", out 电话))
            {
                if (电话.TrySubString1(">", string.Empty, out 电话))
                {
                    电话 = 电话.ClearHtmlAndStrings(">");
                    data.CustomerData.Customer = 电话;
                }
            }

            #region 其它项

            // Fitment, orientation, age, facilities, body and images are filled only when the
            // context reports IsBrowser; other contexts stop after the contact fields.
            if (context.IsBrowser)
            {
                string fitmentBlock = string.Empty;
                if (infoBlock.TrySubString1("装修：", "</li>", out fitmentBlock))
                {
                    data.FitmentType = fitmentBlock.ClearHTML();
                }

                string houseOriBlock = string.Empty;
                if (infoBlock.TrySubString1("朝向：", "</li>", out houseOriBlock))
                {
                    data.HouseOri = houseOriBlock.ClearHTML();
                }

                string ageBlock = string.Empty;
                if (infoBlock.TrySubString1("年代：", "</li>", out ageBlock))
                {
                    data.HouseAge = PerDataExtracter.ParseHouseYear(ageBlock);
                }

                string spmodeBlock = string.Empty;
                if (infoBlock.TrySubString1("配套设施：", "</li>", out spmodeBlock))
                {
                    spmodeBlock = spmodeBlock.ClearHTML();
                    // Facilities are split on the Chinese enumeration comma '、' and appended to
                    // any existing HouseHave entries; pieces are not trimmed and empty pieces are
                    // kept.
                    data.RentData.HouseHave.AddRange(spmodeBlock.Split('、'));
                }

                HtmlElement bodyElement = null;
                if (context.HtmlDocument.TryGetHtmlElement(TryGetHEByTagEnum.Attr, "div", "mb15 detail f14", ref bodyElement))
                {
                    // Content keeps the raw HTML of the detail div, not cleaned text.
                    data.Content = bodyElement.HTML;
                }

                List<HtmlElement> paragraphs = context.HtmlDocument.GetElementsByTagName("p");

                foreach (var ele in paragraphs)
                {
                    // Only paragraphs whose class equals "mb15" are scanned. From each, only the
                    // img found by TryGetTopHtmlElement is added, and an img without src adds an
                    // empty image path.
                    if (ele.CssClass.EqualsString("mb15"))
                    {
                        HtmlElement img = null;
                        if (ele.TryGetTopHtmlElement("img", ref img))
                        {
                            HouseImage picture = new HouseImage();
                            picture.Image = img.GetAttributeString("src", "");
                            data.AddPictureByHouseImage(picture);
                        }
                    }
                }
            }
            #endregion
        }

    }
}
