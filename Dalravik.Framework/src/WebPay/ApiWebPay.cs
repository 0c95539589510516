/*
 * Handles a payment notification and answers with an ArrayList holding one status code. The checks
 * run in order: the client IP matches the configured partner address (else 9000), and payment_info
 * is present (else 8000) and decodes to text (else 7000). Next, an order must exist for the XML's
 * out_trade_no (else 3000) and total_fee must equal its PayAmount (else 4000). It then creates a
 * WebPayTrans record, marks the order paid, sets the record to Success and returns 1000. Any
 * exception returns 2000, and the request and query methods throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Web;
using Dalravik.Framework.Web;
using Dalravik.Framework.BizModule;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using System.Xml.Linq;

namespace Dalravik.Framework.WebPay {
    public class ApiWebPay : IWebPay {

        /// <summary>
        /// Read from configuration on every access.
        /// </summary>
        private string PartnerIp {
            get {
                return ConfigStatusService.GetConfigStatus("Partner", "FetionClientIp");
            }
        }

         public string GetRquest(int orderId, decimal payAmount) {
            throw new NotSupportedException();
         }

        public ArrayList DealWithReturn(HttpRequest httpRequest) {
            ArrayList returnResult = new ArrayList();
            try {
                //2.合作方客户端IP地址
                if (httpRequest.UserHostAddress != PartnerIp) {
                    returnResult.Add("9000");//非法IP地址
                    return returnResult;
                }

                //3.payment_info(Base64加密!)
                if (string.IsNullOrEmpty(httpRequest.Form["payment_info"])) {
                    returnResult.Add("8000");
                    return returnResult;
                }

                string paymentInfo = EncryptUtility.DecodeBase64("UTF-8", httpRequest.Form["payment_info"]);

                if (paymentInfo == "") {
                    returnResult.Add("7000");//paymentInfo解析错误
                    return returnResult;
                }

                //订单号
                XElement xml = XElement.Parse(paymentInfo);
                
                // Non-XML text, a missing element or a non-numeric value throws here, and the
                // catch turns it into 2000.
                int orderId = Convert.ToInt32(xml.Element("out_trade_no").Value);

                OrderModule orderModule = new OrderModule();

                Order order = orderModule.GetOrder(orderId);

                //订单不存在
                if (order == null || order.OrderID != orderId) {
                    returnResult.Add("3000");
                    return returnResult;
                }

                //付款金额与订单金额不一致
                if (order.PayAmount != Convert.ToDecimal(xml.Element("total_fee").Value)) {
                    returnResult.Add("4000");
                    return returnResult;
                }

                //生成WebPayTrans记录
                int webTransId = IdService.GetWebPayTransID();

                // The record is inserted first and then read back by webTransId to obtain its
                // PaymentId for the final status update.
                CommWebPayModule.InserNewWebPayRecord(orderId, webTransId);

                //获取WebPayTrans记录
                WebPayTrans webpayTrans = WebPayService.GetOrderIdByPayTransId(webTransId);


                //1.更新Order表订单状态为已付款
                orderModule.UpdatePaymentStatus(orderId, DateTime.Now);

                //WebPayTrans
                WebPayService.UpdatePayStatus(webpayTrans.PaymentId, xml.Element("out_trade_no").Value,
                    paymentInfo, Convert.ToDecimal(xml.Element("total_fee").Value), webpayTrans.PayTransId, WebPayStatus.Success);
                returnResult.Add("1000");
                return returnResult;

            } catch {
                returnResult.Add("2000");
                return returnResult;
            }
        }

        public bool QueryStatus(HttpRequest httpRequest) {
            throw new NotSupportedException();
        }
    }
}
