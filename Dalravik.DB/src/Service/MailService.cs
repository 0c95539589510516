/*
 * Queues an email for later sending by inserting one row into MailToSend. The method is static and
 * needs no instance. Unlike the other services here, the class does not derive from ServiceBase.
 */
using System;
using Dalravik.DB.Entity;
using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;
using System.Data;
using System.Text;

namespace Dalravik.DB.Service
{
    /// <summary>
    /// 待发送邮件数据服务类。
    /// </summary>
    public class MailService
    {
        public static void AddMailToSend(string mailFomart, string mailTo, string mailCc, string relativePara, DateTime dateEntered)
        {
            StringBuilder sql = new StringBuilder();
            // The insert names no columns, so the five values must match the table's column order
            // and count exactly.
            sql.Append("Insert into MailToSend values (@MailFomart,@MailTo,@MailCc,@RelativePara,@DateEntered)");

            SqlParameter[] sqlParams = new SqlParameter[] {
                new SqlParameter("@MailFomart",SqlDbType.VarChar,20),
                new SqlParameter("@MailTo",SqlDbType.VarChar,255),
                new SqlParameter("@MailCc",SqlDbType.VarChar,255),
                new SqlParameter("@RelativePara",SqlDbType.VarChar,255),
                new SqlParameter("@DateEntered",SqlDbType.DateTime)
            };
            sqlParams[0].Value = mailFomart;
            sqlParams[1].Value = mailTo;
            sqlParams[2].Value = mailCc;
            sqlParams[3].Value = relativePara;
            // The entry time is stored exactly as passed in; the server clock is not used.
            sqlParams[4].Value = dateEntered;
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), CommandType.Text, sqlParams);
        }
    }
}
