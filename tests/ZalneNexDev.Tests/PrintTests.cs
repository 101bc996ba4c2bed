/*
 * Tests DevPrint and DevFunc tree printing by catching the preview's PrintingSystem and, for real
 * prints, reading back the PDF that the CUPS "PDF" queue writes. Preview runs a print call through
 * DevUi.Drive and takes the PrintingSystem from the Tag of the first form carrying one, closing
 * that form so the call can return. Jobs and Printed start lpstat, pdfinfo and pdftotext, so the
 * checks on paper depend on those tools and on the queue. The localizer test compares fixed ids
 * against Chinese texts and the base fallback.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Localization;
using DevExpress.XtraTreeList;
using Xunit;
using ZalneNex.Dev;

namespace ZalneNexDev.Tests
{
    /// <summary>DevPrint over a grid and a tree (CUPS "PDF" is the default printer), localizers.</summary>
    public class PrintTests
    {
        static DataTable Table(int rows)
        {
            DataTable t = new DataTable();
            t.Columns.Add("ID", typeof(int));
            t.Columns.Add("ParentID", typeof(int));
            t.Columns.Add("Name");
            // Row 1 has a null ParentID and each later row points to 1, so a tree shows n1 as root
            // and the rest as its children; a grid prints the rows as "1 n1", "2 1 n2", "3 1 n3".
            for (int i = 1; i <= rows; i++) t.Rows.Add(i, i == 1 ? (object)DBNull.Value : 1, "n" + i);
            return t;
        }

        static GridControl Grid(int rows)
        {
            GridControl g = new GridControl { MainView = new GridView() };
            g.DataSource = Table(rows);
            return g;
        }

        /// <summary>Runs show while a timer takes the pages of the preview form it opens and closes it.</summary>
        static PrintingSystem Preview(Action show)
        {
            PrintingSystem ps = null;
            DevUi.Drive(() => { show(); return 0; }, f =>
            {
                // Only the first form with a PrintingSystem Tag is taken; later calls and other
                // forms are ignored.
                if (ps != null || !(f.Tag is PrintingSystem)) return;
                ps = (PrintingSystem)f.Tag;
                f.Close();
            });
            return ps;
        }

        static string Run(string file, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true, UseShellExecute = false }))
            {
                // Standard output is read to the end before waiting, because a child blocked on a
                // full pipe would never exit.
                string s = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return s;
            }
        }

        static int[] Jobs(string which = "all")
        {
            // Each lpstat line starting "PDF-" names a job: "PDF-12 user 1024 ..." gives 12. "-W
            // all" lists finished and pending jobs, "-W completed" only finished ones.
            return Run("lpstat", "-W " + which + " -o PDF").Split('\n').Where(l => l.StartsWith("PDF-")).Select(l => int.Parse(l.Substring(4).Split(' ')[0])).ToArray();
        }

        /// <summary>pdfinfo and pdftotext (words one space apart) of the file CUPS-PDF makes in ~/PDF of the newest job.</summary>
        static string Printed()
        {
            // The newest job has the highest id.
            int job = Jobs().Max();
            // Waits up to 100 × 100 ms, 10 s, for the job to finish, then carries on either way;
            // the file search below throws if no single matching PDF exists.
            for (int i = 0; i < 100 && !Jobs("completed").Contains(job); i++) Thread.Sleep(100);
            string pdf = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF"), "*job_" + job + ".pdf").Single();
            // Collapsing all whitespace to one space lets the patterns below match words one space
            // apart, whatever the page layout.
            return Regex.Replace(Run("pdfinfo", pdf) + Run("pdftotext", "-layout " + pdf + " -"), @"\s+", " ");
        }

        [Fact]
        public void DevPrint_PreviewsGridUnderHeaderAndFooterAndPrintsToDefaultPrinter()
        {
            // Date and time as the footer shows them; taken before and after the preview, so a
            // minute rolling over during it still matches.
            Func<DateTime, string> stamp = d => d.ToShortDateString() + d.ToShortTimeString();
            string start = stamp(DateTime.Now);
            Page p = Preview(() => DevPrint.Print(Grid(3), "销售单", "第一联", true)).Pages.Single();
            Assert.Equal(new[] { "", "销售单", "" }, p.Header);
            // Footer slot 0 holds the print time, slot 1 the page count, slot 2 the caption passed
            // in.
            Assert.Contains(p.Footer[0], new[] { start, stamp(DateTime.Now) });
            Assert.Equal(new[] { "1 of 1", "第一联" }, p.Footer.Skip(1));
            Assert.Equal(new[] { "ID", "ParentID", "Name" }, p.Columns);
            Assert.Equal(new object[] { 3, 1, "n3" }, p.Rows[2]);

            // Printing without preview must queue exactly one more job.
            int before = Jobs().Length;
            DevPrint.Print(Grid(3), "Sales", "Copy1", false);
            Assert.Equal(before + 1, Jobs().Length);
            // On paper: the title, every cell and the footer; a printed tree's nodes.
            Assert.Matches(" Sales ID ParentID Name 1 n1 2 1 n2 3 1 n3 .* 1 of 1 Copy1 ", Printed());
            DevFunc.DevTreePrint(new TreeList { DataSource = Table(3) }, "Dept", false);
            Assert.Matches(" Dept ID ParentID Name 1 n1 2 1 n2 3 1 n3 ", Printed());
        }

        [Fact]
        public void DevTreePrint_PreviewsTreeWithPreparerInFooter()
        {
            TreeList tree = new TreeList { DataSource = Table(3) };
            // BillOperator is static, so this preparer stays set for later prints.
            DevFunc.BillOperator = "张三";
            PrintingSystem ps = Preview(() => DevFunc.DevTreePrint(tree, "部门", true));
            Assert.Equal("部门", ps.Pages[0].Header[1]);
            Assert.Equal("制表人：张三", ps.Pages[0].Footer[2]);
            Assert.Equal(new[] { "n1", "n2", "n3" }, ps.Pages[0].Rows.Select(r => r[2]));
            // A4 landscape on paper.
            DevFunc.DevTreePrint(tree, "部门", false);
            // pdfinfo gives width before height, so 841 x 595 points is A4 landscape.
            Assert.Contains("Page size: 841 x 595 pts (A4)", Printed());
        }

        [Fact]
        public void DevPrint_MarginsAndLanguageShapeThePages()
        {
            // A larger top margin leaves room for fewer rows on a page.
            Func<int, int> firstPageRows = top => Preview(() => DevPrint.Print(Grid(200), "t", "", "", new Margins(50, 50, top, 50), true)).Pages[0].Rows.Count;
            Assert.True(firstPageRows(500) < firstPageRows(50));

            DevUi.InLanguage(true, () =>
            {
                DevPrint print = new DevPrint();
                // The second footer slot gets the page-number pattern, which here yields "Page 1"
                // and "Page 2".
                print.PageFooterName[1] = DevPrint.PageNo;
                Page[] pages = Preview(() => print.ShowDevPreview(Grid(200))).Pages.ToArray();
                Assert.Equal("No page header…", pages[0].Header[1]);
                Assert.Equal(new[] { "Page 1", "Page 2" }, pages.Take(2).Select(p => p.Footer[1]));
            });
            // PageNo and FontName are shared statics, left at these values for any later test.
            DevPrint.PageNo = "第[Page #]页";
            DevPrint.FontName = "宋体";
        }

        [Fact]
        public void Localizers_GiveChineseTextsAndFallBackToBaseText()
        {
            // Both localizers must map the same ids to the same texts.
            PreviewLocalizer[] cn = { new DevLocalization(), new DevFunc.SlcCnPrint() };
            foreach (PreviewLocalizer l in cn)
            {
                Assert.Equal("打印", l.GetLocalizedString((PreviewStringId)10));
                Assert.Equal("第{0}页/共{1}页", l.GetLocalizedString((PreviewStringId)92));
                Assert.Equal("页面", l.GetLocalizedString((PreviewStringId)208));
                // An id with no Chinese text falls back to the base localizer, which here returns
                // the id number as text.
                Assert.Equal("5", l.GetLocalizedString((PreviewStringId)5));
            }
            GridLocalizer g = new DevFunc.DlCnXtraGrid();
            Assert.Equal("选择图片", g.GetLocalizedString((GridStringId)51));
            Assert.Equal("52", g.GetLocalizedString((GridStringId)52));
        }
    }
}
