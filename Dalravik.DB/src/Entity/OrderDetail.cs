/*
 * Maps one line of the OrderDetail table, one product within an order identified by OrderDetailID:
 * CreateEntity calls Refactoring to copy each column in, and Key formats that ID. Unlike several
 * sibling entities, every property here has a public setter.
 */
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 订单详细
    /// </summary>
    public class OrderDetail : EntityBase
    {
        /// <summary>
        /// OrderDetailID 301 gives "OrderDetailID:301".
        /// </summary>
        private const string KeyStruct = "OrderDetailID:{0}";
        public override string Key
        {
            get { return string.Format(KeyStruct, OrderDetailID); }
        }

        internal override string Table
        {
            get { return "OrderDetail"; }
        }

        /// <summary>
        /// 订单详细ID
        /// </summary>
        public int OrderDetailID { get; set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        public int OrderID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int ProductID { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public short Quantity { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        protected override void Refactoring(SqlDataReader reader)
        {
            this.OrderDetailID = SafeDBValue.GetSafeValue<int>(reader, "OrderDetailID");
            this.OrderID = SafeDBValue.GetSafeValue<int>(reader, "OrderID");
            this.ProductID = SafeDBValue.GetSafeValue<int>(reader, "ProductID");
            // UnitPrice, Quantity and Amount are each read from their own column; Amount is taken
            // as stored, not recomputed here, so a row with UnitPrice 12.50 and Quantity 3 keeps
            // whatever Amount the table holds rather than 37.50.
            this.UnitPrice = SafeDBValue.GetSafeValue<decimal>(reader, "UnitPrice");
            this.Quantity = SafeDBValue.GetSafeValue<short>(reader, "Quantity");
            this.Amount = SafeDBValue.GetSafeValue<decimal>(reader, "Amount");
            this.IsGift = SafeDBValue.GetSafeValue<bool>(reader, "IsGift");
        }
    }
}
