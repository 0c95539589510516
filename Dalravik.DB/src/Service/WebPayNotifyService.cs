/*
 * Appends one row to WebPayNotifyLog for each payment notification. The row holds the payment id,
 * the transaction and type ids, the raw notification content and the verification result, with
 * NotifyTime set by the database's GETDATE().
 */
#region

using System.Data;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

#endregion

namespace Dalravik.DB.Service
{
    public class WebPayNotifyService : ServiceBase
    {
        public static void InsertNewLog(string paymentId, int paytransId, int paymentTypeId, string content,
                                        string varifyResult)
        {
            const string strSql =
                @"INSERT INTO WebPayNotifyLog(PaymentId,PayTransId,PaymentTypeId,NotifyContent,VerifyResult,NotifyTime) 
VALUES(@PaymentId,@PayTransId,@PaymentTypeId,@NotifyContent,@VerifyResult,GETDATE())";
            // The parameter types set the limits: PaymentId is VarChar(20), VerifyResult is
            // VarChar(200), and PaymentTypeId is a TinyInt, which holds only 0 to 255.
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@PaymentId",SqlDbType.VarChar,20),
                    new SqlParameter("@PayTransId",SqlDbType.Int),
                    new SqlParameter("@PaymentTypeId",SqlDbType.TinyInt),
                    new SqlParameter("@NotifyContent",SqlDbType.Text),
                    new SqlParameter("@VerifyResult",SqlDbType.VarChar,200),
                };
            parms[0].Value = paymentId;
            parms[1].Value = paytransId;
            parms[2].Value = paymentTypeId;
            parms[3].Value = content;
            parms[4].Value = varifyResult;
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql, CommandType.Text, parms);
        }
    }
}
