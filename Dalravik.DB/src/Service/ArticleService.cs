/*
 * Reads articles, information items, friend links and promotion and panic-buy listings. Each
 * method builds a literal SQL batch and hands it, with its parameters, to a new SqlGateway
 * instance. It returns typed lists through Select<T> or raw tables through SelectDataSet. Several
 * batches hold more than one statement, so the tables in a returned DataSet follow statement order
 * and callers index them by position. Activity windows are tested against the database clock,
 * GETDATE().
 */
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;

using Dalravik.DB.SqlGateway;
using Dalravik.DB.Entity;

namespace Dalravik.DB.Service
{
    public class ArticleService : ServiceBase
    {
        /// <summary>
        /// 获取文章列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<Article> GetArticleList()
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("select * from Article order by ArticleID desc ");
            return SqlGateway.SqlGateway.CreateInstance().Select<Article>(sbSql.ToString(), System.Data.CommandType.Text, new SqlParameter[] { });
        }
        /// <summary>
        /// 获取文章列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<Article> GetArticleList(int categoryID)
        {
            StringBuilder sbSql = new StringBuilder();
            // Returns only IndexShow=1 rows of the category, sorted by OrderID ascending, with
            // ties broken by the newest ArticleID.
            sbSql.Append("select * from Article where CategoryID=@categoryID and IndexShow=1 order by OrderID, ArticleID desc ");
            return SqlGateway.SqlGateway.CreateInstance().Select<Article>(sbSql.ToString(), System.Data.CommandType.Text,
                new SqlParameter[] { new SqlParameter("@categoryID", categoryID) });
        }

        /// <summary>
        /// 获取信息列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<Information> GetInformationList()
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("select * from Information order by OrderID ");
            return SqlGateway.SqlGateway.CreateInstance().Select<Information>(sbSql.ToString(), System.Data.CommandType.Text, new SqlParameter[] { });
        }

        public virtual DataSet GetPromotionDetail(int pID)
        {
            StringBuilder sbSQL = new StringBuilder();
            // Tables[0] holds the page row when Disable=1 and the current time lies strictly
            // between StartTime and EndTime; otherwise it is an empty table.
            sbSQL.Append("select * from dbo.PromotionPage where PromotionPageID=@pID and Disable=1 and StartTime<GetDate() and EndTime >GetDate() ");
            // The product query runs only when the same check passes, so an inactive page gives a
            // DataSet with a single table and callers must check that Tables[1] exists.
            sbSQL.Append("if(exists(select * from dbo.PromotionPage where PromotionPageID=@pID and Disable=1 and StartTime<GetDate() and EndTime >GetDate())) ");
            sbSQL.Append("begin ");
            // Group fields are renamed to listing names: the group order becomes BrandID, the
            // group ID becomes CategoryID and the group title becomes CategoryName. SalePrice
            // takes the promotion price when it is above zero, so 80 against a normal 100 gives
            // 80; otherwise it takes the normal price.
            sbSQL.Append("select pv.ProductID, pv.ProductName, pv.ProductDesc, pv.ProductSpec, pv.KeyWord, ProductOrderID as ListOrderID, PromotionPageGroupOrder as BrandID, ppp.PromotionPageGroupID as CategoryID, pv.MarketPrice, pv.IsGift, pv.CanVIP,PromotionPageGroupTitle as CategoryName, pv.BrandName, pv.SaleType,case when pv.salepromotionprice >0 then pv.salepromotionprice else pv.SalePrice end as SalePrice, pv.salepromotionprice,inverntory, Size40, Size80, Size125,Size220, pv.UnitWeight, pv.UnitDesc, AverageRank,CommentTotal ");
            sbSQL.Append("from dbo.ProductWebView pv ");
            sbSQL.Append("inner join dbo.PromotionPageProduct ppp on ppp.ProductID=pv.ProductID ");
            sbSQL.Append("inner join dbo.PromotionPageGroup ppg on ppp.PromotionPageGroupID=ppg.PromotionPageGroupID ");
            sbSQL.Append("where PromotionPageID=@pID ");
            sbSQL.Append("end ");

            SqlParameter[] paraList = new SqlParameter[] { 
                new SqlParameter("@pID",pID)
            };

            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sbSQL.ToString(), System.Data.CommandType.Text, paraList);
        }

        public static DataTable GetPromotionPageDetail(int promotionPageId)
        {
            SqlParameter[] paramList = new SqlParameter[] { new SqlParameter("@PromotionPageID", System.Data.SqlDbType.Int) };
            paramList[0].Value = promotionPageId;

            string sql = "SELECT * FROM dbo.PromotionPage WHERE PromotionPageID = @PromotionPageID AND Disable = 1 AND StartTime < GETDATE() AND EndTime > GETDATE()";
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql, System.Data.CommandType.Text, paramList).Tables[0];
        }

        public virtual DataTable GetPromotionDetail()
        {
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.Append("declare @startTime datetime ");
            sbSQL.Append("declare @endTime datetime ");
            // Stores the window of the earliest-starting promotion with status 1 and BuyNumType 2
            // that has not yet ended. This assignment returns no result set, so Tables[0] is the
            // product list. With no match, both variables stay NULL and no products are returned.
            sbSQL.Append(" select top(1)@startTime=StartTime,@endTime=EndTime from SalePromotion sp inner join SalePromotionExtend spe on sp.SalePromotionID=spe.SalePromotionID  where BuyNumType=2 and PromotionStatus=1 and EndTime>GETDATE() order by StartTime ");
            // AllowTotalNum is what remains: the extension's AllowTotalNum minus the units ordered
            // in the window, so 100 allowed with 30 ordered gives 70.
            sbSQL.Append(" select sp.StartTime,sp.EndTime,spe.AllowTotalNum-ISNULL(od.Quantity,0) as AllowTotalNum,spe.PanicbuyGroup,sp.AllowQuantity,sp.BuyNumType,sp.SalePromotionPrice,pv.ProductID, pv.ProductName, pv.ProductDesc, pv.ProductSpec, pv.KeyWord, spe.sort as ListOrderID, BrandID,  CategoryID, pv.MarketPrice, pv.IsGift, pv.CanVIP,CategoryName, pv.BrandName, pv.SaleType, case when pv.salepromotionprice >0 then pv.salepromotionprice else pv.SalePrice end as SalePrice, inverntory,Size220,Size125 ");
            sbSQL.Append(" from dbo.ProductWebView pv ");
            sbSQL.Append(" inner join SalePromotion sp on pv.ProductID=sp.ProductID and sp.PromotionStatus=1 and sp.BuyNumType=2 ");
            sbSQL.Append(" inner join SalePromotionExtend spe on sp.SalePromotionID=spe.SalePromotionID ");
            // Sums units per product from orders placed between @startTime and @endTime inclusive
            // with OrderStatus below 9; products without such orders count as 0.
            sbSQL.Append(" left join ( select isnull(SUM(od.Quantity),0) as Quantity,od.ProductID from OrderDetail od inner join Orders o on od.OrderID=o.OrderID where o.OrderTime>=@startTime and o.OrderTime<= @endTime and o.OrderStatus<9 group by od.ProductID) od on od.ProductID=pv.ProductID ");
            // Keeps promotions that start exactly at @startTime or on the next calendar day. Style
            // 20 cut to 10 characters compares only yyyy-mm-dd, so a window starting on the 5th
            // also takes promotions starting at any time on the 6th.
            sbSQL.Append(" where sp.EndTime>sp.StartTime and (sp.StartTime=@startTime or convert(varchar(10),sp.StartTime,20)=convert(varchar(10),DATEADD(day,1,@startTime),20)) ");
            sbSQL.Append(" order by sp.StartTime ");
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sbSQL.ToString(), CommandType.Text, new SqlParameter[] { }).Tables[0];
        }

        /// <summary>
        /// 获取友情链接列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<FriendLink> GetFriendLinkList()
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("select * from FriendLink Order by OrderID ");
            return SqlGateway.SqlGateway.CreateInstance().Select<FriendLink>(sbSql.ToString(), System.Data.CommandType.Text, new SqlParameter[] { });
        }

        /// <summary>
        /// 获取抢购用取的活动ID，活动信息和组信息
        /// </summary>
        /// <param name="HalfType">抢购类型</param>
        /// <returns></returns>
        public virtual DataSet GetHalfProduct(int HalfType)
        {
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.Append("declare @result int ");
            // Picks the earliest enabled panic buy of this type that has not ended and starts
            // within @time hours. With PanicbuyTime 2, one starting in 90 minutes qualifies and
            // one starting in 3 hours does not. With no match, @result is NULL and every result
            // set comes back empty.
            sbSQL.Append("select top(1) @result=PanicbuyID from SalePanicBuy where StartDate<=Dateadd(HH,@time,GetDate()) and EndDate>=GETDATE() \r\nand [State]=1 and PanicbuyType=@type order by StartDate ");
            // Result order is Tables[0] for the panic buy, Tables[1] for its groups sorted by
            // Sort, and Tables[2] for its products.
            sbSQL.Append("select spb.* from SalePanicBuy spb where spb.PanicbuyID=@result ");
            sbSQL.Append("select spg.* from SalePanicBuyGroup spg where spg.PanicbuyID=@result order by Sort ");
            // TotalQuantity is what remains after subtracting the PromotionQuantity taken in
            // orders with status below 9, e.g. 50 minus 12 gives 38.
            sbSQL.Append("select pv.ProductID, pv.ProductName, pv.ProductDesc, pv.ProductSpec, pv.KeyWord, spd.Sort as 'ListOrderID', spd.PanicbuyID, spd.GroupID , \r\npv.MarketPrice, pv.IsGift, pv.CanVIP,pv.CategoryName, pv.BrandName, pv.SaleType, pv.SalePrice, \r\nsp.SalePromotionPrice,inverntory, Size40, Size80, Size125,Size220, pv.UnitWeight, pv.UnitDesc, \r\nAverageRank,CommentTotal,sp.AllowQuantity,sp.TotalQuantity - isnull(Quantity,0) as 'TotalQuantity' ");
            sbSQL.Append("from SalePanicBuyDetail spd ");
            sbSQL.Append("\tinner join SalePromotion sp on sp.SalePromotionID=spd.SalePromotionID and spd.PanicbuyID=@result ");
            sbSQL.Append("\tinner join ProductWebView pv on sp.ProductID=pv.ProductID ");
            // Counts only PromotionType 2 rows, matched to the detail row by SalePromotionID,
            // across all such orders with no date limit.
            sbSQL.Append("  left join (select isnull(SUM(op.PromotionQuantity),0) as Quantity,op.PromotionID from Orders o \r\ninner join OrderPromotion op on o.OrderID=op.OrderID \r\nand o.OrderStatus<9 and op.PromotionType=2 group by op.PromotionID) od on od.PromotionID=spd.SalePromotionID ");
            sbSQL.Append("where sp.PromotionStatus=1 ");
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sbSQL.ToString(), System.Data.CommandType.Text, new SqlParameter[] { 
                new SqlParameter("@time", int.Parse(System.Configuration.ConfigurationManager.AppSettings["PanicbuyTime"])),
                new SqlParameter("@type", HalfType)
            });
        }
    }
}
