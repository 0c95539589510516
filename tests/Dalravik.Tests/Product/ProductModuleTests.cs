/*
 * Reads products back through ProductModule from one seeded catalogue: detail and prices, lists
 * and search, comments and points, gifts, limits, warehouses, free shipping and page prices.
 * Seeded is a Lazy that inserts every row on first access; xUnit builds a new instance for each
 * test and the constructor touches it, so only the first test to run seeds and the rest reuse the
 * rows. Job2 marks a seeded order line as commented, which changes what GetCommentProduct returns
 * from then on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.Framework;
using Dalravik.Framework.BizModule;
using Dalravik.Tests.Content;
using Xunit;
using Dalravik.Tests.Support;

namespace Dalravik.Tests.Product
{
    /// <summary>Jobs 1-3: product detail and prices, product lists, gifts and buying limits.</summary>
    [Collection("Database")]
    public class ProductModuleTests
    {
        /// <summary>
        /// Id of the order seeded for member 50001, read back from its insert; the comment checks
        /// in Job2 use it.
        /// </summary>
        private static int orderID;

        // Ids 50001-50099 belong to these tests. Products: 50001 steel kettle (promotion, group-buy
        // tier, stock in two warehouses), 50002 glass kettle (fixed stock, one tier), 50003 teapot
        // (promotion, two tiers, no stock row), 50004 gift cup (stock 3), 50005 gift card (SaleType 3,
        // not on sale), 50006 not on sale.
        private static readonly Lazy<bool> Seeded = new Lazy<bool>(() =>
        {
            // Both bounds come from DateTime.Now, one day back and ten ahead, so every seeded
            // promotion, group buy, gift and page is running while the tests read them.
            DateTime from = DateTime.Now.AddDays(-1), to = DateTime.Now.AddDays(10);
            Db.Insert("Category (CategoryID, ParentID, CategoryName, CategoryLevel)",
                new object[] { 50001, 0, "P5 top", 1 }, new object[] { 50002, 50001, "P5 sub", 2 }, new object[] { 50003, 0, "P5 gifts", 1 });
            Db.Insert("Brand (BrandID, BrandName)", new object[] { 50001, "P5 brand A" }, new object[] { 50002, "P5 brand B" });
            // 231 has StableInventory with StableNumber 999 and 232 does not; the products below
            // use these ids as SaleType.
            Db.Insert("ProviderType (ProviderTypeID, ProviderTypeName, StableInventory, StableNumber)", new object[] { 231, "P5 fixed", true, 999 }, new object[] { 232, "P5 live", false, 0 });
            const string product = "Product (ProductID, ProductName, CategoryID, BrandID, SaleType, SalePrice, ListOrderID, UnitWeight, AllowSale)";
            Db.Insert(product, new object[] { 50001, "P5 zorvik kettle steel", 50001, 50001, 232, 100m, 1, 1.5m, true },
                new object[] { 50002, "P5 zorvik kettle glass", 50002, 50002, 231, 60m, 2, 0.5m, true },
                new object[] { 50003, "P5 zorvik teapot", 50001, 50001, 232, 40m, 3, 1m, true },
                new object[] { 50004, "P5 gift cup", 50003, 50001, 232, 5m, 1, 0.2m, true },
                new object[] { 50005, "P5 gift card", 50003, 50001, 3, 1m, 2, 0m, false },
                new object[] { 50006, "P5 zorvik hidden", 50001, 50001, 232, 10m, 4, 0m, false });
            Db.Insert("ProductPicture (PicID, ProductID, OrderID, Size80)", new object[] { 50002, 50001, 2, false }, new object[] { 50001, 50001, 1, true });
            // 50001 has 7 and 3 in two warehouses, which sum to the Inventory of 10 expected for
            // it; only 50001 has a row in warehouse 50002.
            Db.Insert("Inventory (ProductID, WareHouse, Inventory)", new object[] { 50001, 50001, 7 }, new object[] { 50001, 50002, 3 }, new object[] { 50004, 50001, 3 });
            const string promotion = "SalePromotion (SalePromotionID, ProductID, SalePromotionPrice, AllowQuantity, BuyNumType, StartTime, EndTime, PromotionStatus)";
            Db.Insert(promotion, new object[] { 50001, 50001, 80m, 2, 1, from, to, 1 }, new object[] { 50003, 50003, 30m, 2, 1, from, to, 1 });
            Db.Insert("SalePromotionExtend (SalePromotionID, AllowTotalNum, PanicbuyGroup)", new object[] { 50001, 10, 3 });
            Db.Insert("GroupBuy (GroupID, ProductID, GroupTitle, SalePrice, StartDate, EndDate, GroupState)",
                new object[] { 50001, 50001, "P5", 70m, from, to, 2 }, new object[] { 50002, 50002, "P5", 55m, from, to, 2 }, new object[] { 50003, 50003, "P5", 35m, from, to, 2 });
            // 50001 and 50002 get one tier each and 50003 gets two; the tier count decides whether
            // a group-buy price replaces the sale promotion.
            Db.Insert("GroupBuyTier (GroupID, BuyPrice, AllowQuantity)",
                new object[] { 50001, 70m, 5 }, new object[] { 50002, 55m, 4 }, new object[] { 50003, 35m, 3 }, new object[] { 50003, 33m, 6 });
            Db.Insert("ProductGroup (ProductGroupID, GroupName, GroupPrice, GroupState, StartDate, EndDate)", new object[] { 50001, "P5 set", 150m, 2, from, to });
            Db.Insert("ProductGroupDetail (ProductGroupID, ProductID, ProductQuantity)", new object[] { 50001, 50001, 1 }, new object[] { 50001, 50002, 2 });
            // 50001: cumulative gift card, 50002: gift cup once per purchase, 50003: spend 500.
            const string gift = "ProductGifts (GiftID, ProductID, GiftProduct, BuyPrice, BuyQuantity, GiftQuantity, StartDate, EndDate, TotalQuantity, GiftState, IsCumulation)";
            // Rule 50001 gives 2 cards per 3 teapots up to a pool of 5, rule 50002 gives 2 cups
            // per 3 teapots, and rule 50003 needs a spend of 500.
            Db.Insert(gift, new object[] { 50001, 50003, 50005, 0m, 3, 2, from, to, 5, 2, true },
                new object[] { 50002, 50003, 50004, 0m, 3, 2, from, to, 100, 2, false },
                new object[] { 50003, 50003, 50004, 500m, 1, 2, from, to, 100, 2, false });
            Db.Insert("PromotionAction (PromotionActionID, PromotionActionTitle, StartTime, EndTime, GiftProductID, GiftProductQuantity, Disabled)", new object[] { 50001, "P5 action", from, to, 50004, 2, true });
            // select @@IDENTITY after the insert hands the new order's id to Scalar.
            orderID = Db.Scalar<int>("insert into Orders (OrderUser, OrderStatus, OrderType, PaymentType, UserAddress, DeliverID, DeliverTime) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6) select @@IDENTITY", 50001, 5, 1, 1, 0, 1, from);
            // Lines of 2 x 80 = 160 for 50001 and 5 x 60 = 300 for 50002.
            Db.Insert("OrderDetail (OrderID, ProductID, UnitPrice, Quantity, Amount)", new object[] { orderID, 50001, 80m, 2, 160m }, new object[] { orderID, 50002, 60m, 5, 300m });
            // Records 2 of 50001 bought under promotion 50001; GetUserPanicbuy expects this 2, and
            // GetProductAllowNum's 8 equals AllowTotalNum 10 less it.
            Db.Insert("OrderPromotion (OrderID, PromotionType, PromotionID, PromotionQuantity)", new object[] { orderID, 2, 50001, 2 });
            Db.Insert("Areas (AreaID, AreaName, AreaLevel, ParentID)", new object[] { 50001, "P5 province", 1, 0 });
            Db.Insert("ProductFreeShipping (ProductID, AreaID, DeliverFee)", new object[] { 50001, 50001, 0m });
            Db.Insert("ccbSalePrice (id, ProductID, SalePrice)", new object[] { 50001, 50001, 88m });
            Db.Insert("PromotionPage (PromotionPageID, PromotionPageTitle, Disable, StartTime, EndTime)", new object[] { 50001, "P5 page", true, from, to });
            Db.Insert("PromotionPageGroup (PromotionPageGroupID, PromotionPageID, PromotionPageGroupTitle)", new object[] { 50001, 50001, "P5 group" });
            // 50002 has no extend price; Db sends the null as DBNull, and
            // GetPromotionPageExtendPrice is expected to leave 50002 out.
            Db.Insert("PromotionPageProduct (PromotionPageGroupID, ProductID, ExtendPrice)", new object[] { 50001, 50001, 75m }, new object[] { 50001, 50002, null });
            Db.Insert("CategoryNavig (NavigID, NavigContent, CategoryID, ShowPage, ChannelID)", new object[] { 50001, "P5", 50002, 50001, 50001 });
            // In category 50001, page 1, type 1, OrderID puts 50003 before 50001, the order
            // GetCategoryCommend is expected to return.
            Db.Insert("CategoryCommend (CategoryID, ShowPage, CommendType, ProductID, OrderID)",
                new object[] { 50001, 1, 1, 50003, 1 }, new object[] { 50001, 1, 1, 50001, 2 }, new object[] { 50002, 1, 2, 50002, 1 });
            // Three rows, 800, 500 and 300, whose OrderID puts 300 last.
            Db.Insert("ScoreProduct (ProductID, Score, OrderID)", new object[] { 50001, 800, 1 }, new object[] { 50002, 500, 2 }, new object[] { 50003, 300, 3 });
            // A Lazy built from a delegate caches an exception as well, so if seeding fails every
            // later test fails in the constructor with the same error instead of inserting again.
            return true;
        });

        private readonly ProductModule module = BizModule.CreateModule<ProductModule>();

        public ProductModuleTests()
        {
            // Only the first access runs the seeding; later ones return the cached true.
            Assert.True(Seeded.Value);
        }

        [Fact]
        public void Job1ProductDetailPriceGroupAndProductsById()
        {
            DataViewRecord kettle = module.GetSaleProduct(50001);
            Assert.Equal(100m, kettle["Price"]);
            Assert.Equal(50001, kettle["ProductPicture.PicID"]);
            // Expected as a short because Assert.Equal compares the boxed values, and a boxed
            // short never equals a boxed int.
            Assert.Equal((short)3, kettle["SalePromotion.PanicbuyGroup"]);
            Assert.Equal(true, kettle["GroupBuyProduct"]);
            // 70 and 5 come from 50001's single group-buy tier rather than its promotion; passing
            // false to the overload below gives Price 80, the promotion price.
            Assert.Equal(70m, kettle["SalePromotion.SalePromotionPrice"]);
            Assert.Equal(5, kettle["SalePromotion.AllowQuantity"]);
            Assert.Equal(10, kettle["Inventory"]);
            Assert.Equal(80m, module.GetSaleProduct(50001, false)["Price"]);
            // 50006 has AllowSale false, so no record comes back.
            Assert.Null(module.GetSaleProduct(50006));

            Assert.Equal("P5 set", module.GetProductGroup(50001).GroupName);
            IList<DataViewRecord> members = module.GetGroupProducts(50001);
            Assert.Equal(new[] { 1, 2 }, members.OrderBy(m => (int)m["Product.ProductID"]).Select(m => (int)m["ProductGroup.ProductQuantity"]));
            // An unknown group gives null rather than an empty list.
            Assert.Null(module.GetGroupProducts(50099));

            // Ids come back in the order asked for, with not-for-sale 50006 dropped.
            Assert.Equal(new[] { 50001, 50002 }, module.GetProduct(new[] { 50001, 50006, 50002 }).Select(p => p.ProductID));
            ProductListItem teapot = module.GetProduct(50003);
            // SalePrice is the promotion's 30, not the list price of 40.
            Assert.Equal(30m, teapot.SalePrice);
            Assert.Equal("P5 top", teapot.CategoryName);
            DataSet detail = module.GetProductDetail(50001);
            Assert.Equal(3, detail.Tables.Count);
            // Three tables, with picture 50001, whose OrderID is 1, expected first in table 2.
            Assert.Equal(new[] { 50001, 50002 }, detail.Tables[2].AsEnumerable().Select(r => r.Field<int>("PicID")));
        }

        [Fact]
        public void Job2ListsSearchRankingCommentAndPointProducts()
        {
            // Includes 50002 from subcategory 50002, whose parent is 50001, in ListOrderID order
            // 1, 2, 3.
            Assert.Equal(new[] { 50001, 50002, 50003 }, module.GetCategoryProductList(50001).Select(p => p.ProductID));
            int total;
            DataTable page = module.GetCategoryProductList(50001, 9, 2, out total);
            Assert.Equal(3, total);
            Assert.Equal(50003, page.Rows.Cast<DataRow>().Single().Field<int>("ProductID"));
            Assert.Equal(new[] { 50002 }, module.GetRechargeProductList(50002).Select(p => p.ProductID));
            Assert.Equal(new[] { 50002 }, module.GetBrandProduct(50002).Select(p => p.ProductID));
            // Ids are passed as strings and come back in the order given.
            Assert.Equal(new[] { 50003, 50001 }, module.GetBrowseProduct(new[] { "50003", "50001" }).Select(p => p.ProductID));
            Assert.Contains(module.GetAllProductList().AsEnumerable(), r => r.Field<int>("ProductID") == 50002);

            // Both words must match, leaving only the glass kettle; with the two 50001 arguments,
            // 50002, which has category 50002 and brand 50002, drops out.
            Assert.Equal(new[] { 50002 }, module.GetSearchProduct(new[] { "zorvik", "glass" }, 10, 0, 0).Select(p => p.ProductID));
            Assert.Equal(new[] { 50001, 50003 }, module.GetSearchProduct(new[] { "zorvik" }, 10, 50001, 50001).Select(p => p.ProductID));
            Assert.Equal(new[] { 50001, 50002 }, module.GetSearchLeftCategory(new[] { "zorvik" }, 10, 0, 0).Select(p => p.CategoryID));

            // 50002 ranks first, matching the seeded order's quantities of 5 against 2.
            Assert.Equal(new[] { 50002, 50001 }, module.GetCategoryRank(50001, 2).AsEnumerable().Select(r => r.Field<int>("ProductID")));
            Assert.Equal(new[] { 50002, 50001 }, module.GetIndexCategoryRank().AsEnumerable().Where(r => r.Field<int>("TopCategoryID") == 50001).Select(r => r.Field<int>("ProductID")));
            Assert.Equal(new[] { 50003 }, module.GetSameCategoryProduct(50001, 5, 50001).Select(p => p.ProductID));
            Assert.Equal(new[] { 50002 }, module.GetPageShowCategory(50001, 50001).Select(p => p.ProductID));
            Assert.Equal(new[] { 50003, 50001 }, module.GetCategoryCommend(50001, 1, 5, 1).Select(p => p.ProductID));
            // Dividing by 100 keeps ids 50000-50099, this class's products, out of a shared
            // database.
            Assert.Equal(new[] { 50001, 50003, 50002 }, module.GetIndexCategoryProduct().Where(p => p.ProductID / 100 == 500).Select(p => p.ProductID));
            Assert.Contains(module.GetPromotionProduct(100), p => p.ProductID == 50001 && p.salepromotionprice == 80m);

            Assert.Equal(new[] { 50001, 50002 }, module.GetCommentProduct(orderID, 5).Select(p => p.ProductID).OrderBy(i => i));
            // Marks 50002 on the seeded order as commented; from here GetCommentProduct drops it
            // and IsComment reads back as byte 1.
            Assert.Equal(1, module.UpdateProductComment(orderID, 50002));
            Assert.Equal(new[] { 50001 }, module.GetCommentProduct(orderID, 5).Select(p => p.ProductID));
            Assert.Equal((byte)1, module.GetProductListByOrder(orderID, 50002).AsEnumerable().Single().Field<byte>("IsComment"));
            Assert.Equal(1, module.GetSureComment(50001, 50001, DateTime.Now));
            Assert.Equal(2m, module.GetScores("50001,50002"));

            int pageCount;
            DataTable points = module.GetProductPointList(2, 2, out pageCount).Tables[0];
            Assert.Equal(2, pageCount);
            Assert.Equal(300, points.Rows.Cast<DataRow>().Single().Field<int>("Score"));
        }

        [Fact]
        public void Job3GiftsLimitsWarehouseFreeShippingAndPagePrices()
        {
            // The action's gift is cup 50004, whose only stock row holds 3.
            DataViewRecord actionGift = module.GetPromotionGift(50001);
            Assert.Equal(3, actionGift["Inventory"]);
            // Results are keyed by product id; 2 is the AllowQuantity of 50001's promotion.
            Assert.Equal(2, module.GetPromotionBuyNum(1)[50001]);
            Assert.Equal(2, module.GetUserPanicbuy(50001)[50001]);
            Assert.Equal(8, module.GetProductAllowNum()[50001]);
            // Of the three products only 50001 has stock in warehouse 50002.
            Assert.Equal(new[] { 50001 }, module.GetProdcutWareHouse(new[] { 50001, 50003, 50004 }, 50002));
            Assert.Equal(0m, module.CheckFreeShippingProduct(50001)[50001]);
            // Free-shipping products are looked up by area name here and by product id above.
            Assert.Equal(new[] { 50001 }, module.CheckFreeShippingProduct("P5 province").Keys);
            Assert.Equal("P5 province", module.GetFreeShippingArea(50001).Single().AreaName);
            Assert.Equal(88m, module.GetCCBSalePrice()[50001]);
            Assert.Equal(new Dictionary<int, decimal> { { 50001, 75m } }, ProductModule.GetPromotionPageExtendPrice(50001));
            // These are the two products seeded in promotion page group 50001.
            Assert.Equal(new[] { 50001, 50002 }, module.GetPromotionCodeProduct(50001).OrderBy(i => i));
        }

        [Fact]
        public void PromotionAndGroupBuyPricesApplyByTierCount()
        {
            // One tier and no promotion: the tier makes the promotion keys, with BuyNumType 0.
            DataViewRecord glass = module.GetSaleProduct(50002);
            Assert.Equal(55m, glass["SalePromotion.SalePromotionPrice"]);
            Assert.Equal(0, glass["SalePromotion.BuyNumType"]);
            // Two tiers: the promotion stands.
            DataViewRecord teapot = module.GetSaleProduct(50003);
            Assert.False(teapot.ContainsKey("GroupBuyProduct"));
            Assert.Equal(30m, teapot["SalePromotion.SalePromotionPrice"]);
            // The isGroup overload: promotion price or list price, and a running group buy required.
            Assert.Equal(60m, module.GetSaleProduct(50002, true)["Price"]);
            Assert.Null(module.GetSaleProduct(50004, true));
        }

        [Fact]
        public void GiftQuantityIsCumulativeOrOncePerRuleAndCappedByPool()
        {
            // Buying 7 at 40: card rule 50001 gives 7 / 3 = 2 rounds x 2 = 4, cup rule 50002 gives
            // 2 once, and rule 50003 is absent because 7 x 40 = 280 is under 500.
            Dictionary<int, object> seven = module.GetGiftProduct(50003, 40m, 7).ToDictionary(g => (int)g["ProductGift.GiftID"], g => g["Total.GiftQuantity"]);
            Assert.Equal(new Dictionary<int, object> { { 50001, 4 }, { 50002, 2 } }, seven);
            // With 9, 3 rounds x 2 = 6 cards, held to the pool of 5.
            DataViewRecord card = module.GetGiftProduct(50003, 40m, 9).Single(g => (int)g["ProductGift.GiftID"] == 50001);
            Assert.Equal(5, card["Total.GiftQuantity"]);
            Assert.Equal(1000, card["Inventory"]);
        }

        [Fact]
        public void StockIsFixedByProviderTypeOrLiveWithZeroForNoRow()
        {
            // 50002's type 231 fixes stock at 999; 50003's type 232 is live, and with no Inventory
            // row it reads 0.
            Assert.Equal(999, module.GetSaleProduct(50002)["Inventory"]);
            Assert.Equal(0, module.GetSaleProduct(50003)["Inventory"]);
        }

        [Fact]
        public void PagingCountsAfterTheBrandFilterAndClampsToTheLastPage()
        {
            IList<ProductListItem> list = module.GetCategoryProductList(50001);
            int total;
            // With no brand filter all three products of the list count toward the total.
            Assert.Equal(new[] { 50003 }, module.GetProductList(list, 5, 2, out total, "30", 0).Select(p => p.ProductID));
            Assert.Equal(3, total);
            // Brand 50001 leaves 50001 and 50003, so the total is 2; an empty list yields no
            // items.
            Assert.Equal(new[] { 50003 }, module.GetProductList(list, 1, 1, out total, "20", 50001).Select(p => p.ProductID));
            Assert.Equal(2, total);
            Assert.Empty(module.GetProductList(new List<ProductListItem>(), 1, 2, out total, "10", 0));
        }
    }
}
