/*
 * Maps one GroupBuy table row onto a typed entity. Refactoring copies each named column out of a
 * SqlDataReader through SafeDBValue.GetSafeValue into the matching property. Key and Table supply
 * the identity string and table name that EntityBase declares. Every property except WareHouse has
 * a protected setter, so outside code reads the loaded values but cannot reassign them. Key
 * depends on GroupID and is only meaningful once a row has been read.
 */
using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    public class GroupBuy : EntityBase
    {
        #region Properties
        private const string KeyStruct = "GroupID:{0}";
        /// <summary>
        /// Builds the identity string from GroupID alone: GroupID 15 gives "GroupID:15". An entity
        /// that was never loaded gives "GroupID:0", because the int defaults to zero.
        /// </summary>
        public override string Key
        {
            get
            {
                return string.Format(KeyStruct, this.GroupID);
            }
        }
        internal override string Table
        {
            get
            {
                return "GroupBuy";
            }
        }

        public int GroupID
        {
            get;
            protected set;
        }
        public int ProductID
        {
            get;
            protected set;
        }
        public string GroupTitle
        {
            get;
            protected set;
        }
        public string Description
        {
            get;
            protected set;
        }
        public string ProductDesc
        {
            get;
            protected set;
        }
        public decimal SalePrice
        {
            get;
            protected set;
        }
        public DateTime StartDate
        {
            get;
            protected set;
        }
        public DateTime EndDate
        {
            get;
            protected set;
        }
        public int BuyNum
        {
            get;
            protected set;
        }
        public byte GroupState
        {
            get;
            protected set;
        }
        public DateTime SubmitDate
        {
            get;
            protected set;
        }
        public string SubmitStiff
        {
            get;
            protected set;
        }
        public decimal OriginalPrice
        {
            get;
            protected set;
        }
        public int CategoryID
        {
            get;
            protected set;
        }
        public decimal MarketPrice
        {
            get;
            protected set;
        }
        /// <summary>
        /// This is the only property here with a public setter, so callers can change the warehouse
        /// after the row is loaded.
        /// </summary>
        public short WareHouse
        {
            get;
            set;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Each property is read by column name, so the order of these statements does not matter.
        /// Every name must still match a column returned by the query behind the reader. The type
        /// argument fixes the CLR type of each read, for example byte for GroupState and short for
        /// WareHouse, so it has to fit the column's SQL type.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.GroupID = SafeDBValue.GetSafeValue<int>(reader, "GroupID");
            this.ProductID = SafeDBValue.GetSafeValue<int>(reader, "ProductID");
            this.GroupTitle = SafeDBValue.GetSafeValue<string>(reader, "GroupTitle");
            this.Description = SafeDBValue.GetSafeValue<string>(reader, "Description");
            this.ProductDesc = SafeDBValue.GetSafeValue<string>(reader, "ProductDesc");
            this.SalePrice = SafeDBValue.GetSafeValue<decimal>(reader, "SalePrice");
            this.StartDate = SafeDBValue.GetSafeValue<DateTime>(reader, "StartDate");
            this.EndDate = SafeDBValue.GetSafeValue<DateTime>(reader, "EndDate");
            this.BuyNum = SafeDBValue.GetSafeValue<int>(reader, "BuyNum");
            this.GroupState = SafeDBValue.GetSafeValue<byte>(reader, "GroupState");
            this.SubmitDate = SafeDBValue.GetSafeValue<DateTime>(reader, "SubmitDate");
            this.SubmitStiff = SafeDBValue.GetSafeValue<string>(reader, "SubmitStiff");
            this.OriginalPrice = SafeDBValue.GetSafeValue<decimal>(reader, "OriginalPrice");
            this.CategoryID = SafeDBValue.GetSafeValue<int>(reader, "CategoryID");
            this.MarketPrice = SafeDBValue.GetSafeValue<decimal>(reader, "MarketPrice");
            this.WareHouse = SafeDBValue.GetSafeValue<short>(reader, "WareHouse");

        }
        #endregion
    }
}
