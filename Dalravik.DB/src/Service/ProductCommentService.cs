/*
 * Writes and reads product feedback and comments through the shared SqlGateway instance. Inserts
 * set only the columns they name, leaving status and date columns to the table, while the reads
 * return only rows whose status passes a filter (FeedBackStatus=2 for feedback, CommentState>1 for
 * comments), so new rows appear in the reads only once their status matches. Comment lists come
 * back as ProductComment objects, or as a DataTable for the category showcase page.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using Dalravik.DB.Entity;

namespace Dalravik.DB.Service
{
	/// <summary>
	/// ProductComment业务类<br /> 
    ///
	///	代码生成时间：2010/8/18 11:22:46
    /// </summary>
    public class ProductCommentService : ServiceBase
    {
        #region 添加新产品反馈
        /// <summary>
        /// 添加新产品反馈
        /// </summary>
        /// <param name="userMail"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public virtual int AddProductFeedBack(int productID, int userID ,string userMail,string nickName, string content)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into FeedBack(ProductID, UserID, UserEMail, NickName, FeedBackContent) ");
            strSql.Append("values(@productID, @userID, @userEMail, @nickName, @feedBackContent) ");

            SqlParameter[] parameters = 
            {
                new SqlParameter("@productID", SqlDbType.Int, 6),
                new SqlParameter("@userID", SqlDbType.Int, 4),
                new SqlParameter("@userEMail", SqlDbType.VarChar, 500),
                new SqlParameter("@nickName", SqlDbType.VarChar, 500),
                new SqlParameter("@feedBackContent", SqlDbType.VarChar)
            };
            // Values are assigned by index, so they must follow the order of the array above, not
            // the column order of the insert.
            parameters[0].Value = productID;
            parameters[1].Value = userID;
            parameters[2].Value = userMail;
            parameters[3].Value = nickName;
            parameters[4].Value = content;

            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql.ToString(), CommandType.Text, parameters);
        }

        #endregion

        #region 获得产品评论
        /// <summary>
        /// 获得产品评论
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public virtual DataTable GetProductFeedBack(int productID)
        {
            StringBuilder strSql = new StringBuilder();
            // The left join keeps feedback whose UserID has no UserInfor row, and UserName is then
            // null; Tables[0] takes the first result set.
            strSql.Append("select FeedBack.*,UserInfor.UserName from dbo.FeedBack left join UserInfor on FeedBack.UserID=UserInfor.UserID where productID=@productID and FeedBackStatus=2 ");
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strSql.ToString(), CommandType.Text, new SqlParameter("@productID", productID)).Tables[0];
        }
        #endregion

        #region 添加产品的评论
        /// <summary>
        /// 添加新的评论
        /// </summary>
        /// <param name="comment">产品评论的实现类的对象</param>
        /// <returns>成功：总数目，失败：其它数值</returns>
        public virtual int AddProductComment(ProductComment comment)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into ProductComment(ProductID, RankRate, CommentTitle, CommentContent, UserID, UserName, ReplyID) ");
            strSql.Append("values(@ProductID, @RankRate, @CommentTitle, @CommentContent, @UserID, @userName, @ReplyID) ");

            SqlParameter[] parameters = 
            {
                new SqlParameter("@ProductID", SqlDbType.Int, 4),
                new SqlParameter("@CommentTitle", SqlDbType.VarChar, 500),
                new SqlParameter("@CommentContent", SqlDbType.VarChar, 500),                
                new SqlParameter("@UserID", SqlDbType.Int, 4),
                new SqlParameter("@ReplyID", SqlDbType.Int, 4),
                new SqlParameter("@RankRate", SqlDbType.TinyInt, 3),
                new SqlParameter("@userName", SqlDbType.VarChar, 200)        
            };
            // The array lists parameters in a different order from the insert's columns; binding
            // is by name, so only these index assignments have to match the array, e.g. index 5 is
            // @RankRate.
            parameters[0].Value = comment.ProductID;
            parameters[1].Value = comment.CommentTitle;
            parameters[2].Value = comment.CommentContent;
            parameters[3].Value = comment.UserID;
            parameters[4].Value = comment.ReplyID;
            parameters[5].Value = comment.RankRate;
            parameters[6].Value = comment.UserName;

            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql.ToString(),CommandType.Text, parameters);
        }
        #endregion

        #region 获取产品评论列表
        /// <summary>
        /// 根据查询条件获取产品评论
        /// </summary>
        /// <param name="productID">评论所属的产品编号</param>
        /// <param name="size">显示前n条评论</param>
        /// <param name="type">评论的回复类型：0评论；1回复（不包含评论的回复）</param>
        /// <returns>评论列表集合</returns>
        public virtual IList<ProductComment> GetProductComment(int productID, int size, int type)
        {
            StringBuilder strSql = new StringBuilder();
            string strFormat = "SELECT {0} commentID, ProductID, RankRate, CommentTitle, CommentContent, UserID, CommentDate, ReplyID, CommentState,UserName,Average,ProductComment.CurrSocer  ";
            // A size of 0 drops the TOP clause and returns every matching comment; any other
            // value, say 5, renders "SELECT  top(@size)" and keeps the first 5 rows in the order
            // set below.
            if (size != 0)
            {
                strSql.AppendFormat(strFormat, " top(@size) ");
            }
            else
            {
                strSql.AppendFormat(strFormat, "");
            }

            strSql.Append("FROM  ProductComment ");

            strFormat = "where ProductId=@productID and CommentState>1 {0}";
            // Type 0 adds ReplyID=0 to keep only top-level comments; any other value adds no
            // filter, so comments and replies are both returned.
            if (type == 0)
            {
                strSql.AppendFormat(strFormat, " and ReplyID=0");
            }
            else
            {
                strSql.AppendFormat(strFormat, "");
            }

            // Higher CommentState comes first, and within one state the newest comment leads.
            strSql.Append("order by CommentState desc , CommentDate desc ");
            SqlParameter[] parameters = {
                                             new SqlParameter("@productID",SqlDbType.Int,4),
                                             new SqlParameter("@size",SqlDbType.Int,4)
                                         };
            parameters[0].Value = productID;
            // @size is always bound, even when the TOP clause was left out and the query does not
            // use it.
            parameters[1].Value = size;
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductComment>(strSql.ToString(), CommandType.Text, parameters);
        }
        #endregion

        #region 获取每个大类商品点评的某一页
        /// <summary>
        /// Returns the comments pinned in PCommentShow for one category and showcase page, ordered
        /// by that table's OrderID, with product name and description, average, comment count and
        /// the Size80 flag.
        /// </summary>
        public virtual DataTable GetProductComment(int categoryID, int showPage)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select pc.CommentID,Pc.ProductID,RankRate,CommentTitle,CommentContent,ps.OrderID,CommentState,Average,isnull(Size80,'false') Size80,commentTotal,p.ProductName,p.ProductDesc ");
            // The inner joins drop showcase entries that have no matching comment or product row.
            strSql.Append("from dbo.PCommentShow ps inner join dbo.ProductComment pc on ps.CommentID=pc.CommentID ");
            // The derived table keeps only pictures with orderID=1, and because it is a left join
            // it does not drop comments whose product has no such picture.
            strSql.Append("     left join (select * from Productpicture where orderID=1) pp on pc.ProductID=pp.ProductID ");
            strSql.Append("     inner join product p on pc.productID=p.ProductID ");
            // commentTotal counts all of a product's comments whatever their CommentState, so it
            // can exceed the number that the filtered reads above return.
            strSql.Append("     inner join (select ProductID,count(ProductID) as commentTotal from ProductComment group by ProductID) pt on p.ProductID=pt.ProductID ");
            strSql.Append("where ps.InCategoryID=@categoryID and ps.ShowPage=@showPage ");
            strSql.Append("order by ps.OrderID");
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strSql.ToString(), CommandType.Text, new SqlParameter("@categoryID", categoryID), new SqlParameter("@showPage", showPage)).Tables[0];
        }
        #endregion
    }
}
