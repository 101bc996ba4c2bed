/*
 * Keeps configuration as key/value rows in one database table, using static state that every
 * caller shares. Init must run first: it stores the connection and transaction that every command
 * uses. Before that, each operation throws on the null connection, logs the exception through
 * PublicFunc.ShowLog and reports failure. Direct reads and writes send one parameterised SQL
 * statement per call, and IniDbWrite asks IniDbExist whether the key is present before choosing
 * insert or update. The IniDbReadTable family instead loads the whole table into m_dtData once and
 * answers from memory, so later database changes, including this class's own writes, show up only
 * after IniDbReloadTable.
 */
using System;
using System.Data.Common;
using ZalneNex;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Sql;

namespace ZalneNex.Db
{
    public class Ini
    {
        /// <summary>
        /// True only when the connection given to Init is a SqlConnection; m_strSqlServerTag then
        /// holds "N", otherwise an empty string.
        /// </summary>
        static bool m_bIsSqlServer = false;
        static string m_strSqlServerTag = "";
        /// <summary>
        /// Replaces the connection and transaction for all callers at once. trans may be null;
        /// every command created afterwards is assigned this transaction, which ADO.NET requires to
        /// belong to the same connection.
        /// </summary>
        public static void Init(DbConnection conn, DbTransaction trans)
        {
            m_conn = conn ;
            m_trans = trans ;
            m_bIsSqlServer = ( conn is SqlConnection) ;
            m_strSqlServerTag = m_bIsSqlServer ? "N" : "" ;
        }

        static string m_strTable = "config";
        public static string TableName
        {
            get { return m_strTable; }
            set { m_strTable = value; }
        }

        static string m_strKey = "c_key";
        public static string KeyField
        {
            get { return Ini.m_strKey; }
            set { Ini.m_strKey = value; }
        }

        static string m_strValue = "c_value";
        public static string ValueField
        {
            get { return Ini.m_strValue; }
            set { Ini.m_strValue = value; }
        }
        /// <summary>
        /// 数据库连接对象
        /// </summary>
        static DbConnection m_conn = null;
        public static DbConnection Conn
        {
            get { return Ini.m_conn; }
            set { Ini.m_conn = value; }
        }
        static DbTransaction m_trans = null;
        public static DbTransaction Trans
        {
            get { return Ini.m_trans; }
            set { Ini.m_trans = value; }
        }

        private static string ParamName(DbCommand cmd, string name)
        {
            if (cmd is OleDbCommand || cmd is System.Data.Odbc.OdbcCommand)
            {
                return "?";
            }
            return "@" + name;
        }

        private static void AddParam(DbCommand cmd, string name, string value)
        {
            DbParameter p = cmd.CreateParameter();
            p.ParameterName = "@" + name;
            p.Value = value ?? "";
            cmd.Parameters.Add(p);
        }

        /// <summary>
        /// Returns true only when the insert or update reports at least one affected row. A closed
        /// connection or any exception gives false, and the exception is logged.
        /// </summary>
        private static bool IniDbWrite(string key, string value)
        {
            bool bInsert = true;

            // IniDbExist also returns false on a closed connection or an error, in which case an
            // insert is attempted.
            if (IniDbExist(key))
            {
                bInsert = false;
            }

            string strCmd = "";
            try
            {
                if (Conn.State == ConnectionState.Closed)
                {
                    return false;
                }

                DbCommand cmd = Conn.CreateCommand();
                cmd.Transaction = m_trans;

                if (bInsert)
                {
                    strCmd = string.Format("insert into {0}({1}, {2}) values({3}, {4})"
                        , m_strTable, m_strKey, m_strValue, ParamName(cmd, "key"), ParamName(cmd, "value"));
                    AddParam(cmd, "key", key);
                    AddParam(cmd, "value", value);
                }
                else
                {
                    strCmd = string.Format("update {0} set {1}={2} where {3}={4}"
                        , m_strTable, m_strValue, ParamName(cmd, "value"), m_strKey, ParamName(cmd, "key"));
                    // The value placeholder comes before the key placeholder in the update text,
                    // so value must be added first; with ? placeholders, reversing these two calls
                    // would swap the data.
                    AddParam(cmd, "value", value);
                    AddParam(cmd, "key", key);
                }

                cmd.CommandText = strCmd;

                return (cmd.ExecuteNonQuery() > 0);
            }
            catch (System.Exception unknown)
            {
                PublicFunc.ShowLog(unknown, MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// The count(*) result is compared as text with "0", so any non-zero count, including
        /// several rows for one key, counts as present.
        /// </summary>
        private static bool IniDbExist(string key)
        {
            try
            {
                if (Conn.State == ConnectionState.Closed)
                {
                    return false;
                }

                DbCommand cmd = Conn.CreateCommand();
                cmd.Transaction = m_trans;
                cmd.CommandText = string.Format("select count(*) from {0} where {1}={2} "
                    , m_strTable, m_strKey, ParamName(cmd, "key"));
                AddParam(cmd, "key", key);

                // Disposal is skipped if ExecuteScalar throws, because the catch below only logs.
                string strCount = cmd.ExecuteScalar().ToString();
                cmd.Dispose();

                return !strCount.Equals("0");
            }
            catch (System.Exception unknown)
            {
                PublicFunc.ShowLog(unknown, MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// Leaves value untouched unless a non-empty string comes back. A missing row, a NULL
        /// column or a non-string column type all give null from the as cast, and the method then
        /// returns false.
        /// </summary>
        private static bool IniDbRead(string key, ref string value)
        {
            try
            {
                if (Conn.State == ConnectionState.Closed)
                {
                    return false;
                }

                DbCommand cmd = Conn.CreateCommand();
                cmd.Transaction = m_trans;
                cmd.CommandText = string.Format("select {0} from {1} where {2}={3} "
                    , m_strValue, m_strTable, m_strKey, ParamName(cmd, "key"));
                AddParam(cmd, "key", key);

                string s = cmd.ExecuteScalar() as string;
                cmd.Dispose();

                if (s != null && s.Length > 0)
                {
                    value = s;
                }

                return !string.IsNullOrEmpty(s);

            }
            catch (System.Exception unknown)
            {
                PublicFunc.ShowLog(unknown, MethodBase.GetCurrentMethod());
            }
            return false;
        }

        public static bool IniDbWriteInt(string key, int value)
        {
            return IniDbWrite(key, value.ToString());
        }

        public static bool IniDbWriteString(string key, string value)
        {
            return IniDbWrite(key, value);
        }

        /// <summary>
        /// The value argument is the default returned when the key is missing, empty or unreadable.
        /// </summary>
        public static string IniDbReadString(string key, string value)
        {
            IniDbRead(key, ref value);
            return value;
        }

        /// <summary>
        /// If the read fails, nRet still holds the default. If the read succeeds but TryParse
        /// fails, TryParse has set nRet to 0, so the default is restored. Example: stored "abc"
        /// with default 5 returns 5; stored "42" returns 42.
        /// </summary>
        public static int IniDbReadInt(string key, int value)
        {
            int nRet = value;

            string strRead = "";
            if (IniDbRead(key, ref strRead) && !Int32.TryParse(strRead, out nRet))
            {
                nRet = value;
            }

            return nRet;
        }

        /// <summary>
        /// Returns true whenever the delete statement ran, even if no row had that key.
        /// </summary>
        public static bool IniDbDelete(string key)
        {
            try
            {
                if (Conn.State == ConnectionState.Closed)
                {
                    return false;
                }

                DbCommand cmd = Conn.CreateCommand();
                cmd.Transaction = m_trans;
                cmd.CommandText = string.Format("delete from {0} where {1}={2} "
                    , m_strTable, m_strKey, ParamName(cmd, "key"));
                AddParam(cmd, "key", key);

                cmd.ExecuteNonQuery();
                cmd.Dispose();

                return true;
            }
            catch (System.Exception unknown)
            {
                PublicFunc.ShowLog(unknown, MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// Cache filled by IniDbReadTable(). It is public and shared, so any caller can read or
        /// replace it, and it stays null until the first successful load.
        /// </summary>
        static public DataTable m_dtData = null;

        /// <summary>
        /// 重新加载数据库配置表
        /// </summary>
        /// <returns></returns>
        public static bool IniDbReloadTable()
        {
            // Reloads every time, replacing the previous cache. Returns false when the connection
            // is closed or the load throws.
            return IniDbReadTable() != null;
        }

        /// <summary>
        /// 从数据库中，读取这一个表，将这个表的数据读入到DataTable里面，以后再获取配置项的时候，直接访问这个DataTable来获取，不需要访问数据库
        /// </summary>
        /// <returns></returns>
        protected static DataTable IniDbReadTable()
        {
            try
            {
                if (Conn.State == ConnectionState.Closed)
                {
                    return null;
                }

                DbCommand cmd = Conn.CreateCommand();
                cmd.Transaction = Trans;
                // select * is copied by column position: the first two columns of each row go into
                // the key and value columns, whatever the table's own column names are.
                cmd.CommandText = string.Format("select * from {0} ", m_strTable);

                DbDataReader dr = cmd.ExecuteReader();

                // The old cache is replaced before any rows are read.
                m_dtData = new DataTable();
                m_dtData.Columns.Add(m_strKey, typeof(string));
                m_dtData.Columns.Add(m_strValue, typeof(string));
                while (dr.Read())
                {
                    DataRow drNew = m_dtData.NewRow();
                    drNew[0] = dr[0];
                    drNew[1] = dr[1];

                    m_dtData.Rows.Add(drNew);
                }

                dr.Close();
                cmd.Dispose();

                return m_dtData;
            }
            catch (System.Exception unknown)
            {
                PublicFunc.ShowLog(unknown, MethodBase.GetCurrentMethod());
            }

            return null;
        }

        /// <summary>
        /// 从DataTable里面，读取配置项
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected static bool IniDbReadTable(string key, ref string value)
        {
            // Loads the cache on first use only; after that, database changes are not seen until
            // IniDbReloadTable.
            if (m_dtData == null)
            {
                IniDbReadTable();
            }

            if (m_dtData == null)
            {
                return false;
            }

            if (m_dtData.Rows.Count == 0)
            {
                return false;
            }

            foreach (DataRow dr in Ini.m_dtData.Rows)
            {
                // A NULL key or value becomes null through the as cast. A matching key with a NULL
                // value therefore returns true with value set to null.
                string strKey = dr[m_strKey] as string;
                string strValue = dr[m_strValue] as string;

                // The == comparison is an exact, case-sensitive match, and when keys repeat the
                // first matching row wins.
                if (strKey == key)
                {
                    value = strValue;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 从DataTable里面，读取配置项
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string IniDbReadTableString(string key, string value)
        {
            // Unlike IniDbReadString, a stored empty or NULL value is returned as it is (empty or
            // null) instead of being replaced by the default.
            IniDbReadTable(key, ref value);
            return value;
        }

        /// <summary>
        /// 从DataTable里面，读取配置项
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int IniDbReadTableInt(string key, int value)
        {
            int nRet = value;

            string strRead = "";
            // Same default handling as IniDbReadInt: a missing key, or text TryParse rejects
            // (including null), yields the given default.
            if (Ini.IniDbReadTable(key, ref strRead) && !Int32.TryParse(strRead, out nRet))
            {
                nRet = value;
            }

            return nRet;
        }
    }
}
