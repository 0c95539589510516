/*
 * Maps one WaveDetail row onto a typed entity. The row links a wave, an order detail and a product
 * with a shelf, a quantity and a cost. Refactoring fills the properties from a SqlDataReader, and
 * Key is built from WaveDetailID.
 */
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    public class WaveDetail : EntityBase
    {
        #region Properties
        private const string KeyStruct = "WaveDetailID:{0}";
        /// <summary>
        /// WaveDetailID 7 gives the key "WaveDetailID:7".
        /// </summary>
        public override string Key
        {
            get
            {
                return string.Format(KeyStruct, this.WaveDetailID);
            }
        }
        internal override string Table
        {
            get
            {
                return "WaveDetail";
            }
        }

        public int WaveDetailID { get; set; }
        public int WaveID { get; set; }
        public int OrderDetailID { get; set; }
        public int ProductID { get; set; }
        public string ShelfID { get; set; }
        public short Quantity { get; set; }
        public int LPNID { get; set; }
        public bool SubShelfCheck { get; set; }
        public decimal ProductCost { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// OrderDetailID is read before WaveID, unlike the property order, which is harmless
        /// because each read is by name. Quantity is read as short and ProductCost as decimal, so
        /// the column types must fit those.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.WaveDetailID = SafeDBValue.GetSafeValue<int>(reader, "WaveDetailID");
            this.OrderDetailID = SafeDBValue.GetSafeValue<int>(reader, "OrderDetailID");
            this.WaveID = SafeDBValue.GetSafeValue<int>(reader, "WaveID");
            this.ProductID = SafeDBValue.GetSafeValue<int>(reader, "ProductID");
            this.ShelfID = SafeDBValue.GetSafeValue<string>(reader, "ShelfID");
            this.Quantity = SafeDBValue.GetSafeValue<short>(reader, "Quantity");
            this.LPNID = SafeDBValue.GetSafeValue<int>(reader, "LPNID");
            this.SubShelfCheck = SafeDBValue.GetSafeValue<bool>(reader, "SubShelfCheck");
            this.ProductCost = SafeDBValue.GetSafeValue<decimal>(reader, "ProductCost");


        }
        #endregion
    }
}
