using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
	/// <summary>
	/// 产品列表项实体类<br /> 
	///	<br /> 
	///	代码生成时间：2010/9/6 12:24:08
	/// </summary>
	public class ProductListItem : EntityBase
	{
        /// <summary>
        /// 产品列表项实例的Key字符串结构
        /// </summary>
        private const string KeyStruct = "ProductID:{0}";
        /// <summary>
        /// 产品列表项实例的Key,{0}=ProductID,
        /// </summary>
        public override string Key
        {
            get
            {
                // The key uses ProductID, so two list items for the same product share one key.
                return string.Format(KeyStruct, ProductID);
            }
        }
        /// <summary>
        /// 对应数据库中的表名
        /// </summary>
        internal override string Table
        {
            get
            {
                // The table name returned here is "IList_ProductListItem".
                return "IList_ProductListItem";
            }
        }


        /// <summary>
		/// 产品编号
		/// <summary>
        public int ProductID { get; set; }

		/// <summary>
		/// 产品名称
		/// <summary>
        public string ProductName { get; set; }

		/// <summary>
		/// 产品描述
		/// <summary>
        public string ProductDesc { get; set; }

		/// <summary>
		/// 产品描述
		/// <summary>
        public string ProductSpec { get; set; }

		/// <summary>
		/// 关键词
		/// <summary>
        public string KeyWord { get; set; }

		/// <summary>
		/// 排序编码
		/// <summary>
        public short ListOrderID { get; set; }

		/// <summary>
		/// 品牌编号
		/// <summary>
        public int BrandID { get; set; }

		/// <summary>
		/// 分类编号
		/// <summary>
        public int CategoryID { get; set; }

		/// <summary>
		/// 市场价
		/// <summary>
        public decimal MarketPrice { get; set; }

		/// <summary>
		/// 是否是赠送产品
		/// <summary>
        public bool IsGift { get; set; }

		/// <summary>
		/// 是否可以使用VIP折扣
		/// <summary>
        public bool CanVIP { get; set; }

		/// <summary>
		/// 分类
		/// <summary>
        public string CategoryName { get; set; }

		/// <summary>
		/// 品牌
		/// <summary>
        public string BrandName { get; set; }

		/// <summary>
		/// 销售价
		/// <summary>
        public decimal SalePrice { get; set; }

		/// <summary>
		/// 是否有40尺规格
		/// <summary>
        public bool Size40 { get; set; }

		/// <summary>
		/// 是否有80尺规格
		/// <summary>
        public bool Size80 { get; set; }

		/// <summary>
		/// 是否有125尺规格
		/// <summary>
        public bool Size125 { get; set; }

		/// <summary>
		/// 是否有220尺规格
		/// <summary>
        public bool Size220 { get; set; }

		/// <summary>
		/// 重量(如果选择为 公斤、克，请填写重量)
		/// <summary>
        public decimal UnitWeight { get; set; }

		/// <summary>
		/// 计量单位 (卷、箱、张、件)
		/// <summary>
        public string UnitDesc { get; set; }

		/// <summary>
		/// 平均评分
		/// <summary>
        public byte AverageRank { get; set; }

		/// <summary>
		/// 点评数量
		/// <summary>
        public int CommentTotal { get; set; }

		/// <summary>
		/// 促销价格
		/// <summary>
        public decimal salepromotionprice { get; set; }

		/// <summary>
		/// 商品库存
		/// <summary>
        public int inverntory { get; set; }


        /// <summary>
        /// SaleType is filled from the column of the same name, and a NULL loads as 0.
        /// </summary>
        public byte SaleType { get; set; }
        /// <summary>
        /// 使用数据读取器转载实例状态
        /// </summary>
        /// <param name="reader">实例状态来源<see cref="SqlDataReader"/></param>
        protected override void Refactoring(SqlDataReader reader)
        {
            // All strings here fall back to null, and all numbers and flags fall back to 0 or
            // false, when a column is NULL.
            ProductID = reader.GetSafeValue<int>("ProductID");
            ProductName = reader.GetSafeValue<string>("ProductName");
            ProductDesc = reader.GetSafeValue<string>("ProductDesc");
            ProductSpec = reader.GetSafeValue<string>("ProductSpec");
            KeyWord = reader.GetSafeValue<string>("KeyWord");
            ListOrderID = reader.GetSafeValue<short>("ListOrderID");
            BrandID = reader.GetSafeValue<int>("BrandID");
            CategoryID = reader.GetSafeValue<int>("CategoryID");
            MarketPrice = reader.GetSafeValue<decimal>("MarketPrice");
            IsGift = reader.GetSafeValue<bool>("IsGift");
            CanVIP = reader.GetSafeValue<bool>("CanVIP");
            CategoryName = reader.GetSafeValue<string>("CategoryName");
            BrandName = reader.GetSafeValue<string>("BrandName");
            SalePrice = reader.GetSafeValue<decimal>("SalePrice");
            // Each size flag is a separate bit column, so a NULL one reads as false.
            Size40 = reader.GetSafeValue<bool>("Size40");
            Size80 = reader.GetSafeValue<bool>("Size80");
            Size125 = reader.GetSafeValue<bool>("Size125");
            Size220 = reader.GetSafeValue<bool>("Size220");
            UnitWeight = reader.GetSafeValue<decimal>("UnitWeight");
            UnitDesc = reader.GetSafeValue<string>("UnitDesc");
            // AverageRank is a byte. A value such as 3.6 converts to 4, while a value above 255 or
            // below 0 loads as 0.
            AverageRank = reader.GetSafeValue<byte>("AverageRank");
            CommentTotal = reader.GetSafeValue<int>("CommentTotal");
            // The column names salepromotionprice and inverntory must be spelled exactly like this
            // in the result set.
            salepromotionprice = reader.GetSafeValue<decimal>("salepromotionprice");
            inverntory = reader.GetSafeValue<int>("inverntory");
            SaleType = reader.GetSafeValue<byte>("SaleType");
        }
	}
}
