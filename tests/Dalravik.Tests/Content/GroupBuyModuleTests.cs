/*
 * Tests GroupBuyModule against four group buys seeded once: one running and approved, one ended,
 * one with GroupState 1 and one running in warehouse 81. One test lists them and reads the
 * original price. It also checks that recording an order's group-buy lines adds to the sold count
 * without counting the same order twice. The theory checks which products count as being in a
 * group buy.
 */
using System;
using System.Linq;
using Dalravik.Framework.BizModule;
using Xunit;
using Dalravik.Tests.Support;

namespace Dalravik.Tests.Content
{
    /// <summary>Job 18: group buy (tuan).</summary>
    [Collection("Database")]
    public class GroupBuyModuleTests
    {
        private static readonly Lazy<bool> Seeded = new Lazy<bool>(() =>
        {
            for (int p = 80201; p <= 80204; p++)
                Db.Insert("Product (ProductID, ProductName, CategoryID, SalePrice, MarketPrice)", new object[] { p, "P8 tuan " + p, 0, 30m, 40m });
            const string gb = "insert into GroupBuy (GroupID, ProductID, GroupTitle, SalePrice, StartDate, EndDate, BuyNum, GroupState, WareHouse, Sort) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)";
            DateTime now = DateTime.Now;
            Db.Exec(gb, 80001, 80201, "running", 20m, now.AddDays(-1), now.AddDays(1), 10, 2, 0, -1000);
            Db.Exec(gb, 80002, 80202, "ended", 20m, now.AddDays(-2), now.AddDays(-1), 5, 2, 0, -1000);
            Db.Exec(gb, 80003, 80203, "not approved", 20m, now.AddDays(-1), now.AddDays(1), 0, 1, 0, -1000);
            Db.Exec(gb, 80004, 80204, "warehouse 81", 20m, now.AddDays(-1), now.AddDays(1), 0, 2, 81, -1000);
            return true;
        });

        private readonly GroupBuyModule module = BizModule.CreateModule<GroupBuyModule>();

        public GroupBuyModuleTests()
        {
            Assert.True(Seeded.Value);
        }

        [Fact]
        public void RunningGroupBuyIsListedAndCountsOrderedQuantities()
        {
            var mine = module.GetGroupBuyList().Where(g => g.GroupID >= 80001 && g.GroupID <= 80004).Select(g => g.GroupID);
            // Only the running buys with GroupState 2 are listed, whatever their warehouse.
            Assert.Equal(new[] { 80001, 80004 }, mine.OrderBy(id => id));
            // OriginalPrice is expected to be the product's SalePrice of 30, not its MarketPrice
            // of 40.
            Assert.Equal(30m, module.GetGroupBuy(80001).OriginalPrice);
            // With warehouse 81, only 80004 is listed among the seeded buys; with 82 it is not
            // listed.
            Assert.Equal(new[] { 80004 }, module.GetGroupBuyList(80001, 81).Where(g => g.GroupID >= 80001 && g.GroupID <= 80004).Select(g => g.GroupID));
            Assert.DoesNotContain(module.GetGroupBuyList(80001, 82), g => g.GroupID == 80004);

            int order = Db.Order(80201, 1, 0, 80201, 2, 80202, 1);
            module.InsertGroupBuyOrder(order);
            // The order's 80201 line of 2 adds to the seeded BuyNum of 10, giving 12. Group buy
            // 80002 has ended, so its 80202 line leaves it at 5.
            Assert.Equal(12, module.GetTotalBuyNum(80001));
            Assert.Equal(5, module.GetTotalBuyNum(80002));

            // The order is modified: counted again with its new quantity, not added twice.
            Db.Exec("update OrderDetail set Quantity = 3 where OrderID = @p0 and ProductID = 80201", order);
            module.InsertGroupBuyOrder(order);
            // 13 is the seeded 10 plus the new quantity 3, so recording the order again replaces
            // the earlier 2 instead of adding to it.
            Assert.Equal(13, module.GetTotalBuyNum(80001));
        }

        [Theory]
        [InlineData(80201, 80001)]
        [InlineData(80202, 0)] // ended
        [InlineData(80203, 0)] // not approved
        public void OnlyAnApprovedRunningGroupBuyCounts(int productID, int groupID)
        {
            // Expected to return the matching group buy ID, or 0 when the product's buy has ended
            // or has GroupState 1.
            Assert.Equal(groupID, module.GetIsGroupBuy(productID));
        }
    }
}
