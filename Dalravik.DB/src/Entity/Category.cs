/*
 * Represents a row of the Category table. Key turns CategoryID into a lookup string, for example 7
 * becomes "CategoryID:7", and Refactoring fills the properties from a SqlDataReader row. All data
 * properties have protected setters, so outside code can read them but only this class, a subclass
 * or Refactoring assigns them.
 */
#region

using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

#endregion

namespace Dalravik.DB.Entity
{
    public class Category : EntityBase
    {
        #region Members

        private const string KeyStruct = "CategoryID:{0}";

        public override string Key
        {
            get { return string.Format(KeyStruct, CategoryID); }
        }

        internal override string Table
        {
            get { return "Category"; }
        }

        public int CategoryID { get; protected set; }

        public int ParentID { get; protected set; }

        public string CategoryName { get; protected set; }

        public string CategoryEName { get; protected set; }

        public byte CategoryLevel { get; protected set; }

        public string Navigation { get; protected set; }

        public string Keyword { get; protected set; }

        /// <summary>
        /// Declared nullable, yet Refactoring fills it from GetSafeValue&lt;short&gt; with 0 passed
        /// as the third argument rather than from a nullable read.
        /// </summary>
        public Nullable<short> OrderID { get; protected set; }

        public byte ScoreRule { get; protected set; }

        public bool HasPic { get; protected set; }

        public Nullable<DateTime> UpdateTime { get; protected set; }

        public bool IsShow { get; protected set; }

        #endregion

        #region Methods

        /// <summary>
        /// Each property comes from the column of the same name. CategoryEName, Navigation and
        /// Keyword get a null string as third argument, OrderID gets 0 and UpdateTime gets
        /// default(DateTime); the remaining columns use the two-argument call.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            CategoryID = SafeDBValue.GetSafeValue<int>(reader, "CategoryID");
            ParentID = SafeDBValue.GetSafeValue<int>(reader, "ParentID");
            CategoryName = SafeDBValue.GetSafeValue<string>(reader, "CategoryName");
            CategoryEName = SafeDBValue.GetSafeValue<string>(reader, "CategoryEName", (string)null);
            CategoryLevel = SafeDBValue.GetSafeValue<byte>(reader, "CategoryLevel");
            Navigation = SafeDBValue.GetSafeValue<string>(reader, "Navigation", (string)null);
            Keyword = SafeDBValue.GetSafeValue<string>(reader, "Keyword", (string)null);
            OrderID = SafeDBValue.GetSafeValue<short>(reader, "OrderID", 0);
            ScoreRule = SafeDBValue.GetSafeValue<byte>(reader, "ScoreRule");
            HasPic = SafeDBValue.GetSafeValue<bool>(reader, "HasPic");
            UpdateTime = SafeDBValue.GetSafeValue<DateTime>(reader, "UpdateTime", default(DateTime));
            IsShow = SafeDBValue.GetSafeValue<bool>(reader, "IsShow");
        }

        #endregion
    }
}
