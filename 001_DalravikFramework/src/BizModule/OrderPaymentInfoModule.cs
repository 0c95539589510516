namespace Dalravik.Framework.BizModule
{
    public class OrderPaymentInfoModule
    {
        public static string GetOrderPaymentId(int orderId)
        {
            var info = DB.Service.OrderPaymentInfoService.GetOrderPaymentId(orderId);
            return info;
        }
    }
}
