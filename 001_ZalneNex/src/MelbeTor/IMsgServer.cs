/*
 * Declares the contract for objects that raise a Msg event.
 */
using System;

namespace ZalneNex.MelbeTor
{
    /// <summary>
    /// 消息提供者
    /// </summary>
    public interface IMsgServer
    {
        event EventHandler Msg;
    }
}
