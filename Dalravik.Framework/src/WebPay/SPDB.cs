/*
 * Sends payment requests to a bank gateway and processes its signed callback. GetRquest records a
 * new pay transaction id against the order and builds a pipe-separated key=value string. It signs
 * that string with a COM signing component and returns an HTML form that submits itself to the
 * gateway. DealWithReturn verifies the posted string, reads its fields and finds the transaction
 * through TermSsn, which carries the pay transaction id sent earlier. It then updates the payment
 * and order status. The returned list starts with "S", the order id and the amount on success, and
 * otherwise holds a single message.
 */
using System;
using System.Collections;
using System.Web;
using Dalravik.DB.Service;
using Dalravik.DB.Entity;
using System.Runtime.InteropServices;
using Dalravik.Framework.BizModule;
using SAFESIGNLib;

namespace Dalravik.Framework.WebPay
{
    /// <summary>
    /// 浦发银行网银在线支付接口
    /// 获取密钥：https://ebank.spdb.com.cn/netpayment/MerInfoUpload.do
    /// http://www.spdb.com.cn/netpayment/shopdemo/
    /// </summary>
    public class SPDB:IWebPay
    {

        private const string RequestUrl = "https://ebank.spdb.com.cn/payment/main";  //    接入生产环境，支付申请
        private const string MercCode = "YOUR_MERCHANT_CODE";  //    商户编码   


        private readonly string ReturnUrl = Web.Utility.AbsoluteWebRoot + "NetPay/SpdbReceive.aspx";  //    商户返回地址  

        /// <summary>
        /// Each read returns the current local time. It is sent as MercDtTm in yyyyMMddHHmmss form.
        /// </summary>
        public static DateTime PaymentDate
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// A new COM instance is created for each call and released right after, so no COM
        /// reference outlives the call. "001" is passed through unchanged.
        /// </summary>
        private static string Sign(string plainString)
        {

            SIGNClass sign = new SIGNClass();
            string signature = sign.SignEx("001", plainString);
            Marshal.ReleaseComObject(sign);
            return signature;
        }

        /// <summary>
        /// Returns the component's result code as a string. DealWithReturn chooses its branch by
        /// comparing this code.
        /// </summary>
        private static string Verify(string plainString, string signature)
        {
            SIGNClass sign = new SIGNClass();
            string verifyCode = sign.VerifyEx("001", plainString, signature);
            Marshal.ReleaseComObject(sign);
            return verifyCode;
        }

        /// <summary>
        /// The pay record is inserted before signing so the callback can find it by the id placed
        /// in TermSsn.
        /// </summary>
        public string GetRquest(int orderId, decimal payAmount)
        {
            int payTransId = IdService.GetWebPayTransID();
            CommWebPayModule.InserNewWebPayRecord(orderId, payTransId);

            //组合参数
            string plainString = string.Format("TranAbbr={0}|MercDtTm={1}|TermSsn={2}|OsttDate={3}|OacqSsn={4}|MercCode={5}|TermCode={6}|TranAmt={7}|Remark1={8}|Remark2={9}|MercUrl={10}", "IPER", PaymentDate.ToString("yyyyMMddHHmmss"), payTransId, "", "", MercCode, "00000000", payAmount, "", "", ReturnUrl);
            // The string that is signed is also posted unchanged as Plain, so the plain text and
            // the signature travel together. payAmount uses decimal's default formatting, which
            // keeps the scale (12.50m gives 12.50) and follows the current culture.
            string signature = Sign(plainString);
            string form = string.Format(@"<form id='spdbForm' method='POST' action='{0}' name='spdbForm'>
    <input type='hidden' name='transName' id='transName' value='IPER' />
    <input type='hidden' name='Plain' id='Plain' value='{1}' />
    <input type='hidden' name='Signature' id='Signature' value='{2}' />
    </form>
<script type='text/javascript'>
        spdbForm.submit();
    </script>", RequestUrl, plainString, signature);
            // The whole form, signature included, is logged at Info level.
            NLog.Logger log = NLog.LogManager.GetLogger("Dalravik.Framework.WebPay");
            log.Info("SPDB:\n"+form);
            return form;
        }

        public ArrayList DealWithReturn(HttpRequest httpRequest)
        {
            // The caller tells success from failure by the first element: "S" or a message text.
            ArrayList retMessage = new ArrayList();
            // Stops early when either field is empty.
            if (string.IsNullOrEmpty(httpRequest.Form["Plain"]) || string.IsNullOrEmpty(httpRequest.Form["Signature"]))
            {
                retMessage.Add("订单支付失败，请在您的订单明细中重新提交支付。");
                return retMessage;
            }
            string plainString = httpRequest.Form["Plain"];
            // Verification runs before any field is read. Its code, together with RespCode,
            // decides every status change below.
            string verifyCode = Verify(plainString, httpRequest.Form["Signature"]);

            // Each field is split on '|' and its value taken after the first '='. For example,
            // "TranAmt=12.50" gives 12.50. A missing field keeps 0 or an empty string, and a
            // non-numeric TermSsn makes Int32.Parse throw.
            string[] plainStringArray = plainString.Split('|');
            int termSsn = 0;
            decimal tranAmt = 0;
            string acqSsn = string.Empty;
            string responseCode = string.Empty;
            foreach (string item in plainStringArray)
            {
                if (item.StartsWith("TermSsn"))
                {
                    termSsn = Int32.Parse(item.Substring(item.IndexOf("=") + 1));
                }

                if (item.StartsWith("TranAmt"))
                {
                    tranAmt = Convert.ToDecimal(item.Substring(item.IndexOf("=") + 1));
                }
                if (item.StartsWith("AcqSsn"))
                {
                    acqSsn = item.Substring(item.IndexOf("=") + 1);
                }
                if (item.StartsWith("RespCode"))
                {
                    responseCode = item.Substring(item.IndexOf("=") + 1);
                }
            }

            // TermSsn echoes the payTransId that GetRquest sent, which links the callback to its
            // order.
            WebPayTrans payTrans = WebPayService.GetOrderIdByPayTransId(termSsn);

            #region 记录支付日志
            if (verifyCode == "A:0001")
            {
                if (responseCode == "00")
                {
                    // A transaction already marked Success is reported as success again with no
                    // update, so a repeated callback does not mark the order paid twice.
                    if (payTrans.Status == WebPayStatus.Success)
                    {
                        retMessage.Add("S");
                        retMessage.Add(payTrans.OrderId);
                        retMessage.Add(tranAmt);
                    }
                    else if (payTrans.RequestAmount != tranAmt)
                    {
                        // Example: 100.00 was requested and the callback reports 99.00. The record
                        // goes to Wait and the order is not marked paid.
                        WebPayService.UpdatePayStatus(payTrans.PaymentId, acqSsn, plainString + "$" + verifyCode, tranAmt, payTrans.PayTransId, WebPayStatus.Wait);
                        retMessage.Add("您支付的金额和实际的货款不同，请联系我们：400-000-0000。");
                    }
                    else
                    {
                        //修改 订单的付款状态为 已全额支付
                        retMessage.Add("S");
                        retMessage.Add(payTrans.OrderId);
                        retMessage.Add(tranAmt);
                        // The order is marked paid with the current time before the transaction
                        // record is set to Success.
                        var orderModule = BizModule.BizModule.CreateModule<OrderModule>();
                        orderModule.UpdatePaymentStatus(payTrans.OrderId, DateTime.Now);
                        WebPayService.UpdatePayStatus(payTrans.PaymentId, acqSsn, plainString + "$" + verifyCode, tranAmt, payTrans.PayTransId, WebPayStatus.Success);
                    }
                }
                else
                {
                    // Any RespCode other than "00" sets the record to Fail. The method then
                    // returns early, so no notify log is written on this path.
                    WebPayService.UpdatePayStatus(payTrans.PaymentId, acqSsn, plainString + "$" + verifyCode, tranAmt, payTrans.PayTransId, WebPayStatus.Fail);
                    retMessage.Add("支付验证遇到问题，请联系我们：400-000-0000。");
                    return retMessage;
                }
            }
            else if (verifyCode == "E:0003")
            {
                // These verify codes only add a message; the transaction status is left unchanged.
                retMessage.Add("支付验证遇到问题，请联系我们：400-000-0000。");
            }
            else if (verifyCode == "E:1005")
            {
                retMessage.Add("订单支付失败，请在您的订单明细中重新提交支付。");
            }
            else
            {
                retMessage.Add("支付验证遇到问题，请联系我们：400-000-0000。");
            }

            //log this transaction
            WebPayNotifyService.InsertNewLog(payTrans.PaymentId, payTrans.PayTransId, payTrans.PaymentTypeId, plainString + "$" + httpRequest.Form["Signature"] + "$" + verifyCode, verifyCode);
            #endregion

            // Every path that reaches this point has written the notify log above.
            return retMessage;
        }

        /// <summary>
        /// Always throws NotSupportedException; this gateway gives no status query.
        /// </summary>
        public bool QueryStatus(HttpRequest httpRequest)
        {
            throw new NotSupportedException();
        }
    }
}
