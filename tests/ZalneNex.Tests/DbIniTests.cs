/*
 * Exercises the database-backed key/value store against a fresh SQL Server database with a config
 * table, through the shared SqlServer fixture. DbIni keeps the connection, transaction and table
 * name in static state set by Init and TableName, so the test resets each of them after changing
 * it.
 */
using System.Data.SqlClient;
using Xunit;
using DbIni = ZalneNex.Db.Ini;

namespace ZalneNex.Tests
{
    [Collection("SqlServer")]
    public class DbIniTests
    {
        readonly SqlServerFixture fx;
        public DbIniTests(SqlServerFixture fx) { this.fx = fx; }

        [Fact]
        public void WritesReadsAndDeletesKeysInTheConfigTable()
        {
            using (var conn = fx.Open(fx.NewDb("zn_ini", "create table config (c_key nvarchar(50), c_value nvarchar(255))")))
            {
                DbIni.Init(conn, null);
                Assert.True(DbIni.IniDbWriteString("name", "红塔山"));
                // Writing an existing key updates its row, so the three keys leave exactly three
                // rows.
                Assert.True(DbIni.IniDbWriteString("name", "second"));
                Assert.True(DbIni.IniDbWriteInt("count", 42));
                Assert.True(DbIni.IniDbWriteString("text", "x1"));
                Assert.Equal(3, SqlServerFixture.Scalar(conn, "select count(*) from config"));
                Assert.Equal("second", DbIni.IniDbReadString("name", "def"));
                Assert.Equal("def", DbIni.IniDbReadString("none", "def"));
                Assert.Equal(42, DbIni.IniDbReadInt("count", 7));
                // A stored value that is not a number reads as the default.
                Assert.Equal(7, DbIni.IniDbReadInt("text", 7));
                Assert.True(DbIni.IniDbDelete("name"));
                // Deleting a key that is already gone still reports success.
                Assert.True(DbIni.IniDbDelete("name"));
                Assert.Equal("def", DbIni.IniDbReadString("name", "def"));

                Assert.True(DbIni.IniDbReloadTable());
                Assert.Equal(42, DbIni.IniDbReadTableInt("count", 0));
                Assert.Equal("x1", DbIni.IniDbReadTableString("text", ""));
                Assert.Equal("def", DbIni.IniDbReadTableString("name", "def"));
                // Table reads come from the snapshot taken by IniDbReloadTable, so this write
                // shows there only after the next reload.
                DbIni.IniDbWriteInt("count", 43);
                Assert.Equal(42, DbIni.IniDbReadTableInt("count", 0));

                // Inside a transaction: the writes are seen there and gone after the rollback.
                SqlTransaction trans = conn.BeginTransaction();
                // Init is called again with the transaction so later commands join it; after the
                // rollback count is back to 43, the value written before it began.
                DbIni.Init(conn, trans);
                Assert.True(DbIni.IniDbWriteString("temp", "t"));
                Assert.True(DbIni.IniDbWriteInt("count", 44));
                Assert.Equal("t", DbIni.IniDbReadString("temp", ""));
                Assert.True(DbIni.IniDbReloadTable());
                Assert.Equal(44, DbIni.IniDbReadTableInt("count", 0));
                trans.Rollback();
                DbIni.Init(conn, null);
                Assert.Equal("", DbIni.IniDbReadString("temp", ""));
                Assert.Equal(43, DbIni.IniDbReadInt("count", 0));

                DbIni.TableName = "zn_no_table";
                try
                {
                    Assert.False(DbIni.IniDbReloadTable());
                    Assert.False(DbIni.IniDbWriteString("a", "b"));
                }
                finally { DbIni.TableName = "config"; }
                conn.Close();
                // With the connection closed, writes and deletes return false and reads fall back
                // to the default.
                Assert.False(DbIni.IniDbWriteString("a", "b"));
                Assert.False(DbIni.IniDbDelete("a"));
                Assert.Equal("def", DbIni.IniDbReadString("count", "def"));
            }
        }
    }
}
