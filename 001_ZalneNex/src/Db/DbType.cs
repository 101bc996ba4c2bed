namespace ZalneNex.Db
{
    /// <summary>
    /// 数据库类型，功能类型
    /// </summary>
    public enum DbType
    {
        /// <summary>
        /// SqlServer数据库连接类型
        /// </summary>
        Sql,
        /// <summary>
        /// OleDb连接类型：SqlServer
        /// </summary>
        OleSql,
        /// <summary>
        /// OleDb = Access
        /// </summary>
        OleAccess
    }
}
