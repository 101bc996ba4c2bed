/*
 * Tests the SQL progress dialog, its config dialog and dlgBackWorker. Worker subclasses report
 * steps through ReportProgress and set a MsgInfo result, and their PostMessageHandler records each
 * status and message posted to them. DevUi.Drive opens a dialog and calls its callback with the
 * open form repeatedly, so callbacks act on what they see and use counters to act in order. Config
 * tests run with config.ini removed and put back afterwards, because the saved handle count is
 * read from there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;
using ZalneNex.Dev.DevForm;
using ZalneNex.Dev.Utility;

namespace ZalneNexDev.Tests
{
    /// <summary>Progress dialogs under Xvfb.</summary>
    public class ProgressTests
    {
        /// <summary>Reports three steps of three, then completes; notes what the dialog's bar showed at the end.</summary>
        class StepWorker : SqlExecWorkerBase
        {
            /// <summary>
            /// Status and message of every post, in order, such as "msRunning 处理中：1 / 3".
            /// </summary>
            public readonly List<string> Posted = new List<string>();
            public string BarAtEnd;

            public StepWorker() : base(null)
            {
                // Three steps in total, matching the loop in m_worker_DoWork.
                m_nTotalCount = 3;
                PostMessageHandler += info =>
                {
                    Posted.Add(info.m_nStatus + " " + info.m_strMsg);
                    // Only the completion post reads the bar; the dialog must still be open then,
                    // or Single throws.
                    if (info.m_nStatus != MsgStatus.msComplete) return;
                    Form dlg = Application.OpenForms.OfType<dlgSqlExecProgress>().Single();
                    ProgressBarControl bar = dlg.Controls[0].Controls.OfType<ProgressBarControl>().Single();
                    // Recorded as "position/maximum", which is "3/3" once every step has been
                    // shown.
                    BarAtEnd = bar.Position + "/" + bar.Properties.Maximum;
                };
            }

            public override void m_worker_DoWork(object sender, DoWorkEventArgs e)
            {
                for (int i = 1; i <= 3; i++)
                {
                    // FormatProgressMsg(i, 3) gives text such as "处理中：2 / 3".
                    m_worker.ReportProgress(i, FormatProgressMsg(i, 3));
                    // A short pause lets each step show before the next.
                    Thread.Sleep(50);
                }
                // The result, not a thrown exception, tells the dialog the run completed.
                e.Result = new MsgInfo(3, 3, "完成", MsgStatus.msComplete);
            }
        }

        [Fact]
        public void SqlExecProgress_ShowsEachStepAndClosesWithTrueWhenComplete()
        {
            StepWorker worker = new StepWorker();

            // Show blocks until the worker finishes and returns true on completion, so all four
            // posts are recorded by the time it returns.
            Assert.True(dlgSqlExecProgress.Show(worker, false));
            Assert.Equal(new[] { "msRunning 处理中：1 / 3", "msRunning 处理中：2 / 3", "msRunning 处理中：3 / 3", "msComplete 完成" }, worker.Posted);
            Assert.Equal("3/3", worker.BarAtEnd);
        }

        /// <summary>Reports one prefixed step, then ends in error.</summary>
        class ErrorWorker : SqlExecWorkerBase
        {
            public readonly List<string> Posted = new List<string>();
            public ErrorWorker() : base(null) { PostMessageHandler += info => Posted.Add(info.m_nStatus + " " + info.m_strMsg); }

            public override void m_worker_DoWork(object sender, DoWorkEventArgs e)
            {
                // The third argument replaces the default prefix, giving "导入：1 / 100".
                m_worker.ReportProgress(1, FormatProgressMsg(1, 100, "导入："));
                e.Result = new MsgInfo(1, 100, "出错", MsgStatus.msError);
            }
        }

        [Fact]
        public void SqlExecProgress_ErrorStopsTheClockAndWaitsForDoubleClick()
        {
            ErrorWorker worker = new ErrorWorker();
            List<string> seen = new List<string>();
            int after = 0;
            // With true as Show's second argument the dialog stays open after the error until the
            // panel is double-clicked, and Show then returns false.
            bool result = DevUi.Drive(() => dlgSqlExecProgress.Show(worker, true), f =>
            {
                // The first child control is the panel with the labels: labels[2] shows the status
                // and labels[1] the elapsed time.
                Control panel = f.Controls[0];
                LabelControl[] labels = panel.Controls.OfType<LabelControl>().ToArray();
                // Nothing is counted until the error text is shown.
                if (labels[2].Text != "出错") return;
                // The third and sixth calls after the error both record the elapsed time; equal
                // texts show the clock stopped.
                if (++after == 3) seen.Add(labels[0].Visible + " " + labels[1].Text);
                if (after < 6) return;
                seen.Add(f.Visible + " " + labels[1].Text);
                // OnDoubleClick is protected, so reflection raises the panel's double-click to
                // close the dialog.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { EventArgs.Empty });
            });
            Assert.False(result);
            Assert.Equal(new[] { "msRunning 导入：1 / 100", "msError 出错" }, worker.Posted);
            Assert.Equal(seen[0], seen[1]);
            Assert.StartsWith("True 用时：", seen[0]);
        }

        static string ConfigIni { get { return Path.Combine(Application.StartupPath, "config.ini"); } }
        /// <summary>
        /// Text the config dialog offered when it was last opened by Config.
        /// </summary>
        static string boxText;

        /// <summary>Notes the count the config dialog offers, types text, presses OK or Cancel.</summary>
        static bool Config(string text, bool ok)
        {
            return DevUi.Drive(dlgSqlExecProgressConfig.Show, f =>
            {
                TextEdit box = f.Controls.OfType<TextEdit>().Single();
                boxText = box.Text;
                box.Text = text;
                // Button 0 is OK and button 1 Cancel.
                f.Controls.OfType<SimpleButton>().ElementAt(ok ? 0 : 1).PerformClick();
            });
        }

        /// <summary>Runs test with no config.ini, then puts the old one back.</summary>
        static void WithoutConfig(Action test)
        {
            // null marks that no config.ini existed, so none is written back.
            byte[] kept = File.Exists(ConfigIni) ? File.ReadAllBytes(ConfigIni) : null;
            File.Delete(ConfigIni);
            try { test(); }
            finally
            {
                File.Delete(ConfigIni);
                if (kept != null) File.WriteAllBytes(ConfigIni, kept);
            }
        }

        [Fact]
        public void SqlExecConfig_SavedCountIsWhatTheWorkerLoads()
        {
            WithoutConfig(() =>
            {
                // With no config.ini a worker starts from 50.
                Assert.Equal(50, new SqlExecWorkerBase(null).m_nSqlNetHandleCount);
                Assert.True(Config("20", true));
                Assert.Equal(20, new SqlExecWorkerBase(null).m_nSqlNetHandleCount);
            });
        }

        [Fact]
        public void SqlExecConfig_CancelOrBadCountKeepsTheSavedCount()
        {
            WithoutConfig(() =>
            {
                // Surrounding spaces are accepted; the next open offers "30".
                Assert.True(Config(" 30 ", true));
                Assert.Equal("50", boxText);
                // Zero, a negative number and non-digits are refused, so Config returns false.
                foreach (string bad in new[] { "0", "-5", "abc" }) Assert.False(Config(bad, true));
                Assert.False(Config("40", false));
                // The last open still offered 30, so neither the refusals nor Cancel changed the
                // saved count.
                Assert.Equal("30", boxText);
                Assert.Equal(30, dlgSqlExecProgressConfig.LoadConfig());
            });
        }

        [Fact]
        public void BackWorker_RunsProgressFuncAndEndsSucceeded()
        {
            using (dlgBackWorker dlg = new dlgBackWorker())
            {
                List<string> shown = new List<string>();
                // Records each text the message label takes, in order.
                dlg.labelControlMsg.TextChanged += (s, e) => shown.Add(dlg.labelControlMsg.Text);
                dlg.eProgressFunc += () => { dlg.ReportProgress("第1步"); Thread.Sleep(200); return true; };
                // The callback clicks the action button whenever it is enabled: the first click
                // starts the work, and once the button reads "完成(&Y)" a click ends the dialog with
                // OK.
                DialogResult r = DevUi.Drive(dlg.ShowDialog, f => { if (dlg.simpleButton执行.Enabled) dlg.simpleButton执行.PerformClick(); });
                Assert.Equal(DialogResult.OK, r);
                Assert.Equal(new[] { dlg.m_strMsgInit, "第1步", dlg.m_strMsgSucceed }, shown);
                Assert.Equal("完成(&Y)", dlg.simpleButton执行.Text);
            }
        }

        [Fact]
        public void BackWorker_ProgressFuncThatThrowsEndsFailed()
        {
            using (dlgBackWorker dlg = new dlgBackWorker())
            {
                // An exception thrown by the function ends the run as failed.
                dlg.eProgressFunc += () => { throw new InvalidOperationException("no database"); };
                DialogResult r = DevUi.Drive(dlg.ShowDialog, f => { if (dlg.simpleButton执行.Enabled) dlg.simpleButton执行.PerformClick(); });
                Assert.Equal(DialogResult.Cancel, r);
                Assert.Equal(dlg.m_strMsgFailed + " 退出(&C)", dlg.labelControlMsg.Text + " " + dlg.simpleButton执行.Text);
            }
        }

        [Fact]
        public void BackWorker_RefusesCloseWhileRunningAndEndsFailed()
        {
            using (dlgBackWorker dlg = new dlgBackWorker())
            using (ManualResetEvent go = new ManualResetEvent(false))
            {
                bool openWhileRunning = false;
                int step = 0;
                // Waits until go is set or 5 s pass; WaitOne returns true once set, so the
                // function returns false and the run fails.
                dlg.eProgressFunc += () => !go.WaitOne(5000);
                DialogResult r = DevUi.Drive(dlg.ShowDialog, f =>
                {
                    // Calls act in order: start, try to close while running, check the dialog
                    // stayed open and release the worker, then click the button once it is enabled
                    // again.
                    switch (step++)
                    {
                        case 0: dlg.simpleButton执行.PerformClick(); break;
                        case 1: dlg.Close(); break;
                        // The Close at step 1 must have been refused: the dialog is still visible
                        // and the button stays disabled while the work runs.
                        case 2: openWhileRunning = dlg.Visible && !dlg.simpleButton执行.Enabled; go.Set(); break;
                        default: if (dlg.simpleButton执行.Enabled) dlg.simpleButton执行.PerformClick(); break;
                    }
                });
                Assert.True(openWhileRunning);
                Assert.Equal(DialogResult.Cancel, r);
                Assert.Equal(dlg.m_strMsgFailed + " 退出(&C)", dlg.labelControlMsg.Text + " " + dlg.simpleButton执行.Text);
            }
        }
    }
}
