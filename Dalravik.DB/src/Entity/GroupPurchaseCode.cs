/*
 * Maps one voucher row of the GroupPurchaseCode table: CreateEntity calls Refactoring to copy the
 * columns into protected-set properties, and Key combines voucher code and group-purchase ID, so
 * the same code under two group purchases gives two different keys.
 */
using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 团购凭证
    /// </summary>
    public class GroupPurchaseCode : EntityBase
    {
        /// <summary>
        /// VoucherCode "X9" with GroupPurchaseID 7 gives
        /// "VoucherCode:X9&amp;&amp;GroupPurchaseID:7".
        /// </summary>
        private const string KeyStruct = "VoucherCode:{0}&&GroupPurchaseID:{1}";
        public override string Key
        {
            get { return string.Format(KeyStruct, VoucherCode, GroupPurchaseID); }
        }

        internal override string Table
        {
            get { return "GroupPurchaseCode"; }
        }


        /// <summary>
        /// 团购凭证码
        /// </summary>
        public string VoucherCode { get; protected set; }
        /// <summary>
        /// 团购ID
        /// </summary>
        public int GroupPurchaseID { get; protected set; }
        /// <summary>
        /// 是否使用
        /// </summary>
        public bool? IsUsed { get; protected set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        public int? OrderID { get; protected set; }
        /// <summary>
        /// 使用时间
        /// </summary>
        public DateTime? UseTime { get; protected set; }

        protected override void Refactoring(SqlDataReader reader)
        {
            this.VoucherCode = SafeDBValue.GetSafeValue<string>(reader, "VoucherCode");
            this.GroupPurchaseID = SafeDBValue.GetSafeValue<int>(reader, "GroupPurchaseID");
            // The three nullable properties are read as plain bool, int and DateTime with
            // fallbacks false, 0 and default(DateTime), and each typed result is then lifted to
            // its nullable property.
            this.IsUsed = SafeDBValue.GetSafeValue<bool>(reader, "IsUsed", false);
            this.OrderID = SafeDBValue.GetSafeValue<int>(reader, "OrderID", 0);
            this.UseTime = SafeDBValue.GetSafeValue<DateTime>(reader, "UseTime", default(DateTime));
        }


    }
}
