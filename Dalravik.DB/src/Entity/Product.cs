/*
 * Maps one row of the Product table onto an entity whose properties have protected setters, so
 * outside this class hierarchy only Refactoring fills them. Refactoring reads every column by name
 * from the SqlDataReader's current row. Some columns are read with two arguments; optional-looking
 * ones pass a third argument, null for text and 0 for numbers. Key joins the "ProductID:" prefix
 * with ProductID and is recomputed on each access.
 */
using Dalravik.DB.SqlGateway;
using System;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
    public class Product : EntityBase
    {
        /// <summary>
        /// For ProductID 1005, Key returns "ProductID:1005"; because it is formatted on every get,
        /// it follows whatever ProductID Refactoring last set.
        /// </summary>
        private const string KeyStruct = "ProductID:{0}";
        public override string Key
        {
            get { return String.Format(KeyStruct, ProductID); }
        }
        internal override string Table
        {
            get { return "Product"; }
        }

        public Int32 ProductID { get; protected set; } //商品ＩＤ
        public String ProductName { get; protected set; } //商品名称
        public String ProductEName { get; protected set; } //商品英文名称,可以是拼音
        public String ProductDesc { get; protected set; }//商品描述
        public String ProductSpec { get; protected set; }//商品参数
        public String KeyWord { get; protected set; }//关键字
        /// <summary>
        /// BrandID and CategoryID are Int32 here, unlike Information.CategoryID, which is a Byte.
        /// </summary>
        public Int32 BrandID { get; protected set; }//商品品牌ID
        public Int32 CategoryID { get; protected set; }//种类ID
        public Int16 ListOrderID { get; protected set; }//列表页的排列顺序
        public Byte SaleType { get; protected set; }//销售方式
        public Byte ScoreRule { get; protected set; }//返点方式
        public Decimal UnitWeight { get; protected set; }//商品重量
        /// <summary>
        /// Several measures below are declared nullable, yet Refactoring reads them with
        /// non-nullable type arguments and a third argument of 0.
        /// </summary>
        public Decimal? NetWeight { get; protected set; }//净重
        public String UnitDesc { get; protected set; }//商品重量描述
        public Boolean AllowSale { get; protected set; }//是否允许销售
        public Boolean AllowPO { get; protected set; }//是否允许下层可采购
        public Decimal MarketPrice { get; protected set; }//市场价格
        public String ProductColor { get; protected set; }//颜色
        public String ProductStyle { get; protected set; }//款式
        public String ProductSeason { get; protected set; }//季节
        public Decimal? ProductLength { get; protected set; }//长
        public Decimal? ProductWidth { get; protected set; }//宽
        public Decimal? ProductHeight { get; protected set; }//高
        public Decimal? ProductVolume { get; protected set; }//体积
        public Int16 BoxSize { get; protected set; }//外箱规格
        public Decimal? BoxWeight { get; protected set; }//外箱重量
        public Decimal? BoxLength { get; protected set; }//外箱长
        public Decimal? BoxWidth { get; protected set; }//宽
        public Decimal? BoxHeight { get; protected set; }//高
        public String ProductionAreas { get; protected set; }//产地
        public String BoxType { get; protected set; }//外包装种类
        public Byte ShelfLifeType { get; protected set; }//保质期类型
        public Int16? ShelfLife { get; protected set; }//保质天数
        public String TextDesc { get; protected set; }//文字内容描述
        public Int16? ReturnsDays { get; protected set; }//退货天数
        public Int16? ReplacementDays { get; protected set; }//换货天数
        public Int16? RepairDays { get; protected set; }//维修天数
        public String StorageTemperature { get; protected set; }//存储温度
        public Byte? PrepareDays { get; protected set; }//备货天数
        public Byte ExtendDays { get; protected set; }//缓冲天数
        public Boolean IsFragile { get; protected set; }//易碎
        public Boolean IsPutup { get; protected set; }//易爆
        public Boolean IsPrecious { get; protected set; }//贵重
        public Boolean IsLiquid { get; protected set; }//液体
        public Boolean IsPollution { get; protected set; }//污染
        public String ProviderType { get; protected set; }//增值税有效时间
        public Decimal TaxRate { get; protected set; }//商品增值税
        public Byte? ConsignmentType { get; protected set; }//供应商寄售方式
        public Decimal? ConsignmentCommission { get; protected set; }//供应商寄售佣金
        public Byte ProductType { get; protected set; }//货物种类
        public Byte? VirtualProductType { get; protected set; }//虚拟货物种类
        public Boolean MustInvoice { get; protected set; }//必须开发票
        public Boolean IsGift { get; protected set; }//可选礼品
        public Boolean CanVIP { get; protected set; }//会员商品

        /// <summary>
        /// Requires the reader to be on a row; each call finds its column by name, so renaming a
        /// column in the query or table must be matched by the string here.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            // Keys, prices, flags and type codes are read with the two-argument form, passing no
            // third argument.
            ProductID = SafeDBValue.GetSafeValue<Int32>(reader, "ProductID");
            ProductName = SafeDBValue.GetSafeValue<String>(reader, "ProductName");
            // The (string)null cast gives the literal the String type, matching the type argument
            // of this three-argument overload.
            ProductEName = SafeDBValue.GetSafeValue<String>(reader, "ProductEName", (string)null);
            ProductDesc = SafeDBValue.GetSafeValue<String>(reader, "ProductDesc", (string)null);
            ProductSpec = SafeDBValue.GetSafeValue<String>(reader, "ProductSpec", (string)null);
            KeyWord = SafeDBValue.GetSafeValue<String>(reader, "KeyWord",(string)null);
            BrandID = SafeDBValue.GetSafeValue<Int32>(reader, "BrandID");
            CategoryID = SafeDBValue.GetSafeValue<Int32>(reader, "CategoryID");
            ListOrderID = SafeDBValue.GetSafeValue<Int16>(reader, "ListOrderID");
            SaleType = SafeDBValue.GetSafeValue<Byte>(reader, "SaleType");
            ScoreRule = SafeDBValue.GetSafeValue<Byte>(reader, "ScoreRule");
            UnitWeight = SafeDBValue.GetSafeValue<Decimal>(reader, "UnitWeight");
            // The int literal 0 converts implicitly to Decimal here and, as a constant, also to
            // Int16 and Byte below, so one literal serves each numeric third argument.
            NetWeight = SafeDBValue.GetSafeValue<Decimal>(reader, "NetWeight",0);
            UnitDesc = SafeDBValue.GetSafeValue<String>(reader, "UnitDesc", (string)null);
            AllowSale = SafeDBValue.GetSafeValue<Boolean>(reader, "AllowSale");
            AllowPO = SafeDBValue.GetSafeValue<Boolean>(reader, "AllowPO");
            MarketPrice = SafeDBValue.GetSafeValue<Decimal>(reader, "MarketPrice");
            ProductColor = SafeDBValue.GetSafeValue<String>(reader, "ProductColor", (string)null);
            ProductStyle = SafeDBValue.GetSafeValue<String>(reader, "ProductStyle", (string)null);
            ProductSeason = SafeDBValue.GetSafeValue<String>(reader, "ProductSeason", (string)null);
            ProductLength = SafeDBValue.GetSafeValue<Decimal>(reader, "ProductLength",0);
            ProductWidth = SafeDBValue.GetSafeValue<Decimal>(reader, "ProductWidth", 0);
            ProductHeight = SafeDBValue.GetSafeValue<Decimal>(reader, "ProductHeight", 0);
            ProductVolume = SafeDBValue.GetSafeValue<Decimal>(reader, "ProductVolume", 0);
            // BoxSize is a non-nullable Int16 read with two arguments, unlike the box measurements
            // after it.
            BoxSize = SafeDBValue.GetSafeValue<Int16>(reader, "BoxSize");
            BoxWeight = SafeDBValue.GetSafeValue<Decimal>(reader, "BoxWeight", 0);
            BoxLength = SafeDBValue.GetSafeValue<Decimal>(reader, "BoxLength", 0);
            BoxWidth = SafeDBValue.GetSafeValue<Decimal>(reader, "BoxWidth", 0);
            BoxHeight = SafeDBValue.GetSafeValue<Decimal>(reader, "BoxHeight", 0);
            ProductionAreas = SafeDBValue.GetSafeValue<String>(reader, "ProductionAreas", (string)null);
            BoxType = SafeDBValue.GetSafeValue<String>(reader, "BoxType", (string)null );
            // ShelfLifeType passes no third argument, while ShelfLife, the day count, passes 0.
            ShelfLifeType = SafeDBValue.GetSafeValue<Byte>(reader, "ShelfLifeType");
            ShelfLife = SafeDBValue.GetSafeValue<Int16>(reader, "ShelfLife", 0);
            TextDesc = SafeDBValue.GetSafeValue<String>(reader, "TextDesc", (string)null);
            ReturnsDays = SafeDBValue.GetSafeValue<Int16>(reader, "ReturnsDays", 0);
            ReplacementDays = SafeDBValue.GetSafeValue<Int16>(reader, "ReplacementDays", 0);
            RepairDays = SafeDBValue.GetSafeValue<Int16>(reader, "RepairDays", 0);
            StorageTemperature = SafeDBValue.GetSafeValue<String>(reader, "StorageTemperature", (string)null);
            // PrepareDays passes 0 as its third argument but ExtendDays passes none; both are
            // Byte, so stored values must lie in 0 to 255.
            PrepareDays = SafeDBValue.GetSafeValue<Byte>(reader, "PrepareDays", 0);
            ExtendDays = SafeDBValue.GetSafeValue<Byte>(reader, "ExtendDays");
            // The five handling flags are read the same way, each with only two arguments.
            IsFragile = SafeDBValue.GetSafeValue<Boolean>(reader, "IsFragile");
            IsPutup = SafeDBValue.GetSafeValue<Boolean>(reader, "IsPutup");
            IsPrecious = SafeDBValue.GetSafeValue<Boolean>(reader, "IsPrecious");
            IsLiquid = SafeDBValue.GetSafeValue<Boolean>(reader, "IsLiquid");
            IsPollution = SafeDBValue.GetSafeValue<Boolean>(reader, "IsPollution");
            // ProviderType is text read with a null third argument, while TaxRate is a Decimal
            // read without one.
            ProviderType = SafeDBValue.GetSafeValue<String>(reader, "ProviderType", (string)null);
            TaxRate = SafeDBValue.GetSafeValue<Decimal>(reader, "TaxRate");
            // ConsignmentType and VirtualProductType are Byte codes read with 0 as third argument;
            // ProductType, between them, has none.
            ConsignmentType = SafeDBValue.GetSafeValue<Byte>(reader, "ConsignmentType", 0);
            ConsignmentCommission = SafeDBValue.GetSafeValue<Decimal>(reader, "ConsignmentCommission", 0);
            ProductType = SafeDBValue.GetSafeValue<Byte>(reader, "ProductType");
            VirtualProductType = SafeDBValue.GetSafeValue<Byte>(reader, "VirtualProductType",0);
            // The last three flags end the row mapping; a new column needs both a property above
            // and a matching read here.
            MustInvoice = SafeDBValue.GetSafeValue<Boolean>(reader, "MustInvoice");
            IsGift = SafeDBValue.GetSafeValue<Boolean>(reader, "IsGift");
            CanVIP = SafeDBValue.GetSafeValue<Boolean>(reader, "CanVIP");
        }
    }
}
