using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;
using ZalneNex.Dev.DevForm;

namespace ZalneNexDev.Tests
{
    /// <summary>Progress dialogs under Xvfb.</summary>
    public class ProgressTests
    {
        /// <summary>Reports three steps of three, then completes; notes what the dialog's bar showed at the end.</summary>
        class StepWorker : SqlExecWorkerBase
        {
            public readonly List<string> Posted = new List<string>();
            public string BarAtEnd;

            public StepWorker() : base(null)
            {
                m_nTotalCount = 3;
                PostMessageHandler += info =>
                {
                    Posted.Add(info.m_nStatus + " " + info.m_strMsg);
                    if (info.m_nStatus != MsgStatus.msComplete) return;
                    Form dlg = Application.OpenForms.OfType<dlgSqlExecProgress>().Single();
                    ProgressBarControl bar = dlg.Controls[0].Controls.OfType<ProgressBarControl>().Single();
                    BarAtEnd = bar.Position + "/" + bar.Properties.Maximum;
                };
            }

            public override void m_worker_DoWork(object sender, DoWorkEventArgs e)
            {
                for (int i = 1; i <= 3; i++)
                {
                    m_worker.ReportProgress(i, FormatProgressMsg(i, 3));
                    Thread.Sleep(50);
                }
                e.Result = new MsgInfo(3, 3, "完成", MsgStatus.msComplete);
            }
        }

        [Fact]
        public void SqlExecProgress_ShowsEachStepAndClosesWithTrueWhenComplete()
        {
            StepWorker worker = new StepWorker();

            Assert.True(dlgSqlExecProgress.Show(worker, false));
            Assert.Equal(new[] { "msRunning 处理中：1 / 3", "msRunning 处理中：2 / 3", "msRunning 处理中：3 / 3", "msComplete 完成" }, worker.Posted);
            Assert.Equal("3/3", worker.BarAtEnd);
        }
    }
}
