/*
 * Static helpers for DevExpress grids and tree lists in a WinForms program: printing, Excel
 * export, grid setup and column creation, row selection, input checks on editors, rounding, wait
 * dialogs and two localizers. Tree data reaches Excel in one of two ways. The control can export
 * itself, or GetTreeViewDataTable copies the visible columns into a DataTable that ExportExcel
 * then writes through the Jet OLE DB provider. InitGrid hooks GridView_CustomDrawRowIndicator to
 * draw row numbers, and the AddColumn overloads append columns in order. Shared state lives in
 * static fields: the operator name for print footers, the auto-select flag for editor errors, and
 * the per-form wait dialog dictionary with its timeout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Drawing.Printing;
using System.Globalization;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Localization;
using DevExpress.XtraExport;
using DevExpress.Data;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Columns;

namespace ZalneNex.Dev
{
    public class DevFunc
    {
        /// <summary>
        /// Shared by every caller; its value is printed after the label in the third footer slot of
        /// DevTreePrint, so it must be set before printing or the label appears with nothing after
        /// it.
        /// </summary>
        public static string BillOperator = "";
        /// <summary>
        /// Read by the four editor message helpers; when true, the offending editor's text is fully
        /// selected after it gets focus, so typing replaces it.
        /// </summary>
        public static bool EditErrorAutoSelect = true;
        /// <summary>
        /// Sets up a DevPrint with the title in header slot 1 and the date/time, page number and
        /// operator in footer slots 0 to 2. It then either opens a preview or prints straight away,
        /// landscape A4 with page editing off.
        /// </summary>
        public static void DevTreePrint(IPrintable tree, string strTitle, bool bPreview)
        {            
            DevPrint p = new DevPrint();
            p.PageHeaderName[1] = strTitle;
            p.PageFooterName[0] = DevPrint.CurrentDateTime;
            p.PageFooterName[1] = DevPrint.PageNoAndTotalPage;
            p.PageFooterName[2] = "制表人：" + BillOperator;
            p.DevPaperKind = PaperKind.A4;
            p.LandScape = true;
            p.EnableEditPage = false;
            if (bPreview)
                p.ShowDevPreview(tree);
            else
                p.Print(tree);
        }
        /// <summary>
        /// Unlike ExportExcel(TreeList, string), the title is not cleaned of file-name characters
        /// here. It serves both as the default file name and as the sheet name passed to the OLE DB
        /// export, which deletes any existing file first.
        /// </summary>
        public static void DevTreeExport(TreeList tree, string strTitle)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = "xls";
            dlg.FileName = strTitle;
            dlg.Filter = "Excel文件|*.xls";
            dlg.Title = "导出到Excel";


            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // A false result covers a file that could not be deleted, a failed connection and
                // any failure while creating or filling the sheet.
                if (!ExportExcel(dlg.FileName, strTitle, GetTreeViewDataTable(tree), true))
                {
                    MessageBox.Show("导出失败！", "出错啦", MessageBoxButtons.OK,
                         MessageBoxIcon.Error);
                }
            }
            // The dialog is disposed on both paths, whether the user cancelled or the export ran.
            dlg.Dispose();
        }
        /// <summary>
        /// Exports the grid's main view through an XLS export provider after the title is made
        /// usable as a default file name.
        /// </summary>
        public static void ExportExcel(GridControl grid, string strTitle)
        {
            // Each character Windows forbids in file names is replaced: / \ " : * ? | become '-',
            // and < > become ( ). For example "A/B:C" becomes "A-B-C".
            strTitle = strTitle.Replace('/', '-');
            strTitle = strTitle.Replace('\\', '-');
            strTitle = strTitle.Replace('"', '-');
            strTitle = strTitle.Replace(':', '-');
            strTitle = strTitle.Replace('*', '-');
            strTitle = strTitle.Replace('?', '-');
            strTitle = strTitle.Replace('<', '(');
            strTitle = strTitle.Replace('>', ')');
            strTitle = strTitle.Replace('|', '-');

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = "xls";
            dlg.FileName = strTitle;
            dlg.Filter = "Excel文件(*.xls)|*.xls";
            dlg.Title = "导出到Excel";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The provider is disposed even when ExportTo throws.
                    using (ExportXlsProvider prvExport = new ExportXlsProvider(dlg.FileName))
                    {
                        // The export link is created from MainView, so only that view is written,
                        // not any detail views.
                        DevExpress.XtraGrid.Export.BaseExportLink link = grid.MainView.CreateExportLink(prvExport);
                        link.ExportTo(true);
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged before the message box, so the log keeps the real
                    // cause while the user sees a hint about a file that is already open.
                    ZalneNex.PublicFunc.ShowLog(e, MethodBase.GetCurrentMethod());
                    MessageBox.Show("导出文件失败,请确认文件是否已经被打开?", "出错啦", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                }
            }
            dlg.Dispose();
        }
        /// <summary>
        /// Same as ExportExcel(GridControl, string) but with the current time appended. A title "X"
        /// becomes "X-" followed by yyyyMMdd-HHmmss, so default names differ once the second
        /// changes.
        /// </summary>
        public static void ExportExcel2(GridControl grid, string strTitle)
        {
            strTitle = string.Format("{0}-{1}", strTitle, DateTime.Now.ToString("yyyyMMdd-HHmmss"));
            ExportExcel(grid,strTitle);
        }
        /// <summary>
        /// Same title cleaning and dialog as the grid overload, but the tree writes itself with
        /// ExportToXls instead of going through GetTreeViewDataTable.
        /// </summary>
        public static void ExportExcel(TreeList tree, string strTitle)
        {
            strTitle = strTitle.Replace('/', '-');
            strTitle = strTitle.Replace('\\', '-');
            strTitle = strTitle.Replace('"', '-');
            strTitle = strTitle.Replace(':', '-');
            strTitle = strTitle.Replace('*', '-');
            strTitle = strTitle.Replace('?', '-');
            strTitle = strTitle.Replace('<', '(');
            strTitle = strTitle.Replace('>', ')');
            strTitle = strTitle.Replace('|', '-');

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = "xls";
            dlg.FileName = strTitle;
            dlg.Filter = "Excel文件(*.xls)|*.xls";
            dlg.Title = "导出到Excel";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    tree.ExportToXls(dlg.FileName);
                }
                catch (Exception e)
                {
                    ZalneNex.PublicFunc.ShowLog(e, MethodBase.GetCurrentMethod());
                    MessageBox.Show("导出文件失败,请确认文件是否已经被打开?", "出错啦", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            dlg.Dispose();
        }
        /// <summary>
        /// Appends the current time in yyyyMMdd-HHmmss form to the title, then defers to
        /// ExportExcel(TreeList, string).
        /// </summary>
        public static void ExportExcel2(TreeList tree, string strTitle)
        {
            strTitle = string.Format("{0}-{1}", strTitle, DateTime.Now.ToString("yyyyMMdd-HHmmss"));
            ExportExcel(tree, strTitle);
        }
        /// <summary>
        /// 设置负数为红色显示
        /// </summary>
        /// <param name="e"></param>
        /// <param name="strFieldNames"></param>
        public static void SetCellRedColor(DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e, params string[] strFieldNames)
        {
            // Meant to be called from a RowCellCustomDraw handler; only cells whose column field
            // name is in the list are checked, and null or DBNull cells keep their colour.
            foreach (string s in strFieldNames)
            {
                if (e.Column.FieldName == s)
                {
                    if (DevFunc.IsNull(e.CellValue))
                        continue;
                    string s1 = e.CellValue.ToString();
                    decimal x = 0;
                    // A value that fails to parse leaves x at 0, so non-numeric text is never
                    // coloured.
                    decimal.TryParse(s1, out x);
                    // Rounding to four decimals and parsing again means tiny negatives such as
                    // -0.00004 come back equal to zero and stay uncoloured, while -0.0001 is still
                    // below zero and turns red.
                    s1 = x.ToString("0.0000");
                    decimal.TryParse(s1, out x);
                    if (x < 0)
                        e.Appearance.ForeColor = Color.Red;
                }
            }
        }
        /// <summary>
        /// 将表格中为0的字段显示为空
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="fields"></param>
        public static void SetDtFieldNull(DataTable dt, params string[] fields)
        {
            // The field names must exist in dt, or the indexer throws. double.TryParse sets dd to
            // 0 on failure, so a non-numeric value is cleared along with real zeros.
            double dd = 0;
            foreach (DataRow dr in dt.Rows)
            {
                foreach (string strField in fields)
                {
                    if (dr[strField] != null && dr[strField] != DBNull.Value)
                    {
                        double.TryParse(dr[strField].ToString(), out dd);
                        // Both 0 and "0.00" parse to zero and become DBNull, which the grid shows
                        // as an empty cell.
                        if (dd == 0)
                            dr[strField] = DBNull.Value;
                    }
                }
            }
        }
        /// <summary>
        /// 将TreeList中可见列的数据保存在DataTable中
        /// </summary>
        /// <param name="theTree"></param>
        /// <returns></returns>
        public static DataTable GetTreeViewDataTable(TreeList theTree)
        {
            //创建一个空的表格
            DataTable dtReturn = new DataTable();

            //将要导出的列保存在序列表中
            DataTable dt = new DataTable();
            // The tree's DataSource must be a DataTable. Going through DefaultView.ToTable copies
            // the rows as the view's current filter and sort present them.
            DataTable dtData = (theTree.DataSource as DataTable).DefaultView.ToTable();
            dt.Columns.Add("列名", typeof(string));
            dt.Columns.Add("序号", typeof(int));
            // The helper table sorts by visible index, so the columns are added below in on-screen
            // order, not in the tree's Columns order.
            dt.DefaultView.Sort = "序号 ASC";

            foreach (TreeListColumn col in theTree.Columns)
            {
                // Hidden columns have a negative VisibleIndex and are left out of the export.
                if (col.VisibleIndex >= 0)
                {
                    dt.Rows.Add(new object[] { col.FieldName, col.VisibleIndex });
                }
            }
            {

                // ToTable applies the sort set above. For example, columns A (visible index 2) and
                // B (visible index 0) come out as B then A.
                DataTable dtOrder = dt.DefaultView.ToTable();
                foreach (DataRow dr in dtOrder.Rows)
                {
                    // Each column keeps the tree column's type and caption. ExportExcel later uses
                    // the caption, not the field name, as the Excel header.
                    DataColumn c = dtReturn.Columns.Add(dr["列名"].ToString(), theTree.Columns[dr["列名"].ToString()].ColumnType);
                    c.Caption = theTree.Columns[dr["列名"].ToString()].Caption;
                }
                // MissingSchemaAction.Ignore copies only the columns added above, so fields of the
                // source that are hidden or not shown in the tree are dropped.
                dtReturn.Merge(dtData, true, MissingSchemaAction.Ignore);
                return dtReturn;
            }
        }

        /// <summary>
        /// 将DataTable导出为Excel表格
        /// </summary>
        /// <param name="strPath">Excel文件保存的路径</param>
        /// <param name="strSheetName">要在Excel文件中创建的表格的名字</param>
        /// <param name="dt">要导出的表格</param>
        /// <param name="bDelExist">如果已存在这个文件是否删除</param>
        /// <returns></returns>
        public static bool ExportExcel(string strPath, string strSheetName, DataTable dt, bool bDelExist)
        {
            // When the file exists and bDelExist is false, it is kept and the connection below
            // opens it as it is.
            if (File.Exists(strPath))
            {
                if (bDelExist)
                {
                    try
                    {
                        File.Delete(strPath);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            // Jet 4.0 with Excel 8.0 writes the older .xls format. The sheet is created by SQL on
            // this connection.
            OleDbConnection olePProvider = new OleDbConnection(
                "Provider=Microsoft.Jet.OLEDB.4.0" +
                ";Data Source=" + strPath +
                ";Extended Properties=Excel 8.0;");
            try
            {
                olePProvider.Open();
            }
            catch (Exception)
            {
                return false;
            }

            // All inserts share one transaction, so a failure on any row rolls back the whole
            // sheet.
            OleDbTransaction olePTrans = olePProvider.BeginTransaction();

            string strFieldNames = "";

            //Create Table 生成Excel文件中的表头
            // Sheet and column names are bracketed, so spaces and punctuation in them stay part of
            // the name.
            string strCreateTable = "Create Table [" + strSheetName + "] (";
            foreach (DataColumn col in dt.Columns)
            {
                // Every column becomes varchar(200) named by its caption, so all values reach
                // Excel as text.
                strCreateTable += "[" + col.Caption + "] varchar(200),";
                strFieldNames += "[" + col.Caption + "],";
            }
            strCreateTable = strCreateTable.TrimEnd(',');
            // strFieldNames keeps the same column order as dt.Columns, which matches the order of
            // each row's ItemArray used for the values below.
            strFieldNames = strFieldNames.TrimEnd(',');
            strCreateTable += ")";

            OleDbCommand oleCmd = olePProvider.CreateCommand();
            oleCmd.Transaction = olePTrans;
            oleCmd.CommandText = strCreateTable;

            try
            {
                oleCmd.ExecuteNonQuery();

                //生成表中的数据
                foreach (DataRow dr in dt.Rows)
                {
                    strCreateTable = "INSERT INTO [" + strSheetName + "] (" + strFieldNames + ") VALUES (";
                    // The command object is reused for every row, so the parameters of the
                    // previous row are cleared first.
                    oleCmd.Parameters.Clear();
                    foreach (object o in dr.ItemArray)
                    {
                        strCreateTable += "?,";
                        // OleDb binds ? placeholders by position, so the names p0, p1… only need
                        // to be distinct. DBNull.ToString() is empty, so null cells are written as
                        // empty strings.
                        oleCmd.Parameters.AddWithValue("p" + oleCmd.Parameters.Count, o.ToString());
                    }
                    strCreateTable = strCreateTable.TrimEnd(',');
                    strCreateTable += ")";
                    oleCmd.CommandText = strCreateTable;
                    oleCmd.ExecuteNonQuery();
                }
                // Commit is reached only after every row has been inserted.
                olePTrans.Commit();
            }
            catch (Exception)
            {
                // On any error during create or insert, the work is rolled back and the connection
                // closed before returning false.
                olePTrans.Rollback();
                olePProvider.Close();
                return false;
            }

            olePProvider.Close();

            return true;
        }
        /// <summary>
        /// 选中GridView中的行，并设定FocusRow为该行
        /// </summary>
        /// <param name="gridView">要操作的GridView</param>
        /// <param name="args">检索条件，第一个参数是查询的列名，第二个参数是查询的值，依次类推</param>
        public static void SelectGridRow(GridView gridView, params string[] args)
        {
            // The grid's DataSource must be a DataTable; the row's position in dt.Rows is turned
            // into the view's row handle.
            DataTable dt = gridView.GridControl.DataSource as DataTable;
            // i counts positions in dt.Rows and is turned into a row handle with GetRowHandle, so
            // it follows data order, not the grid's sorted display order.
            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                bool bFound = true;
                // args is read in name/value pairs; a row matches only if every pair matches by
                // string comparison, e.g. ("Code","A1","Type","2").
                for (int j = 0; j < args.Length; j += 2)
                {
                    if (dr[args[j]].ToString() != args[j + 1])
                    {
                        bFound = false;
                    }
                }
                if (bFound)
                {
                    // Only the first matching row is selected. The same handle is passed as the
                    // top row index, so the row is scrolled to the top. If nothing matches, the
                    // selection is left unchanged.
                    SelectGridRow(gridView, gridView.GetRowHandle(i), gridView.GetRowHandle(i));
                    return;
                }
                i++;
            }
        }
        /// <summary>
        /// 选中GridView中的行，并设定FocusRow为该行
        /// </summary>
        /// <param name="gridView">要操作的GridView</param>
        /// <param name="nFocusedRowHandle">需要Focus的行index,第几行</param>
        /// <param name="nTopRowIndex">需要显示在第一行的是第几行</param>
        public static void SelectGridRow(GridView gridView, int nFocusedRowHandle, int nTopRowIndex)
        {
            // Every current selection is cleared first, so only the target row ends up selected.
            int[] nRows = gridView.GetSelectedRows();

            foreach (int i in nRows)
                gridView.UnselectRow(i);
            gridView.SelectRow(nFocusedRowHandle);
            gridView.FocusedRowHandle = nFocusedRowHandle;
            // A top index past the focused row would hide it, so it is clamped. Focused 5 and top
            // 8 gives top 5, while top 3 stays 3.
            if (nTopRowIndex > nFocusedRowHandle)
                nTopRowIndex = nFocusedRowHandle;
            gridView.TopRowIndex = nTopRowIndex;
        }

        /// <summary>
        /// 添加自增加行号
        /// </summary>
        public static void GridView_CustomDrawRowIndicator(Object sender, RowIndicatorCustomDrawEventArgs e)
        {
            // Row numbers are the row handle plus one, drawn as text in the indicator. The auto
            // filter row gets no number.
            GridView view = sender as GridView;

            int nLength = 5;

            if (e.Info.IsRowIndicator)
            {
                if (e.RowHandle == GridControl.AutoFilterRowHandle)
                    return;

                string s = (e.RowHandle + 1).ToString();
                if (view.FocusedRowHandle == e.RowHandle)
                {
                    // The focused row is padded to 3 characters and the others to 5. Handle 6
                    // shows "  7" when focused and "    7" otherwise; numbers already longer than
                    // that are not padded.
                    s = s.PadLeft(nLength - 2);
                }
                else
                {
                    s = s.PadLeft(nLength);
                }
                e.Info.DisplayText = s;
            }
        }
        /// <summary>
        /// Grid皮肤美化及界面、行为等初始设置，会重置PrintSetting
        /// </summary>
        /// <param name="gridView">要初始化的GridView</param>
        /// <param name="colEditable">不重置的字符列</param>
        public static void InitGrid(GridView gridView, params GridColumn[] colEditable)
        {
            // Filtering, the auto filter row and the filter panel are all turned off in this
            // overload.
            InitGrid(gridView, false, false, false, colEditable);
        }
        /// <summary>
        /// Grid初始设置，会重置PrintSetting
        /// </summary>
        /// <param name="gridView">要初始化的GridView</param>
        /// <param name="bAlowFilter">允许高级筛选</param>
        /// <param name="bShowAutoFilterRow">显示单行筛选</param>
        /// <param name="bShowFilterPanel">显示筛选面板里的筛选器</param>
        /// <param name="colEditable">不重置的字符列</param>
        public static void InitGrid(GridView gridView, bool bAlowFilter, bool bShowAutoFilterRow, bool bShowFilterPanel, params GridColumn[] colEditable)
        {
            //格内编辑等初始设置，美观
            gridView.OptionsBehavior.AutoPopulateColumns = false;
            // Columns keep their set widths instead of being squeezed into the view's width;
            // AutoPopulateColumns off means columns come only from code such as AddColumn.
            gridView.OptionsView.ColumnAutoWidth = false;
            gridView.OptionsView.ShowGroupPanel = false;

            //最右边多几个像素，Indicator为50
            gridView.IndicatorWidth = 50;
            gridView.OptionsSelection.EnableAppearanceFocusedCell = false;

            //滤波器
            gridView.OptionsCustomization.AllowFilter = bAlowFilter;
            gridView.OptionsView.ShowAutoFilterRow = bShowAutoFilterRow;
            // Passing true leaves the view's existing filter panel mode as it is instead of
            // setting it to always show.
            if (bShowFilterPanel == false)
                gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;

            //每行之间换色
            gridView.OptionsView.EnableAppearanceEvenRow = true;
            gridView.OptionsView.EnableAppearanceOddRow = true;

            //行indicator使用自定义的函数画出行号
            gridView.CustomDrawRowIndicator += new RowIndicatorCustomDrawEventHandler(GridView_CustomDrawRowIndicator);

            //打印设置
            gridView.OptionsPrint.AutoWidth = false;  //按列打印

            //指定可编辑列
            if (colEditable.Length == 0)
            {
                // With no editable columns listed, the whole view is made read-only.
                gridView.OptionsBehavior.Editable = false;
            }
            else
            {
                // The columns must already exist: all current columns are locked, then only those
                // listed are unlocked. Columns added after this call keep their default edit
                // setting.
                foreach (GridColumn c in gridView.Columns)
                {
                    c.OptionsColumn.AllowEdit = false;
                }
                foreach (GridColumn c in colEditable)
                {
                    c.OptionsColumn.AllowEdit = true;
                }
            }
        }
        /// <summary>
        /// 初始化网格为蓝色皮肤
        /// </summary>
        /// <param name="gridView"></param>
        public static void InitGridBlueSkin(GridView gridView)
        {
            //外观
            gridView.GridControl.LookAndFeel.UseDefaultLookAndFeel = false;
            // UseDefaultLookAndFeel is turned off first; without it the control follows the
            // program-wide look and feel and this skin name is not used.
            gridView.GridControl.LookAndFeel.SkinName = "Blue";  //设置表头的样式，Office ，Office2003,
        }
        /// <summary>
        /// 初始化网格为蓝色皮肤, 会重置PrintSetting\
        /// 这个会启用isIndicator,因此标题行与其他行有错开
        /// 会争夺已有的indicator,因此不建议使用
        /// </summary>
        /// <param name="gridView"></param>
        public static void InitGridWithBlueSkin(GridView gridView)
        {
            // Uses the parameterless InitGrid, so filtering is off and every column is read-only
            // before the skin is applied.
            InitGrid(gridView);
            InitGridBlueSkin(gridView);
        }
        /// <summary>
        /// 新增一列
        /// </summary>
        /// <param name="gridView">列所在的GridView</param>
        /// <param name="HeadText">未知</param>
        /// <param name="PropertyName">列名</param>
        /// <param name="width">列宽</param>
        /// <param name="bMoneyColumn">该列数值是否要算合计数</param>
        /// <param name="bBold">列中数据是否使用黑体字</param>
        /// <returns></returns>
        public static GridColumn AddColumn(GridView gridView, String HeadText, String PropertyName, int width, bool bMoneyColumn, bool bBold)
        {
            GridColumn col1 = new GridColumn();
            col1.Caption = HeadText;
            col1.FieldName = PropertyName;
            col1.Visible = true;
            col1.Width = width;
            // VisibleIndex is taken from the column count before Add, so the new column goes last.
            // A view with 3 columns gives the new one VisibleIndex 3.
            col1.VisibleIndex = gridView.Columns.Count;

            // A money column turns on the footer, right-aligns cell and header, formats with the
            // current culture's currency ("c") and sums the column in the footer.
            if (bMoneyColumn)  //建立货币列
            {
                //显示合计数
                gridView.OptionsView.ShowFooter = true;

                //对其格式设置

                col1.AppearanceCell.Options.UseTextOptions = true;
                col1.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
                col1.AppearanceHeader.Options.UseTextOptions = true;
                col1.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Far;

                col1.DisplayFormat.FormatType = FormatType.Numeric;
                col1.DisplayFormat.FormatString = "c";
                col1.SummaryItem.DisplayFormat = "{0:c}";
                col1.SummaryItem.SummaryType = SummaryItemType.Sum;  
            }
            if (bBold)
            {
                // Bold text uses Tahoma 9 pt; UseFont must be set or the appearance font is
                // ignored.
                col1.AppearanceCell.Font = new Font("Tahoma", 9f, FontStyle.Bold);
                col1.AppearanceCell.Options.UseFont = true;
            }
            gridView.Columns.Add(col1);
            return col1;
        }
        /// <summary>
        /// 新增一列,并设置列显示格式
        /// </summary>
        /// <param name="gridView">列所在的GridView</param>
        /// <param name="HeadText">未知</param>
        /// <param name="PropertyName">列名</param>
        /// <param name="width">列宽</param>
        /// <param name="bMoneyColumn">该列数值是否要算合计数,并采用货币格式化</param>
        /// <param name="bBold">列中数据是否使用黑体字</param>
        /// <param name="formatType">显示格式</param>
        /// <param name="strFormatString">显示格式字符串</param>
        /// <param name="sumItemType">合计类型</param>
        /// <param name="strSummaryFormatString">合计显示格式</param>
        /// <returns></returns>
        public static GridColumn AddColumn(GridView gridView, String HeadText, String PropertyName, int width, 
            bool bMoneyColumn, bool bBold, FormatType formatType, string strFormatString, SummaryItemType sumItemType, string strSummaryFormatString)
        {
            // Same steps as the six-argument AddColumn, followed by an optional custom display
            // format and summary.
            GridColumn col1 = new GridColumn();
            col1.Caption = HeadText;
            col1.FieldName = PropertyName;
            col1.Visible = true;
            col1.Width = width;
            col1.VisibleIndex = gridView.Columns.Count;

            if (bMoneyColumn)  //建立货币列
            {
                //显示合计数
                gridView.OptionsView.ShowFooter = true;

                //对其格式设置

                col1.AppearanceCell.Options.UseTextOptions = true;
                col1.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
                col1.AppearanceHeader.Options.UseTextOptions = true;
                col1.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Far;

                col1.DisplayFormat.FormatType = FormatType.Numeric;
                col1.DisplayFormat.FormatString = "c";
                col1.SummaryItem.DisplayFormat = "{0:c}";
                col1.SummaryItem.SummaryType = SummaryItemType.Sum;
            }
            if (bBold)
            {
                col1.AppearanceCell.Font = new Font("Tahoma", 9f, FontStyle.Bold);
                col1.AppearanceCell.Options.UseFont = true;
            }
            // This runs after the money settings, so a format other than None replaces the
            // currency format even on a money column.
            if (formatType != FormatType.None)
            {
                col1.DisplayFormat.FormatType = formatType;
                col1.DisplayFormat.FormatString = strFormatString;
            }
            // Likewise, a summary type other than None replaces the Sum summary and its display
            // format.
            if (sumItemType != SummaryItemType.None)
            {
                col1.SummaryItem.DisplayFormat = strSummaryFormatString;
                col1.SummaryItem.SummaryType = sumItemType;  
            }
            gridView.Columns.Add(col1);
            return col1;
        }
        /// <summary>
        /// 新增一列
        /// </summary>
        /// <param name="gridView">列所在的GridView</param>
        /// <param name="HeadText">未知</param>
        /// <param name="PropertyName">列名</param>
        /// <param name="width">列宽</param>
        /// <param name="bMoneyColumn">该列数值是否要算合计数</param>
        /// <returns></returns>
        public static GridColumn AddColumn(GridView gridView, String HeadText, String PropertyName, int width, bool bMoneyColumn)
        {
            // Same as the full overload with bold text off.
            return AddColumn(gridView, HeadText, PropertyName, width, bMoneyColumn, false);
        }
        /// <summary>
        /// 新增一列
        /// </summary>
        /// <param name="gridView">列所在的GridView</param>
        /// <param name="HeadText">未知</param>
        /// <param name="PropertyName">列名</param>
        /// <param name="width">列宽</param>
        /// <returns></returns>
        public static GridColumn AddColumn(GridView gridView, String HeadText, String PropertyName, int width)
        {
            // A plain column: no money formatting, no footer sum, normal font.
            return AddColumn(gridView, HeadText, PropertyName, width, false, false);
        }

        /// <summary>
        /// GridView获取当前行的DataRow
        /// </summary>
        public static DataRow GetCurrentDataRow(GridView gridView)
        {
            // Returns null only when the handle equals int.MinValue. Every other handle, including
            // negative ones, is passed on to GetDataRow.
            if (gridView.FocusedRowHandle <= int.MinValue) 
                return null;
            return gridView.GetDataRow(gridView.FocusedRowHandle);
        }
     
        /// <summary>
        /// 设置以时间显示该列
        /// </summary>
        /// <param name="col"></param>
        /// <param name="bDate"></param>
        /// <param name="bTime"></param>
        public static void SetColumnDateTime(GridColumn col, bool bDate, bool bTime)
        {
            // Custom format type so the pattern string from GetDateTimePatten is applied as
            // written.
            col.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            col.DisplayFormat.FormatString = GetDateTimePatten(bDate, bTime);
        }
        /// <summary>
        /// 得到日期时间格式字符串
        /// </summary>
        /// <param name="bDate">是否含日期</param>
        /// <param name="bTime">是否含时间</param>
        /// <returns></returns>
        public static string GetDateTimePatten(bool bDate, bool bTime)
        {
            // Date and time give FullDateTimePattern, date only gives LongDatePattern, and
            // anything else, including neither flag, gives LongTimePattern.
            DateTimeFormatInfo d = GetDateTimePatten();
            if (bDate)
            {
                if (bTime)
                    return d.FullDateTimePattern;
            }
            if (bDate)
                return d.LongDatePattern;
            return d.LongTimePattern;

        }
        /// <summary>
        /// 得到当前的日期时间格式
        /// </summary>
        /// <returns></returns>
        public static DateTimeFormatInfo GetDateTimePatten()
        {
           // Follows the current thread culture, so the patterns change with the user's regional
           // settings.
           return CultureInfo.CurrentCulture.DateTimeFormat; 
        }
    

        /// <summary>
        /// TextEdit判空并提示
        /// </summary>
        /// <param name="edit">要判断的TextEdit</param>
        /// <param name="strMsg">为空时弹出的提示，未定义文字显示表决语言</param>
        /// <returns>是否为空的判断</returns>
        public static bool TextEditMsgEmpty(TextEdit edit, string strMsg)
        {
            // Whitespace-only text counts as empty because it is trimmed first. True means empty
            // and the user has already been told, so the caller can stop.
            if (string.IsNullOrEmpty(edit.Text.Trim()))
            {
                PublicFunc.MsgError(strMsg);
                edit.Focus();
                if (EditErrorAutoSelect)
                {
                    edit.SelectAll();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// TextEdit内容错误提示
        /// </summary>
        /// <param name="edit">要TextEdit</param>
        /// <param name="strMsg">错误时弹出的提示，未定义文字显示表决语言</param>
        public static void TextEditMsgError(TextEdit edit, string strMsg)
        {
            // Shows the message, then focuses the editor so the user can correct it directly.
            PublicFunc.MsgError(strMsg);
            edit.Focus();
            if (EditErrorAutoSelect)  //设置了编辑错误后全选
            {
                edit.SelectAll();
            }
        }
        /// <summary>
        /// GridLookUpEdit选择值判空并提示
        /// </summary>
        /// <param name="edit">要判断的GridLookUpEdit</param>
        /// <param name="strMsg">为空时弹出的提示，未定义文字显示表决语言</param>
        /// <returns>是否为空的判断</returns>
        public static bool GridLookUpEditMsgEmpty(GridLookUpEdit edit, string strMsg)
        {
            // Only a null EditValue counts as empty; DBNull or an empty string passes as a chosen
            // value.
            if ( edit.EditValue == null)
            {
                PublicFunc.MsgError(strMsg);
                edit.Focus();
                if (EditErrorAutoSelect)
                {
                    edit.SelectAll();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// GridLookUpEdit内容错误提示
        /// </summary>
        /// <param name="edit">要GridLookUpEdit</param>
        /// <param name="strMsg">错误时弹出的提示，未定义文字显示表决语言</param>
        public static void GridLookUpEditMsgError(GridLookUpEdit edit, string strMsg)
        {
            // Same flow as TextEditMsgError for a lookup editor.
            PublicFunc.MsgError(strMsg);
            edit.Focus();
            if (EditErrorAutoSelect)  //设置了编辑错误后全选
            {
                edit.SelectAll();
            }
        }

        /// <summary>
        /// 设置CalcEdit颜色
        /// </summary>
        /// <param name="calcEdit">需要设置的控件</param>
        /// <param name="color">期望的颜色</param>
        public static void SetCalcEditColor(CalcEdit calcEdit, System.Drawing.Color color)
        {
            // Besides the colour, the font is forced to Tahoma 9 pt bold.
            calcEdit.ForeColor = color;
            calcEdit.Properties.Appearance.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            calcEdit.Properties.Appearance.Options.UseFont = true;
        }
        /// <summary>
        /// 对小数点后2位进行四舍五入
        /// </summary>
        /// <param name="edit">需要操作的CalcEdit</param>
        /// <returns>该控件是否未发生变动</returns>
        public static bool Round(CalcEdit edit)
        {
            // Rounds to two decimals; see the overload below for the return value.
            return Round(edit, 2);
        }
        /// <summary>
        /// 对小数点后nDecimals位进行四舍五入
        /// </summary>
        /// <param name="edit">需要操作的CalcEdit</param>
        /// <param name="nDecimals">小数后保留几位</param>
        /// <returns>该CalcEdit是否未发生改变</returns>
        public static bool Round(CalcEdit edit, int nDecimals)
        {
           // Rounds half away from zero: 1.005 becomes 1.01 and 2.5 with 0 decimals becomes 3.
           // When the value changes it is written back and false is returned; true means it was
           // already rounded.
           decimal d = Math.Round(edit.Value, nDecimals, MidpointRounding.AwayFromZero);
           if (d != edit.Value)
           {
               edit.Value = d;
               return false;
           }
           return true;
        }

        /// <summary>
        /// Treats both a null reference and a database null as missing.
        /// </summary>
        public static bool IsNull(object o)
        {
            return (o == null || o == DBNull.Value);
        }

        /// <summary>
        /// Holds one wait dialog per form; each dialog's Tag holds its creation time, which
        /// WaitDialogShow uses to close ones that are too old.
        /// </summary>
        protected static Dictionary<Object, WaitDialogForm> m_dictWaitDialog=new Dictionary<object,WaitDialogForm>();
        public static string m_strWaitDialog_Title = "加载数据中，请稍等";
        public static string m_strWaitDialog_Title_En = "Querying...";
        public static string m_strWaitDialog_Caption = "Loading Data. Please Wait.";
        /// <summary>
        /// Age in seconds after which WaitDialogShow closes a form's dialog on its next call, for
        /// any form.
        /// </summary>
        public static int WAIT_DIALOG_TIMEOUT=30;
        public static void WaitDialogShow(Form form, params string[] strArgs)
        {
            List<Object> lstKeys = new List<object>();
            // Stale keys are first collected into a list, because WaitDialogClose removes entries
            // and removing while enumerating the dictionary would throw.
            foreach (KeyValuePair<Object, WaitDialogForm> pair in m_dictWaitDialog)
            {
                DateTime dtCreated = ((DateTime)pair.Value.Tag);
                if (DateTime.Now.Subtract(dtCreated).TotalSeconds > WAIT_DIALOG_TIMEOUT)
                {
                    lstKeys.Add(pair.Key);
                }
            }
            for (int i = 0; i < lstKeys.Count; i++)
            {
                WaitDialogClose(lstKeys[i] as Form);
            }

            // A form that still has a dialog gets no second one, and its creation time is not
            // renewed.
            if (m_dictWaitDialog.ContainsKey(form))
                return;

            // The title depends on PublicFunc.m_bIsEnglish, while the default caption is always
            // the same. strArgs[0] replaces the title and strArgs[1] the caption.
            string strTitle = PublicFunc.m_bIsEnglish ? m_strWaitDialog_Title_En : m_strWaitDialog_Title;
            string strCaption = m_strWaitDialog_Caption;
            if (strArgs.Length > 0)
            {
                if (strArgs.Length > 0)
                    strTitle = strArgs[0];
                if (strArgs.Length > 1)
                    strCaption = strArgs[1];
            }
            Form parent = null;
            WaitDialogForm dlgWait = new WaitDialogForm(strCaption, strTitle, new Size(260, 50), parent);
            dlgWait.Tag = DateTime.Now;
            // The form shows a wait cursor until WaitDialogClose sets it back to the arrow.
            form.Cursor = Cursors.WaitCursor;
            m_dictWaitDialog.Add(form, dlgWait);
        }
        /// <summary>
        /// Does nothing for a form without a dialog. Otherwise it closes the dialog, sets the
        /// cursor to the arrow and forgets the form.
        /// </summary>
        public static void WaitDialogClose(Form form)
        {
            if (m_dictWaitDialog.ContainsKey(form))
            {
                m_dictWaitDialog[form].Close();
                form.Cursor = Cursors.Arrow;
                m_dictWaitDialog.Remove(form);
            }
        }
        /// <summary>
        /// A single slot separate from the per-form dictionary; each ShowWaitDialog call replaces
        /// it, so CloseWaitDialog closes only the most recent one.
        /// </summary>
        private static DevExpress.Utils.WaitDialogForm dlgWait = null;
        public static WaitDialogForm ShowWaitDialog(bool bModel, string strCaption, string strTitle)
        {
            dlgWait = new DevExpress.Utils.WaitDialogForm(strCaption, strTitle);
            // Visible is cleared before showing, because Form.ShowDialog throws on a form that is
            // already visible.
            dlgWait.Visible = false;
            // In modal mode the call blocks until the dialog is closed, so the caller gets the
            // return value only afterwards.
            if (bModel)
                dlgWait.ShowDialog();
            else
                dlgWait.Show();
            return dlgWait;
        }
        
        public static WaitDialogForm ShowWaitDialog(bool bModel)
        {
            // Uses fixed Chinese caption and title texts.
            return ShowWaitDialog(bModel, "请稍等...", "正在查询数据");
        }
        /// <summary>
        /// /关闭DevExpress的等待对话框
        /// </summary>
        public static void CloseWaitDialog()
        {
            if (dlgWait != null)
                dlgWait.Close();
        }

        /// <summary>
        /// Preview localizer that maps numeric preview ids to Chinese text. The mapping follows the
        /// numeric values of the library's PreviewStringId enum.
        /// </summary>
        public class SlcCnPrint : PreviewLocalizer
        {
            public override string GetLocalizedString(PreviewStringId id)
            {
                switch (id)
                {
                    case (PreviewStringId)1: return "取消";
                    case (PreviewStringId)2: return "确定";
                    case (PreviewStringId)3: return "帮助";
                    case (PreviewStringId)4: return "应用";
                    case (PreviewStringId)6: return "预览";
                    case (PreviewStringId)8: return "定制";
                    case (PreviewStringId)10: return "打印";
                    case (PreviewStringId)12: return "快速打印";
                    case (PreviewStringId)14: return "页面调整";
                    case (PreviewStringId)16: return "放大镜";
                    case (PreviewStringId)18: return "放大";
                    case (PreviewStringId)20: return "缩小";
                    case (PreviewStringId)22: return "缩放";
                    case (PreviewStringId)24: return "搜索";
                    case (PreviewStringId)26: return "第一页";
                    case (PreviewStringId)28: return "上一页";
                    case (PreviewStringId)30: return "下一页";
                    case (PreviewStringId)32: return "最后一页";
                    case (PreviewStringId)34: return "显示多页";
                    case (PreviewStringId)36: return "背景";
                    case (PreviewStringId)38: return "关闭预览";
                    case (PreviewStringId)40: return "页眉和页脚";
                    case (PreviewStringId)42: return "抓取工具";
                    case (PreviewStringId)44: return "输出文档...";
                    case (PreviewStringId)46: return "通过电子邮件发送...";
                    case (PreviewStringId)48: return "文档结构图";
                    case (PreviewStringId)51: return "水印";

                    case (PreviewStringId)56: return "PDF文件";
                    case (PreviewStringId)57: return "页面布局";
                    case (PreviewStringId)59: return "文本文件";
                    case (PreviewStringId)60: return "图象文件";
                    case (PreviewStringId)62: return "CSV文件";
                    case (PreviewStringId)64: return "MHT文件";
                    case (PreviewStringId)66: return "Excel文件";
                    case (PreviewStringId)69: return "RTF文件";
                    case (PreviewStringId)71: return "HTML文件";
                    case (PreviewStringId)73: return "BMP比特图格式";
                    case (PreviewStringId)75: return "GIF图形交换格式";
                    case (PreviewStringId)77: return "JPEG可交换文件格式";
                    case (PreviewStringId)79: return "PNG流式网络图形格式";
                    case (PreviewStringId)81: return "TIFF标签图像文件格式";
                    case (PreviewStringId)83: return "EMF 增强的视窗图元元件";
                    case (PreviewStringId)85: return "WMF 视窗图元文件";
                    case (PreviewStringId)86: return "全部页码";
                    case (PreviewStringId)87: return "当前页码";
                    case (PreviewStringId)89: return "缩放比例";
                    case (PreviewStringId)90: return "空";
                    case (PreviewStringId)92: return "第{0}页/共{1}页";

                    case (PreviewStringId)108: return "页面";
                    case (PreviewStringId)109: return "该文档不包含任何页。";
                    case (PreviewStringId)110: return "建立文档...";
                    case (PreviewStringId)111: return "网络打印机无法使用。";
                    case (PreviewStringId)112: return "没有安装打印机。";
                    case (PreviewStringId)113: return "打印机的名字是无效的。请检查打印机的设置。";
                    case (PreviewStringId)115: return "当前打印机不支持所选择页面大小。一定要继续吗？";
                    case (PreviewStringId)116: return "警告！";
                    case (PreviewStringId)117: return "一个或多个页边距被设置到也可打印的页面范围之外，是否要继续？";
                    case (PreviewStringId)118: return "这不是有效的页面范围";
                    case (PreviewStringId)119: return "字体大小不能设置为0或者负数。";
                    case (PreviewStringId)120: return "尚不支持该字体";

                    case (PreviewStringId)145: return "英寸";
                    case (PreviewStringId)146: return "毫米";
                    case (PreviewStringId)147: return "上页边距";
                    case (PreviewStringId)148: return "下页边距";
                    case (PreviewStringId)149: return "左页边距";
                    case (PreviewStringId)150: return "右页边距";

                    case (PreviewStringId)179: return "页面";
                    case (PreviewStringId)180: return "选择图片";
                    case (PreviewStringId)181: return "拉伸";
                    case (PreviewStringId)182: return "裁剪";
                    case (PreviewStringId)183: return "缩放";
                    case (PreviewStringId)184: return "尽快";
                    case (PreviewStringId)185: return "机密";
                    case (PreviewStringId)186: return "复制";
                    case (PreviewStringId)187: return "不复制";
                    case (PreviewStringId)188: return "草图";
                    case (PreviewStringId)189: return "评价";
                    case (PreviewStringId)190: return "创新";
                    case (PreviewStringId)191: return "个人";
                    case (PreviewStringId)192: return "示例";
                    case (PreviewStringId)193: return "最高机密";
                    case (PreviewStringId)194: return "紧迫";
                    case (PreviewStringId)195: return "水平的";
                    case (PreviewStringId)196: return "垂直的";
                    case (PreviewStringId)197: return "后向倾斜";
                    case (PreviewStringId)198: return "前向倾斜";
                    case (PreviewStringId)199: return "底部";
                    case (PreviewStringId)200: return "中间";
                    case (PreviewStringId)201: return "上部";
                    case (PreviewStringId)202: return "左";
                    case (PreviewStringId)203: return "居中";
                    case (PreviewStringId)204: return "右";
                    case (PreviewStringId)205: return "前方";
                    case (PreviewStringId)206: return "后方";
                    case (PreviewStringId)207: return "全部";
                    case (PreviewStringId)208: return "页面";

                    case (PreviewStringId)210: return "存储为";
                    case (PreviewStringId)211: return "PDF文档";
                    case (PreviewStringId)212: return "HTML文档";
                    case (PreviewStringId)213: return "MHT文档";
                    case (PreviewStringId)214: return "多文本文档";
                    case (PreviewStringId)215: return "Excel文档";
                    case (PreviewStringId)217: return "CSV文档";
                    case (PreviewStringId)218: return "文本文档";

                    case (PreviewStringId)221: return "文件";
                    case (PreviewStringId)222: return "视图";
                    case (PreviewStringId)223: return "背景...";
                    case (PreviewStringId)224: return "页面调整";
                    case (PreviewStringId)225: return "打印...";
                    case (PreviewStringId)226: return "打印";
                    case (PreviewStringId)227: return "输出到";
                    case (PreviewStringId)228: return "以...格式发送";
                    case (PreviewStringId)229: return "退出";
                    case (PreviewStringId)230: return "工具条";
                    case (PreviewStringId)231: return "状态条";
                    case (PreviewStringId)232: return "继续";
                    case (PreviewStringId)233: return "朝向";
                    case (PreviewStringId)234: return "颜色...";
                    case (PreviewStringId)235: return "水印...";
                    case (PreviewStringId)236: return "页面宽度";
                    case (PreviewStringId)237: return "文本宽度";

                    case (PreviewStringId)246: return "来自";

                    // Unmapped ids are written to the console and fall back to the library's own
                    // text.
                    default:
                        Console.WriteLine(id);
                        return base.GetLocalizedString(id);
                }
            }
        }

        /// <summary>
        /// Grid localizer that replaces only one id and passes the rest to the base class.
        /// </summary>
        public class DlCnXtraGrid : GridLocalizer
        {
            public override string GetLocalizedString(GridStringId id)
            {
                switch (id)
                {
                    case (GridStringId)51: return "选择图片";
                    default:
                        // As in the preview localizer, unmapped ids are written to the console
                        // before the default text is used.
                        Console.WriteLine(id);
                        return base.GetLocalizedString(id);
                }
            }
        }
    }

}
