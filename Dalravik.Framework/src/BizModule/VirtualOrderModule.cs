/*
 * Builds picking waves for virtual orders and lists virtual orders by recharge status and date
 * range. InsertVirtualWaveInfo first checks that the smallest order stock covers the whole wave
 * quantity. If it does, the method creates one wave, splits each order line over shelf rows,
 * inserts the wave details, books the inventory from them and sets each order's status. If the
 * check fails, every listed order is only marked. All database work goes through one
 * VirtualOrderService instance held by the module.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;

namespace Dalravik.Framework.BizModule
{
    /// <summary>
    /// 虚拟订单业务组件
    /// </summary>
    public class VirtualOrderModule : BizModule
    {
        /// <summary>
        /// Created once per module instance through ServiceFactory; every query and update in this
        /// class uses it.
        /// </summary>
        private VirtualOrderService ods = ServiceFactory.CreateService<VirtualOrderService>();

        /// <summary>
        /// Each day string gets a time appended, " 00:00:00" for the start and " 23:59:59" for the
        /// end, so the range covers the whole end day. A string DateTime.Parse cannot read throws
        /// FormatException.
        /// </summary>
        public virtual DataTable SearchVirtualOrderList(int RechargeStatus, string startDay, string endDay)
        {
            DateTime start;
            DateTime end;
            // If either string is empty, both bounds go to SearchVirtualOrder as DateTime.MaxValue
            // instead of a parsed range.
            if (startDay == "" || endDay == "")
            {
                start = DateTime.MaxValue;
                end = DateTime.MaxValue;
            }
            else 
            {
                start = DateTime.Parse(startDay+" 00:00:00");
                end = DateTime.Parse(endDay+" 23:59:59");
            }
            return ods.SearchVirtualOrder(RechargeStatus, start, end);
        }

        /// <summary>
        /// 插入虚拟订单波次
        /// </summary>
        public virtual void InsertVirtualWaveInfo(int deliverId, int subPlantform, string waveStaff, string actionStaff, int orderCount, int quantityAll, string[] orderIDs, int wareHouse)
        {    
            // orderIDs must hold numeric strings, or int.Parse throws. The check is
            // all-or-nothing: either the whole list is waved or no order is waved. With an empty
            // list, inventory stays 0, so the wave branch runs only when quantityAll is 0 or less.
            int i = 1;
            int orderID = 0;
            bool allocating = true;
            int quantity = 0;
            int inventory = 0;
            // The smallest stock among the orders is the value compared with quantityAll.
            for (int j = 0; j < orderIDs.Length; j++)
            {
                orderID = int.Parse(orderIDs[j]);
                // Example: order stocks 10, 4 and 7 give 4. With quantityAll 5 the check fails and
                // the else branch runs.
                inventory = j == 0 ? ods.GetOrderInventory(orderID) : Math.Min(inventory, ods.GetOrderInventory(orderID));
            }
            if (inventory >= quantityAll)
            {
                try
                {
                    // The wave row is inserted first because its id links every wave order and
                    // wave detail written below.
                    int waveid = ods.InsertVirtualWave(deliverId, subPlantform, waveStaff, actionStaff, orderCount, quantityAll, wareHouse);
                    for (int n = 0; n < orderIDs.Length; n++)
                    {
                        orderID = int.Parse(orderIDs[n]);
                        // Tables[0] holds the order lines (ProductID, Quantity, OrderDetailID).
                        // Tables[1] holds the shelf rows (ProductID, Quantity, LPNID, ShelfID,
                        // ReceivingPrice).
                        DataSet ds = ods.GetOrderAndShelfDetail(orderID, wareHouse);                       
                        ods.InsertVirtualWaveOrder(orderID, waveid);
                        i++;
                        // Quantity of the order's lines that the shelf rows could not cover.
                        int shortage = 0;
                        {
                            for (int m = 0; m < ds.Tables[0].Rows.Count; m++)
                            {
                                allocating = true;
                                int productId = int.Parse(ds.Tables[0].Rows[m]["ProductID"].ToString());
                                quantity = int.Parse(ds.Tables[0].Rows[m]["Quantity"].ToString());
                                List<WaveDetail> detailAdd = new List<WaveDetail>();
                                // Picks only shelf rows for the same product that have a positive
                                // quantity, in the order Tables[1] returns them.
                                IEnumerable<DataRow> detail = from dr in ds.Tables[1].AsEnumerable()
                                                              where int.Parse(dr["ProductID"].ToString()) == productId && int.Parse(dr["Quantity"].ToString()) > 0
                                                              select dr;
                                var drs = detail.GetEnumerator();
                                // Stops once the line is fully covered or the shelf rows run out;
                                // a short line is left partly allocated and its order is marked short.
                                while (quantity > 0 && allocating && drs.MoveNext())
                                {
                                    var dr = drs.Current;
                                    // Example: a line needs 5 and the shelf rows hold 3, then 4.
                                    // The first row is not larger, so it gives a detail of 3 and 2
                                    // remain. The second row holds 4, which is more than 2, so it
                                    // gives a detail of 2 and the quantity reaches 0.
                                    if (int.Parse(dr["Quantity"].ToString()) > quantity)
                                    {
                                        var waveDetail = new WaveDetail();
                                        waveDetail.LPNID = int.Parse(dr["LPNID"].ToString());
                                        waveDetail.OrderDetailID = int.Parse(ds.Tables[0].Rows[m]["OrderDetailID"].ToString());
                                        waveDetail.ProductID = productId;
                                        // Quantities go into a short, so a value above 32767
                                        // throws OverflowException here or at the row quantity
                                        // below.
                                        waveDetail.Quantity = short.Parse(quantity.ToString());
                                        waveDetail.ShelfID = dr["ShelfID"].ToString();
                                        waveDetail.SubShelfCheck = false;
                                        waveDetail.WaveID = waveid;
                                        waveDetail.ProductCost = decimal.Parse(dr["ReceivingPrice"].ToString());
                                        detailAdd.Add(waveDetail);
                                        quantity = 0;
                                    }
                                    else
                                    {
                                        var waveDetail = new WaveDetail();
                                        waveDetail.LPNID = int.Parse(dr["LPNID"].ToString());
                                        waveDetail.OrderDetailID = int.Parse(ds.Tables[0].Rows[m]["OrderDetailID"].ToString());
                                        waveDetail.ProductID = productId;
                                        waveDetail.Quantity = short.Parse(dr["Quantity"].ToString());
                                        waveDetail.ShelfID = dr["ShelfID"].ToString();
                                        waveDetail.SubShelfCheck = false;
                                        waveDetail.WaveID = waveid;
                                        waveDetail.ProductCost = decimal.Parse(dr["ReceivingPrice"].ToString());
                                        detailAdd.Add(waveDetail);
                                        quantity = quantity - waveDetail.Quantity;
                                    }
                                }
                                // A line's details are written only after its allocation loop
                                // ends, one InsertWaveDetail call per detail.
                                foreach (var item in detailAdd.ToArray())
                                {
                                    ods.InsertWaveDetail(item);
                                }
                                // Example: a line needs 5 and the only shelf row holds 3. The loop
                                // leaves 2, which is added here, so the order counts as short.
                                shortage += quantity;
                            }
                        }
                        {
                            DataSet theProduct = new DataSet();
                            // Reads back the details just inserted for this wave and order. The
                            // inventory update therefore depends on the InsertWaveDetail calls
                            // above having run first.
                            theProduct = ods.GetWaveProduct(waveid, orderID);
                            foreach (DataRow dr in theProduct.Tables[0].Rows)
                            {
                                ods.UpdateInventory(int.Parse(dr["ProductID"].ToString()), int.Parse(dr["Quantity"].ToString()), int.Parse(dr["LPNID"].ToString()), dr["ShelfID"].ToString(), wareHouse);
                            }
                            ods.DeleteShelfDetail();
                            // A short order gets 2 in both status slots. A fully covered order
                            // gets OrderStatusCode.Finish and 5.
                            ods.UpdateVirtualOrderStatus(orderID,"dianqu",shortage > 0 ? 2 : (int)OrderStatusCode.Finish,2,shortage > 0 ? 2 : 5);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                // Only reached when the inventory check fails: every order of the list is marked.
                foreach (string id in orderIDs)
                {
                    orderID = int.Parse(id);
                    // Ids of 0 or less are skipped. A non-numeric id throws before this check.
                    if (orderID > 0)
                    {
                        ods.UpdateVirtualOrderStatus(orderID,"dianqu",2,2,2);
                    }
                }
            }
        }
    }
}
