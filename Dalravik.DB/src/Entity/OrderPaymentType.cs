/*
 * Represents one OrderPaymentType row, which Refactoring fills from the reader's current row. The
 * entity is identified by a Key built from OrderPaymentTypeID, for example "OrderPaymentTypeID:5".
 * The group and list order are nullable bytes, and the bank code and picture path are read with a
 * null default.
 */
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// Every property has a public setter, so callers can change values after loading, including
    /// the ID that Key is built from.
    /// </summary>
    public class OrderPaymentType : EntityBase
    {

        /// <summary>
        /// OrderPaymentType的EntityKey生成器，主键OrderPaymentTypeID
        /// </summary>
        private const string KeyStruct = "OrderPaymentTypeID:{0}"; //OrderPaymentType使用

        /// <summary>
        /// 获取OrderPaymentType的唯一标识，该标识用于缓存等场合。
        /// </summary>
        public override string Key
        {
            get { return string.Format(KeyStruct, this.OrderPaymentTypeID); }
        }

        /// <summary>
        /// 类Table的名称。
        /// </summary>
        internal override string Table
        {
            get { return "OrderPaymentType"; }
        }

        /// <summary>
        /// 获取支付方式编号.
        /// </summary>
        public byte OrderPaymentTypeID { get; set; }
        /// <summary>
        /// 获取支付方式名称.
        /// </summary>
        public string OrderPaymentTypeName { get; set; }
        /// <summary>
        /// 获取支付方式分组ID.
        /// </summary>
        public byte? OrderPaymentGroup { get; set; }
        /// <summary>
        /// 获取网关编号.
        /// </summary>
        public string Bankcode { get; set; } 
        /// <summary>
        /// 获取是否禁用.
        /// </summary>
        public bool Disable { get; set; }
        /// <summary>
        /// 获取支付方式图片地址.
        /// </summary>
        public string OrderPaymentPic { get; set; }
        /// <summary>
        /// 获取支付方式列表排序.
        /// </summary>
        public byte? ListOrderID { get; set; }

        /// <summary>
        /// 重构。
        /// </summary>
        /// <param name="reader">SqlDataReader。</param>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.OrderPaymentTypeID = SafeDBValue.GetSafeValue<byte>(reader, "OrderPaymentTypeID");
            this.OrderPaymentTypeName = SafeDBValue.GetSafeValue<string>(reader, "OrderPaymentTypeName");
            // The byte read from OrderPaymentGroup, with 0 passed as the explicit default, is
            // widened into the nullable property. ListOrderID below uses the same pattern.
            this.OrderPaymentGroup = SafeDBValue.GetSafeValue<byte>(reader, "OrderPaymentGroup", 0);
            this.Bankcode = SafeDBValue.GetSafeValue<string>(reader, "Bankcode", (string)null);
            // Disable is read without a default, unlike the nullable and string columns around it.
            this.Disable = SafeDBValue.GetSafeValue<bool>(reader, "Disable");
            this.OrderPaymentPic = SafeDBValue.GetSafeValue<string>(reader, "OrderPaymentPic", (string)null);
            this.ListOrderID= SafeDBValue.GetSafeValue<byte>(reader,"ListOrderID", 0);
        }
    }
}
