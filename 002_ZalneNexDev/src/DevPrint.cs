/*
 * Prints or previews any DevExpress IPrintable with a three-part page header and footer, and with
 * paper, margin and orientation settings. The static Print helpers build and fill one instance,
 * and the instance Print and ShowDevPreview methods both go through PrePrint. PrePrint copies the
 * header and footer text and fonts into the reused PHA and PFA areas, then builds a link and
 * renders the document. Font name and placeholder captions are static, so every instance shares
 * them. Settings are read only when PrePrint runs, so set properties before printing or
 * previewing.
 */
namespace ZalneNex.Dev
{
    using DevExpress.XtraPrinting;
    using System.Drawing;
    using System.Drawing.Printing;

    public class DevPrint
    {
        /// <summary>
        /// Slots 0, 1 and 2 are the left, center and right parts; the static Print puts the title
        /// in the center. The constructor replaces the center caption when English is on.
        /// </summary>
        private string[] m_strHeaderNames = new string[] { "", "请设置页眉…", "" };
        private string[] m_strFooterNames = new string[] { "", "", "" };
        /// <summary>
        /// False by default, so output is portrait unless LandScape is set.
        /// </summary>
        private bool m_bLandScape;
        private BrickAlignment m_headerAlignment = BrickAlignment.Center;
        private BrickAlignment m_footerAlignment = BrickAlignment.Near;
        /// <summary>
        /// Passed to the link's EnablePageDialog; the static Print turns it off.
        /// </summary>
        private bool enableEditPage;
        /// <summary>
        /// Null means PageHeaderFooterSettings builds a 20pt bold font from m_strFontName; the
        /// footer font falls back to 9pt regular.
        /// </summary>
        private Font pageHeaderFont;
        private Font pageFooterFont;
        private Margins devMargins = new Margins();
        private PaperKind devPaperKind = PaperKind.A4;
        /// <summary>
        /// Both areas are reused across prints and are cleared before each one is refilled.
        /// </summary>
        private PageHeaderArea PHA = new PageHeaderArea();
        private PageFooterArea PFA = new PageFooterArea();
        private string m_strPrinterName = "";
        /// <summary>
        /// These static captions hold DevExpress placeholder text, filled in when the page is
        /// rendered; changing one changes it for every instance.
        /// </summary>
        private static string g_strPageNo = "第[Page #]页";
        private static string m_strFontName = "宋体";
        private static string g_strPageNoAndTotalPage = "[Page # of Pages #]";
        private static string g_strDate = "[Date Printed]";
        private static string g_strTime = "[Time Printed]";
        private static string g_strDateTime = "[Date Printed][Time Printed]";

        public DevPrint()
        {
            // The static font name and page-number caption change to English only while they
            // still hold the Chinese defaults, so values a caller set are kept.
            if (ZalneNex.PublicFunc.m_bIsEnglish)
            {
                if (m_strFontName == "宋体") m_strFontName = "Tahoma";
                if (g_strPageNo == "第[Page #]页") g_strPageNo = "Page [Page #]";
                this.m_strHeaderNames[1] = "No page header…";
            }
        }

        /// <summary>
        /// Header and footer settings are applied first so the areas hold current text and fonts
        /// before the link references them. The printer name must be set before PaperName is read,
        /// because that paper name comes from this printer's page settings.
        /// </summary>
        private PrintableComponentLink PrePrint(IPrintable printComponent)
        {
            this.PageHeaderFooterSettings();
            PrintingSystem printingSystem = new PrintingSystem();
            PrintableComponentLink link = new PrintableComponentLink();
            // The paper name below comes from this printer's page settings.
            printingSystem.PageSettings.PrinterName = this.m_strPrinterName;
            link.Component = printComponent;
            // Setting DevMargins to null leaves the link's own default margins.
            if (this.devMargins != null)
            {
                link.Margins = this.devMargins;
            }
            link.PageHeaderFooter = new DevExpress.XtraPrinting.PageHeaderFooter(this.PHA, this.PFA);
            link.EnablePageDialog = this.enableEditPage;
            link.PaperKind = this.devPaperKind;
            link.PaperName = printingSystem.PageSettings.PaperName;
            link.Landscape = this.m_bLandScape;
            // For a custom paper kind, the printer's page bounds become the link's custom size.
            // For example, bounds of 850 by 1100 give CustomPaperSize 850 by 1100.
            if (printingSystem.PageSettings.PaperKind == PaperKind.Custom)
            {
                Rectangle bounds = printingSystem.PageSettings.Bounds;
                link.CustomPaperSize = new Size(bounds.Width, bounds.Height);
            }
            // Renders the component into printingSystem, so the returned link can print or preview
            // without rebuilding.
            link.CreateDocument(printingSystem);
            return link;
        }

        public static void Print(IPrintable printComponent, string strTitle, string strFooterRight, bool bPreview)
        {
            // With no default printer (an empty name), nothing is printed or previewed, even when
            // bPreview is true.
            string printerDefault = ZalneNex.Print.PublicFunc.GetPrinterDefault();
            if (printerDefault != "")
            {
                Print(printComponent, strTitle, strFooterRight, printerDefault, null, bPreview);
            }
        }

        /// <summary>
        /// Fills a fresh instance with the title in the header center, printed date and time on the
        /// footer left, the page-of-total caption in the center and the caller's text on the right.
        /// </summary>
        public static void Print(IPrintable printComponent, string strTitle, string strFooterRight, string strPrinterName, Margins margin, bool bPreview)
        {
            DevPrint print = new DevPrint();
            print.PageHeaderName[1] = strTitle;
            print.PageFooterName[0] = CurrentDateTime;
            print.PageFooterName[1] = PageNoAndTotalPage;
            print.PageFooterName[2] = strFooterRight;
            print.EnableEditPage = false;
            // Values are copied into this instance's own Margins rather than storing the caller's
            // object; a null margin keeps the defaults.
            if (margin != null)
            {
                print.devMargins.Left = margin.Left;
                print.devMargins.Right = margin.Right;
                print.devMargins.Top = margin.Top;
                print.devMargins.Bottom = margin.Bottom;
            }
            // PrinterName and the output printer get the same name, so the paper name is taken
            // from the printer that prints.
            print.PrinterName = strPrinterName;
            if (bPreview)
            {
                print.ShowDevPreview(printComponent);
            }
            else
            {
                print.Print(printComponent, strPrinterName);
            }
        }

        private void PageHeaderFooterSettings()
        {
            // Clearing first stops repeated prints on one instance from appending the same parts
            // again.
            this.PHA.Content.Clear();
            this.PFA.Content.Clear();
            // The whole array is added, so an array of another length set through PageHeaderName
            // or PageFooterName changes the number of parts.
            this.PHA.Content.AddRange(this.m_strHeaderNames);
            this.PFA.Content.AddRange(this.m_strFooterNames);
            this.PHA.LineAlignment = this.m_headerAlignment;
            this.PFA.LineAlignment = this.m_footerAlignment;
            if (this.pageHeaderFont != null)
            {
                // If the caller's font cannot be assigned, the default 20pt bold font is used in
                // its place.
                try
                {
                    this.PHA.Font = this.pageHeaderFont;
                }
                catch
                {
                    this.PHA.Font = new Font(new FontFamily(m_strFontName), 20f, FontStyle.Bold, GraphicsUnit.Point);
                }
            }
            else
            {
                this.PHA.Font = new Font(new FontFamily(m_strFontName), 20f, FontStyle.Bold, GraphicsUnit.Point);
            }
            if (this.pageFooterFont != null)
            {
                // Same fallback for the footer, with the 9pt regular default.
                try
                {
                    this.PFA.Font = this.pageFooterFont;
                }
                catch
                {
                    this.PFA.Font = new Font(new FontFamily(m_strFontName), 9f, FontStyle.Regular, GraphicsUnit.Point);
                }
            }
            else
            {
                this.PFA.Font = new Font(new FontFamily(m_strFontName), 9f, FontStyle.Regular, GraphicsUnit.Point);
            }
        }

        public void Print(IPrintable printComponent)
        {
            // As in the static overload, an empty default printer name means nothing is printed.
            string printerDefault = ZalneNex.Print.PublicFunc.GetPrinterDefault();
            if (printerDefault != "")
            {
                this.Print(printComponent, printerDefault);
            }
        }

        /// <summary>
        /// The paper name comes from the PrinterName property, while output goes to
        /// strPrinterName. The two can differ.
        /// </summary>
        public void Print(IPrintable printComponent, string strPrinterName)
        {
            PrintableComponentLink link = this.PrePrint(printComponent);
            link.Print(strPrinterName);
        }

        /// <summary>
        /// Preview takes its paper name from the PrinterName property; no output printer is
        /// involved.
        /// </summary>
        public void ShowDevPreview(IPrintable printComponent)
        {
            PrintableComponentLink link = this.PrePrint(printComponent);
            link.ShowPreview();
        }

        /// <summary>
        /// Placeholder caption for the print date; the static Print does not use it.
        /// </summary>
        public static string CurrentDate
        {
            get
            {
                return g_strDate;
            }
            set
            {
                g_strDate = value;
            }
        }

        /// <summary>
        /// Used by the static Print for the footer's left part.
        /// </summary>
        public static string CurrentDateTime
        {
            get
            {
                return g_strDateTime;
            }
            set
            {
                g_strDateTime = value;
            }
        }

        public static string CurrentTime
        {
            get
            {
                return g_strTime;
            }
            set
            {
                g_strTime = value;
            }
        }

        public bool EnableEditPage
        {
            get
            {
                return this.enableEditPage;
            }
            set
            {
                this.enableEditPage = value;
            }
        }

        /// <summary>
        /// Used only when a header or footer font is null or cannot be assigned; the constructor
        /// may replace the default with an English font.
        /// </summary>
        public static string FontName
        {
            get
            {
                return m_strFontName;
            }
            set
            {
                m_strFontName = value;
            }
        }

        public BrickAlignment FooterAlignment
        {
            get
            {
                return this.m_footerAlignment;
            }
            set
            {
                this.m_footerAlignment = value;
            }
        }

        public BrickAlignment HeaderAlignment
        {
            get
            {
                return this.m_headerAlignment;
            }
            set
            {
                this.m_headerAlignment = value;
            }
        }

        public bool LandScape
        {
            get
            {
                return this.m_bLandScape;
            }
            set
            {
                this.m_bLandScape = value;
            }
        }

        /// <summary>
        /// Returns the live Margins object, so changing its members affects the next print.
        /// </summary>
        public Margins DevMargins
        {
            get
            {
                return this.devMargins;
            }
            set
            {
                this.devMargins = value;
            }
        }

        public PaperKind DevPaperKind
        {
            get
            {
                return this.devPaperKind;
            }
            set
            {
                this.devPaperKind = value;
            }
        }

        /// <summary>
        /// Returns the live array, so writing one element, as the static Print does, changes the
        /// footer without a setter call.
        /// </summary>
        public string[] PageFooterName
        {
            get
            {
                return this.m_strFooterNames;
            }
            set
            {
                this.m_strFooterNames = value;
            }
        }

        public string[] PageHeaderName
        {
            get
            {
                return this.m_strHeaderNames;
            }
            set
            {
                this.m_strHeaderNames = value;
            }
        }

        public Font PageHeaderFont
        {
            get
            {
                return this.pageHeaderFont;
            }
            set
            {
                this.pageHeaderFont = value;
            }
        }

        public Font PageFooterFont
        {
            get
            {
                return this.pageFooterFont;
            }
            set
            {
                this.pageFooterFont = value;
            }
        }

        public static string PageNo
        {
            get
            {
                return g_strPageNo;
            }
            set
            {
                g_strPageNo = value;
            }
        }

        /// <summary>
        /// Used by the static Print for the footer's center part.
        /// </summary>
        public static string PageNoAndTotalPage
        {
            get
            {
                return g_strPageNoAndTotalPage;
            }
            set
            {
                g_strPageNoAndTotalPage = value;
            }
        }

        /// <summary>
        /// Read in PrePrint to pick the printer whose paper name and page bounds apply; empty by
        /// default.
        /// </summary>
        public string PrinterName
        {
            get
            {
                return this.m_strPrinterName;
            }
            set
            {
                this.m_strPrinterName = value;
            }
        }
    }
}
