using System;
using System.IO;
using System.Web;
using Dalravik.DB.Entity;
using Dalravik.Framework.Member;
using Dalravik.Tests.Support;

namespace Dalravik.Tests.Orders
{
    /// <summary>
    /// Data the order tests share, inserted once per run (ids 6001-6099, deliverer 206/207):
    /// three products, a province with two cities, delivery fee rules, an address in one city,
    /// an invoice type, payment types and a product group. Each test orders as its own member id.
    /// </summary>
    internal static class OrderData
    {
        public const int Kettle = 6001, Teapot = 6002, Cup = 6003, TeaSet = 6001;
        public const byte Express = 206, Post = 207, Vat = 206, Bank = 206, HiddenBank = 207;
        private static readonly object Gate = new object();
        private static int _address;

        /// <summary>An address of member 60000 in city "Ord6City" (area 6002, in province 6001).</summary>
        public static int Address
        {
            get
            {
                lock (Gate)
                {
                    if (_address == 0)
                        _address = Insert();
                    return _address;
                }
            }
        }

        private static int Insert()
        {
            Db.Insert("Product (ProductID, ProductName, CategoryID, SalePrice, AllowSale)", new object[] { Kettle, "Ord6 Kettle", 0, 50m, true },
                new object[] { Teapot, "Ord6 Teapot", 0, 30m, true }, new object[] { Cup, "Ord6 Cup", 0, 5m, true });
            Db.Insert("Areas (AreaID, AreaName, AreaLevel, ParentID)", new object[] { 6001, "Ord6Province", 1, 0 },
                new object[] { 6002, "Ord6City", 2, 6001 }, new object[] { 6003, "Ord6Town", 2, 6001 });
            Db.Insert("Deliver (DeliverID, DeliverName)", new object[] { Express, "Ord6 Express" }, new object[] { Post, "Ord6 Post" });
            // Express: province 6001 pays 10 up to 1 kg and 8 a kg over it, nothing from 200 on;
            // town 6003 has its own rule. Post (207) is switched off (AllowUse 0).
            Db.Insert("AreaDelivery (AreaDeliveryID, AreaID, DeliverID, MinAmount, MaxAmount, AllowWeight, BasePrice, ExceedUnitPrice, AllowUse)",
                new object[] { 6001, 6001, Express, 0m, 200m, 1m, 10m, 8m, true },
                new object[] { 6002, 6001, Express, 200m, 100000m, 1m, 0m, 8m, true },
                new object[] { 6003, 6003, Express, 0m, 200m, 2m, 6m, 3m, true },
                new object[] { 6004, 6001, Post, 0m, 100000m, 5m, 15m, 2m, false });
            Db.Insert("InvoiceType (InvoiceTypeID, InvoiceTypeName)", new object[] { Vat, "Ord6 VAT" });
            Db.Insert("OrderPaymentType (OrderPaymentTypeID, OrderPaymentTypeName, Bankcode, ListOrderID, IsShow)",
                new object[] { Bank, "Ord6 Bank", "ORD6", 206, true }, new object[] { HiddenBank, "Ord6 Hidden", "ORD6H", 207, false });
            Db.Insert("ProductGroup (ProductGroupID, GroupName, GroupPrice, StartDate, EndDate)", new object[] { TeaSet, "Ord6 Tea set", 75m, new DateTime(2020, 1, 1), new DateTime(2099, 1, 1) });
            Db.Insert("UserAddress (UserID, RealName, AreaID, Address, IsDefault)", new object[] { 60000, "Ord6", 6002, "1 Tea Street", true });
            return Db.Scalar<int>("select max(UserAddressID) from UserAddress where UserID = @p0", 60000);
        }

        /// <summary>An order of 130 (paid online through <see cref="Bank"/>) for the member.</summary>
        public static Order NewOrder(int userID)
        {
            return new Order
            {
                OrderUser = userID, OrderStatus = 1, OrderType = 1, PaymentType = Bank, OrderTime = DateTime.Now,
                TotalAmount = 130m, PayAmount = 140m, UserAddress = Address, DeliverID = Express, DeliverAmount = 10m,
                TotalWeight = 1.5m, RequestTime = "any", RequestContent = ""
            };
        }

        public static OrderDetail Line(int productID, decimal price, short quantity)
        {
            return new OrderDetail { ProductID = productID, UnitPrice = price, Quantity = quantity };
        }

        /// <summary>Runs the call as a page does for a signed-in member (MemberTicket.Current).</summary>
        public static T AsMember<T>(int userID, Func<T> call)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            try
            {
                MemberTicket.DeserializeToHttpContext(MemberTicket.SerializeToXml(new MemberTicket(userID, "ord6", "ord6@shop.example")));
                return call();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
