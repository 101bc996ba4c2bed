using System;
using System.IO;
using System.Text;

namespace ZalneNex.Utility
{
    /// <summary>
    /// 文件、目录操作
    /// </summary>
    public static class DlFile
    {
        /// <summary>
        /// 创建目录（已存在时不做任何事）
        /// </summary>
        public static bool CreateDir(string strDir)
        {
            if (string.IsNullOrEmpty(strDir))
            {
                return false;
            }
            if (!Directory.Exists(strDir))
            {
                Directory.CreateDirectory(strDir);
            }
            return Directory.Exists(strDir);
        }

        /// <summary>
        /// 按文件头(BOM)判断文件编码，没有BOM时返回Encoding.Default
        /// </summary>
        public static Encoding GetFileEncodeType(string strFile)
        {
            byte[] bom = new byte[3];
            int n;
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                n = fs.Read(bom, 0, 3);
            }
            if (n >= 3 && bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
            {
                return Encoding.UTF8;
            }
            if (n >= 2 && bom[0] == 0xFF && bom[1] == 0xFE)
            {
                return Encoding.Unicode;
            }
            if (n >= 2 && bom[0] == 0xFE && bom[1] == 0xFF)
            {
                return Encoding.BigEndianUnicode;
            }
            return Encoding.Default;
        }

        /// <summary>
        /// 临时目录下的新文件名，bCreate为true时同时创建空文件
        /// </summary>
        public static string GetTempFile(bool bCreate)
        {
            string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            if (bCreate)
            {
                File.Create(strFile).Close();
            }
            return strFile;
        }

        /// <summary>
        /// 执行（打开）文件，bRelative为true时相对于程序目录
        /// </summary>
        public static bool ExecFile(string strFile, bool bRelative)
        {
            try
            {
                if (bRelative)
                {
                    strFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strFile);
                }
                System.Diagnostics.Process.Start(strFile);
                return true;
            }
            catch (Exception ex)
            {
                PublicFunc.ShowLog(ex, System.Reflection.MethodBase.GetCurrentMethod(), strFile);
            }
            return false;
        }
    }
}
