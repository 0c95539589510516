/*
 * Defines the promotion entity loaded from the PromotionAction table. Refactoring copies thirteen
 * columns of the reader's current row into properties with protected setters, so only this class
 * and its subclasses can change them. The properties carry the promotion's time window, amounts,
 * category, gift settings and marks exactly as stored. None of the rules these values imply are
 * applied in this file.
 */
using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    public class PromotionAction : EntityBase
    {
        #region Entity内部成员定义
        /// <summary>
        /// PromotionAction的EntityKey生成器，主键是PromotionActionID
        /// </summary>
        private const string KeyStruct = "PromotionActionID:{0}"; //PromotionAction使用

        /// <summary>
        /// 获取PromotionAction的唯一标识，该标识用于缓存等场合。
        /// </summary>
        public override string Key
        {
            // Only the int ID goes into the key; with PromotionActionID 12 the key is
            // "PromotionActionID:12".
            get { return string.Format(KeyStruct, this.PromotionActionID); }
        }

        /// <summary>
        /// 类Table的名称。
        /// </summary>
        internal override string Table
        {
            get { return "PromotionAction"; }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 获取促销活动编号.
        /// </summary>
        public int PromotionActionID { get; protected set; }
        /// <summary>
        /// 获取促销标题.
        /// </summary>
        public string PromotionActionTitle { get; protected set; }
        /// <summary>
        /// 获取促销描述.
        /// </summary>
        public string PromotionActionDesc { get; protected set; }
        /// <summary>
        /// 获取分类ID.
        /// </summary>
        public int CategoryID { get; protected set; }
        /// <summary>
        /// 获取允许购物金额.
        /// </summary>
        public decimal AllowAmount { get; protected set; }
        /// <summary>
        /// 获取开始时间.
        /// </summary>
        public DateTime StartTime { get; protected set; }
        /// <summary>
        /// 获取截至时间.
        /// </summary>
        public DateTime EndTime { get; protected set; }
        /// <summary>
        /// 获取礼品商品编号.
        /// </summary>
        public int GiftProductID { get; protected set; }
        /// <summary>
        /// 获取礼品数量.
        /// </summary>
        public short GiftProductQuantity { get; protected set; }
        /// <summary>
        /// 获取禁用标记.
        /// </summary>
        public bool Disabled { get; protected set; }
        /// <summary>
        /// 获取满足最低销售金额.
        /// </summary>
        public decimal SaleAmount { get; protected set; }
        /// <summary>
        /// 获取商品指定区域.
        /// </summary>
        public string ProductInd { get; protected set; }
        /// <summary>
        /// 获取促销标记.
        /// </summary>
        public string ActionMark { get; protected set; }
        #endregion

        /// <summary>
        /// Fills every property from the reader's current row, so the reader must already be
        /// positioned on a row.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            // Every column here uses the two-argument GetSafeValue form with no explicit default.
            // This includes the text columns PromotionActionDesc, ActionMark and ProductInd.
            this.PromotionActionID = SafeDBValue.GetSafeValue<int>(reader, "PromotionActionID");
            this.PromotionActionTitle = SafeDBValue.GetSafeValue<string>(reader, "PromotionActionTitle");
            this.PromotionActionDesc = SafeDBValue.GetSafeValue<string>(reader, "PromotionActionDesc");
            this.CategoryID = SafeDBValue.GetSafeValue<int>(reader, "CategoryID");
            this.AllowAmount = SafeDBValue.GetSafeValue<decimal>(reader, "AllowAmount");
            // StartTime and EndTime are copied as stored. Nothing here checks that StartTime comes
            // before EndTime or that the promotion is current.
            this.StartTime = SafeDBValue.GetSafeValue<DateTime>(reader, "StartTime");
            this.EndTime = SafeDBValue.GetSafeValue<DateTime>(reader, "EndTime");
            this.GiftProductID = SafeDBValue.GetSafeValue<int>(reader, "GiftProductID");
            this.GiftProductQuantity = SafeDBValue.GetSafeValue<short>(reader, "GiftProductQuantity");
            this.Disabled = SafeDBValue.GetSafeValue<bool>(reader, "Disabled");
            this.SaleAmount = SafeDBValue.GetSafeValue<decimal>(reader, "SaleAmount");
            // ActionMark is read before ProductInd, the reverse of the property order. This does
            // no harm because each read is by column name.
            this.ActionMark = SafeDBValue.GetSafeValue<string>(reader, "ActionMark");
            this.ProductInd = SafeDBValue.GetSafeValue<string>(reader, "ProductInd");


        }


        
    }
}
