/*
 * Wraps one SqlConnection and an optional SqlTransaction in an object that callers reach through
 * the lazily created shared Instance, or through copies made by CopyInstance and OpenNewInstance.
 * Instance helpers pass the object's current connection and transaction to static Execute methods.
 * Those static methods return 0, null or false when the connection is not open, so InitDb or
 * OpenDb must succeed first. Static members also work at server level on their own connections:
 * backup, restore, attach, create, killing sessions listed in sysprocesses, and listing SQL Server
 * instances on the network. ChangeConnection swaps the shared object's connection and transaction,
 * and keeps the originals in public static fields so they can be restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ZalneNex.Db
{
    /// <summary>
    /// Every instance helper uses whatever m_connection and m_trans hold at the moment of the call,
    /// so swapping them through ChangeConnection or the Connection setter redirects all later
    /// calls.
    /// </summary>
    [Serializable]
    public class SqlConn : BaseDbConn, IDbConn
    {
		/// <summary>
		/// Seconds written into the connection strings built by OpenDb and OpenNewDb, and by the
		/// integrated-security branches of the static RestoreDb and AttatchDb. Their SQL-login
		/// branches leave it out, so the driver default applies there. The field is static, so a
		/// change affects only connections opened afterwards, in every instance.
		/// </summary>
		public static int ConnectionTimeout = 30;
        /// <summary>
        /// Seconds set on commands built by the Execute methods, BackupDb, the instance RestoreDb
        /// and the record helpers. The KILL and attach commands in AttatchDb and KillRemoteConn,
        /// and the KILL loop of the static RestoreDb, do not set it and keep the command default.
        /// </summary>
        public static int CommandTimeout = 300;
        /// <summary>
        /// When true, SqlConnection.ClearAllPools runs after each open in OpenDb and OpenNewDb,
        /// after each close in the static CloseDb, and after KillConn. That empties every pool in
        /// the process, not only the pool of this connection.
        /// </summary>
        public static bool IsClearPool = false;

        /// <summary>
        /// Returns the live dictionary, so callers add and remove entries directly. It is created
        /// with the object and never replaced or read in this class.
        /// </summary>
        public Dictionary<object, object> DictKeyValue
        {
            get { return m_dictKeyValue; }
        }

        /// <summary>
        /// Chooses which entries GetSqlServerInstance keeps, by comparing each "server" or
        /// "server\instance" string with the local host name.
        /// </summary>
        public enum SqlServerInstanceType
        {
            /// <summary>
            /// 本机
            /// </summary>
            ssitLocal = 0,
            /// <summary>
            /// 网络实例
            /// </summary>
            ssitNet = 1,
            /// <summary>
            /// 所有实例
            /// </summary>
            ssitAll = 2
        }

        /// <summary>
        /// Backing field for Instance. InitDb also replaces it on success. ChangeConnection reads
        /// it directly, so Instance or InitDb must have run before the first swap.
        /// </summary>
        private static SqlConn m_instance;

        /// <summary>
        /// Created on first read. The new object holds a SqlConnection with no connection string,
        /// so InitDb or OpenDb must run before any query helper returns data.
        /// </summary>
        public static SqlConn Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SqlConn();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// Protected, so outside code gets objects only through Instance, OpenNewInstance or
        /// CopyInstance. The connection stays unopened until OpenDb sets its connection string.
        /// </summary>
        protected SqlConn()
        {
            m_connection = new SqlConnection();
        }

        private Dictionary<object, object> m_dictKeyValue = new Dictionary<object, object>();

        /// <summary>
        /// Free slot for callers; nothing in this class reads or writes it.
        /// </summary>
        public object Tag;
		
        private SqlConnection m_connection;
        /// <summary>
        /// The setter swaps the SqlConnection without closing the old one and without touching
        /// m_trans, so the pair can end up mismatched unless the caller handles both.
        /// ChangeConnection's restore path uses this setter.
        /// </summary>
        public SqlConnection Connection
        {
            get { return m_connection; }
            set { m_connection = value; }
        }

        /// <summary>
        /// Passed to every instance-level command. BeginTrans sets it. A successful Commit or
        /// Rollback clears it, and so do CloseDb and InitDb. ChangeConnection replaces it with the
        /// swapped-in transaction.
        /// </summary>
        private SqlTransaction m_trans;
        public SqlTransaction Trans
        {
            get { return m_trans; }
        }
		
        /// <summary>
        /// Two-step protocol. A call with bRestore false saves the current pair into
        /// m_InitSqlConnection and m_InitTrans, but only when nothing is saved yet, then installs
        /// conn and trans. Example: A is active, swap to B saves A, swap to C keeps A saved, and
        /// restore puts A back and clears the saved connection so the next swap saves again. A
        /// restore with nothing saved first saves the current pair and reinstalls it. It returns
        /// false only when the current connection itself is null.
        /// </summary>
        public static bool ChangeConnection(bool bRestore, SqlConnection conn, SqlTransaction trans)
        {
            if (m_InitSqlConnection == null)
            {
                m_InitSqlConnection = m_instance.m_connection;
                m_InitTrans = m_instance.Trans;
            }

            if (bRestore)
            {
                if (m_InitSqlConnection != null)
                {
                    m_instance.Connection = m_InitSqlConnection;
                    m_instance.m_trans = m_InitTrans;
                    m_InitSqlConnection = null;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                m_instance.m_connection = conn;
                m_instance.m_trans = trans;
            }

            return true;
        }

        /// <summary>
        /// Runs the base InitDb first, then closes any open connection and reopens it with the new
        /// settings. On success this object becomes the one Instance returns. That includes objects
        /// made by CopyInstance or OpenNewInstance if they call InitDb.
        /// </summary>
        public override bool InitDb(string strServer, string strDbName, string strUser, string strPswd, bool bLocal)
        {
            base.InitDb(strServer, strDbName, strUser, strPswd, bLocal);

            // SqlConnection refuses a new ConnectionString while open, so the connection must be
            // closed before OpenDb assigns one.
            if (IsOpened)
            {
                m_connection.Close();
            }
            // The transaction reference is dropped without commit or rollback, because it belongs
            // to the connection just closed.
            m_trans = null;

            if (OpenDb(strServer, strDbName, strUser, strPswd, bLocal))
            {
                Console.WriteLine("连接数据库成功。。。。");
                m_instance = this;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 打开数据库
        /// </summary>
        public bool OpenDb(string strServer, string strDbName, string strUser, string strPswd)
        {
            // This overload always uses a SQL login.
            return OpenDb(strServer, strDbName, strUser, strPswd, false);
        }

        /// <summary>
        /// 打开数据库
        /// </summary>
        public bool OpenDb(string strServer, string strDbName, string strUser, string strPswd, bool bLocal)
        {
            // DbConnectionStringBuilder quotes values as needed, so a password containing ';' or
            // '=' stays one value. The local branch uses Windows integrated security and ignores
            // strUser and strPswd.
            string strConn = "";
            if (bLocal)     // 本机
            {
                strConn = new DbConnectionStringBuilder { { "server", strServer }, { "Initial catalog", strDbName }, { "Connection Timeout", ConnectionTimeout }, { "Integrated Security", "True" } }.ConnectionString;
            }
            else
            {
                strConn = new DbConnectionStringBuilder { { "server", strServer }, { "Initial catalog", strDbName }, { "user ID", strUser }, { "password", strPswd }, { "Connection Timeout", ConnectionTimeout } }.ConnectionString;
            }

            // Only SqlException is caught and logged, with server, database and user but not the
            // password. Any other exception from setting the connection string or opening reaches
            // the caller.
            try
            {
                m_connection.ConnectionString = strConn;
                m_connection.Open();
                if (IsClearPool)
                {
                    SqlConnection.ClearAllPools();
                }
                PublicFunc.ShowLog(System.Reflection.MethodBase.GetCurrentMethod(), "Open sql connection!");
                return true;
            }
            catch (SqlException ex)
            {
                PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod(), string.Format("server={0};Initial catalog={1};user ID={2}", strServer, strDbName, strUser));
            }

            return false;
        }

        /// <summary>
        /// 复制一个连接实例（用于跨进程操作数据库）
        /// </summary>
        public SqlConn CopyInstance()
        {
            // Opens a second physical connection from the inherited server, database and login
            // fields, wraps it, then runs the base CopyTo on the new object. The new object starts
            // with no transaction. If OpenNewDb fails it wraps a null connection, so its IsOpened
            // is false and its query helpers return 0, null or false.
            SqlConnection inConn = OpenNewDb(null, m_strServer, m_strDbName, m_strUser, m_strPswd, m_bLocal);

            SqlConn newInstance = OpenNewInstance(inConn);
            CopyTo(newInstance);

            return newInstance;
        }
        
        /// <summary>
        /// 关闭数据库
        /// </summary>
        public bool CloseDb()
        {
            // m_trans is cleared before closing, so IsInTrans reports false even if the close does
            // nothing.
            m_trans = null;
            return CloseDb(m_connection);
        }

        /// <summary>
        /// Returns true whether or not the connection was open; a null or already closed connection
        /// is simply skipped.
        /// </summary>
        public static bool CloseDb(SqlConnection conn)
        {
            if (IsConnectionOpened(conn))
            {
                conn.Close();
                if (IsClearPool)
                {
                    SqlConnection.ClearAllPools();
                }
                PublicFunc.ShowLog(System.Reflection.MethodBase.GetCurrentMethod(), "Close sql connection!");
            }
            return true;
        }

        /// <summary>
        /// Same test as IsConnected and IsOpened: Broken, Connecting and Closed all count as not
        /// open.
        /// </summary>
        public static bool IsConnectionOpened(SqlConnection conn)
        {
            return (conn != null && conn.State == ConnectionState.Open);
        }

        /// <summary>
        /// 备份数据库	
        /// </summary>
        public bool BackupDb(string strPath)
        {
            // Backs up the database named by the inherited m_strDbName, inside the current
            // transaction if there is one.
            return BackupDb(m_connection, m_trans, m_strDbName, strPath);
        }

        /// <summary>
        /// Returns false without trying when the connection is not open, and false after logging
        /// any exception.
        /// </summary>
        public static bool BackupDb(SqlConnection conn, SqlTransaction trans, string strDbName, string strPath)
        {
            if (conn != null && conn.State == ConnectionState.Open)
            {
                try
                {
                    SqlCommand cmd = conn.CreateCommand();

                    cmd.Transaction = trans;
                    cmd.CommandTimeout = CommandTimeout;

                    // The path goes as a parameter, but the database name is spliced into the
                    // text, so it must be a name the server accepts unquoted. WITH FORMAT writes a
                    // new media header, replacing any backup sets already in the file.
                    cmd.CommandText = "backup database " + strDbName + " to disk=@path with format, name='backup from code'";
                    // Null becomes an empty string so the parameter always carries a value instead
                    // of being reported as not supplied.
                    cmd.Parameters.AddWithValue("@path", strPath ?? "");
                    cmd.ExecuteNonQuery();

                    return true;
                }
                catch (SqlException ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
                catch (Exception ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            return false;
        }
        
        /// <summary>
        /// 恢复数据库
        /// </summary>
        public bool RestoreDb(string strPath)
        {
            // Sequence: list the sessions using the database, kill each one, restore from strPath
            // while the session sits in master, then switch back into the database. It returns
            // true only when every step succeeds. Otherwise it logs, tries to return to the
            // database, and returns false.
            if (IsOpened)
            {
                SqlDataReader dr = null;
                SqlCommand cmd = m_connection.CreateCommand();
                try
                {
                    ArrayList arrSpid = new ArrayList();
                    // The batch starts with "use master", so this session is no longer in the
                    // target database when the select runs. Its own spid is therefore not listed
                    // and not killed.
                    cmd.CommandText = "use master SELECT spid FROM sysprocesses,sysdatabases WHERE sysprocesses.dbid=sysdatabases.dbid AND sysdatabases.Name=@name";
                    cmd.Parameters.AddWithValue("@name", m_strDbName ?? "");

                    cmd.CommandTimeout = CommandTimeout;
                    dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        // GetInt16 matches the smallint spid column of sysprocesses.
                        arrSpid.Add(dr.GetInt16(0)); 
                    }
                    dr.Close();
                    // Clearing here matters: @name is added again for the restore, and a second
                    // parameter of the same name would break that command.
                    cmd.Parameters.Clear();

                    // Each spid gets its own KILL on the same command object, so one failure stops
                    // the loop and jumps to the catch.
                    foreach (Int16 spid in arrSpid)
                    {
                        cmd.CommandText = "KILL " + spid;
                        cmd.ExecuteNonQuery();
                    }

                    cmd.CommandText = string.Format("use {0}", m_strDbName);
                    cmd.ExecuteNonQuery();

                    // The batch again starts with "use master", because RESTORE needs no session,
                    // including this one, to be using the target database.
                    cmd.CommandText = "use master restore database @name from disk=@path";
                    cmd.Parameters.AddWithValue("@name", m_strDbName ?? "");
                    cmd.Parameters.AddWithValue("@path", strPath ?? "");
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();

                    // Puts the session back in the restored database, so later commands on
                    // m_connection run there.
                    cmd.CommandText = string.Format("use {0}", m_strDbName);
                    cmd.ExecuteNonQuery();

                    return true;
                }
                catch (SqlException ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
                catch (Exception ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
                finally
                {
                    if (dr != null)
                    {
                        dr.Close();
                    }
                }

                // 退到主干
                try
                {
                    // Reached only after an exception, since the success path returns earlier. It
                    // clears leftover parameters, tries to move the session back into the
                    // database, and logs a second failure if that also fails; the method then
                    // returns false.
                    cmd.Parameters.Clear();
                    cmd.CommandText = string.Format("use {0}", m_strDbName);
                    cmd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
                catch (Exception ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            return false;
        }

        /// <summary>
        /// 还原数据库
        /// </summary>
        /// <param name="strSourceFileName">sql backup的备份文件(*.bak)</param>
        /// <param name="strDestDir">生成的数据文件存放的目录(目录必须存在)</param>
        /// <param name="strDbName">生成的新数据库名</param>
        public static bool RestoreDb(string strSourceFileName,string strDestDir,string strDbName, string strServer, string strUser, string strPswd)
        {
            // The logical file names default to the database name; the next overload adds SQL
            // login (bLocal false) and no rethrow (bEx false).
            return RestoreDb(strSourceFileName, strDestDir, strDbName, strDbName, strServer, strUser, strPswd);
        }
        public static bool RestoreDb(string strSourceFileName, string strDestDir, string strDbName, string strLogicName, string strServer, string strUser, string strPswd)
        {
            return RestoreDb(strSourceFileName, strDestDir, strDbName, strLogicName, strServer, strUser, strPswd, false, false);
        }
        /// <summary>
        /// Uses its own connection to master, kills every session in strDbName, then restores WITH
        /// REPLACE and relocates the files. Example: strDestDir "C:\Db\", strDbName "Shop",
        /// strLogicName "Old" moves logical "Old_Data" to C:\Db\Shop_Data.mdf and "Old_Log" to
        /// C:\Db\Shop_Log.ldf. The backup must hold logical files with exactly those names or the
        /// server rejects the restore.
        /// </summary>
        public static bool RestoreDb(string strSourceFileName, string strDestDir, string strDbName, string strLogicName, string strServer, string strUser, string strPswd, bool bLocal, bool bEx)
        {
            SqlConnection conn = null;
            try
            {
                // Trimming the trailing backslash lets one backslash join folder and file name
                // below. A null strDestDir throws here, which the catch turns into false or a
                // rethrow.
                strDestDir = strDestDir.TrimEnd('\\');
                string strConnDesc = "";

                if (bLocal)     // 本机
                {
                    strConnDesc = new DbConnectionStringBuilder { { "server", strServer }, { "Initial catalog", "master" }, { "Connection Timeout", ConnectionTimeout }, { "Integrated Security", "True" } }.ConnectionString;
                }
                else
                {
                    // Unlike the integrated branch, this string carries no Connection Timeout.
                    strConnDesc = new DbConnectionStringBuilder { { "server", strServer }, { "Initial catalog", "master" }, { "user ID", strUser }, { "password", strPswd } }.ConnectionString;
                }

                conn = new SqlConnection(strConnDesc);
                conn.Open();

                string strSql;
                // The spids are read through a data adapter into a DataTable, so no reader is left
                // open on the connection while the KILL commands run.
                strSql = "SELECT spid, net_library FROM master.dbo.sysprocesses AS A INNER JOIN master.dbo.sysdatabases AS B ON A.dbid=B.dbid WHERE B.Name=@name";
                SqlDataAdapter ada = new SqlDataAdapter(strSql, conn);
                ada.SelectCommand.Parameters.AddWithValue("@name", strDbName ?? "");
                DataTable dt = new DataTable();
                ada.Fill(dt);

                SqlCommand cmd = conn.CreateCommand();
                foreach (DataRow dr in dt.Rows)
                {
                    strSql = "KILL " + dr["spid"].ToString();
                    cmd.CommandText = strSql;
                    cmd.ExecuteNonQuery();
                }

                // REPLACE lets the restore overwrite an existing database of the same name; MOVE
                // sends each logical file to the path built below.
                strSql = @"
restore database @name from disk=@source" + @"  WITH REPLACE, 
MOVE @dataName to @dataFile, MOVE @logName to @logFile";

                cmd.CommandText = strSql;
                cmd.Parameters.AddWithValue("@name", strDbName ?? "");
                cmd.Parameters.AddWithValue("@source", strSourceFileName ?? "");
                cmd.Parameters.AddWithValue("@dataName", strLogicName + "_Data");
                cmd.Parameters.AddWithValue("@dataFile", strDestDir + @"\" + strDbName + "_Data.mdf");
                cmd.Parameters.AddWithValue("@logName", strLogicName + "_Log");
                cmd.Parameters.AddWithValue("@logFile", strDestDir + @"\" + strDbName + "_Log.ldf");
                cmd.CommandTimeout = CommandTimeout;
                cmd.ExecuteNonQuery();

                conn.Close();

                return true;
            }
            catch (Exception ex)
            {
                PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod());
                // The exception is always logged; with bEx true it is also rethrown to the caller,
                // otherwise the method returns false. The finally closes the connection in both
                // cases.
                if (bEx)
                {
                    throw ex;
                }
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }

            return false;
        }

        ///<summary>
        /// 附加新数据库
        ///</summary>
        public static bool AttatchDb(string strMdfFile, string strDbName, string strServer, string strUser, string strPswd)
        {
            // This overload always uses a SQL login.
            return AttatchDb(strMdfFile, strDbName, strServer, strUser, strPswd, false);
        }

        /// <summary>
        /// Same connect-and-kill sequence as the static RestoreDb, then sp_attach_db with only the
        /// primary data file. Any failure is logged and returns false; there is no rethrow option.
        /// </summary>
        public static bool AttatchDb(string strMdfFile, string strDbName, string strServer, string strUser, string strPswd, bool bLocal)
        {
            SqlConnection conn = null;
            try
            {
                string strConnDesc = "";

                if (bLocal)     // 本机
                {
                    strConnDesc = new DbConnectionStringBuilder { { "server", strServer }, { "Initial catalog", "master" }, { "Connection Timeout", ConnectionTimeout }, { "Integrated Security", "True" } }.ConnectionString;
                }
                else
                {
                    strConnDesc = new DbConnectionStringBuilder { { "server", strServer }, { "Initial catalog", "master" }, { "user ID", strUser }, { "password", strPswd } }.ConnectionString;
                }

                conn = new SqlConnection(strConnDesc);
                conn.Open();

                string strSql;
                strSql = "SELECT spid, net_library FROM master.dbo.sysprocesses AS A INNER JOIN master.dbo.sysdatabases AS B ON A.dbid=B.dbid WHERE B.Name=@name";
                SqlDataAdapter ada = new SqlDataAdapter(strSql, conn);
                ada.SelectCommand.Parameters.AddWithValue("@name", strDbName ?? "");
                DataTable dt = new DataTable();
                ada.Fill(dt);

                SqlCommand cmd = conn.CreateCommand();
                foreach (DataRow dr in dt.Rows)
                {
                    strSql = "KILL " + dr["spid"].ToString();
                    cmd.CommandText = strSql;
                    cmd.ExecuteNonQuery();
                }

                strSql = @"
EXEC sp_attach_db @dbname = @name, 
   @filename1 = @file";
                cmd.CommandText = strSql;
                cmd.Parameters.AddWithValue("@name", strDbName ?? "");
                cmd.Parameters.AddWithValue("@file", strMdfFile ?? "");
                // No CommandTimeout is set here, so the SqlCommand default of 30 seconds applies
                // to the attach.
                cmd.ExecuteNonQuery();

                conn.Close();

                return true;
            }
            catch (Exception ex)
            {
                PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// 杀死远程连接
        /// </summary>
        public bool KillRemoteConn()
        {
            // Opens a separate connection with the inherited settings and kills every session in
            // the database whose network library is not 'lpc', the local shared-memory library.
            // This object's own m_connection is not excluded, so it is killed too if it sits in
            // that database over another library.
            SqlDataReader dr = null;
            try
            {
                // Keyed by spid, so a session that appears in several sysprocesses rows, as
                // parallel work does, gets a single KILL.
                Dictionary<Int16, string> dict = new Dictionary<Int16, string>();
                using (SqlConnection conn = new SqlConnection())
                {
                    // The SqlConnection starts with an empty connection string, so OpenNewDb fills
                    // in the built one. A null result means the open failed and was already
                    // logged. The using block disposes the connection on every path.
                    if (OpenNewDb(conn, m_strServer, m_strDbName, m_strUser, m_strPswd, m_bLocal) == null)
                    {
                        return false;
                    }

                    SqlCommand cmd = conn.CreateCommand();

                    cmd.CommandText = "use master SELECT spid,net_library FROM sysprocesses,sysdatabases WHERE sysprocesses.dbid=sysdatabases.dbid AND sysdatabases.Name=@name";
                    cmd.Parameters.AddWithValue("@name", m_strDbName ?? "");
                    dr = cmd.ExecuteReader();
                    Int16 nSpid;
                    string strNetLibrary;
                    while (dr.Read())
                    {
                        nSpid = dr.GetInt16(0);
                        // net_library is padded, so the value is lowered here and trimmed at the
                        // comparison before matching "lpc".
                        strNetLibrary = dr.GetString(1).ToLower();
                        dict[nSpid] = strNetLibrary;
                    }

                    dr.Close();

                    Console.WriteLine(dict.Count);

                    foreach (KeyValuePair<Int16,string> kv in dict)
                    {
                        if (kv.Value.Trim() != "lpc")
                        {
                            cmd.CommandText = "KILL " + kv.Key;
                            cmd.ExecuteNonQuery();
                        }
                    }

                    conn.Close();
                }

                return true;
            }
            catch (SqlException ex)
            {
                PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
            finally
            {
                if(dr != null)dr.Close();
            }

            return false;
        }
        
        /// <summary>
        /// 杀死所有连接
        /// </summary>
        public bool KillAllConn(bool bOnlyNet)
        {
            // Catches everything because the static overload reads conn.Database before its own
            // try, so a null m_connection throws there.
            try
            {
                return KillAllConn(m_connection, bOnlyNet);
            }
            catch (Exception ex)
            {
                PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }

            return false;
        }

        /// <summary>
        /// Kills every session on the connection's current database in one batch. With bOnlyNet
        /// true it kills only sessions from the .NET SqlClient provider over TCP/IP. An empty list
        /// returns true without running any KILL.
        /// </summary>
        public static bool KillAllConn(SqlConnection conn, bool bOnlyNet)
        {
            // The "####" marker is replaced by the extra filter lines or removed. The batch enters
            // master first so this session is not selected, and ends with "use" to return to the
            // original database. Only the first result set, the select, fills the table.
            string strSql = string.Format(@"
use master
select spid, hostprocess, net_address, login_time
from master.dbo.sysprocesses as A join 
	master.dbo.sysdatabases as B on A.DBID=B.DBID
where B.name='{0}' 
####
use {0}
", conn.Database);

            if (bOnlyNet)
            {
                strSql = strSql.Replace("####", @"
	and program_name='.Net SqlClient Data Provider' 
	and net_library='TCP/IP'
");
            }
            else
            {
                strSql = strSql.Replace("####", "");
            }

            try
            {
                DataTable dt = ExecuteForTable(conn, null, strSql, true);

                if (dt.Rows.Count == 0)
                {
                    return true;
                }

                strSql = "";
                foreach (DataRow dr in dt.Rows)
                {
                    // Builds one batch such as "KILL 53;KILL 54;" from the smallint spids and
                    // sends it in a single call.
                    short nSpid = (Int16)dr["spid"];
                    strSql += string.Format("KILL {0};", nSpid);
                }

                PublicFunc.ShowLog(System.Reflection.MethodBase.GetCurrentMethod(), "KillAllConn", "count： " + dt.Rows.Count);
                // ExecuteNonQuery returns -1 for statements that affect no rows, such as KILL, so
                // -1 is success. With bEx true, any failure reaches the catch, which logs the KILL
                // text and returns false.
                int nRet = ExecuteNonQuery(conn,null,strSql, true);

                return nRet == -1;
            }
            catch (Exception ex)
            {
                PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod(), "KillAllConn", strSql);
            }

            return false;
        }

        /// <summary>
        /// 判断数据库是否存在
        /// </summary>
        /// <param name="strDbName"></param>
        /// <returns></returns>
        public bool IsDbExist(string strDbName)
        {
            return IsDbExist(m_connection, strDbName);
        }

        /// <summary>
        /// db_id returns null for an unknown name, so the script selects int 0 or 1. Anything that
        /// is not an Int32, such as null from a closed connection, yields false.
        /// </summary>
        public static bool IsDbExist(SqlConnection conn, string strDbName)
        {
            string strSql = @"
if db_id(@name) is null
	select 0
else
	select 1
";

            try
            {
                object oRet = ExecuteScale(conn, null, strSql, true, new SqlParameter("@name", strDbName ?? ""));
                if (oRet is Int32)
                {
                    return ((Int32)oRet) == 1;
                }
            }
            catch (Exception ex)
            {
                PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod(), "IsDbExist", strSql);
            }

            return false;
        }

        /// <summary>
        /// 切换数据库
        /// </summary>
        public static bool ChangeDb(SqlConnection conn, string strDbName)
        {
            string strSql = string.Format(@"
use {0}
", strDbName);

            try
            {
                int nRet = ExecuteNonQuery(conn, null, strSql, true);

                return nRet == -1;
            }
            catch (Exception ex)
            {
                PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod(), "ChangeDb", strSql);
            }

            return false;
        }
        
        /// <summary>
        /// 杀死当前数据库连接
        /// </summary>
        /// <param name="nSpid">要杀死的进程会话ID</param>
        public bool KillConn(short nSpid)
        {
            try
            {
                PublicFunc.ShowConsole(System.Reflection.MethodBase.GetCurrentMethod(), "spid： " + nSpid);

                string strSql = string.Format("KILL {0};", nSpid);
                int nRet = ExecuteNonQuery(strSql);
                if (IsClearPool)
                {
                    SqlConnection.ClearAllPools();
                }

                return nRet == -1;
            }
            catch (Exception ex)
            {
                PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }

            return false;
        }

		
		/// <summary>
		/// True only when a connection exists and its state is Open; subclasses may override.
		/// </summary>
		public virtual bool IsOpened
        {
            get
            {
                return m_connection != null && m_connection.State == ConnectionState.Open;
            }
        }

        public virtual bool IsInTrans
        {
            get
            {
                return Trans != null;
            }
        }

        /// <summary>
        /// Errors are logged and return 0, the same value as a closed connection; ExecuteNonQueryEx
        /// rethrows instead.
        /// </summary>
        public virtual int ExecuteNonQuery(string strSql,
                                            params SqlParameter[] parameters)
        {
            return ExecuteNonQuery(m_connection, m_trans, strSql, false, parameters);
        }

        public virtual int ExecuteNonQueryEx(string strSql,
                                            params SqlParameter[] parameters)
        {
            return ExecuteNonQuery(m_connection, m_trans, strSql, true, parameters);
        }

        public virtual DataTable ExecuteForTable(string strSql)
        {
            // An empty array is passed because Parameters.AddRange rejects null.
            return ExecuteForTable(m_connection, m_trans, strSql, false, new SqlParameter[0]);
        }

        public virtual DataTable ExecuteForTable(string strSql,
                                                    params SqlParameter[] parameters)
        {
            return ExecuteForTable(m_connection, m_trans, strSql, false, parameters);
        }

        public virtual object ExecuteScale(string strSql,
                                            params SqlParameter[] parameters)
        {
            return ExecuteScale(m_connection, m_trans, strSql, false, parameters);
        }

        /// <summary>
        /// Needs an open connection. It overwrites m_trans without checking for an existing one,
        /// and SqlConnection rejects a second transaction while the first is still pending.
        /// </summary>
        public virtual void BeginTrans()
        {
            m_trans = m_connection.BeginTransaction();
        }

        /// <summary>
        /// With no transaction it reports success. A failed commit is logged and leaves m_trans
        /// set, so the caller can still call Rollback; only success clears it.
        /// </summary>
        public virtual bool Commit()
        {
            if (Trans == null)
            {
                return true;
            }

            try
            {
                m_trans.Commit();
            }
            catch (Exception ex)
            {
                PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod());
                return false;
            }

            m_trans = null;
            return true;
        }

        /// <summary>
        /// Mirrors Commit: no transaction is success, failure keeps m_trans, success clears it.
        /// </summary>
        public virtual bool Rollback()
        {
            if (Trans == null)
            {
                return true;
            }

            try
            {
                m_trans.Rollback();
            }
            catch (Exception ex)
            {
                PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod());
                return false;
            }

            m_trans = null;
            return true;
        }

        public virtual bool ShrinkDb()
        {
            if (IsOpened)
            {
                // Shrinks whichever database the connection currently uses; -1 from
                // ExecuteNonQuery means the DBCC ran.
                string strSql = string.Format("DBCC SHRINKDATABASE ({0}); ", m_connection.Database);
                int nRet = ExecuteNonQuery(strSql);
                return nRet == -1;
            }

            return false;
        }

        public virtual void SetStateChangeHandler(StateChangeEventHandler Connection_StateChange)
        {
            // The handler attaches to whatever Connection holds now; a later ChangeConnection swap
            // leaves it on the old connection. Removal with the same handler works because the
            // wrapping delegates compare equal by target and method.
            Connection.StateChange += Connection_StateChange.Invoke;
            PublicFunc.ShowLog(System.Reflection.MethodBase.GetCurrentMethod(), "SetStateChangeHandler", "注册数据库变化事件");
        }


        public virtual void UnsetStateChangeHandler(StateChangeEventHandler Connection_StateChange)
        {
            Connection.StateChange -= Connection_StateChange.Invoke;
            PublicFunc.ShowLog(System.Reflection.MethodBase.GetCurrentMethod(), "UnsetStateChangeHandler", "反注册数据库变化事件");
        }

        public static bool IsConnected(SqlConnection conn)
        {
            return conn != null && conn.State == ConnectionState.Open;
        }

        /// <summary>
        /// Returns the rows affected, -1 for statements with no row count, and 0 both for a closed
        /// connection and for a swallowed error. Callers that test for -1 therefore treat both of
        /// those as failure. With bEx true the error is logged and then rethrown.
        /// </summary>
        public static int ExecuteNonQuery(SqlConnection conn,SqlTransaction trans, string strSql, bool bEx,
                                            params SqlParameter[] parameters)
        {
            if (IsConnected(conn))
            {
                try
                {
                    SqlCommand cmd = conn.CreateCommand();

                    cmd.Transaction = trans;
                    cmd.CommandText = strSql;
                    cmd.CommandTimeout = CommandTimeout;

                    cmd.Parameters.AddRange(parameters);

                    return cmd.ExecuteNonQuery();
                }
                catch (System.Exception ex)
                {
                    PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod(), strSql);

                    if (bEx)
                    {
                        throw ex;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns null for a closed connection, a swallowed error, or a query with no rows, and
        /// DBNull when the first column is null. That is why callers test the result with "is
        /// Int32".
        /// </summary>
        public static object ExecuteScale(SqlConnection conn, SqlTransaction trans, string strSql, bool bEx,
                                            params SqlParameter[] parameters)
        {
            if (IsConnected(conn))
            {
                try
                {
                    SqlCommand cmd = conn.CreateCommand();

                    cmd.Transaction = trans;
                    cmd.CommandText = strSql;
                    cmd.CommandTimeout = CommandTimeout;

                    cmd.Parameters.AddRange(parameters);

                    return cmd.ExecuteScalar();
                }
                catch (System.Exception ex)
                {
                    PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod(), strSql);

                    if (bEx)
                    {
                        throw ex;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for a closed connection or a swallowed error, and an empty table when the
        /// query returns no rows. Only the first result set is loaded.
        /// </summary>
        public static DataTable ExecuteForTable(SqlConnection conn, SqlTransaction trans, string strSql, bool bEx,
                                                    params SqlParameter[] parameters)
        {
            if (IsConnected(conn))
            {
                try
                {
                    SqlCommand cmd = conn.CreateCommand();

                    cmd.Transaction = trans;
                    cmd.CommandText = strSql;
                    cmd.CommandTimeout = CommandTimeout;

                    cmd.Parameters.AddRange(parameters);

                    SqlDataAdapter ada = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable();
                    ada.Fill(dt);

                    return dt;
                }
                catch (System.Exception ex)
                {
                    PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod(), strSql);

                    if (bEx)
                    {
                        throw ex;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 创建一个数据库
        /// </summary>
        public static bool CreateDB(SqlConnection conn, string strDBName, string strPath)
        {
            if (!IsConnected(conn))
            {
                PublicFunc.ShowLog(System.Reflection.MethodBase.GetCurrentMethod(), string.Format("数据库未打开，创建 {0} 失败！", strDBName)); 
                return false;
            }

            try
            {
                strPath = strPath.TrimEnd('\\');
                Directory.CreateDirectory(strPath);

                const string sql = @"
	--创建数据库
	use master

	if exists(select * from sysdatabases where name='{0}')
		drop database {0}
	create database {0}
	on
	(
		name='{0}_data',
		filename='{1}\{0}_data.mdf',
		size=10,
		filegrowth=20%
	)
	log on
	(
		name='{0}_log',
		filename='{1}\{0}_log.ldf',
		size=3,
		maxsize=20,
		filegrowth=10%
	)";

                // {0} is the database name and {1} the trimmed folder, both spliced into the
                // script as text.
                string strSql = string.Format(sql, strDBName, strPath);

                int nRet = ExecuteNonQuery(conn, null, strSql, true);

                return nRet == -1;
            }
            catch (System.Exception ex)
            {
                PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod(), string.Format("创建数据库 {0} 失败！", strDBName));
            }

            return false;
        }


        /// <summary>
        /// 判断记录是否存在
        /// </summary>
        /// <param name="strTable">表名</param>
        /// <param name="strField">列名</param>
        /// <param name="strValue">值</param>
        /// <param name="nID">ID</param>
        public int IsExist(string strTable, string strField, string strValue, int nID)
        {
            if (m_connection.State == ConnectionState.Open)
            {
                try
                {
                    string strSql = string.Format("select count(1) from {0} where {1}=@value", strTable, strField);
                    if (nID != 0)
                    {
                        strSql += string.Format(" and ID <>{0}", nID);
                    }

                    SqlCommand cmd = m_connection.CreateCommand();

                    if (IsInTrans)
                    {
                        cmd.Transaction = Trans;
                    }

                    cmd.CommandText = string.Format(strSql);
                    cmd.CommandTimeout = CommandTimeout;
                    cmd.Parameters.AddWithValue("@value", strValue ?? "");

                    // count(1) returns int, so the direct cast holds whenever the query runs.
                    int nCount = (int)cmd.ExecuteScalar();
                    cmd.Dispose();

                    return nCount;
                }
                catch (Exception ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            return -1;
        }

        /// <summary>
        /// 获取数据中某一行信息
        /// </summary>
        public DataRow GetDataRow(string strSql)
        {
            // Returns the first row of the result, still attached to its table, or null for no
            // rows or a failed query.
            DataTable dt = ExecuteForTable(strSql);
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }

            return null;
        }

        /// <summary>
        /// 获取表中指定条件的某行信息
        /// </summary>
        public DataRow GetRowValue(string strTable, string strWhere, string strOther)
        {
            // Example: ("T", "ID=3", "order by ID") builds "select * from T where ID=3 order by
            // ID". An empty strWhere drops the where clause, and a null strOther appends nothing.
            string strSql = string.Format("select * from {0} ", strTable);
            if (!string.IsNullOrEmpty(strWhere))
            {
                strSql += string.Format("where {0} ", strWhere);
            }
            strSql += strOther;

            return GetDataRow(strSql);
        }

        /// <summary>
        /// 获取指定列的特定条件的某项的值
        /// </summary>
        public object GetFieldValue(string strTable, string strField, string strWhere)
        {
            // Format arguments are swapped on purpose: {1} is the field and {0} the table. The
            // result is the first column of the first row, or null when nothing matches.
            string strSql = string.Format("select {1} from {0} ", strTable, strField);
            if (!string.IsNullOrEmpty(strWhere))
            {
                strSql += string.Format("where {0} ", strWhere);
            }

            return ExecuteScale(strSql);
        }

        /// <summary>
        /// 删除一条记录
        /// </summary>
        public bool DeleteRecordByID(string tableName, int nID)
        {
            // Runs inside the current transaction, if any.
            return DeleteRecordByID(m_connection, tableName, nID, m_trans);
        }

        /// <summary>
        /// 获取记录中满足条件的值
        /// </summary>
        public DataTable GetDistinctValue(string strTable, string strField, string strWhere, string strOther)
        {
            if (m_connection.State == ConnectionState.Open)
            {
                try
                {
                    string strSql = string.Format("select distinct {0} from {1} ", strField, strTable);
                    if (!string.IsNullOrEmpty(strWhere))
                    {
                        strSql += string.Format("where {0} ", strWhere);
                    }
                    strSql += strOther;

                    return ExecuteForTable(strSql);
                }
                catch (Exception ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            return null;
        }
		
		/// <summary>
		/// True only when at least one row was removed. The ID is formatted into the text. A null
		/// conn throws at the state check, before the try.
		/// </summary>
		public static bool DeleteRecordByID(SqlConnection conn, string tableName, int nID, SqlTransaction trans = null)
        {
            if (conn.State == ConnectionState.Open)
            {
                string strSql = string.Format("delete {0} where ID={1}", tableName, nID);
                try
                {
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandText = strSql;
                    cmd.CommandTimeout = CommandTimeout;

                    return (cmd.ExecuteNonQuery() > 0);
                }
                catch (Exception ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod(), strSql);
                }
            }

            return false;
        }

        /// <summary>
        /// 判断记录是否存在
        /// </summary>
        /// <param name="strTable">表名</param>
        /// <param name="strField">列名</param>
        /// <param name="strValue">值</param>
        public static bool IsRecordExist(System.Data.OleDb.OleDbConnection conn, string strTable, string strField, string strValue)
        {
            if (conn.State == ConnectionState.Open)
            {
                try
                {
                    // OleDb binds parameters by position, so the "?" name only marks the slot in
                    // the text.
                    using (System.Data.OleDb.OleDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = string.Format("select count(*) from {0} where {1}=?", strTable, strField);
                        cmd.CommandTimeout = CommandTimeout;
                        cmd.Parameters.AddWithValue("?", strValue ?? "");

                        int nCount = (int)cmd.ExecuteScalar();
                        cmd.Dispose();

                        return nCount != 0;
                    }
                }
                catch (Exception ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            return false;
        }

        /// <summary>
        /// 获取一个数据字段最大值
        /// </summary>
        public static int GetMaxID(System.Data.OleDb.OleDbCommand cmd, string strTable, string strField)
        {
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.CommandText = string.Format("select MAX({0}) from {1}", strField, strTable);
                cmd.CommandTimeout = CommandTimeout;

                System.Data.OleDb.OleDbDataReader dr = null;
                try
                {
                    dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        Object objTemp = new Object();
                        objTemp = dr.GetValue(0);
                        dr.Close();

                        if (objTemp.GetType() != typeof(DBNull))
                        {
                            return (Int32)objTemp;
                        }
                    }
                }
                catch (Exception ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
                finally
                {
                    if (dr != null)
                    {
                        dr.Close();
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// 对于有ID字段的表，根据strField='strText' 获取对应的ID值
        /// </summary>
        public int GetRecordID(string strTable, string strField, string strText)
        {
            return GetRecordID(m_connection, m_trans, strTable, strField, strText);
        }

        /// <summary>
        /// Returns 0 for empty text, no match, or a non-integer ID. If several rows match,
        /// ExecuteScalar yields the first one's ID.
        /// </summary>
        public static int GetRecordID(SqlConnection conn, SqlTransaction trans, string strTable, string strField, string strText)
        {
            if (string.IsNullOrEmpty(strText))
            {
                return 0;
            }

            int nID = 0;

            string strSql = string.Format("select ID from {0} where {1}=@text", strTable, strField);
            object oTemp = ExecuteScale(conn, trans, strSql, false, new SqlParameter("@text", strText));

            if (oTemp is Int32)
            {
                nID = (int)oTemp;
            }

            return nID;
        }

        /// <summary>
        /// 查询是否存在某条ID的记录
        /// </summary>
        public bool IsIDExist(string strTable, int nID)
        {
            return IsIDExist(m_connection, m_trans, strTable, nID);
        }

        /// <summary>
        /// An empty table name returns false without a query. The ID is formatted into the text,
        /// and any non-Int32 result counts as zero rows.
        /// </summary>
        public static bool IsIDExist(SqlConnection conn, SqlTransaction trans, string strTable, int nID)
        {
            if (string.IsNullOrEmpty(strTable))
            {
                return false;
            }

            int cnt = 0;

            string strSql = string.Format("select count(1) from {0} where ID={1}", strTable, nID);
            object oTemp = ExecuteScale(conn, trans, strSql, false);

            if (oTemp is Int32)
            {
                cnt = (int)oTemp;
            }

            return cnt > 0;
        }

        /// <summary>
        /// 获取一个字段下的所有记录条数
        /// </summary>
        /// <param name="strTable">表名</param>
        /// <param name="strField">字段名</param>
        /// <param name="bDistinct">是否剔除重复</param>
        public static int GetRecordCount(System.Data.OleDb.OleDbConnection conn, string strTable, string strField, bool bDistinct)
        {
            if (conn.State == ConnectionState.Open)
            {
                if (strField.Length == 0)
                    bDistinct = false;

                try
                {
                    System.Data.OleDb.OleDbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = string.Format("select count({0}{1}) from {2}", bDistinct ? "DISTINCT " : "", strField.Length > 0 ? strField : "*", strTable);
                    cmd.CommandTimeout = CommandTimeout;

                    int nCount = (int)cmd.ExecuteScalar();

                    cmd.Dispose();

                    return nCount;
                }
                catch (Exception ex)
                {
                    PublicFunc.ShowExceptionErr(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }
            }

            return -1;
        }
		
		/// <summary>
        /// 打开新数据库连接
        /// </summary>
        /// <param name="conn">为NULL是表示新建连接；否则打开conn.ConnectionString </param>
        public static SqlConnection OpenNewDb(SqlConnection conn, string strServer, string strDbName, string strUser, string strPswd, bool bLocal)
        {
            string strConn = "";
            if (bLocal)     // 本机
            {
                strConn = new DbConnectionStringBuilder { { "server", strServer }, { "Initial catalog", strDbName }, { "Connection Timeout", ConnectionTimeout }, { "Integrated Security", "True" } }.ConnectionString;
            }
            else
            {
                strConn = new DbConnectionStringBuilder { { "server", strServer }, { "Initial catalog", strDbName }, { "user ID", strUser }, { "password", strPswd }, { "Connection Timeout", ConnectionTimeout } }.ConnectionString;
            }

            try
            {
                // conn == null表示打开新连接，否则修改conn的连接串
                if (conn == null)
                {
                    conn = new SqlConnection(strConn);
                }
                else if (string.IsNullOrEmpty(conn.ConnectionString))
                {
                    conn.ConnectionString = strConn;
                }

                conn.Open();
                if (IsClearPool)
                {
                    SqlConnection.ClearAllPools();
                }

                return conn;
            }
            catch (SqlException ex)
            {
                PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod(), string.Format("server={0};Initial catalog={1};user ID={2}", strServer, strDbName, strUser));
            }

            return null;
        }

        /// <summary>
        /// 复制一个连接
        /// </summary>
        public static SqlConn OpenNewInstance(SqlConnection conn)
        {
            SqlConn inInst = new SqlConn();
            inInst.m_connection = conn;

            return inInst;
        }

        /// <summary>
        /// Saved pair for ChangeConnection; a non-null connection means a swap is active and has
        /// not been restored yet.
        /// </summary>
        public static SqlConnection m_InitSqlConnection = null;
        public static SqlTransaction m_InitTrans = null;

        /// <summary>
        /// 得到Sql Server实例
        /// </summary>
        /// <param name="ssitType"></param>
        /// <param name="strVersion">指定匹配的实例的前缀</param>
        /// <returns></returns>
        public static List<string> GetSqlServerInstance(SqlServerInstanceType ssitType, string strVersion)
        {
            // Lists instances announced on the network through the SqlClient data source
            // enumerator. A default instance (empty name or MSSQLSERVER) becomes "server", any
            // other becomes "server\instance". A non-empty strVersion keeps only rows whose
            // Version starts with it, so "10." keeps "10.50.1600.1" and drops "9.00.5000.00".
            List<string> ltInstance = new List<string>();
            List<string> ltTem = new List<string>();

            DataTable dataTable = SqlClientFactory.Instance.CreateDataSourceEnumerator().GetDataSources();
            DataColumn serverName = dataTable.Columns["ServerName"];
            DataColumn instanceName = dataTable.Columns["InstanceName"];
            DataRowCollection drc = dataTable.Rows;
            for (int i = 0; i < drc.Count; i++)
            {
                if (!string.IsNullOrEmpty(strVersion))
                {
                    string strVer = drc[i]["Version"] as string;
                    if (string.IsNullOrEmpty(strVer) || !strVer.StartsWith(strVersion))
                    {
                        continue;
                    }
                }

                string strServer = drc[i][serverName] as string;
                string strInstance = drc[i][instanceName] as string;
                if (strInstance == null || strInstance.Length == 0 || "MSSQLSERVER" == strInstance)
                {
                    ltTem.Add(strServer);
                }
                else
                {
                    ltTem.Add(strServer + @"\" + strInstance);
                }
            }

            // Sorted before filtering, so every result list comes back in order.
            ltTem.Sort();

            if (ssitType == SqlServerInstanceType.ssitAll)
            {
                ltInstance.AddRange(ltTem);
            }
            else
            {
                // Local and network are told apart by a case-sensitive prefix match on the host
                // name. With host "PC1", "PC1\SQLEXPRESS" counts as local and "SRV\SQL" as
                // network.
                string strHostName = Dns.GetHostName();

                foreach (string strTemp in ltTem)
                {
                    if (ssitType == SqlServerInstanceType.ssitLocal)
                    {
                        if (strTemp.StartsWith(strHostName))
                        {
                            ltInstance.Add(strTemp);
                        }
                    }
                    else if (ssitType == SqlServerInstanceType.ssitNet)
                    {
                        if (!strTemp.StartsWith(strHostName))
                        {
                            ltInstance.Add(strTemp);
                        }
                    }
                }
            }

            return ltInstance;
        }
    }
}
