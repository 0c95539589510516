/*
 * Looks up the PaymentId stored for an order in OrderPaymentInfo and returns it through the SQL
 * gateway as a string.
 */
#region

using System.Data;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

#endregion

namespace Dalravik.DB.Service
{
    public class OrderPaymentInfoService : ServiceBase
    {
        public static string GetOrderPaymentId(int orderId)
        {
            string strSql = @"SELECT PaymentId FROM dbo.OrderPaymentInfo WHERE OrderID=@OrderId";
            // The parameter is declared as a 4-byte Int, and its value is set after the array is
            // built.
            SqlParameter[] parms = new SqlParameter[]{
                     new   SqlParameter("@OrderId",SqlDbType.Int,4)
                };
            parms[0].Value = orderId;
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<string>(strSql, CommandType.Text, parms);
        }
    }
}
