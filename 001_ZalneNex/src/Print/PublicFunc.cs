/*
 * Static printer helpers built on PrinterSettings.InstalledPrinters: they list installed printers,
 * test whether any exist, and resolve a requested name to an installed one. GetPrinter treats the
 * localized DEFAULT_PRINTER_NAME as a request for the system default, and GetPrinterEx and
 * GetPrinterExists build on it. Methods taking params args pass caught exceptions to
 * ZalneNex.PublicFunc.ShowExceptionErr and show the resulting text through MsgError only when
 * args[0] is true.
 */
using System.Collections.Generic;
using System.Reflection;
using System;

using System.Drawing.Printing;

namespace ZalneNex.Print
{
    public class PublicFunc
    {
        //通用函数
        #region 变量
        static string m_strCurrPrinterName = "";

        public static string DEFAULT_PRINTER_NAME
        {
            get
            {
                // 如果当前是英文系统
                if (ZalneNex.PublicFunc.m_bIsEnglish)
                {
                    // The text depends on ZalneNex.PublicFunc.m_bIsEnglish, so a name saved under
                    // one language setting won't match this sentinel under the other.
                    return "Default Printer";
                }
                return "默认打印机";
            }
        }
        public static string CurrPrinterName
        {
            set { m_strCurrPrinterName = value; }
            get { return m_strCurrPrinterName; }
        }
        #endregion

        #region 方法
        public static string GetPrinterDefault()
        {
            // 如果没有打印机，返回空
            if (!IsPrinterExists())
            {
                return "";
            }
            // A new PrintDocument's settings start on the system default printer, so its
            // PrinterName is that default.
            System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument();
            return doc.PrinterSettings.PrinterName;
        }

        public static List<string> GetPrinters(params object[] args)
        {
            List<string> list = new List<string>();
            try
            {
                foreach (string strPrinter in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                {
                    list.Add(strPrinter);
                }
            }
            catch (Exception excp)
            {
                string strErr = ZalneNex.PublicFunc.ShowExceptionErr(excp, MethodInfo.GetCurrentMethod());
                if (args.Length > 0 && (bool)args[0])
                {
                    ZalneNex.PublicFunc.MsgError(strErr);
                }
            }
            return list;
        }

        /// <summary>
        /// 获取存在的打印机名称
        /// </summary>
        /// <param name="printerFind">需要查找的打印机</param>
        /// <returns></returns>
        public static string GetPrinter(string strPrinterFind, params object[] args)
        {
            try
            {
                // Matching is exact and case-sensitive; for example "Default Printer" resolves to
                // the default printer's real name only while the English setting is on.
                if (strPrinterFind == DEFAULT_PRINTER_NAME)
                {
                    return PublicFunc.GetPrinterDefault();
                }
                foreach (string strPrinter in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                {
                    if (strPrinter == strPrinterFind)
                    {
                        return strPrinterFind;
                    }
                }
            }
            catch (Exception excp)
            {
                string strErr = ZalneNex.PublicFunc.ShowExceptionErr(excp, MethodInfo.GetCurrentMethod());
                if (args.Length > 0 && (bool)args[0])
                {
                    ZalneNex.PublicFunc.MsgError(strErr);
                }
            }
            // Empty string means not found or an error was caught; callers test for "" rather than
            // null.
            return "";
        }
        public static string GetPrinterEx(string strPrinterFind)
        {
            string strPrinter = PublicFunc.GetPrinter(strPrinterFind);
            if (strPrinter == "")
            {
                // Example: an uninstalled name gives "" from GetPrinter, so the system default is
                // returned instead, itself "" when no printer is installed.
                strPrinter = PublicFunc.GetPrinterDefault();
            }
            return strPrinter;
        }
        public static bool GetPrinterExists(string strPrinter)
        {
            string strValidPrinter = PublicFunc.GetPrinter(strPrinter);
            // Because GetPrinter resolves the sentinel name, DEFAULT_PRINTER_NAME counts as
            // existing whenever any printer is installed.
            return !string.IsNullOrEmpty(strValidPrinter);
        }

        /// <summary>
        /// 计算机是否安装有打印机
        /// </summary>
        /// <returns></returns>
        public static bool IsPrinterExists(params object[] args)
        {
            try
            {
                return (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count > 0);
            }
            catch (Exception excp)
            {
                string strErr = ZalneNex.PublicFunc.ShowExceptionErr(excp, MethodInfo.GetCurrentMethod());
                if (args.Length > 0 && (bool)args[0])
                {
                    ZalneNex.PublicFunc.MsgError(strErr);
                }
            }
            return false;
        }
        #endregion
    }
}
