/*
 * Tests VirtualOrderModule wave building for recharge orders in warehouse 80. Each product is
 * seeded once with its warehouse stock and shelf rows, and RechargeOrder adds an order together
 * with its RechargeOrder row. A wave either takes every order's quantity off the shelves and
 * inventory and updates the statuses, or takes what a shelf holds and marks the order short, or is
 * refused as a whole and leaves stock untouched. Each test uses its own products, so one test's
 * stock changes do not affect another.
 */
using System;
using System.Data;
using System.Linq;
using Dalravik.DB.Service;
using Dalravik.Framework.BizModule;
using Xunit;
using Dalravik.Tests.Support;

namespace Dalravik.Tests.Content
{
    /// <summary>Job 20: virtual (recharge) orders and delivery waves.</summary>
    [Collection("Database")]
    public class VirtualOrderModuleTests
    {
        private static readonly Lazy<bool> Seeded = new Lazy<bool>(() =>
        {
            // Product, warehouse-80 stock, then its shelf rows (shelf, LPN, quantity).
            foreach (var p in new[] { new object[] { 80401, 5, "P8S1", 80001, 3, "P8S2", 80002, 2 }, new object[] { 80402, 1, "P8S3", 80003, 1 },
                                      new object[] { 80403, 1, "P8S4", 80004, 1 }, new object[] { 80404, 10, "P8S5", 80005, 10 },
                                      new object[] { 80405, 5, "P8S6", 80006, 2 } })
            {
                Db.Insert("Product (ProductID, ProductName, ProductSpec, CategoryID, SalePrice)", new[] { p[0], "P8 card " + p[0], "50 yuan", 0, 50m });
                Db.Insert("Inventory (ProductID, WareHouse, Inventory)", new[] { p[0], 80, p[1] });
                // Starts at index 2 and steps by 3 to read each shelf triple.
                for (int i = 2; i < p.Length; i += 3)
                    Db.Insert("ShelfDetail (ShelfID, LPNID, WareHouse, ProductID, Quantity, ReceivingPrice)", new[] { p[i], p[i + 1], 80, p[0], p[i + 2], 9.5m });
            }
            return true;
        });

        private readonly VirtualOrderModule module = BizModule.CreateModule<VirtualOrderModule>();

        public VirtualOrderModuleTests()
        {
            Assert.True(Seeded.Value);
        }

        private static int RechargeOrder(params int[] productQuantities)
        {
            // The trailing arguments are product and quantity pairs, so (80401, 2) gives one line
            // of two cards.
            int order = Db.Order(80401, 1, 3, productQuantities);
            Db.Insert("RechargeOrder (OrderID, RechargeNumber, RechargeStatus)", new object[] { order, "13800000000", 1 });
            return order;
        }

        [Fact]
        public void WaveTakesTheOrdersOffTheShelvesAndFinishesThem()
        {
            int first = RechargeOrder(80401, 2), second = RechargeOrder(80401, 2);
            // Status 0 with empty dates is expected to include the new order without any date
            // filter.
            Assert.Contains(module.SearchVirtualOrderList(0, "", "").AsEnumerable(), r => (int)r["OrderID"] == second);
            Assert.Contains(new VirtualOrderService().SearchVirtualOrder(0, DateTime.MinValue, DateTime.MaxValue).AsEnumerable(), r => (int)r["OrderID"] == second);
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // With status 1 and today's date as both bounds, the first order is listed with its
            // recharge number.
            Assert.Contains(module.SearchVirtualOrderList(1, today, today).AsEnumerable(), r => (int)r["OrderID"] == first && (string)r["RechargeNumber"] == "13800000000");

            // Two orders with a total quantity of 4 (2 + 2), taken from warehouse 80.
            module.InsertVirtualWaveInfo(1, 1, "p8", "p8", 2, 4, new[] { first.ToString(), second.ToString() }, 80);

            int wave = Db.Scalar<int>("select WaveID from WaveOrder where OrderID = @p0", first);
            Assert.Equal(second + ":4", Db.Rows("select o.OrderID, w.Quantity from WaveOrder o inner join Wave w on w.WaveID = o.WaveID where o.WaveID = @p0 and o.OrderID <> @p1", wave, first));
            // The 4 cards come off P8S1 first, all 3 of them, then 1 from P8S2.
            Assert.Equal("P8S1:3 P8S2:1", Db.Rows("select ShelfID, sum(Quantity) from WaveDetail where WaveID = @p0 group by ShelfID order by ShelfID", wave));
            // Inventory drops from 5 to 1 and P8S2 keeps 2 − 1 = 1, while the emptied P8S1 row no
            // longer appears.
            Assert.Equal("1 P8S2:1", Db.Rows("select Inventory from Inventory where ProductID = 80401") + " " + Db.Rows("select ShelfID, Quantity from ShelfDetail where ProductID = 80401"));
            // The finished order's OrderStatus, DeliverStatus and RechargeStatus are expected to
            // be 5, 5 and 2.
            Assert.Equal("5:5:2", Db.Rows("select o.OrderStatus, o.DeliverStatus, r.RechargeStatus from Orders o inner join RechargeOrder r on r.OrderID = o.OrderID where o.OrderID = @p0", second));
        }

        [Fact]
        public void OrderTheShelvesDoNotCoverIsMarkedShort()
        {
            int order = RechargeOrder(80405, 3);

            module.InsertVirtualWaveInfo(1, 1, "p8", "p8", 1, 3, new[] { order.ToString() }, 80);

            // Shelf P8S6 holds only 2 of the 3 ordered, so the wave detail takes those 2 even
            // though warehouse inventory shows 5.
            Assert.Equal("P8S6:2", Db.Rows("select d.ShelfID, d.Quantity from WaveDetail d inner join WaveOrder o on o.WaveID = d.WaveID where o.OrderID = @p0", order));
            // The short order is then left with OrderStatus 2 and RechargeStatus 2.
            Assert.Equal("2:2", Db.Rows("select o.OrderStatus, r.RechargeStatus from Orders o inner join RechargeOrder r on r.OrderID = o.OrderID where o.OrderID = @p0", order));
        }

        [Theory]
        [InlineData(2, 2, new[] { 80402, 2 })]
        [InlineData(3, 2, new[] { 80403, 2, 80404, 1 })] // the first order is short, the last is not
        [InlineData(3, 4, new[] { 80404, 1, 80403, 2 })] // one order whose second line is short
        public void WaveIsRefusedWhenStockDoesNotCoverIt(int quantityAll, int valuesPerOrder, int[] productQuantities)
        {
            // Splits productQuantities into orders of valuesPerOrder values: 4 values at 2 per
            // order give two one-line orders, and 4 values at 4 per order give one two-line order.
            var orders = Enumerable.Range(0, productQuantities.Length / valuesPerOrder).Select(i => RechargeOrder(productQuantities.Skip(i * valuesPerOrder).Take(valuesPerOrder).ToArray())).ToArray();
            // Stock is captured before the wave so the test can assert that the refused wave left
            // it unchanged.
            string stock = Db.Rows("select ProductID, Inventory from Inventory where ProductID in (80402, 80403, 80404) order by ProductID");

            module.InsertVirtualWaveInfo(1, 1, "p8", "p8", orders.Length, quantityAll, orders.Select(o => o.ToString()).ToArray(), 80);

            // Neither the first nor the last order joins a wave, even where that order alone had
            // enough stock.
            Assert.Equal(0, Db.Scalar<int>("select count(*) from WaveOrder where OrderID in (@p0, @p1)", orders[0], orders.Last()));
            Assert.Equal(stock, Db.Rows("select ProductID, Inventory from Inventory where ProductID in (80402, 80403, 80404) order by ProductID"));
            Assert.All(orders, o => Assert.Equal("2:2", Db.Rows("select o.OrderStatus, r.RechargeStatus from Orders o inner join RechargeOrder r on r.OrderID = o.OrderID where o.OrderID = @p0", o)));
        }
    }
}
