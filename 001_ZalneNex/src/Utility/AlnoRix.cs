/*
 * Declares kernel32 imports for opening, writing to, timing and closing communication devices,
 * with the OVERLAPPED and COMMTIMEOUTS structures they take, and offers two managed helpers.
 * ListPorts reads port names from the registry device map under HKEY_LOCAL_MACHINE, choosing the
 * parallel or serial subkey by type or concatenating both. GetBaudRates returns a fixed list of
 * baud rates as strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32; 
using System.Security.Permissions; 
using System.Security; 
using System.Security.Principal;

namespace ZalneNex.Utility
{
    /// <summary>
    /// 封装Com口操作API
    /// </summary>
    public class AlnoRix
    {
        /// <summary>
        /// 打开COMM设备的API函数，以重叠模式打开文件。返回设备句柄。
        /// </summary>
        /// <param name="lpFileName">欲打开的文件名指针，即"COM1"或者"LPT1:"之类</param>
        /// <param name="dwDesiredAccess">访问模式（读或者写）</param>
        /// <param name="dwShareMode">共享模式，值为0</param>
        /// <param name="lpSecurityAttributes">安全性设备，值为0</param>
        /// <param name="dwCreationDisposition">创建设置，串口操作时值为3</param>
        /// <param name="dwFlagsAndAttributes">串口操作时值为“FileFlagOverlapped，表示重叠模式”</param>
        /// <param name="hTemplateFile">串口操作时值为0</param>
        /// <returns>操作成功则返回设备句柄，否则返回NULL</returns>
        [DllImport("kernel32.dll")]
        private static extern int CreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode, int lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, int hTemplateFile);


        /// <summary>
        /// 用已打开的通讯设备向指定的缓冲区写入数据块
        /// </summary>
        /// <param name="hFile">设备句柄</param>
        /// <param name="lpBuffer">包含数据的缓冲区指针</param>
        /// <param name="nNumberOfBytesToWrite">需要写入的字节数</param>
        /// <param name="lpNumberOfBytesWritten">接收实际写入字节的字节数的指针</param>
        /// <param name="lpOverlapped">OVERLAPPED结构的指针，与结构中的hEvent成员一起使用</param>
        /// <returns>写入成功返回TRUE,设备被异常挂起返回False,此时由GetLastError()返回ERROR_IO_PENDING</returns>
        [DllImport("kernel32.dll")]
        private static extern bool WriteFile(int hFile, byte[] lpBuffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, ref OVERLAPPED lpOverlapped);

        /// <summary>
        /// Passed by reference to WriteFile; C# structs default to sequential layout, so the fields
        /// reach native code in the declared order.
        /// </summary>
        private struct OVERLAPPED
        {
            int Internal;
            int InternalHigh;
            int Offset;
            int OffSetHigh;
            int hEvent;
        }
        /// <summary>
        /// 终止对通讯设备的操作并关闭设备
        /// </summary>
        /// <param name="hObject">设备句柄。消息队列句柄等。</param>
        /// <returns>成功，则返回非0，否则返回0</returns>
        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(int hObject);


        /// <summary>
        /// 获取COM口的超时设定，即COMMTIMEOUTS结构体
        /// </summary>
        /// <param name="hFile">设备句柄</param>
        /// <param name="timeout">设备环境信息</param>
        /// <returns>执行成功则返回非0,否则返回0</returns>
        [DllImport("kernel32.dll")]
        private static extern bool GetCommTimeouts(int hFile, out COMMTIMEOUTS timeout);
        /// <summary>
        /// 定义COMMTIMEOUTS结构体
        /// </summary>
        private struct COMMTIMEOUTS
        {
            public Int64 ReadIntervalTimeout;
            public Int64 ReadTotalTimeoutMultiplier;
            public Int64 ReadTotalTimeoutConstant;
            public Int64 WriteTotalTimeoutMultiplier;
            public Int64 WriteTotalTimeoutConstant;
        }
        /// <summary>
        /// 设置COM口超时时间
        /// </summary>
        /// <param name="hFile">设备句柄</param>
        /// <param name="timeout">COMMTIMEOUTS结构体的指针</param>
        /// <returns>执行成功则返回非0，否则返回0</returns>
        [DllImport("kernel32.dll")]
        private static extern bool SetCommTimeouts(int hFile, ref COMMTIMEOUTS timeout);

        /// <summary>
        /// 获取调用该函数失败的原因
        /// </summary>
        /// <returns>错误原因标号，通过标号查询得ErrInfo</returns>
        [DllImport("kernel32.dll")]
        private static extern Int64 GetLastError();

        #region string[]ListPorts(int nType) 枚举串口用
        /// <summary>
        /// 枚举端口
        /// </summary>
        /// <param name="nType">端口类型,1为并口，2为串口，其它为全部</param>
        /// <returns>端口名集合</returns>
        /// <seealso cref="http://www.codeproject.com/KB/system/listcommports.aspx"/>
        public static string[] ListPorts(int nType)
        {
            // The full key path is kept for the RegistryPermission below; the leading hive name is
            // stripped again before opening the subkey.
            string strKeyName = @"HKEY_LOCAL_MACHINE\HARDWARE\DEVICEMAP\";
            switch (nType)
            {
                case 1:
                    strKeyName += "PARALLEL PORTS";
                    break;
                case 2:
                    strKeyName += "SERIALCOMM";
                    break;
                // Any type other than 1 or 2 recurses once for each, so the result lists parallel
                // ports first, then serial ports; for example 2 parallel and 3 serial names give a
                // 5-element array.
                default:
                    string[] strParallelPorts = ListPorts(1);
                    string[] strSerialPorts = ListPorts(2);
                    string[] strBoth = new string[strParallelPorts.Length + strSerialPorts.Length];
                    strParallelPorts.CopyTo(strBoth, 0);
                    strSerialPorts.CopyTo(strBoth, strParallelPorts.Length);
                    return strBoth;
            }
            // Both keys start null so the finally block can tell which were opened before any
            // exception.
            RegistryKey rkConn = null;
            RegistryKey rkSubKeys = null;
            string[] strPorts = null;
            // The read assertion covers only this key path and is undone by RevertAssert in the
            // finally block, which runs even if opening or reading throws.
            new RegistryPermission(RegistryPermissionAccess.Read, strKeyName).Assert();
            try
            {
                rkConn = Microsoft.Win32.Registry.LocalMachine;
                // Removes everything through the first backslash, e.g.
                // HKEY_LOCAL_MACHINE\HARDWARE\DEVICEMAP\SERIALCOMM becomes
                // HARDWARE\DEVICEMAP\SERIALCOMM, a path relative to Registry.LocalMachine.
                rkSubKeys = rkConn.OpenSubKey(strKeyName.Remove(0, strKeyName.IndexOf('\\') + 1), false);
                string[] strPortTypes;
                if (rkSubKeys != null)
                {
                    // Each value under the key yields one port; the value names only serve to look
                    // up the data, which is what gets returned.
                    strPortTypes = rkSubKeys.GetValueNames();
                    strPorts = new string[strPortTypes.Length];
                    for (int i = 0; i < strPortTypes.Length; i++)
                    {
                        string str = (string)rkSubKeys.GetValue(strPortTypes[i]);
                        // Data containing a backslash keeps only the text after the last one, e.g.
                        // X\Y\Z gives Z; data without one is used as is.
                        int nIndex = str.LastIndexOf('\\');
                        if (nIndex >= 0)
                        {
                            str = str.Remove(0, str.LastIndexOf('\\') + 1);
                        }
                        strPorts[i] = str;
                    }
                }
            }
            finally
            {
                if (rkConn != null)
                {
                    rkConn.Close();
                }
                if (rkSubKeys != null)
                {
                    rkSubKeys.Close();
                }
                System.Security.CodeAccessPermission.RevertAssert();
            }
            // A missing key leaves strPorts null; returning an empty array instead lets the
            // default branch add the two lengths without null checks.
            if (strPorts == null)
            {
                strPorts = new string[0];
            }

            return strPorts;
        }
        #endregion

        /// <summary>
        /// 获取波特率队列
        /// </summary>
        /// <returns></returns>
        public static string[] GetBaudRates()
        {
            // A new array is built on every call, so a caller may change its copy without
            // affecting others; entries run in ascending order from 110 to 115200.
            string[] strBaudRates = new string[13];
            strBaudRates[0] = "110";
            strBaudRates[1] = "300";
            strBaudRates[2] = "600";
            strBaudRates[3] = "1200";
            strBaudRates[4] = "2400";
            strBaudRates[5] = "4800";
            strBaudRates[6] = "9600";
            strBaudRates[7] = "14400";
            strBaudRates[8] = "19200";
            strBaudRates[9] = "38400";
            strBaudRates[10] = "56000";
            strBaudRates[11] = "57600";
            strBaudRates[12] = "115200";
            return strBaudRates;
        }
    }
}
