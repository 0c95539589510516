/*
 * Records one advert hit as a row holding the advert label, referring URL and client IP, with the
 * timestamp taken by the database. Any failure during the insert is swallowed, so callers get no
 * signal of whether the row was written.
 */
using System.Data;
using System.Data.SqlClient;
using Dalravik.DB.Service;
using Dalravik.DB.SqlGateway;

namespace Dalravik.Framework.BizModule
{
    public class AdvertService : ServiceBase
    {
        public static void RecordAdvert(string adLable, string refURL, string userIP)
        {
            try
            {

                SqlParameter[] paras = new SqlParameter[]{
                    new SqlParameter("@AdvertLabel",SqlDbType.VarChar,50),
                new SqlParameter("@RefURL",SqlDbType.VarChar,200),
                new SqlParameter("@ClientIP",SqlDbType.NVarChar,50)};
                paras[0].Value = adLable;
                paras[1].Value = refURL;
                paras[2].Value = userIP;
                // GETDATE() stamps the row with the database server's clock, not the web server's.
                SqlGateway.CreateInstance().ExecuteNonQuery(@"INSERT INTO AdvertRecord ( AdvertLabel, RefURL, RecordTime, ClientIP )
VALUES  ( @AdvertLabel, @RefURL, GETDATE(),@ClientIP)"
                ,CommandType.Text,paras);

            }catch{}
           
        }

    }
}
