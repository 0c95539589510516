/*
 * Reads and updates the shop's product data in SQL Server: single products, prices and promotions,
 * inventory, gifts and free shipping, list and ranking pages, and order-line review flags. The
 * public methods build parameterized SQL text, often from the shared column and filter fragments
 * declared at the top. They hand that text to a fresh gateway instance from
 * SqlGateway.CreateInstance, which maps the result to entities, dictionaries, scalars or DataSets.
 * Some list methods load the whole result and cut one page in memory through GetPage. The two
 * search methods get their WHERE clause and share one parameter list through SearchWhere.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Dalravik.DB.Entity;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Service
{
    /// <summary>
    /// 产品服务类
    /// </summary>
    public class ProductService : ServiceBase
    {
        // The ProductListItem columns of ProductWebView; a positive promotion price replaces SalePrice.
        private const string ListColumns = "pv.ProductID, pv.ProductName, pv.ProductDesc, pv.ProductSpec, pv.KeyWord, pv.ListOrderID, pv.BrandID, pv.CategoryID, pv.MarketPrice, pv.IsGift, pv.CanVIP,pv.CategoryName, pv.BrandName, pv.SaleType, case when pv.salepromotionprice >0 then pv.salepromotionprice else pv.SalePrice end as SalePrice, pv.salepromotionprice,pv.inverntory, pv.Size40, pv.Size80, pv.Size125,pv.Size220, pv.UnitWeight, pv.UnitDesc, pv.AverageRank,pv.CommentTotal ";
        // A category together with its direct sub-categories.
        private const string CategoryFilter = "(pv.CategoryID=@categoryID or pv.CategoryID in (select CategoryID from dbo.Category where ParentID=@categoryID)) ";
        // Quantity sold per product in orders with status under 9.
        private const string SaleQuantity = "(select od.ProductID,sum(od.Quantity) as SaleQuantity from dbo.OrderDetail od inner join dbo.Orders o on od.OrderID=o.OrderID where o.OrderStatus<9 group by od.ProductID) s ";
        /// <summary>
        /// Live-promotion test that expects dbo.SalePromotion aliased as sp. Both time bounds are
        /// strict against the server clock, so a promotion starting exactly now is not yet live.
        /// Like the other fragments it ends in a space, so the next clause can be concatenated
        /// directly after it.
        /// </summary>
        private const string LivePromotion = "sp.PromotionStatus=1 and sp.StartTime<GETDATE() and sp.EndTime>GETDATE() ";

        #region 单个产品
        /// <summary>
        /// 获取指定的产品信息
        /// </summary>
        public virtual ProductListItem GetProduct(int productID)
        {
            // Uses the shared ListColumns, so SalePrice here is already the promotion price
            // whenever one is positive.
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<ProductListItem>("select " + ListColumns + "from dbo.ProductWebView pv where pv.ProductID=@productID ", CommandType.Text, new SqlParameter("@productID", productID));
        }

        /// <summary>
        /// 获取充值产品
        /// </summary>
        public virtual ProductListItem GetRechargeProduct(int productID)
        {
            // Recharge products are ordinary ProductWebView rows; null when the id is unknown.
            return GetProduct(productID);
        }

        /// <summary>
        /// 列出特定的产品组,ProductsView为 k:productID,v:数量
        /// </summary>
        public virtual ProductGroup GetProductGroup(int groupID)
        {
            ProductGroup group = SqlGateway.SqlGateway.CreateInstance().SelectSingle<ProductGroup>("select * from dbo.ProductGroup where ProductGroupID=@groupID ", CommandType.Text, new SqlParameter("@groupID", groupID));
            // The detail query runs only when the group row exists. ProductsView maps each
            // ProductID to its ProductQuantity from ProductGroupDetail.
            if (group != null)
                group.ProductsView = SqlGateway.SqlGateway.CreateInstance().SelectScalar<int, int>("select ProductID,ProductQuantity from dbo.ProductGroupDetail where ProductGroupID=@groupID ", CommandType.Text, "ProductID", "ProductQuantity", new SqlParameter("@groupID", groupID));
            return group;
        }

        /// <summary>
        /// 获取上架产品
        /// </summary>
        public virtual Product GetSaleProduct(int productID)
        {
            // Plain lookup without the group-buy condition.
            return GetSaleProduct(productID, false);
        }

        /// <summary>
        /// 获取上架产品
        /// </summary>
        /// <param name="isGroup">是否必须在进行中的团购内</param>
        public virtual Product GetSaleProduct(int productID, bool isGroup)
        {
            StringBuilder sql = new StringBuilder();
            // AllowSale=1 limits this to products on sale, unlike GetGiftProduct.
            sql.Append("select * from dbo.Product where ProductID=@productID and AllowSale=1 ");
            // A group-buy page needs an approved group buy running now (as GroupBuyService.GetIsGroupBuy).
            if (isGroup)
                sql.Append("and exists(select GroupID from dbo.GroupBuy where ProductID=@productID and GroupState=2 and StartDate<GETDATE() and EndDate>GETDATE()) ");
            // One @productID parameter is bound but used by both the outer query and the group-buy
            // subquery.
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<Product>(sql.ToString(), CommandType.Text, new SqlParameter("@productID", productID));
        }

        /// <summary>
        /// 获取赠品(不要求上架)
        /// </summary>
        public virtual Product GetGiftProduct(int giftProductID)
        {
            // No AllowSale test, so a gift loads even when it is not on sale itself.
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<Product>("select * from dbo.Product where ProductID=@productID ", CommandType.Text, new SqlParameter("@productID", giftProductID));
        }

        /// <summary>
        /// 获取产品图片,主图在前
        /// </summary>
        public virtual IList<ProductPicture> GetProductPicture(int productID)
        {
            // Order comes from OrderID alone; pictures sharing an OrderID come back in no fixed
            // order.
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductPicture>("select * from dbo.ProductPicture where ProductID=@productID order by OrderID ", CommandType.Text, new SqlParameter("@productID", productID));
        }

        /// <summary>
        /// 获取供应方式列表
        /// </summary>
        public virtual IList<ProviderType> GetProviderType()
        {
            return SqlGateway.SqlGateway.CreateInstance().Select<ProviderType>("select * from dbo.ProviderType ", CommandType.Text);
        }

        /// <summary>
        /// 获取产品详情:产品列表信息,产品,图片
        /// </summary>
        public virtual DataSet GetProductDetail(int productID)
        {
            StringBuilder sql = new StringBuilder();
            // Three statements run in one batch and fill the DataSet's tables in append order:
            // table 0 is the list item, table 1 the Product row, table 2 the pictures. Reordering
            // these appends changes which table is which.
            sql.Append("select " + ListColumns + "from dbo.ProductWebView pv where pv.ProductID=@productID ");
            sql.Append("select * from dbo.Product where ProductID=@productID ");
            sql.Append("select * from dbo.ProductPicture where ProductID=@productID order by OrderID ");
            // The single @productID parameter serves all three statements.
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text, new SqlParameter("@productID", productID));
        }
        #endregion

        #region 价格,促销,库存
        /// <summary>
        /// 获取产品销售价,没有为0
        /// </summary>
        public virtual decimal GetProductPrice(int productID)
        {
            // The CASE from ListColumns is not applied here; the value is ProductBaseView's own
            // SalePrice column.
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<decimal>("select SalePrice from dbo.ProductBaseView where ProductID=@productID ", CommandType.Text, new SqlParameter("@productID", productID));
        }

        /// <summary>
        /// 获取进行中的促销价,没有为0
        /// </summary>
        public virtual decimal GetPromotionPrice(int productID)
        {
            // When several live promotions overlap, the lowest price wins, matching the cheapest
            // row GetSalePromotion picks.
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<decimal>("select min(SalePromotionPrice) from dbo.SalePromotion sp where sp.ProductID=@productID and " + LivePromotion, CommandType.Text, new SqlParameter("@productID", productID));
        }

        /// <summary>
        /// 获取进行中的促销
        /// </summary>
        public virtual SalePromotion GetSalePromotion(int productID)
        {
            StringBuilder sql = new StringBuilder();
            // isnull gives PanicbuyGroup 0 when the left join finds no SalePromotionExtend row for
            // the promotion.
            sql.Append("select top(1) sp.SalePromotionID,sp.SalePromotionPrice,sp.AllowQuantity,sp.BuyNumType,isnull(spe.PanicbuyGroup,0) as PanicbuyGroup ");
            sql.Append("from dbo.SalePromotion sp left join dbo.SalePromotionExtend spe on sp.SalePromotionID=spe.SalePromotionID ");
            // top(1) with this ordering picks the cheapest live promotion; when two promotions
            // share that price, which one is returned is not fixed.
            sql.Append("where sp.ProductID=@productID and " + LivePromotion + "order by sp.SalePromotionPrice ");
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<SalePromotion>(sql.ToString(), CommandType.Text, new SqlParameter("@productID", productID));
        }

        /// <summary>
        /// 获取进行中团购的价格阶梯 k:团购价,v:允许购买数量
        /// </summary>
        public virtual Dictionary<decimal, int> GetGroupBuyPriceNum(int productID)
        {
            StringBuilder sql = new StringBuilder();
            // Grouping by BuyPrice makes each price a single dictionary key, keeping the largest
            // AllowQuantity. Example: tiers (59, 10) and (59, 20) give one entry 59 → 20.
            sql.Append("select gt.BuyPrice,max(gt.AllowQuantity) as AllowQuantity from dbo.GroupBuyTier gt inner join dbo.GroupBuy gb on gt.GroupID=gb.GroupID ");
            // GroupState=2 with strict date bounds is the same running-group-buy test
            // GetSaleProduct applies.
            sql.Append("where gb.ProductID=@productID and gb.GroupState=2 and gb.StartDate<GETDATE() and gb.EndDate>GETDATE() group by gt.BuyPrice ");
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<decimal, int>(sql.ToString(), CommandType.Text, "BuyPrice", "AllowQuantity", new SqlParameter("@productID", productID));
        }

        /// <summary>
        /// 获取库存 k:productID,v:各仓库存合计
        /// </summary>
        public virtual Dictionary<int, int> GetInventory()
        {
            // Quantities are summed over all warehouses, so 5 in one and 3 in another maps to 8.
            // Products without Inventory rows are absent from the dictionary.
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<int, int>("select ProductID,sum(Inventory) as Inventory from dbo.Inventory group by ProductID ", CommandType.Text, "ProductID", "Inventory");
        }

        /// <summary>
        /// 获取促销允许限购购买数量
        /// </summary>
        /// <param name="buyNumType">购买类型</param>
        /// <returns>k:productID,v:quantity</returns>
        public virtual Dictionary<int, int> GetPromotionBuyNum(int buyNumType)
        {
            // Among a product's live promotions of this BuyNumType, the largest AllowQuantity is
            // kept.
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<int, int>("select ProductID,max(AllowQuantity) as AllowQuantity from dbo.SalePromotion sp where BuyNumType=@buyNumType and " + LivePromotion + "group by ProductID ", CommandType.Text, "ProductID", "AllowQuantity", new SqlParameter("@buyNumType", buyNumType));
        }

        /// <summary>
        /// 获取用户抢购清单 k:productID,v:进行中的抢购已买数量
        /// </summary>
        public virtual Dictionary<int, int> GetUserPanicbuy(int userID)
        {
            StringBuilder sql = new StringBuilder();
            // Only orders with status below 9 and order promotions of type 2 count. The
            // live-promotion test on sp drops purchases made under promotions that have since
            // ended.
            sql.Append("select sp.ProductID,sum(op.PromotionQuantity) as Quantity from dbo.Orders o inner join dbo.OrderPromotion op on o.OrderID=op.OrderID and o.OrderStatus<9 and op.PromotionType=2 ");
            sql.Append("inner join dbo.SalePromotion sp on op.PromotionID=sp.SalePromotionID where o.OrderUser=@userID and " + LivePromotion + "group by sp.ProductID ");
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<int, int>(sql.ToString(), CommandType.Text, "ProductID", "Quantity", new SqlParameter("@userID", userID));
        }

        /// <summary>
        /// 获取活动限购数清单 k:productID,v:活动剩余可购数量
        /// </summary>
        public virtual Dictionary<int, int> GetProductAllowNum()
        {
            StringBuilder sql = new StringBuilder();
            // For each live promotion with an extend row, the remaining amount is AllowTotalNum
            // minus the quantity already ordered, counting 0 when nothing was ordered. Each
            // product keeps the smallest remaining amount. Example: promotion A has 100 with 30
            // sold, leaving 70; promotion B has 50 with 45 sold, leaving 5; so the product maps to
            // 5.
            sql.Append("select sp.ProductID,min(spe.AllowTotalNum-isnull(od.Quantity,0)) as AllowNum from dbo.SalePromotion sp inner join dbo.SalePromotionExtend spe on sp.SalePromotionID=spe.SalePromotionID ");
            // Sales are summed per promotion inside the derived table before the join, so each
            // promotion row meets at most one total.
            sql.Append("left join (select sum(op.PromotionQuantity) as Quantity,op.PromotionID from dbo.Orders o inner join dbo.OrderPromotion op on o.OrderID=op.OrderID and o.OrderStatus<9 and op.PromotionType=2 group by op.PromotionID) od on od.PromotionID=sp.SalePromotionID ");
            sql.Append("where " + LivePromotion + "group by sp.ProductID ");
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<int, int>(sql.ToString(), CommandType.Text, "ProductID", "AllowNum");
        }

        /// <summary>
        /// 过滤常州保税产品:返回在指定仓库的产品
        /// </summary>
        public virtual int[] GetProdcutWareHouse(int[] productIDs, int wareHouseID)
        {
            // The ids are joined into one comma-separated string and split back by dbo.F_split, so
            // the whole array travels as a single parameter. distinct collapses repeats, and the
            // result order is not fixed.
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<int>("select distinct ProductID from dbo.Inventory where WareHouse=@wareHouseID and ProductID in (select ID from dbo.F_split(@productIDs,',')) ", CommandType.Text,
                new SqlParameter("@wareHouseID", wareHouseID), new SqlParameter("@productIDs", string.Join(",", productIDs))).ToArray();
        }

        /// <summary>
        /// 获取建行特价 k:productID,v:价格
        /// </summary>
        public virtual Dictionary<int, decimal> GetCCBSalePrice()
        {
            // Several ccbSalePrice rows for one product collapse to the lowest price.
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<int, decimal>("select ProductID,min(SalePrice) as SalePrice from dbo.ccbSalePrice group by ProductID ", CommandType.Text, "ProductID", "SalePrice");
        }

        /// <summary>
        /// 获取促销活动价 k:productID,v:活动价(活动页进行中)
        /// </summary>
        public static Dictionary<int, decimal> GetPromotionPageExtendPrice(int promotionPageId)
        {
            // Static, unlike the other members, so it is called on the type and cannot be
            // overridden.
            StringBuilder sql = new StringBuilder();
            sql.Append("select ppp.ProductID,min(ppp.ExtendPrice) as ExtendPrice from dbo.PromotionPageProduct ppp inner join dbo.PromotionPageGroup ppg on ppp.PromotionPageGroupID=ppg.PromotionPageGroupID ");
            sql.Append("inner join dbo.PromotionPage pp on ppg.PromotionPageID=pp.PromotionPageID ");
            // Only a page with Disable=1 whose time window includes now counts, and products
            // without an ExtendPrice are left out. A product in several groups of the page gets
            // its lowest price.
            sql.Append("where pp.PromotionPageID=@PromotionPageID and pp.Disable=1 and pp.StartTime<GETDATE() and pp.EndTime>GETDATE() and ppp.ExtendPrice is not null group by ppp.ProductID ");
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<int, decimal>(sql.ToString(), CommandType.Text, "ProductID", "ExtendPrice", new SqlParameter("@PromotionPageID", promotionPageId));
        }

        /// <summary>
        /// 获取针对优惠券的商品列表
        /// </summary>
        public virtual int[] GetPromotionCodeProduct(int promotionPageID)
        {
            // No status or date test here, so products of a page outside its time window are still
            // returned, unlike GetPromotionPageExtendPrice.
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<int>("select distinct ppp.ProductID from dbo.PromotionPageProduct ppp inner join dbo.PromotionPageGroup ppg on ppp.PromotionPageGroupID=ppg.PromotionPageGroupID where ppg.PromotionPageID=@promotionPageID ", CommandType.Text,
                new SqlParameter("@promotionPageID", promotionPageID)).ToArray();
        }

        /// <summary>
        /// 获得产品重量:各产品UnitWeight之和
        /// </summary>
        /// <param name="productIDs">逗号分隔的产品ID</param>
        public virtual decimal GetScores(string productIDs)
        {
            // productIDs goes to F_split as one string. An id listed twice still adds its
            // UnitWeight once, since IN matches each Product row a single time.
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<decimal>("select sum(UnitWeight) from dbo.Product where ProductID in (select ID from dbo.F_split(@productIDs,',')) ", CommandType.Text, new SqlParameter("@productIDs", productIDs));
        }
        #endregion

        #region 赠品,免运费
        /// <summary>
        /// 列出产品满赠信息(审核通过的)
        /// </summary>
        public virtual IList<ProductGift> GetGiftList()
        {
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductGift>("select * from dbo.ProductGifts where GiftState=2 ", CommandType.Text);
        }

        /// <summary>
        /// 验证产品是否有指定地区免运费 k:productID,v:该地区的基础运费
        /// </summary>
        public virtual Dictionary<int, decimal> CheckFreeShippingProduct(int areaID)
        {
            // Only products with a ProductFreeShipping row for this area appear. The key's
            // presence is the test, and the value is that row's DeliverFee.
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<int, decimal>("select ProductID,DeliverFee from dbo.ProductFreeShipping where AreaID=@areaID ", CommandType.Text, "ProductID", "DeliverFee", new SqlParameter("@areaID", areaID));
        }

        /// <summary>
        /// 验证产品是否有指定地区免运费
        /// </summary>
        public virtual Dictionary<int, decimal> CheckFreeShippingProduct(string areaName)
        {
            // Resolves the name to an AreaID and reuses the id overload. top(1) without order by
            // means duplicate area names give no fixed choice.
            return CheckFreeShippingProduct(SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>("select top(1) AreaID from dbo.Areas where AreaName=@areaName ", CommandType.Text, new SqlParameter("@areaName", areaName)));
        }

        /// <summary>
        /// 获取产品免运费地区
        /// </summary>
        public virtual IList<Areas> GetFreeShippingArea(int productID)
        {
            // One Areas row per free-shipping entry of the product.
            return SqlGateway.SqlGateway.CreateInstance().Select<Areas>("select a.AreaID,a.AreaName,a.AreaLevel,a.ParentID,a.AreaDetail from dbo.Areas a inner join dbo.ProductFreeShipping fs on a.AreaID=fs.AreaID where fs.ProductID=@productID ", CommandType.Text, new SqlParameter("@productID", productID));
        }
        #endregion

        #region 产品列表
        /// <summary>
        /// 获取某类型下的产品信息(一页)
        /// </summary>
        /// <param name="total">产品总数</param>
        public virtual DataTable GetCategoryProductList(int categoryID, int pageID, int pageSize, out int total)
        {
            // The whole category, sub-categories included, is loaded and then cut in memory. That
            // is why total is the full row count rather than the page's.
            DataTable dt = SqlGateway.SqlGateway.CreateInstance().SelectDataSet("select " + ListColumns + "from dbo.ProductWebView pv where " + CategoryFilter + "order by pv.ListOrderID ", CommandType.Text, new SqlParameter("@categoryID", categoryID)).Tables[0];
            total = dt.Rows.Count;
            int pages;
            // The page count GetPage reports isn't needed here and is discarded.
            return GetPage(dt, pageID, pageSize, out pages);
        }

        /// <summary>
        /// 获取某类型的产品列表(含子分类)
        /// </summary>
        public virtual IList<ProductListItem> GetCategoryProductList(int categoryID)
        {
            // Same category and sub-category filter as the paged overload, returning every row.
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>("select " + ListColumns + "from dbo.ProductWebView pv where " + CategoryFilter + "order by pv.ListOrderID ", CommandType.Text, new SqlParameter("@categoryID", categoryID));
        }

        /// <summary>
        /// 获取所有上架商品
        /// </summary>
        public virtual DataTable GetAllProductInfo()
        {
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet("select " + ListColumns + "from dbo.ProductWebView pv order by pv.ProductID ", CommandType.Text).Tables[0];
        }

        /// <summary>
        /// 获取充值分类下的产品列表
        /// </summary>
        public virtual IList<ProductListItem> GetRechargeProductList(int categoryID)
        {
            // Exact CategoryID only, so sub-categories are not included, unlike
            // GetCategoryProductList.
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>("select " + ListColumns + "from dbo.ProductWebView pv where pv.CategoryID=@categoryID order by pv.ListOrderID ", CommandType.Text, new SqlParameter("@categoryID", categoryID));
        }

        /// <summary>
        /// 获取某栏目首页展示信息
        /// </summary>
        public virtual IList<ProductListItem> GetCategoryCommend(int categoryID, int showPage, int number, int commendType)
        {
            StringBuilder sql = new StringBuilder();
            // top(@number) takes its limit as a parameter. The inner join drops recommended
            // products that are not in ProductWebView, and rows follow CategoryCommend's OrderID.
            sql.Append("select top(@number) " + ListColumns + "from dbo.ProductWebView pv inner join dbo.CategoryCommend cc on cc.ProductID=pv.ProductID ");
            sql.Append("where cc.CategoryID=@categoryID and cc.ShowPage=@showPage and cc.CommendType=@commendType order by cc.OrderID ");
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>(sql.ToString(), CommandType.Text, new SqlParameter("@number", number),
                new SqlParameter("@categoryID", categoryID), new SqlParameter("@showPage", showPage), new SqlParameter("@commendType", commendType));
        }

        /// <summary>
        /// 获取首页分类推荐数据(ShowPage 1 为首页)
        /// </summary>
        public virtual IList<ProductListItem> GetIndexCategoryProduct()
        {
            // Filtering with IN keeps a product recommended in several places to one row. Rows
            // come grouped by category, then in list order.
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>("select " + ListColumns + "from dbo.ProductWebView pv where pv.ProductID in (select ProductID from dbo.CategoryCommend where ShowPage=1) order by pv.CategoryID,pv.ListOrderID ", CommandType.Text);
        }

        /// <summary>
        /// 获取页面显示分类下的产品,0为不限
        /// </summary>
        public virtual IList<ProductListItem> GetPageShowCategory(int pageID, int channelID)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select " + ListColumns + "from dbo.ProductWebView pv ");
            // Passing 0 for pageID or channelID makes that test true for every row, so (0, 0)
            // returns products of every CategoryNavig category.
            sql.Append("where pv.CategoryID in (select CategoryID from dbo.CategoryNavig where (ShowPage=@pageID or @pageID=0) and (ChannelID=@channelID or @channelID=0)) order by pv.CategoryID,pv.ListOrderID ");
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>(sql.ToString(), CommandType.Text, new SqlParameter("@pageID", pageID), new SqlParameter("@channelID", channelID));
        }

        /// <summary>
        /// 获取首页分类一级排行:按一级分类的销量名次(RankNo)
        /// </summary>
        public virtual DataTable GetIndexCategoryRank()
        {
            StringBuilder sql = new StringBuilder();
            // TopCategoryID is the category itself when its ParentID is 0, otherwise its parent,
            // so only one level is climbed. Example: category 12 with ParentID 3 is ranked under
            // 3.
            sql.Append("select * from (select case when c.ParentID=0 then c.CategoryID else c.ParentID end as TopCategoryID,pv.ProductID,pv.ProductName,pv.CategoryID,pv.CategoryName,pv.SalePrice,s.SaleQuantity,");
            // RankNo restarts at 1 in each top category, best seller first, with ProductID
            // breaking ties so the numbering is repeatable.
            sql.Append("row_number() over(partition by case when c.ParentID=0 then c.CategoryID else c.ParentID end order by s.SaleQuantity desc,pv.ProductID) as RankNo ");
            // The inner join to the sales subquery leaves out products never ordered with a status
            // below 9.
            sql.Append("from dbo.ProductWebView pv inner join dbo.Category c on pv.CategoryID=c.CategoryID inner join " + SaleQuantity + "on s.ProductID=pv.ProductID) r order by TopCategoryID,RankNo ");
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text).Tables[0];
        }

        /// <summary>
        /// 获取分类排行(销量)
        /// </summary>
        public virtual DataTable GetCategoryRank(int categoryID, int size)
        {
            StringBuilder sql = new StringBuilder();
            // Inner join, so only products with sales are ranked.
            sql.Append("select top(@size) pv.ProductID,pv.ProductName,pv.CategoryID,pv.CategoryName,pv.SalePrice,s.SaleQuantity from dbo.ProductWebView pv inner join " + SaleQuantity + "on s.ProductID=pv.ProductID ");
            // Sub-categories count through CategoryFilter, and equal quantities go to the lower
            // ProductID.
            sql.Append("where " + CategoryFilter + "order by s.SaleQuantity desc,pv.ProductID ");
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text, new SqlParameter("@size", size), new SqlParameter("@categoryID", categoryID)).Tables[0];
        }

        /// <summary>
        /// 获取【同类产品销售排行】
        /// </summary>
        public virtual IList<ProductListItem> GetSameCategoryProduct(int categoryID, int size, int productID)
        {
            StringBuilder sql = new StringBuilder();
            // The left join keeps unsold products; they rank as 0 after sold ones, ordered by
            // ListOrderID.
            sql.Append("select top(@size) " + ListColumns + "from dbo.ProductWebView pv left join " + SaleQuantity + "on s.ProductID=pv.ProductID ");
            // Exact category only, and the product currently being viewed is excluded from its own
            // list.
            sql.Append("where pv.CategoryID=@categoryID and pv.ProductID<>@productID order by isnull(s.SaleQuantity,0) desc,pv.ListOrderID ");
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>(sql.ToString(), CommandType.Text, new SqlParameter("@size", size),
                new SqlParameter("@categoryID", categoryID), new SqlParameter("@productID", productID));
        }

        /// <summary>
        /// 获取产品搜索列表:所有关键字须出现在名称或关键字中,分类/品牌为0不限
        /// </summary>
        public virtual IList<ProductListItem> GetSearchProduct(string[] keyWord, int size, int categoryID, int brandID)
        {
            // @size goes in first; SearchWhere appends the category, brand and keyword parameters
            // to the same list.
            List<SqlParameter> param = new List<SqlParameter> { new SqlParameter("@size", size) };
            string sql = "select top(@size) " + ListColumns + "from dbo.ProductWebView pv " + SearchWhere(keyWord, categoryID, brandID, param) + "order by pv.ListOrderID ";
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>(sql, CommandType.Text, param.ToArray());
        }

        /// <summary>
        /// 获取左导航的分类信息:搜索结果每个分类一行
        /// </summary>
        public virtual IList<ProductListItem> GetSearchLeftCategory(string[] keyWord, int size, int categoryID, int brandID)
        {
            List<SqlParameter> param = new List<SqlParameter> { new SqlParameter("@size", size) };
            // The subquery keeps the smallest ProductID of each matching category, so each
            // category appears once, represented by that product. @size then limits the number of
            // categories. The inner pv alias shadows the outer one, so SearchWhere's filters apply
            // inside the subquery.
            string sql = "select top(@size) " + ListColumns + "from dbo.ProductWebView pv where pv.ProductID in (select min(pv.ProductID) from dbo.ProductWebView pv " + SearchWhere(keyWord, categoryID, brandID, param) + "group by pv.CategoryID) order by pv.CategoryID ";
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>(sql, CommandType.Text, param.ToArray());
        }

        /// <summary>
        /// 获取【最近浏览产品】,按传入顺序
        /// </summary>
        public virtual IList<ProductListItem> GetBrowseProduct(string[] productID)
        {
            // The query returns rows in no set order, so the list is re-sorted afterwards.
            IList<ProductListItem> list = SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>("select " + ListColumns + "from dbo.ProductWebView pv where pv.ProductID in (select ID from dbo.F_split(@productIDs,',')) ", CommandType.Text, new SqlParameter("@productIDs", string.Join(",", productID)));
            // Each row is placed by its id's position in the input array, matched as text. A
            // ProductID whose ToString() isn't found as-is gets index -1 and sorts first. OrderBy
            // is stable, so equal indexes keep query order.
            return list.OrderBy(p => Array.IndexOf(productID, p.ProductID.ToString())).ToList();
        }

        /// <summary>
        /// 获取品牌产品
        /// </summary>
        public virtual IList<ProductListItem> GetBrandProduct(int brandID)
        {
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>("select " + ListColumns + "from dbo.ProductWebView pv where pv.BrandID=@brandID order by pv.ListOrderID ", CommandType.Text, new SqlParameter("@brandID", brandID));
        }

        /// <summary>
        /// 获取促销商品
        /// </summary>
        public virtual List<ProductListItem> GetPromotionProduct(int count)
        {
            // Only products with a positive promotion price, the first count by ListOrderID.
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>("select top(@count) " + ListColumns + "from dbo.ProductWebView pv where pv.salepromotionprice>0 order by pv.ListOrderID ", CommandType.Text, new SqlParameter("@count", count)).ToList();
        }

        /// <summary>
        /// 获取积分列表商品(一页)
        /// </summary>
        /// <param name="pageCount">页数</param>
        public virtual DataSet GetProductPointList(int pageIndex, int pageSize, out int pageCount)
        {
            // Score follows ListColumns, which ends in a space before the comma. All score
            // products load, and GetPage cuts out the requested page.
            DataTable dt = SqlGateway.SqlGateway.CreateInstance().SelectDataSet("select " + ListColumns + ",sc.Score from dbo.ProductWebView pv inner join dbo.ScoreProduct sc on sc.ProductID=pv.ProductID order by sc.OrderID ", CommandType.Text).Tables[0];
            DataSet ds = new DataSet();
            // The page becomes the only table of a new DataSet, and pageCount is the total page
            // count from GetPage.
            ds.Tables.Add(GetPage(dt, pageIndex, pageSize, out pageCount));
            return ds;
        }
        #endregion

        #region 订单商品评价相关
        /// <summary>
        /// 根据OrderID获取项目列表,productID为0时全部
        /// </summary>
        public virtual DataTable GetProductListByOrder(int orderID, int productID)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select pv.ProductID,pv.ProductName,pv.ProductDesc,pv.SaleType,od.OrderID,od.IsGift,od.Quantity,od.UnitPrice,od.Amount,od.IsComment ");
            // productID 0 makes the second test true for every line, returning the whole order.
            sql.Append("from dbo.OrderDetail od inner join dbo.ProductBaseView pv on od.ProductID=pv.ProductID where od.OrderID=@orderID and (od.ProductID=@productID or @productID=0) ");
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text, new SqlParameter("@orderID", orderID), new SqlParameter("@productID", productID)).Tables[0];
        }

        /// <summary>
        /// 修改产品评价:标记为已评价
        /// </summary>
        public virtual int UpdateProductComment(int orderID, int productID)
        {
            // Returns the affected row count: 0 when the order has no line for that product, and
            // more than 1 when the product sits on several lines.
            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery("update dbo.OrderDetail set IsComment=1 where OrderID=@orderID and ProductID=@productID ", CommandType.Text, new SqlParameter("@orderID", orderID), new SqlParameter("@productID", productID));
        }

        /// <summary>
        /// 获取可评价的订单行数(endTime前完成的订单)
        /// </summary>
        public virtual int GetSureComment(int productID, int userID, DateTime endTime)
        {
            StringBuilder sql = new StringBuilder();
            // Counts lines not yet reviewed in this user's orders with OrderStatus 5 and OrderType
            // 1 delivered before endTime. A product bought in two such orders counts 2.
            sql.Append("select count(*) from dbo.OrderDetail where ProductID=@productID and IsComment=0 and OrderID in ");
            sql.Append("(select OrderID from dbo.Orders where DeliverTime<@endTime and OrderUser=@userID and OrderStatus=5 and OrderType=1) ");
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(sql.ToString(), CommandType.Text, new SqlParameter("@productID", productID),
                new SqlParameter("@userID", userID), new SqlParameter("@endTime", endTime));
        }

        /// <summary>
        /// 获取评价商品:订单中未评价的产品
        /// </summary>
        public virtual List<ProductListItem> GetCommentProduct(int orderID, int count)
        {
            // top(@count) has no order by, so when more than count products are unreviewed, which
            // ones are picked is not fixed.
            return SqlGateway.SqlGateway.CreateInstance().Select<ProductListItem>("select top(@count) " + ListColumns + "from dbo.ProductWebView pv where pv.ProductID in (select ProductID from dbo.OrderDetail where OrderID=@orderID and IsComment=0) ", CommandType.Text,
                new SqlParameter("@count", count), new SqlParameter("@orderID", orderID)).ToList();
        }
        #endregion

        /// <summary>
        /// One page of the rows, a page past the end giving the last page.
        /// </summary>
        private static DataTable GetPage(DataTable dt, int pageID, int pageSize, out int pages)
        {
            // Ceiling division: 25 rows at pageSize 10 leave a remainder of 5, so 2 + 1 = 3 pages,
            // while 20 rows give exactly 2. pageSize 0 throws DivideByZeroException.
            pages = dt.Rows.Count % pageSize == 0 ? dt.Rows.Count / pageSize : dt.Rows.Count / pageSize + 1;
            // A page past the end is clamped to the last one. With no rows, pages is 0, so pageID
            // becomes 0 and the page comes back empty.
            if (pageID > pages)
                pageID = pages;
            // Clone copies the schema only, giving an empty table with the same columns for
            // ImportRow.
            DataTable page = dt.Clone();
            // Page 3 of 25 rows at size 10 skips 20 and takes the last 5. A pageID of 0 or less
            // makes the skip count negative, which Skip treats as 0, giving the first page.
            foreach (DataRow dr in dt.AsEnumerable().Skip((pageID - 1) * pageSize).Take(pageSize))
                page.ImportRow(dr);
            return page;
        }

        /// <summary>
        /// Category (with sub-categories) and brand filters, 0 meaning all, and one LIKE pair per keyword.
        /// </summary>
        private static string SearchWhere(string[] keyWord, int categoryID, int brandID, List<SqlParameter> param)
        {
            // @categoryID=0 short-circuits the category test, including sub-categories, and
            // @brandID=0 does the same for the brand test.
            StringBuilder where = new StringBuilder("where (@categoryID=0 or " + CategoryFilter + ") and (pv.BrandID=@brandID or @brandID=0) ");
            // These must join the caller's list because the returned text refers to them by name.
            param.Add(new SqlParameter("@categoryID", categoryID));
            param.Add(new SqlParameter("@brandID", brandID));
            // Each keyword adds its own AND clause, so every keyword must match, and an empty
            // array adds none. keyWord must not be null. Example: {"tea","green"} adds clauses and
            // parameters @key0 and @key1.
            for (int i = 0; i < keyWord.Length; i++)
            {
                where.AppendFormat("and (pv.ProductName like '%'+@key{0}+'%' or pv.KeyWord like '%'+@key{0}+'%') ", i);
                // Keywords are bound as parameters; a % or _ inside a keyword still acts as a LIKE
                // wildcard.
                param.Add(new SqlParameter("@key" + i, keyWord[i]));
            }
            return where.ToString();
        }
    }
}
