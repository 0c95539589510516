/*
 * Creates a web-payment transaction record for an order. It fetches the order's payment ID and
 * loads the order through an OrderModule made by BizModule.CreateModule. It then passes the order,
 * the payment ID and the given transaction ID to WebPayService.InserNewWebPayRecord.
 */
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.BizModule;

namespace Dalravik.Framework.WebPay {
    public static class CommWebPayModule {
        /// <summary>
        /// 生成WebPayTrans记录
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="webTransId"></param>
        public static void InserNewWebPayRecord(int orderId,int webTransId) {
            //根据考虑现实情况，可能一个Transaction产生多次PayTran记录，所以先获得PaymentID
            //本方法返回为暂时没有完成的PaymentID

            //查找完成（S）的PaymentID不会得到相应的PaymentID，因为第一次建立的时候OrderPaymentStatus.PaymentStatus是F，
            //也不会查找到完成（P）的PaymentID

            //由此可见任何没有成功的订单第二次提交的时候是第一次建立的 OrderPaymentStatus.PaymentID
            string paymentId= OrderPaymentInfoService.GetOrderPaymentId(orderId);


            //更新订单状态为最新的支付状态
            OrderModule orderModule = Dalravik.Framework.BizModule.BizModule.CreateModule<OrderModule>();                
            Dalravik.DB.Entity.Order order = orderModule.GetOrder(orderId);

            WebPayService.InserNewWebPayRecord(order, paymentId, webTransId);
        }
    }
}
