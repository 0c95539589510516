/*
 * Holds one Brand row: its id, Chinese and English names, and optional ordering, home-page, logo,
 * description and letter fields. Refactoring copies the reader's named columns into the
 * properties, and Key builds an identity such as "BrandID:7" from BrandID. Every setter here is
 * public, so callers can also build or change a Brand in code.
 */
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 前台
    /// </summary>
    public class Brand : EntityBase
    {

        private const string KeyStruct = "BrandID:{0}";
        public override string Key
        {
            // The key depends only on BrandID, so two Brand objects with the same id produce the
            // same key even if their names differ.
            get { return string.Format(KeyStruct, BrandID); }

        }
        internal override string Table
        {
            get { return "Brand"; }
        }

        /// <summary>
        /// 品牌 id
        /// </summary>
        public int BrandID { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        public string BrandName { get; set; }

        /// <summary>
        /// 品牌英文名称
        /// </summary>
        public string BrandENName { get; set; }

        /// <summary>
        /// 品牌排序标志
        /// </summary>
        public short? OrderID { get; set; }
        /// <summary>
        /// 首页显示标志
        /// </summary>
        public bool? IndexShow { get; set; }
        /// <summary>
        /// 是否上传LOGO
        /// </summary>
        public bool? HasPic { get; set; }
        /// <summary>
        /// 品牌描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 字母
        /// </summary>
        public string Letter { get; set; }
        /// <summary>
        /// The first three columns use the two-argument read. The last five pass an extra value (0,
        /// false, false, null, null), and the two string reads give that null with an explicit
        /// string type.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader )
        {
            BrandID = SafeDBValue.GetSafeValue<int>(reader, "BrandID");
            BrandName = SafeDBValue.GetSafeValue<string>(reader, "BrandName");
            BrandENName = SafeDBValue.GetSafeValue<string>(reader, "BrandENName");
            OrderID = SafeDBValue.GetSafeValue<short>(reader, "OrderID",0);
            IndexShow = SafeDBValue.GetSafeValue<bool>(reader, "IndexShow",false);
            HasPic = SafeDBValue.GetSafeValue<bool>(reader, "HasPic",false);
            Description = SafeDBValue.GetSafeValue<string>(reader, "Description",(string)null);
            Letter = SafeDBValue.GetSafeValue<string>(reader, "Letter",(string)null);
        }
    }
}
