/*
 * Exercises the SQL gateway's query helpers, commands and transactions against the Areas table,
 * using ids in the 33000 range. Tests insert rows through ExecuteNonQuery with named
 * SqlParameters, then read them back as entities, single values, dictionaries, data sets and
 * scalars. The tests also cover transaction commit and rollback, errors raised for bad SQL or bad
 * conversions, and the default values returned for null or absent results.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.Tests.Support;
using Xunit;
using SqlGateway = Dalravik.DB.SqlGateway.SqlGateway;

namespace Dalravik.Tests.Gateway
{
    /// <summary>Job 33: the SQL gateway's queries, commands and transactions.</summary>
    [Collection("Database")]
    public class SqlGatewayTests
    {
        private const string InsertArea = "insert into Areas (AreaID, AreaName, AreaLevel, ParentID, AreaDetail) values (@ID, @Name, @Level, @Parent, @Detail)";

        /// <summary>
        /// The object casts keep the literal 0 from binding to the SqlParameter constructor that
        /// takes a SqlDbType.
        /// </summary>
        private static SqlParameter[] Area(int id, string name, string detail)
        {
            return new[] { new SqlParameter("@ID", id), new SqlParameter("@Name", name), new SqlParameter("@Level", (object)1), new SqlParameter("@Parent", (object)0),
                new SqlParameter("@Detail", (object)detail) };
        }

        [Fact]
        public void EntityScalarKeyValueDataSetAndCommandQueries()
        {
            SqlGateway db = SqlGateway.CreateInstance();
            // ExecuteNonQuery returns the number of rows affected, which is 1 for a single insert.
            Assert.Equal(1, db.ExecuteNonQuery(InsertArea, CommandType.Text, Area(33001, "G33 north", "cold")));
            db.ExecuteNonQuery(InsertArea, CommandType.Text, Area(33002, "G33 south", null));
            const string both = "select * from Areas where AreaID in (33001, 33002) order by AreaID";

            EntityCollection<Areas> areas = db.Select<Areas>(both, CommandType.Text);
            Assert.Equal(new[] { "G33 north", "G33 south" }, areas.Select(a => a.AreaName));
            // Of the two rows, SelectSingle returns the first, 33001, whose detail is "cold".
            Assert.Equal("cold", db.SelectSingle<Areas>(both, CommandType.Text).AreaDetail);
            Assert.Null(db.SelectSingle<Areas>("select * from Areas where AreaID = 0", CommandType.Text));
            Assert.Equal(new[] { 33001, 33002 }, db.SelectScalar<int>("select AreaID from Areas where AreaID in (33001, 33002) order by AreaID", CommandType.Text));
            // Builds a dictionary keyed by the AreaID column with AreaName as the value.
            var names = db.SelectScalar<int, string>(both, CommandType.Text, "AreaID", "AreaName");
            Assert.Equal("G33 south", names[33002]);

            // Two statements in one batch come back as two tables in the DataSet, in statement
            // order.
            DataSet set = db.SelectDataSet("select AreaName from Areas where AreaID = @ID select count(*) from Areas where AreaID in (33001, 33002)", CommandType.Text, new SqlParameter("@ID", 33001));
            Assert.Equal("G33 north", set.Tables[0].Rows[0]["AreaName"]);
            Assert.Equal(2, (int)set.Tables[1].Rows[0][0]);
            Assert.Equal("G33 south", db.ExecuteScalar<string>("select AreaName from Areas where AreaID = @ID", CommandType.Text, new SqlParameter("@ID", 33002)));
        }

        [Fact]
        public void CommittedTransactionKeepsItsRowsAndRolledBackOneLeavesNone()
        {
            SqlGateway db = SqlGateway.CreateInstance();
            foreach (bool commit in new[] { true, false })
            {
                int id = commit ? 33011 : 33012;
                SqlTransaction tran = db.BeginTransaction();
                db.ExecuteNonQuery(tran, InsertArea, CommandType.Text, Area(id, "G33 tran", null));
                // Inside the transaction, the uncommitted row is already visible.
                Assert.Equal(1, db.ExecuteScalar<int>(tran, "select count(*) from Areas where AreaID = @ID", CommandType.Text, new SqlParameter("@ID", id)));
                // The connection is kept before Commit or Rollback because the transaction's
                // Connection property is null afterwards; the test then closes it itself.
                SqlConnection connection = tran.Connection;
                if (commit) tran.Commit(); else tran.Rollback();
                connection.Close();
                // The count runs on a new connection, so it sees the row only if it was committed.
                Assert.Equal(commit ? 1 : 0, db.ExecuteScalar<int>("select count(*) from Areas where AreaID = @ID", CommandType.Text, new SqlParameter("@ID", id)));
            }
        }

        [Fact]
        public void MissingTableAndABadConversionThrowAndNullOrMissingValuesGiveTheTypesDefault()
        {
            SqlGateway db = SqlGateway.CreateInstance();
            Assert.Throws<SqlException>(() => db.ExecuteNonQuery("update NoSuchTable set X = 1", CommandType.Text));

            db.ExecuteNonQuery(InsertArea, CommandType.Text, Area(33021, "G33 empty", null));
            // A NULL column maps to a null string property.
            Assert.Null(db.SelectSingle<Areas>("select * from Areas where AreaID = 33021", CommandType.Text).AreaDetail);
            // With no row, or a NULL value, ExecuteScalar gives the type's default: 0 and 0m here,
            // while int? still carries the 5.
            Assert.Equal(0, db.ExecuteScalar<int>("select AreaID from Areas where AreaID = 0", CommandType.Text));
            Assert.Equal(0m, db.ExecuteScalar<decimal>("select null", CommandType.Text));
            Assert.Equal(5, db.ExecuteScalar<int?>("select 5", CommandType.Text));
            // An int value cannot be converted to DateTime, so the call throws.
            Assert.Throws<InvalidCastException>(() => db.ExecuteScalar<DateTime>("select 5", CommandType.Text));
            // Reading an entity from a query that lacks most of its columns throws
            // IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => db.Select<Areas>("select AreaID, AreaName from Areas", CommandType.Text));
        }

        [Fact]
        public void OutputParameterGivesTheNextId()
        {
            // Two calls in a row return consecutive ids.
            int first = Dalravik.DB.Service.IdService.GetWebPayTransID();
            Assert.Equal(first + 1, Dalravik.DB.Service.IdService.GetWebPayTransID());
        }
    }
}
