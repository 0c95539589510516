/*
 * Holds one row of the SalePromotion table: Refactoring fills the properties from the reader's
 * current row through GetSafeValue, and Key builds an identifier from SalePromotionID; the setters
 * are protected, so outside code only reads the values.
 */
using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
	/// <summary>
	/// 促销表实体类<br /> 
	///	<br /> 
	///	代码生成时间：2010/9/6 12:24:09
	/// </summary>
	public class SalePromotion : EntityBase
	{
        /// <summary>
        /// 促销表实例的Key字符串结构
        /// </summary>
        private const string KeyStruct = "SalePromotionID:{0}";
        /// <summary>
        /// 促销表实例的Key,{0}=SalePromotionID,
        /// </summary>
        public override string Key
        {
            get
            {
                // An id of 15 gives "SalePromotionID:15".
                return string.Format(KeyStruct, SalePromotionID);
            }
        }
        /// <summary>
        /// 对应数据库中的表名
        /// </summary>
        internal override string Table
        {
            get
            {
                // Table returns the same name as the class.
                return "SalePromotion";
            }
        }


        /// <summary>
		/// SalePromotionID
		/// <summary>
        public int SalePromotionID { get; protected set; }

		/// <summary>
		/// 促销价格
		/// <summary>
        public decimal SalePromotionPrice { get; protected set; }

		/// <summary>
		/// 允许购买数量
		/// <summary>
        public short AllowQuantity { get; protected set; }

		/// <summary>
		/// 购买数量类型
		/// <summary>
        public short BuyNumType { get; protected set; }

		/// <summary>
		/// 秒杀分组
		/// <summary>
        public short PanicbuyGroup { get; protected set; }


        /// <summary>
        /// 使用数据读取器转载实例状态
        /// </summary>
        /// <param name="reader">实例状态来源<see cref="SqlDataReader"/></param>
        protected override void Refactoring(SqlDataReader reader)
        {
            // Each column uses the two-argument GetSafeValue, so DBNull or a value that fails
            // conversion becomes 0; for example a null AllowQuantity loads as 0 and reads the same
            // as a stored 0.
            SalePromotionID = reader.GetSafeValue<int>("SalePromotionID");
            SalePromotionPrice = reader.GetSafeValue<decimal>("SalePromotionPrice");
            AllowQuantity = reader.GetSafeValue<short>("AllowQuantity");
            BuyNumType = reader.GetSafeValue<short>("BuyNumType");
            PanicbuyGroup = reader.GetSafeValue<short>("PanicbuyGroup");
        }
	}
}
