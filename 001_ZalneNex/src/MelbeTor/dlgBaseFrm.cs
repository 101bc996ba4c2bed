/*
 * A Form base class that, once AutoSenKey is true, turns Enter into Tab: KeyDown sends a Tab
 * keystroke so focus moves to the next control in tab order. The feature is off by default, and
 * the designer code wires KeyDown to that handler.
 */
using System.Windows.Forms;

namespace ZalneNex.MelbeTor
{
    /// <summary>
    /// dlg基础窗体，继承了此窗体的窗体，可在按下回车时自动使下一控件获取焦点
    /// </summary>
    public class dlgBaseFrm : Form
    {
        bool m_bAutoSenKey = false;

        /// <summary>
        /// 指示是否自动在按下Enter时,是否自动使下一控件获取焦点
        /// </summary>
        [System.ComponentModel.Description("指示是否自动在按下Enter时,是否自动使下一控件获取焦点")]
        [System.ComponentModel.Category("FormCtrl")]//放到哪一个类别
        public bool AutoSenKey
        {
            get { return m_bAutoSenKey; }
            set
            {
                // KeyPreview lets the form see key presses aimed at its child controls; it is
                // switched on even when false is assigned and is never switched back off.
                this.KeyPreview = true;
                m_bAutoSenKey = value;
            }
        }
        public dlgBaseFrm()
        {
            InitializeComponent();
        }

        private void dlgTabFrm_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_bAutoSenKey && Keys.Return == e.KeyCode)
            {
                // The key is not marked handled, so the focused control still receives the Enter
                // as well.
                SendKeys.Send("{TAB}");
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
            base.Dispose(disposing);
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
            // dlgBaseFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "dlgBaseFrm";
            this.Text = "dlgBaseFrm";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dlgTabFrm_KeyDown);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
