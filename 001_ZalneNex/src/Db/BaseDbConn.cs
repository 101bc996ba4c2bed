/*
 * Holds database connection settings, builds connection strings, and keeps key/value settings as
 * rows of a 配置 table reached through an open OleDbConnection. The public typed read, write and
 * delete methods wrap private helpers that run parameterised commands. A write first counts rows
 * with the key, then chooses insert or update. Each helper that runs a command catches its
 * exceptions, prints them to the console and reports failure through its return value.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;

namespace ZalneNex.Db
{
    [Serializable]
    public class BaseDbConn
    {
        protected string m_strServer;
        protected string m_strDbName;
        protected string m_strUser;
        protected string m_strPswd;
        protected bool m_bLocal;

        /// <summary>
        /// Stores the four settings without checking them and always returns true. The local flag
        /// keeps whatever value it had.
        /// </summary>
        public virtual bool InitDb(string strServer, string strDbName, string strUser, string strPswd)
        {
            m_strServer = strServer;
            m_strDbName = strDbName;
            m_strUser = strUser;
            m_strPswd = strPswd;
            return true;
        }

        public virtual bool InitDb(string strServer, string strDbName, string strUser, string strPswd, bool bLocal)
        {
            // InitDb is virtual, so a subclass override of the four-argument form runs here before
            // the flag is set.
            InitDb(strServer, strDbName, strUser, strPswd);
            m_bLocal = bLocal;
            return true;
        }

        public virtual void CopyTo(BaseDbConn conn)
        {
            // Overwrites every setting field on the target, which must not be null.
            conn.m_strServer = m_strServer;
            conn.m_strDbName = m_strDbName;
            conn.m_strUser = m_strUser;
            conn.m_strPswd = m_strPswd;
            conn.m_bLocal = m_bLocal;
        }

        public static string GetOleDbSqlConnString(string ip, string dbName, string user, string pswd)
        {
            // The builder quotes a value holding ';' or quotes, so it stays one value.
            return new DbConnectionStringBuilder { { "Provider", "SQLOLEDB.1" }, { "Data Source", ip }, { "Initial Catalog", dbName }, { "User ID", user }, { "Password", pswd } }.ConnectionString;
        }
        /// <summary>
        /// Unlike the OLE DB form, this string has no Provider entry and sets Asynchronous
        /// Processing to true.
        /// </summary>
        public static string GetSqlConnString(string ip, string dbName, string user, string pswd)
        {
            return new DbConnectionStringBuilder { { "Data Source", ip }, { "Initial Catalog", dbName }, { "User ID", user }, { "Password", pswd }, { "Asynchronous Processing", "true" } }.ConnectionString;
        }
        
        public static string GetAccessConnString(string path, string pswd)
        {
            // Builds a Jet 4.0 string for a file path, with the password under the Jet
            // database-password keyword.
            return new DbConnectionStringBuilder { { "Provider", "Microsoft.Jet.OLEDB.4.0" }, { "Data Source", path }, { "Jet OLEDB:Database Password", pswd } }.ConnectionString;
        }

        /// <summary>
        /// 配置文件到数据库
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool WriteDbIni(OleDbConnection conn, string key, string value)
        {
            bool bInsert = true;
            // A key that is already present selects the update branch. If the count query fails,
            // it reports the key as absent, so an insert is tried.
            if (ExistDbIni(conn, key))//数据库存在?
            {
                bInsert = false;
            }
            try
            {
                OleDbCommand cmd = conn.CreateCommand();
                if (bInsert)
                {
                    // OLE DB binds ? markers by position, not by parameter name, so parameters
                    // must be added in marker order.
                    cmd.CommandText = "insert into 配置([key], [value]) values(?, ?)";
                    cmd.Parameters.Add(new OleDbParameter("@[key]", key));
                    cmd.Parameters.Add(new OleDbParameter("@[value]", value));
                    int iCount = cmd.ExecuteNonQuery();
                    // Succeeds only when at least one row was affected. Zero rows falls through to
                    // return false.
                    if (iCount > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    cmd.CommandText = "update 配置 set [value]=? where [key]=?";
                    // The value is added before the key because the value marker comes first in
                    // this statement.
                    cmd.Parameters.Add(new OleDbParameter("@[value]", value));
                    cmd.Parameters.Add(new OleDbParameter("@[key]", key));
                    int iCount = cmd.ExecuteNonQuery();
                    if (iCount > 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error<<WriteDbIni>>:{0}:{1}", e.GetType().ToString(), e.Message);
            }
            return false;
        }

        /// <summary>
        /// 检查是否有指定的键
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool ExistDbIni(OleDbConnection conn, string key)
        {
            try
            {
                OleDbCommand comd = conn.CreateCommand();

                comd.CommandText = "select count(*) from 配置 where [key]=? ";
                comd.Parameters.Add(new OleDbParameter("@[key]", (object)key ?? DBNull.Value));
                // count(*) is unboxed as an int, and any nonzero count means the key exists.
                int result = (int)comd.ExecuteScalar();
                comd.Dispose();
                return result != 0;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error<<ExistDbIni>>:{0}:{1}", e.GetType().ToString(), e.Message);
            }
            return false;
        }

        /// <summary>
        /// 读取取配置参数
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool ReadDbIni(OleDbConnection conn, string key, ref string value)
        {
            try
            {
                OleDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select [value] from 配置 where [key]=? ";
                cmd.Parameters.Add(new OleDbParameter("@[key]", (object)key ?? DBNull.Value));
                // The as-cast turns a non-string column value into null, so it counts as not
                // found, just like a missing row.
                string result = cmd.ExecuteScalar() as string;
                cmd.Dispose();
                // The ref value is changed only when a non-empty string was read, which lets
                // callers pass their default in through it.
                if (!string.IsNullOrEmpty(result))
                {
                    value = result;
                }
                return !string.IsNullOrEmpty(result);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error<<ReadDbIni>>:{0}:{1}", e.GetType().ToString(), e.Message);
            }
            return false;
        }

        public bool WriteDbIniInt(OleDbConnection conn, string key, int value)
        {
            // Stores the integer as its ToString text, which ReadDbIniInt parses back.
            return WriteDbIni(conn, key, value.ToString());
        }

        public bool WriteDbIniString(OleDbConnection conn, string key, string value)
        {
            return WriteDbIni(conn, key, value);
        }

        public string ReadDbIniString(OleDbConnection conn, string key, string 返回value)
        {
            // 返回value acts as the default and is returned unchanged when the key is missing, its
            // value is empty, or the read fails.
            ReadDbIni(conn, key, ref 返回value);
            return 返回value;
        }

        public int ReadDbIniInt(OleDbConnection conn, string key, int 返回value)
        {
            int iRet = 返回value; string strValue = "";
            if (ReadDbIni(conn, key, ref strValue))
            {
                // TryParse sets iRet to 0 on failure, so the default is restored. A stored "12"
                // gives 12, while "abc" gives the default.
                if (!int.TryParse(strValue, out iRet))
                {
                    iRet = 返回value;
                }
            }
            return iRet;
        }

        public bool DeletDbIni(OleDbConnection conn, string key)
        {
            try
            {
                OleDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "delete from 配置 where [key]=? ";
                cmd.Parameters.Add(new OleDbParameter("@[key]", (object)key ?? DBNull.Value));
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                // Returns true even when no row matched the key, and false only when the command
                // throws.
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error<<DeletDbIni>>:{0}:{1}", e.GetType().ToString(), e.Message);
            }
            return false;
        }
    }
}
