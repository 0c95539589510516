/*
 * Maps one row of the Information table onto an entity: Refactoring copies each column from a
 * SqlDataReader into the property of the same name, and Key builds a lookup string from InID.
 */
using Dalravik.DB.SqlGateway;
using System;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
    public class Information:EntityBase
    {
        /// <summary>
        /// With InID 42, Key yields "InID:42"; InvoiceType and Product use different prefixes, so
        /// their keys stay distinct even when the numeric IDs are equal.
        /// </summary>
        private const string KeyStruct = "InID:{0}";
        public override string Key
        {
            get { return String.Format(KeyStruct, InID); }
        }
        internal override string Table
        {
            get { return "Information"; }
        }

        public Int32 InID { get; protected set; }
        public String InTitle { get; protected set; }
        public String LinkURL { get; protected set; }
        public Int16 OrderID { get; protected set; }
        public Byte ShowType { get; protected set; }
        public Boolean Prominent { get; protected set; }
        public Byte CategoryID { get; protected set; }
        public DateTime PublishDate { get; protected set; }

        /// <summary>
        /// Reads from the reader's current row, so the reader must already be positioned on a row
        /// by a successful Read.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            InID = SafeDBValue.GetSafeValue<Int32>(reader, "InID");
            InTitle = SafeDBValue.GetSafeValue<String>(reader, "InTitle");
            LinkURL = SafeDBValue.GetSafeValue<String>(reader, "LinkURL");
            OrderID = SafeDBValue.GetSafeValue<Int16>(reader, "OrderID");
            ShowType = SafeDBValue.GetSafeValue<Byte>(reader, "ShowType");
            Prominent = SafeDBValue.GetSafeValue<Boolean>(reader, "Prominent");
            CategoryID = SafeDBValue.GetSafeValue<Byte>(reader, "CategoryID");
            PublishDate = SafeDBValue.GetSafeValue<DateTime>(reader, "PublishDate");
        }
    }
}
