/*
 * Maps an InvoiceType row to an entity whose Key is "InvoiceTypeID:" plus its Byte ID (0 to 255),
 * e.g. ID 3 gives "InvoiceTypeID:3"; Refactoring fills both properties from the reader's current
 * row.
 */
using Dalravik.DB.SqlGateway;
using System;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
    public class InvoiceType : EntityBase
    {
        private const string KeyStruct = "InvoiceTypeID:{0}";
        public override string Key
        {
            get { return String.Format(KeyStruct, InvoiceTypeID); }
        }
        internal override string Table
        {
            get { return "InvoiceType"; }
        }

        public Byte InvoiceTypeID { get; protected set; }
        public String InvoiceTypeName { get; protected set; }
        protected override void Refactoring(SqlDataReader reader)
        {
            InvoiceTypeID = SafeDBValue.GetSafeValue<Byte>(reader, "InvoiceTypeID");
            InvoiceTypeName = SafeDBValue.GetSafeValue<String>(reader, "InvoiceTypeName");
        }
    }
}
