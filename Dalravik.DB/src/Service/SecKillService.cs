/*
 * Finds the SecKill rows for one product and SecKill ID that have Status 'A' and whose date range
 * and daily time window both contain the current moment, returned as a DataTable.
 */
using Dalravik.DB.SqlGateway;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Dalravik.DB.Service
{
    public class SecKillService : ServiceBase
    {
        /// <summary>
        /// 取得商品在当前时间正在进行的指定秒杀记录
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="secKillId"></param>
        /// <returns></returns>
        public static DataTable GetSecKillByProductId(int productId,int secKillId)
        {
            // Date and time are checked separately: a row with StartTime 10:00 and EndTime 12:00
            // matches at 11:30 on any day inside StartDate to EndDate but not at 12:30; all four
            // bounds are inclusive.
            string strSql = "SELECT * FROM dbo.SecKill "
                            + "WHERE (StartDate<=@SecKillDate AND EndDate>=@SecKillDate) AND (StartTime<=@SecKillTime AND EndTime>=@SecKillTime) "
                            + "AND Status='A' AND ProductId=@ProductId AND SecKillId=@SecKillId";
            SqlParameter[] parms = new SqlParameter[]{
                new SqlParameter("@SecKillDate",SqlDbType.Date),
                new SqlParameter("@SecKillTime",SqlDbType.Time),
                new SqlParameter("@ProductId",SqlDbType.Int),
                new SqlParameter("@SecKillId",SqlDbType.Int)
            };
            // The date and the time of day are sent as a date and a time, whatever the culture.
            parms[0].Value = DateTime.Now.Date;
            parms[1].Value = DateTime.Now.TimeOfDay;
            parms[2].Value = productId;
            parms[3].Value = secKillId;
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strSql, CommandType.Text, parms).Tables[0];
        }
    }
}
