/*
 * Maps one row of the OrderPromotion table, a promotion applied to an order, onto an entity that
 * Refactoring fills from the reader's current row. Unlike JointLoginUser, its setters are public,
 * so callers can also build or change instances directly. ArticleService.GetHalfProduct sums
 * PromotionQuantity over rows with PromotionType 2, grouped by PromotionID, to work out how much
 * of a panic-buy item is left.
 */
using System;
using System.Data.SqlClient;

using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    public class OrderPromotion : EntityBase
    {
        /// <summary>
        /// With OrderPromotionID 7, Key is "OrderPromotionID:7".
        /// </summary>
        private const string KeyStruct = "OrderPromotionID:{0}";

        public override string Key
        {
            get { return string.Format(KeyStruct, this.OrderPromotionID); }
        }

        internal override string Table
        {
            get {
                return "OrderPromotion";
            }
        }

        /// <summary>
        /// 促销ID
        /// </summary>
        public Int32 OrderPromotionID { get; set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        public Int32 OrderID { get; set; }
        /// <summary>
        /// 类型(0-满就减金额；1-满就减数量；2-抢购)
        /// </summary>
        public Byte PromotionType { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public Decimal PromotionAmount { get; set; }
        /// <summary>
        /// 类型关联ID
        /// </summary>
        public Int32 PromotionID { get; set; }
        /// <summary>
        /// 活动商品数量
        /// </summary>
        public Int16 PromotionQuantity { get; set; }
        
        #region 重构
        /// <summary>
        /// Each property reads the column of the same name, so renaming a column means changing the
        /// string here as well.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.OrderPromotionID = SafeDBValue.GetSafeValue<Int32>(reader, "OrderPromotionID");
            this.OrderID = SafeDBValue.GetSafeValue<Int32>(reader, "OrderID");
            this.PromotionType = SafeDBValue.GetSafeValue<Byte>(reader, "PromotionType");
            this.PromotionAmount = SafeDBValue.GetSafeValue<Decimal>(reader, "PromotionAmount");
            this.PromotionID = SafeDBValue.GetSafeValue<Int32>(reader, "PromotionID");
            this.PromotionQuantity = SafeDBValue.GetSafeValue<Int16>(reader, "PromotionQuantity");
        }
        #endregion

    }
}
