/*
 * Runs the SQL behind buy-one-get-one offers: it lists offers with product prices, finds the
 * approved offer running for a product, copies an order's matching lines into GroupBuyOrder and
 * totals the units bought per offer. An offer counts as running when GroupState is 2 and GETDATE()
 * lies strictly between StartDate and EndDate. GetIsGroupBuy and InsertGroupBuyOrder apply that
 * same test. Each method builds its own SqlGateway from the configured connection string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Dalravik.DB.Entity;
using Dalravik.DB.SqlGateway;
using System.Collections;

namespace Dalravik.DB.Service
{

    /// <summary>
    /// 买一送一
    /// </summary>

    public class GroupBuyService : ServiceBase
    {
        //获取买一送一商品列表
        public virtual IList<GroupBuy> GetGroupBuy()
        {
            StringBuilder strSql = new StringBuilder();
            // OriginalPrice, CategoryID and MarketPrice come from ProductBaseView, and the inner
            // join drops any offer whose product has no row in that view.
            strSql.Append("select gb.*,p.SalePrice as OriginalPrice,p.CategoryID,p.MarketPrice ");
            strSql.Append("  from GroupBuy gb inner join ProductBaseView p on gb.ProductID=p.ProductID ");
            strSql.Append("order by Sort , startDate desc  ");
            return SqlGateway.SqlGateway.CreateInstance().Select<GroupBuy>(strSql.ToString(), CommandType.Text);
        }

        //获取当前商品是否买一赠一 ＝ 0 不是 ＝ IDD 购买团购ID
        public virtual int GetIsGroupBuy(int productID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select GroupID from GroupBuy where ProductID=@ProductID and GroupState=2 and StartDate<GETDATE() and EndDate>GETDATE() ");
            SqlParameter[] parms ={  new SqlParameter("@ProductID",SqlDbType.Int,4)};
            parms[0].Value = productID;
            // When no offer matches, the scalar is null and ExecuteScalar returns 0, which callers
            // read as "not an offer".
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(strSql.ToString(), CommandType.Text,parms);
        }

        //订单生成或或修改时调用 统计购买数量
        public virtual void InsertGroupBuyOrder(int orderID)
        {
            StringBuilder strSql = new StringBuilder();
            // The order's earlier rows are removed first, so a modified order is counted once.
            strSql.Append("delete from GroupBuyOrder where OrderID=@OrderID ");
            strSql.Append("insert into GroupBuyOrder ");
            strSql.Append("select gb.GroupID,od.OrderID,od.Quantity ");
            strSql.Append("from OrderDetail od inner join ");
            // Only order lines whose product has an approved offer running at call time are
            // copied.
            strSql.Append("     GroupBuy gb on od.ProductID=gb.ProductID and od.OrderID=@OrderID ");
            strSql.Append("where gb.StartDate<GETDATE() and gb.EndDate>GETDATE() and gb.GroupState=2 ");
            // Any exception from the delete-and-insert batch is swallowed, so a caller creating or
            // changing an order never sees a failure from this step.
            try
            {
                SqlParameter[] parms ={  new SqlParameter("@OrderID",SqlDbType.Int,10)};
                parms[0].Value = orderID;
                 SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql.ToString(), CommandType.Text,parms);
            }
            catch (Exception)
            {
            }
        }

        //以购买的数量
        public virtual int GetTotalBuyNum(int GroupID)
        {
            StringBuilder strSql = new StringBuilder();
            // Units bought are the offer's own BuyNum plus all of its GroupBuyOrder quantities.
            // With a BuyNum of 20 and order rows of 3 and 5, the total is 28. With no orders, the
            // left join gives 0 + 20 = 20, and an unknown GroupID returns no row, so the result is
            // 0.
            strSql.Append("select SUM(isnull(gbo.BuyNum,0))+gb.BuyNum as TotalBuyNum ");
            strSql.Append("  from GroupBuy gb left join GroupBuyOrder gbo on gb.GroupID=gbo.GroupID ");
            strSql.Append("  where gb.GroupID=@GroupID ");
            strSql.Append("  Group by gb.BuyNum ");
            SqlParameter[] parms ={  new SqlParameter("@GroupID",SqlDbType.Int,10)};
            parms[0].Value = GroupID;
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(strSql.ToString(), CommandType.Text,parms);
        }
    }
}
