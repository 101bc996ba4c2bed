/*
 * Runs dlgSelectList modally over a three-row DataTable whose DefaultView is what the query box
 * filters. ShowDialog blocks until the dialog closes, so all interaction happens in the Shown
 * handler. That handler types, sets the query text, and sends Enter. The view counts it sees are
 * copied to locals and checked once ShowDialog has returned OK.
 */
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZalneNex.Ctrl;
using ZalneNex.MelbeTor;

namespace ZalneNex.Tests
{
    public class SelectListTests
    {
        [Fact]
        public void QuickSearchFiltersAsYouTypeAndEnterSelects()
        {
            var dt = new DataTable();
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("名称");
            dt.Columns.Add("简拼");
            dt.Rows.Add(1, "红塔山", "HTS");
            dt.Rows.Add(2, "中华", "ZH");
            dt.Rows.Add(3, "50%红", "50H");
            using (var dlg = new dlgSelectList(dt))
            {
                dlg.AddColumn("ID", "ID", 10);
                dlg.AddColumn("名称", "名称", 100);
                dlg.SelectedID = 2;
                int shown = -1, literal = -1;
                dlg.Shown += delegate
                {
                    // Find with true searches nested controls too; the query box is of type
                    // ElmeRo.
                    var query = (ElmeRo)dlg.Controls.Find("textBoxQuery", true)[0];
                    // Typed right after the dialog opens, the text goes to the query box.
                    FormsTests.Activate(dlg);
                    FormsTests.Press("zh");
                    // The typed "zh" leaves one visible row.
                    shown = dt.DefaultView.Count;
                    // Setting Text directly filters at once: "50%" also leaves one row.
                    query.Text = "50%";
                    literal = dt.DefaultView.Count;
                    // The spaces around "h" are part of the test; Enter then closes with a
                    // selection.
                    query.Text = " h ";
                    // Pending messages are processed before the key is sent.
                    Application.DoEvents();
                    // OnKeyDown is protected, so it is invoked through reflection on the form
                    // itself, which handles Enter as a confirm.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(dlg, new object[] { new KeyEventArgs(Keys.Enter) });
                };
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                Assert.Equal(1, shown);
                Assert.Equal(1, literal);
                // The dialog closes with OK and the view shows all three rows again. The chosen
                // row is 红塔山, not the preset SelectedID 2.
                Assert.Equal(3, dt.DefaultView.Count);
                Assert.Equal("红塔山", dlg.SelectedRow.Cells["名称"].Value);
            }
        }
    }
}
