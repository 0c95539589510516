/*
 * Runs read-only queries for category lists, category navigation entries, recommended images and
 * recommended brands. Each method builds its SQL text, binds its arguments as SqlParameters
 * instead of splicing them into the text, and runs it through a new SqlGateway instance from
 * CreateInstance. Results come back either as typed lists through Select<T> or as the first
 * DataTable of SelectDataSet. No state is kept between calls, and every method is virtual so a
 * subclass can replace it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using Dalravik.DB.Entity;
using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;

namespace Dalravik.DB.Service
{
    public class GlobalService:ServiceBase
    {
        public virtual EntityCollection<Category> GetCategorys()
        {
            // Only categories flagged IsShow=1 are returned, ordered by OrderID.
            string sqlCommand = "select * from Category where IsShow=1 order by OrderID";

            return SqlGateway.SqlGateway.CreateInstance().Select<Category>(sqlCommand, CommandType.Text);
        }

        /// <summary>
        /// A zero argument disables its filter in the WHERE clause. For example, (3, 0) returns
        /// channel 3's entries for every page, and (0, 0) returns all entries.
        /// </summary>
        public virtual IList<CategoryNavig> GetNavigList(int channelID,int showPage)
        {
            StringBuilder strBuilder = new StringBuilder();

            SqlParameter[] parCollection = new SqlParameter[]
            {
                new SqlParameter("@channelID",SqlDbType.Int,4),
                new SqlParameter("@showPage",SqlDbType.Int,4)
            };

            parCollection[0].Value = channelID;
            parCollection[1].Value = showPage;

            strBuilder.Append("select  NavigID, NavigContent, cn.CategoryID, cn.OrderID, ShowPage, NavigType,CategoryName,PageName ");
            strBuilder.Append("from dbo.CategoryNavig as cn inner join dbo.Category as c on cn.CategoryID=c.CategoryID ");
            // Both joins are inner joins, so a navigation entry whose CategoryID or ShowPage has
            // no matching Category or RecommendPage row is dropped from the result.
            strBuilder.Append("inner join dbo.RecommendPage as rp on cn.ShowPage=rp.PageID ");
            strBuilder.Append("where (cn.ChannelID=@channelID or @channelID=0) and (ShowPage=@showPage or @showPage=0) ");
            strBuilder.Append("order by cn.OrderID , cn.CategoryID ,NavigID ");

            return SqlGateway.SqlGateway.CreateInstance().Select<CategoryNavig>(strBuilder.ToString(), CommandType.Text, parCollection);
        }

        /// <summary>
        /// Same query as GetNavigList, with an extra NavigType filter. That filter has no zero
        /// wildcard: navigType 0 matches only rows whose NavigType is 0.
        /// </summary>
        public virtual DataTable GetNavigTable(int channelID, int showPage, int navigType)
        {
            StringBuilder strBuilder = new StringBuilder();

            SqlParameter[] parCollection = new SqlParameter[]
            {
                new SqlParameter("@channelID",SqlDbType.Int,4),
                new SqlParameter("@showPage",SqlDbType.Int,4),
                new SqlParameter("@navigType",SqlDbType.Int,4)
            };

            parCollection[0].Value = channelID;
            parCollection[1].Value = showPage;
            parCollection[2].Value = navigType;

            strBuilder.Append("select  NavigID, NavigContent, cn.CategoryID, cn.OrderID, ShowPage, NavigType,CategoryName,PageName ");
            strBuilder.Append("from dbo.CategoryNavig as cn inner join dbo.Category as c on cn.CategoryID=c.CategoryID ");
            strBuilder.Append("inner join dbo.RecommendPage as rp on cn.ShowPage=rp.PageID ");
            strBuilder.Append("where (cn.ChannelID=@channelID or @channelID=0) and (ShowPage=@showPage or @showPage=0) and (NavigType=@navigType) ");
            strBuilder.Append("order by cn.OrderID , cn.CategoryID ,NavigID ");

            // Only the first table of the returned DataSet is used, since the batch holds a single
            // SELECT.
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strBuilder.ToString(), CommandType.Text, parCollection).Tables[0];
        }

        public virtual DataTable GetCategoryADImg(int pageID, int categoryID,int type, int size)
        {
            StringBuilder strBuilder = new StringBuilder();

            SqlParameter[] parCollection = new SqlParameter[]
            {
                new SqlParameter("@pageID",SqlDbType.Int,4),
                new SqlParameter("@categoryID",SqlDbType.Int,4),
                new SqlParameter("@type",SqlDbType.Int,4),
                new SqlParameter("@size",SqlDbType.Int,4)
            };

            parCollection[0].Value = pageID;
            parCollection[1].Value = categoryID;
            parCollection[2].Value = type;
            parCollection[3].Value = size;

            // TOP(@size) caps the rows after ordering by RankRate ascending. With size 5, the five
            // lowest RankRate images for the page, category and type come back.
            strBuilder.Append("select top(@size) * ");
            strBuilder.Append("from dbo.RecommendImages ");
            strBuilder.Append("where ImgPage=@pageID and CategoryID=@categoryID and [Type]=@type ");
            strBuilder.Append("order by RankRate ");

            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strBuilder.ToString(), CommandType.Text, parCollection).Tables[0];
        }


        /// <summary>
        /// This overload has no size, category or type filter and returns every image for the page
        /// as typed RecommendImages, ordered by RankRate.
        /// </summary>
        public virtual IList<RecommendImages> GetCategoryADImg(int pageID)
        {
            StringBuilder strBuilder = new StringBuilder();

            SqlParameter[] parCollection = new SqlParameter[]
            {
                new SqlParameter("@pageID",SqlDbType.Int,4)
            };

            parCollection[0].Value = pageID;

            strBuilder.Append("select * ");
            strBuilder.Append("from dbo.RecommendImages ");
            strBuilder.Append("where ImgPage=@pageID ");
            strBuilder.Append("order by RankRate ");

            return  SqlGateway.SqlGateway.CreateInstance().Select<RecommendImages>(strBuilder.ToString(), CommandType.Text, parCollection);
        }


        #region 推荐品牌
        public virtual DataTable GetReCommendBrandList(int categoryID, int size)
        {
            StringBuilder strBuilder = new StringBuilder();

            // Returns at most size brands recommended for the category, joined to Brand for the
            // name and description and ordered by the recommendation's OrderID.
            strBuilder.Append("select top(@size) rb.BrandID,BrandName, Description ");
            strBuilder.Append("from dbo.Brand b inner join dbo.ReCommendBrand rb ");
            strBuilder.Append("     on b.BrandID=rb.BrandID ");
            strBuilder.Append("where CategoryID=@CategoryID ");

            strBuilder.Append("order by rb.OrderID ");

            // These parameters use the value constructor, so their SQL types are inferred from the
            // int arguments. The array is built after the SQL text, which is fine because
            // parameters bind by name.
            SqlParameter[] parCollection = new SqlParameter[] 
            {
                new SqlParameter("@CategoryID",categoryID),
                new SqlParameter("@size",size)
            };

            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strBuilder.ToString(), CommandType.Text, parCollection).Tables[0];
        }
        #endregion
    }
}
