/*
 * Maps one row of the IList_CategoryNavig table, whose name differs from the class name, into an
 * object callers can only read: CreateEntity runs Refactoring to fill each property from the
 * reader, and Key identifies the row by NavigID alone.
 */
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 商品分类导航表
    /// </summary>
    public class CategoryNavig : EntityBase
    {
        private const string KeyStruct = "NavigID:{0}";
        /// <summary>
        /// For NavigID 5, Key yields "NavigID:5".
        /// </summary>
        public override string Key
        {
            get { return string.Format(KeyStruct, NavigID); }
        }

        internal override string Table
        {
            get { return "IList_CategoryNavig"; }
        }


        /// <summary>
        /// 列1
        /// </summary>
        public int NavigID { get; protected set; }
        /// <summary>
        /// 列2
        /// </summary>
        public string NavigContent { get; protected set; }
        /// <summary>
        /// 列3
        /// </summary>
        public int CategoryID { get; protected set; }
        /// <summary>
        /// 列4
        /// </summary>
        public short OrderID { get; protected set; }
        /// <summary>
        /// 列5
        /// </summary>
        public string ShowPage { get; protected set; }
        /// <summary>
        /// 列6
        /// </summary>
        public string CategoryName { get; protected set; }
        /// <summary>
        /// 列7
        /// </summary>
        public byte NavigType { get; protected set; }

        /// <summary>
        /// The protected setters leave this method as the one place in the class that assigns the
        /// properties; it reads each of the seven columns by name, OrderID as a short and NavigType
        /// as a byte.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.NavigID = SafeDBValue.GetSafeValue<int>(reader, "NavigID");
            this.NavigContent = SafeDBValue.GetSafeValue<string>(reader, "NavigContent");
            this.CategoryID = SafeDBValue.GetSafeValue<int>(reader, "CategoryID");
            this.OrderID = SafeDBValue.GetSafeValue<short>(reader, "OrderID");
            this.ShowPage = SafeDBValue.GetSafeValue<string>(reader, "ShowPage");
            this.CategoryName = SafeDBValue.GetSafeValue<string>(reader, "CategoryName");
            this.NavigType = SafeDBValue.GetSafeValue<byte>(reader, "NavigType");
        }
    }
}
