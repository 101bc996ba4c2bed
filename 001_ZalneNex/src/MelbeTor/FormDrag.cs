/*
 * Lets a user drag a form by pressing the left mouse button on its client area and moving the
 * mouse. AddForm builds an instance that subscribes to the form's MouseDown and MouseMove events,
 * and the form's event delegates keep that instance alive. MouseDown stores the grab point, and
 * each left-button MouseMove places the form so that point stays under the cursor.
 */
using System.Windows.Forms;
using System.ComponentModel;//属性
using System.Drawing;//控件维度

namespace ZalneNex.MelbeTor
{
    /// <summary>
    /// 用于实现窗体移动选项类
    /// </summary>
    public class FormDrag
    {

        private FormDrag(Form form,Point ptOffset)
        {
            m_form=form;
            m_form.MouseDown += new MouseEventHandler(m_form_MouseDown);
            m_form.MouseMove += new MouseEventHandler(m_form_MouseMove);
            m_ptOffset = ptOffset;
        }
        public static void AddForm(Form form, Point ptOffset)
        {
            new FormDrag(form, ptOffset);
        }

        private Form m_form;

        private Point mousePoint;
        private Point m_ptOffset;
        private void m_form_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (FormBorderStyle.None == m_form.FormBorderStyle)
                {
                    // Borderless example: a grab at (30,10) with no offset and the cursor at
                    // screen (500,300) gives Left 470 and Top 290.
                    m_form.Top = Control.MousePosition.Y - mousePoint.Y;
                    m_form.Left = Control.MousePosition.X - mousePoint.X;
                }
                else
                {
                    // With a border, client coordinates start below the caption and inside the
                    // frame, so those sizes are subtracted too.
                    m_form.Top = Control.MousePosition.Y - mousePoint.Y - SystemInformation.FrameBorderSize.Height - SystemInformation.CaptionHeight;
                    m_form.Left = Control.MousePosition.X - mousePoint.X - SystemInformation.FrameBorderSize.Width;
                }
            }
        }

        private void m_form_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                mousePoint.X = e.X + m_ptOffset.X;
                mousePoint.Y = e.Y + m_ptOffset.Y;
            }
        }
    }
}
