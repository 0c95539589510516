/*
 * Supports the processing of virtual recharge orders through SqlGateway. SearchVirtualOrder lists
 * paid, eligible orders together with their recharge state. The other methods move an order
 * through a wave: create it, link orders, record picked lines, read them back, lower stock, remove
 * emptied shelf rows and set the final statuses. InsertVirtualWaveOrder, InsertWaveDetail and
 * GetWaveProduct take a wave ID such as the one InsertVirtualWave returns. Each method is a
 * separate gateway call, and no state is shared between them.
 */
using Dalravik.DB.Entity;
using Dalravik.DB.SqlGateway;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace Dalravik.DB.Service
{
    /// <summary>
    /// The class holds no fields; every method builds its own parameters and SQL on each call.
    /// </summary>
    public class VirtualOrderService : ServiceBase
    {
        /// <summary>
        /// 获取虚拟末充值订单，0表示全部
        /// </summary>
        /// <param name="RechargeStatus"></param>
        /// <param name="startDay"></param>
        /// <param name="endDay"></param>
        /// <returns></returns>
        public virtual DataTable SearchVirtualOrder(int RechargeStatus, DateTime startDay, DateTime endDay)
        {
            // All three parameters are always sent, even when the WHERE clause built below does
            // not use them.
            SqlParameter[] sqlParams = new SqlParameter[] { 
                new SqlParameter("@RechargeStatus",SqlDbType.Int),
                new SqlParameter("sDay",SqlDbType.DateTime),
                new SqlParameter("eDay",SqlDbType.DateTime),
            };
            sqlParams[0].Value = RechargeStatus;
            // Without a date range the bounds go as NULL, so out-of-range dates are never sent.
            sqlParams[1].Value = endDay != DateTime.MaxValue ? (object)startDay : DBNull.Value;
            sqlParams[2].Value = endDay != DateTime.MaxValue ? (object)endDay : DBNull.Value;

            StringBuilder sql = new StringBuilder();
            // The base filter keeps orders that have a recharge record with RechargeID above 0, an
            // OrderStatus below 9 and a PaymentStatus above 2. These numeric codes are compared as
            // stored.
            sql.Append("select odv.OrderID,odv.OrderTime,odv.PaymentStatus,odv.OrderStatusName ,pv.ProductSpec,odv.OrderStatus ,odv.PaymentStatusName ,odv.PayAmount ,");
            sql.Append("odv.TotalAmount,odv.OrderStatusName,ro.RechargeNumber,ro.RechargeStatus,odt.ProductID,isnull(odt.Quantity,0) as Quantity,pv.CategoryName from OrdersView as odv ");
            sql.Append("inner join RechargeOrder as ro on odv.OrderID = ro.OrderID inner join OrderDetail as odt on odt.OrderID = odv.OrderID ");
            sql.Append("inner join productView as pv on pv.productID = odt.ProductID  where ro. RechargeID>0 and odv.OrderStatus < 9 and odv .PaymentStatus >2 ");
            // DateTime.MaxValue as the end day means no date range; the start day is then ignored.
            if (endDay != DateTime.MaxValue)
            {
                // Both bounds are exclusive, so an order placed exactly at startDay or endDay is
                // left out.
                sql.Append("and odv.OrderTime > @sDay and odv.OrderTime < @eDay ");
            }
            // A RechargeStatus of 0, or any value not above 0, skips this filter and returns every
            // recharge status.
            if (RechargeStatus > 0)
            {
                sql.Append("and ro.RechargeStatus = @RechargeStatus ");
            }
            sql.Append("order by odv.OrderTime");
            // Only the first table of the DataSet is returned, with rows ordered by OrderTime
            // ascending.
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text, sqlParams).Tables[0];
        }
        /// <summary>
        /// 生成虚拟订单波次，返回波次ID
        /// </summary>
        /// <param name="deliverId"></param>
        /// <param name="subPlantform"></param>
        /// <param name="waveStaff"></param>
        /// <param name="actionStaff"></param>
        /// <param name="orderCount"></param>
        /// <param name="quantity"></param>
        /// <param name="wareHouse"></param>
        /// <returns></returns>
        public virtual int InsertVirtualWave(int deliverId, int subPlantform, string waveStaff, string actionStaff, int orderCount, int quantity, int wareHouse)
        {
            // The seven values are passed to SP_VirtualMakeWave by parameter name. orderCount and
            // quantity are sent as given; they are not computed here.
            SqlParameter[] sqlParams = new SqlParameter[] { 
                new SqlParameter("@DeliverID",SqlDbType.Int),
                new SqlParameter("@subPlantform",SqlDbType.Int),
                new SqlParameter("@WaveStaff",SqlDbType.VarChar,50),
                new SqlParameter("@ActionStaff",SqlDbType.VarChar,50),
                new SqlParameter("@OrderCount",SqlDbType.Int),
                new SqlParameter("@quantity",SqlDbType.Int),
                new SqlParameter("@WareHouse",SqlDbType.Int),
            };
            sqlParams[0].Value = deliverId;
            sqlParams[1].Value = subPlantform;
            sqlParams[2].Value = waveStaff;
            sqlParams[3].Value = actionStaff;
            sqlParams[4].Value = orderCount;
            sqlParams[5].Value = quantity;
            sqlParams[6].Value = wareHouse;
            // The stored procedure creates the wave and returns its ID as the first column of the
            // first row.
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>("SP_VirtualMakeWave", CommandType.StoredProcedure, sqlParams);
        }
        /// <summary>
        /// 插入波次订单
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="waveId"></param>
        public virtual void InsertVirtualWaveOrder(int orderId, int waveId)
        {
            StringBuilder sql = new StringBuilder();
            // For every row this method inserts, SubShelfNO, PackCount and IsCheck are fixed at 1
            // and WaveType at 2; only the order and wave IDs vary. Nothing here stops the same
            // order from being inserted into a wave twice.
            sql.Append("insert into dbo.WaveOrder (OrderID,WaveID,SubShelfNO,PackCount,IsCheck,WaveType) values (@OrderID,@WaveID,1,1,1,2)");
            SqlParameter[] sqlParams = new SqlParameter[] { 
                new SqlParameter("@OrderID",SqlDbType.Int),
                new SqlParameter("@WaveID",SqlDbType.Int),
            };
            sqlParams[0].Value = orderId;
            sqlParams[1].Value = waveId;
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), CommandType.Text, sqlParams);
        }
        /// <summary>
        /// 获取某订单及相应货架商品数量
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="wareHouse"></param>
        public virtual DataSet GetOrderAndShelfDetail(int orderId, int wareHouse)
        {
            SqlParameter[] sqlParams = new SqlParameter[] { 
                new SqlParameter("@OrderID",SqlDbType.Int),
                new SqlParameter("@WareHouse",SqlDbType.Int),
            };
            sqlParams[0].Value = orderId;
            sqlParams[1].Value = wareHouse;
            // Returns the whole DataSet from SP_GetOrderAndShelfDetail and leaves the caller to
            // pick its tables.
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet("SP_GetOrderAndShelfDetail", CommandType.StoredProcedure, sqlParams);
        }
        /// <summary>
        /// 插入波次详情
        /// </summary>
        /// <param name="wd"></param>
        public virtual void InsertWaveDetail(WaveDetail wd)
        {
            // The VALUES list names no columns, so the eight parameters must follow the WaveDetail
            // table's column order. Each parameter takes its value directly from the matching
            // WaveDetail property.
            string sql = "INSERT INTO WaveDetail VALUES(@WaveID,@OrderDetailID,@ProductID,@ShelfID,@Quantity,@LPNID,@SubShelfCheck,@ProductCost)";
            SqlParameter[] sqlParams = new SqlParameter[] {
                new SqlParameter("@WaveID",SqlDbType.Int),
                new SqlParameter("@OrderDetailID",SqlDbType.Int),
                new SqlParameter("@ProductID",SqlDbType.Int),
                new SqlParameter("@ShelfID",SqlDbType.VarChar),
                new SqlParameter("@Quantity",SqlDbType.SmallInt),
                new SqlParameter("@LPNID",SqlDbType.Int),
                new SqlParameter("@SubShelfCheck",SqlDbType.Bit),
                new SqlParameter("@ProductCost",SqlDbType.Decimal),
            };
            sqlParams[0].Value = wd.WaveID;
            sqlParams[1].Value = wd.OrderDetailID;
            sqlParams[2].Value = wd.ProductID;
            sqlParams[3].Value = wd.ShelfID;
            // Quantity is sent as SmallInt and SubShelfCheck as Bit, so the WaveDetail values must
            // fit those SQL types.
            sqlParams[4].Value = wd.Quantity;
            sqlParams[5].Value = wd.LPNID;
            sqlParams[6].Value = wd.SubShelfCheck;
            sqlParams[7].Value = wd.ProductCost;
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql, CommandType.Text, sqlParams);
        }
        /// <summary>
        /// 获取某波次某订单中商品信息
        /// </summary>
        /// <param name="waveID"></param>
        /// <param name="orderID"></param>
        public virtual DataSet GetWaveProduct(int waveID, int orderID)
        {
            StringBuilder sql = new StringBuilder();
            // Sums the wave's rows for the order's detail lines per product, shelf and LPN. For
            // example, two rows for product 5 on the same shelf and LPN, with quantities 2 and 3,
            // come back as one row with Quantity 5.
            sql.Append("select ProductID,sum(Quantity) as Quantity,ShelfID,LPNID from dbo.WaveDetail where WaveID = @WaveID and OrderDetailID in (select OrderDetailID from OrderDetail where OrderID = @OrderID) group by ProductID,ShelfID,LPNID");
            SqlParameter[] sqlParams = new SqlParameter[] { 
                new SqlParameter("@WaveID",SqlDbType.Int),
                new SqlParameter("@OrderID",SqlDbType.Int),
            };
            sqlParams[0].Value = waveID;
            sqlParams[1].Value = orderID;
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text, sqlParams);
        }
        /// <summary>
        /// 判断订单是否缺货
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public virtual int GetOrderInventory(int orderID)
        {
            StringBuilder sql = new StringBuilder();
            // The smallest Inventory among the order's detail lines.
            sql.Append("select min(inv.Inventory) from OrderDetail as odt inner join InventoryView as inv on odt.ProductID = inv.ProductID where odt.OrderID = @OrderID");
            SqlParameter[] sqlParams = new SqlParameter[] { 
                new SqlParameter("@OrderID",SqlDbType.Int),
            };
            sqlParams[0].Value = orderID;
            // If an order's lines have inventories of 5, 0 and 12, the result is 0. A result of 0
            // or less therefore means at least one product on the order has no stock.
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(sql.ToString(), CommandType.Text, sqlParams);
        }
        /// <summary>
        /// 更改全库和货架库存
        /// </summary>
        /// <param name="productID"></param>
        /// <param name="quantity"></param>
        /// <param name="LPNID"></param>
        /// <param name="shelfID"></param>
        /// <param name="wareHouse"></param>
        public virtual void UpdateInventory(int productID, int quantity, int LPNID, string shelfID, int wareHouse)
        {
            StringBuilder sql = new StringBuilder();
            // Both updates run as one batch and subtract the same @Quantity. With Inventory 10, a
            // shelf Quantity of 4 and quantity 3, the values become 7 and 1. A negative quantity
            // raises both counts instead.
            sql.AppendLine("update dbo.Inventory set Inventory = Inventory - @Quantity where ProductID = @ProductID and WareHouse = @WareHouse ");
            // The shelf row is matched by shelf, LPN and warehouse but not by product, while the
            // Inventory row is matched by product and warehouse. A shelf row that reaches 0 stays
            // until DeleteShelfDetail runs.
            sql.AppendLine("update dbo.ShelfDetail set Quantity = Quantity-@Quantity where ShelfID = @ShelfID and LPNID = @LPNID and WareHouse = @WareHouse ");
            SqlParameter[] sqlParams = new SqlParameter[] { 
                new SqlParameter("@ProductID",SqlDbType.Int),
                new SqlParameter("@Quantity",SqlDbType.Int),
                new SqlParameter("@LPNID",SqlDbType.Int),
                new SqlParameter("@ShelfID",SqlDbType.VarChar,50),
                new SqlParameter("@WareHouse",SqlDbType.Int),
            };
            sqlParams[0].Value = productID;
            sqlParams[1].Value = quantity;
            sqlParams[2].Value = LPNID;
            sqlParams[3].Value = shelfID;
            sqlParams[4].Value = wareHouse;
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), CommandType.Text, sqlParams);
        }
        /// <summary>
        /// 删除商品数量等于0的shelfDetail行
        /// </summary>
        public virtual void DeleteShelfDetail()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("delete from dbo.ShelfDetail where Quantity = 0");
            // Removes zero-quantity rows in every warehouse, including rows that UpdateInventory
            // has just brought to 0; rows below 0 stay. The query takes no parameters, so null is
            // passed as the array.
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), CommandType.Text, null);
        }
        /// <summary>
        /// 修改虚拟订单状态
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="RechargeStaff"></param>
        /// <param name="OrderStatus"></param>
        /// <param name="RechargeStatus"></param>
        /// <param name="DeliverStatus"></param>
        public virtual void UpdateVirtualOrderStatus(int orderID, string RechargeStaff, int OrderStatus, int RechargeStatus, int DeliverStatus)
        {
            StringBuilder sql = new StringBuilder();
            // OrderStatusCode.Finish is the only case that also writes DeliverStatus and stamps
            // DeliverTime. For any other status, the DeliverStatus argument is sent but not used.
            if (OrderStatus == (int)OrderStatusCode.Finish)
            {
                sql.Append("update orders set OrderStatus = @OrderStatus,DeliverStatus=@DeliverStatus,DeliverTime=getdate() where orderID = @OrderID ");
            }
            else
            {
                sql.Append("update orders set OrderStatus = @OrderStatus where orderID = @OrderID ");
            }
            // The recharge record is updated in the same batch for every status, and RechargeTime
            // is always stamped with the server's current time.
            sql.Append("update RechargeOrder set RechargeStatus = @RechargeStatus,RechargeStaff = @RechargeStaff,RechargeTime=getdate() where orderID = @OrderID ");
            // OrderStatus, RechargeStatus and DeliverStatus are sent as TinyInt, so each must fit
            // in the range 0 to 255.
            SqlParameter[] sqlParams = new SqlParameter[] { 
                new SqlParameter("@OrderID",SqlDbType.Int),
                new SqlParameter("@RechargeStaff",SqlDbType.VarChar),
                new SqlParameter("@OrderStatus",SqlDbType.TinyInt),
                new SqlParameter("@RechargeStatus",SqlDbType.TinyInt),
                new SqlParameter("@DeliverStatus",SqlDbType.TinyInt),
            };
            sqlParams[0].Value = orderID;
            sqlParams[1].Value = RechargeStaff;
            sqlParams[2].Value = OrderStatus;
            sqlParams[3].Value = RechargeStatus;
            sqlParams[4].Value = DeliverStatus;
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(sql.ToString(), CommandType.Text, sqlParams);
        }
    }
}
