/*
 * Holds one group-purchase row from the GroupPurchases table. Refactoring copies each column of
 * the reader's current row into a property through the GetSafeValue extensions, Key turns the
 * loaded GroupPurchaseID into an identifier string, and Table names the source table. The setters
 * are protected, so values change only through Refactoring or a subclass.
 */
using System;

using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
	/// <summary>
	/// 团购信息实体类<br /> 
	///	<br /> 
	///	代码生成时间：2010/9/6 12:24:08
	/// </summary>
	public class GroupPurchase : EntityBase
	{
        /// <summary>
        /// 团购信息实例的Key字符串结构
        /// </summary>
        private const string KeyStruct = "GroupPurchaseID:{0}";
        /// <summary>
        /// 团购信息实例的Key,{0}=GroupPurchaseID,
        /// </summary>
        public override string Key
        {
            get
            {
                // An id of 42 gives "GroupPurchaseID:42"; before Refactoring has run the id is 0,
                // which gives "GroupPurchaseID:0".
                return string.Format(KeyStruct, GroupPurchaseID);
            }
        }
         /// <summary>
        /// 对应数据库中的表名
        /// </summary>
        internal override string Table
        {
            get
            {
                // Table returns the plural table name, which differs from the class name.
                return "GroupPurchases";
            }
        }

        /// <summary>
		/// 团购信息编号
		/// <summary>
        public int GroupPurchaseID { get; protected set; }

		/// <summary>
		/// 团购标题
		/// <summary>
        public string GpasTitle { get; protected set; }

		/// <summary>
		/// 优惠金额(总计优惠)
		/// <summary>
        public decimal DiscountAmount { get; protected set; }

		/// <summary>
		/// 全部金额(商品总计)
		/// <summary>
        public decimal TotalAmount { get; protected set; }

		/// <summary>
		/// 配送费用
		/// <summary>
        public decimal DeliverAmount { get; protected set; }

		/// <summary>
		/// 配送方式
		/// <summary>
        public byte DeliverID { get; protected set; }

		/// <summary>
		/// 开始时间
		/// <summary>
        public DateTime StartTime { get; protected set; }

		/// <summary>
		/// 结束时间
		/// <summary>
        public DateTime EndTime { get; protected set; }

		/// <summary>
		/// 允许团购的区域
		/// <summary>
        public int AllawArea { get; protected set; }

		/// <summary>
		/// 是否有效
		/// <summary>
        public bool? Usable { get; protected set; }

		/// <summary>
		/// 创建时间
		/// <summary>
        public DateTime? CreateTime { get; protected set; }

		/// <summary>
		/// 描述
		/// <summary>
        public string GpasDemo { get; protected set; }

		/// <summary>
		/// 实付总计
		/// <summary>
        public decimal PayAmount { get; protected set; }


        /// <summary>
        /// 使用数据读取器转载实例状态
        /// </summary>
        /// <param name="reader">实例状态来源<see cref="SqlDataReader"/></param>
        protected override void Refactoring(SqlDataReader reader)
        {
            // Columns read with the two-argument overload fall back to the type's default on
            // DBNull or on a failed conversion, so a null amount loads as 0 and a null date as
            // DateTime.MinValue.
            GroupPurchaseID = reader.GetSafeValue<int>("GroupPurchaseID");
            GpasTitle = reader.GetSafeValue<string>("GpasTitle");
            DiscountAmount = reader.GetSafeValue<decimal>("DiscountAmount");
            TotalAmount = reader.GetSafeValue<decimal>("TotalAmount");
            DeliverAmount = reader.GetSafeValue<decimal>("DeliverAmount");
            DeliverID = reader.GetSafeValue<byte>("DeliverID");
            StartTime = reader.GetSafeValue<DateTime>("StartTime");
            EndTime = reader.GetSafeValue<DateTime>("EndTime");
            AllawArea = reader.GetSafeValue<int>("AllawArea");
            // Usable and CreateTime are nullable, yet the fail-value overload maps DBNull to false
            // and DateTime.MinValue, so after loading they hold a value rather than null.
            Usable = reader.GetSafeValue<bool>("Usable", false);
            CreateTime = reader.GetSafeValue<DateTime>("CreateTime", default(DateTime));
            // The cast on null selects the overload whose second parameter is T (string here),
            // since a bare null could also match the Exception overload.
            GpasDemo = reader.GetSafeValue<string>("GpasDemo", (string)null);
            PayAmount = reader.GetSafeValue<decimal>("PayAmount");
        }
	}
}
