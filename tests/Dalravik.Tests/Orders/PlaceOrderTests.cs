/*
 * Places orders through OrderModule against the shared test database and checks what reads back,
 * through module reads such as GetOrderDetail and GetOrder or by direct SQL through Db. Each test
 * seeds the rows it needs first and uses its own member id in 60101-60105, so lookups by member
 * see only that test's orders. The "Database" collection keeps xUnit from running this class in
 * parallel with the other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.Framework.BizModule;
using Xunit;
using static Dalravik.Tests.Orders.OrderData;
using Dalravik.Tests.Support;

namespace Dalravik.Tests.Orders
{
    [Collection("Database")]
    public class PlaceOrderTests
    {
        private readonly OrderModule _orders = BizModule.CreateModule<OrderModule>();

        /// <summary>
        /// Flattens table 1 of a detail DataSet into "name xquantity = amount" strings, adding "
        /// gift" when IsGift is true, and sorts them so the comparison ignores row order; a Cup row
        /// with 2, 10 and true gives "Ord6 Cup x2 = 10.00 gift".
        /// </summary>
        private static string[] Lines(DataSet detail)
        {
            return detail.Tables[1].Rows.Cast<DataRow>()
                .Select(r => string.Format("{0} x{1} = {2:0.00}{3}", r["ProductName"], r["Quantity"], r["Amount"], (bool)r["IsGift"] ? " gift" : ""))
                .OrderBy(s => s).ToArray();
        }

        [Fact]
        public void OrderWithLinesPromotionInvoiceAndCodeReadsBackWithItsLines()
        {
            // The code inserted here is the one the order passes last, and table 3 of the detail
            // must then show it.
            Db.Exec("insert into PromotionCode (PromotionCode, PromotionTitle, StartTime, EndTime, PromotionCodeStatus, PromotionAmount) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                "O6PLACE", "Ord6 ten off", new DateTime(2020, 1, 1), new DateTime(2099, 1, 1), 2, 10m);
            // The two lines come to 2 x 50 + 1 x 30 = 130, the same as the invoice total.
            int id = _orders.CreateOrder(NewOrder(60101), new List<OrderDetail> { Line(Kettle, 50m, 2), Line(Teapot, 30m, 1) },
                new List<OrderPromotion> { new OrderPromotion { PromotionType = 0, PromotionAmount = 5m, PromotionID = TeaSet, PromotionQuantity = 1 } },
                new Invoice { InvoiceType = Vat, InvoiceTitle = "Ord6 Ltd", InvoiceTotal = 130m }, "O6PLACE");
            // Adds a line after the order exists; the final true comes back as IsGift, and 2 x 5
            // gives the 10.00 amount.
            _orders.AddProductToOrder(id, Cup, 5m, 2, true);
            // A second promotion row on the same TeaSet id but of type 1, so table 2 holds two
            // rows that differ by type and quantity.
            _orders.CreateOrderPromotion(id, new List<OrderPromotion> { new OrderPromotion { PromotionType = 1, PromotionAmount = 0m, PromotionID = TeaSet, PromotionQuantity = 2 } });

            // The detail is read inside AsMember with the order's own member id.
            DataSet detail = AsMember(60101, () => _orders.GetOrderDetail(id));

            DataRow order = detail.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(140m, order["PayAmount"]);
            Assert.Equal("Ord6 Ltd", order["InvoiceTitle"]);
            Assert.Equal(new[] { "Ord6 Cup x2 = 10.00 gift", "Ord6 Kettle x2 = 100.00", "Ord6 Teapot x1 = 30.00" }, Lines(detail));
            Assert.Equal(new[] { "Ord6 Tea set 0 x1", "Ord6 Tea set 1 x2" },
                detail.Tables[2].Rows.Cast<DataRow>().Select(r => string.Format("{0} {1} x{2}", r["GroupName"], r["PromotionType"], r["PromotionQuantity"])).OrderBy(s => s).ToArray());
            // Single fails unless exactly one promotion code row is attached to the order.
            Assert.Equal("O6PLACE", detail.Tables[3].Rows.Cast<DataRow>().Single()["PromotionCode"]);
        }

        [Fact]
        public void SingleRowOrderKeepsItsTypeAndWarehouse()
        {
            Order order = NewOrder(60102);
            order.OrderType = 5;
            order.WareHouse = 2;

            Order saved = _orders.GetOrder(_orders.CreateOrder(order));

            Assert.Equal(60102, saved.OrderUser);
            Assert.Equal(5, saved.OrderType);
            Assert.Equal(2, saved.WareHouse);
        }

        [Fact]
        public void RechargeOrderShowsItsPhoneNumberInTheDetail()
        {
            Order order = NewOrder(60103);
            order.OrderType = 5;
            // The order goes in first with no promotions, invoice or code, and the recharge number
            // is added to it afterwards.
            int id = _orders.CreateOrder(order, new List<OrderDetail> { Line(Kettle, 50m, 1) }, null, null, null);

            Assert.Equal(1, _orders.InsertRechargeOrder(id, "13800006103"));

            // Table 4 of the detail carries the recharge number.
            Assert.Equal("13800006103", AsMember(60103, () => _orders.GetOrderDetail(id)).Tables[4].Rows[0]["RechargeNumber"]);
        }

        [Fact]
        public void GroupPurchaseOrderUsesTheVoucherAndKeepsLinesAndTitle()
        {
            // The group purchase and its voucher must exist before CreateGpasOrder can take the
            // voucher.
            Db.Exec("insert into GroupPurchases (GroupPurchaseID, GpasTitle, StartTime, EndTime, Usable) values (@p0, @p1, @p2, @p3, @p4)",
                6001, "Ord6 group tea", new DateTime(2020, 1, 1), new DateTime(2099, 1, 1), true);
            Db.Exec("insert into GroupPurchaseCode (GroupPurchaseID, VoucherCode) values (@p0, @p1)", 6001, "ORD6-V1");

            int id = _orders.CreateGpasOrder(6001, NewOrder(60104), new List<OrderDetail> { Line(Teapot, 25m, 2) }, "ORD6-V1");

            Assert.Equal(new[] { "Ord6 Teapot x2 = 50.00" }, Lines(AsMember(60104, () => _orders.GetOrderDetail(id))));
            // The voucher row is expected to point at the new order and to be marked used.
            Assert.Equal(id, Db.Scalar<int>("select OrderID from GroupPurchaseCode where VoucherCode = 'ORD6-V1' and IsUsed = 1"));
            // The group purchase title is expected to be stored as the order's remark.
            Assert.Equal("Ord6 group tea", Db.Scalar<string>("select RemarkInfo from OrderRemark where OrderID = @p0", id));
        }

        [Fact]
        public void OrderIsRolledBackWhenALineFails()
        {
            // The second line's amount does not fit OrderDetail.Amount, decimal(12,2): SqlClient refuses it.
            var lines = new List<OrderDetail> { Line(Kettle, 50m, 1), Line(Teapot, 9999999999m, 20) };

            // The throw must leave nothing behind: neither the order with its first, valid line
            // nor a payment row for member 60105 may remain.
            Assert.Throws<ArgumentException>(() => _orders.CreateOrder(NewOrder(60105), lines, null, null, null));

            Assert.Equal(0, _orders.GetUserOrder(60105).Rows.Count);
            Assert.Equal(0, Db.Scalar<int>("select count(*) from OrderPaymentInfo where UserId = 60105"));
        }
    }
}
