using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dalravik.DB.SqlGateway;

namespace Dalravik.Tests.Support
{
    /// <summary>Parameterised SQL for the tests' own data: values are passed as @p0, @p1, ...</summary>
    internal static class Db
    {
        public static int Exec(string sql, params object[] values)
        {
            return SqlGateway.CreateInstance().ExecuteNonQuery(sql, CommandType.Text, Params(values));
        }

        public static T Scalar<T>(string sql, params object[] values)
        {
            return SqlGateway.CreateInstance().ExecuteScalar<T>(sql, CommandType.Text, Params(values));
        }

        /// <summary>One row for each values array, into "Table (Column, ...)"; the values go as @p0, @p1, ...</summary>
        public static void Insert(string tableAndColumns, params object[][] rows)
        {
            foreach (object[] row in rows)
                Exec("insert into " + tableAndColumns + " values (" + string.Join(", ", row.Select((v, i) => "@p" + i)) + ")", row);
        }

        /// <summary>The rows as "a:b c:d", columns joined by ':' and rows by ' '.</summary>
        public static string Rows(string sql, params object[] values)
        {
            DataTable table = SqlGateway.CreateInstance().SelectDataSet(sql, CommandType.Text, Params(values)).Tables[0];
            return string.Join(" ", table.AsEnumerable().Select(r => string.Join(":", r.ItemArray)));
        }

        /// <summary>A new order of the user; productQuantities are product id, quantity pairs for its lines.</summary>
        public static int Order(int user, int orderStatus, int paymentStatus, params int[] productQuantities)
        {
            int id = Scalar<int>("insert into Orders (OrderUser, OrderStatus, PaymentType, PaymentStatus, UserAddress, DeliverID) values (@p0, @p1, @p2, @p3, @p4, @p5); select cast(scope_identity() as int)", user, orderStatus, 1, paymentStatus, 0, 1);
            for (int i = 0; i < productQuantities.Length; i += 2)
                Insert("OrderDetail (OrderID, ProductID, UnitPrice, Quantity, Amount)", new object[] { id, productQuantities[i], 1m, productQuantities[i + 1], (decimal)productQuantities[i + 1] });
            return id;
        }

        private static SqlParameter[] Params(object[] values)
        {
            return values.Select((v, i) => new SqlParameter("@p" + i, v ?? DBNull.Value)).ToArray();
        }
    }
}
