/*
 * Maps one row of the JointLoginUser table onto an entity. Refactoring copies each column of the
 * reader's current row into the property of the same name through SafeDBValue.GetSafeValue, and
 * Key builds a string identity from id alone. Setters are protected, so outside code can only read
 * the values; only this class or a subclass fills them.
 */
using System;
using System.Data.SqlClient;

using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    public class JointLoginUser : EntityBase
    {
        /// <summary>
        /// With id 42, Key is "id:42", so two instances with the same id get equal keys whatever
        /// their other fields hold.
        /// </summary>
        private const string KeyStruct = "id:{0}";
        public override string Key
        {
            get { return string.Format(KeyStruct, this.id); }
        }

        internal override string Table
        {
            get {
                return "JointLoginUser";
            }
        }

        /// <summary>
        /// 主键
        /// </summary>
        public Int32 id { get; protected set; }
        /// <summary>
        /// 来源
        /// </summary>
        public String Source { get; protected set; }
        /// <summary>
        /// 介绍者
        /// </summary>
        public String IntroducerID { get; protected set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public Int32 UserID { get; protected set; }
        /// <summary>
        /// 登录类型
        /// </summary>
        public Byte Type { get; protected set; }
        /// <summary>
        /// 访问时间
        /// </summary>
        public DateTime VisitDate { get; protected set; }
        
        #region 重构
        protected override void Refactoring(SqlDataReader reader)
        {
            this.id = SafeDBValue.GetSafeValue<Int32>(reader, "id");
            this.Source = SafeDBValue.GetSafeValue<String>(reader, "Source");
            this.IntroducerID = SafeDBValue.GetSafeValue<String>(reader, "IntroducerID");
            this.UserID = SafeDBValue.GetSafeValue<Int32>(reader, "UserID");
            this.Type = SafeDBValue.GetSafeValue<Byte>(reader, "Type");
            this.VisitDate = SafeDBValue.GetSafeValue<DateTime>(reader, "VisitDate");
        }
        #endregion

    }
}
