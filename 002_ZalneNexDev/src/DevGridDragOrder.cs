/*
 * Lets users reorder a DevExpress grid view's rows by dragging, writing a new sequence into an
 * order column. A press on a data row stores hit information, and moving with the left button held
 * past the system drag rectangle starts a drag carrying the row handle and the grid. Drag-over and
 * drop accept only payloads from this same grid, and the drop renumbers the order column and then
 * raises the supplied callback.
 */
using System;
using System.Data;
using System.Drawing;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using System.Windows.Forms;

namespace ZalneNex.Dev {
    public class DevGridDragOrder {
        /// <summary>
        /// The constructor hooks the grid's mouse and drag events, so the instance keeps working
        /// even if the returned reference is discarded.
        /// </summary>
        public static DevGridDragOrder InitDrager(DevExpress.XtraGrid.GridControl grid, DevExpress.XtraGrid.Views.Grid.GridView view, string strOrderField, EventHandler OnOrderChanged) {
            DevGridDragOrder GridDrager = new DevGridDragOrder(grid
                , view
                , strOrderField
                , OnOrderChanged);
            return GridDrager;
        }
        private string m_strOrderField = "OrderNo";
        /// <summary>
        /// Called with the grid as sender after each completed reorder; may be null.
        /// </summary>
        public EventHandler m_OnOrderChanged;
        public DevGridDragOrder(DevExpress.XtraGrid.GridControl grid, DevExpress.XtraGrid.Views.Grid.GridView view, string strOrderField, EventHandler OnOrderChanged) {
            m_grid = grid;
            m_view = view;
            m_strOrderField = strOrderField;
            m_OnOrderChanged = OnOrderChanged;
            // Without AllowDrop the grid never raises DragOver or DragDrop.
            grid.AllowDrop = true;
            grid.DragDrop += new DragEventHandler(grid_DragDrop);
            grid.MouseMove += new MouseEventHandler(grid_MouseMove);
            grid.MouseDown += new MouseEventHandler(grid_MouseDown);
            grid.DragOver += new DragEventHandler(grid_DragOver);
        }
        GridHitInfo hitInfo;
        DevExpress.XtraGrid.GridControl m_grid;
        DevExpress.XtraGrid.Views.Grid.GridView m_view;
        void grid_MouseDown(object sender, MouseEventArgs e) {
            // A negative handle means the press missed a data row, and clearing hitInfo stops
            // MouseMove from starting a drag.
            hitInfo = m_view.CalcHitInfo(new Point(e.X, e.Y));
            if (hitInfo.RowHandle < 0)
                hitInfo = null;
        }
        void grid_MouseMove(object sender, MouseEventArgs e) {
            if (hitInfo == null)
                return;
            if (e.Button != MouseButtons.Left)
                return;
            // The drag starts only once the pointer leaves a DragSize rectangle centred on the
            // press point, so a click with slight jitter does not start one.
            Rectangle dragRect = new Rectangle(new Point(hitInfo.HitPoint.X - SystemInformation.DragSize.Width / 2,
            hitInfo.HitPoint.Y - SystemInformation.DragSize.Height / 2), SystemInformation.DragSize);

            if (!dragRect.Contains(new Point(e.X, e.Y)))
                if (hitInfo.InRow)
                    m_grid.DoDragDrop(new object[] { hitInfo.RowHandle, m_grid }, DragDropEffects.Move);
        }
        void grid_DragOver(object sender, DragEventArgs e) {
            // Drag coordinates are in screen space and need converting to client coordinates
            // before hit testing.
            GridHitInfo hi = m_view.CalcHitInfo(m_grid.PointToClient(new Point(e.X, e.Y)));
            int focusedRowHandle = GetDragObject(sender, e.Data);
            if (hi.InRow && focusedRowHandle >= 0 && focusedRowHandle != hi.RowHandle) {
                // Bit 8 of KeyState is the Ctrl key, which shows Copy instead of Move; the source
                // row or a spot outside rows shows None.
                if ((e.KeyState & 8) != 0)
                    e.Effect = DragDropEffects.Copy;
                else
                    e.Effect = DragDropEffects.Move;
            }
            else
                e.Effect = DragDropEffects.None;
        }

        void grid_DragDrop(object sender, DragEventArgs e) {
            // While any sort is set, a drop only clears the sort and reorders nothing, so a second
            // drag is needed.
            if (m_view.SortInfo.Count > 0) {
                m_view.SortInfo.Clear();
                return;
            }
            int FromRowHandle = GetDragObject(sender, e.Data);
            if (FromRowHandle < 0)
                return;
            GridHitInfo hi = m_view.CalcHitInfo(m_grid.PointToClient(new Point(e.X, e.Y)));

            if (hi.RowHandle < 0)
                return;
            if (hi.InRow) {
                object dr = m_view.GetRow(FromRowHandle);
                int ToRowHandle = hi.RowHandle;
                DataRow toDr = m_view.GetDataRow(ToRowHandle);
                m_view.BeginDataUpdate();
                // The dragged row takes the target handle as its order value, and the loops
                // renumber the other rows around it before EndDataUpdate refreshes the view.
                m_view.SetRowCellValue(FromRowHandle, m_strOrderField, ToRowHandle);
                int intCounter = 0;
                // Dragging row 1 onto row 3 of rows 0 to 4 gives rows 0, 2 and 3 the values 0, 1
                // and 2 and leaves row 4 at 4, so the dragged row, with 3, follows its target.
                if (ToRowHandle>FromRowHandle) {
                    for (int i = 0; i < m_view.RowCount; i++) {
                        if (i == FromRowHandle) {
                            //如果是选中项跳过
                            continue;
                        }
                        if (i <= ToRowHandle) {
                            m_view.SetRowCellValue(i, m_strOrderField, intCounter++);
                        }
                        else {
                            m_view.SetRowCellValue(i, m_strOrderField, i);
                        }
                    }
                }
                else {
                    // Dragging row 3 onto row 1 counts from 2, so row 1 gets 2, row 2 gets 3 and
                    // row 0 keeps 0, putting the dragged row, with 1, just before its target.
                    intCounter = ToRowHandle + 1;
                    for (int i = 0; i < m_view.RowCount; i++) {
                        if (i == FromRowHandle) {
                            //如果是选中项跳过
                            continue;
                        }
                        if (i >= ToRowHandle) {
                            m_view.SetRowCellValue(i, m_strOrderField, intCounter++);
                        }
                        else {
                            m_view.SetRowCellValue(i, m_strOrderField, i);
                        }
                    }
                }
                m_view.EndDataUpdate();
                m_view.SelectRow(ToRowHandle);
                m_view.FocusedRowHandle = ToRowHandle;
                if (m_OnOrderChanged!=null)
                    m_OnOrderChanged(m_grid, EventArgs.Empty);            
            }

        }
        /// <summary>
        /// Returns -2 when the data is not an object array or the row was not dragged from this
        /// grid, and -1 when the first element is not a row handle. Callers treat any negative
        /// value as "no drag from here".
        /// </summary>
        int GetDragObject(object sender, IDataObject data) {
            object[] objArray = data.GetData(typeof(object[])) as object[];
            if (objArray == null || !m_grid.Equals(objArray[1])) return -2;
            if (objArray[0] is int) return (int)objArray[0];
            return -1;
        }
    }
}
