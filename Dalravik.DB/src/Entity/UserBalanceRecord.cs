/*
 * Holds one row of a user's balance history. Refactoring copies the change amount, the balances
 * before and after, the related order, cash card and points values, the use type and the time from
 * the reader's current row. Key identifies the record by its ID alone, for example "ID:77". The
 * properties have protected setters, so callers can only read them.
 */
using System;
using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 用户余额历史记录信息实体。
    /// </summary>
    public class UserBalanceRecord : EntityBase
    {
        /// <summary>
        /// UserBalanceRecord的EntityKey生成器，主键是ID
        /// </summary>
        private const string KeyStruct = "ID:{0}"; //UserBalanceRecord使用

        /// <summary>
        /// 获取UserBalanceRecord的唯一标识，该标识用于缓存等场合。
        /// </summary>
        public override string Key
        {
            // Only ID goes into the key, so records for different users still get distinct keys as
            // long as their ID values differ.
            get { return string.Format(KeyStruct, this.ID); }
        }

        /// <summary>
        /// 类Table的名称。
        /// </summary>
        internal override string Table
        {
            get { return "UserBalanceRecord"; }
        }

        /// <summary>
        /// 获取记录ID值
        /// </summary>
        public int ID { get; protected set; }

        /// <summary>
        /// 获取用户ID值
        /// </summary>
        public int UserID { get; protected set; }

        /// <summary>
        /// 获取发生使用金额值(变化金额)
        /// </summary>
        public decimal UseAmount { get; protected set; }

        /// <summary>
        /// 获取使用前金额(起始金额)
        /// </summary>
        public decimal IniAmount { get; protected set; }

        /// <summary>
        /// 获取使用后金额(截至金额)
        /// </summary>
        public decimal AfterAmount { get; protected set; }

        /// <summary>
        /// 使用订单ID
        /// </summary>
        public int? OrderID { get; protected set; }

        /// <summary>
        /// 获取充值卡ID
        /// </summary>
        public string CashCardID { get; protected set; }

        /// <summary>
        /// 获取使用前积分金额
        /// </summary>
        public decimal? CurrSocer { get; protected set; }

        /// <summary>
        ///使用原因 0.消费;1.充值;2:退回5积分扣除 6积分返还
        /// </summary>
        public Byte UseType { get; protected set; }
        /// <summary>
        /// 使用时间
        /// </summary>
        public DateTime UseDate { get; protected set; }

        /// <summary>
        /// 重构。
        /// </summary>
        /// <param name="reader">SqlDataReader。</param>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.ID = SafeDBValue.GetSafeValue<int>(reader, "ID");
            this.UserID = SafeDBValue.GetSafeValue<int>(reader, "UserID");
            this.UseAmount = SafeDBValue.GetSafeValue<decimal>(reader, "UseAmount");
            // UseAmount, IniAmount and AfterAmount are stored separately; nothing here checks the
            // arithmetic between them.
            this.IniAmount = SafeDBValue.GetSafeValue<decimal>(reader, "IniAmount");
            this.AfterAmount = SafeDBValue.GetSafeValue<decimal>(reader, "AfterAmount");
            // OrderID is read as an int with 0 as the explicit default, then stored in the
            // nullable property.
            this.OrderID = SafeDBValue.GetSafeValue<int>(reader, "OrderID",0);
            this.CashCardID = SafeDBValue.GetSafeValue<string>(reader, "CashCardID", (string)null);
            // CurrSocer follows the same pattern: a decimal read with default 0, stored in a
            // nullable decimal.
            this.CurrSocer = SafeDBValue.GetSafeValue<decimal>(reader, "CurrSocer", 0);

            // UseType is copied as a raw byte. The codes listed on the property are not checked
            // here, so any other byte is kept as it is.
            this.UseType = SafeDBValue.GetSafeValue<Byte>(reader, "UseType");
            this.UseDate = SafeDBValue.GetSafeValue<DateTime>(reader, "UseDate");
        }
    }
}
