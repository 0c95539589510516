/*
 * Represents one row of the Invoice table. Key formats InvoiceID, for example 42 becomes
 * "InvoiceID:42", and Refactoring fills the seven properties from the same-named columns of a
 * SqlDataReader row.
 */
using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 业务单据发票实体类
    /// </summary>
    public class Invoice : EntityBase
    {
        #region 属性

        /// <summary>
        /// 对象键结构模式
        /// </summary>
        private const string KeyStruct = "InvoiceID:{0}";

        /// <summary>
        /// 对象约束条件
        /// </summary>
        public override string Key
        {
            get { return string.Format(KeyStruct, InvoiceID); }
        }

        /// <summary>
        /// 数据表
        /// </summary>
        internal override string Table
        {
            get { return "Invoice"; }
        }

        /// <summary>
        /// 发票标识、主键
        /// </summary>
        public int InvoiceID
        {
            get; set;
        }

        public int OrderID
        {
            get; set;
        }

        public byte InvoiceType
        {
            get; set;
        }

        public string InvoiceTitle
        {
            get; set;
        }

        public DateTime InvoiceDate
        {
            get; set;
        }

        public byte InvoiceStatus
        {
            get; set;
        }

        /// <summary>
        /// Held as decimal, so amounts keep exact decimal digits instead of binary floating-point
        /// rounding.
        /// </summary>
        public decimal InvoiceTotal
        {
            get; set;
        }
        #endregion


        #region 公有方法

        /// <summary>
        /// No read passes a third argument, so every column goes through the two-argument
        /// GetSafeValue call. InvoiceType and InvoiceStatus come back as byte, and the query must
        /// return all seven columns under these names.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            InvoiceID = SafeDBValue.GetSafeValue<int>(reader, "InvoiceID");
            OrderID = SafeDBValue.GetSafeValue<int>(reader, "OrderID");
            InvoiceType = SafeDBValue.GetSafeValue<byte>(reader, "InvoiceType");
            InvoiceTitle = SafeDBValue.GetSafeValue<string>(reader, "InvoiceTitle");
            InvoiceDate = SafeDBValue.GetSafeValue<DateTime>(reader, "InvoiceDate");
            InvoiceStatus = SafeDBValue.GetSafeValue<byte>(reader, "InvoiceStatus");
            InvoiceTotal = SafeDBValue.GetSafeValue<decimal>(reader, "InvoiceTotal");
        }
        #endregion

    }
}
