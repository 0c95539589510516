/*
 * Holds one row of the PromotionCode table as a typed entity. Refactoring fills the properties
 * from a SqlDataReader column by column. Key builds the identity string from the code text instead
 * of a numeric ID. Unlike GroupBuy, every property here has a public setter, so values can be
 * changed after loading.
 */
using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    public class PromotionCode : EntityBase
    {
        #region Properties
        private const string KeyStruct = "PromotionCode:{0}";
        /// <summary>
        /// Formats CodeValue into the key, so the code "ABC123" yields "PromotionCode:ABC123". An
        /// unloaded entity has a null CodeValue, which string.Format renders as empty, giving just
        /// "PromotionCode:".
        /// </summary>
        public override string Key
        {
            get
            {
                return string.Format(KeyStruct, this.CodeValue);
            }
        }
        internal override string Table
        {
            get
            {
                return "PromotionCode";
            }
        }

        /// <summary>
        /// This property is filled from the column named PromotionCode, not CodeValue, so renaming
        /// either the property or the column means changing the read in Refactoring.
        /// </summary>
        public string CodeValue { get; set; }
        public string PromotionTitle { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int UsedLimit { get; set; }
        public byte PromotionCodeStatus { get; set; }
        public decimal PromotionAmount { get; set; }

        public decimal OrderAmount { get; set; }
        /// <summary>
        /// 以注册天数为基准-结算时间范围
        /// </summary>
        public byte OrderRecordDays { get; set; }
        /// <summary>
        /// 以注册天数为基准-累计金额
        /// </summary>
        public decimal OrderRecordSumAmount { get; set; }
        /// <summary>
        /// 是否允许继续使用，以前使用的次数是否更新到最新的使用
        /// </summary>
        public bool AllowReUsed { get; set; }
        /// <summary>
        /// 提交日期
        /// </summary>
        public DateTime? SubmitTime { get; set; }
        /// <summary>
        /// 组别
        /// </summary>
        public byte? PromotionCodeGroup { get; set; }

        public byte PromotionType
        {
            get;
            set;
        }
        public int PromotionPageID
        {
            get;
            set;
        }
        /// <summary>
        /// 是否跨站
        /// </summary>
        public string CrossPromotionInd
        {
            get;
            set;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Statement order is free because each value is fetched by name. SubmitTime and
        /// PromotionCodeGroup are nullable properties, yet they are read as plain DateTime and
        /// byte. These two reads pass default(DateTime) and 0 as a third argument, unlike the other
        /// columns.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.CodeValue = SafeDBValue.GetSafeValue<string>(reader, "PromotionCode");
            this.PromotionTitle = SafeDBValue.GetSafeValue<string>(reader, "PromotionTitle");
            this.StartTime = SafeDBValue.GetSafeValue<DateTime>(reader, "StartTime");
            this.EndTime = SafeDBValue.GetSafeValue<DateTime>(reader, "EndTime");
            this.UsedLimit = SafeDBValue.GetSafeValue<int>(reader, "UsedLimit");
            this.PromotionCodeStatus = SafeDBValue.GetSafeValue<byte>(reader, "PromotionCodeStatus");
            this.PromotionAmount = SafeDBValue.GetSafeValue<decimal>(reader, "PromotionAmount");
            this.OrderAmount = SafeDBValue.GetSafeValue<decimal>(reader, "OrderAmount");
            this.OrderRecordDays = SafeDBValue.GetSafeValue<byte>(reader, "OrderRecordDays");
            this.OrderRecordSumAmount = SafeDBValue.GetSafeValue<decimal>(reader, "OrderRecordSumAmount");
            this.AllowReUsed = SafeDBValue.GetSafeValue<bool>(reader, "AllowReUsed");
            this.SubmitTime = SafeDBValue.GetSafeValue<DateTime>(reader, "SubmitTime", default(DateTime));
            this.PromotionCodeGroup = SafeDBValue.GetSafeValue<byte>(reader, "PromotionCodeGroup", 0);
            this.PromotionType = SafeDBValue.GetSafeValue<byte>(reader, "PromotionType");
            this.PromotionPageID = SafeDBValue.GetSafeValue<int>(reader, "PromotionPageID");
            this.CrossPromotionInd = SafeDBValue.GetSafeValue<string>(reader, "CrossPromotionInd");

        }
        #endregion
    }
}
