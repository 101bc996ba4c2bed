/*
 * DevUi lets these tests drive modal Windows Forms UI under Xvfb. A Windows Forms timer polls the
 * topmost open form and acts on it while the blocking call runs its own message loop.
 * DevMsgHelpTests uses this to answer the Dev message boxes, checking their title in each language
 * and the Yes/No result. It also reads help entries from a resource embedded in this assembly
 * through XmlHelp. BackWorker runs under a WindowsFormsSynchronizationContext, with messages
 * pumped until the worker stops so that its events reach the test thread. InLanguage sets the
 * global English flag and always resets it to false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using Xunit;
using ZalneNex.Dev;
using ZalneNex.Dev.Utility;
using DevPublic = ZalneNex.Dev.PublicFunc;

namespace ZalneNexDev.Tests
{
    /// <summary>UI helpers for the 002 tests under Xvfb.</summary>
    static class DevUi
    {
        /// <summary>
        /// Ten rounds of DoEvents with 5 ms sleeps give posted messages and timers time to run.
        /// </summary>
        public static void Pump() { for (int i = 0; i < 10; i++) { Application.DoEvents(); Thread.Sleep(5); } }

        public static Form Shown(params Control[] ctrls)
        {
            Form f = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(50, 50), Size = new Size(500, 300) };
            // Each control is placed 30 px below the last one, using the count of controls already
            // added.
            foreach (Control c in ctrls) { c.Top = f.Controls.Count * 30; f.Controls.Add(c); }
            f.Show();
            Pump();
            return f;
        }

        /// <summary>Runs show while a timer hands the top form to tick every 100 ms (disposes it after 10 s).</summary>
        public static T Drive<T>(Func<T> show, Action<Form> tick)
        {
            // Counts ticks; after 100 ticks (about 10 s at 100 ms) the top form is disposed so
            // that a stuck modal call returns.
            int n = 0;
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 })
            {
                t.Tick += delegate
                {
                    // The last open form is taken as the top one, which is the message box while
                    // one is shown.
                    Form f = Application.OpenForms.Cast<Form>().LastOrDefault();
                    if (f == null) return;
                    if (++n > 100) f.Dispose();
                    else tick(f);
                };
                t.Start();
                // show blocks in the modal loop, and the timer ticks run inside it; the using
                // disposes the timer once show returns.
                return show();
            }
        }

        /// <summary>Runs show while a timer clicks the button labelled answer on the message box it opens; gives the box's title.</summary>
        public static string Answer(Action show, string answer = "OK")
        {
            string title = null;
            Drive(() => { show(); return 0; }, box =>
            {
                // Once title is set no other button is looked for, so only one click is made; "&"
                // is removed so that labels such as "&Yes" match "Yes".
                Button b = title != null ? null : box.Controls.OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == answer);
                if (b == null) return;
                // The title is read before the click closes the box.
                title = box.Text;
                b.PerformClick();
            });
            return title;
        }

        /// <summary>Runs a test step in the given language, then back to Chinese.</summary>
        public static void InLanguage(bool english, Action step)
        {
            // m_bIsEnglish is a static flag read by the code under test; the finally resets it to
            // false even when the step fails.
            ZalneNex.PublicFunc.m_bIsEnglish = english;
            try { step(); }
            finally { ZalneNex.PublicFunc.m_bIsEnglish = false; }
        }
    }

    /// <summary>Dev message boxes, XmlHelp/HelpInfo, BackWorker.</summary>
    public class DevMsgHelpTests
    {
        [Fact]
        public void MessageBoxes_TitleFollowsLanguageAndOnlyYesConfirms()
        {
            // no starts as true, so only the No answer can turn it false.
            bool yes = false, no = true;
            Assert.Equal("出错啦", DevUi.Answer(() => DevPublic.MsgError("e")));
            Assert.Equal("信息", DevUi.Answer(() => DevPublic.MsgInformation("i")));
            Assert.Equal("操作成功", DevUi.Answer(() => DevPublic.MsgSuccess("s")));
            Assert.Equal("确认操作", DevUi.Answer(() => yes = DevPublic.MsgQuestion("q"), "Yes"));
            DevUi.Answer(() => no = DevPublic.MsgQuestion("q"), "No");
            Assert.True(yes);
            Assert.False(no);
            DevUi.InLanguage(true, () =>
            {
                Assert.Equal("ERROR", DevUi.Answer(() => DevPublic.MsgError("e")));
                Assert.Equal("INFORMATION", DevUi.Answer(() => DevPublic.MsgInformation("i")));
                Assert.Equal("SUCCESSFULL", DevUi.Answer(() => DevPublic.MsgSuccess("s")));
                Assert.Equal("CONFIRM", DevUi.Answer(() => DevPublic.MsgQuestion("q"), "No"));
            });
        }

        [Fact]
        public void XmlHelp_FindsTitleAndTextOfIdElementInCallersResource()
        {
            // The name of the help XML resource embedded in this test assembly.
            XmlHelp.ResourceFile = "ZalneNexDev.Tests.help.xml";
            HelpInfo h = XmlHelp.FindHelp("1");
            // The returned HelpID is "ID_" followed by the requested id.
            Assert.Equal(new[] { "ID_1", "新建", "新建一张单据" }, new[] { h.HelpID, h.Title, h.Text });
            // The text stops at the first child element; an id with no element leaves both empty.
            h = XmlHelp.FindHelp("10");
            Assert.Equal(new[] { "保存", "保存当前单据" }, new[] { h.Title, h.Text });
            h = XmlHelp.FindHelp("2");
            Assert.Equal(new[] { "", "" }, new[] { h.Title, h.Text });
            // Init sets up the program's default tool tips: HTML text, super tips.
            XmlHelp.Init();
            Assert.Equal(new object[] { true, ToolTipType.SuperTip }, new object[] { ToolTipController.DefaultController.AllowHtmlText, ToolTipController.DefaultController.ToolTipType });
        }

        static List<string> Run(BackWorker w)
        {
            List<string> seen = new List<string>();
            // The progress payload is the object[] given to ReportProgress, joined with spaces.
            w.eProgress += o => seen.Add(string.Join(" ", (object[])o));
            // The completion event carries the worker's result and the constructor arguments,
            // including any changes the worker made to them.
            w.eComplete += (r, args) => seen.Add(r + " " + string.Join(" ", args));
            w.Start();
            // Pumps until m_worker is no longer busy, for at most 300 rounds; the final pump
            // delivers events posted as it finished.
            for (int i = 0; i < 300 && w.m_worker.IsBusy; i++) DevUi.Pump();
            DevUi.Pump();
            return seen;
        }

        [Fact]
        public void BackWorker_ReportsProgressAndCompletesWithWorkersResult()
        {
            SynchronizationContext old = SynchronizationContext.Current;
            // A Windows Forms context on the test thread lets the Pump calls deliver events raised
            // through it; the old context is restored in the finally.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                BackWorker w = new BackWorker("rows", 0);
                w.eWorker += (s, args) =>
                {
                    // args[1] is overwritten at each step, so completion shows the last value:
                    // "True rows 2".
                    for (int i = 1; i <= 2; i++) { args[1] = i; ((BackWorker)s).ReportProgress("step", i); }
                    return true;
                };
                Assert.Equal(new[] { "step 1", "step 2", "True rows 2" }, Run(w));
                w = new BackWorker("x");
                w.eWorker += (s, args) => false;
                Assert.Equal(new[] { "False x" }, Run(w));
                // No worker attached: completes with false.
                Assert.Equal(new[] { "False " }, Run(new BackWorker()));
            }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
        }
    }
}
