/*
 * Runs SQL against the group-purchase tables through the instance returned by
 * SqlGateway.CreateInstance in each method. The methods read an activity and its products with
 * quantities, check voucher codes, mark codes as used for an order, and list the products tied to
 * an order's codes. The methods are virtual and keep no fields of their own. The codes accepted by
 * the validation methods are the rows with IsUsed = 0 that UpdateCodeUse later sets to 1.
 */
#region

using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Dalravik.DB.Entity;
using Dalravik.DB.SqlGateway;

#endregion

namespace Dalravik.DB.Service
{
    public class GroupPurchaseService : ServiceBase
    {
        /// <summary>
        /// 获取可用的活动信息
        /// </summary>
        public virtual GroupPurchase GetUsableGpasInfo(int gpasId)
        {
            // Only rows with Usable = 1 qualify, so an activity with Usable off is not returned
            // here while GetGpasInfo still finds it.
            const string strSql = @"select * from GroupPurchases where Usable = 1 and GroupPurchaseID = @GpasID";
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<GroupPurchase>(strSql, CommandType.Text,
                                                                                      new SqlParameter("@GpasID",
                                                                                                       gpasId));
        }

        /// <summary>
        /// 获取活动信息
        /// </summary>
        public virtual GroupPurchase GetGpasInfo(int gpasId)
        {
            const string strSql = @"select * from GroupPurchases where GroupPurchaseID = @GpasID";
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<GroupPurchase>(strSql, CommandType.Text,
                                                                                      new SqlParameter("@GpasID",
                                                                                                       gpasId));
        }

        /// <summary>
        /// Maps each ProductID of the activity to its Quantity; the two column names handed to
        /// SelectScalar choose the key and the value.
        /// </summary>
        public virtual Dictionary<int, int> GetGpasProduct(int gpasId)
        {
            const string strSql = @"select ProductID,Quantity from GroupPurchaseProduct where GroupPurchaseID = @GpasID";
            return
                SqlGateway.SqlGateway.CreateInstance().SelectScalar<int, int>(strSql, CommandType.Text, "ProductID",
                                                                              "Quantity",
                                                                              new SqlParameter("@GpasID", gpasId));
        }

        /// <summary>
        /// 验证券编码
        /// </summary>
        public virtual bool ValidGpasCode(int gpasId, string code)
        {
            // The count runs only when the activity row exists; for an unknown activity the batch
            // selects no row at all. A code passes only when it belongs to this activity and
            // IsUsed is still 0.
            const string strSql = @"
                        if exists(select * from GroupPurchases where GroupPurchaseID = @GpasID)
                        begin
                            select count(*) from GroupPurchaseCode where GroupPurchaseID = @GpasID and VoucherCode = @Code and IsUsed = 0
                        end
                        ";
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(strSql, CommandType.Text,
                                                                             new SqlParameter("@GpasID", gpasId),
                                                                             new SqlParameter("@Code", code)) > 0;
        }




        /// <summary>
        /// Searches all activities for an unused code and maps each matching GroupPurchaseID to its
        /// GpasType.
        /// </summary>
        public virtual Dictionary<int, int> ValidGpasCode(string code)
        {
            const string strSql = @"
                            select g.GroupPurchaseID,g.GpasType from GroupPurchaseCode c 
inner join GroupPurchases g on c.GroupPurchaseID=g.GroupPurchaseID where VoucherCode = @Code and IsUsed = 0
                        ";
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<int, int>(strSql, CommandType.Text,
                                                                                 "GroupPurchaseID", "GpasType",
                                                                                 new SqlParameter("@Code", code));
        }




        /// <summary>
        /// 更新券状态
        /// </summary>
        public virtual int UpdateCodeUse(Dictionary<string, int> promotionCode, int orderID)
        {
            // Only the dictionary keys are sent; they are joined into one comma list, for example
            // "A1,B2", which dbo.F_split turns back into rows, and the int values are not used.
            // The IsUsed = 0 guard leaves codes already used untouched, so the returned row count
            // can be lower than the number of keys.
            string strSql = @"
                        update GroupPurchaseCode set IsUsed = 1, OrderID = @OrderID, UseTime = getdate()
                        where  VoucherCode in (select ID from dbo.F_split(@Codes,',')) and IsUsed = 0";

            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql, CommandType.Text,
                                                                          new SqlParameter("@OrderID", orderID),
                                                                          new SqlParameter("@Codes",
                                                                                           string.Join(",", promotionCode.Keys.ToArray())));
        }

        public virtual int CheckGroupCode(string groupCode)
        {
            // Each fragment ends with a space so the appended clauses don't run together. A row
            // needs an unused code and an activity whose StartTime to EndTime window contains the
            // database's current time. The result is a single Quantity even when the activity has
            // several products.
            StringBuilder sql = new StringBuilder();
            sql.Append("select Quantity ");
            sql.Append(
                "from GroupPurchaseCode c inner join dbo.GroupPurchaseProduct p on c.GroupPurchaseID=p.GroupPurchaseID and c.VoucherCode=@code and c.IsUsed=0 ");
            sql.Append(
                "inner join dbo.GroupPurchases g on c.GroupPurchaseID=g.GroupPurchaseID and g.StartTime<=GETDATE() and g.EndTime>=GETDATE() ");
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(sql.ToString(), CommandType.Text,
                                                                             new SqlParameter("@code", groupCode));
        }

        public virtual Dictionary<int, int> GetPromotionProduct(string groupCode)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select ProductID,Quantity ");
            sql.Append(
                "from GroupPurchaseCode c inner join dbo.GroupPurchaseProduct p on c.GroupPurchaseID=p.GroupPurchaseID and c.VoucherCode=@code and c.IsUsed=0 ");
            sql.Append(
                "inner join dbo.GroupPurchases g on c.GroupPurchaseID=g.GroupPurchaseID and g.StartTime<=GETDATE() and g.EndTime>=GETDATE() ");
            var dt =
                SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text,
                                                                     new SqlParameter("@code", groupCode)).Tables[0];
            // Uses the same filters as CheckGroupCode but returns every product of the activity.
            // ToDictionary throws if the same ProductID appears in two rows.
            return dt.AsEnumerable().ToDictionary(dr => dr.Field<int>("ProductID"), dr => dr.Field<int>("Quantity"));
        }

        public virtual int[] GetGroupProductID(int orderID)
        {
            StringBuilder sql = new StringBuilder();
            // The OrderID test sits in the join condition. distinct collapses a product reached
            // through several codes of the same order into one entry.
            sql.Append(
                "select distinct ProductID from GroupPurchaseCode gc inner join GroupPurchaseProduct gp on gc.GroupPurchaseID=gp.GroupPurchaseID and OrderID=@orderID ");
            var dt =
                SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text,
                                                                     new SqlParameter("@orderID", orderID)).Tables[0];
            return dt.AsEnumerable().Select(dr => dr.Field<int>("ProductID")).ToArray();
        }
    }
}
