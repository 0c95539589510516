/*
 * Records and updates web payment attempts in the WebPayTrans table, all through static methods on
 * the shared SqlGateway instance. InserNewWebPayRecord writes the request side of an attempt,
 * GetOrderIdByPayTransId reads a whole attempt back by its PayTransId, and UpdatePayStatus writes
 * the response side while marking the other attempts of the same PaymentId as failed.
 */
using System.Data;
using System.Data.SqlClient;
using Dalravik.DB.Entity;

namespace Dalravik.DB.Service
{
	/// <summary>
	/// WebPay服务类<br /> 
	///
	///	代码生成时间：2010/9/1 11:09:28
    /// </summary>
    public class WebPayService : ServiceBase
    {
        
        /// <summary>
        /// 插入支付记录
        /// </summary>
        /// <param name="order"></param>
        /// <param name="paymentId"></param>
        /// <param name="webPayTransId"></param>
        public static void InserNewWebPayRecord(Order order, string paymentId, int webPayTransId)
        {
            // RequestTime comes from the database server's clock via GETDATE(), not from the
            // application; the response columns are left unset here and are filled by
            // UpdatePayStatus.
            string sql = @"INSERT INTO dbo.WebPayTrans ( OrderId, PaymentId, PayTransId, PaymentTypeID,RequestTime, RequestAmount)
VALUES  ( @OrderId,@PaymentId,@PayTransId,@PaymentTypeID,GETDATE(),@RequestAmount)";
            
            SqlParameter[] param = new SqlParameter[]{
                new SqlParameter("@OrderId",SqlDbType.Int,4),
                new SqlParameter("@PaymentId",SqlDbType.VarChar,20),
                new SqlParameter("@PayTransId",SqlDbType.Int),
                new SqlParameter("@PaymentTypeID",SqlDbType.TinyInt),
                new SqlParameter("@RequestAmount",SqlDbType.Decimal)
            };
            param[0].Value = order.OrderID;
            param[1].Value = paymentId;
            param[2].Value = webPayTransId;
            param[3].Value = order.PaymentType;
            param[4].Value = order.PayAmount;//总计金额即是应该支付金额（已经减去促销打折金额）
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql,CommandType.Text, param);
        }

        /// <summary>
        /// 根据支付项交易编号获取订单编号
        /// </summary>
        /// <param name="payTransId"></param>
        /// <returns></returns>
        public static WebPayTrans GetOrderIdByPayTransId(int payTransId)
        {
            SqlParameter[] param = new SqlParameter[]{
                new SqlParameter("@PayTransId",SqlDbType.Int)
            };
            param[0].Value = payTransId;
            // Although the name mentions only the order id, the full WebPayTrans row is returned,
            // including the response and Status columns.
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<WebPayTrans>("SELECT OrderId, PaymentId, PayTransId, PaymentTypeId, RequestTime, RequestAmount, ResponseTime, ResponseAmount, BankTranSerialNum, BankMessage, Status FROM WebPayTrans WHERE PayTransId=@PayTransId", CommandType.Text, param);
        }
        
        /// <summary>
        /// Both UPDATE statements run in one command, and their order matters: running the targeted
        /// update first would let the blanket update overwrite it with Fail. For example, with
        /// attempts 7 and 8 under one PaymentId and payTransId 8, attempt 7 ends as Fail and
        /// attempt 8 takes the given status and bank response.
        /// </summary>
        public static int UpdatePayStatus(string paymentId,string bankOrderId,string bankMessage,decimal responseAmount,int payTransId,string status)
        {

            SqlParameter[] param = new SqlParameter[]{
                new SqlParameter("@Status",SqlDbType.Char,1),
                new SqlParameter("@PaymentId",SqlDbType.VarChar,20),
                new SqlParameter("@PayTransId",SqlDbType.Int),
                new SqlParameter("@LastStatus",SqlDbType.Char,1),
                new SqlParameter("@ResponseAmount",SqlDbType.Money),
                new SqlParameter("@BankTranSerialNum",SqlDbType.VarChar,50),
                new SqlParameter("@BankMessage",SqlDbType.NVarChar,100)
            };
            // Every row for the payment id is first set to the Fail status.
            param[0].Value = WebPayStatus.Fail;
            param[1].Value = paymentId;
            // @PayTransId narrows only the second statement; the first matches every row for the
            // PaymentId.
            param[2].Value = payTransId;
            param[3].Value = status;
            param[4].Value = responseAmount;
            param[5].Value = bankOrderId;
            param[6].Value = bankMessage;
            
            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(@"UPDATE WebPayTrans SET Status=@Status WHERE PaymentId=@PaymentId 
UPDATE WebPayTrans SET Status=@LastStatus,ResponseTime=GETDATE(),ResponseAmount=@ResponseAmount,BankTranSerialNum=@BankTranSerialNum,BankMessage=@BankMessage 
WHERE PaymentId=@PaymentId AND PayTransId=@PayTransId",CommandType.Text,param);
        }
    }
}
