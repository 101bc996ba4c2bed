/*
 * Turns an existing ButtonEdit into a clearable field. The private constructor, reached only
 * through InitButton, sets up the first button, the tooltips and the null text, and hooks the
 * control's events. Pressing a button or double-clicking sets EditValue to null, which shows the
 * null text and raises the caller's value-changed handler.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;

namespace ZalneNex.Dev
{
    public class DevButtonEditFinder
    {
        ButtonEdit m_button;

        public static DevButtonEditFinder InitButton(ButtonEdit button, string strToolTip, string strClearTip,
            string strNullText, EventHandler eValueChanged)
        {
            return new DevButtonEditFinder(button, strToolTip, strClearTip, strNullText, eValueChanged);
        }

        private DevButtonEditFinder(ButtonEdit button, string strToolTip, string strClearTip,
            string strNullText, EventHandler eValueChanged)
        {
            m_button = button;
            // Set the button settings.
            this.m_button.Properties.Buttons[0].Kind = ButtonPredefines.Right;
            // eValueChanged must not be null, because its Invoke is bound to the event right here.
            this.m_button.EditValueChanged += eValueChanged.Invoke;
            this.m_button.DoubleClick += m_button_DoubleClick;
            this.m_button.ButtonClick += m_button_ButtonClick;
            this.m_button.ToolTip = strToolTip;
            this.m_button.Properties.Buttons[0].ToolTip = strClearTip;
            this.m_button.Properties.AllowNullInput = DefaultBoolean.True;
            this.m_button.Properties.NullText = strNullText;   
        }

        /// <summary>
        /// The event fires for every button of the editor, so any of them clears the value.
        /// </summary>
        private void m_button_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            this.m_button.EditValue = null;
        }

        private void m_button_DoubleClick(object sender, EventArgs e)
        {
            this.m_button.EditValue = null;
        }
    }
}
