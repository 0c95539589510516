/*
 * Reports how much of a sale promotion's quantity is left for a given product. It subtracts the
 * quantities already taken by qualifying orders from the promotion's total, in a single query run
 * through SqlGateway.
 */
using System.Data;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Service
{
    public class SalePromotionService : ServiceBase
    {
        /// <summary>
        /// 取当前阶梯信息
        /// </summary>
        /// <param name="promotionId"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public DataTable GetLeveProductByPromotionId(int promotionId, int productId)
        {
            // The subquery sums PromotionQuantity over OrderPromotion rows with PromotionType 2
            // whose order has OrderStatus below 9. The LEFT JOIN with ISNULL turns "no such
            // orders" into zero. For example, a total of 100 with qualifying orders of 3 and 5
            // returns 92 under the reused name TotalQuantity. If the promotion is not defined for
            // that product, the table is empty.
            string strSql = string.Format(@"SELECT  sp.SalePromotionID,
        sp.TotalQuantity - ISNULL(Quantity, 0) AS 'TotalQuantity'
FROM    SalePromotion sp
        LEFT JOIN ( SELECT  ISNULL(SUM(op.PromotionQuantity), 0) AS Quantity,
                            op.PromotionID
                    FROM    Orders o
                            INNER JOIN OrderPromotion op ON o.OrderID = op.OrderID
                                                            AND o.OrderStatus < 9
                                                            AND op.PromotionType = 2
                    WHERE op.PromotionID=@SalePromotionID
                    GROUP BY op.PromotionID
                  ) od ON od.PromotionID = sp.SalePromotionID
WHERE   SalePromotionID = @SalePromotionID
        AND ProductID = @ProductID");
            SqlParameter[] parmArr = new SqlParameter[]
            {
             new SqlParameter("@SalePromotionID", SqlDbType.Int, 4),
             new SqlParameter("@ProductID", SqlDbType.Int, 4)
            };
            parmArr[0].Value = promotionId;
            parmArr[1].Value = productId;

            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strSql, CommandType.Text, parmArr).Tables[0];
        }
    }
}
