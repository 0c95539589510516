using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Dalravik.DB.Entity;
using Dalravik.Framework.BizModule;

namespace Dalravik.Example
{
    /// <summary>
    /// Starts the SQL Server stand-in with the schema script, then registers a user, adds an
    /// address, reads the categories, places an order with two lines and reads the user's orders
    /// back, through the library's own modules.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Goes five folders up from the build output, e.g. from
            // examples/Dalravik.Example/bin/Debug/<framework>/ to the repository root, so the
            // paths below depend on that build layout.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            string dataSource = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["SqlServer"].ConnectionString).DataSource;
            var start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --script \"{2}\"",
                Path.Combine(root, "stubs/SqlServer/bin/Release/net10.0/SqlServerStandIn.dll"),
                dataSource.Substring(dataSource.IndexOf(',') + 1),
                Path.Combine(root, "Dalravik.DB/sql/Dalravik.sql")))
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (Process server = Process.Start(start))
            {
                if (server.StandardOutput.ReadLine() == null)
                    return 1;
                try
                {
                    Run();
                }
                finally
                {
                    // In finally, so the server never outlives a scenario that throws.
                    server.Kill();
                }
            }
            return 0;
        }

        private static void Run()
        {
            // The catalog is kept by the shop's back office, which is not in this library: the
            // example writes a category and two products itself.
            var db = Dalravik.DB.SqlGateway.SqlGateway.CreateInstance();
            db.ExecuteNonQuery("insert into Category (CategoryID, CategoryName, ParentID) values (@ID, @Name, 0)", CommandType.Text,
                new SqlParameter("@ID", 1), new SqlParameter("@Name", "Tea"));
            // The prices 50 and 30 are the unit prices the order lines use below.
            foreach (var product in new[] { Tuple.Create(1001, "Green tea", 50m), Tuple.Create(1002, "Tea cup", 30m) })
                db.ExecuteNonQuery("insert into Product (ProductID, ProductName, CategoryID, SalePrice, AllowSale) values (@ID, @Name, 1, @Price, 1)", CommandType.Text,
                    new SqlParameter("@ID", product.Item1), new SqlParameter("@Name", product.Item2), new SqlParameter("@Price", product.Item3));

            var users = BizModule.CreateModule<UserInforModule>();
            users.AddUserInfo("alice", "alice@example.com", 1);
            // The new user's ID is taken from the row read back by name.
            int userID = (int)users.GetUserInfo(0, "alice")["UserID"];
            Console.WriteLine("registered user alice, id {0}", userID);

            var addresses = BizModule.CreateModule<UserAddressModule>();
            // The returned address ID becomes the order's UserAddress below.
            int addressID = addresses.AddUserAddress(new UserAddress
            {
                UserID = userID, AddressTitle = "home", RealName = "Alice", AreaID = 1, Address = "1 Harbour Road",
                Email = "alice@example.com", Telephone = "010-1234567", Cellphone = "13800000000", ZipCode = "100000", IsDefault = true
            });
            Console.WriteLine("added address {0}", addressID);

            var categories = BizModule.CreateModule<CategoryModule>().GetCategorys();
            Console.WriteLine("categories: {0}", categories.Count);

            var orders = BizModule.CreateModule<OrderModule>();
            // The totals are consistent by hand: TotalAmount 130 = 2 × 50 + 1 × 30 from the lines,
            // and PayAmount 140 = 130 + DeliverAmount 10.
            var order = new Order
            {
                OrderUser = userID, OrderStatus = 1, OrderType = 1, PaymentType = 1, OrderTime = DateTime.Now,
                TotalAmount = 130m, PayAmount = 140m, UserAddress = addressID, DeliverID = 1, DeliverAmount = 10m,
                TotalWeight = 1.5m, RequestTime = "any", RequestContent = "", ShowPrice = true
            };
            var lines = new List<OrderDetail>
            {
                new OrderDetail { ProductID = 1001, UnitPrice = 50m, Quantity = 2, Amount = 100m },
                new OrderDetail { ProductID = 1002, UnitPrice = 30m, Quantity = 1, Amount = 30m }
            };
            // No promotions are passed: an empty list and null for the last two arguments.
            int orderID = orders.CreateOrder(order, lines, new List<OrderPromotion>(), null, null);
            Console.WriteLine("placed order {0}", orderID);

            foreach (DataRow row in orders.GetUserOrder(userID).Rows)
                Console.WriteLine("order {0}: status {1}, total {2}, pay {3}", row["OrderID"], row["OrderStatus"], row["TotalAmount"], row["PayAmount"]);
            // The order lines are read from the second table of the returned DataSet.
            foreach (DataRow row in orders.GetOrderDetail(orderID).Tables[1].Rows)
                Console.WriteLine("  line: product {0} x {1} = {2}", row["ProductID"], row["Quantity"], row["Amount"]);
        }
    }
}
