/*
 * Records and counts seckill orders in the OrderSecKill table. InsertNewRecord adds a row stamped
 * with the database time. CoutUserSecKill reports whether a user already has an order for a
 * seckill, and CountSecKillOrder counts today's orders for a seckill.
 */
#region

using System;
using System.Data;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

#endregion

namespace Dalravik.DB.Service
{
    public class OrderSecKill : ServiceBase
    {
        /// <summary>
        /// Returns true once the user has at least one row for this SecKillId, so a single earlier
        /// order is enough.
        /// </summary>
        public static bool CoutUserSecKill(int secKillId, int userId)
        {
            const string strSql =
                @"SELECT COUNT(OrderId) FROM dbo.OrderSecKill WHERE SecKillId=@SecKillId AND UserId=@UserId";
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@SecKillId",SqlDbType.Int),
                    new SqlParameter("@UserId",SqlDbType.Int)
                };
            parms[0].Value = secKillId;
            parms[1].Value = userId;
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(strSql, CommandType.Text, parms) > 0;
        }

        public static int CountSecKillOrder(int productId, int secKillId)
        {
            const string strSql =
                @"SELECT COUNT(OrderId) FROM dbo.OrderSecKill WHERE SecKillId=@SecKillId AND SecKillDate>=@SecKillStartDate AND SecKillDate<=@SecKillEndDate";
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@SecKillId",SqlDbType.Int),
                    new SqlParameter("@ProductId",SqlDbType.Int),
                    new SqlParameter("@SecKillStartDate",SqlDbType.DateTime),
                    new SqlParameter("@SecKillEndDate",SqlDbType.DateTime),
                };
            parms[0].Value = secKillId;
            parms[1].Value = productId;
            // The window runs from 00:00:00 to 23:59:59 of the current local day taken from
            // DateTime.Now. It is built as text and assigned to DateTime-typed parameters.
            parms[2].Value = DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00";
            parms[3].Value = DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59";
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(strSql, CommandType.Text, parms);
        }

        /// <summary>
        /// SecKillDate comes from GETDATE() on the database server, and CountSecKillOrder filters
        /// by day on that same column.
        /// </summary>
        public static void InsertNewRecord(int seckillId, int orderId, int userId)
        {
            const string strSql =
                @"INSERT INTO dbo.OrderSecKill ( SecKillId, OrderId, UserId,SecKillDate) VALUES ( @SecKillId,@OrderId,@UserId,GETDATE())";
            SqlParameter[] parms = new SqlParameter[]{
                new SqlParameter("@SecKillId" ,SqlDbType.Int),
                new SqlParameter("@OrderId" ,SqlDbType.Int),
                new SqlParameter("@UserId" ,SqlDbType.Int)           
            };
            parms[0].Value = seckillId;
            parms[1].Value = orderId;
            parms[2].Value = userId;
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql, CommandType.Text, parms);

        }
    }
}
