/*
 * Checks the stock a sale promotion has left after orders, and the flash-sale window and
 * per-member counts. Place orders teapots at 20 under sale promotion 6002 with the promotion
 * quantity equal to the line quantity; each test seeds its own rows and uses member ids
 * 60401-60404.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.BizModule;
using Xunit;
using static Dalravik.Tests.Orders.OrderData;
using Dalravik.Tests.Support;

namespace Dalravik.Tests.Orders
{
    [Collection("Database")]
    public class SalePromotionTests
    {
        private readonly OrderModule _orders = BizModule.CreateModule<OrderModule>();

        private int Place(int userID, short quantity)
        {
            return _orders.CreateOrder(NewOrder(userID), new List<OrderDetail> { Line(Teapot, 20m, quantity) },
                new List<OrderPromotion> { new OrderPromotion { PromotionType = 2, PromotionAmount = 10m, PromotionID = 6002, PromotionQuantity = quantity } }, null, null);
        }

        [Fact]
        public void TierStockLeavesOutCancelledOrdersAndOrderPromotionShowsTheProduct()
        {
            Db.Insert("SalePromotion (SalePromotionID, ProductID, SalePromotionPrice, StartTime, EndTime, PromotionStatus, TotalQuantity)",
                new object[] { 6002, Teapot, 20m, new DateTime(2020, 1, 1), new DateTime(2099, 1, 1), 1, 10 });
            int live = Place(60401, 3);
            // The cancelled order of 4 is not expected to count: the total of 10 less the live
            // order's 3 leaves the 7 asserted below.
            _orders.CancelOrder(Place(60402, 4));
            var module = BizModule.CreateModule<SalePromotionModule>();

            Assert.Equal(7, Convert.ToInt32(module.GetLeveProductByPromotionId(6002, Teapot).Rows[0]["TotalQuantity"]));
            Assert.Equal(0, module.GetLeveProductByPromotionId(6002, Kettle).Rows.Count);
            OrderPromotion promotion = _orders.GetOrderPromotion(live).Single();
            // The casts make element types match the int literals, since a boxed short never
            // equals a boxed int; the read-back is expected to show Teapot and 20, the product and
            // its promotion price, not the 6002 and 10 the order was placed with.
            Assert.Equal(new object[] { 2, Teapot, 20m, 3 }, new object[] { (int)promotion.PromotionType, promotion.PromotionID, promotion.PromotionAmount, (int)promotion.PromotionQuantity });
        }

        [Fact]
        public void FlashSaleRunsInItsDailyWindowAndCountsOrdersPerMember()
        {
            DateTime yesterday = DateTime.Today.AddDays(-1), tomorrow = DateTime.Today.AddDays(1);
            // 6001 runs from yesterday to tomorrow and 6002 ended yesterday, both over the whole
            // day, so only 6001 is found.
            Db.Insert("SecKill (SecKillId, ProductId, SecKillPrice, StartDate, EndDate, StartTime, EndTime, Status)",
                new object[] { 6001, Cup, 9m, yesterday, tomorrow, "00:00:00", "23:59:59", "A" }, new object[] { 6002, Cup, 9m, yesterday, yesterday, "00:00:00", "23:59:59", "A" });
            int id = _orders.CreateOrder(NewOrder(60403), new List<OrderDetail> { Line(Cup, 9m, 1) }, null, null, null);

            Assert.Equal(1, SecKillService.GetSecKillByProductId(Cup, 6001).Rows.Count);
            Assert.Equal(0, SecKillService.GetSecKillByProductId(Cup, 6002).Rows.Count);
            // The same lookup is repeated under en-US, whose times carry AM or PM; the previous
            // culture is restored in finally so later code on this thread keeps it.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US"); // times such as "2:05 PM"
            try
            {
                Assert.Equal(1, SecKillService.GetSecKillByProductId(Cup, 6001).Rows.Count);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // Links the order to flash sale 6001 for member 60403; only that member then counts as
            // having bought, and the sale counts one order.
            OrderSecKill.InsertNewRecord(6001, id, 60403);
            Assert.True(OrderSecKill.CoutUserSecKill(6001, 60403));
            Assert.False(OrderSecKill.CoutUserSecKill(6001, 60404));
            Assert.Equal(1, OrderSecKill.CountSecKillOrder(Cup, 6001));
        }
    }
}
