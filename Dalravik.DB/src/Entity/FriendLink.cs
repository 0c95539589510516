/*
 * Holds one FriendLink row. Refactoring copies the link's ID, name, URL, order number, logo and
 * date from the reader's current row into publicly settable properties. Key builds the identifying
 * string from LinkID alone.
 */
using System;
using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 友情连接实体。
    /// </summary>
    public class FriendLink : EntityBase
    {
        /// <summary>
        /// FriendLink的EntityKey生成器，主键值
        /// </summary>
        private const string KeyStruct = "LinkID:{0}"; //实体使用

        /// <summary>
        /// 获取友情连接实体的唯一标识，该标识用于缓存等场合。
        /// </summary>
        public override string Key
        {
            // Key depends only on LinkID, so changing LinkID after loading changes the key. With
            // LinkID 42 it is "LinkID:42".
            get { return string.Format(KeyStruct, this.LinkID); }
        }

        /// <summary>
        /// 类Table的名称。
        /// </summary>
        internal override string Table
        {
            get { return "FriendLink"; }
        }

        /// <summary>
        /// 获取或设置链接ID值。
        /// </summary>
        public int LinkID { get; set; }

        /// <summary>
        /// 获取或设置链接名称值。
        /// </summary>
        public string LinkName { get; set; }

        /// <summary>
        /// 获取或设置链接地址值。
        /// </summary>
        public string LinkURL { get; set; }

        /// <summary>
        /// 获取或设置链接序号值。
        /// </summary>
        public short OrderID { get; set; }

        /// <summary>
        /// 获取或设置链接Logo值。
        /// </summary>
        public string Logo { get; set; }

        /// <summary>
        /// 获取或设置加入时间值。
        /// </summary>
        public DateTime LinkDate { get; set; }

        /// <summary>
        /// 重构。
        /// </summary>
        /// <param name="reader">SqlDataReader。</param>
        protected override void Refactoring(SqlDataReader reader)
        {
            // Columns are looked up by name through SafeDBValue, so their order in the SELECT list
            // does not matter.
            this.LinkID = SafeDBValue.GetSafeValue<int>(reader, "LinkID");
            this.LinkName = SafeDBValue.GetSafeValue<string>(reader, "LinkName");
            this.LinkURL = SafeDBValue.GetSafeValue<string>(reader, "LinkURL");
            this.OrderID = SafeDBValue.GetSafeValue<short>(reader, "OrderID");
            // Logo is the one column read with an explicit default of null; the other string
            // columns use the two-argument form.
            this.Logo = SafeDBValue.GetSafeValue<string>(reader, "Logo", (string)null);
            this.LinkDate = SafeDBValue.GetSafeValue<DateTime>(reader, "LinkDate");
        }
    }
}
