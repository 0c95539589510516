/*
 * Contract for a web payment gateway: build the payment request, handle the callback and query the
 * transaction status.
 */
using System.Web;
using System.Collections;
using Dalravik.DB.Service;


namespace Dalravik.Framework.WebPay
{
    public interface IWebPay
    {
        string GetRquest(int orderId, decimal payAmount);
        ArrayList DealWithReturn(HttpRequest httpRequest);

        //查询支付交易状态
        bool QueryStatus(HttpRequest httpRequest);
    }
}
