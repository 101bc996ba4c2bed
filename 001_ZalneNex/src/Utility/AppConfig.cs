/*
 * Reads and writes settings in the executable's .config file in two ways: by editing a
 * userSettings value node directly as XML, and through System.Configuration's appSettings section.
 * Each call loads the file afresh and each setter saves at once, so no state is kept between
 * calls.
 */
using System.Xml;
using System.Windows.Forms;

namespace ZalneNex.Utility
{
    public class AppConfig
    {
        /// <summary>
        ///  Set App setting param, stored in config file.
        /// </summary>
        /// <param name="name">param name</param>
        /// <param name="value">param value</param>
        public static void SetSystemParam(string name, string value)
        {
            // The config path is the executable path plus ".config", so "Tool.exe" maps to
            // "Tool.exe.config".
            string strXmlFilePath = Application.ExecutablePath + ".config";
            XmlDocument doc = new XmlDocument();
            doc.Load(strXmlFilePath);
            string xPath =
                "configuration/userSettings/SettingTest.Properties.Settings/setting[@name='" +
                name + "']/value";

            XmlNode node = doc.SelectSingleNode(xPath);
            // An unknown name leaves the file unchanged and unsaved, without any error.
            if (node != null)
            {
                node.InnerText = value;
                doc.Save(strXmlFilePath);
            }
        }

        public static string GetSystemParam(string name)
        {
            string strXmlFilePath = Application.ExecutablePath + ".config";
            XmlDocument doc = new XmlDocument();
            doc.Load(strXmlFilePath);
            string xPath =
                "configuration/userSettings/SettingTest.Properties.Settings/setting[@name='" +
                name + "']/value";

            XmlNode node = doc.SelectSingleNode(xPath);
            if (node != null)
            {
                return node.InnerText;
            }

            // A missing setting and an empty value both return an empty string.
            return "";
        }

        #region 系统参数
        /// <summary>
        /// 设置config参数
        /// </summary>
        /// <param name="key">参数名称</param>
        /// <param name="value">参数值</param>
        public static void SetConfig(string key, string value)
        {
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
            // Removing first makes the key end up with exactly this value, since Add on an
            // existing key combines the new value with the old one.
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save();
        }

        /// <summary>
        /// 获取config参数
        /// </summary>
        /// <param name="key">参数名称</param>
        /// <returns>参数值</returns>
        public static string GetConfig(string key)
        {
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
            System.Configuration.KeyValueConfigurationElement element = config.AppSettings.Settings[key];
            // A missing key gives an empty string rather than null.
            if (element != null) return element.Value;
            return string.Empty;
        } 
        #endregion
    }
}
