/*
 * Static registry helpers that read, write and delete values and keys under a shared base key and
 * parent path, by default HKEY_LOCAL_MACHINE\SOFTWARE, with overloads that take an explicit
 * RegistryKey instead. Every method catches exceptions and reports them rather than throwing, and
 * returns false, -1 or an empty string. Because m_RegKey and m_ParentKey are static and mutable, a
 * caller that retargets them, as SetCurrencyTwoDigits does, must call ResetKey afterwards so later
 * calls use the default path again. Further helpers manage entries in the Run key and adjust the
 * currency digit and FIPS policy settings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

using Microsoft.Win32;

namespace ZalneNex.Utility
{
    public class Regs
    {
        /// <summary>
        /// When false, failures still go to PublicFunc.ShowExceptionErr, but the extra ErrorMsg
        /// text is not shown.
        /// </summary>
        public static bool ShowErrorMsg = false;
        public static string ErrorMsg = "您没有访问注册表的权限！\r\n" +
        "请以管理员身份登录系统后再进行操作!\r\n" +
        "如果您是Vista/Win7系统，请关闭UAC后再进行操作!\r\n" +
        "如有疑问，请联系我们的服务人员获得帮助!\r\n";

        /// <summary>
        /// Base hive and parent path used by the overloads that take no RegistryKey; their paths
        /// are built as m_ParentKey + "\" + subkey.
        /// </summary>
        public static RegistryKey m_RegKey = Registry.LocalMachine;
        public static string m_ParentKey = "SOFTWARE";

        public static void ShowExMessage(Exception ex)
        {
            PublicFunc.ShowExceptionErr(ex, MethodInfo.GetCurrentMethod());
            if (!ShowErrorMsg)
                return;
            PublicFunc.MsgError(ErrorMsg);
        }

        #region 设置存取KEY
        public static void ResetKey()
        {
            m_RegKey = Registry.LocalMachine;
            m_ParentKey = "SOFTWARE";
        }

        #endregion 设置存取KEY

        public static bool WriteItem(string strSubKey, string strName, string strValue)
        {
            try
            {
                // The parent is opened for writing and the subkey is created if absent. If
                // m_ParentKey does not exist, rsParent is null, CreateSubKey throws, and the catch
                // returns false.
                using (RegistryKey rsParent = m_RegKey.OpenSubKey(m_ParentKey, true))
                using (RegistryKey rsNode = rsParent.CreateSubKey(strSubKey))
                {
                    rsNode.SetValue(strName, strValue);
                }
                return true;
            }
            catch (Exception ex)
            {
                ShowExMessage(ex);
            }
            return false;
        }

        public static bool WriteItem(RegistryKey rsNode, string strSubKey, string strName,
              object oValue, RegistryValueKind kind)
        {
            try
            {
                // CreateSubKey opens an existing subkey for writing or creates it, so the value
                // can be set either way.
                RegistryKey rsParent = rsNode.CreateSubKey(strSubKey);
                if (rsParent == null)
                    return false;
                rsParent.SetValue(strName, oValue, kind);
                return true;
            }
            catch (Exception ex)
            {
                ShowExMessage(ex);
            }
            return false;
        }
        /// <summary>
        /// String convenience overload that stores oValue as a REG_SZ value.
        /// </summary>
        public static bool WriteItem(RegistryKey rsNode, string strSubKey, string strName, string oValue)
        {
            return WriteItem(rsNode, strSubKey, strName, oValue, RegistryValueKind.String);
        }

        /// <summary>
        /// Only string values count: a value of another kind, such as a DWORD, makes the as-cast
        /// yield null, and the method returns false.
        /// </summary>
        public static bool IsItemExist(string strSubKey, string strName)
        {
            try
            {
                using (RegistryKey rsNode = m_RegKey.OpenSubKey(m_ParentKey + "\\" + strSubKey, false))
                {
                    if (rsNode == null)
                        return false;
                    string oValue = rsNode.GetValue(strName) as string;
                    if (oValue == null)
                        return false;
                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowExMessage(ex);
            }
            return false;
        }
        /// <summary>
        /// Returns 0 and sets strValue when a string value is found. Returns 1 when the key or
        /// value is missing or not a string, leaving strValue untouched. Returns -1 when an
        /// exception occurs.
        /// </summary>
        public static int ReadItem(string strSubKey, string strName, ref string strValue)
        {
            try
            {
                using (RegistryKey rsNode = m_RegKey.OpenSubKey(m_ParentKey + "\\" + strSubKey, false))
                {
                    if (rsNode == null)
                        return 1;
                    string oValue = rsNode.GetValue(strName) as string;
                    if (oValue == null)
                        return 1;
                    strValue = oValue;
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowExMessage(ex);
            }
            return -1;
        }

        /// <summary>
        /// Unlike the other ReadItem, any value kind is accepted and converted with ToString, so a
        /// DWORD 0 reads back as "0". Errors go to PublicFunc.ShowLog rather than ShowExMessage.
        /// </summary>
        public static int ReadItem(RegistryKey rsNode, string strSubKey, string strName, ref string strValue)
        {
            try
            {
                using (RegistryKey rsParent = rsNode.OpenSubKey(strSubKey, false))
                {
                    if (rsParent == null)
                        return 1;
                    object oValue = rsParent.GetValue(strName);
                    if (oValue == null)
                        return 1;
                    strValue = oValue.ToString();
                    return 0;
                }
            }
            catch (Exception ex)
            {
                PublicFunc.ShowLog(ex, MethodInfo.GetCurrentMethod());
            }
            return -1;
        }
        public static bool DeleteItem(string strSubKey, string strName)
        {
            try
            {
                using (RegistryKey rsNode = m_RegKey.OpenSubKey(m_ParentKey + "\\" + strSubKey, true))
                {
                    if (rsNode == null)
                        return false;
                    // Existence is checked first because DeleteValue with a missing name throws; a
                    // missing value returns false instead.
                    object oValue = rsNode.GetValue(strName);
                    if (oValue == null)
                        return false;
                    rsNode.DeleteValue(strName);
                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowExMessage(ex);
            }
            return false;
        }
        /// <summary>
        /// DeleteSubKey throws when the subkey still has child keys; that exception is caught and
        /// the method returns false.
        /// </summary>
        public static bool DeleteKey(string strSubKey)
        {
            try
            {
                RegistryKey rsNode = m_RegKey.OpenSubKey(m_ParentKey, true);
                if (rsNode == null)
                    return false;
                RegistryKey rsSub = rsNode.OpenSubKey(strSubKey);
                if (rsSub == null)
                    return false;
                rsNode.DeleteSubKey(strSubKey);
                return true;
            }
            catch (Exception ex)
            {
                ShowExMessage(ex);
            }
            return false;
        }
        #region 开机自动运行
        public static bool WriteRunItem(string strName, string strValue)
        {
            // The Run path is resolved under m_RegKey, so by default this is the machine-wide Run
            // key; if m_RegKey has been pointed at Registry.CurrentUser, it is the per-user one.
            const string childKey = @"SOFTWARE\MICROSOFT\WINDOWS\CURRENTVERSION\RUN";
            try
            {
                RegistryKey rsSub = m_RegKey.OpenSubKey(childKey, true);
                if (rsSub == null)
                    return false;
                rsSub.SetValue(strName, strValue);
                return true;
            }
            catch (Exception ex)
            {
                ShowExMessage(ex);
            }
            return false;
        }

        public static void DeleteRunItem(string strName)
        {
            const string childKey = @"SOFTWARE\MICROSOFT\WINDOWS\CURRENTVERSION\RUN";
            try
            {
                RegistryKey rsSub = m_RegKey.OpenSubKey(childKey, true);
                if (rsSub == null)
                    return;
                if (rsSub.GetValue(strName) != null)
                {
                    rsSub.DeleteValue(strName);
                }
            }
            catch (Exception ex)
            {
                ShowExMessage(ex);
            }
        }

        /// <summary>
        /// Returns an empty string for a missing key, a missing value, a non-string value or an
        /// error, so callers cannot tell these cases from an entry that is really empty.
        /// </summary>
        public static string ReadRunItem(string strName)
        {
            const string childKey = @"SOFTWARE\MICROSOFT\WINDOWS\CURRENTVERSION\RUN";
            try
            {
                RegistryKey rsSub = m_RegKey.OpenSubKey(childKey, false);
                if (rsSub == null)
                    return "";
                string strValue = rsSub.GetValue(strName) as string;

                if (strValue == null)
                    strValue = "";
                return strValue;
            }
            catch (Exception ex)
            {
                ShowExMessage(ex);
            }
            return "";
        }

        /// <summary>
        /// When bAdd is true, strValue is written under strName; when false, the entry is removed
        /// and strValue is ignored.
        /// </summary>
        public static void RunItem(string strName, bool bAdd, string strValue)
        {
            if (bAdd)
            {
                WriteRunItem(strName, strValue);
            }
            else
            {
                DeleteRunItem(strName);
            }
        }

        #endregion 开机自动运行

        public static bool SetCurrencyTwoDigits()
        {
            //修改中文系统显示一位小数的问题
            {
                // Formats 0.12 as currency in the current culture. If the text contains "12", two
                // decimals already show, so nothing is written and false is returned. A one-digit
                // setting would give something like 0.1, which leads to the change below.
                string CurrrentStr = 0.12.ToString("c");
                if (CurrrentStr.Contains("12")) return false;
                ////修改开始
                m_RegKey = Registry.CurrentUser;
                m_ParentKey = @"Control Panel";
                WriteItem(@"International", "iCurrDigits", "2");
                ResetKey();
                ////修改结束
            }
            return true;
        }

        public static bool CheckMD5Registry()
        {
            string Value = null;
            int Result = Regs.ReadItem(Registry.LocalMachine, @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy", "Enabled", ref Value);
            // ReadItem returns 1 when the policy key or value is absent and -1 on error; both
            // cases are treated as nothing to change.
            if (Result != 0) return true;
            // A DWORD 0 reads back as "0" through ToString, so the value is written only when
            // Enabled exists and holds something else.
            if (Value == "0") return true;
            return Regs.WriteItem(Registry.LocalMachine, @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy", "Enabled", 0, RegistryValueKind.DWord);
        }
    }
}
