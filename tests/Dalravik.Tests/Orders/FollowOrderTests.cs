/*
 * Follows members' orders after checkout: listing, reading, cancelling, marking paid, finishing
 * and reviewing. Each test places orders through CreateOrder using OrderData's template and its
 * own member id, then checks the results through the order module and the payment info module.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.BizModule;
using Xunit;
using static Dalravik.Tests.Orders.OrderData;

namespace Dalravik.Tests.Orders
{
    [Collection("Database")]
    public class FollowOrderTests
    {
        private readonly OrderModule _orders = BizModule.CreateModule<OrderModule>();

        /// <summary>
        /// Places a one-line order of 50 for the product; minutesAgo moves OrderTime back so orders
        /// placed together still sort in a known order.
        /// </summary>
        private int Place(int userID, int productID, int minutesAgo = 0)
        {
            Order order = NewOrder(userID);
            order.OrderTime = order.OrderTime.AddMinutes(-minutesAgo);
            return _orders.CreateOrder(order, new List<OrderDetail> { Line(productID, 50m, 1) }, null, null, null);
        }

        /// <summary>
        /// Pulls the OrderID column out of the returned table in row order.
        /// </summary>
        private static int[] Ids(DataTable orders)
        {
            return orders.Rows.Cast<DataRow>().Select(r => (int)r["OrderID"]).ToArray();
        }

        [Fact]
        public void MemberListsReadsAndCancelsOrders()
        {
            int first = Place(60301, Kettle, 1), second = Place(60301, Teapot);

            // The full list is newest first; with 1, only the newest order comes back; "Kettle"
            // matches the product name of the first order.
            Assert.Equal(new[] { second, first }, Ids(_orders.GetUserOrder(60301)));
            Assert.Equal(new[] { second }, Ids(_orders.GetUserOrder(60301, 1)));
            Assert.Equal(new[] { first }, Ids(_orders.GetUserOrder(60301, "Kettle")));
            // PayAmount keeps the template's 140, not the single line's 50.
            Assert.Equal(140m, _orders.GetOrder(first).PayAmount);
            Assert.Equal(Bank, _orders.GetPaymentType(first));
            Assert.NotEqual(OrderPaymentInfoModule.GetOrderPaymentId(first), OrderPaymentInfoModule.GetOrderPaymentId(second));
            Assert.Equal(1, _orders.CancelOrder(first));
            Assert.Equal(10, _orders.GetOrder(first).OrderStatus);
            // Cancelling sets status 10 and returns 1; cancelling the same order again returns -1.
            Assert.Equal(-1, _orders.CancelOrder(first));
        }

        [Fact]
        public void PaymentStatusUpdateMarksTheOrderPaidOnce()
        {
            int id = Place(60302, Kettle);
            DateTime paid = new DateTime(2026, 1, 2, 3, 4, 5);

            _orders.UpdatePaymentStatus(id, paid);
            // The second update an hour later leaves the first payment date in place.
            _orders.UpdatePaymentStatus(id, paid.AddHours(1));

            DataRow row = _orders.GetUserOrder(60302).Rows[0];
            Assert.True(_orders.GetOrder(id).PaymentStatus > 2);
            Assert.Equal(paid, row["PaymentDate"]);
        }

        [Fact]
        public void FinishedOrderHasADeliverTimeIsListedAndCanBeReviewed()
        {
            int id = Place(60303, Cup);
            // Before the order is finished, there is no deliver time and the result is
            // DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, _orders.GetDeliverTime(id));
            // Marking the order finished records a deliver time near now, which the range check
            // below allows ±5 minutes.
            new VirtualOrderService().UpdateVirtualOrderStatus(id, "dianqu", (int)OrderStatusCode.Finish, 2, 5);

            Assert.InRange(_orders.GetDeliverTime(id), DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5));
            Assert.Equal(new[] { id }, Ids(_orders.GetOrderListRecently(60303, DateTime.Today, DateTime.Now.AddDays(1))));
            // Marks the member's Cup line as commented and reports one row changed.
            Assert.Equal(1, _orders.UpdateCommentStatus(CommentStatusStruct.IsComment, Cup, 60303, DateTime.Now.AddDays(1)));
        }
    }
}
