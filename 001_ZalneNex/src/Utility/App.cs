/*
 * Static helpers about the running application: a settable application type and tag, paths derived
 * from the startup folder, on-demand creation of the BACKUP and DB folders, recursive directory
 * creation, killing processes by ID or name, and detecting whether the program runs from a mapped
 * network drive. IsFromNet relies on GetUNCPath, which asks mpr.dll's WNetGetConnection for the
 * remote name behind a drive letter. AssemblyVersion formats the entry assembly's version for
 * display.
 */
using System;
using System.Text;
using System.Management;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Net.Sockets;
using System.Windows.Forms;



namespace ZalneNex.Utility
{
    public class App
    {
        public enum AppType
        {
            atServer,
            atClient,
            atMiddle,
            atDll,

        }
        /// <summary>
        /// Stored statically for the whole process; any code may set it through ThisAppType, and
        /// until then it holds atServer, the first member.
        /// </summary>
        private static AppType m_AppType;
        public static AppType ThisAppType
        {
            get { return m_AppType; }
            set { m_AppType = value; }
        }

        private static object m_tag;
        public static object Tag { set { m_tag = value; } get { return m_tag; } }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);
       
        public static string GetAppParentPath()
        {
            string str = Application.StartupPath;
            // Returns only the final folder name, e.g. startup path C:\Tools\App gives "App".
            string[] strs = str.Split('\\', Path.DirectorySeparatorChar);
            return strs[strs.Length - 1];
        }
        public static string GetAppParentFullPath()
        {
            string str = Application.StartupPath;
            return str.TrimEnd('\\');

        }
        public static string GetAppParentFullPathEx()
        {
            string str = Application.StartupPath;
            // Trimming then appending one backslash guarantees exactly one trailing separator,
            // e.g. C:\App gives C:\App\.
            return str.TrimEnd('\\') + "\\";

        }

        /// <summary>
        /// 获取当前软件的完整路径
        /// </summary>
        /// <returns>当前软件的完整路径</returns>
        public static string GetAppFullPath()
        {
            return Application.ExecutablePath;
        }


        /// <summary>
        /// 获得备份目录路径
        /// 若不存在，则创建
        /// </summary>
        /// <returns></returns>
        public static string GetAppBackupPath()
        {
            string strCurrPath = Application.StartupPath;
            string strBackupPath = strCurrPath.TrimEnd('\\') + "\\BACKUP\\";
            // Returns the folder path with a trailing backslash; "" only if the DirectoryInfo from
            // CreateDirectory reports it missing, while exceptions from creation reach the caller.
            if (!Directory.Exists(strBackupPath))
            {
                DirectoryInfo dir = Directory.CreateDirectory(strBackupPath);
                if (dir.Exists)
                {
                    return strBackupPath;
                }
                return "";
            }
            return strBackupPath;
        }


        public static string GetAppDBPath()
        {
            string strCurrPath = Application.StartupPath;
            string strDBPath = strCurrPath.TrimEnd('\\') + "\\DB\\";
            if (!Directory.Exists(strDBPath))
            {
                DirectoryInfo dir = Directory.CreateDirectory(strDBPath);
                if (dir.Exists)
                {
                    return strDBPath;
                }
                return "";
            }
            return strDBPath;
        }

        /// <summary>
        /// 获取软件名称
        /// </summary>
        /// <returns>软件名称</returns>
        public static string GetAppName()
        {
            // Takes the text after the last backslash (or path separator), e.g. "C:\App\Main.exe" gives "Main.exe".
            return Application.ExecutablePath.Substring(Application.ExecutablePath.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar }) + 1);
        }


        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="strDir">目录路径</param>
        public static void CreateDir(string strDir)
        {
            if (Directory.Exists(strDir))
            {
                return;
            }

            // strDir must contain a backslash, since Remove(-1) would throw; for C:\A\B\C with
            // only C:\A present, the call recurses to create C:\A\B before C:\A\B\C.
            string strParentDir = strDir.Remove(strDir.LastIndexOf('\\'));
            if (!Directory.Exists(strParentDir))
            {
                App.CreateDir(strParentDir);
            }

            Directory.CreateDirectory(strDir);
        }
		
        public static bool KillProcess(int nProcessID, string processName)
        {
            bool bKill = false;
            try
            {
                Process[] proceses = Process.GetProcesses();
                // A positive ID takes precedence and processName is ignored; otherwise every
                // process whose ProcessName equals processName is killed.
                if (nProcessID > 0)
                {
                    foreach (Process process in proceses)
                    {
                        if (process.Id == nProcessID)
                        {
                            process.Kill();
                            bKill = true;
                        }
                    }
                }
                else
                {
                    foreach (Process process in proceses)
                    {
                        if (process.ProcessName == processName)
                        {
                            process.Kill();
                            bKill = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from listing or killing ends the loop; the result is still true if
                // any Kill finished before it.
                PublicFunc.ShowLog(ex, MethodInfo.GetCurrentMethod());
            }
            return bKill;
        }
		
        /// <summary>
        /// 判断软件是否是网络运行
		/// 注：必须先映射服务器为可用的盘符后
		///     才会获取正确的结果
        /// </summary>
        /// <returns>True：是网络运行，否则不是网络运行</returns>
        public static bool IsFromNet()
        {
            string strFullPath = Application.StartupPath;

            strFullPath = GetUNCPath(strFullPath); // 将X:\\....转换为\\\\xx\\xx

            // A mapped drive becomes \\host\share\..., and a path already in UNC form passes
            // through unchanged, so both count as network runs.
            return strFullPath.StartsWith(@"\\");
        }

        public static string GetUNCPath(string originalPath)
        {
            StringBuilder sb = new StringBuilder(512);
            int size = sb.Capacity;

            // look for the {LETTER}: combination ...
            if (originalPath.Length > 2 && originalPath[1] == ':')
            {
                // don't use char.IsLetter here - as that can be misleading
                // the only valid drive letters are a-z && A-Z.
                char c = originalPath[0];
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                {
                    // WNetGetConnection receives only the drive part such as "Z:" and fills sb
                    // with the remote name; 0 means success, and any other code leaves the path
                    // unchanged.
                    int error = WNetGetConnection(originalPath.Substring(0, 2),
                        sb, ref size);
                    if (error == 0)
                    {
                        DirectoryInfo dir = new DirectoryInfo(originalPath);

                        // Strips the root, e.g. Z:\Apps\Tool with Z: mapped to \\host\share gives
                        // Apps\Tool and then \\host\share\Apps\Tool.
                        string path = Path.GetFullPath(originalPath)
                            .Substring(Path.GetPathRoot(originalPath).Length);
                        return Path.Combine(sb.ToString().TrimEnd(), path);
                    }
                }
            }

            return originalPath;
        }


        public static string AssemblyVersion
        {
            get
            {
                Version ver = Assembly.GetEntryAssembly().GetName().Version;
                return string.Format("{0}.{1}.{2}.{3}", ver.Major, ver.Minor, ver.Build, ver.MinorRevision.ToString("0000"));
            }
        }
    }
}
