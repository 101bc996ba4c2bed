namespace ZalneNex.Interface
{
    /// <summary>
    /// 具备导出功能
    /// </summary>
    public interface IExport
    {
        /// <summary>
        /// Export takes no arguments, so the implementer chooses what to export and where.
        /// </summary>
        void Export();
    }
}
