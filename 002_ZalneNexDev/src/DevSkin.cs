/*
 * Builds and applies a DevExpress look-and-feel menu. The constructor collects a fixed list of
 * style captions and the names of all skins registered with the skin manager. InitMenu turns both
 * lists into check items under a given menu container, with the skin names in a "Skins" submenu.
 * Clicking an item changes the shared DefaultLookAndFeel and moves the single check mark to that
 * item. SetCurrSkin marks the item for a known skin name, such as the one in use at startup.
 */
using System.Collections.Generic;

using DevExpress.XtraBars;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.UserSkins;

namespace ZalneNex.Dev
{
    /// <summary>
    /// 修改皮肤的功能
    /// </summary>
    public partial class DevSkin
    {
        private DefaultLookAndFeel m_lookAndFeel = null;
        private List<string> m_skinTypes = new List<string>();
        private List<string> m_skinNames = new List<string>();
        /// <summary>
        /// The one item currently shown as checked, shared by the style items and the skin items;
        /// null until the first click or SetCurrSkin match.
        /// </summary>
        private BarCheckItem m_checkItem = null;

        public DevSkin(DefaultLookAndFeel ctrl)
        {
            m_lookAndFeel = ctrl;

            SkinManager.EnableFormSkins();
            m_skinTypes.Add("默认");
            m_skinTypes.Add("Flat");
            m_skinTypes.Add("Ultra Flat");
            m_skinTypes.Add("Style 3D");
            m_skinTypes.Add("Office 2003");

            // Registration must come before the loop below, so the skins these libraries add are
            // among the names collected.
            OfficeSkins.Register();
            BonusSkins.Register();

            foreach (SkinContainer skin in SkinManager.Default.Skins)
            {
                m_skinNames.Add(skin.SkinName);
            }
        }

        /// <summary>
        /// InitMenu reads this list only when it runs, so replacing it afterwards does not change
        /// menus already built.
        /// </summary>
        public List<string> SkinTypes
        {
            get { return m_skinTypes; }
            set { m_skinTypes = value; }
        }

        public List<string> SkinNames
        {
            get { return m_skinNames; }
            set { m_skinNames = value; }
        }

        #region In stream

        /// <summary>
        /// 将皮肤类型和皮肤名称的菜单项添加到给定的菜单容器中。
        /// </summary>
        /// <param name="item"></param>
        public void InitMenu(BarLinkContainerItem item)
        {
            // Style items go directly into the container, while skin names go into a "Skins"
            // submenu created below them.
            BarCheckItem theBarItem;
            foreach (string type in m_skinTypes)
            {
                theBarItem = new BarCheckItem(item.Manager);
                theBarItem.Caption = type;
                theBarItem.ItemClick += SkinType_ItemClick;
                item.AddItem(theBarItem);
            }

            BarSubItem skinItem = new BarSubItem(item.Manager, "Skins");
            item.AddItem(skinItem);
            foreach (string name in m_skinNames)
            {
                theBarItem = new BarCheckItem(item.Manager);
                theBarItem.Caption = name;
                theBarItem.ItemClick += button_ItemClick;
                theBarItem.Tag = "name";
                skinItem.AddItem(theBarItem);
            }
        }

        /// <summary>
        /// 依据菜单项名称更改皮肤类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void SkinType_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Only the caption links the item to a style, so the switch in ChangeSkinType must
            // list the same strings as m_skinTypes.
            ChangeSkinType(e.Item.Caption);
            ChangeCheckedItem(e.Item as BarCheckItem);
        }

        /// <summary>
        /// 更改皮肤的类型，不能处理皮肤的名称
        /// </summary>
        /// <param name="skinType"></param>
        private void ChangeSkinType(string skinType)
        {
            // A caption that matches no case leaves the look and feel unchanged, though the item
            // still gets the check mark afterwards.
            switch (skinType)
            {
                case "默认":
                    m_lookAndFeel.LookAndFeel.SetDefaultStyle();
                    break;
                case "Flat":
                    m_lookAndFeel.LookAndFeel.SetFlatStyle();
                    break;
                case "Ultra Flat":
                    m_lookAndFeel.LookAndFeel.SetUltraFlatStyle();
                    break;
                case "Style 3D":
                    m_lookAndFeel.LookAndFeel.SetStyle3D();
                    break;
                case "Office 2003":
                    m_lookAndFeel.LookAndFeel.SetOffice2003Style();
                    break;
            }
        }

        /// <summary>
        /// 事件处理事件，依据菜单项名称更改皮肤名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void button_ItemClick(object sender, ItemClickEventArgs e)
        {
            ChangeSkinName(e.Item.Caption);
            ChangeCheckedItem(e.Item as BarCheckItem);
        }

        /// <summary>
        /// 更改皮肤的名称，设置之前必须将Style属性设为Skin
        /// </summary>
        /// <param name="skinName"></param>
        private void ChangeSkinName(string skinName)
        {
            // Because a style click moves Style away from Skin, choosing a skin name must switch
            // it back each time.
            m_lookAndFeel.LookAndFeel.Style = LookAndFeelStyle.Skin;
            m_lookAndFeel.LookAndFeel.SkinName = skinName;
        }

        /// <summary>
        /// 更改菜单中当前选中的项
        /// </summary>
        /// <param name="item"></param>
        private void ChangeCheckedItem(BarCheckItem item)
        {
            // Unchecking the previous item first keeps at most one item checked across both menus;
            // clicking the same item again leaves it checked.
            if (m_checkItem != null)
            {
                m_checkItem.Checked = false;
            }
            m_checkItem = item;
            m_checkItem.Checked = true;
        }

        #endregion

        /// <summary>
        /// 显示当前使用的skin的名称
        /// </summary>
        /// <param name="item"></param>
        /// <param name="skinName"></param>
        public void SetCurrSkin(BarSubItem item, string skinName)
        {
            // Stops at the first link whose check item has the given caption; if none matches, the
            // current check mark stays where it was.
            foreach (BarItemLink link in item.ItemLinks)
            {
                if (SetCurrSkin(link, skinName))
                    return;
            }            
        }

        /// <summary>
        /// 若该菜单项即为指定皮肤，则将其选中并返回true
        /// </summary>
        public bool SetCurrSkin(BarItemLink link, string skinName)
        {
            BarCheckItem item = link.Item as BarCheckItem;
            // Links that hold a submenu or another item type are skipped. Captions must match
            // exactly, so "Caramel" does not match "caramel".
            if (item == null || item.Caption != skinName)
                return false;
            ChangeCheckedItem(item);
            return true;
        }
    }
}
