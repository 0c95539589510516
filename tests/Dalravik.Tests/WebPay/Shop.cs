using System;
using System.Globalization;
using System.Linq;
using System.Web;
using Dalravik.Framework.WebPay;
using Dalravik.Tests.Support;
using Xunit;

namespace Dalravik.Tests.WebPay
{
    /// <summary>
    /// A gateway's page: runs the IWebPay named by the X-Gateway header inside the request:
    /// GetRquest when X-Order gives "orderId payAmount", else DealWithReturn(Request). Writes the
    /// result, one item a line. Under Mono the host's SimpleWorkerRequest takes only the first path
    /// segment as the file path; the page restores the whole path, which a page-relative MapPath
    /// (CMBC's "../NetPay/keyfile/…") resolves against.
    /// </summary>
    public sealed class GatewayPage : IHttpHandler
    {
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            context.RewritePath(context.Request.Path, "", null);
            var pay = (IWebPay)Activator.CreateInstance(typeof(IWebPay).Assembly.GetType("Dalravik.Framework.WebPay." + context.Request.Headers["X-Gateway"], true));
            string[] order = (context.Request.Headers["X-Order"] ?? "").Split(' ');
            context.Response.Write(order.Length == 2
                ? pay.GetRquest(int.Parse(order[0]), decimal.Parse(order[1], CultureInfo.InvariantCulture))
                : string.Join("\n", pay.DealWithReturn(context.Request).ToArray()));
        }
    }

    /// <summary>The shop's side: orders awaiting payment, the gateway pages, the database.</summary>
    internal static class Shop
    {
        /// <summary>
        /// An order awaiting payment with its payment record (PaymentId "WP" + OrderID) and, when
        /// asked, a payment transaction 900000 + OrderID as GetRquest records it. Gives the OrderID.
        /// </summary>
        public static int NewOrder(decimal payAmount, bool withTrans = false)
        {
            int id = Db.Scalar<int>(@"INSERT INTO Orders (OrderUser, PaymentType, TotalAmount, PayAmount, UserAddress, DeliverID) VALUES (@p0, @p1, @p2, @p2, @p3, @p1)
SELECT CAST(SCOPE_IDENTITY() AS int)", 9009, 1, payAmount, 0);
            Db.Insert("OrderPaymentInfo (PaymentId, OrderID, PaymentTypeID, PayAmount, UserId)", new object[] { "WP" + id, id, 1, payAmount, 9009 });
            if (withTrans)
                Db.Insert("WebPayTrans (PayTransId, OrderId, PaymentId, PaymentTypeId, RequestAmount)", new object[] { 900000 + id, id, "WP" + id, 1, payAmount });
            return id;
        }

        /// <summary>The pay page: the gateway's request for the order.</summary>
        public static string Pay(string gateway, int orderId, decimal payAmount)
        {
            return Send(gateway, "/NetPay/Pay.aspx", null, "X-Order: " + orderId + " " + payAmount.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The gateway's return page: what DealWithReturn gives for the bank's reply.</summary>
        public static string[] Reply(string gateway, string url, string form = null)
        {
            return Send(gateway, url, form).Split('\n');
        }

        private static string Send(string gateway, string url, string form, params string[] headers)
        {
            WebHost.Response r = WebHost.Send<GatewayPage>(url, form, null, headers.Concat(new[] { "X-Gateway: " + gateway }).ToArray());
            Assert.True(r.Status == 200, r.Body);
            return r.Body;
        }

        /// <summary>(Orders.PaymentStatus, WebPayTrans.Status) of the order's latest transaction; 3 is paid.</summary>
        public static Tuple<int, string> State(int orderId)
        {
            return Tuple.Create(Db.Scalar<int>("SELECT PaymentStatus FROM Orders WHERE OrderID = @p0", orderId),
                Db.Scalar<string>("SELECT Status FROM WebPayTrans WHERE OrderId = @p0 ORDER BY PayTransId DESC", orderId));
        }
    }
}
