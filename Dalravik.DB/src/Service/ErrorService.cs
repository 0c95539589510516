/*
 * Records a failed page by inserting the given string into the ErrorPage column of the error
 * table, through a gateway built from the configured connection string.
 */
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Dalravik.DB.Entity;
using Dalravik.DB.SqlGateway;


namespace Dalravik.DB.Service
{
    /// <summary>
    /// 链接失败
    /// </summary>
    public class ErrorService:ServiceBase
    {
        public virtual void AddError(string errorPage)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" insert into error(ErrorPage) values(@errorPage) ");

            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), CommandType.Text,new SqlParameter("@errorPage", errorPage));
        }


    }
}
