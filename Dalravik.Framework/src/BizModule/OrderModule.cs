/*
 * Wraps OrderService, and AreasService in one case, as the order business layer. Every method gets
 * an OrderService from ServiceFactory on each call, and the class keeps no state of its own
 * between calls. Most methods pass their arguments through and return the service result
 * unchanged. A few do their own work. GetPromotionCode and GetPaymentTypeInfo filter a full list
 * in memory. GetDeliveryAreaFee walks up the area hierarchy to find a delivery rule and prices it
 * by weight. GetOrderDetail takes the user ID from MemberTicket.Current rather than from a
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.Web;
using Dalravik.Framework.Service;
using Dalravik.Framework.Member;

namespace Dalravik.Framework.BizModule
{
    /// <summary>
    /// 订单业务层
    /// </summary>
    public class OrderModule : BizModule
    {
        /// <summary>
        /// 获取发票类型
        /// </summary>
        public virtual IList<InvoiceType> GetInvoiceType()
        {
            // Returns the service's invoice type list as it is, with no filtering or caching added
            // here.
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            return OService.GetInvoiceTypeList();
        }


        /// <summary>
        /// 创建订单
        /// </summary>
        /// <param name="newOrder">newOrder</param>
        public virtual int CreateOrder(Order newOrder)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            // Forwards the order alone, and the int result is whatever OrderService.CreateOrder
            // returns.
            return OService.CreateOrder(newOrder);
        }

        /// <summary>
        /// 创建订单
        /// </summary>
        /// <param name="newOrder">newOrder</param>
        /// <param name="detailList">detailList</param>
        /// <param name="code">code</param>
        public virtual int CreateOrder(Order newOrder, IList<OrderDetail> detailList, IList<OrderPromotion> promotionList, Invoice invoice, string code)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            // Hands the order, its detail lines, promotions, invoice and code to a single service
            // call. The module does no checks of its own on the lists or the code before
            // forwarding.
            return OService.CreateOrder(newOrder, detailList, promotionList, invoice, code);
        }

        /// <summary>
        /// 创建团购订单
        /// </summary>
        public virtual int CreateGpasOrder(int groupPurchaseID, Order newOrder, IList<OrderDetail> detailList,string code)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            // The group purchase ID goes first, ahead of the order. Unlike the general overload,
            // there is no promotion list or invoice argument.
            return OService.CreateGpasOrder(groupPurchaseID, newOrder, detailList, code);
        }

        /// <summary>
        /// 插入一条订单活动记录
        /// </summary>
        /// <param name="orderID">订单ID</param>
        /// <param name="promotionList">活动</param>
        public virtual int CreateOrderPromotion(int orderID, IList<OrderPromotion> promotionList)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            return OService.CreateOrderPromotion(orderID, promotionList);
        }

        public virtual  void AddProductToOrder(int orderid, int productid, decimal price, short quantity, bool isgift)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            // Returns nothing, so a failure can only surface as an exception from the service.
            OService.AddProductToOrder(orderid, productid, price, quantity, isgift);
        }


        /// <summary>
        /// 获取优惠劵
        /// </summary>
        /// <param name="code">code</param>
        public virtual PromotionCode GetPromotionCode(string code)
        {
            OrderService service = ServiceFactory.CreateService<OrderService>();
            // The whole code list is loaded and then filtered in memory on each call, rather than
            // looked up by value.
            IList<PromotionCode> list = service.GetPromotionCodeList();
            // Matching ignores case, so "abc12" finds a code stored as "ABC12". A null or unknown
            // code gives null.
            return list.FirstOrDefault(pc => pc.CodeValue.Equals(code, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 验证优惠代码
        /// </summary>
        /// <param name="code">code</param>
        /// <param name="userID">userID</param>
        public virtual bool ValidPromotionCode(string code, int userID)
        {
             OrderService service = ServiceFactory.CreateService<OrderService>();
            return service.ValidUsePromotionCode(code, userID);
        }

        /// <summary>
        /// 优惠代码是否已使用
        /// </summary>
        public virtual int ValidPromotionNumber(string code)
        {
            OrderService service = ServiceFactory.CreateService<OrderService>();
            return service.ValidUseNumber(code);
        }

        /// <summary>
        /// 获取优惠活动
        /// </summary>
        public virtual IList<PromotionAction> GetPromotionAction()
        {
            OrderService service = ServiceFactory.CreateService<OrderService>();
            return service.GetPromotionAction();
        }


        /// <summary>
        /// 获取配送区域
        /// </summary>
        public virtual IList<AreaDelivery> GetDeliveryArea()
        {
            OrderService service = ServiceFactory.CreateService<OrderService>();
            return service.GetDeliverArea();
        }

        /// <summary>
        /// 获取地区或配送区域运费
        /// </summary>
        public virtual decimal GetDeliveryAreaFee(string areaName,int deliveryID,decimal orderAmount,decimal orderWeight,decimal freePice)
        {
            // Finds the delivery rule for the named area or, failing that, its nearest ancestor,
            // then prices it by weight. 0 is returned both when nothing matches and when the fee
            // really is zero.
            OrderService Oservice = ServiceFactory.CreateService<OrderService>();
            AreasService Aservice = ServiceFactory.CreateService<AreasService>();
            IList<AreaDelivery> adList = Oservice.GetDeliverArea();
            IList<Areas> areaList = Aservice.Areas();
            // The area name must match exactly, case included. An unknown name returns 0 at once.
            Areas selArea = areaList.FirstOrDefault(a => a.AreaName == areaName);
            if (selArea == null)
            {
                return 0.00m;
            }

            AreaDelivery search = null;
            do
            {
                // A rule matches when the order amount lies in [MinAmount, MaxAmount), the area is
                // the current one and the delivery method is deliveryID. An amount equal to
                // MaxAmount falls to the next band.
                search = adList.FirstOrDefault(ad => ad.MinAmount <= orderAmount && ad.MaxAmount > orderAmount && ad.AreaID == selArea.AreaID && ad.DeliverID == deliveryID);

                // Climbs one level to the parent area. The loop ends as soon as a rule is found or
                // an area has no parent in the list, so a rule on a parent area covers child areas
                // that have none of their own.
                selArea = areaList.FirstOrDefault(a => a.AreaID == selArea.ParentID);

            } while (selArea != null && search==null );

            if (search == null)
            {
                return 0.00m;
            }
             

            decimal _totalAmount;
            // Only a weight strictly below AllowWeight keeps the plain base price. A weight equal
            // to it takes the else branch with zero excess.
            if (search.AllowWeight > orderWeight)
            {
                _totalAmount = search.BasePrice;
            }
            else
            {
                // Example: BasePrice 10, ExceedUnitPrice 2, AllowWeight 1 and weight 2.3 give 10 +
                // 2 × 1.3 = 12.6, which is rounded up to 13. Math.Ceiling applies only on this
                // branch.
                _totalAmount = Math.Ceiling(search.BasePrice + search.ExceedUnitPrice * (orderWeight - search.AllowWeight));
            }

            if (freePice >= 0)
            {
                // A non-negative freePice replaces the base price but keeps the weight surcharge.
                // With the 13 above and freePice 5, the fee is 13 − 10 + 5 = 8. A negative value
                // leaves the fee as it is.
                _totalAmount = _totalAmount - search.BasePrice + freePice;
            }
            return _totalAmount;
        }

        public virtual decimal GetDeliveryAddressFee(int addressID, int deliveryID, decimal orderAmount, decimal orderWeight)
        {
            OrderService Oservice = ServiceFactory.CreateService<OrderService>(); 

            // The address-based fee for one delivery method is worked out entirely by the service,
            // not by the area walk above.
            return Oservice.GetDeliverAddressFee(addressID, deliveryID, orderAmount, orderWeight);
        }

        /// <summary>
        /// 获取会员所有地址或指定默认地址的配送费用
        /// </summary>
        public virtual System.Data.DataTable GetDeliveryAddressFee(int addressID, decimal orderAmount, decimal orderWeight)
        {
            OrderService Oservice = ServiceFactory.CreateService<OrderService>();

            // Same name without deliveryID, but the service gives back a DataTable instead of a
            // single decimal.
            return Oservice.GetDeliverAddressFee(addressID, orderAmount, orderWeight);
        }

        /// <summary>
        /// 配送方式
        /// </summary>
        public virtual IList<Deliver> GetDeliverList()
        {
            OrderService service = ServiceFactory.CreateService<OrderService>();
            return service.GetDeliverList();
        }


        /// <summary>
        /// 获取支付方试
        /// </summary>
        public virtual IList<OrderPaymentType> GetPaymentType()
        {
            OrderService service = ServiceFactory.CreateService<OrderService>();
            return service.GetPaymentType();
        }


        /// <summary>
        /// 获取支付方试
        /// </summary>
        public virtual OrderPaymentType GetPaymentTypeInfo(byte paymentTypeID)
        {
            OrderService service = ServiceFactory.CreateService<OrderService>();
            IList<OrderPaymentType> list = service.GetPaymentType();
            // Returns the first payment type whose ID matches, or null if none does. The filter
            // runs twice, once to test and once to fetch.
            if (list.Where(p => p.OrderPaymentTypeID == paymentTypeID).Count() > 0)
            {
                return list.Where(p => p.OrderPaymentTypeID == paymentTypeID).ToList()[0];
            }
            return null;
        }

        /// <summary>
        /// 获取会员订单
        /// </summary>
        /// <param name="userID">userID</param>
        public virtual System.Data.DataTable GetUserOrder(int userID)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            return OService.GetUserOrder(userID);
        }

        public virtual System.Data.DataTable GetUserOrder(int userID,int topSize)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            // The overloads differ only in the extra argument passed through: topSize here, pName
            // further down.
            return OService.GetUserOrder(userID,topSize);
        }

        /// <summary>
        /// 获取订单表
        /// </summary>
        public virtual Order GetOrder(int orderID)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            return OService.GetOrder(orderID);
        }

        /// <summary>
        /// 获取订单活动
        /// </summary>
        public virtual IList<OrderPromotion> GetOrderPromotion(int orderID)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            return OService.GetOrderPromotion(orderID);
        }

        /// <summary>
        /// 获取会员订单
        /// </summary>
        /// <param name="pName">pName</param>
        /// <param name="userID">userID</param>
        public virtual System.Data.DataTable GetUserOrder(int userID, string pName)
        { 
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            return OService.GetUserOrder(userID, pName);
        }


        /// <summary>
        /// 获取订单明细
        /// </summary>
        /// <param name="orderID">orderID</param>
        /// <returns>订单明细</returns>
        public virtual System.Data.DataSet GetOrderDetail(int orderID)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            // The user ID is read from MemberTicket.Current, so the lookup is tied to the current
            // member rather than to an ID the caller supplies.
            return OService.GetOrderDetail(orderID, MemberTicket.Current.UserID);
        }

        /// <summary>
        /// 取消订单
        /// </summary>
        /// <param name="orderID">orderID</param>
        public virtual int CancelOrder(int orderID)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            return OService.CancelOrder(orderID);
        }
        public virtual int UpdatePaymentStatus(int orderID, DateTime payDate)
        {
            OrderService OService = ServiceFactory.CreateService<OrderService>();
            // payDate is passed through as given, and the module does not default it to the
            // current time.
            return OService.UpdatePaymentStatus(orderID, payDate);
        } 
        /// <summary>
        /// 是否有红包优惠
        /// </summary>
        public virtual bool CheckOrderPromotion(int orderID)
        {
            return ServiceFactory.CreateService<OrderService>().CheckOrderPromotion(orderID);
        }

        /// <summary>
        /// 话费充值订单
        /// </summary>
        public virtual int InsertRechargeOrder(int orderID,string collPhone)
        {
            return ServiceFactory.CreateService<OrderService>().InsertRechargeOrder(orderID, collPhone);
        }

        /// <summary>
        /// This method and the ones after it are not virtual, unlike the rest of the class, so a
        /// derived module cannot override them.
        /// </summary>
        public System.Data.DataTable GetOrderListRecently(int userID, DateTime startTime, DateTime endTime)
        {
            return ServiceFactory.CreateService<OrderService>().GetOrderListRecently(userID, startTime, endTime);
        }

        public int GetPaymentType(int orderID)
        {
            return ServiceFactory.CreateService<OrderService>().GetPaymentType(orderID);
        }

        public int UpdateCommentStatus(int commentStatus, int productID,int UserID, DateTime endTime)
        {
            return ServiceFactory.CreateService<OrderService>().UpdateCommentStatus(commentStatus, productID, UserID, endTime);
        }

        public DateTime GetDeliverTime(int OrderID)
        {
            return ServiceFactory.CreateService<OrderService>().GetDeliverTime(OrderID);
        }
    }
}
