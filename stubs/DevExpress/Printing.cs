// Stands in for DevExpress WinForms printing (DevExpress.XtraPrinting, .Localization): only what 002_ZalneNexDev uses.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting
{
    /// <summary>A control whose rows can be printed (the grid and the tree list).</summary>
    public interface IPrintable { }

    /// <summary>Gives the visible column captions and the rows' cells in on-screen order.</summary>
    internal interface IPrintRows { void GetRows(List<string> headers, List<object[]> rows); }

    public enum BrickAlignment { Near, Center }

    /// <summary>Up to three texts (left, centre, right) drawn across the page in Font.</summary>
    public class PageArea
    {
        public StringCollection Content { get; } = new StringCollection();
        public Font Font { get; set; } = Control.DefaultFont;
        /// <summary>Where the texts sit in the area's height.</summary>
        public BrickAlignment LineAlignment { get; set; }
        internal int Height { get { return (int)Math.Ceiling(Font.GetHeight(100f)) + 10; } }

        internal string[] Texts(int page, int pages, DateTime now)
        {
            string[] t = new string[3];
            for (int i = 0; i < 3; i++)
                t[i] = (i < Content.Count ? Content[i] ?? "" : "")
                    .Replace("[Page # of Pages #]", page + " of " + pages).Replace("[Page #]", page.ToString()).Replace("[Pages #]", pages.ToString())
                    .Replace("[Date Printed]", now.ToShortDateString()).Replace("[Time Printed]", now.ToShortTimeString());
            return t;
        }
    }
    public class PageHeaderArea : PageArea { }
    public class PageFooterArea : PageArea { }

    public class PageHeaderFooter
    {
        public PageHeaderFooter(PageHeaderArea header, PageFooterArea footer) { Header = header; Footer = footer; }
        public PageHeaderArea Header { get; }
        public PageFooterArea Footer { get; }
    }

    /// <summary>The paper of a printer (the default one while PrinterName is ""); A4 portrait where no printer answers.</summary>
    public class XtraPageSettings
    {
        string printerName = "";
        PaperSize paper;
        bool landscape;

        public XtraPageSettings() { Load(); }

        public string PrinterName { get { return printerName; } set { printerName = value ?? ""; Load(); } }
        public PaperKind PaperKind { get { return paper.Kind; } }
        public string PaperName { get { return paper.PaperName; } }
        public bool Landscape { get { return landscape; } }
        public Rectangle Bounds { get { return landscape ? new Rectangle(0, 0, paper.Height, paper.Width) : new Rectangle(0, 0, paper.Width, paper.Height); } }
        internal Size PaperSize { get { return new Size(paper.Width, paper.Height); } }

        void Load()
        {
            paper = null;
            landscape = false;
            try
            {
                PrinterSettings s = new PrinterSettings();
                if (printerName != "") s.PrinterName = printerName;
                if (s.IsValid) { paper = s.DefaultPageSettings.PaperSize; landscape = s.DefaultPageSettings.Landscape; }
            }
            catch (Exception) { }
            if (paper == null) paper = new PaperSize("A4", 827, 1169) { RawKind = (int)PaperKind.A4 };
        }
    }

    /// <summary>One printed page: the header and footer texts (left, centre, right) and its rows.</summary>
    public class Page
    {
        internal Page(string[] header, string[] footer, IList<string> columns, IList<object[]> rows) { Header = header; Footer = footer; Columns = columns; Rows = rows; }
        public string[] Header { get; }
        public string[] Footer { get; }
        public IList<string> Columns { get; }
        public IList<object[]> Rows { get; }
    }

    public class PrintingSystem : Component
    {
        public XtraPageSettings PageSettings { get; } = new XtraPageSettings();
        /// <summary>The pages the last CreateDocument built.</summary>
        public List<Page> Pages { get; } = new List<Page>();
    }

    /// <summary>
    /// Lays a component's rows out on pages under the header and above the footer. The preview
    /// form carries the link's PrintingSystem in its Tag.
    /// </summary>
    public class PrintableComponentLink
    {
        PrintingSystem ps;

        public IPrintable Component { get; set; }
        public Margins Margins { get; set; } = new Margins();
        public PageHeaderFooter PageHeaderFooter { get; set; } = new PageHeaderFooter(new PageHeaderArea(), new PageFooterArea());
        /// <summary>
        /// EnablePageDialog is stored but never read in this stub, whereas in DevExpress it decides
        /// whether the page setup dialog can be opened from the preview.
        /// </summary>
        public bool EnablePageDialog { get; set; }
        public PaperKind PaperKind { get; set; } = PaperKind.A4;
        public string PaperName { get; set; } = "";
        public bool Landscape { get; set; }
        public Size CustomPaperSize { get; set; }

        /// <summary>Custom paper has CustomPaperSize; other kinds take the printing system's printer paper.</summary>
        Size PageSize
        {
            get
            {
                Size s = PaperKind == PaperKind.Custom ? CustomPaperSize : ps.PageSettings.PaperSize;
                return Landscape ? new Size(s.Height, s.Width) : s;
            }
        }

        static int LineHeight { get { return (int)Math.Ceiling(Control.DefaultFont.GetHeight(100f)) + 6; } }

        public void CreateDocument(PrintingSystem printingSystem)
        {
            ps = printingSystem;
            ps.Pages.Clear();
            List<string> headers = new List<string>();
            List<object[]> rows = new List<object[]>();
            // Only a component that implements the internal IPrintRows gives rows. Any other
            // IPrintable yields one page with its header and footer texts but no columns or rows,
            // unlike DevExpress, which prints the control itself.
            IPrintRows src = Component as IPrintRows;
            if (src != null) src.GetRows(headers, rows);
            int body = PageSize.Height - Margins.Top - Margins.Bottom - PageHeaderFooter.Header.Height - PageHeaderFooter.Footer.Height - LineHeight;
            int perPage = Math.Max(1, body / LineHeight);
            int pages = Math.Max(1, (rows.Count + perPage - 1) / perPage);
            DateTime now = DateTime.Now;
            for (int i = 0; i < pages; i++)
                ps.Pages.Add(new Page(PageHeaderFooter.Header.Texts(i + 1, pages, now), PageHeaderFooter.Footer.Texts(i + 1, pages, now),
                    headers, rows.Skip(i * perPage).Take(perPage).ToList()));
        }

        /// <summary>
        /// Mono's printer graphics place texts in points whatever the page unit, and drop a text clipped to its
        /// rectangle: texts go unclipped into their rectangles times pt (0.72 points per 1/100 inch on paper, 1 on screen).
        /// </summary>
        void Render(Graphics g, Rectangle mb, Page p, float pt)
        {
            PageArea h = PageHeaderFooter.Header, f = PageHeaderFooter.Footer;
            DrawArea(g, h, p.Header, new Rectangle(mb.X, mb.Y, mb.Width, h.Height), pt);
            DrawArea(g, f, p.Footer, new Rectangle(mb.X, mb.Bottom - f.Height, mb.Width, f.Height), pt);
            int y = mb.Y + h.Height, w = mb.Width / Math.Max(1, p.Columns.Count);
            using (Font bold = new Font(Control.DefaultFont, FontStyle.Bold))
                DrawRow(g, p.Columns.ToArray(), bold, mb.X, y, w, pt);
            foreach (object[] r in p.Rows) DrawRow(g, r, Control.DefaultFont, mb.X, y += LineHeight, w, pt);
        }

        static readonly StringFormat NoClip = new StringFormat(StringFormatFlags.NoClip);
        static RectangleF Scale(Rectangle r, float pt) { return new RectangleF(r.X * pt, r.Y * pt, r.Width * pt, r.Height * pt); }

        static void DrawArea(Graphics g, PageArea a, string[] texts, Rectangle r, float pt)
        {
            using (StringFormat sf = new StringFormat(StringFormatFlags.NoClip) { LineAlignment = a.LineAlignment == BrickAlignment.Center ? StringAlignment.Center : StringAlignment.Near })
                for (int i = 0; i < 3; i++)
                {
                    sf.Alignment = (StringAlignment)i;
                    g.DrawString(texts[i], a.Font, Brushes.Black, Scale(r, pt), sf);
                }
        }

        static void DrawRow(Graphics g, object[] cells, Font font, int x, int y, int w, float pt)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                Rectangle r = new Rectangle(x + i * w, y, w, LineHeight);
                g.DrawRectangle(Pens.Gray, r);
                g.DrawString(Convert.ToString(cells[i]), font, Brushes.Black, Scale(r, pt), NoClip);
            }
        }

        Rectangle MarginBounds(Rectangle page)
        {
            return new Rectangle(page.X + Margins.Left, page.Y + Margins.Top, page.Width - Margins.Left - Margins.Right, page.Height - Margins.Top - Margins.Bottom);
        }

        /// <summary>Shows the pages one under the other in a modal form.</summary>
        public void ShowPreview()
        {
            if (ps == null) CreateDocument(new PrintingSystem());
            Size size = PageSize;
            // The preview is a bare form with a scrolling panel and no toolbar, unlike
            // DevExpress's print preview window. Its title is the centre header text of the first
            // page, which always exists because CreateDocument builds at least one page.
            using (Form form = new Form { Text = ps.Pages[0].Header[1], Size = new Size(900, 700), StartPosition = FormStartPosition.CenterScreen, Tag = ps })
            {
                Panel panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.Gray };
                panel.AutoScrollMinSize = new Size(size.Width + 20, (size.Height + 10) * ps.Pages.Count + 10);
                panel.Paint += (s, e) =>
                {
                    e.Graphics.TranslateTransform(panel.AutoScrollPosition.X, panel.AutoScrollPosition.Y);
                    for (int i = 0; i < ps.Pages.Count; i++)
                    {
                        Rectangle page = new Rectangle(10, 10 + i * (size.Height + 10), size.Width, size.Height);
                        e.Graphics.FillRectangle(Brushes.White, page);
                        Render(e.Graphics, MarginBounds(page), ps.Pages[i], 1f);
                    }
                };
                form.Controls.Add(panel);
                form.ShowDialog();
            }
        }

        /// <summary>Prints the pages on the named printer through System.Drawing.Printing.</summary>
        public void Print(string printerName)
        {
            if (ps == null) CreateDocument(new PrintingSystem());
            using (PrintDocument doc = new PrintDocument())
            {
                Size size = PaperKind == PaperKind.Custom ? CustomPaperSize : ps.PageSettings.PaperSize;
                doc.PrinterSettings.PrinterName = printerName;
                doc.PrintController = new StandardPrintController();
                doc.DefaultPageSettings.PaperSize = new PaperSize(PaperName == "" ? PaperKind.ToString() : PaperName, size.Width, size.Height);
                doc.DefaultPageSettings.Landscape = Landscape;
                doc.DefaultPageSettings.Margins = Margins;
                int next = 0;
                doc.PrintPage += (s, e) =>
                {
                    Render(e.Graphics, e.MarginBounds, ps.Pages[next++], 0.72f);
                    e.HasMorePages = next < ps.Pages.Count;
                };
                doc.Print();
            }
        }
    }
}

namespace DevExpress.XtraPrinting.Localization
{
    /// <summary>
    /// This enum has no members in this stub, unlike DevExpress, where each member names one of the
    /// preview's interface texts. The base GetLocalizedString below therefore returns only the enum
    /// name, not the built-in English texts that DevExpress's localizer gives.
    /// </summary>
    public enum PreviewStringId { }

    public class PreviewLocalizer
    {
        /// <summary>The id's name.</summary>
        public virtual string GetLocalizedString(PreviewStringId id) { return id.ToString(); }
    }
}
