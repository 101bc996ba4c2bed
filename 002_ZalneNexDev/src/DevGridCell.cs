/*
 * Colours a cell's text when it holds a negative number and its column is one of the chosen
 * fields. The constructor subscribes the instance to the view's CustomDrawCell event, so the
 * view's handler list keeps it alive. The static SetCellRedColor does the actual test and can also
 * be called from other draw handlers.
 */
using System.Drawing;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using ZalneNex.Utility;

namespace ZalneNex.Dev
{
    public class DevGridCell
    {
        /// <summary>
        /// 初始化单元格绘制器，将值小于0的其值字体颜色置为指定颜色
        /// </summary>
        /// <param name="view"></param>
        /// <param name="color"></param>
        /// <param name="fields"></param>
        public static DevGridCell  InitCustomDrawCell(GridView view, Color color, params string[] fields)
        {
            return new DevGridCell(view, color, fields);
        }

        //实例化时定义的字体变色的列
        private string[] m_strFieldNames;
        //定义的颜色
        private Color m_DrawColor = Color.Red;

        /// <summary>
        /// 自定义方法，将fields中列值小于0的变为指定颜色
        /// </summary>
        /// <param name="view"></param>
        /// <param name="color"></param>
        /// <param name="fields"></param>
        public DevGridCell(GridView view, Color color, params string[] fields)
        {
            // The default Red field value is always replaced by the colour passed in.
            m_DrawColor = color;
            m_strFieldNames = fields;
            view.CustomDrawCell += new RowCellCustomDrawEventHandler(view_CustomDrawCell);
        }

        /// <summary>
        /// 自定义字体画刷
        /// 特定字段，值小于0的以指定颜色显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void view_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            SetCellRedColor(e, m_DrawColor, m_strFieldNames);
        }

        public static void SetCellRedColor(RowCellCustomDrawEventArgs e, Color color, params string[] strFieldNames)
        {
            //判断如果e.RowHandle<0，可以排除分组行
            //由于表格分组时不需要各种验证所以需要忽略它.  
            if (e.RowHandle < 0) return;

            foreach (string strFieldName in strFieldNames)
            {
                //判断绘制的列  
                if (e.Column.FieldName == strFieldName && !DevFunc.IsNull(e.CellValue))
                {
                    //将e.CellValue转换为string类型，判断值是否小于0  
                    string s = e.CellValue.ToString();
                    //smin小于0执行if  
                    decimal smin = 0;
                    // TryParse sets smin to 0 when the text is not a number, so such cells are
                    // never coloured.
                    if (decimal.TryParse(s, out smin)) 
                    {
                        // The value is rounded to 4 places before the sign test, so if
                        // DlMath.Round rounds normally, a value like -0.00001 becomes 0 and keeps
                        // its default colour.
                        smin = DlMath.Round(smin, 4);
                    }
                    if (smin < 0)
                    {
                        //绘制e.DisplayText值时，将它的颜色改为指定颜色
                        e.Appearance.ForeColor = color;
                    }
                }
            }
        }
    }
}
