/*
 * Reads brand data two ways through the SQL gateway: GetBrands maps the Brand rows, ordered by
 * OrderID, into Brand entities, and GetBrandList returns every Brand column as a DataTable.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Dalravik.DB.SqlGateway;
using Dalravik.DB.Entity;


namespace Dalravik.DB.Service
{
    public class BrandService : ServiceBase
    {
        /// <summary>
        /// 取得所有品牌
        /// </summary>
        public virtual EntityCollection<Brand> GetBrands()
        {
            // The constant '' as Letter adds a Letter column that is always empty in this result.
            string sql = "SELECT BrandID, BrandName, BrandENName, OrderID, IndexShow, HasPic, Description ,'' as Letter  FROM Brand order by OrderID ";
            return SqlGateway.SqlGateway.CreateInstance().Select<Brand>(sql, CommandType.Text);
        }

        public virtual DataTable GetBrandList()
        {
            string strSql = "select * from Brand ";
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strSql, CommandType.Text).Tables[0];
        }
    }
}
