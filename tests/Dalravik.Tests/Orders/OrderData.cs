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
            Db.Exec(@"insert into Product (ProductID, ProductName, CategoryID, SalePrice, AllowSale) values (@p0, N'Ord6 Kettle', 0, 50, 1)
                insert into Product (ProductID, ProductName, CategoryID, SalePrice, AllowSale) values (@p1, N'Ord6 Teapot', 0, 30, 1)
                insert into Product (ProductID, ProductName, CategoryID, SalePrice, AllowSale) values (@p2, N'Ord6 Cup', 0, 5, 1)",
                Kettle, Teapot, Cup);
            Db.Exec(@"insert into Areas (AreaID, AreaName, AreaLevel, ParentID) values (6001, N'Ord6Province', 1, 0)
                insert into Areas (AreaID, AreaName, AreaLevel, ParentID) values (6002, N'Ord6City', 2, 6001)
                insert into Areas (AreaID, AreaName, AreaLevel, ParentID) values (6003, N'Ord6Town', 2, 6001)
                insert into Deliver (DeliverID, DeliverName) values (@p0, N'Ord6 Express')
                insert into Deliver (DeliverID, DeliverName) values (@p1, N'Ord6 Post')", Express, Post);
            // Express: province 6001 pays 10 up to 1 kg and 8 a kg over it, nothing from 200 on;
            // town 6003 has its own rule. Post (207) is switched off (AllowUse 0).
            Db.Exec(@"insert into AreaDelivery (AreaDeliveryID, AreaID, DeliverID, MinAmount, MaxAmount, AllowWeight, BasePrice, ExceedUnitPrice, AllowUse)
                select 6001, 6001, @p0, 0, 200, 1, 10, 8, 1 union all
                select 6002, 6001, @p0, 200, 100000, 1, 0, 8, 1 union all
                select 6003, 6003, @p0, 0, 200, 2, 6, 3, 1 union all
                select 6004, 6001, @p1, 0, 100000, 5, 15, 2, 0", Express, Post);
            Db.Exec(@"insert into InvoiceType (InvoiceTypeID, InvoiceTypeName) values (@p0, N'Ord6 VAT')
                insert into OrderPaymentType (OrderPaymentTypeID, OrderPaymentTypeName, Bankcode, ListOrderID, IsShow) values (@p1, N'Ord6 Bank', 'ORD6', 206, 1)
                insert into OrderPaymentType (OrderPaymentTypeID, OrderPaymentTypeName, Bankcode, ListOrderID, IsShow) values (@p2, N'Ord6 Hidden', 'ORD6H', 207, 0)
                insert into ProductGroup (ProductGroupID, GroupName, GroupPrice, StartDate, EndDate) values (@p3, N'Ord6 Tea set', 75, '2020-01-01', '2099-01-01')",
                Vat, Bank, HiddenBank, TeaSet);
            Db.Exec("insert into UserAddress (UserID, RealName, AreaID, Address, IsDefault) values (60000, N'Ord6', 6002, N'1 Tea Street', 1)");
            return Db.Scalar<int>("select max(UserAddressID) from UserAddress where UserID = 60000");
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
