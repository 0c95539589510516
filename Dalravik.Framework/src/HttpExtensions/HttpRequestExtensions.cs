using System;
using System.Web;

namespace Dalravik.Framework.HttpExtensions
{
    public static class HttpRequestExtensions
    {
        /// <summary>
        /// 获取 http 参数值
        /// </summary>
        /// <typeparam name="T">参数类型</typeparam>
        /// <param name="request">asp.net http request</param>
        /// <param name="queryStringName">参数名</param>
        /// <returns>参数值</returns>
        public static T ParamValue<T>(this HttpRequest request, string queryStringName)
            where T : struct
        {
            string value = request.QueryString[queryStringName];
            if (string.IsNullOrEmpty(value))
            {
                return default(T);
            }
            return (T)Convert.ChangeType(value.Trim(), typeof(T));
        }

        /// <summary>
        /// 获取 http 参数值
        /// </summary>
        /// <typeparam name="T">参数类型</typeparam>
        /// <param name="request">asp.net http request</param>
        /// <param name="formName">参数名</param>
        /// <returns>参数值</returns>
        public static T FormValue<T>(this HttpRequest request, string formName)
            where T : struct
        {
            string value = request.Form[formName];
            if (string.IsNullOrEmpty(value))
            {
                return default(T);
            }
            return (T)Convert.ChangeType(value.Trim(), typeof(T));
        }
    }
}
