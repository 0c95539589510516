/*
 * Talks to a hosted payment gateway in both directions. GetRquest allocates a payment transaction
 * ID, records it against the order and returns a signed redirect URL whose order field is that ID.
 * DealWithReturn parses the callback query, recomputes the HMAC over the returned fields and maps
 * the ID back to the stored payment. On a signed success with a matching amount, it updates the
 * order's payment status. Both directions sign with HmacSign and the same key, so the field order
 * in each signing string must match the gateway's.
 */
using System;
using System.Linq;
using System.Text;
using Dalravik.DB.Service;
using Dalravik.DB.Entity;
using System.Web;
using System.Collections;
using Dalravik.Framework.Web;
namespace Dalravik.Framework.WebPay
{
    public partial class Yeepay : IWebPay
    {
        /// <summary>
        /// Callback URL sent as p8_Url, built from the site's absolute root when the instance is
        /// created.
        /// </summary>
        private readonly string notifyUrl = Utility.AbsoluteWebRoot + @"NetPay/YeepayReceive.aspx";
        private const string requestUrl = "https://www.yeepay.com/app-merchant-proxy/node";
        private const string mercCode = "YOUR_MERCHANT_ID";
        private const string keyValue = "YOUR_MERCHANT_KEY";

        public string GetRquest(int orderId, decimal payAmount)
        {
            int payTransId = IdService.GetWebPayTransID();
            CommWebPayModule.InserNewWebPayRecord(orderId, payTransId);
            // Product name, category, description and extra message are sent empty, but they still
            // enter the signature as empty strings.
            string request = CreateBuyUrl(payTransId.ToString(), payAmount.ToString("0.00"), "CNY", "", "", "", notifyUrl, "");
            NLog.Logger log = NLog.LogManager.GetLogger("Dalravik.Framework.WebPay");
            log.Info("YEEPAY:\n" + request);
            return request;
        }

        /// <summary>
        /// Returns an ArrayList that holds "S", the order ID and the paid amount as a decimal on
        /// success, and a single user message on every failure.
        /// </summary>
        public System.Collections.ArrayList DealWithReturn(HttpRequest httpRequest)
        {
            string desc = String.Empty;
            ArrayList list = new ArrayList();
            // All these fields must be non-empty; r5_Pid, r7_Uid and r8_MP may be absent, yet they
            // are still part of the signed string, where a null value formats as nothing.
            if (!String.IsNullOrEmpty(httpRequest.QueryString["p1_MerId"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["r0_Cmd"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["r1_Code"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["r2_TrxId"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["r3_Amt"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["r4_Cur"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["r6_Order"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["r9_BType"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["ro_BankOrderId"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["rp_PayDate"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["ru_Trxtime"]) &&
                !String.IsNullOrEmpty(httpRequest.QueryString["hmac"]))
            {
                string p1_MerId = httpRequest.QueryString["p1_MerId"];
                string r0_Cmd = httpRequest.QueryString["r0_Cmd"];
                string r1_Code = httpRequest.QueryString["r1_Code"];
                string r2_TrxId = httpRequest.QueryString["r2_TrxId"];
                string r3_Amt = httpRequest.QueryString["r3_Amt"];
                string r4_Cur = httpRequest.QueryString["r4_Cur"];
                string r5_Pid = httpRequest.QueryString["r5_Pid"];
                string r6_Order = httpRequest.QueryString["r6_Order"];
                string r7_Uid = httpRequest.QueryString["r7_Uid"];
                string r8_MP = httpRequest.QueryString["r8_MP"];
                string r9_BType = httpRequest.QueryString["r9_BType"];                
                string hmac = httpRequest.QueryString["hmac"];
                string rb_BankId = httpRequest.QueryString["rb_BankId"];
                string ro_BankOrderId = httpRequest.QueryString["ro_BankOrderId"];
                string rp_PayDate = httpRequest.QueryString["rp_PayDate"];
                string rq_CardNo = httpRequest.QueryString["rq_CardNo"];
                string ru_Trxtime = httpRequest.QueryString["ru_Trxtime"];

                StringBuilder sbNew = new StringBuilder();
                // Signing order is p1 through r9 exactly as listed; the bank, card and timing
                // fields read above are not signed.
                sbNew.AppendFormat("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}", p1_MerId, r0_Cmd, r1_Code, r2_TrxId, r3_Amt, r4_Cur, r5_Pid, r6_Order, r7_Uid, r8_MP, r9_BType);

                // r6_Order is treated as the transaction ID sent as p2_Order, and the lookup runs
                // before the signature check; Convert.ToInt32 throws FormatException if the value
                // is not numeric.
                WebPayTrans pay = WebPayService.GetOrderIdByPayTransId(Convert.ToInt32(r6_Order));
                if (hmac != HmacSign(sbNew.ToString(), Yeepay.keyValue))
                {
                    list.Add("订单支付失败，请在您的订单明细中重新提交支付。");
                    desc = "签名数据错误";
                }
                else if (r1_Code == "1")
                {
                    // A paid amount that differs from the requested one is stored with status
                    // Wait, and the order's payment status is left unchanged.
                    if (pay.RequestAmount != Convert.ToDecimal(r3_Amt))
                    {
                        WebPayService.UpdatePayStatus(pay.PaymentId, r2_TrxId, httpRequest.RawUrl, Convert.ToDecimal(r3_Amt), pay.PayTransId, WebPayStatus.Wait);
                        list.Add("您支付的金额和实际的货款不同，请联系我们：400-123-4567。");
                        desc = "支付金额与提交金额不符";
                    }
                    else
                    {
                        list.Add("S");
                        list.Add(pay.OrderId);
                        list.Add(Convert.ToDecimal(r3_Amt));
                        BizModule.OrderModule orderModule = BizModule.BizModule.CreateModule<BizModule.OrderModule>();
                        orderModule.UpdatePaymentStatus(pay.OrderId, DateTime.Now);
                        WebPayService.UpdatePayStatus(pay.PaymentId, r2_TrxId, httpRequest.RawUrl, Convert.ToDecimal(r3_Amt), pay.PayTransId, WebPayStatus.Success);
                        desc = "支付成功";
                    }
                }
                else
                {
                    list.Add("订单支付失败，请在您的订单明细中重新提交支付。");
                    desc = "支付不成功";
                }
                // Every callback that passed the field check is logged with its raw URL and
                // outcome text, even when the signature fails; missing fields skip both the lookup
                // and this log.
                WebPayNotifyService.InsertNewLog(pay.PaymentId, pay.PayTransId, pay.PaymentTypeId, httpRequest.RawUrl, desc);
            }
            else
            {
                list.Add("订单支付失败，请在您的订单明细中重新提交支付。");
            }
            return list;
        }
        
        /// <summary>
        /// Signs "Buy", the merchant code and each request value in query-parameter order, then
        /// appends the digest as hmac; the literals "0", "" and "1" fill p9_SAF, pd_FrpId and
        /// pr_NeedResponse in both the signed string and the query.
        /// </summary>
        private static string CreateBuyUrl(string orderId, string amount, string currency, string productName, string productCat, string productDesc, string notifyUrl, string exteMessage)
        {
            StringBuilder sbValue = new StringBuilder();
            sbValue.Append("Buy");
            sbValue.Append(mercCode);
            sbValue.Append(orderId);
            sbValue.Append(amount);
            sbValue.Append(currency);
            sbValue.Append(productName);
            sbValue.Append(productCat);
            sbValue.Append(productDesc);
            sbValue.Append(notifyUrl);
            sbValue.Append("0");
            sbValue.Append(exteMessage);
            sbValue.Append("");
            sbValue.Append("1");

            string hmac = HmacSign(sbValue.ToString(), keyValue);                                                 
            StringBuilder sb = new StringBuilder();
            // Free-text values are URL-encoded as GB2312 for the query, but the signature is
            // computed over the raw, unencoded strings.
            sb.AppendFormat("?p0_Cmd=Buy&p1_MerId={0}&p2_Order={1}&p3_Amt={2}&p4_Cur={3}&p5_Pid={4}&p6_Pcat={5}&p7_Pdesc={6}&p8_Url={7}&p9_SAF={8}&pa_MP={9}&pd_FrpId={10}&pr_NeedResponse={11}&hmac={12}",
                mercCode, orderId, amount, currency,
                HttpUtility.UrlEncode(productName, Encoding.GetEncoding("gb2312")),
                HttpUtility.UrlEncode(productCat, Encoding.GetEncoding("gb2312")),
                HttpUtility.UrlEncode(productDesc, Encoding.GetEncoding("gb2312")),
                HttpUtility.UrlEncode(notifyUrl, Encoding.GetEncoding("gb2312")),
                "0", HttpUtility.UrlEncode(exteMessage, Encoding.GetEncoding("gb2312")), "", "1", hmac);

            return requestUrl + sb.ToString();
        }

        /// <summary>
        /// Computes a keyed digest with the HMAC construction: an inner hash of the key XORed with
        /// 0x36 padding followed by the message, then an outer hash of the key XORed with 0x5c
        /// padding followed by the 16-byte inner digest, returned as lowercase hex.
        /// </summary>
        public static string HmacSign(string aValue, string aKey)
        {
            byte[] k_ipad = new byte[64];
            byte[] k_opad = new byte[64];
            byte[] keyb;
            byte[] value;
            keyb = Encoding.UTF8.GetBytes(aKey);
            value = Encoding.UTF8.GetBytes(aValue);

            // The key must fit in the 64-byte pads; positions past the key get the bare pad value,
            // because new arrays start at zero.
            for (int kp = keyb.Length; kp < 64; kp++)
            {
                k_ipad[kp] = 0x36;
            }
            for (int kp = keyb.Length; kp < 64; kp++)
            {
                k_opad[kp] = 0x5c;
            }
            for (int i = 0; i < keyb.Length; i++)
            {
                k_ipad[i] = (byte)(keyb[i] ^ 0x36);
                k_opad[i] = (byte)(keyb[i] ^ 0x5c);
            }

            HmacMD5 md = new HmacMD5();
            md.update(k_ipad, (uint)k_ipad.Length);
            md.update(value, (uint)value.Length);
            byte[] dg = md.finalize();

            md.init();
            md.update(k_opad, (uint)k_opad.Length);
            // Only the first 16 bytes of the inner digest feed the outer hash.
            md.update(dg, 16);
            dg = md.finalize();
            return toHex(dg);
        }

        /// <summary>
        /// Renders each byte as two lowercase hex digits, padding values under 16 with a leading
        /// zero, so 0x0a gives "0a" and 0xff gives "ff"; null input returns null.
        /// </summary>
        public static String toHex(byte[] input)
        {
            if (input == null)
                return null;

            StringBuilder output = new StringBuilder(input.Length * 2);

            for (int i = 0; i < input.Length; i++)
            {
                int current = input[i] & 0xff;
                if (current < 16)
                    output.Append("0");
                output.Append(current.ToString("x"));
            }

            return output.ToString();
        }
    }
}
