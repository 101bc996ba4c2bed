/*
 * Shows real GridControl/GridView pairs on forms under Xvfb and checks the DevFunc, DevGridCell,
 * DevGrid, DevGridKeyFinder and DevGridDragOrder helpers. They are checked through what the view
 * exposes after painting, key presses and simulated drags. TestGrid calls the protected key and
 * drag handlers directly, and Host builds and shows the form. People makes predictable rows.
 * PaintColors subscribes after the helpers' handlers, so the colours it records are those the
 * helpers set. Row handles are view positions, so after sorting or filtering, values are read
 * through the view rather than by table index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;
using ZalneNex.Dev;
using ZalneNex.Dev.Utility;

namespace ZalneNexDev.Tests
{
    /// <summary>Grid helpers on a grid shown on a form under Xvfb; painting goes through DrawToBitmap.</summary>
    public class GridTests
    {
        /// <summary>Reaches the grid's protected key and drag handlers as the keyboard and mouse would.</summary>
        class TestGrid : GridControl
        {
            /// <summary>
            /// Raises the protected OnKeyDown as a key press would.
            /// </summary>
            public void Key(Keys k) { OnKeyDown(new KeyEventArgs(k)); }

            /// <summary>Drags row fromRow of source over (or drops it on) row toRow of this grid; -1 is the header.</summary>
            public DragDropEffects Drag(int fromRow, Control source, int toRow, bool drop, int keyState = 0)
            {
                // Assumes each row, and the header, is Font.Height + 6 px tall, with 3 px more to
                // land inside the row; with a Font.Height of 13 and toRow 2, y = 19 * 3 + 3 = 60,
                // and toRow -1 lands on the header.
                Point p = PointToScreen(new Point(80, (Font.Height + 6) * (toRow + 1) + 3));
                // The data carries the source row index and the source control, and keyState is
                // passed through unchanged.
                DragEventArgs e = new DragEventArgs(new DataObject(new object[] { fromRow, source }), keyState, p.X, p.Y, DragDropEffects.All, DragDropEffects.None);
                // With drop false only the effect is asked for, and nothing moves.
                if (drop) OnDragDrop(e); else OnDragOver(e);
                return e.Effect;
            }
        }

        static Form Host(DataTable t, out TestGrid grid, out GridView view)
        {
            grid = new TestGrid();
            view = new GridView();
            grid.MainView = view;
            grid.DataSource = t;
            Form f = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(20, 20), ClientSize = new Size(450, 250) };
            f.Controls.Add(grid);
            f.Show();
            // One DoEvents lets the grid create its handle and lay out before it is queried.
            Application.DoEvents();
            return f;
        }

        /// <summary>Rows "Ann0", "Bob1", "Ben2", "Cat3", "Bill4", "Dan5", ... with Code "c"+i, Amount i and OrderNo i.</summary>
        static DataTable People(int n)
        {
            string[] names = { "Ann", "Bob", "Ben", "Cat", "Bill", "Dan" };
            DataTable t = new DataTable();
            t.Columns.Add("Name");
            t.Columns.Add("Code");
            t.Columns.Add("Amount", typeof(decimal));
            t.Columns.Add("OrderNo", typeof(int));
            for (int i = 0; i < n; i++)
                t.Rows.Add(names[i % names.Length] + i, "c" + i, i, i);
            return t;
        }

        static void Paint(Control c)
        {
            // DrawToBitmap runs the paint path, which raises CustomDrawCell and
            // CustomDrawRowIndicator.
            using (Bitmap b = new Bitmap(c.Width, c.Height)) c.DrawToBitmap(b, new Rectangle(Point.Empty, c.Size));
        }

        /// <summary>Cell colours by "row:field", noted after the library's handlers have run.</summary>
        static Dictionary<string, Color> PaintColors(GridControl grid, GridView view)
        {
            Dictionary<string, Color> colors = new Dictionary<string, Color>();
            // Runs after the library's handler, so the ForeColor it set is recorded; an empty
            // colour means none was set.
            view.CustomDrawCell += (s, e) => colors[e.RowHandle + ":" + e.Column.FieldName] = e.Appearance.ForeColor;
            Paint(grid);
            return colors;
        }

        [Fact]
        public void Grid_CallerSetsUpColumnsNumbersAndNegativesThenSelectsARow()
        {
            DataTable t = new DataTable();
            t.Columns.Add("Name");
            t.Columns.Add("Amount", typeof(decimal));
            t.Rows.Add("Ann", 12.5m);
            t.Rows.Add("Bob", -3m);
            t.Rows.Add("Cat", 0m);
            t.Rows.Add("Dan", 4m);
            TestGrid grid;
            GridView view;
            // The grid is bound to null first so that columns and handlers are set up before data
            // is bound.
            using (Host(null, out grid, out view))
            {
                GridColumn name = DevFunc.AddColumn(view, "姓名", "Name", 80);
                // The two trues make a read-only money column with a currency sum: 12.5 - 3 + 0 +
                // 4 = 13.5.
                GridColumn amount = DevFunc.AddColumn(view, "金额", "Amount", 90, true, true);
                DevFunc.InitGrid(view, name);
                DevGridCell.InitCustomDrawCell(view, Color.Blue, "Amount");
                // SetDtFieldNull blanks zero amounts, so Cat's 0 becomes DBNull.
                DevFunc.SetDtFieldNull(t, "Amount");
                grid.DataSource = t;

                Assert.Equal(2, view.Columns.Count);
                Assert.Equal(string.Format("{0:c}", 13.5m), amount.SummaryText);
                Assert.Equal((-3m).ToString("c"), amount.DisplayFormat.GetDisplayText(-3m));
                Assert.True(name.OptionsColumn.AllowEdit);
                Assert.False(amount.OptionsColumn.AllowEdit);
                Assert.Equal(DBNull.Value, t.Rows[2]["Amount"]);

                // Focuses Bob, handle 1, and scrolls it to the top.
                DevFunc.SelectGridRow(view, "Name", "Bob");
                Dictionary<int, string> numbers = new Dictionary<int, string>();
                view.CustomDrawRowIndicator += (s, e) => numbers[e.RowHandle] = e.Info.DisplayText;
                Dictionary<string, Color> colors = PaintColors(grid, view);
                // The found row is scrolled to the top, so row 0 is not drawn.
                Assert.Equal(new[] { 1, 2, 3 }, numbers.Keys.OrderBy(k => k));
                // Indicators show handle + 1; the focused row's number has two leading spaces and
                // the others have four.
                Assert.Equal(new[] { "  2", "    3", "    4" }, new[] { numbers[1], numbers[2], numbers[3] });
                // Only Bob's -3 gets the given colour; the blank, positive and Name cells get
                // none.
                Assert.Equal(Color.Blue, colors["1:Amount"]);
                Assert.True(colors["3:Amount"].IsEmpty && colors["2:Amount"].IsEmpty && colors["1:Name"].IsEmpty);
                // GetCurrentDataRow returns the table row behind the focused handle.
                Assert.Same(t.Rows[1], DevFunc.GetCurrentDataRow(view));
                Assert.Equal(new[] { 1 }, view.GetSelectedRows());
            }
        }

        [Fact]
        public void InitGridAddColumnAndSelectGridRow_Rules()
        {
            TestGrid grid;
            GridView view;
            using (Host(People(20), out grid, out view))
            {
                // InitGrid without a column makes the view read-only and hides the filter panel.
                DevFunc.InitGrid(view);
                Assert.False(view.OptionsBehavior.Editable);
                Assert.Equal(DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never, view.OptionsView.ShowFilterPanelMode);
                // A given format or summary type replaces the money column's; None keeps it.
                GridColumn qty = DevFunc.AddColumn(view, "数量", "Amount", 60, true, false, FormatType.Numeric, "0.0", SummaryItemType.None, "");
                GridColumn total = DevFunc.AddColumn(view, "序号", "OrderNo", 60, false, false, FormatType.None, "", SummaryItemType.Sum, "合计{0}");
                Assert.Equal("2.0", qty.DisplayFormat.GetDisplayText(2m));
                Assert.Equal(string.Format("{0:c}", 190m), qty.SummaryText);
                Assert.Equal("合计190", total.SummaryText);

                // Every pair must match; the first row matching all is taken.
                DevFunc.SelectGridRow(view, "Name", "Bob7", "Code", "c7");
                Assert.Equal(7, view.FocusedRowHandle);
                // No row has both Bob7 and c1, so focus stays on 7.
                DevFunc.SelectGridRow(view, "Name", "Bob7", "Code", "c1");
                Assert.Equal(7, view.FocusedRowHandle);
                // On a sorted or filtered view too, the row that matches is the one selected.
                view.SortInfo.Add(view.Columns["Name"], System.ComponentModel.ListSortDirection.Descending);
                DevFunc.SelectGridRow(view, "Code", "c7");
                Assert.Equal("c7", view.GetRowCellValue(view.GetSelectedRows().Single(), "Code"));
                view.SortInfo.Clear();
                // Amount > 10 leaves only rows 11 to 19 visible, and c15 must be found among them.
                view.Columns["Amount"].FilterInfo = new ColumnFilterInfo("Amount > 10");
                DevFunc.SelectGridRow(view, "Code", "c15");
                Assert.Equal("c15", view.GetRowCellValue(view.FocusedRowHandle, "Code"));
                view.Columns["Amount"].ClearFilter();
                // By handle: only that row stays selected and the top row never goes below it.
                DevFunc.SelectGridRow(view, 3, 10);
                Assert.Equal(3, view.FocusedRowHandle);
                Assert.Equal(3, view.TopRowIndex);
                Assert.Equal(new[] { 3 }, view.GetSelectedRows());
                // A top of 12 keeps row 15 visible, so it is kept.
                DevFunc.SelectGridRow(view, 15, 12);
                Assert.Equal(12, view.TopRowIndex);

                // With a filter row shown, it gets no number.
                view.OptionsView.ShowAutoFilterRow = true;
                List<int> numbered = new List<int>();
                // Records only handles drawn with non-empty indicator text.
                view.CustomDrawRowIndicator += (s, e) => { if (e.Info.DisplayText != "") numbered.Add(e.RowHandle); };
                Paint(grid);
                Assert.DoesNotContain(GridControl.AutoFilterRowHandle, numbered);
                Assert.Contains(12, numbered);

                grid.DataSource = People(0);
                // With no rows, there is no current data row.
                Assert.Null(DevFunc.GetCurrentDataRow(view));
            }
        }

        [Fact]
        public void RedNegatives_SkipTinyTextAndNull_SetDtFieldNullBlanksZerosAndText()
        {
            DataTable t = new DataTable();
            t.Columns.Add("Diff");
            t.Columns.Add("Amount", typeof(decimal));
            t.Rows.Add("-2", -1m);
            // -0.00001 and -0.00004 are treated as zero, while -0.00005 in Amount is coloured, so
            // the cut-off lies between them.
            t.Rows.Add("-0.00001", -0.00004m);
            t.Rows.Add("x", -0.00005m);
            t.Rows.Add(null, null);
            TestGrid grid;
            GridView view;
            using (Host(t, out grid, out view))
            {
                // SetCellRedColor runs from the caller's own CustomDrawCell handler for the Diff
                // field.
                view.CustomDrawCell += (s, e) => DevFunc.SetCellRedColor(e, "Diff");
                DevGridCell.InitCustomDrawCell(view, Color.Green, "Amount");
                Dictionary<string, Color> colors = PaintColors(grid, view);
                Assert.Equal(Color.Red, colors["0:Diff"]);
                Assert.Equal(Color.Green, colors["0:Amount"]);
                Assert.True(colors["1:Diff"].IsEmpty && colors["1:Amount"].IsEmpty);
                Assert.True(colors["2:Diff"].IsEmpty && colors["3:Diff"].IsEmpty && colors["3:Amount"].IsEmpty);
                Assert.Equal(Color.Green, colors["2:Amount"]);
            }

            DataTable z = new DataTable();
            z.Columns.Add("A");
            z.Columns.Add("B");
            z.Rows.Add("0.00", "0");
            z.Rows.Add("abc", "2");
            z.Rows.Add("-1.5", null);
            // "0.00" and the non-numeric "abc" become DBNull while "-1.5" is kept; column B, which
            // was not named, keeps its "0".
            DevFunc.SetDtFieldNull(z, "A");
            Assert.Equal(new object[] { DBNull.Value, DBNull.Value, "-1.5" }, z.Rows.Cast<DataRow>().Select(r => r["A"]));
            Assert.Equal("0", z.Rows[0]["B"]);
        }

        [Fact]
        public void DevGrid_RefreshKeepsFocusAndTopRow_SetFilterInfoFilters()
        {
            TestGrid grid;
            GridView view;
            using (Form f = Host(People(20), out grid, out view))
            {
                DevFunc.SelectGridRow(view, 12, 8);
                // true shows a wait dialog for the refresh, and EndRefresh closes it.
                DevGrid.BeginRefresh(view, true);
                Assert.Single(Application.OpenForms.OfType<WaitDialogForm>());
                // The grid is rebound between Begin and End; EndRefresh restores focus 12, top row
                // 8 and the selection.
                grid.DataSource = People(20);
                DevGrid.EndRefresh();
                Assert.Equal(12, view.FocusedRowHandle);
                Assert.Equal(8, view.TopRowIndex);
                Assert.Equal(new[] { 12 }, view.GetSelectedRows());
                Assert.Empty(Application.OpenForms.OfType<WaitDialogForm>());

                TextEdit edit = new TextEdit { Text = "n1" };
                // Keeps rows whose Name or Code contains the edit's "n1".
                DevGrid.SetFilterInfo(view, edit, "Name", "Name", "Code");
                Assert.Equal(new[] { "Dan11", "Ann12", "Ben14", "Dan17", "Ann18" }, Names(view));
            }
        }

        [Fact]
        public void SetFilterInfo_Branches()
        {
            DataTable t = People(6);
            // The quote in this Code must survive into the filter expression.
            t.Rows[3]["Code"] = "o'b";
            TestGrid grid;
            GridView view;
            using (Host(t, out grid, out view))
            {
                // The text is trimmed, so " o'b " matches Cat3's Code.
                TextEdit edit = new TextEdit { Text = " o'b " };
                DevGrid.SetFilterInfo(view, edit, "Name", "Name", "Code");
                Assert.Equal(new[] { "Cat3" }, Names(view));
                edit.Text = "b";
                DevGrid.SetFilterInfo(false, view, edit, "Name", "Name", "Code");
                // Neither the false overload nor an unknown field changes the current filter.
                DevGrid.SetFilterInfo(view, edit, "NoSuch", "Name");
                Assert.Equal(new[] { "Cat3" }, Names(view));
                DevGrid.SetFilterInfo(view, edit, "Name", "Name", "Code");
                // "b" matches case-insensitively in Name (Bob1, Ben2, Bill4) or in Code (Cat3's
                // o'b).
                Assert.Equal(new[] { "Bob1", "Ben2", "Cat3", "Bill4" }, Names(view));
                edit.Text = "  ";
                // Whitespace-only text clears the filter.
                DevGrid.SetFilterInfo(view, edit, "Name", "Name");
                Assert.Equal(6, view.RowCount);

                // Applies a filter string given directly; a null edit then clears it.
                DevGrid.SetFilterInfo(true, view, "Code", "Code = 'c2'");
                Assert.Equal(new[] { "Ben2" }, Names(view));
                DevGrid.SetFilterInfo(view, null, "Code");
                Assert.Equal(6, view.RowCount);
            }
        }

        [Fact]
        public void DevGrid_RefreshBranches()
        {
            TestGrid grid;
            GridView view;
            using (Host(People(20), out grid, out view))
            {
                // A reload with fewer rows focuses the last one.
                DevFunc.SelectGridRow(view, 15, 11);
                DevGrid.BeginRefresh(view, false);
                grid.DataSource = People(5);
                DevGrid.EndRefresh();
                Assert.Equal(4, view.FocusedRowHandle);
                Assert.Equal(new[] { 4 }, view.GetSelectedRows());
                Assert.Empty(Application.OpenForms.OfType<WaitDialogForm>());
            }
            // A grid on no form gets no wait dialog, and the refresh still ends.
            GridView loose = new GridView { GridControl = new GridControl { DataSource = People(20) } };
            DevFunc.SelectGridRow(loose, 6, 6);
            DevGrid.BeginRefresh(loose, true);
            loose.GridControl.DataSource = People(20);
            DevGrid.EndRefresh();
            Assert.Equal(6, loose.FocusedRowHandle);
        }

        [Fact]
        public void DevGrid_AsyncRefreshThatThrowsEndsAndTheNextOneRuns()
        {
            TestGrid grid;
            GridView view;
            using (Host(People(5), out grid, out view))
            {
                bool ran = false;
                // The refresh action throws; pumping until the dialog is gone shows that the
                // refresh still ends.
                DevGrid.BeginRefreshAsync(view, () => { throw new InvalidOperationException("query failed"); });
                for (int i = 0; i < 400 && Application.OpenForms.OfType<WaitDialogForm>().Any(); i++) DevUi.Pump();
                Assert.Empty(Application.OpenForms.OfType<WaitDialogForm>());
                // The action ends the refresh itself through BeginInvoke on the grid's thread; ran
                // shows that the failed refresh did not block this one.
                DevGrid.BeginRefreshAsync(view, () => { ran = true; grid.BeginInvoke(new MethodInvoker(DevGrid.EndRefreshAsync)); });
                for (int i = 0; i < 400 && Application.OpenForms.OfType<WaitDialogForm>().Any(); i++) DevUi.Pump();
                Assert.True(ran);
            }
        }

        [Fact]
        public void KeyFinder_CyclesRowsStartingWithTheTypedLetter()
        {
            TestGrid grid;
            GridView view;
            // An empty cell (Dan5's) is skipped, not the end of the scan.
            DataTable t = People(12);
            t.Rows[5]["Name"] = DBNull.Value;
            using (Host(t, out grid, out view))
            {
                DevGridKeyFinder.InitInstance(view, "Name");
                List<int> rows = new List<int>();
                // B is pressed seven times, then C, Z, B and the digit 2.
                foreach (Keys k in new[] { Keys.B, Keys.B, Keys.B, Keys.B, Keys.B, Keys.B, Keys.B, Keys.C, Keys.Z, Keys.B, Keys.D2 })
                {
                    grid.Key(k);
                    rows.Add(view.FocusedRowHandle);
                }
                // B steps through Bob1, Ben2, Bill4, Bob7 (skipping the empty row 5), Ben8 and
                // Bill10, then wraps to 1; C goes to Cat3; Z has no match and stays on 3; a new B
                // restarts from the top at 1; 2 matches no name.
                Assert.Equal(new[] { 1, 2, 4, 7, 8, 10, 1, 3, 3, 1, 1 }, rows);
                // The selection follows the focused row.
                Assert.Equal(new[] { 1 }, view.GetSelectedRows());
            }
        }

        [Fact]
        public void DragOrder_RenumbersTheOrderFieldWhenARowIsDropped()
        {
            DataTable t = People(5);
            TestGrid grid;
            GridView view;
            using (Host(t, out grid, out view))
            {
                // The caller reloads its rows in the new order when told the order changed.
                int changed = 0;
                TestGrid g = grid;
                DevGridDragOrder.InitDrager(grid, view, "OrderNo", (s, e) =>
                {
                    changed++;
                    // The handler re-sorts by OrderNo and rebinds, so the view shows the new
                    // order.
                    g.DataSource = new DataView((DataTable)g.DataSource, "", "OrderNo", DataViewRowState.CurrentRows).ToTable();
                });
                // Dropping Bob1 (row 1) on row 3 gives Bob the number 3 and moves Ben and Cat up
                // to 1 and 2.
                grid.Drag(1, grid, 3, true);
                Assert.Equal(new[] { 0, 3, 1, 2, 4 }, t.Rows.Cast<DataRow>().Select(r => (int)r["OrderNo"]));
                Assert.Equal(new[] { "Ann0", "Ben2", "Cat3", "Bob1", "Bill4" }, Names(view));
                // Dropping the moved Bob, now row 3, back on row 1 restores the original order.
                grid.Drag(3, grid, 1, true);
                Assert.Equal(new[] { "Ann0", "Bob1", "Ben2", "Cat3", "Bill4" }, Names(view));
                Assert.Equal(2, changed);
            }
        }

        [Fact]
        public void DragOrder_Branches()
        {
            DataTable t = People(5);
            TestGrid grid;
            GridView view;
            using (Host(t, out grid, out view))
            {
                int changed = 0;
                DevGridDragOrder.InitDrager(grid, view, "OrderNo", (s, e) => changed++);
                // A drag over another row of the same grid gives Move, and keyState 8 gives Copy;
                // over its own row, the header or from another control it gives None.
                Assert.Equal(DragDropEffects.Move, grid.Drag(0, grid, 2, false));
                Assert.Equal(DragDropEffects.Copy, grid.Drag(0, grid, 2, false, 8));
                Assert.Equal(DragDropEffects.None, grid.Drag(2, grid, 2, false));
                Assert.Equal(DragDropEffects.None, grid.Drag(0, grid, -1, false));
                Assert.Equal(DragDropEffects.None, grid.Drag(0, new TestGrid(), 2, false));

                // Drops from another control, on the header or on a sorted view change no number.
                grid.Drag(0, new TestGrid(), 2, true);
                grid.Drag(0, grid, -1, true);
                view.SortInfo.Add(view.Columns["Name"], System.ComponentModel.ListSortDirection.Descending);
                // The drop on a sorted view clears the sort (SortInfo.Count is 0), yet no OrderNo
                // changes and no change is reported.
                grid.Drag(0, grid, 2, true);
                Assert.Equal(0, view.SortInfo.Count);
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }, t.Rows.Cast<DataRow>().Select(r => (int)r["OrderNo"]));
                Assert.Equal(0, changed);
            }
        }

        static string[] Names(GridView view)
        {
            // Reads the names in view order, so the result reflects sorting and filtering.
            return Enumerable.Range(0, view.RowCount).Select(i => (string)view.GetRowCellValue(i, "Name")).ToArray();
        }
    }
}
