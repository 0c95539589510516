using System.Data;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Service
{
    /// <summary>
    /// Lookup, product check and redemption for bank promotion codes stored in ICBCPromotion.
    /// </summary>
    public class ICBCService : ServiceBase
    {
        /// <summary>
        /// 获取ICBC促销码数据
        /// </summary>
        public static DataTable GetICBCPromotion(string mobilePhoneNo, string promotionCode)
        {
            SqlParameter[] parmArr = new SqlParameter[]
            {                        
                 new SqlParameter("@MobilePhoneNo", SqlDbType.VarChar, 11),
                  new SqlParameter("@PromotionCode", SqlDbType.VarChar, 6)
            };

            parmArr[0].Value = mobilePhoneNo;
            parmArr[1].Value = promotionCode;

            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet("SELECT * FROM dbo.ICBCPromotion WHERE MobilePhoneNo=@MobilePhoneNo AND PromotionCode=@PromotionCode AND IsUsed=0",
                CommandType.Text, parmArr).Tables[0];
        }

        /// <summary>
        /// 检查ICBC特价商品
        /// </summary>
        public static int CheckICBCProduct(int productId)
        {
            SqlParameter[] parmArr = new SqlParameter[] 
            {
                new SqlParameter("@ProductId", SqlDbType.Int)
            };
            parmArr[0].Value = productId;

            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>("SELECT COUNT(id) FROM ccbSalePrice WHERE ProductID=@ProductId",
                CommandType.Text, parmArr);
        }

        /// <summary>
        /// Marks the code as used and stamps it with the order and the current server time. It
        /// matches on the code alone, among rows not used yet, so a used code is not redeemed
        /// again. Returns true if at least one row changed.
        /// </summary>
        public static bool UpdateICBCPromotion(int orderId, string promotionCode)
        {
            SqlParameter[] parmArr = new SqlParameter[] 
            {
                new SqlParameter("@OrderId", SqlDbType.Int),
                new SqlParameter("@PromotionCode", SqlDbType.VarChar, 6)
            };
            parmArr[0].Value = orderId;
            parmArr[1].Value = promotionCode;

            return (SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery("UPDATE dbo.ICBCPromotion SET OrderId=@OrderId,OrderTime=GETDATE(),IsUsed=1 WHERE PromotionCode=@PromotionCode AND IsUsed=0",
                CommandType.Text, parmArr) > 0);
        }
    }
}
