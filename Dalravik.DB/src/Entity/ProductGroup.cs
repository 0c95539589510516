/*
 * Represents a ProductGroup row: a named bundle sold at GroupPrice, with a purchase limit, a state
 * code, a score rule and a start and end date. Refactoring fills the protected-set properties from
 * the reader's columns and then gives ProductsView a new empty dictionary. The bundle's contents
 * therefore do not come from this row and must be added by other code after loading. Key reads
 * "ProductGroupID:{id}", e.g. "ProductGroupID:3".
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    public class ProductGroup : EntityBase
    {
        private const string KeyStruct = "ProductGroupID:{0}";
        public override string Key
        {
            get { return string.Format(KeyStruct, ProductGroupID); }

        }
        internal override string Table
        {
            get { return "ProductGroup"; }
        }

        public int ProductGroupID { get; protected set; }

        /// <summary>
        /// 组合销售名称
        /// </summary>
        public string GroupName { get; protected set; }

        /// <summary>
        /// 组合价
        /// </summary>
        public decimal GroupPrice { get; protected set; }

        /// <summary>
        /// 积分规则,目前为0 为计算
        /// </summary>
        public byte ScoreRule { get; protected set; }

        /// <summary>
        /// 组合最多可以购买数量
        /// </summary>
        public int GroupQuantity { get; protected set; }

        /// <summary>
        /// 组合状态,0未启用 1审核中 2-审核通过
        /// </summary>
        public byte GroupState { get; protected set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate { get; protected set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDate { get; protected set; }

        /// <summary>
        /// This is the only property with a public setter, and no column fills it. Each load
        /// through Refactoring replaces it with an empty dictionary, discarding any earlier
        /// entries.
        /// </summary>
        public Dictionary<int, int> ProductsView { get; set; }

        protected override void Refactoring(SqlDataReader reader)
        {
            ProductGroupID = SafeDBValue.GetSafeValue<int>(reader, "ProductGroupID");
            GroupName = SafeDBValue.GetSafeValue<string>(reader, "GroupName");
            GroupPrice = SafeDBValue.GetSafeValue<decimal>(reader, "GroupPrice");
            ScoreRule = SafeDBValue.GetSafeValue<byte>(reader, "ScoreRule");
            GroupQuantity = SafeDBValue.GetSafeValue<int>(reader, "GroupQuantity");
            GroupState = SafeDBValue.GetSafeValue<byte>(reader, "GroupState");
            // StartDate and EndDate are plain DateTime rather than nullable, and they are read
            // with no extra value argument.
            StartDate =  SafeDBValue.GetSafeValue<DateTime>(reader, "StartDate");
            EndDate = SafeDBValue.GetSafeValue<DateTime>(reader, "EndDate");
            ProductsView = new Dictionary<int, int>();
        }
    }
}
