using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Web;
using B2CCLIENTCOMCTRLLib;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.BizModule;

namespace Dalravik.Framework.WebPay
{
    public partial class BOCC
    {
        /// <summary>
        /// Handles the bank's server notification (notifyType 2) to BoccReturn.aspx: Form "notifyMsg"
        /// holds name=value fields joined by '|' (orderid: the PayTransId GetRquest sent; amount;
        /// serialNo: the bank's serial; tranResult: "1" when paid), Form "signMsg" its detached
        /// signature. The bank's layout is not in the repository; the names follow the request's.
        /// Returns either a single message string, or "S" followed by the order ID and the paid amount.
        /// </summary>
        public ArrayList DealWithReturn(HttpRequest httpRequest)
        {
            ArrayList retMessage = new ArrayList();
            string notifyMsg = httpRequest.Form["notifyMsg"];
            if (string.IsNullOrEmpty(notifyMsg))
            {
                retMessage.Add("订单支付失败，请在您的订单明细中重新提交支付。");
                return retMessage;
            }
            B2CClientCOMClass client = new B2CClientCOMClass();
            client.Initialize(@"C:\bocomm\ini\B2CMerchant.xml");
            int verifyCode = client.Verify_detachsign(notifyMsg, httpRequest.Form["signMsg"]);
            Marshal.ReleaseComObject(client);

            Hashtable fields = new Hashtable();
            foreach (string item in notifyMsg.Split('|'))
                fields[item.Split('=')[0]] = item.Substring(item.IndexOf('=') + 1);
            decimal amount = Convert.ToDecimal(fields["amount"]);
            string serialNo = (string)fields["serialNo"];
            WebPayTrans payTrans = WebPayService.GetOrderIdByPayTransId(Convert.ToInt32(fields["orderid"]));

            if (verifyCode != 0)
            {
                retMessage.Add("支付验证遇到问题，请联系我们：400-000-0000。");
            }
            else if ((string)fields["tranResult"] != "1")
            {
                WebPayService.UpdatePayStatus(payTrans.PaymentId, serialNo, notifyMsg, amount, payTrans.PayTransId, WebPayStatus.Fail);
                retMessage.Add("订单支付失败，请在您的订单明细中重新提交支付。");
            }
            else if (payTrans.Status == WebPayStatus.Success)
            {
                // Already paid: reported again without touching the order, as in SPDB.
                retMessage.Add("S");
                retMessage.Add(payTrans.OrderId);
                retMessage.Add(amount);
            }
            else if (payTrans.RequestAmount != amount)
            {
                WebPayService.UpdatePayStatus(payTrans.PaymentId, serialNo, notifyMsg, amount, payTrans.PayTransId, WebPayStatus.Wait);
                retMessage.Add("您支付的金额和实际的货款不同，请联系我们：400-000-0000。");
            }
            else
            {
                retMessage.Add("S");
                retMessage.Add(payTrans.OrderId);
                retMessage.Add(amount);
                BizModule.BizModule.CreateModule<OrderModule>().UpdatePaymentStatus(payTrans.OrderId, DateTime.Now);
                WebPayService.UpdatePayStatus(payTrans.PaymentId, serialNo, notifyMsg, amount, payTrans.PayTransId, WebPayStatus.Success);
            }
            WebPayNotifyService.InsertNewLog(payTrans.PaymentId, payTrans.PayTransId, payTrans.PaymentTypeId, notifyMsg + "$" + httpRequest.Form["signMsg"] + "$" + verifyCode, verifyCode.ToString());
            return retMessage;
        }

        //查询支付交易状态: not offered, as SPDB and ApiWebPay
        public bool QueryStatus(HttpRequest httpRequest)
        {
            throw new NotSupportedException();
        }
    }
}
