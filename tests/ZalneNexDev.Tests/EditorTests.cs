/*
 * Tests the Dev editor helpers on DevExpress editors; where a popup or button is needed, the
 * editor is shown on a form. The date-combo theory runs in both languages and compares each combo
 * index with ranges computed here from today. It also counts callbacks, including those from
 * picker edits and with AutoRefreshDateComboEvent off. FormatBetweenDateTime is checked as text,
 * and then run on an in-memory SQLite database loaded by reflection. The rest covers the
 * button-edit clear button, the empty checks that show an error box through DevUi.Answer, CalcEdit
 * colour and rounding, and wait dialogs. Static settings changed here, such as
 * AutoRefreshDateComboEvent and WAIT_DIALOG_TIMEOUT, are set back straight afterwards.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Xunit;
using ZalneNex.Dev;
using FormatType = ZalneNex.Dev.DevDateEdit.FormatType;

namespace ZalneNexDev.Tests
{
    /// <summary>DevDateEdit, DevButtonEditFinder, DevFunc edit checks, Round and wait dialogs.</summary>
    public class EditorTests
    {
        /// <summary>
        /// Gives the last second of d's month; for any day in a 30-day month that is day 30 at
        /// 23:59:59.
        /// </summary>
        static DateTime EndOfMonth(DateTime d) { return new DateTime(d.Year, d.Month, DateTime.DaysInMonth(d.Year, d.Month), 23, 59, 59); }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DateCombo_SetsEachRangeAndCallsBackOncePerChange(bool english)
        {
            DevUi.InLanguage(english, () =>
            {
                DateEdit d1 = new DateEdit(), d2 = new DateEdit();
                ComboBoxEdit combo = new ComboBoxEdit();
                int calls = 0;
                // SetDateCombo fills the combo and selects the 30-day item without calling back,
                // so calls stays 0.
                DevDateEdit.SetDateCombo(d1, d2, combo, (s, e) => calls++);
                // endToday is today at 23:59:59, the upper bound of every range that ends today.
                DateTime today = DateTime.Today, endToday = today.AddDays(1).AddSeconds(-1);
                DateTime lastMonth = today.AddMonths(-1);
                // Maps a month to the first month of its quarter; month 5 gives 4, so the quarter
                // runs from day 1 of month 4 to the end of month 6.
                int quarterStart = new[] { 1, 1, 1, 4, 4, 4, 7, 7, 7, 10, 10, 10 }[today.Month - 1];
                Assert.Equal(english ? "Last 30 Days" : "近30天", combo.Text);
                Assert.Equal(new object[] { today.AddDays(-30), endToday }, new[] { d1.EditValue, d2.EditValue });
                Assert.Equal(0, calls);

                // The expected ranges for combo indexes 0 to 5 in order: today, last 30 days, this
                // month, last month, this quarter and this year.
                DateTime[][] ranges =
                {
                    new[] { today, endToday },
                    new[] { today.AddDays(-30), endToday },
                    new[] { new DateTime(today.Year, today.Month, 1), EndOfMonth(today) },
                    new[] { new DateTime(lastMonth.Year, lastMonth.Month, 1), EndOfMonth(lastMonth) },
                    new[] { new DateTime(today.Year, quarterStart, 1), EndOfMonth(new DateTime(today.Year, quarterStart + 2, 1)) },
                    new[] { new DateTime(today.Year, 1, 1), new DateTime(today.Year, 12, 31, 23, 59, 59) },
                };
                for (int i = 0; i < ranges.Length; i++)
                {
                    // Each index change calls back exactly once, so calls equals i + 1.
                    combo.SelectedIndex = i;
                    Assert.Equal(new object[] { ranges[i][0], ranges[i][1] }, new[] { d1.EditValue, d2.EditValue });
                    Assert.Equal(i + 1, calls);
                    Assert.True(d1.Enabled && d2.Enabled);
                }
                // "All" disables both pickers and keeps their values.
                combo.SelectedIndex = 6;
                Assert.Equal(new object[] { ranges[5][0], ranges[5][1] }, new[] { d1.EditValue, d2.EditValue });
                Assert.False(d1.Enabled || d2.Enabled);
                Assert.Equal(7, calls);
                // A picker's own change calls back once; with AutoRefreshDateComboEvent off nothing calls back.
                d1.EditValue = today;
                Assert.Equal(8, calls);
                // The flag is static and is set back to true straight afterwards.
                DevDateEdit.AutoRefreshDateComboEvent = false;
                combo.SelectedIndex = 0;
                DevDateEdit.AutoRefreshDateComboEvent = true;
                Assert.Equal(8, calls);
            });
        }

        /// <summary>Picks a day in the calendar of the open drop-down (Mono keeps tool strips in ToolStripManager.toolstrips).</summary>
        static void PickInPopup(DateTime day)
        {
            List<WeakReference> strips = (List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The last visible drop-down is the one just opened by the button click.
            ToolStripDropDown drop = strips.Select(w => w.Target).OfType<ToolStripDropDown>().Last(d => d.Visible);
            MonthCalendar cal = (MonthCalendar)((ToolStripControlHost)drop.Items[0]).Control;
            // Invokes OnDateSelected with a one-day range as a user click would, and the drop-down
            // must close as a result.
            typeof(MonthCalendar).GetMethod("OnDateSelected", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cal, new object[] { new DateRangeEventArgs(day, day) });
            Assert.False(drop.Visible);
        }

        [Fact]
        public void InitDateTime_FormatsByLanguageAndPopupPickKeepsTime()
        {
            DateTime init = new DateTime(2013, 1, 3, 14, 5, 6);
            DateEdit en = new DateEdit();
            DevUi.InLanguage(true, () => DevDateEdit.InitDateTime(en, init));
            // In English, InitDateTime uses the standard "F" pattern for both display and mask.
            Assert.Equal(new[] { "F", "F" }, new[] { en.Properties.DisplayFormat.FormatString, en.Properties.Mask.EditMask });
            Assert.Equal(DevExpress.Utils.FormatType.DateTime, en.Properties.DisplayFormat.FormatType);

            DateEdit de = new DateEdit();
            using (DevUi.Shown(de))
            {
                // The third argument gives the yyyy-MM-dd HH:mm:ss formats and disallows null
                // input.
                DevDateEdit.InitDateTime(de, init, true);
                Assert.Equal(DefaultBoolean.False, de.Properties.AllowNullInput);
                Assert.Equal("2013-01-03 14:05:06", de.Text);
                Assert.Equal(new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss" }, new[] { de.Properties.DisplayFormat.FormatString, de.Properties.Mask.EditMask });
                // The first value after the popup is the calendar's pick: its date with the time from before.
                de.Controls.OfType<Button>().Single().PerformClick();
                PickInPopup(new DateTime(2013, 2, 10));
                Assert.Equal(new DateTime(2013, 2, 10, 14, 5, 6), de.EditValue);
                // Later values are kept exactly as given; only the pick from the popup takes the
                // earlier time.
                de.EditValue = new DateTime(2013, 2, 11);
                Assert.Equal(new DateTime(2013, 2, 11), de.EditValue);
            }
        }

        [Fact]
        public void FormatBetweenDateTimeAndFormatDateTime_GiveSqlRanges()
        {
            DateTime s = new DateTime(2013, 1, 3, 8, 30, 0), e = new DateTime(2013, 1, 5, 17, 45, 10, 500);
            DateEdit ds = new DateEdit { EditValue = s }, de = new DateEdit { EditValue = e };
            // Date drops the time, FullDate ends at the last millisecond of the end day, and
            // DateTime keeps the seconds but drops e's 500 ms.
            string[] expected = { "between '2013-01-03' and '2013-01-05'", "between '2013-01-03' and '2013-01-05 23:59:59.999'", "between '2013-01-03 08:30:00' and '2013-01-05 17:45:10'" };
            FormatType[] formats = { FormatType.Date, FormatType.FullDate, FormatType.DateTime };
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(expected[i], DevDateEdit.FormatBetweenDateTime(ds, de, formats[i]));
                // With a field name, the field is wrapped in strftime: date only for Date, and
                // date and time for the other formats.
                Assert.Equal((i == 0 ? "strftime('%Y-%m-%d', d.BillDate) " : "strftime('%Y-%m-%d %H:%M:%S', d.BillDate) ") + expected[i], DevDateEdit.FormatBetweenDateTime(ds, de, formats[i], "d.BillDate"));
            }
            // On SQLite (Mono's own provider) a date range holds its last day, stored as a date or a date and time.
            using (DbConnection db = (DbConnection)Activator.CreateInstance(Type.GetType("Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756"), "Data Source=:memory:"))
            {
                db.Open();
                DbCommand c = db.CreateCommand();
                // Three rows: a plain date, a date with a time on the month's last day, and the
                // first day of the next month.
                c.CommandText = "create table d (BillDate); insert into d values ('2024-02-10'), ('2024-02-29 18:30:00'), ('2024-03-01')";
                c.ExecuteNonQuery();
                // Counts rows whose BillDate falls between two days of the same month, using the
                // Date format.
                Func<int, int, object> count = (d1, d2) =>
                {
                    c.CommandText = "select count(*) from d where " + DevDateEdit.FormatBetweenDateTime(new DateTime(2024, 2, d1), new DateTime(2024, 2, d2), FormatType.Date, "BillDate");
                    return c.ExecuteScalar();
                };
                // Days 10 to 29 count the plain date and the timed row, because strftime trims it
                // to its date, but not the next month's first day; the range 10 to 10 counts only
                // that day.
                Assert.Equal(new object[] { 2L, 1L }, new[] { count(10, 29), count(10, 10) });
            }

            // Type -1 gives the date, 0 the date and time, 1 the end of the day to the millisecond
            // and 2 the end of the day to the second.
            Assert.Equal(new[] { "2013-01-05", "2013-01-05 17:45:10", "2013-01-05 23:59:59.999", "2013-01-05 23:59:59" },
                new[] { -1, 0, 1, 2 }.Select(n => DevDateEdit.FormatDateTime(de, n)));
            // A type outside -1..2 throws a plain Exception with this message.
            Assert.Equal("nType错误，只能是在-1至2之间！", Assert.Throws<Exception>(() => DevDateEdit.FormatDateTime(e, 3)).Message);
            Assert.Throws<Exception>(() => DevDateEdit.FormatDateTime(e, -2));
        }

        [Fact]
        public void ButtonEditFinder_ButtonClickClearsValue()
        {
            ButtonEdit b = new ButtonEdit();
            int changes = 0;
            DevButtonEditFinder.InitButton(b, "客户", "清除", "(全部)", (s, e) => changes++);
            b.EditValue = "C001";
            using (DevUi.Shown(b))
            {
                Button clear = b.Controls.OfType<Button>().Single();
                clear.PerformClick();
                Assert.Null(b.EditValue);
                Assert.Equal("", b.Text);
                // Two changes: setting "C001", then the clear click.
                Assert.Equal(2, changes);
                Assert.Equal(new object[] { DefaultBoolean.True, "(全部)", ButtonPredefines.Right },
                    new object[] { b.Properties.AllowNullInput, b.Properties.NullText, b.Properties.Buttons[0].Kind });
            }
        }

        [Fact]
        public void EditChecksAndRound_ReportEmptyAndRoundHalfAwayFromZero()
        {
            TextEdit t = new TextEdit { Text = "  " };
            GridLookUpEdit g = new GridLookUpEdit();
            bool empty = false;
            // Whitespace-only text counts as empty, so an error box is shown and true is returned.
            Assert.Equal("出错啦", DevUi.Answer(() => empty = DevFunc.TextEditMsgEmpty(t, "请输入名称")));
            Assert.True(empty);
            t.Text = "x";
            Assert.False(DevFunc.TextEditMsgEmpty(t, "请输入名称"));
            empty = false;
            Assert.Equal("出错啦", DevUi.Answer(() => empty = DevFunc.GridLookUpEditMsgEmpty(g, "请选择")));
            Assert.True(empty);
            // Unlike null, an empty-string EditValue counts as set.
            g.EditValue = "";
            Assert.False(DevFunc.GridLookUpEditMsgEmpty(g, "请选择"));

            CalcEdit c = new CalcEdit();
            DevFunc.SetCalcEditColor(c, Color.Red);
            Assert.Equal(Color.Red, c.ForeColor);
            Assert.True(c.Properties.Appearance.Options.UseFont && c.Properties.Appearance.Font.Bold);
            c.Value = 2.345m;
            // Round returns false when it changed the value (2.345 becomes 2.35 at the default
            // precision) and true when the value was already rounded.
            Assert.False(DevFunc.Round(c));
            Assert.Equal(2.35m, c.Value);
            Assert.True(DevFunc.Round(c));
            c.Value = -2.5m;
            // At 0 decimals, -2.5 becomes -3, rounding half away from zero.
            Assert.False(DevFunc.Round(c, 0));
            Assert.Equal(-3m, c.Value);
        }

        static WaitDialogForm[] WaitDialogs() { return Application.OpenForms.OfType<WaitDialogForm>().ToArray(); }

        [Fact]
        public void WaitDialogs_OnePerFormClosedOnRequestOrTimeout()
        {
            Form f1 = new Form(), f2 = new Form();
            DevFunc.WaitDialogShow(f1, "导入中", "请稍候");
            // A second show for the same form keeps the first dialog and its text.
            DevFunc.WaitDialogShow(f1, "again");
            WaitDialogForm w = WaitDialogs().Single();
            Assert.Equal("导入中", w.Text);
            Assert.Equal("请稍候", w.Controls[0].Text);
            // Showing sets the form's cursor to WaitCursor, and closing sets it back to Arrow.
            Assert.Equal(Cursors.WaitCursor, f1.Cursor);
            DevFunc.WaitDialogClose(f1);
            Assert.Empty(WaitDialogs());
            Assert.Equal(Cursors.Arrow, f1.Cursor);

            // A dialog older than the timeout is closed when the next one is shown.
            DevFunc.WaitDialogShow(f1);
            // The sleep makes f1's dialog older than a zero timeout, so showing f2's dialog closes
            // it and resets f1's cursor.
            Thread.Sleep(20);
            DevFunc.WAIT_DIALOG_TIMEOUT = 0;
            try { DevFunc.WaitDialogShow(f2); }
            finally { DevFunc.WAIT_DIALOG_TIMEOUT = 30; }
            Assert.Equal("加载数据中，请稍等", WaitDialogs().Single().Text);
            Assert.Equal(Cursors.Arrow, f1.Cursor);
            DevFunc.WaitDialogClose(f2);

            // false shows the dialog without blocking.
            DevFunc.ShowWaitDialog(false);
            Assert.Equal("正在查询数据", WaitDialogs().Single().Text);
            DevFunc.CloseWaitDialog();
            Assert.Empty(WaitDialogs());
            // Modal: returns once closed.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                // The timer stops first so the close runs only once; closing the modal dialog lets
                // ShowWaitDialog return.
                timer.Tick += delegate { timer.Stop(); DevFunc.CloseWaitDialog(); };
                timer.Start();
                // The returned dialog's Text is the third argument.
                Assert.Equal("t", DevFunc.ShowWaitDialog(true, "c", "t").Text);
            }
            Assert.Empty(WaitDialogs());
        }
    }
}
