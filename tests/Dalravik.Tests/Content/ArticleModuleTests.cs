/*
 * Tests ArticleModule listings and promotion lookups against rows seeded once for the class. The
 * rows are category-208 articles with their index flag and order, information items, a friend
 * link, four promotion pages with different time windows and flags, and sale promotions tied to a
 * panic-buy campaign. Every test reads these shared rows and none writes, so the tests can run in
 * any order.
 */
using System;
using System.Data;
using System.Linq;
using Dalravik.Framework.BizModule;
using Xunit;
using Dalravik.Tests.Support;

namespace Dalravik.Tests.Content
{
    /// <summary>Job 5: articles, news, information, friend links, promotion pages, half-price products.</summary>
    [Collection("Database")]
    public class ArticleModuleTests
    {
        /// <summary>
        /// Static, so the rows are inserted once per process even though xUnit builds a new
        /// instance for each test; the Lazy runs the inserts on the first read of Value and caches
        /// true, so later constructors do not insert the same keys again.
        /// </summary>
        private static readonly Lazy<bool> Seeded = new Lazy<bool>(() =>
        {
            // Articles of category 208: (id, IndexShow, OrderID).
            foreach (var a in new[] { new[] { 80001, 1, 2 }, new[] { 80002, 1, 1 }, new[] { 80003, 0, 0 }, new[] { 80004, 1, 1 }, new[] { 80005, 1, 3 } })
                Db.Exec("insert into Article (ArticleID, ArticleTitle, CategoryID, IndexShow, PublishDate, OrderID) values (@p0, @p1, @p2, @p3, GETDATE(), @p4)", a[0], "P8 article " + a[0], 208, a[1] == 1, a[2]);
            foreach (var i in new[] { new[] { 80001, 1, 2 }, new[] { 80002, 0, 1 }, new[] { 80003, 1, 3 } })
                Db.Exec("insert into Information (InID, InTitle, OrderID, ShowType, CategoryID) values (@p0, @p1, @p2, @p3, @p4)", i[0], "P8 info " + i[0], i[2], i[1], 208);
            // An OrderID of -32000 is expected to put this link first, so GetFriendLinkList(1)
            // returns it alone.
            Db.Exec("insert into FriendLink (LinkID, LinkName, LinkURL, OrderID) values (@p0, @p1, @p2, @p3)", 80001, "P8 link", "http://p8/", -32000);
            Db.Exec("insert into Product (ProductID, ProductName, CategoryID, SalePrice, AllowSale) values (@p0, @p1, @p2, @p3, @p4)", 80101, "P8 promoted", 0, 20m, true);
            DateTime now = DateTime.Now;
            const string page = "insert into PromotionPage (PromotionPageID, PromotionPageTitle, Disable, StartTime, EndTime) values (@p0, @p1, @p2, @p3, @p4)";
            // Pages 80001 to 80003 are inserted with Disable true and 80004 with false; only
            // 80001, which also lies inside its window, is expected to show.
            Db.Exec(page, 80001, "live", true, now.AddDays(-1), now.AddDays(1));
            Db.Exec(page, 80002, "ended", true, now.AddDays(-2), now.AddDays(-1));
            Db.Exec(page, 80003, "not started", true, now.AddDays(1), now.AddDays(2));
            Db.Exec(page, 80004, "switched off", false, now.AddDays(-1), now.AddDays(1));
            Db.Exec("insert into PromotionPageGroup (PromotionPageGroupID, PromotionPageID, PromotionPageGroupTitle, PromotionPageGroupOrder) values (@p0, @p1, @p2, @p3)", 80001, 80001, "P8 group", 7);
            Db.Exec("insert into PromotionPageProduct (PromotionPageGroupID, ProductID, ProductOrderID) values (@p0, @p1, @p2)", 80001, 80101, 1);
            // A flash sale of type 2 that starts before any other, and a panic-buy campaign of type 208.
            const string sale = "insert into SalePromotion (SalePromotionID, ProductID, SalePromotionPrice, AllowQuantity, BuyNumType, StartTime, EndTime, PromotionStatus, TotalQuantity) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)";
            Db.Exec(sale, 80101, 80101, 9.9m, 2, 2, new DateTime(2000, 1, 1), now.AddDays(1), 1, 50);
            Db.Exec("insert into SalePromotionExtend (SalePromotionID, AllowTotalNum, PanicbuyGroup, sort) values (@p0, @p1, @p2, @p3)", 80101, 100, 1, 1);
            // This second promotion on product 80101 has BuyNumType 0 and is the one the panic-buy
            // detail below points at.
            Db.Exec(sale, 80102, 80101, 9.9m, 2, 0, now.AddHours(-1), now.AddDays(1), 1, 50);
            Db.Exec("insert into SalePanicBuy (PanicbuyID, PanicbuyTitle, PanicbuyType, StartDate, EndDate, State) values (@p0, @p1, @p2, @p3, @p4, @p5)", 80001, "P8 half price", 208, now.AddHours(-1), now.AddDays(1), 1);
            Db.Exec("insert into SalePanicBuyGroup (GroupID, PanicbuyID, GroupTitle, Sort) values (@p0, @p1, @p2, @p3)", 80001, 80001, "P8 half group", 1);
            Db.Exec("insert into SalePanicBuyDetail (PanicbuyID, SalePromotionID, GroupID, Sort) values (@p0, @p1, @p2, @p3)", 80001, 80102, 80001, 1);
            return true;
        });

        private readonly ArticleModule module = BizModule.CreateModule<ArticleModule>();

        public ArticleModuleTests()
        {
            // Reading Value here forces seeding to finish before each test body runs.
            Assert.True(Seeded.Value);
        }

        [Fact]
        public void ArticlesInformationLinksAndPromotionsAreListed()
        {
            // Of the four IndexShow articles, the two with the lowest OrderID are expected. Both
            // have OrderID 1, and 80004 comes ahead of 80002; 80003 is left out because its
            // IndexShow is 0.
            Assert.Equal(new[] { 80004, 80002 }, module.GetArticleList(208, 2).Select(a => a.ArticleID));
            // A count of 0 is expected to return all four IndexShow articles rather than none.
            Assert.Equal(4, module.GetArticleList(208, 0).Count);
            Assert.Equal("P8 article 80005", module.GetNewsDetail(80005).ArticleTitle);
            Assert.Null(module.GetNewsDetail(89999));

            // Information items are expected in OrderID order: 80002 (1), 80001 (2), 80003 (3).
            Assert.Equal(new[] { 80002, 80001, 80003 }, module.GetInformationList().Where(i => i.InID >= 80001 && i.InID <= 80003).Select(i => i.InID));
            Assert.DoesNotContain(module.GetInformationList(0), i => i.InID == 80002);
            int total;
            // total is only checked as at least 3 because other information rows may already be in
            // the database.
            Assert.Equal(2, module.GetInformationList(1, 2, out total).Count);
            Assert.True(total >= 3);
            Assert.Equal("P8 link", module.GetFriendLinkList(1).Single().LinkName);

            DataSet page = module.GetPromotionDetail(80001);
            Assert.Equal("live", page.Tables[0].Rows[0]["PromotionPageTitle"]);
            DataRow product = page.Tables[1].Rows.Cast<DataRow>().Single();
            // The product row reuses columns: the group title comes back as CategoryName and the
            // group order 7 as BrandID.
            Assert.Equal("80101|P8 group|7", product["ProductID"] + "|" + product["CategoryName"] + "|" + product["BrandID"]);
            Assert.Equal(1, ArticleModule.GetPromotionPageDetail(80001).Rows.Count);

            // Single would throw if promotion 80102 on the same product also appeared. So the
            // no-argument list is expected to hold only the BuyNumType 2 promotion 80101, carrying
            // AllowTotalNum from its extension row.
            DataRow flash = module.GetPromotionDetail().AsEnumerable().Single(r => (int)r["ProductID"] == 80101);
            Assert.Equal(100, Convert.ToInt32(flash["AllowTotalNum"]));

            DataSet half = module.GetHalfProduct(208);
            // The three tables are the campaign, its group and the detailed promotion, whose
            // TotalQuantity 50 comes from SalePromotion 80102.
            Assert.Equal("P8 half price|P8 half group|50", half.Tables[0].Rows[0]["PanicbuyTitle"] + "|" + half.Tables[1].Rows[0]["GroupTitle"] + "|" + half.Tables[2].Rows[0]["TotalQuantity"]);
        }

        [Theory]
        [InlineData(1, 2, new[] { 80005, 80004 })]
        [InlineData(3, 2, new[] { 80001 })]
        [InlineData(9, 2, new[] { 80001 })] // past the end: the last page
        public void CategoryPagesCountEveryArticleOfTheCategory(int pageID, int pageSize, int[] expected)
        {
            int total;
            // All five category-208 articles are paged in descending ArticleID order, including
            // 80003 whose IndexShow is 0. With size 2, page 3 holds only 80001, and page 9 falls
            // back to that same last page.
            Assert.Equal(expected, module.GetCategoryList(208, pageID, pageSize, out total).Select(a => a.ArticleID));
            Assert.Equal(5, total);
        }

        [Theory]
        [InlineData(80002)]
        [InlineData(80003)]
        [InlineData(80004)]
        public void PromotionPageOutsideItsWindowOrSwitchedOffShowsNothing(int pageID)
        {
            DataSet page = module.GetPromotionDetail(pageID);
            // A page that has ended, has not started or has Disable false is expected to give a
            // DataSet with one empty table and no product table.
            Assert.Single(page.Tables);
            Assert.Equal(0, page.Tables[0].Rows.Count);
            Assert.Equal(0, ArticleModule.GetPromotionPageDetail(pageID).Rows.Count);
        }
    }
}
