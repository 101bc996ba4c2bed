/*
 * Backs up and restores SQL Server databases, and runs shell commands on the server, by sending
 * T-SQL text built with string.Format. Every method except the six-argument RestoreDb uses the
 * shared static Connection, so it must be assigned before any call. Names go through QuoteName and
 * string values through QuoteText before they are spliced into the SQL. Each RestoreDb first lists
 * and KILLs the sessions on the target database and only then issues RESTORE. Failures are passed
 * to PublicFunc.ShowExceptionErr and turned into a false or empty result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace ZalneNex.Db
{
    /// <summary>
    /// 数据库备份、还原
    /// </summary>
    public class BackupRestore
    {
        /// <summary>
        /// 当前的数据库连接，备份和还原以前都必须先定义好正确的连接对象
        /// </summary>
        public static DbConnection Connection;

        /// <summary>
        /// Wraps a name in square brackets and doubles each ']', so "a]b" becomes "[a]]b]"; null is
        /// treated as empty.
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles single quotes for use inside a '...' literal the caller supplies, so "it's"
        /// becomes "it''s".
        /// </summary>
        private static string QuoteText(string text)
        {
            return (text ?? "").Replace("'", "''");
        }

        #region 备份数据库，参数为数据库文件名
        /// <summary>
        /// 备份数据库
        /// </summary>
        /// <param name="strPath">文件名</param>
        /// <returns>是否成功</returns>
        public static bool BackupDb(string strPath)
        {
            // Built outside the try, so an unset Connection throws to the caller instead of
            // returning false. WITH FORMAT writes a new media header, replacing any earlier backup
            // sets in the target file.
            string sql = string.Format(@"backup database {0} to disk='{1}' with format, name='backup from code'",
            QuoteName(Connection.Database), QuoteText(strPath));

            try
            {
                // Only DbException is caught below; other exceptions, such as one from a closed
                // connection, propagate.
                DbCommand cmd = Connection.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (DbException ex)
            {
                PublicFunc.ShowExceptionErr(ex, MethodInfo.GetCurrentMethod(), sql);
                return false;
            }
        }

        #endregion

        #region 恢复数据库，参数为数据库文件名
        /// <summary>
        /// 恢复数据库
        /// </summary>
        /// <param name="strPath">文件名</param>
        /// <returns>是否成功</returns>
        public static bool RestoreDb(string strPath)
        {
            // Declared outside the try so the finally block can close a reader left open by a
            // failure mid-read.
            DbDataReader dr = null;
            DbCommand cmd = Connection.CreateCommand();
            try
            {
                ArrayList arrSpid = new ArrayList();

                // Captured before the "use master" batch below switches the connection's current
                // database away from it.
                string dbName = Connection.Database;
                // Lists the session ids connected to the target database; switching to master
                // first keeps this session itself off the database being restored.
                cmd.CommandText = string.Format("use master SELECT spid FROM sysprocesses,sysdatabases WHERE sysprocesses.dbid=sysdatabases.dbid AND sysdatabases.Name='{0}'", QuoteText(dbName));
                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    // spid is read as a 16-bit value; the boxed shorts are unboxed as short in the
                    // loop below.
                    arrSpid.Add(dr.GetInt16(0));
                }
                // Closed before the KILL commands, because the same connection cannot run another
                // command while this reader is open.
                dr.Close();

                foreach (short id in arrSpid)
                {
                    cmd.CommandText = "KILL " + id;
                    cmd.ExecuteNonQuery();
                }

                // No REPLACE or MOVE clause, so the files go back to the paths recorded in the
                // backup.
                cmd.CommandText = string.Format("use master restore database {0} from disk='{1}'", QuoteName(dbName), QuoteText(strPath));
                cmd.ExecuteNonQuery();

                // Returns the connection to the restored database so later commands on Connection
                // run against it.
                cmd.CommandText = string.Format("use {0}", QuoteName(dbName));
                cmd.ExecuteNonQuery();

                return true;
            }
            catch (DbException ex)
            {
                PublicFunc.ShowExceptionErr(ex, MethodInfo.GetCurrentMethod());
            }
            finally
            {
                dr?.Close();
            }
            return false;
        }

        #endregion

        #region 恢复数据库，参数为数据库备份的文件名、MDF、LOG、还原后新数据库名、原数据库名
        /// <summary>
        /// 恢复数据库
        /// </summary>
        /// <param name="strSourceFileName">数据库备份文件</param>
        /// <param name="strDbFile">新数据库MDF文件名</param>
        /// <param name="strLogFile">新数据库Log文件名</param>
        /// <param name="strDbName">还原后新的数据库名</param>
        /// <param name="strLogicDbName">原数据库名</param>
        /// <returns>还原是否成功</returns>
        public static bool RestoreDb(string strSourceFileName, string strDbFile, string strLogFile, string strDbName, string strLogicDbName)
        {
            // Catches every Exception type, unlike the one-argument overload, so an unset
            // Connection also yields false.
            try
            {
                ArrayList arrSpid = new ArrayList();
                DbDataReader dr = null;
                DbCommand cmd = Connection.CreateCommand();
                string strSql;

                // Sessions are found by the new database name strDbName; net_library is selected
                // but only spid is used.
                strSql = @"SELECT spid, net_library FROM master.dbo.sysprocesses AS A INNER JOIN master.dbo.sysdatabases AS B ON A.dbid=B.dbid WHERE B.Name='{0}'";
                strSql = string.Format(strSql, QuoteText(strDbName));

                cmd.CommandText = strSql;
                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    arrSpid.Add(dr.GetInt16(0));
                }
                dr.Close();

                foreach (short pid in arrSpid)
                {
                    cmd.CommandText = "KILL " + pid.ToString();
                    cmd.ExecuteNonQuery();
                }

                // REPLACE overwrites an existing database. The logical data file is taken as
                // strLogicDbName and the log as strLogicDbName + "_LOG": for "Shop" it moves
                // "Shop" to strDbFile and "Shop_LOG" to strLogFile.
                strSql = @"
use master 
restore database {0} 
from disk='{1}'  WITH REPLACE, MOVE '{4}' to '{2}', 
MOVE '{4}_LOG' to '{3}'";
                strSql = string.Format(strSql, QuoteName(strDbName), QuoteText(strSourceFileName), QuoteText(strDbFile), QuoteText(strLogFile), QuoteText(strLogicDbName));
                cmd.CommandText = strSql;
                cmd.ExecuteNonQuery();

                cmd.CommandText = string.Format("use {0}", QuoteName(strDbName));
                cmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                PublicFunc.ShowExceptionErr(ex, MethodInfo.GetCurrentMethod());

                return false;
            }
        }

        #endregion

        #region 恢复数据库，使用传统SQLClient连接
        /// <summary>
        /// 恢复数据库，使用传统SQLClient连接
        /// </summary>
        /// <param name="strSourceFileName">数据库备份文件</param>
        /// <param name="strDestDir">数据库恢复目录</param>
        /// <param name="strDbName">数据库名</param>
        /// <param name="strServer">数据库服务器名</param>
        /// <param name="strUser">用户名</param>
        /// <param name="strPswd">登录密码</param>
        /// <returns>执行是否成功</returns>
        public static bool RestoreDb(string strSourceFileName,
                    string strDestDir,
                    string strDbName,
                    string strServer,
                    string strUser,
                    string strPswd)
        {
            // Uses its own SqlConnection to master, built from the given credentials, and ignores
            // the static Connection.
            SqlConnection conn = null;
            try
            {
                // Trailing backslashes are removed so the "{2}\" in the MOVE paths gives one
                // separator: "D:\Data\" becomes "D:\Data".
                strDestDir = strDestDir.TrimEnd('\\');
                //创建连接对象
                string strConn = new DbConnectionStringBuilder { { "server", strServer }, { "Initial catalog", "master" },
                    { "user ID", strUser }, { "password", strPswd } }.ConnectionString;
                // DbConnectionStringBuilder quotes values where needed, so a password containing
                // ';' stays a single value.
                conn = new SqlConnection(strConn);
                conn.Open();

                //获取当前数据库的连接
                string strSql = @"SELECT spid, net_library FROM master.dbo.sysprocesses AS A INNER JOIN master.dbo.sysdatabases AS B ON A.dbid=B.dbid WHERE B.Name='{0}'";
                strSql = string.Format(strSql, QuoteText(strDbName));
                // The whole result is loaded into a DataTable before any KILL, so no reader is
                // open while the commands run.
                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                SqlCommand cmd = conn.CreateCommand();

                foreach (DataRow dr in dt.Rows)
                {
                    strSql = "KILL " + dr["spid"].ToString();
                    cmd.CommandText = strSql;
                    cmd.ExecuteNonQuery();
                }

                // Logical names are assumed to be strDbName plus "_Data" and "_Log": for "Shop" in
                // "D:\Data" they move to "D:\Data\Shop_Data.mdf" and "D:\Data\Shop_Log.ldf". No
                // "use master" is needed because this connection opened on master.
                strSql = string.Format(@"
restore database {0} from disk='{1}'  WITH REPLACE, 
MOVE '{3}_Data' to '{2}\{3}_Data.mdf', MOVE '{3}_Log' to '{2}\{3}_Log.ldf'",
QuoteName(strDbName), QuoteText(strSourceFileName), QuoteText(strDestDir), QuoteText(strDbName));
                cmd.CommandText = strSql;
                cmd.ExecuteNonQuery();
                conn.Close();
                return true;
            }
            catch (Exception ex)
            {
                PublicFunc.ShowExceptionErr(ex, MethodInfo.GetCurrentMethod());
                return false;
            }
            finally
            {
                // Also runs after the explicit Close on success; closing an already closed
                // SqlConnection is allowed.
                conn?.Close();
            }
        }
        #endregion

        /// <summary>
        /// 查看数据库服务器上是否存在某目录
        /// </summary>
        /// <param name="strDir"></param>
        /// <returns></returns>
        public bool DbDirExist(string strDir)
        {
            // Double quotes are stripped from the path, which is then wrapped in quotes for dir.
            // Returns true only when more than seven output lines come back, so a failed command,
            // which yields an empty list, gives false.
            return ExecDosCmdInServer(string.Format("dir \"{0}\"", (strDir ?? "").Replace("\"", ""))).Count > 7;
        }

        #region 执行运行命令窗口中的dos命令
        /// <summary>
        /// 执行运行命令窗口中的dos命令
        /// </summary>
        /// <param name="strDosCmd">dos指令,如dir这样的</param>
        /// <returns>返回执行指令的结果的数组</returns>
        public static List<string> ExecDosCmdInServer(string strDosCmd)
        {
            // Always returned, never null; on failure it holds whatever rows were read before the
            // error.
            var rlt = new List<string>();
            DbDataReader dr = null;
            string strSql = "";
            try
            {
                DbCommand cmd = Connection.CreateCommand();

                // Creates the dos_result table in Connection's current database if it is absent,
                // then empties it so only this command's output is read back.
                strSql = @"
if not exists (select * from dbo.sysobjects where id = object_id(N'[dos_result]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
	CREATE TABLE [dos_result] ( [result] [nvarchar] (500) )
truncate table dos_result";
                cmd.CommandText = strSql;
                cmd.ExecuteNonQuery();

                // INSERT ... EXEC stores each line xp_cmdshell prints as one row; if the server
                // refuses xp_cmdshell the error goes to the catch.
                strSql = @"
INSERT INTO dos_result EXEC master.dbo.xp_cmdshell '{0}'
select result from dos_result
";
                strSql = string.Format(strSql, QuoteText(strDosCmd));
                cmd.CommandText = strSql;
                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    // NULL rows, such as blank output lines, become empty strings through
                    // DBNull.ToString.
                    rlt.Add(dr[0].ToString());
                }

                dr.Close();
            }
            catch (Exception ex)
            {
                PublicFunc.ShowExceptionErr(ex, MethodInfo.GetCurrentMethod(), strSql);
            }
            finally
            {
                dr?.Close();
            }
            return rlt;
        }
        #endregion
    }
}
