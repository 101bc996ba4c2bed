// Stands in for DevExpress WinForms (DevExpress.Utils, .Utils.Drawing, .Data, .LookAndFeel, .Skins, .UserSkins): only what 002_ZalneNexDev uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }
    public enum HorzAlignment { Default, Far }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum ToolTipType { Default, SuperTip }

    /// <summary>How a value is turned into text: a composite format ("{0:c}") or a format string ("c", "F").</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";

        public string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value) return "";
            if (FormatType == FormatType.None || string.IsNullOrEmpty(FormatString)) return value.ToString();
            if (FormatString.Contains("{0")) return string.Format(FormatString, value);
            IFormattable f = value as IFormattable;
            return f != null ? f.ToString(FormatString, null) : value.ToString();
        }
    }

    public class TextOptions { public HorzAlignment HAlignment { get; set; } }

    public class AppearanceOptions
    {
        public bool UseImage { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseFont { get; set; }
    }

    public class AppearanceObject
    {
        public Color ForeColor { get; set; }
        public Font Font { get; set; }
        public Image Image { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        internal AppearanceObject Clone()
        {
            AppearanceObject a = new AppearanceObject { ForeColor = ForeColor, Font = Font, Image = Image };
            a.Options.UseImage = Options.UseImage;
            a.Options.UseTextOptions = Options.UseTextOptions;
            a.Options.UseFont = Options.UseFont;
            a.TextOptions.HAlignment = TextOptions.HAlignment;
            return a;
        }

        /// <summary>Draws text with this appearance's font, colour and alignment where they are set.</summary>
        internal void DrawString(Graphics g, string text, Rectangle r, Font font, Color color)
        {
            using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
            using (Brush b = new SolidBrush(ForeColor.IsEmpty ? color : ForeColor))
            {
                if (Options.UseTextOptions && TextOptions.HAlignment == HorzAlignment.Far) sf.Alignment = StringAlignment.Far;
                g.DrawString(text ?? "", Options.UseFont && Font != null ? Font : font, b, r, sf);
            }
        }
    }

    public class ToolTipItem { public string Text { get; set; } }

    public class SuperToolTip
    {
        public List<ToolTipItem> Items { get; } = new List<ToolTipItem>();
        internal string Text { get { List<string> s = new List<string>(); foreach (ToolTipItem i in Items) s.Add(i.Text); return string.Join(Environment.NewLine, s); } }
    }

    /// <summary>
    /// Holds its settings and shows no tips, while the DevExpress controller uses AllowHtmlText and
    /// ToolTipType when it displays tooltips for the controls it serves.
    /// </summary>
    public class ToolTipController : Component
    {
        /// <summary>The program's default controller.</summary>
        public static ToolTipController DefaultController { get; } = new ToolTipController();
        public bool AllowHtmlText { get; set; }
        public ToolTipType ToolTipType { get; set; }
    }

    /// <summary>A small tool window showing a caption under a title; it shows itself when made.</summary>
    public class WaitDialogForm : Form
    {
        public WaitDialogForm(string caption, string title) : this(caption, title, new Size(260, 50), null) { }

        public WaitDialogForm(string caption, string title, Size size, Form parent)
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = parent == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
            Owner = parent;
            Text = title;
            ClientSize = size;
            Controls.Add(new Label { Text = caption, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            Show();
            Refresh();
        }

        /// <summary>Ends a modal run by its DialogResult: Mono's Form.Close hangs on a modal form that was shown once before.</summary>
        public new void Close() { if (Modal) DialogResult = DialogResult.Cancel; else base.Close(); }
    }
}

namespace DevExpress.Utils.Drawing
{
    public class DXPaintEventArgs : EventArgs
    {
        public DXPaintEventArgs(PaintEventArgs e) { Graphics = e.Graphics; }
        public Graphics Graphics { get; }
    }
}

namespace DevExpress.Data
{
    public enum SummaryItemType { None, Sum }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Skin, Flat, UltraFlat, Style3D, Office2003 }

    public class UserLookAndFeel
    {
        public LookAndFeelStyle Style { get; set; }
        public string SkinName { get; set; } = "";
        public bool UseDefaultLookAndFeel { get; set; } = true;

        /// <summary>Back to the look a new UserLookAndFeel has.</summary>
        public void SetDefaultStyle() { Style = LookAndFeelStyle.Skin; SkinName = ""; }
        /// <summary>
        /// The Set*Style methods here only store the style, while DevExpress's UserLookAndFeel also
        /// raises StyleChanged so that the controls using it repaint.
        /// </summary>
        public void SetFlatStyle() { Style = LookAndFeelStyle.Flat; }
        public void SetUltraFlatStyle() { Style = LookAndFeelStyle.UltraFlat; }
        public void SetStyle3D() { Style = LookAndFeelStyle.Style3D; }
        public void SetOffice2003Style() { Style = LookAndFeelStyle.Office2003; }
    }

    /// <summary>The application's default look, kept by a component on the main form.</summary>
    public class DefaultLookAndFeel : Component
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }
}

namespace DevExpress.Skins
{
    public class SkinContainer
    {
        public SkinContainer(string skinName) { SkinName = skinName; }
        public string SkinName { get; }
    }

    /// <summary>Keeps the registered skins; a name is registered once however often it is offered.</summary>
    public class SkinManager
    {
        public static SkinManager Default { get; } = new SkinManager();
        internal static bool FormSkinsEnabled;
        /// <summary>
        /// Only records the flag here, while DevExpress's EnableFormSkins makes its skinned forms
        /// draw their title bars and borders with the current skin.
        /// </summary>
        public static void EnableFormSkins() { FormSkinsEnabled = true; }

        readonly List<SkinContainer> skins = new List<SkinContainer>();
        public IList<SkinContainer> Skins { get { return skins.AsReadOnly(); } }

        internal void Register(params string[] names)
        {
            foreach (string name in names)
                if (!skins.Exists(s => s.SkinName == name)) skins.Add(new SkinContainer(name));
        }
    }
}

namespace DevExpress.UserSkins
{
    using DevExpress.Skins;

    // The skin names are the ones the callers' own texts name (DevFunc: "Blue", "Office", "Office2003").
    public static class OfficeSkins
    {
        public static void Register() { SkinManager.Default.Register("Office", "Office2003"); }
    }

    public static class BonusSkins
    {
        public static void Register() { SkinManager.Default.Register("Blue"); }
    }
}
