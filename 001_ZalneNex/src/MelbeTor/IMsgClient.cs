using System;


namespace ZalneNex.MelbeTor
{
    /// <summary>
    /// 消息接受者
    /// </summary>
    public interface IMsgClient
    {
        /// <summary>
        /// 接受消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AcceptMsg(object sender, EventArgs e);
    }
}
