/*
 * Tests the admin calls of SqlConn and BackupRestore against the server run by SqlServerFixture.
 * The "SqlServer" collection shares one server and keeps these classes from running in parallel.
 * Each test uses its own databases and its own folders under fx.DataDir. SqlConn.Instance is a
 * single shared object that each test points at its database with InitDb. Some tests kill sessions
 * on purpose, and Dead both probes a connection and empties the client pools so a killed session
 * is not reused later.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Xunit;
using ZalneNex.Db;

namespace ZalneNex.Tests
{
    [Collection("SqlServer")]
    public class SqlAdminTests
    {
        readonly SqlServerFixture fx;
        public SqlAdminTests(SqlServerFixture fx) { this.fx = fx; }

        string Dir(string name)
        {
            // Folders go under DataDir/files, which the fixture deletes with DataDir when it is
            // disposed.
            string d = Path.Combine(fx.DataDir, "files", name);
            Directory.CreateDirectory(d);
            return d;
        }

        static bool Dead(SqlConnection conn)
        {
            // Any failure of "select 1" counts as a dead session; ClearAllPools runs either way so
            // no pooled connection to a killed session is handed out again.
            try { SqlServerFixture.Scalar(conn, "select 1"); return false; }
            catch (Exception) { return true; }
            finally { SqlConnection.ClearAllPools(); }
        }

        /// <summary>
        /// Every table t in these tests has one int column; count(*) comes back as int.
        /// </summary>
        static int Count(SqlConnection conn) { return (int)SqlServerFixture.Scalar(conn, "select count(*) from t"); }

        [Fact]
        public void CreateChangeBackupRestoreAttachShrink()
        {
            string dir = Dir("admin");
            using (var master = fx.Open("master"))
            {
                // The folder is passed with a trailing separator; the data file is created there
                // as zn_adm_data.mdf.
                Assert.True(SqlConn.CreateDB(master, "zn_adm", dir + "\\"));
                Assert.True(File.Exists(Path.Combine(dir, "zn_adm_data.mdf")));
                Assert.True(SqlConn.IsDbExist(master, "zn_adm"));
                Assert.False(SqlConn.IsDbExist(master, "zn_nothing"));
                // ChangeDb moves the given connection to the database and returns false when the
                // database does not exist.
                Assert.True(SqlConn.ChangeDb(master, "zn_adm"));
                Assert.Equal("zn_adm", master.Database);
                Assert.False(SqlConn.ChangeDb(master, "zn_nothing"));
                new SqlCommand("create table t (v int) insert into t values(1)", master).ExecuteNonQuery();
            }

            var sql = SqlConn.Instance;
            Assert.True(sql.InitDb(fx.Server, "zn_adm", SqlServerFixture.User, SqlServerFixture.Pswd, false));
            string bak = Path.Combine(dir, "zn_adm.bak");
            Assert.True(sql.BackupDb(bak));
            // Backing up a database that does not exist returns false.
            Assert.False(SqlConn.BackupDb(sql.Connection, null, "zn_nothing", bak));
            // The row added after the backup is gone once RestoreDb has run: the count is back to
            // 1, and Instance is still on zn_adm.
            sql.ExecuteNonQuery("insert into t values(2)");
            Assert.True(sql.RestoreDb(bak));
            Assert.Equal("zn_adm", sql.Connection.Database);
            Assert.Equal(1, Count(sql.Connection));
            Assert.True(sql.ShrinkDb());

            // Restored under another name into its own folder, then that data file attached as a third database.
            string dir2 = Dir("copy");
            // The restore under a new name writes its data file as zn_adm2_Data.mdf, with a
            // capital D, so the copy below must use that exact name.
            Assert.True(SqlConn.RestoreDb(bak, dir2 + "\\", "zn_adm2", "zn_adm", fx.Server, SqlServerFixture.User, SqlServerFixture.Pswd, false, true));
            File.Copy(Path.Combine(dir2, "zn_adm2_Data.mdf"), Path.Combine(dir2, "att.mdf"));
            Assert.True(SqlConn.AttatchDb(dir2 + "\\att.mdf", "zn_att", fx.Server, SqlServerFixture.User, SqlServerFixture.Pswd));
            // Attaching the same database name a second time returns false.
            Assert.False(SqlConn.AttatchDb(dir2 + "\\att.mdf", "zn_att", fx.Server, SqlServerFixture.User, SqlServerFixture.Pswd));
            using (var att = fx.Open("zn_att")) Assert.Equal(1, Count(att));
            // A missing backup file gives false, but a wrong password throws SqlException instead.
            Assert.False(SqlConn.RestoreDb(bak + ".missing", dir2, "zn_adm3", fx.Server, SqlServerFixture.User, SqlServerFixture.Pswd));
            Assert.Throws<SqlException>(() => SqlConn.RestoreDb(bak, dir2, "zn_adm3", "zn_adm3", fx.Server, SqlServerFixture.User, "wrong", false, true));
            sql.CloseDb();
        }

        [Fact]
        public void KillConnEndsOneSessionButNotItsOwn()
        {
            var sql = SqlConn.Instance;
            Assert.True(sql.InitDb(fx.Server, fx.NewDb("zn_kill1"), SqlServerFixture.User, SqlServerFixture.Pswd, false));
            var other = fx.Open("zn_kill1");
            // @@spid is that connection's server session id, which KillConn takes as a short.
            short spid = Convert.ToInt16(SqlServerFixture.Scalar(other, "select @@spid"));
            Assert.True(sql.KillConn(spid));
            Assert.True(Dead(other));
            // Instance cannot kill its own session, and a second kill of an ended session also
            // returns false; Instance stays open through both.
            Assert.False(sql.KillConn(Convert.ToInt16(SqlServerFixture.Scalar(sql.Connection, "select @@spid"))));
            Assert.False(sql.KillConn(spid));
            Assert.True(sql.IsOpened);
        }

        [Fact]
        public void KillAllConnAndKillRemoteConnEndTheOtherSessions()
        {
            var sql = SqlConn.Instance;
            Assert.True(sql.InitDb(fx.Server, fx.NewDb("zn_kill2"), SqlServerFixture.User, SqlServerFixture.Pswd, false));
            var others = new[] { fx.Open("zn_kill2"), fx.Open("zn_kill2") };
            using (var elsewhere = fx.Open("master"))
            {
                // Both other sessions on zn_kill2 end, while the session on master and Instance's
                // own connection stay usable.
                Assert.True(sql.KillAllConn(false));
                Assert.True(others.All(Dead));
                Assert.False(Dead(elsewhere));
                Assert.Equal("zn_kill2", sql.Connection.Database);
                Assert.Equal(1, SqlServerFixture.Scalar(sql.Connection, "select 1"));
                // With no other sessions left, the call still returns true.
                Assert.True(sql.KillAllConn(false));

                // KillRemoteConn looks up the sessions of its own database over a new connection.
                var other = fx.Open("zn_kill2");
                Assert.True(sql.KillRemoteConn());
                Assert.True(Dead(other));
                Assert.False(Dead(elsewhere));
            }
        }

        [Fact]
        public void KillRemoteConnGivesFalseWhenItsPooledSessionWasEnded()
        {
            var sql = SqlConn.Instance;
            Assert.True(sql.InitDb(fx.Server, fx.NewDb("zn_kill3"), SqlServerFixture.User, SqlServerFixture.Pswd, false));
            // After CloseDb the session stays in the client pool. Killing it from master ends it
            // on the server, and then KillRemoteConn returns false. The pools are emptied
            // afterwards so that dead session is not reused.
            object spid = SqlServerFixture.Scalar(sql.Connection, "select @@spid");
            sql.CloseDb();
            using (var master = fx.Open("master")) new SqlCommand("KILL " + spid, master).ExecuteNonQuery();
            try { Assert.False(sql.KillRemoteConn()); }
            finally { SqlConnection.ClearAllPools(); }
        }

        [Fact]
        public void BackupRestoreOverADbConnection()
        {
            string dir = Dir("br");
            using (var conn = fx.Open(fx.NewDb("zn_br", "create table t (v int)", "insert into t values(1)")))
            {
                // BackupRestore works through this static Connection, which must be set before its
                // calls.
                BackupRestore.Connection = conn;
                string bak = Path.Combine(dir, "zn_br.bak");
                Assert.True(BackupRestore.BackupDb(bak));
                // A backup into a folder that does not exist returns false.
                Assert.False(BackupRestore.BackupDb(Path.Combine(dir, "none", "x.bak")));
                new SqlCommand("insert into t values(2)", conn).ExecuteNonQuery();
                // Restoring over the connection's own database brings the count back to 1 and
                // leaves the connection on zn_br.
                Assert.True(BackupRestore.RestoreDb(bak));
                Assert.Equal("zn_br", conn.Database);
                Assert.Equal(1, Count(conn));

                new SqlCommand("insert into t values(2)", conn).ExecuteNonQuery();
                // This overload restores over its own connection with the given login and ends the
                // test's session on zn_br, so a new connection is opened below.
                Assert.True(BackupRestore.RestoreDb(bak, dir, "zn_br", fx.Server, SqlServerFixture.User, SqlServerFixture.Pswd));
                Assert.True(Dead(conn));
            }
            using (var conn = fx.Open("zn_br"))
            {
                Assert.Equal(1, Count(conn));
                // The connection moves to master first; this RestoreDb overload then creates
                // zn_br_b from the logical name zn_br with the given file paths, and moves the
                // connection into it.
                conn.ChangeDatabase("master");
                BackupRestore.Connection = conn;
                Assert.True(BackupRestore.RestoreDb(Path.Combine(dir, "zn_br.bak"), dir + "/b.mdf", dir + "/b.ldf", "zn_br_b", "zn_br"));
                Assert.Equal("zn_br_b", conn.Database);
                Assert.Equal(1, Count(conn));
                Assert.False(BackupRestore.RestoreDb(dir + "/missing.bak", dir + "/c.mdf", dir + "/c.ldf", "zn_br_c", "zn_br"));
                Assert.False(BackupRestore.RestoreDb(dir + "/missing.bak"));

                // The command runs in a shell on the server, and each output line is one element,
                // with an empty last element after the final newline.
                var lines = BackupRestore.ExecDosCmdInServer("echo first; echo \"it's\"");
                Assert.Equal(new[] { "first", "it's", "" }, lines);
                // The server's shell runs GNU dir, which lists names in 80 columns: long names give a line each.
                for (int i = 0; i < 7; i++) File.WriteAllText(Path.Combine(dir, new string('f', 50) + i), "");
                Assert.True(new BackupRestore().DbDirExist(dir));
                Assert.False(new BackupRestore().DbDirExist(Path.Combine(dir, "nothing")));
            }
        }
    }
}
