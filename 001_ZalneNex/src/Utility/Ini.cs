using System.IO;
using System.Windows.Forms;

namespace ZalneNex.Utility
{
    /// <summary>
    /// ini文件读写（实例方式），读写交给IniEx
    /// </summary>
    public class Ini
    {
        private string m_strFile;

        /// <summary>
        /// 默认文件（IniEx的config.ini）
        /// </summary>
        public Ini()
            : this("")
        {
        }

        public Ini(string strFile)
        {
            m_strFile = strFile;
        }

        /// <summary>
        /// ini文件所在目录，以路径分隔符结尾
        /// </summary>
        public static string IniAppPath()
        {
            return Application.StartupPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        public string IniReadValue(string strSec, string strKey, string strDefault)
        {
            return IniEx.IniReadValue(m_strFile, strSec, strKey, strDefault);
        }

        public int IniReadInt(string strSec, string strKey, int nDefault)
        {
            return IniEx.IniReadInt(m_strFile, strSec, strKey, nDefault);
        }

        public void IniWriteInt(string strSec, string strKey, int nValue)
        {
            IniEx.IniWriteInt(m_strFile, strSec, strKey, nValue);
        }
    }
}
