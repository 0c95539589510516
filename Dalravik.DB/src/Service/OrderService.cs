/*
 * Reads and writes order data in SQL Server: checkout lookups (invoice types, delivery options and
 * fees, payment types, promotion actions and promotion codes), order creation, and queries and
 * status changes on existing orders. Each method either builds SQL text or names a stored
 * procedure, binds SqlParameter values, and calls SqlGateway.SqlGateway.CreateInstance() to get
 * back a scalar, a mapped list, a DataTable or a DataSet. The writers that touch several tables
 * work the same way. They open a transaction from the gateway and pass it to every call. They
 * commit at the end, roll back and rethrow on any exception, and close the transaction's
 * connection in finally. In those writers the id returned by SP_Orders_Insert must be fetched
 * first, because every later row (payment, detail, promotion, invoice, voucher, remark) carries
 * it. The class declares no fields, so calls share no state beyond the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Dalravik.DB.Entity;
using Dalravik.DB.SqlGateway;
using System.Linq;

namespace Dalravik.DB.Service
{
    /// <summary>
    /// Most members are virtual instance methods, so a subclass can replace a single query.
    /// ValidPromotionActionProduct and UpdateOrderSource are static and are called on the class
    /// itself.
    /// </summary>
    public class OrderService:ServiceBase
    {
        /// <summary>
        /// 获取发票类型
        /// </summary>
        /// <returns></returns>
        public virtual IList<InvoiceType> GetInvoiceTypeList()
        {
            // Returns every InvoiceType row with no filter and no ORDER BY, so the list order is
            // whatever the database returns.
            string sql = "select * from InvoiceType";

            return SqlGateway.SqlGateway.CreateInstance().Select<InvoiceType>(sql, System.Data.CommandType.Text);
        }


        /// <summary>
        /// 获取有效优惠码列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<PromotionCode> GetPromotionCodeList()
        {
            // Only codes whose PromotionCodeStatus is 2 or 3 are returned; a code in any other
            // status is left out of the list.
            string sql = "select * from PromotionCode where (PromotionCodeStatus = 2 or PromotionCodeStatus = 3)";

            return SqlGateway.SqlGateway.CreateInstance().Select<PromotionCode>(sql, System.Data.CommandType.Text);
        }


        /// <summary>
        /// 获取优惠码可以使用得次数
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public virtual int ValidUseNumber(string code)
        {
            // Counts usage records for the code across all users. The result is therefore how many
            // times the code has been used so far, not how many uses remain, and a code never used
            // gives 0.
            string sql = "select count(*) from PromotionCodeRecord where PromotionCode = @Code";

            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<Int32>(sql, System.Data.CommandType.Text, new SqlParameter("@Code", code));
        }

        /// <summary>
        /// 验证这个用户是否使用过这个优惠码
        /// </summary>
        /// <param name="code"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public virtual bool ValidUsePromotionCode(string code, int userID)
        {

            // True when this one user has at least one PromotionCodeRecord for the code; records
            // of other users are ignored here, while ValidUseNumber counts them all. The records
            // themselves are written by the five-argument CreateOrder.
            string sql = "select count(*) from PromotionCodeRecord where PromotionCode = @PromotionCode and UserID = @UserID";

            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<Int32>(sql, System.Data.CommandType.Text, 
                        new SqlParameter("@PromotionCode", code), new SqlParameter("@UserID", userID)) > 0;
            
        }



        /// <summary>
        /// 获取配送方式列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<Deliver> GetDeliverList()
        {
            // Every delivery method is returned, with no filter or ordering.
            string sql = "select * from Deliver";
            return SqlGateway.SqlGateway.CreateInstance().Select<Deliver>(sql, System.Data.CommandType.Text);
        }

        /// <summary>
        /// 获取支付方式列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<OrderPaymentType> GetPaymentType()
        {
            // Only rows with IsShow=1 are returned, sorted by ListOrderID, so the caller gets them
            // in display order without sorting.
            string sql = "select * from OrderPaymentType where IsShow=1 order by ListOrderID";
            return SqlGateway.SqlGateway.CreateInstance().Select<OrderPaymentType>(sql, System.Data.CommandType.Text);
        }


        /// <summary>
        /// 获取配送方式区域
        /// </summary>
        /// <returns></returns>
        public virtual IList<AreaDelivery> GetDeliverArea()
        {
            // Returns every area-to-delivery row, including rows with AllowUse other than 1, which
            // the three-argument GetDeliverAddressFee leaves out.
            string sql = "select * from AreaDelivery";
            return SqlGateway.SqlGateway.CreateInstance().Select<AreaDelivery>(sql, System.Data.CommandType.Text);
        }

        /// <summary>
        /// 获取有效的促销活动
        /// </summary>
        /// <returns></returns>
        public virtual IList<PromotionAction> GetPromotionAction()
        {
            // Keeps rows with Disabled = 1 whose StartTime..EndTime range holds @Today. BETWEEN is
            // inclusive and @Today is midnight of the current day. An action ending at midnight
            // today is still returned, but one starting at 09:00 today is not returned until
            // tomorrow.
            string sql = @"select PromotionActionID, PromotionActionTitle, PromotionActionDesc, CategoryID, AllowAmount, 
StartTime, EndTime, GiftProductID, GiftProductQuantity, Disabled, SaleAmount,ProductInd,ActionMark 
            from PromotionAction where Disabled = 1 and  @Today between StartTime and EndTime";

            // The date comes from the application server's clock via DateTime.Now.Date, not from
            // the database's getdate().
            return SqlGateway.SqlGateway.CreateInstance().Select<PromotionAction>(sql, System.Data.CommandType.Text, new SqlParameter("@Today", DateTime.Now.Date));
        }

        /// <summary>
        /// True when the product is listed in PromotionActionProduct for the given action. It does
        /// not look at the action's dates or Disabled flag, which GetPromotionAction filters on.
        /// </summary>
        public static bool ValidPromotionActionProduct(int productId,int promotionActionId)
        {
            string sql = "SELECT Count(ProductId) FROM PromotionActionProduct WHERE PromotionActionID=@PromotionActionID AND ProductId=@ProductId";

            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(sql, System.Data.CommandType.Text,
                new SqlParameter("@PromotionActionID", promotionActionId), new SqlParameter("@ProductId", productId)) > 0;
        }


        /// <summary>
        /// 获取配送方式需要的价格
        /// </summary>
        /// <returns></returns>
        public virtual decimal GetDeliverAddressFee(int userAddressID, int deliverid, decimal orderAmount,decimal orderWeight)
        {
            // Computes the fee for one deliverer. When the order weight is within AllowWeight the
            // fee is BasePrice; otherwise it is BasePrice + (weight - AllowWeight) *
            // ExceedUnitPrice, rounded up by ceiling. Example: AllowWeight 5, BasePrice 10,
            // ExceedUnitPrice 2.5 and weight 7.3 give 10 + 2.3 * 2.5 = 15.75, which rounds up to
            // 16; weight 4 gives 10. A row applies only when MinAmount <= orderAmount < MaxAmount,
            // so an amount exactly equal to MaxAmount falls into the next band.
            string sql = @"
                select case when (ad.Allowweight >= @orderWeight)  then baseprice else ceiling(baseprice + ( @orderWeight - Allowweight ) * ExceedUnitPrice) end AS DeliverFee 
                from dbo.AreaDelivery ad inner join dbo.f_GetUserAddressParentArea(@userAddressID) a on a.areaid = ad.areaid inner join deliver d
                on d.deliverid = ad.deliverid where ad.minamount <= @orderAmount and ad.maxAmount > @orderAmount and d.deliverid = @deliverid";

            // Parameters are matched by name in the SQL text, so their order in this call does not
            // matter.
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<decimal>(sql, System.Data.CommandType.Text,
                        new SqlParameter("@userAddressID", userAddressID), new SqlParameter("@deliverid", deliverid), new SqlParameter("@orderWeight", orderWeight), new SqlParameter("@orderAmount", orderAmount));
        }


        /// <summary>
        /// Lists every usable delivery option for the address and amount band at once. It uses the
        /// same fee formula and band rule as the overload above, but filters on ad.AllowUse=1
        /// instead of a single DeliverID. It also returns the raw AllowWeight, BasePrice and
        /// ExceedUnitPrice, so the caller can show how each fee was reached.
        /// </summary>
        public virtual DataTable GetDeliverAddressFee(int userAddressID, decimal orderAmount, decimal orderWeight)
        {
            string sql = @"select d.DeliverID, d.DeliverName, d.DeliverDesc, ad.AreaDeliveryID, case when (ad.Allowweight >= @orderWeight)  
then baseprice else ceiling(baseprice + ( @orderWeight - Allowweight ) * ExceedUnitPrice) end AS DeliverFee 
                        ,ad.AllowWeight,ad.BasePrice,ad.ExceedUnitPrice
                from dbo.AreaDelivery ad inner join dbo.f_GetUserAddressParentArea(@userAddressID) a on a.areaid = ad.areaid inner join deliver d
                on d.deliverid = ad.deliverid where ad.minamount <= @orderAmount and ad.maxAmount > @orderAmount and ad.AllowUse=1";

            // The SQL is a single SELECT, so all its rows arrive in the first table of the
            // DataSet, and only that table is returned.
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql, System.Data.CommandType.Text, new SqlParameter("@userAddressID", userAddressID), new SqlParameter("@orderWeight", orderWeight), new SqlParameter("@orderAmount", orderAmount)).Tables[0];
        }


        /// <summary>
        /// 将购买商品添加到订单详情表
        /// </summary>
        /// <param name="productid"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public virtual void AddProductToOrder(int orderid, int productid, decimal price, short quantity, bool isgift)
        {
            // A positional insert; IsComment, the seventh column, starts at 0 (not reviewed).
            string sql = "insert into OrderDetail values (@OrderID, @ProductID, @Price, @Quantity, @Amount, @IsGift, 0)";

            // Binds six parameters for the six placeholders; the seventh value of the insert is
            // the literal 0. The insert names no columns, so its values must follow the column
            // order of OrderDetail, and adding or reordering a column in that table changes what
            // this statement writes or makes it fail.
            SqlParameter[] param = new SqlParameter[6];
            param[0] = new SqlParameter("@OrderID", System.Data.SqlDbType.Int, 4);
            param[1] = new SqlParameter("@ProductID", System.Data.SqlDbType.Int, 4);
            param[2] = new SqlParameter("@Price", System.Data.SqlDbType.Decimal);
            param[3] = new SqlParameter("@Quantity", System.Data.SqlDbType.SmallInt, 2);
            param[4] = new SqlParameter("@Amount", System.Data.SqlDbType.Decimal);
            param[5] = new SqlParameter("@IsGift", System.Data.SqlDbType.Bit, 1);

            param[0].Value = orderid;
            param[1].Value = productid;
            param[2].Value = price;
            // Precision 12 with scale 2 declares a decimal with up to ten integer digits and two
            // fractional digits.
            param[2].Precision = 12;
            param[2].Scale = 2;
            param[3].Value = quantity;
            // The line amount is computed in C#, not in SQL. The short quantity is widened to
            // decimal, so price 12.50 and quantity 3 give 37.50.
            param[4].Value = (price * quantity);
            param[4].Precision = 12;
            param[4].Scale = 2;
            param[5].Value = isgift;

            // The gateway's result is discarded, so the caller gets no row count back.
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql, System.Data.CommandType.Text, param);
        }

        /// <summary>
        /// 创建一个新订单
        /// </summary>
        /// <param name="newOrder"></param>
        /// <returns></returns>
        public virtual int CreateOrder(Order newOrder)
        {
            // Runs without a transaction, so only the order row is written. The transactional
            // CreateOrder and CreateGpasOrder call the same procedure with parameters from
            // FillOrderSqlParameter.
            string sql = "SP_Orders_Insert";

            // Builds the same 22 parameters, with the same names, types and sizes, as
            // FillOrderSqlParameter. A change to SP_Orders_Insert's parameter list therefore has
            // to be made in both places.
            DbSqlParamterCollection param = new DbSqlParamterCollection();
            param.Add(new SqlParameter("@OrderUser", System.Data.SqlDbType.Int, 4));
            // Each parameter is added and then looked up through the collection's name indexer, so
            // the name used in Add and the name used in the indexer must match exactly.
            param["@OrderUser"].Value = newOrder.OrderUser;

            param.Add(new SqlParameter("@OrderStatus", System.Data.SqlDbType.TinyInt, 1));
            param["@OrderStatus"].Value = newOrder.OrderStatus;

            param.Add(new SqlParameter("@OrderType", System.Data.SqlDbType.TinyInt, 1));
            param["@OrderType"].Value = newOrder.OrderType;

            param.Add(new SqlParameter("@PaymentType", System.Data.SqlDbType.TinyInt, 1));
            param["@PaymentType"].Value = newOrder.PaymentType;

            param.Add(new SqlParameter("@OrderTime", System.Data.SqlDbType.DateTime, 8));
            param["@OrderTime"].Value = newOrder.OrderTime;

            param.Add(new SqlParameter("@ConfirmTime", System.Data.SqlDbType.DateTime, 8));
            param["@ConfirmTime"].Value = newOrder.ConfirmTime;

            param.Add(new SqlParameter("@SystemConfirmTime", System.Data.SqlDbType.DateTime, 8));
            param["@SystemConfirmTime"].Value = newOrder.SystemConfirmTime;

            param.Add(new SqlParameter("@DeliverTime", System.Data.SqlDbType.DateTime, 8));
            param["@DeliverTime"].Value = newOrder.DeliverTime;

            param.Add(new SqlParameter("@PaymentStatus", System.Data.SqlDbType.TinyInt, 1));
            param["@PaymentStatus"].Value = newOrder.PaymentStatus;

            param.Add(new SqlParameter("@TotalAmount", System.Data.SqlDbType.Decimal, 9));
            param["@TotalAmount"].Value = newOrder.TotalAmount;

            param.Add(new SqlParameter("@PayAmount", System.Data.SqlDbType.Decimal, 9));
            param["@PayAmount"].Value = newOrder.PayAmount;

            param.Add(new SqlParameter("@UsedBalance", System.Data.SqlDbType.Decimal, 9));
            param["@UsedBalance"].Value = newOrder.UsedBalance;

            param.Add(new SqlParameter("@UserAddress", System.Data.SqlDbType.Int, 4));
            param["@UserAddress"].Value = newOrder.UserAddress;

            // DeliverID is sent as TinyInt, so its value has to fit in 0 to 255.
            param.Add(new SqlParameter("@DeliverID", System.Data.SqlDbType.TinyInt, 1));
            param["@DeliverID"].Value = newOrder.DeliverID;

            param.Add(new SqlParameter("@DeliverAmount", System.Data.SqlDbType.Decimal, 9));
            param["@DeliverAmount"].Value = newOrder.DeliverAmount;

            param.Add(new SqlParameter("@DeliverStatus", System.Data.SqlDbType.TinyInt, 1));
            param["@DeliverStatus"].Value = newOrder.DeliverStatus;

            param.Add(new SqlParameter("@TotalWeight", System.Data.SqlDbType.Decimal, 9));
            param["@TotalWeight"].Value = newOrder.TotalWeight;

            // RequestTime is sent as text of up to 50 characters, not as a date.
            param.Add(new SqlParameter("@RequestTime", System.Data.SqlDbType.VarChar, 50));
            param["@RequestTime"].Value = newOrder.RequestTime;

            param.Add(new SqlParameter("@RequestContent", System.Data.SqlDbType.VarChar, 1000));
            param["@RequestContent"].Value = newOrder.RequestContent;
            param.Add(new SqlParameter("@OrderSocre", System.Data.SqlDbType.Int, 4));
            param["@OrderSocre"].Value = newOrder.OrderSocre;

            // ShowPrice is always sent as 1, whatever the Order object holds.
            param.Add(new SqlParameter("@ShowPrice", System.Data.SqlDbType.Bit, 2));
            param["@ShowPrice"].Value = 1;

            param.Add(new SqlParameter("@WareHouse", System.Data.SqlDbType.TinyInt, 2));
            param["@WareHouse"].Value = newOrder.WareHouse;

           // The stored procedure's first result is taken as the new OrderID.
           return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(sql, System.Data.CommandType.StoredProcedure,param.ToArray());

        }

        /// <summary>
        /// 填充订单参数
        /// </summary>
        /// <param name="_order"></param>
        /// <returns></returns>
        private SqlParameter[] FillOrderSqlParameter(Order _order)
        {
            // Produces the SP_Orders_Insert parameter array for CreateGpasOrder and the
            // five-argument CreateOrder. It matches the list built inline in the one-argument
            // CreateOrder, including the fixed ShowPrice of 1.
            DbSqlParamterCollection param = new DbSqlParamterCollection();
            param.Add(new SqlParameter("@OrderUser", System.Data.SqlDbType.Int, 4));
            param["@OrderUser"].Value = _order.OrderUser;

            param.Add(new SqlParameter("@OrderStatus", System.Data.SqlDbType.TinyInt, 1));
            param["@OrderStatus"].Value = _order.OrderStatus;

            param.Add(new SqlParameter("@OrderType", System.Data.SqlDbType.TinyInt, 1));
            param["@OrderType"].Value = _order.OrderType;

            param.Add(new SqlParameter("@PaymentType", System.Data.SqlDbType.TinyInt, 1));
            param["@PaymentType"].Value = _order.PaymentType;

            param.Add(new SqlParameter("@OrderTime", System.Data.SqlDbType.DateTime, 8));
            param["@OrderTime"].Value = _order.OrderTime;

            param.Add(new SqlParameter("@ConfirmTime", System.Data.SqlDbType.DateTime, 8));
            param["@ConfirmTime"].Value = _order.ConfirmTime;

            param.Add(new SqlParameter("@SystemConfirmTime", System.Data.SqlDbType.DateTime, 8));
            param["@SystemConfirmTime"].Value = _order.SystemConfirmTime;

            param.Add(new SqlParameter("@DeliverTime", System.Data.SqlDbType.DateTime, 8));
            param["@DeliverTime"].Value = _order.DeliverTime;

            param.Add(new SqlParameter("@PaymentStatus", System.Data.SqlDbType.TinyInt, 1));
            param["@PaymentStatus"].Value = _order.PaymentStatus;

            param.Add(new SqlParameter("@TotalAmount", System.Data.SqlDbType.Decimal, 9));
            param["@TotalAmount"].Value = _order.TotalAmount;

            param.Add(new SqlParameter("@PayAmount", System.Data.SqlDbType.Decimal, 9));
            param["@PayAmount"].Value = _order.PayAmount;

            param.Add(new SqlParameter("@UsedBalance", System.Data.SqlDbType.Decimal, 9));
            param["@UsedBalance"].Value = _order.UsedBalance;

            param.Add(new SqlParameter("@UserAddress", System.Data.SqlDbType.Int, 4));
            param["@UserAddress"].Value = _order.UserAddress;

            param.Add(new SqlParameter("@DeliverID", System.Data.SqlDbType.TinyInt, 1));
            param["@DeliverID"].Value = _order.DeliverID;

            param.Add(new SqlParameter("@DeliverAmount", System.Data.SqlDbType.Decimal, 9));
            param["@DeliverAmount"].Value = _order.DeliverAmount;

            param.Add(new SqlParameter("@DeliverStatus", System.Data.SqlDbType.TinyInt, 1));
            param["@DeliverStatus"].Value = _order.DeliverStatus;

            param.Add(new SqlParameter("@TotalWeight", System.Data.SqlDbType.Decimal, 9));
            param["@TotalWeight"].Value = _order.TotalWeight;

            param.Add(new SqlParameter("@RequestTime", System.Data.SqlDbType.VarChar, 50));
            param["@RequestTime"].Value = _order.RequestTime;

            param.Add(new SqlParameter("@RequestContent", System.Data.SqlDbType.VarChar, 1000));
            param["@RequestContent"].Value = _order.RequestContent;
            param.Add(new SqlParameter("@OrderSocre", System.Data.SqlDbType.Int, 4));
            param["@OrderSocre"].Value = _order.OrderSocre;

            param.Add(new SqlParameter("@ShowPrice", System.Data.SqlDbType.Bit, 2));
            param["@ShowPrice"].Value = 1;


            param.Add(new SqlParameter("@WareHouse", System.Data.SqlDbType.TinyInt, 2));
            param["@WareHouse"].Value = _order.WareHouse;

            // A new array is built on each call, so one order's parameters are never reused for
            // another command.
            return param.ToArray();
        }

        /// <summary>
        /// 填充订单详细参数
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        private SqlParameter[] FillOrderDetailSqlParameter(int orderID, OrderDetail detail)
        {
            // Seven parameters for the seven placeholders of the detail insert used by
            // CreateGpasOrder and the five-argument CreateOrder. Unlike AddProductToOrder, which
            // writes a literal 0, IsComment is bound here as a parameter.
            SqlParameter[] param = new SqlParameter[7];
            param[0] = new SqlParameter("@OrderID", System.Data.SqlDbType.Int, 4);
            param[1] = new SqlParameter("@ProductID", System.Data.SqlDbType.Int, 4);
            param[2] = new SqlParameter("@Price", System.Data.SqlDbType.Decimal);
            param[3] = new SqlParameter("@Quantity", System.Data.SqlDbType.SmallInt, 2);
            param[4] = new SqlParameter("@Amount", System.Data.SqlDbType.Decimal);
            param[5] = new SqlParameter("@IsGift", System.Data.SqlDbType.Bit, 1);
            param[6] = new SqlParameter("@IsComment", System.Data.SqlDbType.TinyInt, 4);

            param[0].Value = orderID;
            param[1].Value = detail.ProductID;
            param[2].Value = detail.UnitPrice;
            param[2].Precision = 12;
            param[2].Scale = 2;
            param[3].Value = detail.Quantity;
            // Amount is UnitPrice times Quantity computed in C#; for example, 8.00 * 5 gives
            // 40.00.
            param[4].Value = (detail.UnitPrice * detail.Quantity);
            param[4].Precision = 12;
            param[4].Scale = 2;
            param[5].Value = detail.IsGift;
            // Every new line starts as not commented; UpdateCommentStatus changes IsComment later.
            param[6].Value = CommentStatusStruct.IsNotComment;
            return param;
        }



        /// <summary>
        /// 创建团购订单
        /// </summary>
        /// <param name="groupPurchaseID"></param>
        /// <param name="newOrder"></param>
        /// <param name="detailList"></param>
        /// <param name="voucherCode"></param>
        public virtual int CreateGpasOrder(int groupPurchaseID, Order newOrder, IList<OrderDetail> detailList, string voucherCode)
        {

            // tr stays null until BeginTransaction returns. That lets catch and finally tell
            // whether there is a transaction to roll back or a connection to close.
            SqlTransaction tr = null;
            int orderId;
            try
            {
                tr = SqlGateway.SqlGateway.CreateInstance().BeginTransaction();
                // The new order id is returned by the procedure inside the transaction, and every
                // statement after this one uses it.
                orderId = SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(tr, "SP_Orders_Insert", System.Data.CommandType.StoredProcedure, FillOrderSqlParameter(newOrder));


                // Claims the voucher only when it belongs to this group purchase and IsUsed is
                // still 0. A code that is already used or does not match updates no row; the
                // affected-row count is not read, so the method still goes on to commit the order.
                string voucherSql = @"
                        update GroupPurchaseCode set IsUsed = 1, OrderID = @OrderID, UseTime = getdate()
                        where GroupPurchaseID = @GpasID and VoucherCode = @Code and IsUsed = 0
                    ";
                
                SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(tr, voucherSql, System.Data.CommandType.Text,
                    new SqlParameter("@Code", voucherCode), new SqlParameter("@GpasID", groupPurchaseID), new SqlParameter("@OrderID", orderId));


                // Positional insert, so the values must follow OrderDetail's column order, the
                // same as in AddProductToOrder.
                string orderDetailSql = "insert into OrderDetail values (@OrderID, @ProductID, @Price, @Quantity, @Amount, @IsGift,@IsComment)";
                // A null detailList makes foreach throw NullReferenceException, which the catch
                // turns into a rollback. An empty list writes an order with no lines.
                foreach (OrderDetail detail in detailList)
                {
                    SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(tr, orderDetailSql, System.Data.CommandType.Text, FillOrderDetailSqlParameter(orderId, detail));
                }

                // INSERT ... SELECT copies the group purchase's GpasTitle into a remark with staff
                // 'System' and RemarkType 1. When no GroupPurchases row has this id, no remark is
                // written and no error is raised.
                string sql = "Insert into OrderRemark([RemarkInfo],[OrderID],[SubmitStaff],[SubmitTime],[RemarkType]) Select GpasTitle,@OrderID,'System',GetDate(),1 from [GroupPurchases] where [GroupPurchaseID]= @GpasID";
                SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(tr, sql, System.Data.CommandType.Text,
                    new SqlParameter("@OrderID", orderId), new SqlParameter("@GpasID", groupPurchaseID));
                
                // None of the order, voucher, detail or remark rows is committed before this call.
                tr.Commit();
               
               
            }
            catch (Exception ex)
            {
                //只要异常就回滚(非正常退出）
                if (tr != null)
                {
                    // Rolling back undoes the order row, the voucher claim, the lines and the
                    // remark together.
                    tr.Rollback();
                }

                // After the rollback the exception is passed on, so the caller still sees the
                // failure.
                throw ex;
            }
            finally { if (tr != null && tr.Connection != null && tr.Connection.State != System.Data.ConnectionState.Closed) tr.Connection.Close(); }

            // Reached only after a successful commit, because every failure path rethrows.
            return orderId;
        }

        /// <summary>
        /// 创建一个新订单并返回OrderID
        /// </summary>
        /// <param name="newOrder"></param>
        /// <returns></returns>
        public virtual int CreateOrder(Order newOrder, IList<OrderDetail> detailList, IList<OrderPromotion> promotionList, Invoice invoice, string promotionCode)
        {
            // Same transaction pattern as CreateGpasOrder, but here the order is followed by a
            // payment row, the lines, and optional promotion, invoice and promotion-code rows.
            SqlTransaction tr = null;
            int orderId;
            try
            {
                tr = SqlGateway.SqlGateway.CreateInstance().BeginTransaction();
                //添加订单
                orderId = SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(tr, "SP_Orders_Insert", System.Data.CommandType.StoredProcedure,FillOrderSqlParameter(newOrder));

               //添加订单支付信息
                string paymentId = IdService.GetPaymentId();

                // The payment row uses the id obtained from IdService.GetPaymentId and copies the
                // user, payment type and PayAmount from newOrder. It needs orderId, so it has to
                // come after the order insert.
                SqlParameter[] paymentParams = new SqlParameter[5]{ 
                    new SqlParameter("@PaymentId",SqlDbType.VarChar,20),
                    new SqlParameter("@OrderId",SqlDbType.Int),
                    new SqlParameter("@UserId",SqlDbType.Int),
                    new SqlParameter("@PayMentTypeId",SqlDbType.TinyInt),
                    new SqlParameter("@PayAmount",SqlDbType.Decimal)
                };
                paymentParams[0].Value = paymentId;
                paymentParams[1].Value = orderId;
                paymentParams[2].Value = newOrder.OrderUser;
                paymentParams[3].Value = newOrder.PaymentType;
                paymentParams[4].Value = newOrder.PayAmount;


                // PayReferenceMessage starts as an empty string.
                string paymentDetailSql = @"INSERT  INTO dbo.OrderPaymentInfo ( PaymentTypeID, OrderID,
                                    PayAmount, PaymentId, UserId,
                                    PayReferenceMessage)
VALUES  ( @PayMentTypeId,@OrderId,@PayAmount,@PaymentId,@UserId,'')";
                SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(tr, paymentDetailSql, System.Data.CommandType.Text, paymentParams);


                // Same positional detail insert as CreateGpasOrder; parameters come from
                // FillOrderDetailSqlParameter for each line.
                string orderDetailSql = "insert into OrderDetail values (@OrderID, @ProductID, @Price, @Quantity, @Amount, @IsGift,@IsComment)";
                // A null detailList throws NullReferenceException and the whole order is rolled
                // back.
                foreach (OrderDetail detail in detailList)
                {
                    SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(tr, orderDetailSql, System.Data.CommandType.Text, FillOrderDetailSqlParameter(orderId, detail));
                }

                string sql;
                // A null promotionList and an empty one both mean that no OrderPromotion rows are
                // written.
                if (promotionList != null)
                {
                    foreach (OrderPromotion promotion in promotionList)
                    {
                        sql = @"
                                insert OrderPromotion(OrderID, PromotionType, PromotionAmount, PromotionID, PromotionQuantity)
                                values(@OrderID, @PromotionType, @PromotionAmount, @PromotionID, @PromotionQuantity)";

                        // These parameters are built from values, so their SqlDbType is inferred
                        // from each value's .NET type rather than set explicitly.
                        SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(tr, sql, System.Data.CommandType.Text,
                            new SqlParameter("@OrderID", orderId),
                            new SqlParameter("@PromotionType", promotion.PromotionType),
                            new SqlParameter("@PromotionAmount", promotion.PromotionAmount),
                            new SqlParameter("@PromotionID", promotion.PromotionID),
                            new SqlParameter("@PromotionQuantity", promotion.PromotionQuantity));
                    }
                }

                // A null invoice means no invoice row. A new invoice starts with InvoiceStatus 0
                // and gets the database's getdate() as its date.
                if (invoice != null)
                {
                    sql = @"
                    insert into Invoice(OrderID, InvoiceType, InvoiceTitle, InvoiceDate, InvoiceStatus, InvoiceTotal) 
                    values(@OrderID, @InvoiceType, @InvoiceTitle, getdate(), 0, @InvoiceTotal)
                    ";

                    SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(tr, sql, System.Data.CommandType.Text,
                                new SqlParameter("@OrderID", orderId), new SqlParameter("@InvoiceType", invoice.InvoiceType),
                                new SqlParameter("@InvoiceTitle", invoice.InvoiceTitle), new SqlParameter("@InvoiceTotal", invoice.InvoiceTotal));
                }


                // A null or empty code skips this step entirely.
                if (!string.IsNullOrEmpty(promotionCode))
                {
                    // Records the code for this user and order only when the code exists in
                    // PromotionCode; an unknown code is skipped without error. No status or use
                    // limit is checked here. ValidUseNumber and ValidUsePromotionCode read the
                    // records written here.
                    sql = @"
                        if exists(select * from PromotionCode where PromotionCode = @Code)
                        begin
                            insert into PromotionCodeRecord(PromotionCode,UserID,UsedTime,OrderID) values(@Code, @UserID, getdate(), @OrderID)
                        end
                    ";

                    SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(tr, sql, System.Data.CommandType.Text,
                        new SqlParameter("@Code", promotionCode), new SqlParameter("@UserID", newOrder.OrderUser), new SqlParameter("@OrderID", orderId));
                }
                // All rows for the order become visible together at this commit.
                tr.Commit();

            }
            catch (Exception ex)
            {
                //只要异常就回滚(非正常退出）
                if (tr != null)
                {
                    // Undoes every row written so far in this call, the order row included.
                    tr.Rollback();
                }

                throw ex;
            }
            finally { if (tr != null && tr.Connection != null && tr.Connection.State != System.Data.ConnectionState.Closed) tr.Connection.Close(); }

            // Reached only after the commit, since every failure path rethrows.
            return orderId;

        }

        /// <summary>
        /// 保存订单优惠信息
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="promotionList"></param>
        public virtual int CreateOrderPromotion(int orderID, IList<OrderPromotion> promotionList)
        {
            
            // Writes one OrderPromotion row per element inside its own transaction, so either all
            // of them are saved or none are.
            SqlTransaction tr = null;
            try
            {
                tr = SqlGateway.SqlGateway.CreateInstance().BeginTransaction();
                string sql;

                // A null list skips the loop, and an empty transaction is committed.
                if (promotionList != null)
                {
                    foreach (OrderPromotion promotion in promotionList)
                    {
                        sql = @"
                                insert OrderPromotion(OrderID, PromotionType, PromotionAmount, PromotionID, PromotionQuantity)
                                values(@OrderID, @PromotionType, @PromotionAmount, @PromotionID, @PromotionQuantity)
                            ";

                        SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(tr, sql, System.Data.CommandType.Text,
                            new SqlParameter("@OrderID", orderID),
                            new SqlParameter("@PromotionType", promotion.PromotionType),
                            new SqlParameter("@PromotionAmount", promotion.PromotionAmount),
                            new SqlParameter("@PromotionID", promotion.PromotionID),
                            new SqlParameter("@PromotionQuantity", promotion.PromotionQuantity));
                    }
                }
                tr.Commit();
            }
            catch (Exception ex)
            {
                //只要异常就回滚(非正常退出）
                if (tr != null)
                {
                    tr.Rollback();
                }

                throw ex;
            }
            finally { if (tr != null && tr.Connection != null && tr.Connection.State != System.Data.ConnectionState.Closed) tr.Connection.Close(); }

            // Returns the orderID that was passed in, not the number of rows written.
            return orderID;

        }


        /// <summary>
        /// 查询用户的所有订单
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetUserOrder(int userID)
        {
            // Selects all of the user's orders from OrdersView, newest first, with no limit on how
            // many.
            StringBuilder sql = new StringBuilder();
            sql.Append("select * from OrdersView ov where ov.OrderUser=@userID order by ov.OrderTime desc ");
            // Only the first table of the DataSet is returned; the batch has a single SELECT.
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), System.Data.CommandType.Text, new SqlParameter[] { new SqlParameter("@userID", userID) }).Tables[0];


        }

        /// <summary>
        /// 获取得前几个订单
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="topSize"></param>
        /// <returns></returns>
        public virtual DataTable GetUserOrder(int userID,int topSize)
        {
            StringBuilder sql = new StringBuilder();
            // TOP takes its count as a parameter, so topSize 5 returns the user's five newest
            // orders.
            sql.Append("select top(@topSize) * from OrdersView ov where ov.OrderUser=@userID order by ov.OrderTime desc ");

            SqlParameter[] param = new SqlParameter[2]{new SqlParameter("@userID", System.Data.SqlDbType.Int, 4),new SqlParameter("@topSize",System.Data.SqlDbType.Int,4)};
            param[0].Value = userID;
            param[1].Value = topSize;

            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), System.Data.CommandType.Text, param).Tables[0];
        }


        /// <summary>
        /// 查询用户订单详细包含商品和发票信息
        /// </summary>
        /// <returns></returns>
        public virtual DataSet GetOrderDetail(int orderID, int userID)
        {
            // Sends one batch whose result sets become the tables of the returned DataSet, in this
            // order: 0 holds the order with its invoice, 1 the product lines, 2 the group
            // promotions, 3 the promotion codes used, and 4 the recharge number.
            StringBuilder sql = new StringBuilder();
            // Only this first statement filters on @userID, so table 0 is empty when the order
            // does not belong to the user. The LEFT JOIN keeps an order that has no invoice and
            // leaves its invoice columns null.
            sql.Append("select * from OrdersView ov left join dbo.Invoice i on ov.OrderID=i.OrderID where ov.OrderID=@orderID  and ov.OrderUser=@userID ");
            sql.Append("select pv.ProductID,pv.ProductName,pv.ProductDesc,pv.SaleType, od.OrderID,od.IsGift,od.Quantity,od.UnitPrice,od.Amount ");
            sql.Append("FROM dbo.OrderDetail AS od INNER JOIN ");
            sql.Append("     dbo.ProductBaseView AS pv ON od.ProductID = pv.ProductID ");
            sql.Append("WHERE (od.OrderID=@orderID ) ");
            // The inner join on ProductGroup keeps only promotion rows whose PromotionID matches a
            // ProductGroupID.
            sql.Append("select GroupName,PromotionType,PromotionAmount,PromotionID,PromotionQuantity from dbo.OrderPromotion op inner join dbo.ProductGroup pg on op.PromotionID=pg.ProductGroupID where OrderID=@OrderID ");


            sql.Append("select pcr.PromotionCode,UsedTime,PromotionTitle,PromotionAmount,PromotionType from dbo.PromotionCodeRecord pcr inner join dbo.PromotionCode pc on pcr.PromotionCode=pc.PromotionCode where pcr.OrderID=@OrderID ");

            // The DECLARE and SET produce no result set, and the final SELECT runs only when
            // OrderType is 5. For every other order the DataSet has four tables, so a caller must
            // check Tables.Count before reading index 4. The RechargeNumber read here is written
            // by InsertRechargeOrder.
            sql.Append(@"declare @ordertype int
                    set @ordertype=( select orderType from orders where orderID=@orderID)
                    if @ordertype =5 select  RechargeNumber  from RechargeOrder where OrderID=@orderID");


            SqlParameter[] param = new SqlParameter[2] { new SqlParameter("@orderID", System.Data.SqlDbType.Int, 4), new SqlParameter("@userID", System.Data.SqlDbType.Int, 4) };
            param[0].Value = orderID;
            param[1].Value = userID;

            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), System.Data.CommandType.Text, param);


        }
        /// <summary>
        /// 取得订单
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public virtual Order GetOrder(int orderID)
        {
            // Reads the Orders table directly rather than OrdersView, and maps the single row to
            // an Order.
            string sql = "select * from Orders where OrderID = @OrderID";
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<Order>(sql, System.Data.CommandType.Text, new SqlParameter("@OrderID",orderID));
        }

        /// <summary>
        /// 取得订单优惠活动
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public virtual IList<OrderPromotion> GetOrderPromotion(int orderID)
        {
            // Keeps only rows with PromotionType > 0 that join to SalePromotion. The aliases
            // replace PromotionAmount with SalePromotionPrice and PromotionID with the
            // SalePromotion's ProductID, so the mapped OrderPromotion objects carry those values
            // instead of the stored ones.
            string sql = "select OrderPromotionID,[OrderID],[PromotionType],sp.SalePromotionPrice as 'PromotionAmount',sp.ProductID as 'PromotionID',[PromotionQuantity]from OrderPromotion op inner join SalePromotion sp on op.PromotionID=sp.SalePromotionID and op.PromotionType>0 where op.OrderID= @OrderID ";
            return SqlGateway.SqlGateway.CreateInstance().Select<OrderPromotion>(sql, System.Data.CommandType.Text, new SqlParameter("@OrderID", orderID));
        }
        /// <summary>
        /// 按商品名称查询用户的订单
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetUserOrder(int userID, string pName)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select ov.* ");
            sql.Append("FROM dbo.OrdersView AS ov INNER JOIN ");
            sql.Append("     dbo.OrderDetail AS od ON ov.OrderID = od.OrderID INNER JOIN ");
            sql.Append("     dbo.ProductBaseView AS pv ON od.ProductID = pv.ProductID ");
            // The name is matched as a substring. LIKE wildcards such as % or _ inside pName are
            // not escaped, so they still act as wildcards. The join is per line, so an order with
            // two matching products is returned twice.
            sql.Append("WHERE (ov.OrderUser=@userID) and ProductName like '%'+@pName+'%'  order by ov.OrderTime desc ");

            SqlParameter[] param = new SqlParameter[2] { new SqlParameter("@userID", System.Data.SqlDbType.Int, 4), new SqlParameter("@pName", System.Data.SqlDbType.VarChar, 500) };
            param[0].Value = userID;
            param[1].Value = pName;
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), System.Data.CommandType.Text, param).Tables[0];

        }


        /// <summary>
        /// 取消待确认订单
        /// </summary>
        /// <returns></returns>
        public virtual int CancelOrder(int orderID)
        {
            StringBuilder sql = new StringBuilder();
            // Only orders in status 1 can be cancelled; the return value is -1 (no update ran) when
            // the order is in any other status or does not exist.
            sql.Append("if(Exists(select OrderID from Orders where orderID=@orderID and OrderStatus=1)) ");
            // The check and the update run in one batch and one call. A successful cancel moves
            // the order from status 1 to status 10.
            sql.Append("update Orders set OrderStatus=10 where orderID=@orderID");

            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), System.Data.CommandType.Text, new SqlParameter("@orderID", orderID));
        }


        /// <summary>
        /// 更新支付状态
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public virtual int UpdatePaymentStatus(int orderID,DateTime payDate)
        {
            StringBuilder sql = new StringBuilder();
            // Only the procedure name is built here; whatever SP_Order_UpdatePaymentStatus changes
            // for the order and payDate lives in that procedure.
            sql.Append("SP_Order_UpdatePaymentStatus");
            SqlParameter[] p = new SqlParameter[]{new SqlParameter("@orderID",SqlDbType.Int,10),new SqlParameter("@PaymentDate",SqlDbType.DateTime)};
            p[0].Value = orderID;
            p[1].Value = payDate;
            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), System.Data.CommandType.StoredProcedure,p);
        }


        /// <summary>
        /// 检查订单是否参加了优惠活动
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public virtual bool CheckOrderPromotion(int orderID)
        {
            StringBuilder sql = new StringBuilder();
            // Looks only for OrderPromotion rows with PromotionType 2.
            sql.Append("select OrderPromotionID from OrderPromotion where OrderID=@orderID and PromotionType=2");

            int orderPromotionId = SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(sql.ToString(), System.Data.CommandType.Text, new SqlParameter("@orderID", orderID));

            // Any value of zero or below is treated as "no such promotion"; any positive
            // OrderPromotionID gives true.
            if (orderPromotionId <= 0)
            {
                return false;
            }
            else
            {
                return true; 
            }
        }
        /// <summary>
        /// 充话费订单
        /// </summary>
        /// <param name="orderID">订单ID</param>
        /// <param name="collPhone">充值手机号</param>
        /// <returns></returns>
        public virtual int InsertRechargeOrder(int orderID,string collPhone)
        {
            StringBuilder sql = new StringBuilder();
            // Ties a phone number to an order. GetOrderDetail reads it back as its fifth table
            // when the order's type is 5.
            sql.Append("insert into RechargeOrder(OrderID,RechargeNumber) ");
            sql.Append("values(@OrderID,@RechargeNumber) ");
            SqlParameter[] p = new SqlParameter[]{new SqlParameter("@OrderID",SqlDbType.Int,10),new SqlParameter("@RechargeNumber",SqlDbType.VarChar,50)};
            p[0].Value = orderID;
            p[1].Value = collPhone;
            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), System.Data.CommandType.Text, p);
        }


        /// <summary>
        /// 更新订单来源
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool UpdateOrderSource(int orderId, string source)
        {
            // Overwrites OrderSource for one order, keeping at most 50 characters as declared by
            // the parameter.
            string sql = "UPDATE Orders SET OrderSource=@OrderSource WHERE OrderID=@OrderID";

            SqlParameter[] param = new SqlParameter[2] { new SqlParameter("@OrderID", System.Data.SqlDbType.Int), new SqlParameter("@OrderSource", System.Data.SqlDbType.VarChar, 50) };
            param[0].Value = orderId;
            param[1].Value = source;

            // False when no row has this OrderID, because then no row is updated.
            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql, System.Data.CommandType.Text, param) > 0;
        }

         /// <summary>
        /// 获取用户一段时间内达到成功状态的订单
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public DataTable GetOrderListRecently(int userID,DateTime startTime,DateTime endTime)
        {
            StringBuilder sql = new StringBuilder();
            // BETWEEN includes both ends and only OrderStatus 5 counts. If startTime and endTime
            // are both midnight, an order delivered later on the end day is left out.
            sql.Append("SELECT OrderID FROM dbo.Orders WHERE OrderUser=@userID AND DeliverTime BETWEEN  @startTime AND @endTime and OrderStatus=5");
            SqlParameter[] p = new SqlParameter[3] { new SqlParameter("@userID", System.Data.SqlDbType.Int, 4), new SqlParameter("@startTime", System.Data.SqlDbType.DateTime, 4), new SqlParameter("@endTime", System.Data.SqlDbType.DateTime, 4) };
            p[0].Value = userID;
            p[1].Value = startTime;
            p[2].Value =endTime;

            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), System.Data.CommandType.Text, p).Tables[0];
        }

      
        /// <summary>
        /// 根据订单ID获取支付方式
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        
        public int GetPaymentType(int orderID)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select PaymentType from Orders where OrderID=@OrderID ");
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<Int32>(sql.ToString(), System.Data.CommandType.Text, new SqlParameter("@OrderID", orderID));

        }

        /// <summary>
        /// Sets IsComment on every OrderDetail line for this product in the user's orders that have
        /// OrderStatus 5 and OrderType 1 and were delivered strictly before endTime. It returns the
        /// number of lines changed.
        /// </summary>
        public int UpdateCommentStatus(int commentStatus,int productID,int UserID,DateTime endTime)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("update OrderDetail set IsComment=@CommentStatus ");
            sql.Append(" where ProductID=@ProductID and ");
            sql.Append("OrderID  in  ");
            sql.Append("( ");
            sql.Append("select OrderID from Orders  ");
            // The comparison is strict (<), so an order delivered exactly at endTime is not
            // updated, unlike the inclusive BETWEEN in GetOrderListRecently.
            sql.Append("where DeliverTime<@EndTime and  ");
            sql.Append(" OrderUser=@OrderUser and  ");
            sql.Append("OrderStatus=5 and ");
            sql.Append("OrderType=1 ");
            sql.Append(" )");
            SqlParameter[] p = new SqlParameter[4] { new SqlParameter("@CommentStatus", System.Data.SqlDbType.Int,4), new SqlParameter("@ProductID", System.Data.SqlDbType.Int, 10), new SqlParameter("@OrderUser", System.Data.SqlDbType.Int, 6), new SqlParameter("@EndTime", System.Data.SqlDbType.DateTime,4) };
            p[0].Value = commentStatus;
            p[1].Value =productID ;
            p[2].Value = UserID;
            p[3].Value=endTime;
            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), System.Data.CommandType.Text, p);
        }

        public DateTime GetDeliverTime(int OrderID)
        {
            StringBuilder sql = new StringBuilder();
            // SingleOrDefault throws InvalidOperationException if SelectScalar yields more than
            // one value.
            sql.Append("select DeliverTime from Orders where OrderID=@OrderID");
            // An order not delivered yet (NULL DeliverTime) or not found gives DateTime.MinValue, as
            // Order.DeliverTime reads a NULL.
            return SqlGateway.SqlGateway.CreateInstance().SelectScalar<DateTime>(sql.ToString(), System.Data.CommandType.Text,new SqlParameter("@OrderID",OrderID)).SingleOrDefault();
        }
    }


}
