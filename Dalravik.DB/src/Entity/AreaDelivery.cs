/*
 * Maps one row of the AreaDelivery table into an entity that pairs a region id and a carrier id
 * with an order-amount band from MinAmount to MaxAmount. For that band it also holds an allowed
 * weight, a base price and a per-unit overweight price. The setters are protected, so outside code
 * only reads the values, and Refactoring sets them from a SqlDataReader row, one named column per
 * property. Key and Table are the EntityBase overrides that give the entity's identity string and
 * its table name.
 */
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;
namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 货到付款 由于此表中 记录的运送地有省份而不是市 所以 存放的地址发生重复 因此该表是个废弃表指存放省份地址
    /// </summary>
    public class AreaDelivery : EntityBase
    {
        /// <summary>
        /// Formatted with AreaDeliveryID, so record 12 yields the key "AreaDeliveryID:12".
        /// </summary>
        private const string KeyStruct = "AreaDeliveryID:{0}";
        public override string Key
        {
            get { return string.Format(KeyStruct, AreaDeliveryID); }
        }
        internal override string Table
        {
            get { return "AreaDelivery"; }
        }

        /// <summary>
        ///记录编号
        /// </summary>
        public int AreaDeliveryID { get; protected set; }

        /// <summary>
        ///省份编号
        /// </summary>
        public int AreaID { get; protected set; }

        /// <summary>
        ///物流公司编号
        /// </summary>
        public byte DeliverID { get; protected set; }

        /// <summary>
        ///金额最小值
        /// </summary>
        public decimal MinAmount { get; protected set; }

        /// <summary>
        ///金额最大值
        /// </summary>
        public decimal MaxAmount { get; protected set; }

        /// <summary>
        ///当符合此金额范围时 允许的重量
        /// </summary>
        public decimal AllowWeight { get; protected set; }

        /// <summary>
        ///首重价格
        /// </summary>
        public decimal BasePrice { get; protected set; }

        /// <summary>
        ///超重费用
        /// </summary>
        public decimal ExceedUnitPrice { get; protected set; }

        /// <summary>
        /// Each column is read by its exact name, so renaming a column in a query that feeds this
        /// entity means changing the matching string here too.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            AreaDeliveryID = SafeDBValue.GetSafeValue<int>(reader, "AreaDeliveryID");
            AreaID = SafeDBValue.GetSafeValue<int>(reader, "AreaID");
            DeliverID = SafeDBValue.GetSafeValue<byte>(reader, "DeliverID");
            MinAmount = SafeDBValue.GetSafeValue<decimal>(reader, "MinAmount");
            MaxAmount = SafeDBValue.GetSafeValue<decimal>(reader, "MaxAmount");
            AllowWeight = SafeDBValue.GetSafeValue<decimal>(reader, "AllowWeight");
            BasePrice = SafeDBValue.GetSafeValue<decimal>(reader, "BasePrice");
            ExceedUnitPrice = SafeDBValue.GetSafeValue<decimal>(reader, "ExceedUnitPrice");
        }
    }
}
