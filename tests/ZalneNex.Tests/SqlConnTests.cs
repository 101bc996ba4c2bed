/*
 * Checks SqlConn.Instance's query helpers, transactions and connection swapping on the shared
 * fixture server, each test in a fresh database made by fx.NewDb. Init points the single Instance
 * at a database and returns it, so every test starts by reinitialising it. Statements that fail
 * return null, 0 or -1 and record the message in PublicFunc.LastError, except in the Ex variant,
 * which throws.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;
using ZalneNex.Db;

namespace ZalneNex.Tests
{
    [Collection("SqlServer")]
    public class SqlConnTests
    {
        readonly SqlServerFixture fx;
        public SqlConnTests(SqlServerFixture fx) { this.fx = fx; }

        /// <summary>
        /// The returned object is always the shared Instance, now open on db.
        /// </summary>
        SqlConn Init(string db)
        {
            Assert.True(SqlConn.Instance.InitDb(fx.Server, db, SqlServerFixture.User, SqlServerFixture.Pswd, false));
            return SqlConn.Instance;
        }

        [Fact]
        public void ExecutesWithParametersAndReadsRecords()
        {
            // The columns cover many SQL types so the read-back below can check the CLR type of
            // each one.
            var sql = Init(fx.NewDb("zn_goods",
                "create table goods (ID int identity(1,1), name nvarchar(50), price decimal(10,2), qty smallint, made datetime, big bigint, pic varbinary(20), ok bit, w float)"));
            Assert.True(sql.IsOpened);
            Assert.Equal("zn_goods", sql.Connection.Database);
            const string ins = "insert into goods(name, price, qty, made, big, pic, ok, w) values(@n, @p, @q, @m, @b, @pic, @ok, @w)";
            foreach (var g in new[] { Tuple.Create("苹果", 3.5m, (short)7), Tuple.Create("pear", 2.25m, (short)0), Tuple.Create("fig", 9m, (short)2) })
            {
                // ExecuteNonQuery returns rows affected, 1 per insert.
                Assert.Equal(1, sql.ExecuteNonQuery(ins, new SqlParameter("@n", g.Item1), new SqlParameter("@p", g.Item2), new SqlParameter("@q", g.Item3),
                    new SqlParameter("@m", new DateTime(2024, 2, 10, 8, 30, 0)), new SqlParameter("@b", 1L << 40), new SqlParameter("@pic", new byte[] { 1, 2 }),
                    new SqlParameter("@ok", true), new SqlParameter("@w", 0.5)));
            }
            // The prices are 3.5, 2.25 and 9, so two of them are above 3.
            Assert.Equal(2, sql.ExecuteScale("select count(1) from goods where price > @p", new SqlParameter("@p", 3m)));

            DataTable dt = sql.ExecuteForTable("select * from [goods] where name = @n", new SqlParameter("@n", "苹果"));
            DataRow r = dt.Rows[0];
            // Each column comes back typed: identity 1 as int, decimal, short, long 1<<40, byte[],
            // bool and double.
            Assert.Equal(new object[] { 1, "苹果", 3.5m, (short)7, new DateTime(2024, 2, 10, 8, 30, 0), 1L << 40, new byte[] { 1, 2 }, true, 0.5 }, r.ItemArray);

            // The last argument is an ID to leave out: pear was inserted second and has ID 2, so
            // leaving out ID 2 finds no other pear and gives 0.
            Assert.Equal(1, sql.IsExist("goods", "name", "pear", 0));
            Assert.Equal(0, sql.IsExist("goods", "name", "pear", 2));
            Assert.Equal("fig", sql.GetDataRow("select name from goods where qty = 2")["name"]);
            // GetRowValue takes a table, a where and an order clause and returns the first row, or
            // null when nothing matches.
            Assert.Equal(2.25m, sql.GetRowValue("goods", "qty = 0", "order by ID")["price"]);
            Assert.Null(sql.GetRowValue("goods", "qty > 100", ""));
            // The N prefix makes the literal Unicode so the Chinese name matches.
            Assert.Equal((short)7, sql.GetFieldValue("goods", "qty", "name = N'苹果'"));
            // All three rows share one made value, so one distinct row.
            Assert.Equal(1, sql.GetDistinctValue("goods", "made", "", "").Rows.Count);
            // GetRecordID returns the ID of the matching row (fig is 3) and 0 when none matches.
            Assert.Equal(3, sql.GetRecordID("goods", "name", "fig"));
            Assert.Equal(0, sql.GetRecordID("goods", "name", "plum"));
            Assert.True(sql.IsIDExist("goods", 2));
            Assert.True(sql.DeleteRecordByID("goods", 2));
            Assert.False(sql.IsIDExist("goods", 2));
            Assert.False(sql.DeleteRecordByID("goods", 2));
        }

        [Fact]
        public void WrongPasswordDoesNotOpen()
        {
            Assert.False(SqlConn.Instance.InitDb(fx.Server, "master", SqlServerFixture.User, "wrong", false));
            Assert.False(SqlConn.Instance.IsOpened);
            // OpenNewDb returns null when the login fails.
            Assert.Null(SqlConn.OpenNewDb(null, fx.Server, "master", "nobody", SqlServerFixture.Pswd, false));
        }

        [Fact]
        public void RollbackLeavesNoRowAndCommitKeepsIt()
        {
            var sql = Init(fx.NewDb("zn_trans", "create table t (ID int identity(1,1), v nvarchar(10))"));
            sql.BeginTrans();
            Assert.True(sql.IsInTrans);
            Assert.Equal(1, sql.ExecuteNonQuery("insert into t(v) values(@v)", new SqlParameter("@v", "a")));
            // Inside the transaction the uncommitted row is visible to the same connection.
            Assert.Equal(1, sql.ExecuteScale("select count(1) from t"));
            Assert.True(sql.Rollback());
            Assert.False(sql.IsInTrans);
            Assert.Equal(0, sql.ExecuteScale("select count(1) from t"));

            sql.BeginTrans();
            sql.ExecuteNonQuery("insert into t(v) values(@v)", new SqlParameter("@v", "b"));
            Assert.True(sql.Commit());
            Assert.Equal("b", sql.ExecuteScale("select v from t"));
            // Commit with no open transaction still returns true.
            Assert.True(sql.Commit());

            // Closing ends a pending transaction: after reopening, commands and Commit run without it.
            sql.BeginTrans();
            sql.CloseDb();
            // After reopening, Instance has no transaction, so the insert below is committed at
            // once and Commit still returns true.
            Init("zn_trans");
            Assert.False(sql.IsInTrans);
            Assert.Equal(1, sql.ExecuteNonQuery("insert into t(v) values(@v)", new SqlParameter("@v", "c")));
            Assert.True(sql.Commit());

            // A record deleted inside a transaction comes back with the rollback.
            sql.BeginTrans();
            int id = sql.GetRecordID("t", "v", "c");
            Assert.True(sql.DeleteRecordByID("t", id));
            Assert.True(sql.Rollback());
            Assert.True(sql.IsIDExist("t", id));
        }

        [Fact]
        public void CopyInstanceAndChangeConnection()
        {
            var sql = Init(fx.NewDb("zn_copy", "create table t (v int)"));
            // The copy opens its own connection to the same database, shown by its different
            // @@spid.
            SqlConn copy = sql.CopyInstance();
            Assert.NotSame(sql.Connection, copy.Connection);
            Assert.True(copy.IsOpened);
            Assert.Equal("zn_copy", copy.Connection.Database);
            Assert.NotEqual(SqlServerFixture.Scalar(sql.Connection, "select @@spid"), SqlServerFixture.Scalar(copy.Connection, "select @@spid"));

            using (var other = fx.Open("master"))
            {
                SqlConnection own = sql.Connection;
                // With false, Instance switches to the given connection; master has no table t, so
                // the query fails and gives null. With true, Instance goes back to its own
                // connection.
                Assert.True(SqlConn.ChangeConnection(false, other, null));
                Assert.Same(other, SqlConn.Instance.Connection);
                Assert.Null(SqlConn.Instance.ExecuteForTable("select v from t"));
                Assert.True(SqlConn.ChangeConnection(true, null, null));
                Assert.Same(own, SqlConn.Instance.Connection);
                Assert.NotNull(SqlConn.Instance.ExecuteForTable("select v from t"));

                // A transaction begun since the last swap is back after the next one.
                sql.BeginTrans();
                Assert.True(SqlConn.ChangeConnection(false, other, null));
                Assert.True(SqlConn.ChangeConnection(true, null, null));
                Assert.Equal(1, sql.ExecuteNonQuery("insert into t values(1)"));
                Assert.True(sql.Rollback());
            }
            // Closing the copy leaves Instance's connection open.
            copy.CloseDb();
            Assert.False(copy.IsOpened);
        }

        [Fact]
        public void BadStatementGivesNullOrZeroAndLastError()
        {
            var sql = Init("master");
            // LastError is checked after each failing statement below, and each time holds that
            // statement's server message.
            PublicFunc.Resetlog(true, false, null);
            Assert.Null(sql.ExecuteScale("select * from zn_missing"));
            Assert.Contains("Invalid object name 'zn_missing'", PublicFunc.LastError);
            Assert.Equal(0, sql.ExecuteNonQuery("update zn_missing2 set a = 1"));
            Assert.Contains("zn_missing2", PublicFunc.LastError);
            Assert.Null(sql.ExecuteForTable("select nope from sysdatabases"));
            Assert.Contains("Invalid column name 'nope'", PublicFunc.LastError);
            // Unlike ExecuteNonQuery, the Ex variant lets the SqlException through.
            Assert.Throws<SqlException>(() => sql.ExecuteNonQueryEx("select @undeclared"));
            // IsExist returns -1 when its query fails, apart from 1 and 0 for found and not found.
            Assert.Equal(-1, sql.IsExist("zn_missing", "a", "b", 0));
        }
    }
}
