/*
 * Runs SQL text or stored procedures against SQL Server through ADO.NET, returning a reader, a
 * DataSet, a scalar or an affected-row count. The connection-string overloads open and dispose
 * their own connection per call, except ExecuteReader, which leaves the open connection to the
 * returned reader. The transaction overloads run on the transaction's connection and leave its
 * lifetime to the caller. Commands are built through PrepareCommand and have their parameters
 * cleared afterwards where possible.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Dalravik.DB.SqlGateway
{
    /// <summary>
    /// SqlClient 命令执行帮助类
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// 执行查询,返回数据读取器[读取器关闭时关闭连接]
        /// </summary>
        public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            // Not in a using: on success the reader owns the connection through CloseConnection,
            // so the caller must close or dispose the reader to release it.
            SqlConnection con = new SqlConnection(connectionString);
            try
            {
                con.Open();
                SqlCommand cmd = PrepareCommand(con, null, commandType, commandText, commandParameters);
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Parameters are detached only when all are Input. Output and return values stay
                // on the command, where they become readable once the reader is closed.
                bool canClear = true;
                foreach (SqlParameter p in cmd.Parameters)
                {
                    if (p.Direction != ParameterDirection.Input)
                        canClear = false;
                }
                if (canClear)
                    cmd.Parameters.Clear();
                return dr;
            }
            catch
            {
                // A failure before the reader is handed back closes the connection here, since no
                // reader exists to close it; then the exception is rethrown.
                con.Close();
                throw;
            }
        }

        /// <summary>
        /// 执行查询,返回数据集
        /// </summary>
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                con.Open();
                SqlCommand cmd = PrepareCommand(con, null, commandType, commandText, commandParameters);
                DataSet ds = new DataSet();
                // Fill runs on the already open connection and adds one table per result set,
                // which is how multi-statement batches come back as several tables.
                new SqlDataAdapter(cmd).Fill(ds);
                // Clearing frees the SqlParameter objects, which can belong to only one parameter
                // collection at a time, so callers can reuse them.
                cmd.Parameters.Clear();
                return ds;
            }
        }

        /// <summary>
        /// 执行查询,返回第一行第一列
        /// </summary>
        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                con.Open();
                return ExecuteScalar(con, null, commandType, commandText, commandParameters);
            }
        }

        /// <summary>
        /// 在事务中执行查询,返回第一行第一列
        /// </summary>
        public static object ExecuteScalar(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            // The transaction's connection must already be open; it is neither opened nor closed
            // here.
            return ExecuteScalar(transaction.Connection, transaction, commandType, commandText, commandParameters);
        }

        /// <summary>
        /// 执行命令,返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                con.Open();
                return ExecuteNonQuery(con, null, commandType, commandText, commandParameters);
            }
        }

        /// <summary>
        /// 在事务中执行命令,返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return ExecuteNonQuery(transaction.Connection, transaction, commandType, commandText, commandParameters);
        }

        /// <summary>
        /// Shared core of both public ExecuteScalar overloads; transaction is null for the
        /// plain-connection path.
        /// </summary>
        private static object ExecuteScalar(SqlConnection con, SqlTransaction transaction, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            SqlCommand cmd = PrepareCommand(con, transaction, commandType, commandText, commandParameters);
            // The first column of the first row, or null when the query returns no rows.
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return val;
        }

        /// <summary>
        /// Shared core of both public ExecuteNonQuery overloads, on the same null-transaction
        /// convention.
        /// </summary>
        private static int ExecuteNonQuery(SqlConnection con, SqlTransaction transaction, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            SqlCommand cmd = PrepareCommand(con, transaction, commandType, commandText, commandParameters);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }

        /// <summary>
        /// 创建命令并附加参数[值为 null 的输入参数以 DBNull 发送]
        /// </summary>
        private static SqlCommand PrepareCommand(SqlConnection con, SqlTransaction transaction, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand(commandText, con, transaction);
            cmd.CommandType = commandType;
            // A null array means no parameters, and null entries inside it are skipped.
            if (commandParameters != null)
            {
                foreach (SqlParameter p in commandParameters)
                {
                    if (p == null)
                        continue;
                    if ((p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput) && p.Value == null)
                        p.Value = DBNull.Value;
                    cmd.Parameters.Add(p);
                }
            }
            return cmd;
        }
    }
}
