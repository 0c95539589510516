/*
 * Passes an order ID to the database service and returns that order's payment ID.
 */
namespace Dalravik.Framework.BizModule
{
    public class OrderPaymentInfoModule
    {
        public static string GetOrderPaymentId(int orderId)
        {
            return DB.Service.OrderPaymentInfoService.GetOrderPaymentId(orderId);
        }
    }
}
