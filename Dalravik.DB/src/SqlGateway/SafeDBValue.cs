/*
 * Extension methods that read one named column from a SqlDataReader's current row or from a
 * DataRow and convert it to T with Convert.ChangeType; the entity Refactoring methods call them
 * once per column. The three overloads for each source differ only in what they do on DBNull or a
 * failed conversion: the Exception overload returns default(T) on DBNull and throws the given
 * exception on failure, the failValue overload returns failValue in both cases, and the plain
 * overload returns default(T) in both.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Dalravik.DB.SqlGateway
{
    /// <summary>
    /// 数据库值操作工具类
    /// </summary>
    public static class SafeDBValue
    {



        /// <summary>
        /// 安全的获取数据库值
        /// </summary>
        /// <typeparam name="T">转换值类型</typeparam>
        /// <param name="reader">数据读取器</param>
        /// <param name="field">字段名称</param>
        /// <param name="ex">转换异常</param>
        /// <returns>值[若字段存在且非DBNUll][类型-默认值]</returns>
        public static T GetSafeValue<T>(this SqlDataReader reader, string field, Exception ex)
        {

            //转换值默认为类型默认值
            T safeValue = default(T);//类型默认值.

            int ordinal = reader.GetOrdinal(field);
            if (ordinal < 0)
            {
                return safeValue;//若当前数据读取器不包含指定字段则返回类型默认值.
            }

            // GetValue returns the boxed column value, or DBNull.Value for a SQL NULL.
            object dbValue = reader.GetValue(ordinal);//读出指定字段值

            if (dbValue == DBNull.Value)
            {
                return safeValue;//若值为DBNull.Value则返回类型默认值.
            }

            try
            {
                // Convert.ChangeType converts between IConvertible types, so a decimal 12.7 read
                // as int becomes 13 by rounding, while a string such as "abc" read as int throws
                // and lands in the catch.
                safeValue = (T)Convert.ChangeType(dbValue, typeof(T));
            }
            catch
            {
                // What is thrown is the caller-supplied exception itself, not the conversion
                // error.
                throw ex;
            }
            return safeValue;
        }

        /// <summary>
        /// 安全的获取数据库值
        /// </summary>
        /// <typeparam name="T">转换值类型</typeparam>
        /// <param name="reader">数据读取器</param>
        /// <param name="field">字段名称</param>
        /// <param name="failValue">转换失败返回的值</param>
        /// <returns>值[若字段存在且非DBNUll][类型-默认值]</returns>
        public static T GetSafeValue<T>(this SqlDataReader reader, string field, T failValue)
        {

            //转换值默认为类型默认值
            T safeValue = default(T);

            int ordinal = reader.GetOrdinal(field);
            if (ordinal < 0)
            {
                return failValue;//若当前数据读取器不包含指定字段则返回类型默认值.
            }

            object dbValue = reader.GetValue(ordinal);//读出指定字段值

            if (dbValue == DBNull.Value)
            {
                // With failValue null for a string column, a SQL NULL yields null; the entity
                // classes pass (string)null for this.
                return failValue;//若值为DBNull.Value则返回类型默认值.
            }

            try
            {
                safeValue = (T)Convert.ChangeType(dbValue, typeof(T));
            }
            catch
            {
                // A failed conversion also yields failValue, so GetSafeValue<bool>(field, false)
                // gives false both for NULL and for an unconvertible value.
                return failValue;
            }
            return safeValue;
        }

        /// <summary>
        /// 安全的获取数据库值
        /// </summary>
        /// <typeparam name="T">转换值类型</typeparam>
        /// <param name="reader">数据读取器</param>
        /// <param name="field">字段名称</param>
        /// <returns>值[若字段存在且非DBNUll][类型-默认值]</returns>
        public static T GetSafeValue<T>(this SqlDataReader reader, string field)
        {

            //转换值默认为类型默认值
            T safeValue = default(T);

            int ordinal = reader.GetOrdinal(field);
            if (ordinal < 0)
            {
                return safeValue;//若当前数据读取器不包含指定字段则返回类型默认值.
            }

            object dbValue = reader.GetValue(ordinal);//读出指定字段值

            if (dbValue == DBNull.Value)
            {
                return safeValue;//若值为DBNull.Value则返回类型默认值.
            }

            try
            {
                safeValue = (T)Convert.ChangeType(dbValue, typeof(T));
            }
            catch
            {
                // Here a failed conversion returns default(T), e.g. 0 for int or null for string,
                // the same as for a NULL.
                return safeValue;
            }
            return safeValue;
        }

        /// <summary>
        /// 安全的获取数据库值
        /// </summary>
        /// <typeparam name="T">转换值类型</typeparam>
        /// <param name="row">数据行</param>
        /// <param name="field">字段名称</param>
        /// <param name="ex">转换异常</param>
        /// <returns>值[若存在行且非DBNUll][类型-默认值]</returns>
        public static T GetSafeValue<T>(this DataRow row, string field, Exception ex)
        {

            //转换值默认为类型默认值
            T safeValue = default(T);//类型默认值.

            // DataRow.IsNull checks the named column of this row for DBNull; the DataRow overloads
            // do no separate ordinal lookup.
            if (row.IsNull(field))
            {
                return safeValue;//若值为DBNull.Value则返回类型默认值.
            }

            try
            {
                // row[field] returns the stored object, which is converted the same way as in the
                // reader overloads.
                safeValue = (T)Convert.ChangeType(row[field], typeof(T));
            }
            catch
            {
                throw ex;
            }
            return safeValue;
        }

        /// <summary>
        /// 安全的获取数据库值
        /// </summary>
        /// <typeparam name="T">转换值类型</typeparam>
        /// <param name="row">数据行</param>
        /// <param name="field">字段名称</param>
        /// <param name="failValue">转换失败返回的值</param>
        /// <returns>值[若存行且非DBNUll][类型-默认值]</returns>
        public static T GetSafeValue<T>(this DataRow row, string field, T failValue)
        {

            //转换值默认为类型默认值
            T safeValue = default(T);

            if (row.IsNull(field))
            {
                return failValue;//若值为DBNull.Value则返回类型默认值.
            }

            try
            {
                safeValue = (T)Convert.ChangeType(row[field], typeof(T));
            }
            catch
            {
                // As in the reader version, failValue covers both NULL and a failed conversion.
                return failValue;
            }
            return safeValue;
        }

        /// <summary>
        /// 安全的获取数据库值
        /// </summary>
        /// <typeparam name="T">转换值类型</typeparam>
        /// <param name="row">数据行</param>
        /// <param name="field">字段名称</param>
        /// <returns>值[若存在行且非DBNUll][类型-默认值]</returns>
        public static T GetSafeValue<T>(this DataRow row, string field)
        {

            //转换值默认为类型默认值
            T safeValue = default(T);

            if (row.IsNull(field))
            {
                return safeValue;//若值为DBNull.Value则返回类型默认值.
            }

            try
            {
                safeValue = (T)Convert.ChangeType(row[field], typeof(T));
            }
            catch
            {
                // A failed conversion returns default(T) here too, with no signal to the caller.
                return safeValue;
            }
            return safeValue;
        }




    }
}
