/*
 * Maps one row of the Areas table onto an entity. Key formats AreaID into a lookup string, for
 * example 12 becomes "AreaID:12", Table names the source table, and Refactoring copies each column
 * of a SqlDataReader row into the property of the same name.
 */
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 地域类
    /// </summary>
    public class Areas : EntityBase
    {
        #region 属性

        /// <summary>
        /// 对象键结构模式
        /// </summary>
        private const string KeyStruct = "AreaID:{0}";

        /// <summary>
        /// 对象约束条件
        /// </summary>
        public override string Key
        {
            get { return string.Format(KeyStruct, AreaID); }
        }

        /// <summary>
        /// 数据表
        /// </summary>
        internal override string Table
        {
            get { return "Areas"; }
        }

        public int AreaID
        {
            get; set;
        }

        public string AreaName
        {
            get; set;
        }

        public byte AreaLevel
        {
            get; set;
        }

        public int ParentID
        {
            get; set;
        }

        public string AreaDetail
        {
            get; set;
        }

        #endregion


        #region 公有方法

        /// <summary>
        /// Reads columns by name, so any query feeding this reader must return AreaID, AreaName,
        /// AreaLevel, ParentID and AreaDetail. Only AreaDetail gets a third argument: a null cast
        /// to string so that it matches the generic type parameter.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            AreaID = SafeDBValue.GetSafeValue<int>(reader, "AreaID");
            AreaName = SafeDBValue.GetSafeValue<string>(reader, "AreaName");
            AreaLevel = SafeDBValue.GetSafeValue<byte>(reader, "AreaLevel");
            ParentID = SafeDBValue.GetSafeValue<int>(reader, "ParentID");
            AreaDetail = SafeDBValue.GetSafeValue<string>(reader, "AreaDetail", (string)null);
        }
        #endregion
    }
}
