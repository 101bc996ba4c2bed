/*
 * Tests column-layout saving, the look-and-feel menus and the tabbed MDI background. Each test
 * instance points the static DevColumnConfig.m_strLayoutPath at its own temp folder and deletes
 * that folder on Dispose, so saved layouts do not carry from one test to the next. Layout tests
 * build three-column GridViews, save or clear through the context menu or the static calls, then
 * compare a caption:index:width fingerprint of a second view. Skin tests click the built menu
 * items and read DefaultLookAndFeel and the checked captions. The MDI test samples the centre
 * pixel of the rendered MdiClient.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;
using ZalneNex.Dev;
using ZalneNex.Dev.Utility;

namespace ZalneNexDev.Tests
{
    /// <summary>Column layouts, skin menus and the tabbed MDI background.</summary>
    public class LayoutSkinTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, and xUnit makes a new instance for
        /// each test, so each test gets a folder of its own.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "zn-layout-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The layout path is static and shared, so it must be set before any InitGridColumnConfig,
        /// SaveLayout or LoadLayout call.
        /// </summary>
        public LayoutSkinTests() { DevColumnConfig.m_strLayoutPath = dir; }
        public void Dispose() { if (Directory.Exists(dir)) Directory.Delete(dir, true); }

        static GridView View()
        {
            GridView v = new GridView();
            // Columns get VisibleIndex 0, 1, 2 in the order added, because Count grows with each
            // Add.
            foreach (string f in new[] { "Code", "Name", "Qty" })
                v.Columns.Add(new GridColumn { FieldName = f, Caption = f, VisibleIndex = v.Columns.Count });
            return v;
        }

        /// <summary>
        /// Gives a fingerprint such as "Code:0:75,Name:1:75,Qty:2:75", so two views match only when
        /// every column agrees on caption, position and width.
        /// </summary>
        static string Layout(GridView v) { return string.Join(",", v.Columns.Select(c => c.Caption + ":" + c.VisibleIndex + ":" + c.Width)); }

        [Fact]
        public void ColumnConfig_MenuSavesLayoutNextGridLoadsItAndClearForgetsIt()
        {
            GridView v = View();
            ContextMenuStrip menu = new ContextMenuStrip();
            DevColumnConfig.Instance.InitGridColumnConfig(v, menu, "Order");
            // With both items enabled the menu gets a separator first, then the save and clear
            // items in that order.
            Assert.IsType<ToolStripSeparator>(menu.Items[0]);
            Assert.Equal(new[] { "保存列配置(&S)", "清除列配置(&C)" }, menu.Items.Cast<ToolStripItem>().Skip(1).Select(i => i.Text));

            v.Columns["Name"].Caption = "品名";
            v.Columns["Name"].Width = 140;
            // VisibleIndex -1 hides the column, and the save must keep it hidden.
            v.Columns["Qty"].VisibleIndex = -1;
            // Item 1 is the save item and writes the layout under the name "Order".
            menu.Items[1].PerformClick();

            GridView next = View();
            DevColumnConfig.Instance.InitGridColumnConfig(next, new ContextMenuStrip(), "Order");
            // A new grid initialised under the same name loads the saved layout: the new caption
            // and width 140 return, Qty stays at -1, and untouched columns keep width 75.
            Assert.Equal("Code:0:75,品名:1:140,Qty:-1:75", Layout(next));

            // Item 2 clears "Order", so a fresh grid must match one that was never configured.
            menu.Items[2].PerformClick();
            GridView fresh = View();
            DevColumnConfig.Instance.InitGridColumnConfig(fresh, new ContextMenuStrip(), "Order");
            Assert.Equal(Layout(View()), Layout(fresh));
        }

        [Fact]
        public void ColumnConfig_FlagsNamesAndBadFiles()
        {
            GridView v = View();
            v.Columns["Code"].Width = 30;
            // Two names saved from one view give two layouts, and the nameless clear below must
            // remove both.
            Assert.True(DevColumnConfig.SaveLayout(v, "A"));
            Assert.True(DevColumnConfig.SaveLayout(v, "B"));

            // Both flags off: no menu items, yet the saved layout is applied.
            ContextMenuStrip menu = new ContextMenuStrip();
            GridView a = View();
            DevColumnConfig.Instance.InitGridColumnConfig(a, menu, "A", false, false);
            Assert.Equal(0, menu.Items.Count);
            // The saved layout is loaded even though neither menu item is added.
            Assert.Equal(30, a.Columns["Code"].Width);
            // Clear only: a separator and the clear item.
            DevColumnConfig.Instance.InitGridColumnConfig(View(), menu, "A", false, true);
            // The reused menu was empty, so exactly these two items are added; a separator's text
            // is empty.
            Assert.Equal(new[] { "", "清除列配置(&C)" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));

            // No name clears every grid's layout.
            Assert.True(DevColumnConfig.ClearLayout());
            Assert.Empty(Directory.GetFiles(dir));

            File.WriteAllText(Path.Combine(dir, "Bad.xml"), "<GridLayout>");
            // A truncated XML file makes LoadLayout return false rather than throw.
            Assert.False(DevColumnConfig.LoadLayout(View(), "Bad"));
            // With the layout path pointing at an existing file instead of a folder, the next save
            // returns false.
            DevColumnConfig.m_strLayoutPath = Path.Combine(dir, "Bad.xml");
            Assert.False(DevColumnConfig.SaveLayout(v, "C"));
        }

        static string Checked(BarLinkContainerItem item)
        {
            // Only direct links are read, and the Skins submenu is no BarCheckItem, so checks
            // inside it never show in the parent's result; returns "" when nothing is checked.
            return string.Join(",", item.ItemLinks.Select(l => l.Item).OfType<BarCheckItem>().Where(i => i.Checked).Select(i => i.Caption));
        }

        [Fact]
        public void Skin_MenusChangeStyleAndSkinAndCheckOneItem()
        {
            DefaultLookAndFeel look = new DefaultLookAndFeel();
            DevSkin skin = new DevSkin(look);
            Assert.Equal(new[] { "Office", "Office2003", "Blue" }, skin.SkinNames);

            BarSubItem menu = new BarSubItem(new BarManager(), "外观");
            skin.InitMenu(menu);
            // Five style items come before the Skins submenu, so link 5 is the submenu.
            Assert.Equal(new[] { "默认", "Flat", "Ultra Flat", "Style 3D", "Office 2003", "Skins" }, menu.ItemLinks.Select(l => l.Item.Caption));
            BarSubItem skins = (BarSubItem)menu.ItemLinks[5].Item;
            Assert.Equal(skin.SkinNames, skins.ItemLinks.Select(l => l.Item.Caption));

            menu.ItemLinks[1].Item.PerformClick();
            Assert.Equal(LookAndFeelStyle.Flat, look.LookAndFeel.Style);
            skins.ItemLinks[2].Item.PerformClick();
            Assert.Equal(LookAndFeelStyle.Skin + " Blue", look.LookAndFeel.Style + " " + look.LookAndFeel.SkinName);
            // Choosing a skin leaves no check in the style menu and checks only that skin.
            Assert.Equal("", Checked(menu));
            Assert.Equal("Blue", Checked(skins));

            // SetCurrSkin moves the check without a click; the check on Blue is dropped.
            skin.SetCurrSkin(skins, "Office");
            Assert.Equal("Office", Checked(skins));
        }

        [Fact]
        public void Skin_EachTypeItsStyleReclickKeepsCheckAndUnknownSkinChangesNothing()
        {
            DefaultLookAndFeel look = new DefaultLookAndFeel();
            DevSkin skin = new DevSkin(look);
            BarSubItem menu = new BarSubItem(new BarManager(), "外观");
            skin.InitMenu(menu);
            look.LookAndFeel.SkinName = "Blue";
            // styles[i] is the style expected from menu link i: the first item selects Skin, the
            // next four the plain styles.
            LookAndFeelStyle[] styles = { LookAndFeelStyle.Skin, LookAndFeelStyle.Flat, LookAndFeelStyle.UltraFlat, LookAndFeelStyle.Style3D, LookAndFeelStyle.Office2003 };
            // Walking from 4 down to 0 ends on the default item, after the skin name was set to
            // Blue above.
            for (int i = 4; i >= 0; i--)
            {
                menu.ItemLinks[i].Item.PerformClick();
                Assert.Equal(styles[i], look.LookAndFeel.Style);
            }
            Assert.Equal("", look.LookAndFeel.SkinName);
            // Clicking the already selected default item again must leave it checked rather than
            // toggle it off.
            menu.ItemLinks[0].Item.PerformClick();
            Assert.Equal("默认", Checked(menu));

            // "Skins" is a submenu caption, not a skin name, so SetCurrSkin reports false.
            Assert.False(skin.SetCurrSkin(menu.ItemLinks[5], "Skins"));
            // Blue is no item of the style menu, so the default item keeps its check.
            skin.SetCurrSkin(menu, "Blue");
            Assert.Equal("默认", Checked(menu));
        }

        [Fact]
        public void TabbedMdi_PaintsBackImageOnlyWithNoPages()
        {
            using (Form main = new Form { IsMdiContainer = true, Size = new Size(400, 300) })
            using (Bitmap red = new Bitmap(4, 4))
            {
                using (Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
                TabbedMdiManager mdi = new TabbedMdiManager { MdiParent = main };
                MdiClient client = main.Controls.OfType<MdiClient>().Single();
                // Renders the MDI client to a bitmap of its own size and returns the centre pixel
                // as ARGB.
                Func<int> middle = () =>
                {
                    using (Bitmap b = new Bitmap(client.Width, client.Height))
                    {
                        client.DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
                        return b.GetPixel(b.Width / 2, b.Height / 2).ToArgb();
                    }
                };
                main.Show();
                // Baseline colour before any back image is set.
                int plain = middle();
                mdi.BackImage = red;
                Assert.Equal(Color.Red.ToArgb(), middle());

                // The child is far smaller than the 400×300 parent; while a page is open the image
                // is not painted and the centre returns to the baseline.
                Form child = new Form { MdiParent = main, Text = "单据", Size = new Size(100, 80) };
                child.Show();
                Assert.Equal(plain, middle());
                child.Close();
                // Closing the last page brings the image back.
                Assert.Equal(Color.Red.ToArgb(), middle());
            }
        }
    }
}
