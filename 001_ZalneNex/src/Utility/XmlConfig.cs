/*
 * Reads and writes single text values stored as children of one root element in an XML file, by
 * default config.xml in the application's base directory. Each ReadNode or WriteNode call goes
 * through OpenFile, which creates the file with an empty root named after Section when it is
 * missing. OpenFile then reloads the file from disk into m_doc, so nothing is cached between
 * calls. Section names both the root and the XPath prefix, so it must match the file's root
 * element.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;

namespace ZalneNex.Utility
{
    /// <summary>
    /// 配置信息类，注，如没有路径，则默认放到appdomain的包路径下
    /// </summary>
    public class XmlConfig
    {
        private string m_strPath ="";
        private string m_strSection="config";

        public XmlConfig()
        {
            if (string.IsNullOrEmpty(m_strPath))//未指定路径时，使用默认路径
                m_strPath = AppDomain.CurrentDomain.BaseDirectory + "config.xml";
        }
        public string Section
        {
            get
            {
                return m_strSection;
            }
            set
            {
                m_strSection = value;
            }
        }

        /// <summary>
        /// Protected, so only a subclass can point at another file; OpenFile falls back to the
        /// default path if it is set empty.
        /// </summary>
        protected string ConfigPath
        {
            get
            { 
                return m_strPath;
            }
            set
            {
                m_strPath = value;
            }
        }

        private bool OpenFile()
        {
            //指定默认路径...
            if (string.IsNullOrEmpty(m_strPath))
                m_strPath = AppDomain.CurrentDomain.BaseDirectory + "config.xml";
            if (!File.Exists(m_strPath))
            {
                //文件不存在，则创建一个文件。。。
                CreateConfig();
            }

            m_doc = new XmlDocument();
            // A null resolver stops Load from fetching external resources, such as a DTD the file
            // references.
            m_doc.XmlResolver = null;
            try
            {
                m_doc.Load(m_strPath);
                return true;
            }
            catch (Exception ev)
            {
                System.Console.WriteLine("Error<<{0}>>", MethodBase.GetCurrentMethod().Name);
                System.Console.WriteLine("{0}", ev.Message); 
            }
            return false;
        }
        /// <summary>
        /// Writes an XML declaration and an empty root element, e.g. &lt;config /&gt; for the
        /// default Section; a failing Save throws to OpenFile's caller.
        /// </summary>
        private void CreateConfig()
        { 
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.InsertBefore(xmldecl, doc.DocumentElement);

            XmlElement root;
            root = doc.CreateElement(m_strSection);
            doc.AppendChild(root);
            doc.Save(m_strPath);
        }

        /// <summary>
        /// 保证了1层目录结构的配置文件读写
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="strRet"></param>
        /// <returns></returns>
        public string ReadNode(string nodeName, string strRet)
        {
            try
            {
                if (false == OpenFile())
                    return strRet;
                // With Section "config", ReadNode("port", "80") looks for <config><port>. It
                // returns "80" if the file cannot be loaded, the node is absent or the root has
                // another name.
                XmlNode node = m_doc.SelectSingleNode(m_strSection + @"/" + nodeName);
                if (null == node)
                    return strRet;
                return node.InnerText;
            }
            catch (Exception ev)
            {
                System.Console.WriteLine("Error<<{0}>>", MethodBase.GetCurrentMethod().Name);
                System.Console.WriteLine("{0}", ev.Message);
            }
            return strRet;
        }
        public bool WriteNode(string strNodeName, string strNodeText)
        {
            // OpenFile runs before the try here, so an exception while creating a missing file
            // reaches the caller instead of returning false; in ReadNode the same case returns the
            // default.
            if (false == OpenFile())
                return false;
            try
            {
                XmlElement ele = (XmlElement)m_doc.SelectSingleNode(m_strSection + @"/" + strNodeName);
                if (null == ele)
                {

                    XmlNode root = m_doc.SelectSingleNode(m_strSection);
                    // A file whose root has a different name than Section cannot take a second
                    // root: AppendChild throws and the write returns false.
                    if (null == root)
                    {
                        root = m_doc.CreateElement(m_strSection);
                        m_doc.AppendChild(root);
                    }
                    ele = m_doc.CreateElement(strNodeName);
                    root.AppendChild(ele);
                }
                ele.InnerText = strNodeText;
                // The whole document is saved on every write.
                m_doc.Save(m_strPath);
                return true;
            }
            catch (Exception ev)
            {
                System.Console.WriteLine("Error<<{0}>>", MethodBase.GetCurrentMethod().Name);
                System.Console.WriteLine("{0}", ev.Message);
            }
            return false;
        }

        XmlDocument m_doc;
    }
}
