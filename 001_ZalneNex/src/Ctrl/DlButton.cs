using System;
using System.Windows.Forms;

namespace ZalneNex.Ctrl
{
    /// <summary>
    /// 按钮：单击后把焦点交给指定控件
    /// </summary>
    public class DlButton : Button
    {
        Control m_ctlFocus;
        public Control CtrlFocus
        {
            set { m_ctlFocus = value; }
            get { return m_ctlFocus; }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (null != m_ctlFocus)
            {
                m_ctlFocus.Focus();
            }
        }
    }
}
