/*
 * Hands out identifiers by calling stored procedures with a table name, a column name, a base
 * value of 1000 and an output parameter, then returning that output after the call. GetPaymentId
 * yields a string for OrderPaymentInfo.PaymentId, and GetWebPayTransID yields an int for
 * WebPayTrans.PayTransId. Each helper builds a new parameter array per call, so calls share no
 * state.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Dalravik.DB.Service
{
	/// <summary>
	/// Id的服务程序
	/// </summary>
	public class IdService : ServiceBase
	{
        /// <summary>
        /// 获取每个支付的唯一ID
        /// </summary>
        /// <returns></returns>
        public static string GetPaymentId()
        {
            return GetRandomId("OrderPaymentInfo", "PaymentId");
        }

        /// <summary>
        /// 获取银联支付的唯一标识ID
        /// </summary>
        /// <returns></returns>
        public static int GetWebPayTransID()
        {
            return GetUniqueID("WebPayTrans", "PayTransId");
        }

		/// <summary>
		/// 获取一个随机的Id
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="colName">列名</param>
		/// <returns></returns>
		private static string GetRandomId(string tableName, string colName)
		{
			SqlParameter[] SqlParms = new SqlParameter[]{
				new SqlParameter( "@TableName", SqlDbType.VarChar, 128),
				new SqlParameter( "@ColName", SqlDbType.VarChar, 128),
				new SqlParameter( "@FirstNo", SqlDbType.VarChar, 20),
				new SqlParameter( "@BaseValue", SqlDbType.Int)
			};
			SqlParms[0].Value = tableName;
			SqlParms[1].Value = colName;
			// Only this output parameter carries the result; it is read back from SqlParms[2] once
			// ExecuteNonQuery returns.
			SqlParms[2].Direction = ParameterDirection.Output;
			SqlParms[3].Value = 1000;

			SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery("IdServer_GetRandomUniqeId", CommandType.StoredProcedure, SqlParms);

			return SqlParms[2].Value.ToString();
		}

		/// <summary>
		/// 获取Id
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="colName">列名</param>
		/// <returns></returns>
		private static int GetUniqueID(string tableName, string colName)
		{
			SqlParameter[] SqlParms = new SqlParameter[]{
				new SqlParameter("@TableName", SqlDbType.VarChar, 128),
                new SqlParameter("@ColName", SqlDbType.VarChar, 128),
                new SqlParameter("@FirstNumber", SqlDbType.VarChar, 20),
				new SqlParameter("@BaseValue", SqlDbType.Int)
			};
			SqlParms[0].Value = tableName;
			SqlParms[1].Value = colName;
			SqlParms[2].Direction = ParameterDirection.Output;
			SqlParms[3].Value = 1000;

            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery("IdServer_GetMaxNumber", CommandType.StoredProcedure, SqlParms);

			// Convert.ToInt32 throws if the procedure leaves the output as DBNull or sets text
			// that is not a number.
			return Convert.ToInt32(SqlParms[2].Value);
		}
	}
}
