/*
 * Runs a full bank gateway round trip. The pay page's URL carries an encrypted request, which the
 * test decrypts with the same key files. It checks the serial, amount, currency and merchant
 * fields. It then encrypts a success reply and posts it to the return page. That page is expected
 * to answer "S", the order id and the amount, and to mark the order paid.
 */
using System;
using System.Web;
using Com.Cmbc.CC.Gateway.Security;
using Xunit;

using Dalravik.Tests.Support;

namespace Dalravik.Tests.WebPay
{
    [Collection("Database")]
    public class CMBCTests
    {
        [Fact]
        public void RequestDecryptsToTheOrdersFieldsAndItsReplyMarksTheOrderPaid()
        {
            int orderId = Shop.NewOrder(256.00m);
            string url = Shop.Pay("CMBC", orderId, 256.00m);
            GwSecurityService bank = GwSecurityService.Create("CMBCGateWayKey.cer", "CMBCPrivateKey.cer");

            //SR|Amount|Currency|PaymentDate|PaymentTime|MerchantId|MerchantName|...
            string[] request = bank.decrypt(HttpUtility.UrlDecode(url.Substring(url.IndexOf("reqStr=") + 7))).Split('|');
            int payTransId = Db.Scalar<int>("SELECT PayTransId FROM WebPayTrans WHERE OrderId = @p0", orderId);
            // The serial is "ANTID" plus the PayTransId padded to fifteen digits; for example 42
            // gives "ANTID000000000000042".
            Assert.Equal(new[] { "ANTID" + payTransId.ToString("000000000000000"), "256.00", "01" }, new[] { request[0], request[1], request[2] });
            Assert.Equal(new[] { "YOUR_MERCHANTID", "示例商城" }, new[] { request[5], request[6] });

            // The reply's layout: SR|Amount|Currency|PaymentDate|PaymentTime|MerchantId|MerchantName|RetCode|ErrMsg|RetInfo
            string reply = string.Join("|", request[0], "256.00", "01", request[3], request[4], "YOUR_MERCHANTID", "示例商城", "0", "", "");
            // The reply copies the request's serial, date and time, sets RetCode to 0, and is
            // encrypted with the same service before it is posted.
            Assert.Equal(new[] { "S", orderId.ToString(), "256.00" }, Shop.Reply("CMBC", "/NetPay/CMBCReturn.aspx", "reqStr=" + HttpUtility.UrlEncode(bank.encrypt(reply))));
            Assert.Equal(Tuple.Create(3, "S"), Shop.State(orderId));
        }
    }
}
