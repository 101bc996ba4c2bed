/*
 * Saves, restores and deletes DevExpress grid view layouts as XML files, one per name, in a Layout
 * folder next to the executable. InitGridColumnConfig first restores any saved layout for the
 * name, then adds Save and Clear items to a context menu. It also stores the view and the name in
 * the instance, and the two menu handlers read them back when clicked. The static helpers build
 * the file path the same way, create the folder if needed, and report any exception as false
 * instead of throwing it.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using System.IO;

namespace ZalneNex.Dev
{
    public class DevColumnConfig
    {
        /// <summary>
        /// Each read builds a new object, not a shared one, so every grid gets its own stored view
        /// and name for its menu handlers.
        /// </summary>
        public static DevColumnConfig Instance 
        {
            get
            {
                return new DevColumnConfig();
            }
        }
        /// <summary>
        /// 表格列配置菜单栏【保存】子项显示文本
        /// </summary>
        public static string GridColumnConfigText_Save
        {
            get
            {
                // The flag is checked on every read, so the text follows the language setting in
                // force when the menu is built; the '&' marks the menu access key.
                if (PublicFunc.m_bIsEnglish)
                {
                    return "&Save Column Configuation";
                }
                else
                {
                    return "保存列配置(&S)";
                }
            }
        }
        /// <summary>
        /// 表格列配置菜单栏【清空】子项显示文本
        /// </summary>
        public static string GridColumnConfigText_Clear
        {
            get
            {
                if (PublicFunc.m_bIsEnglish)
                {
                    return "&Clear Column Configuation";
                }
                else
                {
                    return "清除列配置(&C)";
                }
            }
        }
        /// <summary>
        /// 表格列配置保存文件存放目录
        /// </summary>
        public static string m_strLayoutPath = Path.GetDirectoryName(Application.ExecutablePath).TrimEnd('\\') + "\\Layout";
        /// <summary>
        /// Set by InitGridColumnConfig and read by the Save handler; it stays null when both menu
        /// options are turned off.
        /// </summary>
        public BaseView m_view;
        public string m_strGridColumnConfigName;

        /// <summary>
        /// 初始化表格右键菜单列配置(保存)
        /// </summary>
        public void InitGridColumnConfig(BaseView view, ContextMenuStrip popMenu, string strName)
        {
            InitGridColumnConfig(view, popMenu, strName, true, true);
        }

        /// <summary>
        /// 初始化表格右键菜单列配置(保存)
        /// </summary>
        public void InitGridColumnConfig(BaseView view, ContextMenuStrip popMenu, string strName, bool bCanSave, bool bCanClear)
        {
            // The layout is restored before the early return, so a grid with no menu items still
            // gets its saved columns back.
            LoadLayout(view, strName);
            if (!bCanSave && !bCanClear) 
            {
                return;
            }
            // A separator is added whenever at least one item follows, which keeps the new items
            // apart from any existing menu entries.
            popMenu.Items.Add(new ToolStripSeparator());
            if (bCanSave)
            {
                popMenu.Items.Add(GridColumnConfigText_Save, null, popGridColumnConfig_Save);
            }
            if (bCanClear)
            {
                popMenu.Items.Add(GridColumnConfigText_Clear, null, popGridColumnConfig_Clear);
            }

            // Calling this again on the same instance replaces these fields, so handlers added by
            // the earlier call then act on the newer view and name.
            m_strGridColumnConfigName = strName;
            m_view = view;
        }
        /// <summary>
        /// 表格【保存】菜单列配置(保存)
        /// </summary>
        public void popGridColumnConfig_Save(Object sender, EventArgs e)
        {
            SaveLayout(m_view, m_strGridColumnConfigName);
            // The sound plays after the call returns, whatever result SaveLayout gave.
            System.Media.SystemSounds.Exclamation.Play();
        }
        /// <summary>
        /// 表格【清空】菜单列配置(保存)
        /// </summary>
        public void popGridColumnConfig_Clear(Object sender, EventArgs e)
        {
            ClearLayout(m_strGridColumnConfigName);
            System.Media.SystemSounds.Exclamation.Play();
        }

        /// <summary>
        /// 保存表格列配置信息
        /// </summary>
        /// <param name="baseView"></param>
        public static bool SaveLayout(BaseView baseView, string strName)
        {
            // The trim and the added backslash give exactly one separator before the file name, so
            // strName "Orders" becomes ...\Layout\Orders.xml.
            string strPath = m_strLayoutPath.TrimEnd('\\') + "\\";
            string strFilename = string.Format("{0}{1}.xml", strPath, strName);
            try
            {
                // CreateDirectory does nothing when the folder already exists; a failure here or
                // in the save returns false.
                Directory.CreateDirectory(strPath);
                baseView.SaveLayoutToXml(strFilename);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 调入表格列配置信息
        /// </summary>
        /// <param name="baseView"></param>
        public static bool LoadLayout(BaseView baseView, string strName)
        {
            string strPath = m_strLayoutPath.TrimEnd('\\') + "\\";
            string strFilename = string.Format("{0}{1}.xml", strPath, strName);
            try
            {
                Directory.CreateDirectory(strPath);
                // A missing file is not an error: the view keeps its current layout and the method
                // returns true.
                if (File.Exists(strFilename))
                {
                    baseView.RestoreLayoutFromXml(strFilename);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 清除表格列配置信息
        /// </summary>
        public static bool ClearLayout(params string[] strName)
        {
            string strPath = m_strLayoutPath.TrimEnd('\\') + "\\";
            string strFilename = "";
            // Only the first name is used and any extra names are ignored; with no name,
            // strFilename stays empty and every layout is deleted.
            if (strName.Length > 0)
            {
                strFilename = string.Format("{0}{1}.xml", strPath, strName[0]);
            }
            try
            {
                Directory.CreateDirectory(strPath);
                if (strFilename == "")
                {
                    string[] astrFiles = Directory.GetFiles(strPath, "*.xml");
                    // Deletion stops at the first file that fails, so files already deleted stay
                    // gone while the method returns false.
                    foreach (string strFile in astrFiles)
                    {
                        File.Delete(strFile);
                    }
                }
                else if (File.Exists(strFilename))
                {
                    File.Delete(strFilename);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
