/*
 * Wraps SqlHelper calls behind an object that holds only a connection string. It offers queries
 * that build entities, single values, scalar lists, key/value dictionaries or DataSets, plus
 * non-query commands and variants bound to a transaction. Instances come only from the
 * CreateInstance factories, because the constructor is protected. The class keeps no connection
 * between calls except the one BeginTransaction opens. Each reader-based method finishes its
 * reading inside a using block, and a DBNull from a scalar read becomes default(T).
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Dalravik.DB.Entity;
using System.Configuration;
using System.Collections.ObjectModel;


namespace Dalravik.DB.SqlGateway
{
    public class SqlGateway
    {
        protected SqlGateway()
        {
        }

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string ConnectionString { get; protected set; }

        /// <summary>
        /// 默认使用 配置文件中的连接字符串创建 SqlGateway 实例
        /// </summary>
        /// <returns></returns>
        public static SqlGateway CreateInstance()
        {
             // ConfigurationManager.ConnectionStrings returns null for a missing name, so with no
             // "SqlServer" entry this line throws NullReferenceException.
             return new SqlGateway
            {
                ConnectionString = ConfigurationManager.ConnectionStrings["SqlServer"].ConnectionString
            };
        }

        /// <summary>
        /// 使用提供的连接字符串创建 SqlGateway 实例
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static SqlGateway CreateInstance(string connectionString)
        {
            // The string is stored as given; nothing here checks it.
            return new SqlGateway()
            {
                ConnectionString = connectionString
            };
        }

        #region 查询方法
        /// <summary>
        /// 查询实体集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="commandString"></param>
        /// <param name="commandType"></param>
        /// <param name="sqlParams"></param>
        /// <returns></returns>
        public EntityCollection<T> Select<T>(string commandString, CommandType commandType, params SqlParameter[] sqlParams) where T : EntityBase
        {
            EntityCollection<T> result = new EntityCollection<T>();
            // The using block disposes the reader even when CreateCollection throws; the Close
            // call inside it covers only the normal path.
            using (SqlDataReader dr = SqlHelper.ExecuteReader(ConnectionString, commandType, commandString, sqlParams))
            {
                result = EntityCollection<T>.CreateCollection(dr);
                dr.Close();
            }
            return result; 
        }

        /// <summary>
        /// 查询标量集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="commandString"></param>
        /// <param name="commandType"></param>
        /// <param name="sqlParams"></param>
        /// <returns></returns>
        public IList<T> SelectScalar<T>(string commandString, CommandType commandType, params SqlParameter[] sqlParams)
        {
            Collection<T> list = new Collection<T>();
            using (SqlDataReader dr = SqlHelper.ExecuteReader(ConnectionString, commandType, commandString, sqlParams))
            {
                // Only the first column of each row is used, and DBNull or null values are
                // skipped, so the list can be shorter than the row count.
                while (dr.Read())
                {
                    try
                    {
                        object value = dr.GetValue(0);
                        if (value != DBNull.Value && value != null)
                        {
                            // Convert.ChangeType turns, say, a long 42 into an int 42 for T = int.
                            // An InvalidCastException drops the row, including every row when T is
                            // nullable, because T is not unwrapped here as it is in ExecuteScalar.
                            // A FormatException or OverflowException, for example from "abc" to
                            // int, is not caught and ends the call.
                            T item = (T)Convert.ChangeType(value, typeof(T));
                            list.Add(item);
                        }
                    }
                    catch (InvalidCastException)
                    {
                       
                    }
                }
                dr.Close();
            }
            return list;
        }

        /// <summary>
        /// 查询返回键值对
        /// </summary>
        /// <param name="commandString"></param>
        /// <param name="keyField">参与结果集的键值字段</param>
        /// <param name="valueField">参与结果集的值字段</param>
        /// <param name="sqlParams"></param>
        /// <returns></returns>
        public Dictionary<TKey,TValue> SelectScalar<TKey,TValue>(string commandString, CommandType commandType,string keyField,string valueField, params SqlParameter[] sqlParams)
        {
            Dictionary<TKey, TValue> ret = new Dictionary<TKey, TValue>();
            using (SqlDataReader dr = SqlHelper.ExecuteReader(ConnectionString, commandType, commandString, sqlParams))
            {
                while (dr.Read())
                {
                      // Both fields are read by name from each row. Dictionary.Add throws
                      // ArgumentException when two rows share a key, so the query must return
                      // unique keys.
                      TKey key= SafeDBValue.GetSafeValue<TKey>(dr,keyField);
                      TValue val= SafeDBValue.GetSafeValue<TValue>(dr,valueField);
                       ret.Add(key,val);
                }
                dr.Close();
            }
            return ret;
        }

        /// <summary>
        /// 单个实体查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="commandString"></param>
        /// <param name="commandType"></param>
        /// <param name="sqlParams"></param>
        /// <returns></returns>
        public T SelectSingle<T>(string commandString, CommandType commandType, params SqlParameter[] sqlParams) where T : EntityBase
        {
            T result = default(T);
            using (SqlDataReader dr = SqlHelper.ExecuteReader(ConnectionString, commandType, commandString, sqlParams))
            {
                // Only the first row becomes an entity and extra rows are ignored; with no rows
                // the method returns default(T), which is null for these entity classes.
                if(dr.Read())
                {
                    result = EntityBase.CreateEntity<T>(dr);
                }
                dr.Close();
            }
            return result;
        }

        /// <summary>
        /// 数据集查询
        /// </summary>
        /// <param name="commandString"></param>
        /// <param name="commandType"></param>
        /// <param name="sqlParams"></param>
        /// <returns></returns>
        public DataSet SelectDataSet(string commandString, CommandType commandType, params SqlParameter[] sqlParams)
        {
            return SqlHelper.ExecuteDataset(ConnectionString, commandType, commandString, sqlParams);
            
        }

        /// <summary>
        /// 单个值查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="commandString"></param>
        /// <param name="commandType"></param>
        /// <param name="sqlParams"></param>
        /// <returns></returns>
        public T ExecuteScalar<T>(string commandString, CommandType commandType, params SqlParameter[] sqlParams)
        {
            T result = default(T);
            object val = SqlHelper.ExecuteScalar(ConnectionString, commandType, commandString, sqlParams);
            // No row or a NULL value gives default(T); GetIsGroupBuy, for example, relies on this
            // to return 0 when no offer is running.
            if (val == DBNull.Value || val == null)
                return result;
            // A nullable T takes the value as its underlying type; a failed conversion throws.
            result = (T)Convert.ChangeType(val, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));

            return result;
        }
        #endregion

        #region 数据操作

        public int ExecuteNonQuery(string commandString, CommandType commandType, params SqlParameter[] sqlParams)
        {
            return SqlHelper.ExecuteNonQuery(ConnectionString, commandType, commandString, sqlParams);
        }

        #endregion

        #region 事务

        /// <summary>
        /// The caller owns the opened connection through the returned transaction's Connection
        /// property. That property becomes null after Commit or Rollback, so the caller must take
        /// the connection beforehand in order to close it.
        /// </summary>
        public SqlTransaction BeginTransaction()
        {
            SqlConnection con = new SqlConnection(ConnectionString);
            con.Open();
            return con.BeginTransaction();
        }

        public T ExecuteScalar<T>(SqlTransaction tran,string commandString, CommandType commandType, params SqlParameter[] sqlParams)
        {
            T result = default(T);
            // Follows the same conversion rules as the other ExecuteScalar, but runs on the
            // transaction's connection. It therefore sees changes made earlier in the same
            // transaction before they are committed.
            object val = SqlHelper.ExecuteScalar(tran, commandType, commandString, sqlParams);
            if (val == DBNull.Value || val == null)
                return result;

            result = (T)Convert.ChangeType(val, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            
            return result;
        }

        public int ExecuteNonQuery(SqlTransaction tran,string commandString, CommandType commandType, params SqlParameter[] sqlParams)
        {
           // Nothing here commits, so the work stays pending until the caller commits or rolls
           // back the transaction.
           return SqlHelper.ExecuteNonQuery(tran, commandType, commandString, sqlParams);
        }

        #endregion
    }
}
