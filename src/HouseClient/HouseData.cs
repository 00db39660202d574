/*
 * Defines the listing record that page parsers fill: HouseData with its nested parts for floor,
 * contact, rent, office and pictures. String fields start empty and the nested parts and lists are
 * created with each instance, so parsers can write into them without null checks. Subclasses may
 * override the browser hooks GetSellData, GetRentData and GetCapturePostion, whose base versions
 * do nothing, and Check, whose base accepts any record with a title. Pictures enter through
 * AddPictureByHouseImage, which sorts them into the two lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace HouseClient
{
    /// <summary>
    /// 房源数据：一条出租或出售信息。页面解析器继承它，并把读到的字段填进来。
    /// </summary>
    public class HouseData
    {
        public HouseDataType DataType;
        public HouseDataSubType SubType;
        public string Title = string.Empty;
        public string Content = string.Empty;
        public string Wymc = string.Empty;
        public string CommName = string.Empty;
        public string AreaName = string.Empty;
        public string Address = string.Empty;
        public string FitmentType = string.Empty;
        public string HouseOri = string.Empty;
        public string PropCompany = string.Empty;
        public int HouseAge;
        public float Price;
        public float BuildArea;
        public float UseArea;
        /// <summary>
        /// 物业费（元/平米·月）
        /// </summary>
        public float PropFee;
        /// <summary>
        /// Unlike the parts below, HouseType has no initializer and stays null until a parser
        /// assigns one.
        /// </summary>
        public HouseType HouseType;
        public HouseFloor HouseFloor = new HouseFloor();
        public CustomerData CustomerData = new CustomerData();
        public RentData RentData = new RentData();
        public OfficeData OfficeData = new OfficeData();
        public List<HouseImage> Images = new List<HouseImage>();
        public List<HouseImage> HouseTypeImages = new List<HouseImage>();

        /// <summary>
        /// 抓取出售数据
        /// </summary>
        public virtual void GetSellData(WebBrowser browser)
        {
        }

        /// <summary>
        /// 抓取租房数据
        /// </summary>
        public virtual void GetRentData(WebBrowser browser)
        {
        }

        /// <summary>
        /// 获得保存图片的x,y轴上的位置；默认不移动
        /// </summary>
        public virtual void GetCapturePostion(Image img, ref int x, ref int y)
        {
        }

        /// <summary>
        /// 检查数据是否可以保存：至少要有标题
        /// </summary>
        public virtual bool Check(out string msg)
        {
            // A null or empty Title produces the message; Check returns true exactly when the
            // message is empty.
            msg = string.IsNullOrEmpty(Title) ? "Title is empty" : string.Empty;
            return msg.Length == 0;
        }

        /// <summary>
        /// 户型图放入HouseTypeImages，其他放入Images
        /// </summary>
        public void AddPictureByHouseImage(HouseImage image)
        {
            // Pictures with no source are dropped silently, so neither list ever holds an empty
            // Image.
            if (image == null || string.IsNullOrEmpty(image.Image))
            {
                return;
            }
            // Floor plans (HouseImageEnum.House) go to HouseTypeImages; View pictures go to
            // Images.
            if (image.ImageType == HouseImageEnum.House)
            {
                HouseTypeImages.Add(image);
            }
            else
            {
                Images.Add(image);
            }
        }

        /// <summary>
        /// 把浏览器元素里的图片作为实景图加入
        /// </summary>
        public void AddPicture(System.Windows.Forms.HtmlElement element)
        {
            // Every img at any depth under the element is added as a View picture; those with an
            // empty src are then dropped by AddPictureByHouseImage.
            foreach (System.Windows.Forms.HtmlElement img in element.GetElementsByTagName("img"))
            {
                AddPictureByHouseImage(new HouseImage { Image = img.GetAttribute("src"), ImageType = HouseImageEnum.View });
            }
        }
    }

    /// <summary>
    /// 联系人
    /// </summary>
    public class CustomerData
    {
        public string Customer = string.Empty;
        public string CustomerTel = string.Empty;
        public string CustomerTelImgUrl = string.Empty;
    }

    /// <summary>
    /// 出租数据：配套设施、出租方式
    /// </summary>
    public class RentData
    {
        public List<string> HouseHave = new List<string>();
        public RentType RentType;
    }

    /// <summary>
    /// 写字楼数据
    /// </summary>
    public class OfficeData
    {
        public string PropertyGrade = string.Empty;
    }

    /// <summary>
    /// 图片
    /// </summary>
    public class HouseImage
    {
        public string Image = string.Empty;
        public HouseImageEnum ImageType;
    }
}
