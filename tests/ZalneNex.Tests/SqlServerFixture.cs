using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace ZalneNex.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer, built with the solution) on a free 127.0.0.1 port
    /// with its own data folder, and stops it when the SQL tests are done.
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        public const string User = "sa", Pswd = "Zn#pw1";
        public readonly string Server, DataDir;
        readonly Process proc;

        public SqlServerFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "ZalneNex.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            string dll = Path.Combine(root, "stubs", "SqlServer", "bin", "Debug", "net8.0", "SqlServerStub.dll");
            if (!File.Exists(dll)) throw new FileNotFoundException("Build ZalneNex.sln first: the SQL Server stand-in is missing.", dll);
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            DataDir = Path.Combine(Path.GetTempPath(), "zn-sql-" + Guid.NewGuid().ToString("N"));
            proc = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" {1} \"{2}\" {3} {4}", dll, port, DataDir, User, Pswd)) { UseShellExecute = false });
            Server = "127.0.0.1," + port;
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { if (i > 300) throw; Thread.Sleep(100); }
            }
        }

        /// <summary>An unpooled connection, so that a session killed by a test is never handed out again.</summary>
        public SqlConnection Open(string db)
        {
            var conn = new SqlConnection(string.Format("server={0};Initial catalog={1};user ID={2};password={3};Pooling=false", Server, db, User, Pswd));
            conn.Open();
            return conn;
        }

        /// <summary>A fresh database of that name, with the given statements run in it.</summary>
        public string NewDb(string name, params string[] sql)
        {
            using (var conn = Open("master"))
            {
                new SqlCommand("create database " + name, conn).ExecuteNonQuery();
                conn.ChangeDatabase(name);
                foreach (string s in sql) new SqlCommand(s, conn).ExecuteNonQuery();
            }
            return name;
        }

        public static object Scalar(SqlConnection conn, string sql)
        {
            return new SqlCommand(sql, conn).ExecuteScalar();
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            proc.Kill();
            proc.WaitForExit();
            Directory.Delete(DataDir, true);
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture> { }
}
