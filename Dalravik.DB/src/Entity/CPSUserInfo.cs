/*
 * Turns one row of the CPSUserInfo table into an object: EntityBase.CreateEntity calls Refactoring
 * on a reader positioned at a row, which copies each named column into a property, and Key builds
 * an identity string from cpsID alone. All properties have public setters, so callers may also
 * fill or change an instance by hand.
 */
using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// CPS营销人员联盟表
    /// </summary>
    public class CPSUserInfo : EntityBase
    {
        /// <summary>
        /// For cpsID 42, Key yields "cpsID:42"; no other column plays a part, so two instances with
        /// equal cpsID give equal keys.
        /// </summary>
        private const string KeyStruct = "cpsID:{0}";
        public override string Key
        {
            get { return string.Format(KeyStruct, cpsID); }
        }

        internal override string Table
        {
            get { return "CPSUserInfo"; }
        }


        /// <summary>
        /// CPS编号
        /// </summary>
        public int cpsID { get; set; }
        /// <summary>
        /// 营销人员ID
        /// </summary>
        public int IntroducerID { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public int UserID { get; set; }
        /// <summary>
        /// 来源UID
        /// </summary>
        public string SourceUserID { get; set; }
        /// <summary>
        /// 来源推荐链接
        /// </summary>
        public string SourceURL { get; set; }
        /// <summary>
        /// 来源推荐IP
        /// </summary>
        public string SourceIP { get; set; }
        /// <summary>
        /// 请求类型
        /// </summary>
        public byte Type { get; set; }
        /// <summary>
        /// 访问时间
        /// </summary>
        public DateTime VisitDate { get; set; }

        /// <summary>
        /// Columns are looked up by name, so the query feeding the reader must return them under
        /// these exact names; their order in the result does not matter.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.cpsID = SafeDBValue.GetSafeValue<int>(reader, "cpsID");
            this.IntroducerID = SafeDBValue.GetSafeValue<int>(reader, "IntroducerID");
            this.UserID = SafeDBValue.GetSafeValue<int>(reader, "UserID");
            // SourceUserID is the only read here that passes an explicit null fallback.
            this.SourceUserID = SafeDBValue.GetSafeValue<string>(reader, "SourceUserID", (string)null);
            this.SourceURL = SafeDBValue.GetSafeValue<string>(reader, "SourceURL");
            this.SourceIP = SafeDBValue.GetSafeValue<string>(reader, "SourceIP");
            this.Type = SafeDBValue.GetSafeValue<byte>(reader, "Type");
            this.VisitDate = SafeDBValue.GetSafeValue<DateTime>(reader, "VisitDate");
        }
    }
}
