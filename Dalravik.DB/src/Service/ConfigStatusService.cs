/*
 * Looks up one value in SystemConfig by class and name through a parameterized query; the method
 * is static, so callers need no instance.
 */
using System.Data.SqlClient;
using System.Data;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Service
{
    public class ConfigStatusService : ServiceBase
    {
        /// <summary>
        /// 查询充值单开启状态
        /// </summary>
        /// <returns></returns>
        public static string GetConfigStatus(string configClass, string rechargeStatus)
        {
            string strSql = "SELECT ConfigValue FROM SystemConfig WHERE ConfigClass=@ConfigClass AND ConfigName=@ConfigName";

            SqlParameter[] p = new SqlParameter[]
            {
                new SqlParameter("@ConfigClass",SqlDbType.NVarChar,50),
                new SqlParameter("@ConfigName",SqlDbType.NVarChar,50)
            };
            p[0].Value = configClass;
            // The second argument, whatever its name, is bound to ConfigName, so any config name
            // within the given class can be looked up.
            p[1].Value = rechargeStatus;

            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<string>(strSql, CommandType.Text, p);
            
        }
    }
}
