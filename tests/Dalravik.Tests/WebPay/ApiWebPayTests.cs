/*
 * Tests the payment partner's callback on the shared database. Each call first sets the partner's
 * allowed client address in SystemConfig. It then posts the order number and amount as Base64 XML
 * to the callback page and returns the page's answer lines. The expected answers are 1000 for a
 * paid order, 3000 for an unknown order and 9000 for a caller from another address.
 */
using System;
using System.Text;
using Xunit;

using Dalravik.Tests.Support;

namespace Dalravik.Tests.WebPay
{
    [Collection("Database")]
    public class ApiWebPayTests
    {
        /// <summary>The partner's server-to-server callback: Base64 of the UTF-8 payment XML.</summary>
        private static string[] Callback(string partnerIp, int orderId, string totalFee)
        {
            // Deleting before inserting leaves a single address row, since each test sets its own
            // address.
            Db.Exec("DELETE FROM SystemConfig WHERE ConfigClass = @p0 AND ConfigName = @p1", "Partner", "FetionClientIp");
            Db.Insert("SystemConfig (ConfigClass, ConfigName, ConfigValue)", new object[] { "Partner", "FetionClientIp", partnerIp });
            string xml = "<payment><out_trade_no>" + orderId + "</out_trade_no><total_fee>" + totalFee + "</total_fee></payment>";
            return Shop.Reply("ApiWebPay", "/api/payment.aspx", "payment_info=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(xml))));
        }

        [Fact]
        public void CallbackFromThePartnerMarksTheOrderPaid()
        {
            int orderId = Shop.NewOrder(64.00m);

            Assert.Equal(new[] { "1000" }, Callback("127.0.0.1", orderId, "64.00"));
            Assert.Equal(Tuple.Create(3, "S"), Shop.State(orderId));
            Assert.Equal(orderId.ToString(), Db.Scalar<string>("SELECT BankTranSerialNum FROM WebPayTrans WHERE OrderId = @p0", orderId));
        }

        [Fact]
        public void CallbackForAnUnknownOrderAnswersThatItDoesNotExist()
        {
            // One above the highest OrderID, or 1 on an empty table, so no order has this id.
            int missing = Db.Scalar<int>("SELECT ISNULL(MAX(OrderID), 0) + 1 FROM Orders");
            int trans = Db.Scalar<int>("SELECT COUNT(*) FROM WebPayTrans");

            Assert.Equal(new[] { "3000" }, Callback("127.0.0.1", missing, "64.00"));
            Assert.Equal(trans, Db.Scalar<int>("SELECT COUNT(*) FROM WebPayTrans"));
        }

        [Fact]
        public void CallbackFromAnotherAddressIsRefused()
        {
            int orderId = Shop.NewOrder(64.00m);

            Assert.Equal(new[] { "9000" }, Callback("10.0.0.9", orderId, "64.00"));
            // Payment status 0 and no transaction row show that the refused callback changed
            // nothing.
            Assert.Equal(Tuple.Create(0, (string)null), Shop.State(orderId));
        }
    }
}
