using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
	/// <summary>
	/// 合作伙伴的CPSOrders表实体类<br /> 
	///	<br /> 
	///	代码生成时间：2010/9/6 12:24:08
	/// </summary>
	public class CPSOrders : EntityBase
	{
        /// <summary>
        /// 合作伙伴的CPSOrders表实例的Key字符串结构
        /// </summary>
        private const string KeyStruct = "OrderID:{0}";
        /// <summary>
        /// 合作伙伴的CPSOrders表实例的Key,{0}=OrderID,
        /// </summary>
        public override string Key
        {
            get
            {
                // The key uses OrderID, so one partner order maps to exactly one key.
                return string.Format(KeyStruct, OrderID);
            }
        }
        /// <summary>
        /// 对应数据库中的表名
        /// </summary>
        internal override string Table
        {
            get
            {
                // Maps this entity to the CPSOrders table.
                return "CPSOrders";
            }
        }


        /// <summary>
		/// 订单编号,同时也是购买人ID（外键）
		/// <summary>
        public int OrderID { get; set; }

		/// <summary>
		/// 合作伙伴编号（外键）
		/// <summary>
        public int PartnerID { get; set; }

		/// <summary>
		/// 对应源头表中编号(比如奖品编号)
		/// <summary>
        public string SourceUserID { get; set; }

		/// <summary>
		/// 合作伙伴积分
		/// <summary>
        public decimal ComAmount { get; set; }

		/// <summary>
		/// 积分状态标识
		/// <summary>
        public byte ComStatus { get; set; }

		/// <summary>
		/// 备用字段
		/// <summary>
        public string Ex1 { get; set; }

		/// <summary>
		/// 备用字段
		/// <summary>
        public string Ex2 { get; set; }

		/// <summary>
		/// 备用字段
		/// <summary>
        public string Ex3 { get; set; }


        /// <summary>
        /// 使用数据读取器转载实例状态
        /// </summary>
        /// <param name="reader">实例状态来源<see cref="SqlDataReader"/></param>
        protected override void Refactoring(SqlDataReader reader)
        {
            OrderID = reader.GetSafeValue<int>("OrderID");
            PartnerID = reader.GetSafeValue<int>("PartnerID");
            // SourceUserID is read as a string, so a numeric column is converted to its text form.
            SourceUserID = reader.GetSafeValue<string>("SourceUserID", (string)null);
            // ComAmount is a decimal, and a NULL column loads as 0.
            ComAmount = reader.GetSafeValue<decimal>("ComAmount");
            ComStatus = reader.GetSafeValue<byte>("ComStatus");
            // The Ex1 to Ex3 fields become null when the column is NULL.
            Ex1 = reader.GetSafeValue<string>("Ex1", (string)null);
            Ex2 = reader.GetSafeValue<string>("Ex2", (string)null);
            Ex3 = reader.GetSafeValue<string>("Ex3", (string)null);
        }
	}
}
