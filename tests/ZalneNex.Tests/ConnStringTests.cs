/*
 * Builds connection strings with BaseDbConn for SQL Server, OLE DB over SQL Server and Access, and
 * checks each named part by parsing the string back rather than opening a connection.
 */
using System.Data.Common;
using Xunit;
using ZalneNex.Db;

namespace ZalneNex.Tests
{
    public class ConnStringTests
    {
        /// <summary>
        /// Returns the values of keys in the order given; DbConnectionStringBuilder matches keys
        /// without regard to case and throws if one is absent, so a missing part fails the test.
        /// </summary>
        static object[] Parts(string connStr, params string[] keys)
        {
            var b = new DbConnectionStringBuilder { ConnectionString = connStr };
            object[] parts = new object[keys.Length];
            for (int i = 0; i < keys.Length; i++) parts[i] = b[keys[i]];
            return parts;
        }

        // Only parsed: Mono has no OLE DB provider, and its SqlClient refuses the
        // 'Asynchronous Processing' keyword that .NET Framework accepts.
        [Fact]
        public void BaseDbConnStringsNameServerDatabaseAndLogin()
        {
            Assert.Equal(new object[] { "127.0.0.1,1433", "db1", "u", "p", "true" },
                Parts(BaseDbConn.GetSqlConnString("127.0.0.1,1433", "db1", "u", "p"), "Data Source", "Initial Catalog", "User ID", "Password", "Asynchronous Processing"));
            Assert.Equal(new object[] { "SQLOLEDB.1", "srv", "db1", "u", "p" },
                Parts(BaseDbConn.GetOleDbSqlConnString("srv", "db1", "u", "p"), "Provider", "Data Source", "Initial Catalog", "User ID", "Password"));
            Assert.Equal(new object[] { "Microsoft.Jet.OLEDB.4.0", "/tmp/a.mdb", "pw" },
                Parts(BaseDbConn.GetAccessConnString("/tmp/a.mdb", "pw"), "Provider", "Data Source", "Jet OLEDB:Database Password"));
        }
    }
}
