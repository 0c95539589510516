/*
 * Builds an encrypted payment request for an order and handles the encrypted reply from the
 * payment gateway. GetRquest records a new transaction ID against the order and packs merchant,
 * amount, date and return address into a pipe-separated string. It then encrypts that string with
 * GwSecurityService and appends it to the gateway address. DealWithReturn decrypts the posted
 * reqStr, finds the order through the transaction ID in its first field, and records success, wait
 * or failure.
 */
using System;
using System.Web;
using System.Collections;
using Com.Cmbc.CC.Gateway.Security;

namespace Dalravik.Framework.WebPay
{
    /// <summary>
    /// 网银在线支付
    /// </summary>
    public class CMBC : IWebPay
    {
        /// <summary>
        /// These static paths are resolved by MapPath once, when the type is first used, relative
        /// to the path of the request in progress at that time.
        /// </summary>
        private static readonly string PrivateKeyPath = HttpContext.Current.Server.MapPath("../NetPay/keyfile/CMBCPrivateKey.cer");
        private static readonly string PublicKeyPath = HttpContext.Current.Server.MapPath("../NetPay/keyfile/CMBCGateWayKey.cer");
        private const string RequestUrl = "https://epay.creditcard.cmbc.com.cn/merchant_pay.html?CustomerId=YOUR_MERCHANTID&reqStr=";
        private const string MerchantId = "YOUR_MERCHANTID";
        private const string MerchantName = "示例商城";
        private const string ResponseInTime = "0";
        private const string Currency = "01";
        private const string Installment = "0";
        private const string PointPay = "0";

        public static string ReturnUrl
        {
            get { return "http://www.shop.example/NetPay/CMBCReturn.aspx"; }
        }

        public static DateTime PaymentDate
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="info">原始加密串</param>
        /// <returns>加密后的串</returns>
        private static string Encrypt(string info)
        {
            GwSecurityService gss = GwSecurityService.Create(PrivateKeyPath, PublicKeyPath);
            return gss.encrypt(info);
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="returnInfo">返回的支付信息</param>
        /// <returns>解密后的串</returns>
        private static string Decrypt(string returnInfo)
        {
            GwSecurityService gss = GwSecurityService.Create(PrivateKeyPath, PublicKeyPath);
            return gss.decrypt(returnInfo);
        }

        /// <summary>
        /// 获取支付的请求信息
        /// </summary>
        /// <returns></returns>
        public string GetRquest(int orderId, decimal payAmount)
        {
            // The transaction ID is stored with the order before the request is built, so
            // DealWithReturn can map the echoed ID back to the order and its requested amount.
            int payTransId = DB.Service.IdService.GetWebPayTransID();
            CommWebPayModule.InserNewWebPayRecord(orderId, payTransId);

            //SR|Amount|Currency|PaymentDate|PaymentTime|MerchantId|MerchantName|ResponseInTime|ReturnUrl|Installment|PointPay|
            //|游戏客户|游戏区码|游戏币种|充值金额|游戏ID类型|游戏ID||||||备用字段||
            string payInfo = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|||{7}|{8}||{9}|{10}||||",
                MerchantId.Substring(10, 5) + payTransId.ToString("000000000000000"), payAmount, Currency, PaymentDate.ToString("yyyyMMdd"), PaymentDate.ToString("HHmmss"), MerchantId, MerchantName, ResponseInTime, ReturnUrl, Installment, PointPay);

            // The first field is five characters of MerchantId from index 10 followed by
            // payTransId padded to 15 digits; for example, 42 gives 000000000000042, which
            // DealWithReturn recovers with Substring(5, 15). The encrypted string is URL-encoded
            // before it is appended.
            return RequestUrl + HttpContext.Current.Server.UrlEncode(Encrypt(payInfo));
        }

        /// <summary>
        /// 处理返回
        /// </summary>
        /// <param name="httpRequest">Asp.Net的IHttpRequest</param>
        /// <returns></returns>
        public ArrayList DealWithReturn(HttpRequest httpRequest)
        {
            // On failure or wait the list holds one message; on success it holds "S", the order ID
            // and the returned amount string.
            ArrayList ar = new ArrayList();
            // With no reqStr, nothing is decrypted and no payment record is updated.
            if (string.IsNullOrEmpty(httpRequest.Form["reqStr"]))
            {
                ar.Add("订单支付失败，请在您的订单明细中重新提交支付。");
                return ar;
            }

            string returnStr = Decrypt(httpRequest.Form["reqStr"]);
            //("SR|Amount|Currency|PaymentDate|PaymentTime|MerchantId|MerchantName|RetCode|ErrMsg|RetInfo")
            string[] rdata = returnStr.Split('|');

            string payTransId = rdata[0].Substring(5, 15);
            // Convert.ToInt32 accepts the 15 digits because they were written from an int.
            var ordePayTransInfo = DB.Service.WebPayService.GetOrderIdByPayTransId(Convert.ToInt32(payTransId));
            //根据信息处理订单状态
            //0：支付成功；1：进一步处理中；2：支付失败
            if (rdata[7] != "0")
            {
                if (rdata[7] == "1")
                {
                    ar.Add("需要等待进一步的确认，请您稍后在订单明细中查看支付状态。");
                    DB.Service.WebPayService.UpdatePayStatus(ordePayTransInfo.PaymentId, rdata[0], returnStr, Convert.ToDecimal(rdata[1]), ordePayTransInfo.PayTransId, DB.Entity.WebPayStatus.Wait);
                }
                if (rdata[7] == "2")
                {
                    ar.Add("订单支付失败，请在您的订单明细中重新提交支付。");
                    DB.Service.WebPayService.UpdatePayStatus(ordePayTransInfo.PaymentId, rdata[0], returnStr, Convert.ToDecimal(rdata[1]), ordePayTransInfo.PayTransId, DB.Entity.WebPayStatus.Fail);
                }
                // A RetCode other than 0, 1 or 2 returns the empty list without updating the
                // record.
                return ar;
            }

            //核对支付的金额并处理
            if (ordePayTransInfo.RequestAmount != Convert.ToDecimal(rdata[1]))
            {
                // A paid amount that differs from RequestAmount is stored as Wait, and the order's
                // payment status is left untouched.
                ar.Add("您支付的金额和实际的货款不同，请联系我们：400-000-0000。");
                DB.Service.WebPayService.UpdatePayStatus(ordePayTransInfo.PaymentId, rdata[0], returnStr, Convert.ToDecimal(rdata[1]), ordePayTransInfo.PayTransId, DB.Entity.WebPayStatus.Wait);
                return ar;
            }

            //支付成功
            ar.Add("S");
            ar.Add(ordePayTransInfo.OrderId);
            ar.Add(rdata[1]);

            BizModule.OrderModule om = BizModule.BizModule.CreateModule<BizModule.OrderModule>();
            om.UpdatePaymentStatus(ordePayTransInfo.OrderId, DateTime.Now);
            DB.Service.WebPayService.UpdatePayStatus(ordePayTransInfo.PaymentId, rdata[0], returnStr, Convert.ToDecimal(rdata[1]), ordePayTransInfo.PayTransId, DB.Entity.WebPayStatus.Success);
            return ar;
        }


        /// <summary>
        /// 查询支付状态
        /// </summary>
        /// <param name="httpRequest"></param>
        /// <returns></returns>
        public bool QueryStatus(HttpRequest httpRequest)
        {
            return false;
        }
    }
}
