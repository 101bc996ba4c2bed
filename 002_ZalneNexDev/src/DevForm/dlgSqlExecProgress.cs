/*
 * Shows a borderless modal progress window while a SQL execution worker runs, and reports whether
 * the run completed. Show hands the worker to a new dialog. Load subscribes to the worker's
 * messages, starts a 100 ms timer and then starts the worker. The message handler and the timer
 * share m_nStatus. Running messages update the label and progress bar, while any other status is
 * stored, and the timer turns a completion into an OK close. After an error the window stays open
 * until the panel is double-clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ZalneNex;
using ZalneNex.MelbeTor;

namespace ZalneNex.Dev.DevForm
{
	/// <summary>
	/// Summary description for dlgSqlExecProgress.
	/// </summary>
	public class dlgSqlExecProgress : DevExpress.XtraEditors.XtraForm
	{
		public static bool Show(SqlExecWorkerBase sqlExec, bool bShowConfig)
		{
			dlgSqlExecProgress dlg = new dlgSqlExecProgress();
			dlg.m_sqlExec = sqlExec;
			dlg.m_bShowConfig = bShowConfig;

			// True only when the timer closed the dialog after a completion status; a close by
			// double-click after an error yields Cancel.
			bool bOK = dlg.ShowDialog() == DialogResult.OK;
			// The worker can outlive the dialog, so the dialog's handler is taken off before the
			// dialog and its timer are disposed.
			sqlExec.PostMessageHandler -= new SqlExecWorkerBase.PostMessage(dlg.m_sqlExec_PostMessageHandler);
			dlg.m_timer.Dispose();
			dlg.Dispose();
			return bOK;
		}

		#region Designer
		private System.ComponentModel.IContainer components;
		private LabelControl labelStatus;
		private PanelControl panelControl1;
		private DateTime m_dtStart;
		private LabelControl labelTime;
		private LabelControl labelControlConfig;
		private ProgressBarControl progressBarControl1;
		#endregion

		public dlgSqlExecProgress()
		{
			InitializeComponent();
		}

		private void dlgSqlExecProgress_Load(object sender, System.EventArgs e)
		{
			FormDrag.AddForm(this, new Point(0, 0));
			// The panel fills the whole form, so mouse events land on the panel rather than the
			// form; they are passed to the form's own handlers so anything listening on the form
			// still receives them.
			this.panelControl1.MouseDown += new MouseEventHandler(this.panelControl1_MouseDown);
			this.panelControl1.MouseMove += new MouseEventHandler(this.panelControl1_MouseMove);
			this.panelControl1.DoubleClick += new EventHandler(this.panelControl1_DoubleClick);

			this.labelControlConfig.Visible = this.m_bShowConfig;

			// Subscribing before the worker is started means no early message is missed, and the
			// worker is started last, after m_dtStart and the timer are set.
			m_sqlExec.PostMessageHandler += new SqlExecWorkerBase.PostMessage(m_sqlExec_PostMessageHandler);

			m_dtStart = DateTime.Now;
			m_timer = new System.Windows.Forms.Timer();
			m_timer.Interval = 100;
			m_timer.Tick += new System.EventHandler(m_timer_Tick);
			m_timer.Start();
			m_sqlExec.Start();
		}

		private void panelControl1_MouseMove(object sender, MouseEventArgs e)
		{
			this.OnMouseMove(e);
		}
		private void panelControl1_MouseDown(object sender, MouseEventArgs e)
		{
			this.OnMouseDown(e);
		}
		private void panelControl1_DoubleClick(object sender, EventArgs e)
		{
			// Only an error lets the user dismiss the window this way; while running, a
			// double-click does nothing.
			if (m_nStatus == SqlExecWorkerBase.MsgStatus.msError)
			{
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		System.Windows.Forms.Timer m_timer;
		SqlExecWorkerBase.MsgStatus m_nStatus;
		private bool m_bShowConfig;
		private SqlExecWorkerBase m_sqlExec;
		void m_timer_Tick(object sender, EventArgs e)
		{
			TimeSpan totalTime = DateTime.Now.Subtract(m_dtStart);
			// Minutes are truncated total minutes, so they are not capped at 59: 75.5 s gives
			// 01:15:500 and 90 minutes gives 90:00:000.
			string strTotalTime = string.Format("{0:00}:{1:00}:{2:000}", System.Math.Truncate(totalTime.TotalMinutes), totalTime.Seconds, totalTime.Milliseconds);
			this.labelTime.Text = string.Format("用时：{0}", strTotalTime);

			// Any non-running status stops the clock, which freezes the elapsed time shown.
			if (m_nStatus != SqlExecWorkerBase.MsgStatus.msRunning)
			{
				m_timer.Stop();
			}
			if (m_nStatus == SqlExecWorkerBase.MsgStatus.msComplete)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Each running message resets the bar's maximum from its total count before setting the
		/// position. Any other status is only stored here and is acted on by the timer on its next
		/// tick.
		/// </summary>
		void m_sqlExec_PostMessageHandler(SqlExecWorkerBase.MsgInfo info)
		{
			if (info.m_nStatus == SqlExecWorkerBase.MsgStatus.msRunning)
			{
				this.labelStatus.Text = info.m_strMsg;
				this.progressBarControl1.Properties.Maximum = info.m_nTotalCount;
				this.progressBarControl1.Position = info.m_nProgress;
			}
			else
			{
				this.labelStatus.Text = info.m_strMsg;
				m_nStatus = info.m_nStatus;
			}
		}

		#region Designer

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgSqlExecProgress));
			DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipItem toolTipItem1 = new DevExpress.Utils.ToolTipItem();
			this.labelStatus = new DevExpress.XtraEditors.LabelControl();
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.labelControlConfig = new DevExpress.XtraEditors.LabelControl();
			this.labelTime = new DevExpress.XtraEditors.LabelControl();
			this.progressBarControl1 = new DevExpress.XtraEditors.ProgressBarControl();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.progressBarControl1.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// labelStatus
			// 
			this.labelStatus.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.labelStatus.Location = new System.Drawing.Point(20, 34);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(178, 20);
			this.labelStatus.TabIndex = 0;
			this.labelStatus.Text = "处理中：准备";
			// 
			// panelControl1
			// 
			this.panelControl1.Controls.Add(this.progressBarControl1);
			this.panelControl1.Controls.Add(this.labelControlConfig);
			this.panelControl1.Controls.Add(this.labelTime);
			this.panelControl1.Controls.Add(this.labelStatus);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(362, 104);
			this.panelControl1.TabIndex = 1;
			// 
			// labelControlConfig
			// 
			this.labelControlConfig.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControlConfig.Appearance.Image")));
			this.labelControlConfig.Appearance.Options.UseImage = true;
			this.labelControlConfig.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.labelControlConfig.Cursor = System.Windows.Forms.Cursors.Hand;
			this.labelControlConfig.Location = new System.Drawing.Point(330, 34);
			this.labelControlConfig.Name = "labelControlConfig";
			this.labelControlConfig.Size = new System.Drawing.Size(20, 18);
			toolTipItem1.Text = "设置处理配置参数，从而根据网速来优惠处理速度";
			superToolTip1.Items.Add(toolTipItem1);
			this.labelControlConfig.SuperTip = superToolTip1;
			this.labelControlConfig.TabIndex = 40;
			this.labelControlConfig.Click += new System.EventHandler(this.labelControlConfig_Click);
			// 
			// labelTime
			// 
			this.labelTime.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.labelTime.Location = new System.Drawing.Point(223, 34);
			this.labelTime.Name = "labelTime";
			this.labelTime.Size = new System.Drawing.Size(97, 20);
			this.labelTime.TabIndex = 0;
			this.labelTime.Text = "用时：0";
			// 
			// progressBarControl1
			// 
			this.progressBarControl1.Location = new System.Drawing.Point(20, 68);
			this.progressBarControl1.Name = "progressBarControl1";
			this.progressBarControl1.Properties.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
			this.progressBarControl1.Size = new System.Drawing.Size(324, 18);
			this.progressBarControl1.TabIndex = 41;
			// 
			// dlgSqlExecProgress
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(362, 104);
			this.Controls.Add(this.panelControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "dlgSqlExecProgress";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "处理进度";
			this.Load += new System.EventHandler(this.dlgSqlExecProgress_Load);
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.progressBarControl1.Properties)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		#endregion

		/// <summary>
		/// The config label is visible only when Show was called with bShowConfig set to true.
		/// </summary>
		private void labelControlConfig_Click(object sender, EventArgs e)
		{
			dlgSqlExecProgressConfig.Show();
		}
	}
}
