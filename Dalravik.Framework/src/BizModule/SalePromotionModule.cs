/*
 * Forwards a promotion and product ID pair to the sale promotion service and returns its result
 * table unchanged; the service is created once per module instance.
 */
using System.Data;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;

namespace Dalravik.Framework.BizModule
{
    public class SalePromotionModule : BizModule
    {
        SalePromotionService _salePromotionService = ServiceFactory.CreateService<SalePromotionService>();
        public DataTable GetLeveProductByPromotionId(int promotionId, int productId)
        {
            return _salePromotionService.GetLeveProductByPromotionId(promotionId, productId);
        }
    }
}
