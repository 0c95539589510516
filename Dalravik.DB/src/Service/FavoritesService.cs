/*
 * Keeps a user's product favorites and lists what the user has done on products, each method
 * building one parameterized SQL batch and running it through the gateway. AddFavorites and
 * DelFavorites change the Favorites table for one user-product pair; GetUserFavoritesList joins
 * those rows to the product web view and maps them to list items; GetFeedBackList and
 * GetCommentList return the user's feedback and comments joined to their products as DataTables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Dalravik.DB.SqlGateway;
using Dalravik.DB.Entity;

namespace Dalravik.DB.Service
{
    /// <summary>
    /// 收藏夹帮助类
    /// </summary>
    public class FavoritesService : ServiceBase
    {
        /// <summary>
        /// 加入收藏夹
        /// </summary>
        public virtual int AddFavorites(int userID, int productID)
        {
            StringBuilder sql = new StringBuilder();
            // The existence check makes the add idempotent: adding a pair that is already stored
            // runs no insert, so a second add of the same user and product leaves the table
            // unchanged.
            sql.Append("if(not Exists(select productID from Favorites where UserID=@userID and ProductID=@productID)) ");
            sql.Append("begin ");
            sql.Append("insert into Favorites( UserID, ProductID ) ");
            sql.Append("values(@userID,@productID) ");
            sql.Append("end ");
            SqlParameter[] param = new SqlParameter[]
            {
                new SqlParameter("@userID",SqlDbType.Int,4),
                new SqlParameter("@productID",SqlDbType.Int,4)
            };
            param[0].Value = userID;
            param[1].Value = productID;
            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), CommandType.Text, param);
        }

        /// <summary>
        /// 从收藏夹中删除商品
        /// </summary>
        public virtual int DelFavorites(int userID, int productID)
        {
            StringBuilder sql = new StringBuilder();
            // Removes every row for the pair; deleting a pair that is not stored simply affects no
            // rows.
            sql.Append("delete Favorites where UserID=@userID and ProductID=@productID ");
            SqlParameter[] param = new SqlParameter[]
            {
                new SqlParameter("@userID",SqlDbType.Int,4),
                new SqlParameter("@productID",SqlDbType.Int,4)
            };
            param[0].Value = userID;
            param[1].Value = productID;
            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), CommandType.Text, param);
        }

        /// <summary>
        /// 取得收藏夹中所有商品
        /// </summary>
        public virtual IList<ProductListItem> GetUserFavoritesList(int userID)
        {
            StringBuilder sql = new StringBuilder();
            // SalePrice becomes the promotion price when that is above zero and the regular price
            // otherwise: promotion 49 with price 59 yields 49, promotion 0 yields 59; the raw
            // promotion price is also returned in its own column.
            sql.Append("select pv.ProductID, pv.ProductName, pv.ProductDesc, pv.ProductSpec, pv.KeyWord, pv.ListOrderID, pv.BrandID, pv.CategoryID, pv.MarketPrice, pv.IsGift, pv.CanVIP,pv.CategoryName, pv.BrandName, pv.SaleType, case when pv.salepromotionprice >0 then pv.salepromotionprice else pv.SalePrice end as SalePrice, pv.salepromotionprice,inverntory, Size40, Size80, Size125,Size220, pv.UnitWeight, pv.UnitDesc, AverageRank,CommentTotal ");
            sql.Append("from dbo.ProductWebView pv ");
            // The inner join drops favorites whose product has no row in ProductWebView.
            sql.Append("inner join Favorites uf on uf.ProductID=pv.ProductID ");
            sql.Append("where uf.UserID=@userID ");
            // Most recently favorited first.
            sql.Append("order by FavoritesDate desc ");
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>(sql.ToString(), CommandType.Text, new SqlParameter("@userID", userID));
        }

        /// <summary>
        /// 取得用户咨询列表
        /// </summary>
        public virtual DataTable GetFeedBackList(int userID)
        {
            StringBuilder sql = new StringBuilder();
            // fb.* appends every FeedBack column after the product fields; rows come back with the
            // highest FeedBackID first.
            sql.Append("select p.ProductID,ProductName,ProductDesc,CategoryID,fb.* ");
            sql.Append("from dbo.Product p inner join dbo.FeedBack fb on p.ProductID=fb.ProductID ");
            sql.Append("where fb.UserID=@userID ");
            sql.Append("order by FeedBackID desc ");
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text, new SqlParameter("@userID", userID)).Tables[0];
        }

        /// <summary>
        /// 取得用户评论列表
        /// </summary>
        public virtual DataTable GetCommentList(int userID)
        {
            StringBuilder sql = new StringBuilder();
            // Same shape as the feedback list, with every ProductComment column and the highest
            // commentID first; a comment whose product row is missing is left out by the inner
            // join.
            sql.Append("select p.ProductID,ProductName,ProductDesc,CategoryID,pc.* ");
            sql.Append("from dbo.Product p inner join dbo.ProductComment pc on p.ProductID=pc.ProductID ");
            sql.Append("where pc.UserID=@userID ");
            sql.Append("order by commentID desc ");
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text, new SqlParameter("@userID", userID)).Tables[0];
        }
    }
}
