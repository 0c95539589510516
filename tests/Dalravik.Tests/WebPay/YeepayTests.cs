/*
 * Exercises the Yeepay gateway end to end against the shared database: a payment request is built
 * and its fields and HMAC checked, then notifications are posted to the receive page. Each test
 * checks the page's reply, the resulting order state and, for a refused notification, the notify
 * log.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Xunit;

using Dalravik.Tests.Support;

namespace Dalravik.Tests.WebPay
{
    [Collection("Database")]
    public class YeepayTests
    {
        private const string Failed = "订单支付失败，请在您的订单明细中重新提交支付。";

        /// <summary>HMAC-MD5 with the merchant key, in lower-case hex, as Yeepay signs.</summary>
        private static string Hmac(string text)
        {
            using (var hmac = new HMACMD5(Encoding.UTF8.GetBytes("YOUR_MERCHANT_KEY")))
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>Yeepay's notification of a paid transaction, signed unless a hmac is given.</summary>
        private static string[] Notify(string payTransId, string amount, string hmac = null)
        {
            // Concatenates the notification fields in query order; the empty r5_Pid, r7_Uid and
            // r8_MP add nothing, so the transaction id is followed directly by the amount.
            string signed = "YOUR_MERCHANT_ID" + "Buy" + "1" + "YP" + payTransId + amount + "CNY" + payTransId + "1";
            return Shop.Reply("Yeepay", "/NetPay/YeepayReceive.aspx?p1_MerId=YOUR_MERCHANT_ID&r0_Cmd=Buy&r1_Code=1&r2_TrxId=YP" + payTransId
                + "&r3_Amt=" + amount + "&r4_Cur=CNY&r5_Pid=&r6_Order=" + payTransId + "&r7_Uid=&r8_MP=&r9_BType=1&rb_BankId=ICBC-NET"
                + "&ro_BankOrderId=B" + payTransId + "&rp_PayDate=20261213160000&rq_CardNo=&ru_Trxtime=20261213160001&hmac=" + (hmac ?? Hmac(signed)));
        }

        [Fact]
        public void RequestCarriesAValidHmacAndASignedNotificationMarksTheOrderPaid()
        {
            int orderId = Shop.NewOrder(128.50m);
            // Parameters are decoded as gb2312, the encoding the request is read back with here.
            var q = HttpUtility.ParseQueryString(new Uri(Shop.Pay("Yeepay", orderId, 128.50m)).Query, Encoding.GetEncoding("gb2312"));

            Assert.Equal(Db.Scalar<int>("SELECT PayTransId FROM WebPayTrans WHERE OrderId = @p0", orderId).ToString(), q["p2_Order"]);
            Assert.Equal("128.50", q["p3_Amt"]);
            Assert.EndsWith("/NetPay/YeepayReceive.aspx", q["p8_Url"]);
            // The request HMAC covers these thirteen fields in this fixed order; a parameter
            // missing from the URL comes back null and concatenates as an empty string.
            Assert.Equal(Hmac(q["p0_Cmd"] + q["p1_MerId"] + q["p2_Order"] + q["p3_Amt"] + q["p4_Cur"] + q["p5_Pid"] + q["p6_Pcat"] + q["p7_Pdesc"]
                + q["p8_Url"] + q["p9_SAF"] + q["pa_MP"] + q["pd_FrpId"] + q["pr_NeedResponse"]), q["hmac"]);

            // A signed notification with the requested amount gets the reply "S", the order id and
            // the amount, and the order moves to state 3 with status "S".
            Assert.Equal(new[] { "S", orderId.ToString(), "128.50" }, Notify(q["p2_Order"], "128.50"));
            Assert.Equal(Tuple.Create(3, "S"), Shop.State(orderId));
        }

        [Fact]
        public void PaidAmountOtherThanRequestedLeavesTheOrderUnpaidWithStatusW()
        {
            int orderId = Shop.NewOrder(128.50m, true);

            Assert.Equal(new[] { "您支付的金额和实际的货款不同，请联系我们：400-123-4567。" }, Notify((900000 + orderId).ToString(), "12.85"));
            Assert.Equal(Tuple.Create(0, "W"), Shop.State(orderId));
        }

        [Fact]
        public void NotificationWithABadHmacIsRefusedAndLogged()
        {
            int orderId = Shop.NewOrder(128.50m, true);

            // Thirty-two zeros have the length of an MD5 hex digest, so only its value fails
            // verification.
            Assert.Equal(new[] { Failed }, Notify((900000 + orderId).ToString(), "128.50", new string('0', 32)));
            Assert.Equal(Tuple.Create(0, (string)null), Shop.State(orderId));
            // The refused notification still leaves exactly one log row for its transaction id.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM WebPayNotifyLog WHERE PayTransId = @p0", 900000 + orderId));
        }
    }
}
