/*
 * Describes one product image row: its id, the product it belongs to, its sort position, and five
 * flags that record which fixed square sizes, from 40 to 800 pixels, have been produced.
 * Refactoring copies the eight named columns into protected-set properties. Key builds an identity
 * such as "PicID:305" from PicID.
 */
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 后台使用
    /// </summary>
    public class ProductPicture : EntityBase
    {
        /// <summary>
        /// 图片ID
        /// </summary>
        public int PicID { get; protected set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int ProductID { get; protected set; }

        /// <summary>
        /// 排序，最小为1
        /// </summary>
        public int OrderID { get; protected set; }

        /// <summary>
        /// 是否已经生成40*40图片
        /// </summary>
        public bool Size40 { get; protected set; }

        /// <summary>
        /// 是否已经生成80*80图片
        /// </summary>
        public bool Size80 { get; protected set; }

        /// <summary>
        /// 是否已经生成125*125图片
        /// </summary>
        public bool Size125 { get; protected set; }

        /// <summary>
        /// 是否已经生成220X220图片
        /// </summary>
        public bool Size220 { get; protected set; }
        /// <summary>
        /// 是否已经生成800X800图片
        /// </summary>
        public bool Size800 { get; protected set; }



        /// <summary>
        /// The key uses PicID alone, not ProductID, so two pictures of the same product still get
        /// distinct keys.
        /// </summary>
        private const string KeyStruct = "PicID:{0}";

        public override string Key
        {
            get { return string.Format(KeyStruct, PicID); }
        }

        internal override string Table
        {
            get { return "ProductPicture"; }
        }


        /// <summary>
        /// All eight columns use the two-argument read with no extra value, so each Size flag comes
        /// straight from its bool column. Adding a size means adding a property, a column and a
        /// line here.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            PicID = SafeDBValue.GetSafeValue<int>(reader, "PicID");
            ProductID = SafeDBValue.GetSafeValue<int>(reader, "ProductID");
            OrderID = SafeDBValue.GetSafeValue<int>(reader, "OrderID");
            Size40 = SafeDBValue.GetSafeValue<bool>(reader, "Size40");
            Size80 = SafeDBValue.GetSafeValue<bool>(reader, "Size80");
            Size125 = SafeDBValue.GetSafeValue<bool>(reader, "Size125");
            Size220 = SafeDBValue.GetSafeValue<bool>(reader, "Size220");
            Size800 = SafeDBValue.GetSafeValue<bool>(reader, "Size800");
        }
    }
}
