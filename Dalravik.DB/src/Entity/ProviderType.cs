/*
 * Maps one ProviderType row into an object whose protected setters are filled only through
 * Refactoring when CreateEntity builds it, and whose Key is built from ProviderTypeID alone.
 */
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    public class ProviderType : EntityBase
    {
        /// <summary>
        /// ProviderTypeID 3 gives "ProviderTypeID:3".
        /// </summary>
        private const string KeyStruct = "ProviderTypeID:{0}";
        public override string Key
        {
            get { return string.Format(KeyStruct, ProviderTypeID); }
        }

        internal override string Table
        {
            get { return "ProviderType"; }
        }
        /// <summary>
        /// The ID is a byte, so it ranges from 0 to 255.
        /// </summary>
        public byte ProviderTypeID { get; protected set; }
        public string ProviderTypeName { get; protected set; }
        public bool StableInventory { get; protected set; }
        public int StableNumber { get; protected set; }

        /// <summary>
        /// Columns are read by name, so the query must return all four under these names.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.ProviderTypeID = SafeDBValue.GetSafeValue<byte>(reader, "ProviderTypeID");
            this.ProviderTypeName = SafeDBValue.GetSafeValue<string>(reader, "ProviderTypeName");
            this.StableInventory = SafeDBValue.GetSafeValue<bool>(reader, "StableInventory");
            this.StableNumber = SafeDBValue.GetSafeValue<int>(reader, "StableNumber");
        }
    }
}
