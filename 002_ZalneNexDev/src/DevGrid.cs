/*
 * Saves and restores a GridView's focused row and scroll position around a data reload, optionally
 * showing a wait dialog. BeginRefresh or BeginRefreshAsync stores the view, the focused row handle
 * and the top row index in static fields. EndRefresh or EndRefreshAsync reads them back, clears
 * the selection, clamps the values to the new row count and closes the wait dialog. Because this
 * state is static, only one refresh is tracked at a time, and a newer Begin call overwrites the
 * stored values. The SetFilterInfo overloads set or clear a column filter, either from a search
 * box or from a given filter string.
 */
using System;
using System.Reflection;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using System.Windows.Forms;



namespace ZalneNex.Dev
{
    /// <summary>
    /// Dev Grid操作类。
    /// 可提供刷新时获取/回复视图焦点、获取/回复视图滚动条位置。
    /// </summary>
    public class DevGrid
    {
        /// <summary>
        /// EndRefresh reads this to decide whether to close the wait dialog. Each two-argument
        /// BeginRefresh call overwrites it, so the one-argument overload reuses the last choice.
        /// </summary>
        public static bool m_bShowWaitWhenRefresh = true;

        /// <summary>
        /// 当前刷新的视图。
        /// </summary>
        public static GridView m_gridView;

        /// <summary>
        /// 刷新前视图的当前行位置。
        /// </summary>
        public static int m_nFocusRowHandle;

        /// <summary>
        /// 刷新前视图滚动条位置。
        /// </summary>
        public static int m_nTopRowIndex;

        /// <summary>
        /// Nearest Form above the grid, found by BeginRefresh; EndRefresh closes the wait dialog on
        /// it only when it is not null.
        /// </summary>
        protected static Form m_formParent;

        /// <summary>
        /// 开始刷新Dev表格控件。获取刷新前视图信息。
        /// </summary>
        /// <param name="gridView"></param>
        public static void BeginRefresh(GridView gridView)
        {
            BeginRefresh(gridView, m_bShowWaitWhenRefresh);
        }

        public static void BeginRefresh(GridView gridView, bool bShowWait)
        {
            m_bShowWaitWhenRefresh = bShowWait;

            //----- 显示等待界面
            if (m_bShowWaitWhenRefresh)
            {
                // Walks up the parent chain until it reaches a Form or null. If the grid sits in
                // no form, no wait dialog is shown and m_formParent becomes null.
                Control ctlParent = gridView.GridControl;
                while (ctlParent != null && !(ctlParent is Form))
                {
                    ctlParent = ctlParent.Parent;
                }

                m_formParent = ctlParent as Form;
                if (ctlParent is Form)
                {
                    DevFunc.WaitDialogShow(m_formParent);
                }
            }

            m_gridView = gridView;

            m_nFocusRowHandle = gridView.FocusedRowHandle;                      //  记录刷新前，视图当前焦点是第几行
            m_nTopRowIndex = gridView.TopRowIndex;                              //  记录刷新前，视图滚动条的当前位置
        }

        /// <summary>
        /// 结束刷新Dev表格。调整视图焦点及滚动条位置。
        /// </summary>
        /// <param name="gridView">刷新的视图。</param>
        /// <param name="nFocusedRowHandle">刷新前焦点</param>
        /// <param name="nTopRowIndex">刷新前滚动条位置</param>
        public static void EndRefresh(GridView gridView, int nFocusedRowHandle, int nTopRowIndex)
        {
            // Clearing every selected row first means the restored row ends up as the only
            // selection.
            int[] nSelectedRows = gridView.GetSelectedRows();
            foreach (int i in nSelectedRows)
            {
                gridView.UnselectRow(i);//取消选择行
            }

            //  以免视图滚动滚动条位置大于视图所有行的总数
            if (nTopRowIndex > nFocusedRowHandle)
            {
                // For example, a top index of 10 with a focused row of 7 gives a top index of 7,
                // so the focused row is never above the first visible row.
                nTopRowIndex = nFocusedRowHandle;
            }

            //刷新新OA项目库时出现焦点问题
            //当重新赋值相同时，焦点出现问题，导致刷新后经常会失去焦点
            if (nFocusedRowHandle >= gridView.RowCount)
            {
               // Clamps to the last row: a focused row of 12 in a view of 5 rows becomes 4.
               nFocusedRowHandle = gridView.RowCount - 1;
            }
            
            gridView.TopRowIndex = nTopRowIndex;                                //  恢复视图滚动条位置
            gridView.SelectRow(nFocusedRowHandle);
            gridView.FocusedRowHandle = nFocusedRowHandle;                      //  恢复视图当前焦点

            //----- 关闭等待界面
            if (m_bShowWaitWhenRefresh && m_formParent != null)
            {
                DevFunc.WaitDialogClose(m_formParent);
            }
        }

        /// <summary>
        /// 结束刷新Dev表格。调整视图焦点及滚动条位置。
        /// </summary>
        public static void EndRefresh()
        {
            EndRefresh(m_gridView, m_nFocusRowHandle, m_nTopRowIndex);
        }

        private static bool m_bIsInAsync = false;
        /// <summary>
        /// 开始异步刷新
        /// </summary>
        /// <param name="gridView">当前刷新表格</param>
        public static void BeginRefreshAsync(GridView gridView, ZalneNex.Utility.Action OnRefresh)
        {
            // While one async refresh is pending, further calls return at once, until
            // EndRefreshAsync clears the flag.
            if (m_bIsInAsync)
            {
                return;
            }
            m_bIsInAsync = true;
            m_gridView = gridView;

            m_nFocusRowHandle = gridView.FocusedRowHandle;
            m_nTopRowIndex = gridView.TopRowIndex;

            // Unlike BeginRefresh, this always shows the wait dialog; EndRefreshAsync closes it
            // with DevFunc.CloseWaitDialog.
            DevFunc.ShowWaitDialog(false, "请稍等...", "正在查询数据");

            // OnRefresh runs on a thread-pool thread; it must call EndRefreshAsync, on the UI
            // thread. If it throws instead, the error is logged and the refresh ended on the grid's
            // thread, so the wait dialog closes and later calls run.
            OnRefresh.BeginInvoke(delegate(IAsyncResult ar)
            {
                try
                {
                    OnRefresh.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    ZalneNex.PublicFunc.ShowLog(ex, MethodBase.GetCurrentMethod());
                    gridView.GridControl.BeginInvoke(new MethodInvoker(EndRefreshAsync));
                }
            }, null);
        }

        /// <summary>
        /// 完成异步刷新
        /// </summary>
        public static void EndRefreshAsync()
        {
            // Runs the same restore steps as EndRefresh, but on the static fields, which it
            // changes in place.
            int[] nSelectedRows = m_gridView.GetSelectedRows();
            foreach (int i in nSelectedRows)
            {
                m_gridView.UnselectRow(i);//取消选择行
            }

            if (m_nTopRowIndex > m_nFocusRowHandle)
            {
                m_nTopRowIndex = m_nFocusRowHandle;
            }

            //刷新新OA项目库时出现焦点问题
            //当重新赋值相同时，焦点出现问题，导致刷新后经常会失去焦点
            if (m_nFocusRowHandle >= m_gridView.RowCount)
            {
                m_nFocusRowHandle = m_gridView.RowCount - 1;
            }

            m_gridView.TopRowIndex = m_nTopRowIndex;                                
            m_gridView.SelectRow(m_nFocusRowHandle);
            m_gridView.FocusedRowHandle = m_nFocusRowHandle;                      

            DevFunc.CloseWaitDialog();

            // The flag is reset last, so a new BeginRefreshAsync is accepted only after the grid
            // has been restored.
            m_bIsInAsync = false;

        }

        /// <summary>
        /// Shorthand that always passes bReady as true.
        /// </summary>
        public static void SetFilterInfo(GridView view,TextEdit edit,string strColName, params string[] argFields)
        {
            SetFilterInfo(true, view, edit, strColName, argFields);
        }

        public static void SetFilterInfo(bool bReady, GridView view, TextEdit edit, string strColName, params string[] argFields)
        {
            // When bReady is false, the column's current filter stays as it is.
            if (!bReady)
            {
                return;
            }

            // The filter is attached to column strColName, while the condition itself tests the
            // argFields fields.
            GridColumn col = view.Columns.ColumnByFieldName(strColName);
            if (col == null)
            {
                return;
            }

            // A null edit, or one with a null EditValue or blank text, removes the column's
            // filter.
            if (edit == null)
            {
                col.ClearFilter();
                return;
            }

            string strText = edit.Text.Trim();
            if (edit.EditValue == null || string.IsNullOrEmpty(strText))
            {
                col.ClearFilter();
                return;
            }

            // Doubling quotes keeps the text inside the string literal. For example, fields "A"
            // and "B" with the text O'Neil give "A like '%O''Neil%' or B like '%O''Neil%' ".
            strText = strText.Replace("'", "''");
            string strFilter = string.Format("{0} like '%{1}%' ", argFields[0], strText);
            for (int i = 1; i < argFields.Length; i++)
            {
                strFilter += string.Format("or {0} like '%{1}%' ", argFields[i], strText);
            }
            col.FilterInfo = new ColumnFilterInfo(strFilter);
        }

        /// <summary>
        /// Applies a ready-made filter string; a null or empty string clears the filter instead.
        /// </summary>
        public static void SetFilterInfo(bool bReady, GridView view, string strColName,string strFilter)
        {
            if (!bReady)
            {
                return;
            }

            GridColumn col = view.Columns.ColumnByFieldName(strColName);
            if (col == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(strFilter))
            {
                col.ClearFilter();
                return;
            }

            col.FilterInfo = new ColumnFilterInfo(strFilter);
        }
    }
}
