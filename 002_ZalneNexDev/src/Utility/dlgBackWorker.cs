/*
 * Runs one caller-supplied job through a BackWorker when the button is pressed, and shows elapsed
 * time and progress messages until the job ends. m_nStatus drives the dialog: 0 not started, 1
 * running, 2 succeeded, 3 failed. The button click moves the status from 0 to 1 and starts the
 * worker. The worker's handler sets 2 or 3 from the result of eProgressFunc, and a 100 ms timer
 * turns that into the final text, sound and button state. The same button then closes the dialog
 * with OK or Cancel, and FormClosing blocks closing while the job runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ZalneNex;
using ZalneNex.MelbeTor;

namespace ZalneNex.Dev.Utility
{
	/// <summary>
	/// Summary description for dlgBackWorker.
	/// </summary>
	public class dlgBackWorker : XtraForm
	{
		public delegate bool ProgressFuncDelegate();
		/// <summary>
		/// The job the worker runs; returning true means success. It must be attached before the
		/// button is pressed.
		/// </summary>
		public event ProgressFuncDelegate eProgressFunc;

		/// <summary>
		/// These texts are read in Load, so a caller must set them before the form is shown.
		/// </summary>
		public string m_strTitleForm = "更新进度";
		public string m_strTitleInit = "更新进度（可能需要几秒至几十几分钟）";
		public string m_strMsgInit = "数据库更新...";
		public string m_strMsgRunning = "正在更新中......";
		public string m_strMsgSucceed = "恭喜，更新成功，请继续操作！";
		public string m_strMsgFailed = "对不起，更新失败，请重新安装，或者联系服务人员解决！";

		private System.Windows.Forms.Timer m_timer;
		private DateTime m_dtStart;
		private int m_nStatus;
		BackWorker m_work;

		#region Designer
		private System.ComponentModel.IContainer components;
		private GroupControl groupControlMsg;
		private MarqueeProgressBarControl marqueeProgressBarControl1;
		private System.Windows.Forms.Timer timer1;
		private LabelControl labelControlTime;
		public SimpleButton simpleButton执行;
		public LabelControl labelControlMsg;
		public LabelControl labelControlElapseTime;
		#endregion

		public dlgBackWorker()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void dlgBackWorker_Load(object sender, System.EventArgs e)
		{
			this.Text = m_strTitleForm;
			this.groupControlMsg.Text = m_strTitleInit;
			this.labelControlMsg.Text = m_strMsgInit;

			this.FormClosing += new FormClosingEventHandler(dlgBackWorker_FormClosing);

			// The timer is created stopped; the button click starts it, so it measures from the
			// click.
			m_timer = new System.Windows.Forms.Timer();
			m_timer.Interval = 100;
			m_timer.Tick += new System.EventHandler(this.m_timer_Tick);

			m_work = new BackWorker();
			m_work.eWorker += new BackWorker.WorkerHandler(m_work_eWorker);
			m_work.eProgress += new BackWorker.DelegateProgress(m_work_eProgress);
		}

		void m_work_eProgress(object oMsg)
		{
			// The message arrives as the user state passed by ReportProgress; anything that is not
			// a string clears the label.
			this.labelControlMsg.Text = oMsg as string;
		}
		protected void dlgBackWorker_FormClosing(object sender, FormClosingEventArgs e)
		{
			// While running (status 1) the close is cancelled, so the window cannot be shut
			// mid-job; otherwise the result follows the status, for example closing after a
			// failure returns Cancel.
			switch (this.m_nStatus)
			{
				case 2:
					this.DialogResult = DialogResult.OK;
					break;
				case 0:
				case 3:
					this.DialogResult = DialogResult.Cancel;
					break;
				default:
					e.Cancel = true;
					break;
			}
		}
		protected bool m_work_eWorker(object sender, params object[] args)
		{
			// With no handler attached, the job counts as a success, and a handler that throws
			// counts as a failure. The status written here is picked up by the timer, which
			// updates the controls.
			if (eProgressFunc != null)
			{
				try
				{
					if (eProgressFunc())
					{
						this.m_nStatus = 2;
					}
					else
					{
						this.m_nStatus = 3;
					}
				}
				catch
				{
					this.m_nStatus = 3;
					throw;
				}
			}
			else
			{
				this.m_nStatus = 2;
			}
			// The job's outcome travels through m_nStatus, not through this return value.
			return true;
		}

		public void ReportProgress(string strMsg)
		{
			// The percentage is always 0; only the message is used, and it reaches
			// m_work_eProgress. m_work exists only after Load has run.
			this.m_work.m_worker.ReportProgress(0, strMsg);
			ZalneNex.PublicFunc.ShowLog(strMsg);
		}
		protected void m_timer_Tick(object sender, System.EventArgs e)
		{
			TimeSpan totalTime = DateTime.Now.Subtract(this.m_dtStart);
			// While running, only the clock label changes.
			if (m_nStatus == 1)
			{
				labelControlTime.Text = string.Format("{0:00}:{1:00}:{2:000}", System.Math.Truncate(totalTime.TotalMinutes), totalTime.Seconds, totalTime.Milliseconds);
			}
			else if (m_nStatus == 2)
			{
				// Stopping the timer first makes this block run once per job.
				this.m_timer.Stop();
				labelControlTime.Text = string.Format("{0:00}:{1:00}:{2:000}", System.Math.Truncate(totalTime.TotalMinutes), totalTime.Seconds, totalTime.Milliseconds);
				this.labelControlMsg.Text = m_strMsgSucceed;
				this.simpleButton执行.Enabled = true;
				this.simpleButton执行.Text = "完成(&Y)";
				ZalneNex.PublicFunc.PlayOKSound();
				this.marqueeProgressBarControl1.Properties.Stopped = true;
				ZalneNex.PublicFunc.ShowLog(m_strMsgSucceed);
			}
			else if (m_nStatus == 3)
			{
				// On failure the time label is not refreshed, so it keeps the last value shown
				// while running.
				this.m_timer.Stop();
				this.labelControlMsg.Text = m_strMsgFailed;
				this.simpleButton执行.Enabled = true;
				this.simpleButton执行.Text = "退出(&C)";
				ZalneNex.PublicFunc.PlayErrorSound();
				this.marqueeProgressBarControl1.Properties.Stopped = true;
				ZalneNex.PublicFunc.ShowLog(m_strMsgFailed);
			}
		}

		private void simpleButton更新_Click(object sender, System.EventArgs e)
		{
			// On the first press the job starts, with m_dtStart set before the timer starts so the
			// first tick measures from here. Later presses, once the timer has re-enabled the
			// button, close the dialog with the result.
			if (m_nStatus == 0)
			{
				this.m_dtStart = DateTime.Now;
				m_timer.Start();
				m_nStatus = 1;
				// Disabling the button blocks a second start while running; the timer re-enables
				// it once the status becomes 2 or 3.
				this.simpleButton执行.Enabled = false;
				this.marqueeProgressBarControl1.Properties.Stopped = false;
				this.m_work.Start();
			}
			else if (m_nStatus == 2)
			{
				this.DialogResult = DialogResult.OK;
			}
			else if (m_nStatus == 3)
			{
				this.DialogResult = DialogResult.Cancel;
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
			this.components = new System.ComponentModel.Container();
			this.simpleButton执行 = new DevExpress.XtraEditors.SimpleButton();
			this.groupControlMsg = new DevExpress.XtraEditors.GroupControl();
			this.marqueeProgressBarControl1 = new DevExpress.XtraEditors.MarqueeProgressBarControl();
			this.labelControlTime = new DevExpress.XtraEditors.LabelControl();
			this.labelControlElapseTime = new DevExpress.XtraEditors.LabelControl();
			this.labelControlMsg = new DevExpress.XtraEditors.LabelControl();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.groupControlMsg)).BeginInit();
			this.groupControlMsg.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBarControl1.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// simpleButton执行
			// 
			this.simpleButton执行.Location = new System.Drawing.Point(230, 130);
			this.simpleButton执行.Name = "simpleButton执行";
			this.simpleButton执行.Size = new System.Drawing.Size(87, 24);
			this.simpleButton执行.TabIndex = 1;
			this.simpleButton执行.Text = "执行(&Y)";
			this.simpleButton执行.Click += new System.EventHandler(this.simpleButton更新_Click);
			// 
			// groupControlMsg
			// 
			this.groupControlMsg.Controls.Add(this.marqueeProgressBarControl1);
			this.groupControlMsg.Controls.Add(this.labelControlTime);
			this.groupControlMsg.Controls.Add(this.labelControlElapseTime);
			this.groupControlMsg.Controls.Add(this.labelControlMsg);
			this.groupControlMsg.Location = new System.Drawing.Point(14, 14);
			this.groupControlMsg.Name = "groupControlMsg";
			this.groupControlMsg.Size = new System.Drawing.Size(303, 110);
			this.groupControlMsg.TabIndex = 2;
			this.groupControlMsg.Text = "更新进度（可能需要几秒至几十几分钟）";
			// 
			// marqueeProgressBarControl1
			// 
			this.marqueeProgressBarControl1.EditValue = 0;
			this.marqueeProgressBarControl1.Location = new System.Drawing.Point(6, 52);
			this.marqueeProgressBarControl1.Name = "marqueeProgressBarControl1";
			this.marqueeProgressBarControl1.Properties.Stopped = true;
			this.marqueeProgressBarControl1.Size = new System.Drawing.Size(291, 18);
			this.marqueeProgressBarControl1.TabIndex = 3;
			// 
			// labelControlTime
			// 
			this.labelControlTime.Appearance.Options.UseTextOptions = true;
			this.labelControlTime.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
			this.labelControlTime.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.labelControlTime.Location = new System.Drawing.Point(72, 28);
			this.labelControlTime.Name = "labelControlTime";
			this.labelControlTime.Size = new System.Drawing.Size(226, 14);
			this.labelControlTime.TabIndex = 2;
			this.labelControlTime.Text = "00:00:000";
			// 
			// labelControlElapseTime
			// 
			this.labelControlElapseTime.Location = new System.Drawing.Point(6, 28);
			this.labelControlElapseTime.Name = "labelControlElapseTime";
			this.labelControlElapseTime.Size = new System.Drawing.Size(60, 14);
			this.labelControlElapseTime.TabIndex = 2;
			this.labelControlElapseTime.Text = "处理时间：";
			// 
			// labelControlMsg
			// 
			this.labelControlMsg.Location = new System.Drawing.Point(6, 76);
			this.labelControlMsg.Name = "labelControlMsg";
			this.labelControlMsg.Size = new System.Drawing.Size(84, 14);
			this.labelControlMsg.TabIndex = 2;
			this.labelControlMsg.Text = "数据库更新......";
			// 
			// dlgBackWorker
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(331, 166);
			this.Controls.Add(this.groupControlMsg);
			this.Controls.Add(this.simpleButton执行);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgBackWorker";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "软件数据库更新";
			this.Load += new System.EventHandler(this.dlgBackWorker_Load);
			((System.ComponentModel.ISupportInitialize)(this.groupControlMsg)).EndInit();
			this.groupControlMsg.ResumeLayout(false);
			this.groupControlMsg.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBarControl1.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
