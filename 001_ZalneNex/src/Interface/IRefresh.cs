using System;

namespace ZalneNex.Interface
{
    /// <summary>
    /// 具备刷新功能
    /// </summary>
    public interface IRefresh
    {
        /// <summary>
        /// 刷新界面
        /// </summary>
        void RefreshTheData(object sender, EventArgs e);
    }
}
