using System.Data;
using System.Data.SqlClient;

namespace ZalneNex.Db
{
    /// <summary>
    /// 数据库连接
    /// </summary>
    public interface IDbConn
    {
        /// <summary>
        /// 是否在事务中
        /// </summary>
        bool IsInTrans { get; }
        /// <summary>
        /// 链接是否已经打开
        /// </summary>
        bool IsOpened { get; }

        /// <summary>
        /// 执行语句
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        int ExecuteNonQuery(string strSql, params SqlParameter[] parameters);
        /// <summary>
        /// 获得表
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        DataTable ExecuteForTable(string strSql);
        /// <summary>
        /// 返回标量
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        object ExecuteScale(string strSql, params SqlParameter[] parameters);

        /// <summary>
        /// 开始事务
        /// </summary>
        void BeginTrans();
        /// <summary>
        /// 提交事务
        /// </summary>
        /// <returns></returns>
        bool Commit();
        /// <summary>
        /// 回到更新前
        /// </summary>
        /// <returns></returns>
        bool Rollback();
    }
}
