/*
 * Wraps one OleDbConnection per instance, opened either against a server database (server,
 * database, user, password) or against a data source file with a password, and runs SQL text on
 * it. InitDb closes any open connection, drops the pending transaction, sets a connection string
 * built by base-class helpers and opens it. On success it publishes the instance in the static
 * ThisConnect. The Execute methods act only while IsOpened is true and attach Trans to each
 * command while a transaction is pending, so BeginTrans, the Execute calls and then Commit or
 * Rollback must all run on the same open instance. KillRemoteConn uses a separate connection to
 * end other sessions on the database.
 */
using ZalneNex.Utility;
using System;
using System.Data.OleDb;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;

namespace ZalneNex.Db
{
    /// <summary>
    /// ole连接
    /// </summary>
    public class OleConn : BaseDbConn
    {
        /// <summary>
        /// 实例
        /// </summary>
        public static OleConn ThisConnect;

        /// <summary>
        /// Created once in the constructor and reused; InitDb only replaces its connection string,
        /// so Conn returns the same object across reconnects.
        /// </summary>
        private OleDbConnection m_dbOleConn;

        /// <summary>
        /// 事务
        /// </summary>
        public OleDbTransaction Trans;

        #region **对象成员

        /// <summary>
        /// 是否打开了事务
        /// </summary>
        public bool IsTrans
        {
            // Trans belongs to this instance, so this reports only a transaction begun on its own
            // connection.
            get { return null != Trans; }
        }

        /// <summary>
        /// ole连接对象
        /// </summary>
        public OleDbConnection Conn
        {
            get { return m_dbOleConn; }
        }

        /// <summary>
        /// 是否已打开
        /// </summary>
        public bool IsOpened
        {
            get
            {
                // ResetState refreshes State from the provider, so a connection that broke
                // underneath reports Closed here instead of a stale cached Open.
                m_dbOleConn.ResetState();
                return m_dbOleConn.State == System.Data.ConnectionState.Open;
            }
        }
        #endregion


        #region **方法成员

        /// <summary>
        /// 构造方法
        /// </summary>
        public OleConn()
        {
            m_dbOleConn = new OleDbConnection();
        }

        /// <summary>
        /// 初始化工作
        /// </summary>
        public override bool InitDb(string strServer, string strDbName, string strUser,
          string strPswd)
        {
            base.InitDb(strServer, strDbName, strUser, strPswd);
            // ConnectionString can only be changed while closed, so an open connection is closed
            // first; closing ends a pending transaction.
            if (IsOpened) { m_dbOleConn.Close(); }
            Trans = null;
            if (OpenDb(m_dbOleConn, strServer, strDbName, strUser, strPswd))
            {
                Console.WriteLine(@"连接数据库成功。。。。");
                // ThisConnect is set only on success, so after a failed call it still points at
                // the last instance that connected, possibly this one with its connection now
                // closed.
                ThisConnect = this;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 初始化工作
        /// </summary>
        public bool InitDb(string strDataSource, string strPswd)
        {
            // This overload stores only the data source and password in the base fields; the
            // server and user fields keep whatever they held before.
            m_strDbName = strDataSource;
            m_strPswd = strPswd;
            if (IsOpened) { m_dbOleConn.Close(); }
            Trans = null;
            if (OpenDb(m_dbOleConn, strDataSource, strPswd))
            {
                Console.WriteLine(@"连接数据库成功。。。。");
                ThisConnect = this;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 打开数据库
        /// </summary>
        public bool OpenDb(OleDbConnection conn, string strServer, string strDbName, string strUser, string strPswd)
        {
            // OpenDb works on whatever connection it is given, so KillRemoteConn can reuse it on a
            // throwaway connection without touching m_dbOleConn.
            string strConn = GetOleDbSqlConnString(strServer, strDbName, strUser, strPswd);
            conn.ConnectionString = strConn;
            try
            {
                conn.Open();
                return true;
            }
            catch (OleDbException oleEx)
            {
                // Only an OleDbException is reported and turned into false; other exceptions from
                // Open, such as opening an already open connection, reach the caller.
                PublicFunc.ShowExceptionErr(oleEx, MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// 打开OLEDB 数据库
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="strDataSource">数据库源完整文件名全路径</param>
        /// <param name="strPswd">数据库密码</param>
        /// <returns></returns>
        public bool OpenDb(OleDbConnection conn, string strDataSource, string strPswd)
        {
            string strConn = GetAccessConnString(strDataSource, strPswd);

            conn.ConnectionString = strConn;
            try
            {
                conn.Open();
                return true;
            }
            catch (OleDbException oleEx)
            {
                PublicFunc.ShowExceptionErr(oleEx, MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public bool CloseDb()
        {
            if (IsOpened)
            {
                m_dbOleConn.Close();
                Console.WriteLine(@"关闭数据库！");
            }
            // Closing ends a pending transaction.
            Trans = null;
            return true;
        }

        /// <summary>
        /// 杀掉连接到本数据库的非本机(Lpc)连接
        /// </summary>
        /// <returns>成功时返回true，否则返回false</returns>
        public bool KillRemoteConn()
        {
            // Declared outside the try so finally can close it when the query or a KILL throws.
            OleDbDataReader dbRead = null;
            try
            {
                Dictionary<short, string> dicSpid = new Dictionary<short, string>();
                using (var dbConn = new OleDbConnection())
                {
                    // A separate connection lists and kills the sessions, leaving this instance's
                    // connection and transaction untouched.
                    if (false == OpenDb(dbConn, m_strServer, m_strDbName, m_strUser, m_strPswd))
                    {
                        return false;
                    }
                    OleDbCommand dbCmd = dbConn.CreateCommand();
                    // The batch switches to master and lists each session whose dbid belongs to
                    // the named database, with its network library; OLE DB binds the ? placeholder
                    // by position, so the parameter name added next is not matched.
                    dbCmd.CommandText = @"use master SELECT spid,net_library FROM sysprocesses,sysdatabases WHERE sysprocesses.dbid=sysdatabases.dbid AND sysdatabases.Name=?";
                    dbCmd.Parameters.AddWithValue("@Name", m_strDbName);
                    dbRead = dbCmd.ExecuteReader();
                    while (dbRead.Read())
                    {
                        // spid is a smallint column, hence GetInt16.
                        short nSpid = dbRead.GetInt16(0);
                        // Lowercased here and trimmed below because the library name is a padded
                        // fixed-width value, so local shared-memory sessions compare equal to lpc.
                        string strNetLibary = dbRead.GetString(1).ToLower();
                        // A session running in parallel has a row per worker, all with its spid.
                        dicSpid[nSpid] = strNetLibary;
                    }
                    // The reader must be closed before the same command runs KILL, as the
                    // connection allows one open reader at a time.
                    dbRead.Close();
                    // KILL has no placeholder, so the leftover parameter is removed.
                    dbCmd.Parameters.Clear();
                    foreach (KeyValuePair<short, string> kv in dicSpid)
                    {
                        // Only sessions not using lpc are killed; example: spids 52 (lpc) and 57
                        // (tcp/ip) lead to just KILL 57.
                        if(kv.Value.Trim() != @"lpc")
                        {
                            dbCmd.CommandText = @"KILL " + kv.Key;
                            dbCmd.ExecuteNonQuery();
                        }
                    }
                    dbConn.Close();
                }
                // Also true when no session matched and nothing was killed.
                return true;
            }
            catch (OleDbException oleEx)
            {
                // An OleDbException from the query or any KILL stops the loop, leaving later
                // sessions alive, and yields false.
                Console.WriteLine(@"Error<<KillRemoteConn>>:{0}:{1}", oleEx.GetType(), oleEx.Message);
            }
            finally
            {
                if (dbRead != null)
                    dbRead.Close();
            }
            return false;
        }

        #region 事务

        /// <summary>
        /// 打开事务
        /// </summary>
        public virtual void BeginTrans()
        {
            // Needs an open connection; the new transaction replaces Trans, and every later
            // Execute call joins it until Commit or Rollback clears it.
            Trans = Conn.BeginTransaction();
        }

        /// <summary>
        /// 提交更改操作
        /// </summary>
        public virtual void Commit()
        {
            // With no pending transaction Commit and Rollback do nothing, so callers may call them
            // unconditionally.
            if (Trans == null) { return; }
            Trans.Commit();
            Trans = null;
        }

        /// <summary>
        /// 恢复操作
        /// </summary>
        public virtual void Rollback()
        {
            if (Trans == null) { return; }
            Trans.Rollback();
            Trans = null;
        }

        #endregion

        #region ** Execute操作系列

        /// <summary>
        /// 执行sql返回一个DataTable
        /// </summary>
        public System.Data.DataTable ExecuteForTable(string strSql)
        {
            if (IsOpened)
            {
                try
                {
                    var adp = new System.Data.OleDb.OleDbDataAdapter(strSql, m_dbOleConn);
                    // OleDb rejects a command on a connection with a pending transaction unless
                    // the command carries that transaction, hence the assignment before Fill.
                    if (IsTrans) { adp.SelectCommand.Transaction = Trans; }
                    System.Data.DataTable dtRs = new System.Data.DataTable();
                    adp.Fill(dtRs);
                    return dtRs;
                }
                catch (Exception e)
                {
                    // Errors are logged and end in null, the same result as a closed connection,
                    // while ExecuteScale and ExecuteNonQuery rethrow.
                    Console.WriteLine(@"Error_{0}", MethodBase.GetCurrentMethod().Name);
                    Console.WriteLine(@"{0}", e.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// 执行SQL语句，返回查询结果的第一行第一列
        /// (常与聚合语句是使用：如select count(id) from tablename;)
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public object ExecuteScale(string strSql)
        {
            if (IsOpened)
            {
                try
                {
                    OleDbCommand dbcmd = m_dbOleConn.CreateCommand();
                    if (IsTrans) { dbcmd.Transaction = Trans; }
                    dbcmd.CommandText = strSql;
                    // Returns null for an empty result and DBNull for a null first cell; null is
                    // also returned when the connection is closed.
                    return dbcmd.ExecuteScalar();
                }
                catch (Exception e)
                {
                    Console.WriteLine(@"Error_{0}", MethodBase.GetCurrentMethod().Name);
                    Console.WriteLine(@"{0}", e.Message);
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// 执行SQL语句，返回受影响的行数
        /// (常与增加、修改、删除是使用)
        /// </summary>
        public int ExecuteNonQuery(string strSql)
        {
            if (IsOpened)
            {
                try
                {
                    OleDbCommand dbcmd = m_dbOleConn.CreateCommand();
                    if (IsTrans) { dbcmd.Transaction = Trans; }
                    dbcmd.CommandText = strSql;
                    return dbcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    Console.WriteLine(@"Error_{0}", MethodBase.GetCurrentMethod().Name);
                    Console.WriteLine(@"{0}", e.Message);
                    throw;
                }
            }
            // 0 means the connection is not open; a failed statement throws.
            return 0;
        }

        #endregion 
            
        #endregion
    }
}
