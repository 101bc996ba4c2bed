// Stands in for DevExpress WinForms editors (DevExpress.XtraEditors, .Controls, .Repository): only what 002_ZalneNexDev uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Default, Right }
    public enum ProgressViewStyle { Default, Solid }
    public enum TextEditStyles { Standard, DisableTextEditor }

    /// <summary>Raised before an editor takes a value: Cancel keeps the old value, NewValue may be replaced.</summary>
    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; set; }
    }
    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public class EditorButton
    {
        public ButtonPredefines Kind { get; set; }
        public string ToolTip { get; set; }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    public class MaskProperties { public string EditMask { get; set; } = ""; }

    /// <summary>An editor's settings.</summary>
    public class RepositoryItem : ISupportInitialize
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DefaultBoolean AllowNullInput { get; set; }
        public string NullText { get; set; } = "";
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public MaskProperties Mask { get; } = new MaskProperties();
        public event EventHandler Enter;
        internal void RaiseEnter(object sender, EventArgs e) { if (Enter != null) Enter(sender, e); }
        internal virtual bool TextEditable { get { return true; } }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemButtonEdit : RepositoryItem
    {
        public List<EditorButton> Buttons { get; } = new List<EditorButton> { new EditorButton() };
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit { }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public TextEditStyles TextEditStyle { get; set; }
        public List<object> Items { get; } = new List<object>();
        internal override bool TextEditable { get { return TextEditStyle != TextEditStyles.DisableTextEditor; } }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public int Maximum { get; set; } = 100;
        public ProgressViewStyle ProgressViewStyle { get; set; }
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItem
    {
        public bool Stopped { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form { }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    public enum LabelAutoSizeMode { Default, None }

    public class LabelControl : Control
    {
        static readonly ToolTip tips = new ToolTip();
        LabelAutoSizeMode autoSizeMode;
        SuperToolTip superTip;

        public LabelControl() { SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LabelAutoSizeMode AutoSizeMode { get { return autoSizeMode; } set { autoSizeMode = value; FitText(); } }
        public SuperToolTip SuperTip { get { return superTip; } set { superTip = value; tips.SetToolTip(this, value == null ? null : value.Text); } }

        void FitText()
        {
            if (autoSizeMode == LabelAutoSizeMode.Default) Size = TextRenderer.MeasureText(Text, Font);
        }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); FitText(); Invalidate(); }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = 0;
            if (Appearance.Options.UseImage && Appearance.Image != null)
            {
                e.Graphics.DrawImage(Appearance.Image, 0, (Height - Appearance.Image.Height) / 2);
                x = Appearance.Image.Width;
            }
            Appearance.DrawString(e.Graphics, Text, new Rectangle(x, 0, Width - x, Height), Font, ForeColor);
        }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SimpleButton : Button { }

    /// <summary>Keeps EditValue; EditValueChanging may cancel or replace a new value, EditValueChanged follows.</summary>
    public class BaseEdit : Control
    {
        internal static readonly ToolTip tips = new ToolTip();
        internal readonly RepositoryItem item;
        object editValue;
        string toolTip;

        protected BaseEdit(RepositoryItem item) { this.item = item; }

        public event ChangingEventHandler EditValueChanging;
        public event EventHandler EditValueChanged;

        public virtual object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                ChangingEventArgs e = new ChangingEventArgs(editValue, value);
                if (EditValueChanging != null) EditValueChanging(this, e);
                if (e.Cancel) { OnEditValueChanged(false); return; }
                editValue = e.NewValue;
                OnEditValueChanged(true);
            }
        }

        public string ToolTip { get { return toolTip; } set { toolTip = value; tips.SetToolTip(this, value); } }

        protected virtual void OnEditValueChanged(bool changed)
        {
            Invalidate();
            if (changed && EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
        }

        protected override void OnEnter(EventArgs e) { base.OnEnter(e); item.RaiseEnter(this, e); }
    }

    /// <summary>A text box: typed text becomes EditValue, and EditValue is shown through Properties.DisplayFormat.</summary>
    public class TextEdit : BaseEdit
    {
        protected readonly TextBox box = new TextBox();
        bool showing, typing;

        public TextEdit() : this(new RepositoryItem()) { }
        protected TextEdit(RepositoryItem item) : base(item)
        {
            box.Dock = DockStyle.Fill;
            Controls.Add(box);
            Size = new Size(100, box.PreferredHeight);
            box.TextChanged += (s, e) => { if (!showing) TakeText(); OnTextChanged(e); };
            box.DoubleClick += (s, e) => OnDoubleClick(e);
            box.KeyDown += (s, e) => OnKeyDown(e);
        }

        public RepositoryItem Properties { get { return item; } }
        public override string Text { get { return box.Text; } set { box.Text = value; } }
        public void SelectAll() { box.SelectAll(); }

        /// <summary>The value typed text stands for; NoValue when it stands for none.</summary>
        protected virtual object ParseText(string text) { return text; }
        protected static readonly object NoValue = new object();

        void TakeText()
        {
            object v = box.Text.Length == 0 ? (item.AllowNullInput == DefaultBoolean.False ? NoValue : null) : ParseText(box.Text);
            typing = true;
            try { if (v != NoValue) EditValue = v; }
            finally { typing = false; }
        }

        protected override void OnEditValueChanged(bool changed)
        {
            if (!typing || !changed)
            {
                showing = true;
                box.Text = item.DisplayFormat.GetDisplayText(EditValue);
                showing = false;
            }
            base.OnEditValueChanged(changed);
        }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); box.Focus(); }
        protected override void OnEnter(EventArgs e) { box.ReadOnly = !item.TextEditable; base.OnEnter(e); }
    }

    /// <summary>A text editor with buttons at its right; a button's click raises ButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        public ButtonEdit() : this(new RepositoryItemButtonEdit()) { }
        protected ButtonEdit(RepositoryItemButtonEdit item) : base(item) { }

        public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)item; } }
        public event ButtonPressedEventHandler ButtonClick;

        public void PerformClick(EditorButton button) { OnClickButton(new ButtonPressedEventArgs(button)); }
        protected virtual void OnClickButton(ButtonPressedEventArgs e) { if (ButtonClick != null) ButtonClick(this, e); }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            foreach (EditorButton b in Properties.Buttons)
            {
                EditorButton eb = b;
                Button btn = new Button { Dock = DockStyle.Right, Width = 20, Text = eb.Kind == ButtonPredefines.Right ? ">" : "..." };
                btn.Click += (s, e) => PerformClick(eb);
                tips.SetToolTip(btn, eb.ToolTip);
                Controls.Add(btn);
            }
        }
    }

    /// <summary>A date editor; its button or ShowPopup raises Popup and opens a calendar whose pick becomes EditValue.</summary>
    public class DateEdit : ButtonEdit
    {
        public DateEdit() : base(new RepositoryItemDateEdit()) { }
        public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)item; } }
        public event EventHandler Popup;

        protected override object ParseText(string text)
        {
            DateTime d;
            if (DateTime.TryParseExact(text, Properties.Mask.EditMask, null, DateTimeStyles.None, out d) || DateTime.TryParse(text, out d)) return d;
            return NoValue;
        }

        public void ShowPopup()
        {
            if (Popup != null) Popup(this, EventArgs.Empty);
            MonthCalendar cal = new MonthCalendar { MaxSelectionCount = 1 };
            if (EditValue is DateTime) cal.SetDate((DateTime)EditValue);
            ToolStripDropDown drop = new ToolStripDropDown();
            drop.Items.Add(new ToolStripControlHost(cal));
            cal.DateSelected += (s, e) => { drop.Close(); EditValue = e.Start; };
            drop.Show(this, 0, Height);
        }

        protected override void OnClickButton(ButtonPressedEventArgs e) { base.OnClickButton(e); ShowPopup(); }
    }

    public class CalcEdit : ButtonEdit
    {
        public decimal Value
        {
            get { object v = EditValue; return v == null || v == DBNull.Value ? 0m : Convert.ToDecimal(v); }
            set { EditValue = value; }
        }
        protected override object ParseText(string text) { decimal d; return decimal.TryParse(text, out d) ? (object)d : NoValue; }
    }

    /// <summary>EditValue is one of Properties.Items; SelectedIndex picks it and SelectedIndexChanged follows a new index.</summary>
    public class ComboBoxEdit : ButtonEdit
    {
        int lastIndex = -1;
        public ComboBoxEdit() : base(new RepositoryItemComboBox()) { }
        public new RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)item; } }
        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return Properties.Items.IndexOf(EditValue); }
            set { EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value] : null; }
        }

        protected override void OnEditValueChanged(bool changed)
        {
            base.OnEditValueChanged(changed);
            int i = SelectedIndex;
            if (i == lastIndex) return;
            lastIndex = i;
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
        }

        protected override void OnClickButton(ButtonPressedEventArgs e)
        {
            base.OnClickButton(e);
            ContextMenuStrip menu = new ContextMenuStrip();
            for (int i = 0; i < Properties.Items.Count; i++)
            {
                int n = i;
                menu.Items.Add(Convert.ToString(Properties.Items[i]), null, (s, a) => SelectedIndex = n);
            }
            menu.Show(this, 0, Height);
        }
    }

    public class GridLookUpEdit : ButtonEdit { }

    /// <summary>A bar filled up to Position out of Properties.Maximum.</summary>
    public class ProgressBarControl : BaseEdit
    {
        public ProgressBarControl() : base(new RepositoryItemProgressBar()) { SetStyle(ControlStyles.ResizeRedraw, true); EditValue = 0; }
        public RepositoryItemProgressBar Properties { get { return (RepositoryItemProgressBar)item; } }

        public int Position
        {
            get { return Convert.ToInt32(EditValue); }
            set { EditValue = Math.Max(0, Math.Min(Properties.Maximum, value)); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int w = Properties.Maximum <= 0 ? 0 : (int)((long)Width * Position / Properties.Maximum);
            e.Graphics.FillRectangle(SystemBrushes.Highlight, 0, 0, w, Height);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
        }
    }

    /// <summary>A block running along the bar while Properties.Stopped is false.</summary>
    public class MarqueeProgressBarControl : BaseEdit
    {
        readonly Timer timer = new Timer { Interval = 100 };
        int offset;

        public MarqueeProgressBarControl() : base(new RepositoryItemMarqueeProgressBar())
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            timer.Tick += (s, e) => { if (!Properties.Stopped) { offset = (offset + 8) % Math.Max(1, Width); Invalidate(); } };
        }
        public RepositoryItemMarqueeProgressBar Properties { get { return (RepositoryItemMarqueeProgressBar)item; } }

        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); timer.Start(); }
        protected override void OnHandleDestroyed(EventArgs e) { timer.Stop(); base.OnHandleDestroyed(e); }
        protected override void Dispose(bool disposing) { if (disposing) timer.Dispose(); base.Dispose(disposing); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!Properties.Stopped) e.Graphics.FillRectangle(SystemBrushes.Highlight, offset, 0, Width / 5, Height);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
        }
    }
}
