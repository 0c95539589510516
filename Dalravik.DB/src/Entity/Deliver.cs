/*
 * Maps one row of the Deliver table onto an entity whose setters are protected. Refactoring copies
 * the DeliverID, DeliverName and DeliverDesc columns from the reader's current row. Key turns the
 * ID into the string that identifies the entity, for example inside an EntityCollection.
 */
using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
    public class Deliver : EntityBase
    {

        /// <summary>
        /// Deliver的EntityKey生成器，主键是快递ID
        /// </summary>
        private const string KeyStruct = "DeliverID:{0}"; //Deliver使用

        /// <summary>
        /// 获取Deliver的唯一标识，该标识用于缓存等场合。
        /// </summary>
        public override string Key
        {
            // With DeliverID 3 this yields "DeliverID:3". Because the ID is a byte, keys run only
            // from "DeliverID:0" to "DeliverID:255".
            get { return string.Format(KeyStruct, this.DeliverID); }
        }

        /// <summary>
        /// 类Table的名称。
        /// </summary>
        internal override string Table
        {
            get { return "Deliver"; }
        }

        /// <summary>
        /// 获取ID值
        /// </summary>
        public byte DeliverID { get; protected set; }
        /// <summary>
        /// 获取快递名称值
        /// </summary>
        public string DeliverName { get; protected set; }
        /// <summary>
        /// 获取快递描述值
        /// </summary>
        public string DeliverDesc { get; protected set; }

 
        /// <summary>
        /// 重构。
        /// </summary>
        /// <param name="reader">SqlDataReader。</param>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.DeliverID = SafeDBValue.GetSafeValue<byte>(reader, "DeliverID");
            this.DeliverName = SafeDBValue.GetSafeValue<string>(reader, "DeliverName");
            // Only the description passes an explicit default, null, to the reader helper; the ID
            // and name use the two-argument form.
            this.DeliverDesc = SafeDBValue.GetSafeValue<string>(reader, "DeliverDesc", (string)null);
        }
    }
}
