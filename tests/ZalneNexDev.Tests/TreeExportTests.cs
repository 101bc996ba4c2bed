/*
 * These tests check the tree helpers in DevTree and DevFunc and the Excel export paths. They build
 * a small parent/child table, bind it to a TreeList or a GridControl, and compare ID lists, copied
 * tables and exported sheets with fixed expectations. Drive runs an export while a WinForms timer
 * answers the modal windows it opens. Sheet then reads the written SpreadsheetML back as rows of
 * text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;
using ZalneNex.Dev;

namespace ZalneNexDev.Tests
{
    /// <summary>Tree helpers and Excel export through the save dialog under Xvfb.</summary>
    public class TreeExportTests
    {
        /// <summary>1 Root with children 2 A (child 4 A1) and 3 B; 5 Other is a second root.</summary>
        static DataTable Nodes(Type idType)
        {
            DataTable t = new DataTable();
            t.Columns.Add("ID", idType);
            t.Columns.Add("ParentID", idType);
            t.Columns.Add("Name");
            t.Columns.Add("Amount", typeof(decimal));
            // Decimal amounts include a fraction and a negative, so the copied tables and exported
            // cells show how those values are rendered.
            t.Rows.Add(1, 0, "Root", 10m);
            t.Rows.Add(2, 1, "A", 2.5m);
            t.Rows.Add(3, 1, "B", -1m);
            t.Rows.Add(4, 2, "A1", 0.5m);
            t.Rows.Add(5, 0, "Other", 7m);
            return t;
        }

        /// <summary>Shows Amount then Name, hiding the ID fields.</summary>
        static TreeList Tree(DataTable t)
        {
            TreeList tree = new TreeList { DataSource = t };
            // A VisibleIndex of -1 hides a column, so only Amount and Name count as visible.
            tree.Columns["ID"].VisibleIndex = -1;
            tree.Columns["ParentID"].VisibleIndex = -1;
            tree.Columns["Amount"].VisibleIndex = 0;
            tree.Columns["Name"].VisibleIndex = 1;
            tree.Columns["Name"].Caption = "名称";
            return tree;
        }

        static string[] Rows(DataTable t)
        {
            return t.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        [Fact]
        public void Tree_ChildIDsAndVisibleColumnsTable()
        {
            TreeList tree = Tree(Nodes(typeof(int)));
            TreeListNode root = tree.Nodes[0];
            // The walk is depth-first and includes the start node: root 1, then child 2 and its
            // child 4, then 3.
            Assert.Equal("1,2,4,3", DevTree.GetChildIDs(root));
            Assert.Equal(new[] { 1, 2, 4, 3 }, DevTree.GetChildID(root));
            // Starting at node 2, the pairs are each node's ID and its Name value, for the node
            // itself and its descendants.
            Assert.Equal(new[] { "2 A", "4 A1" }, DevTree.GetChildIDValue(root.Nodes[0], "Name").Select(p => p.Key + " " + p.Value));

            DataTable dt = DevFunc.GetTreeViewDataTable(tree);
            // Only visible columns are copied, in visible order, with their captions and data
            // types kept.
            Assert.Equal(new[] { "Amount", "Name" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("名称", dt.Columns[1].Caption);
            Assert.Equal(typeof(decimal), dt.Columns[0].DataType);
            // Rows keep the data source order (B before A1), not the tree's display order.
            Assert.Equal(new[] { "10|Root", "2.5|A", "-1|B", "0.5|A1", "7|Other" }, Rows(dt));
        }

        [Fact]
        public void Tree_LongAndTextIDs_TableFollowsTheDataView()
        {
            DataTable t = Nodes(typeof(long));
            TreeList tree = Tree(t);
            // Long IDs still yield the same int list as int IDs.
            Assert.Equal(new[] { 1, 2, 4, 3 }, DevTree.GetChildID(tree.Nodes[0]));

            TreeList text = new TreeList { DataSource = Nodes(typeof(string)) };
            Assert.Equal("1,2,4,3", DevTree.GetChildIDs(text.Nodes[0]));
            // With string IDs the text list is unchanged, but the int list holds zeros in the four
            // places.
            Assert.Equal(new[] { 0, 0, 0, 0 }, DevTree.GetChildID(text.Nodes[0]));

            t.DefaultView.RowFilter = "Amount > 0";
            t.DefaultView.Sort = "Amount DESC";
            tree.Columns["Name"].VisibleIndex = 0;
            tree.Columns["Amount"].VisibleIndex = 1;
            // The filter drops B (-1) and the descending sort gives 10, 7, 2.5, 0.5, so the copy
            // follows the DataView rather than the raw rows; the swapped VisibleIndex values put
            // Name first.
            Assert.Equal(new[] { "Root|10", "Other|7", "A|2.5", "A1|0.5" }, Rows(DevFunc.GetTreeViewDataTable(tree)));
        }

        /// <summary>
        /// Runs export while a timer answers what it opens: the save dialog gets path (Cancel when null), a
        /// message box its first button; clicks are posted, so a box a click opens is answered on a later tick, and
        /// whatever stays open past ten seconds is closed. Returns the name the dialog suggested and the message boxes' captions.
        /// </summary>
        static List<string> Drive(string path, Action export)
        {
            // Mono's file dialog opens on the desktop folder and refuses to save while it is missing.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            List<string> seen = new List<string>();
            HashSet<Form> done = new HashSet<Form>();
            int ticks = 0;
            using (Timer t = new Timer { Interval = 200 })
            {
                t.Tick += delegate
                {
                    Form f = Application.OpenForms.Cast<Form>().LastOrDefault();
                    // At 200 ms a tick, 50 ticks is the ten-second limit. After that the topmost
                    // open form is closed on every tick, including ones already answered.
                    if (f != null && ++ticks > 50) f.Close();
                    // The HashSet makes each form get answered only once, although later ticks
                    // still see it.
                    if (f == null || !done.Add(f)) return;
                    string button = "";
                    if (f.Text == "导出到Excel")
                    {
                        // Only a control whose exact type is ComboBox is taken, and the last such
                        // control is used as the file name box.
                        ComboBox name = f.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox));
                        seen.Add(name.Text);
                        if (path != null) name.Text = path;
                        button = path == null ? "Cancel" : "Save";
                    }
                    else seen.Add(f.Text);
                    f.BeginInvoke((Action)f.Controls.OfType<Button>().First(b => button == "" || b.Text == button).PerformClick);
                };
                t.Start();
                // Export runs on this thread. Its modal dialogs pump messages, which lets the
                // timer ticks fire while it waits.
                export();
            }
            return seen;
        }

        /// <summary>Each row of the sheet as its cells joined by "|".</summary>
        const string Ss = "urn:schemas-microsoft-com:office:spreadsheet";
        static string[] Sheet(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            // Rows and their Data cells are looked up in the SpreadsheetML namespace, and each
            // cell contributes its inner text.
            return doc.GetElementsByTagName("Row", Ss).Cast<XmlElement>().Select(r => string.Join("|", r.GetElementsByTagName("Data", Ss).Cast<XmlElement>().Select(d => d.InnerText))).ToArray();
        }

        static string TempDir()
        {
            // A fresh GUID-named folder keeps the empty-folder check free of files from other
            // runs.
            string dir = Path.Combine(Path.GetTempPath(), "zn-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ExportExcel_GridAndTreeWriteTheFileTheSaveDialogNames()
        {
            string dir = TempDir();
            GridView view = new GridView();
            GridControl grid = new GridControl { MainView = view };
            DevFunc.AddColumn(view, "名称", "Name", 80);
            DevFunc.AddColumn(view, "金额", "Amount", 80, true);
            grid.DataSource = Nodes(typeof(int));
            string file = Path.Combine(dir, "grid.xls");
            // The suggested name shows the title's sanitising: '/', ':' and '"' become '-', and
            // '<' and '>' become '(' and ')'.
            Assert.Equal(new[] { "销售-2024--Q1-(1)" }, Drive(file, () => DevFunc.ExportExcel(grid, "销售/2024:\"Q1\"<1>")));
            Assert.Equal("名称|金额", Sheet(file)[0]);
            // Row 3 is B, after the header, Root and A. Its amount is expected as -1 formatted
            // with "c" in the current culture.
            Assert.Equal("B|" + (-1m).ToString("c"), Sheet(file)[3]);

            file = Path.Combine(dir, "tree.xls");
            // Here '\\', '|' and '"' each become '-', so the title gives the suggested name shown.
            Assert.Equal(new[] { "树-a--b-" }, Drive(file, () => DevFunc.ExportExcel(Tree(Nodes(typeof(int))), "树\\a|\"b\"")));
            // Unlike the copied table, the exported tree rows follow tree order, with A1 under A
            // before B.
            Assert.Equal(new[] { "Amount|名称", "10|Root", "2.5|A", "0.5|A1", "-1|B", "7|Other" }, Sheet(file));
        }

        [Fact]
        public void ExportExcel_CancelWritesNothing_AnOpenFileGivesTheFailureMessage()
        {
            string dir = TempDir();
            TreeList tree = Tree(Nodes(typeof(int)));
            List<string> seen = Drive(null, () => DevFunc.ExportExcel2(tree, "t"));
            // Even on Cancel the dialog suggested a name: "t-", eight digits, a dash and six
            // digits.
            Assert.Matches(@"^t-\d{8}-\d{6}$", seen.Single());
            Assert.Empty(Directory.GetFiles(dir));

            string file = Path.Combine(dir, "open.xls");
            File.WriteAllText(file, "old");
            // FileShare.None holds an exclusive lock for the whole export, so writing the chosen
            // file fails and a message box appears.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                seen = Drive(file, () => DevFunc.ExportExcel(tree, "t"));
            Assert.Equal("出错啦", seen.Last());
        }
    }
}
