using System;

using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
	/// <summary>
	/// 产品礼品实体类<br /> 
	///	<br /> 
	///	代码生成时间：2010/9/6 12:24:08
	/// </summary>
	public class ProductGift : EntityBase
	{
        /// <summary>
        /// 产品礼品实例的Key字符串结构
        /// </summary>
        private const string KeyStruct = "GiftID:{0}";
        /// <summary>
        /// 产品礼品实例的Key,{0}=GiftID,
        /// </summary>
        public override string Key
        {
            get
            {
                // With GiftID 12 the key is "GiftID:12".
                return string.Format(KeyStruct, GiftID);
            }
        }
        /// <summary>
        /// 对应数据库中的表名
        /// </summary>
        internal override string Table
        {
            get
            {
                // Maps this entity to the ProductGifts table.
                return "ProductGifts";
            }
        }


        /// <summary>
		/// 赠送ID
		/// <summary>
        public int GiftID { get; protected set; }

		/// <summary>
		/// 产品编号
		/// <summary>
        public int ProductID { get; protected set; }

		/// <summary>
		/// 赠送的产品编号
		/// <summary>
        public int GiftProduct { get; protected set; }

		/// <summary>
		/// 购买价格
		/// <summary>
        public decimal BuyPrice { get; protected set; }

		/// <summary>
		/// 购买数量
		/// <summary>
        public byte BuyQuantity { get; protected set; }

		/// <summary>
		/// 赠送数量
		/// <summary>
        public byte GiftQuantity { get; protected set; }

		/// <summary>
		/// 开始日期
		/// <summary>
        public DateTime StartDate { get; protected set; }

		/// <summary>
		/// 结束日期
		/// <summary>
        public DateTime EndDate { get; protected set; }

		/// <summary>
		/// 赠送总件数
		/// <summary>
        public short TotalQuantity { get; protected set; }

		/// <summary>
		/// 赠送状态
		/// <summary>
        public byte GiftState { get; protected set; }

		/// <summary>
		/// 是否累积赠送
		/// <summary>
        public bool IsCumulation { get; protected set; }


        /// <summary>
        /// 使用数据读取器转载实例状态
        /// </summary>
        /// <param name="reader">实例状态来源<see cref="SqlDataReader"/></param>
        protected override void Refactoring(SqlDataReader reader)
        {
            // Each column name must match the result set exactly. A NULL column leaves the
            // property at its type default, for example 0, false or DateTime.MinValue.
            GiftID = reader.GetSafeValue<int>("GiftID");
            ProductID = reader.GetSafeValue<int>("ProductID");
            GiftProduct = reader.GetSafeValue<int>("GiftProduct");
            BuyPrice = reader.GetSafeValue<decimal>("BuyPrice");
            // The byte properties go through Convert.ChangeType. A stored value above 255 fails to
            // convert, and this overload then returns 0 instead of raising an error.
            BuyQuantity = reader.GetSafeValue<byte>("BuyQuantity");
            GiftQuantity = reader.GetSafeValue<byte>("GiftQuantity");
            // A NULL StartDate or EndDate loads as DateTime.MinValue, so callers cannot tell it
            // apart from a real minimum date.
            StartDate = reader.GetSafeValue<DateTime>("StartDate");
            EndDate = reader.GetSafeValue<DateTime>("EndDate");
            // TotalQuantity is a short, so it only holds values up to 32767.
            TotalQuantity = reader.GetSafeValue<short>("TotalQuantity");
            GiftState = reader.GetSafeValue<byte>("GiftState");
            IsCumulation = reader.GetSafeValue<bool>("IsCumulation");
        }
	}
}
