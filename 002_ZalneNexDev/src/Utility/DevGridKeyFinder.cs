/*
 * Lets a user move through a DevExpress grid by typing a letter. Each press of the same letter
 * selects the next row whose value in the chosen column starts with that letter, and after the
 * last match it wraps back to the first. The finder attaches itself to the view's KeyDown event
 * and keeps the last key and the last selected row between presses. It resets that position when a
 * different key arrives.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using ZalneNex.Data;

namespace ZalneNex.Dev.Utility
{
    /// <summary>
    /// Dev网格键盘查找器 : 输入大写字母查找，同一个字母连续输入指向不同的行，网格统一排序的列为所查列
    /// 核心功能在键盘输入事件里面处理
    /// </summary>
    public class DevGridKeyFinder
    {
        public static DevGridKeyFinder InitInstance(GridView gridView, string strFieldName)
        {
            return new DevGridKeyFinder(gridView, strFieldName);
        }
        public DevGridKeyFinder(GridView gridView, string strFieldName)
        {
            m_gridView = gridView;
            m_strFieldName = strFieldName;
            m_gridView.KeyDown += new KeyEventHandler(m_gridView_KeyDown);
        }
        protected void m_gridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)
            {
                int nMatchFirstIndex = -1;
                // A different key restarts the search from the top, and this reset happens even if
                // the new key then matches nothing.
                if (e.KeyData != m_keyLastInput)
                    m_nLastSelIndex = -1;
                int nLastSelIndex = m_nLastSelIndex;
                // The KeyData text is used, so a letter pressed with modifiers does not compare as
                // the plain letter, and StartsWith here is case-sensitive.
                string strKey = e.KeyData.ToString();
                DataTable table = m_gridView.GridControl.DataSource as DataTable;
                if (table == null)
                    return;
                for (int nRow = 0; nRow < table.Rows.Count; nRow++)
                {
                    // Row handles are assumed to follow table order. A null or non-string cell
                    // is skipped.
                    string strValue = m_gridView.GetRowCellValue(nRow, m_strFieldName) as string;
                    if (strValue == null)
                        continue;
                    if (strValue.StartsWith(strKey))
                    {
                        if (nMatchFirstIndex == -1)
                            nMatchFirstIndex = nRow;
                        // Example: with rows Apple, Bob and Ant, pressing A selects row 0 and
                        // pressing it again selects row 2. A third press finds no match above row
                        // 2, so the index is unchanged and the check below wraps to row 0.
                        if (nRow > m_nLastSelIndex)
                        {
                            m_nLastSelIndex = nRow;
                            break;
                        }
                    }
                }
                if (nMatchFirstIndex >= 0)
                {
                    if (nLastSelIndex == m_nLastSelIndex) // 若没有找到更大的匹配行，则回到最上
                        m_nLastSelIndex = nMatchFirstIndex;
                    DevFunc.SelectGridRow(m_gridView, m_nLastSelIndex, m_nLastSelIndex - 3);
                    m_keyLastInput = e.KeyData;
                }
            }
        }
        protected Keys m_keyLastInput;
        protected GridView m_gridView;
        protected string m_strFieldName;
        protected int m_nLastSelIndex = -1;
    }
}
