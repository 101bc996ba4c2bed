/*
 * A TextBox that tints its background while it has focus, moves focus to a chosen control when
 * Enter is typed, and offers checks that warn in a message box. InitializeComponent, called from
 * the constructor, wires the Enter, Leave and KeyPress events to the handlers below. Enter and
 * Leave swap BackColor between the two colour fields, and KeyPress reads CtrlNext. Each Msg* and
 * Invalid* check returns true when the text is rejected and false when it is accepted.
 */
using System;
using System.Windows.Forms;
using System.Drawing;//颜色类


namespace ZalneNex.Ctrl
{
    /// <summary>
    /// 获得焦点时自动改变背景颜色，离开时恢复；按下回车时可跳转到指定的下一控件
    /// </summary>
    public class ElmeRo : TextBox
    {
        /// <summary>
        /// Background shown while the box has focus; m_clrLeave is applied by the constructor and
        /// on Leave.
        /// </summary>
        Color m_clrEnter = Color.FromArgb(220, 220, 255);
        Color m_clrLeave = System.Drawing.Color.FromArgb(255, 255, 255);
        
        /// <summary>
        /// Target of the Enter key; while it is null, KeyPress does nothing.
        /// </summary>
        Control m_ctlNext;
        public Control CtrlNext
        {
            set { m_ctlNext = value; }
            get{return m_ctlNext;}
        }
        
        //显示消息框提醒
        public bool MsgEmpty(string strError)
        {
            // Trim makes whitespace-only text count as empty, so "   " shows the message,
            // refocuses the box and returns true.
            if (string.IsNullOrEmpty(this.Text.Trim()))
            {
                MessageBox.Show(strError, "提醒", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.Focus();
                return true;
            }
            return false;
        }

        //显示消息框提醒
        public void MsgInform(string strMsg)
        {
            MessageBox.Show(strMsg, "提醒", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            this.Focus();
            this.SelectAll();
        }

        public bool MsgInvalidDouble(string strMsg)
        {
            double d;
            // TryParse uses the current culture; "abc" fails, so the message is shown, the text is
            // selected for retyping and true is returned.
            if (double.TryParse(this.Text.Trim(), out d))
            {
                return false;
            }
            MessageBox.Show(strMsg,"提醒",MessageBoxButtons.OK,MessageBoxIcon.Hand);
            this.Focus();
            this.SelectAll();
            return true;
        }
        public bool InvalidDouble()
        { 
             double d;
            if (double.TryParse(this.Text.Trim(), out d))
            {
                return false;
            }
            return true;
        }

        public bool MsgInvalidInt(string strMsg)
        {
            int d;
            // "12.0" and "3000000000" (above Int32.MaxValue) both fail to parse, so they are
            // rejected just like "abc".
            if (Int32.TryParse(this.Text.Trim(), out d))
            {
                return false;
            }
            MessageBox.Show(strMsg, "提醒", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            this.Focus();
            this.SelectAll();
            return true;
        }
        public bool InvalidInt()
        {
            int d;
            if (!int.TryParse(this.Text.Trim(), out d))
            {
                return true;
            }
            return false;
        }
        public ElmeRo()
        {
            InitializeComponent();
            // Starts in the unfocused colour; the Enter handler switches it once the box gains
            // focus.
            this.BackColor = m_clrLeave;
        }

        private void MyTextBox_MouseEnter(object sender, EventArgs e)
        {
        }

        private void MyTextBox_MouseLeave(object sender, EventArgs e)
        {
            if (this.Focused)
            {
            }
        }


        private void MyTextBox_Enter(object sender, EventArgs e)
        {
            this.BackColor = m_clrEnter;
        }

        private void MyTextBox_Leave(object sender, EventArgs e)
        { 
            this.BackColor = m_clrLeave;
        }

        /// <summary>
        /// 处理按下enter时，使光标，跳转到 另一个控件上
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ElmeRo_KeyPress(object sender, KeyPressEventArgs e)
        {
            // '\r' is the character KeyPress reports for Enter. Controls that are neither TextBox
            // nor Button are ignored, and the keystroke is not marked handled.
            if (null != m_ctlNext && '\r' == e.KeyChar)
            {
                if (m_ctlNext is TextBox)
                {
                    //如果下一控件，是textbox,那么要全选
                    m_ctlNext.Focus();
                    (m_ctlNext as TextBox).SelectAll(); 
                }
                else if (m_ctlNext is Button)
                { 
                    // A Button is not focused directly: Tab moves focus to the next control in tab
                    // order and Enter is then sent to whatever has focus, so this reaches
                    // m_ctlNext only when that button follows the box in tab order.
                    SendKeys.Send("{TAB}");
                    SendKeys.Send("{ENTER}");
                }
            }
        }




        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ElmeRo
            // 
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Enter += new System.EventHandler(this.MyTextBox_Enter);
            this.MouseLeave += new System.EventHandler(this.MyTextBox_MouseLeave);
            this.Leave += new System.EventHandler(this.MyTextBox_Leave);
            this.MouseEnter += new System.EventHandler(this.MyTextBox_MouseEnter);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ElmeRo_KeyPress);
            this.ResumeLayout(false);

        }
        #endregion


        #endregion
    }
}
