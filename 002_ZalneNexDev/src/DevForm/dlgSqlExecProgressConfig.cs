using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ZalneNex.Dev.DevForm
{
	/// <summary>
	/// 设置每次处理的网络包数目（SqlExecWorkerBase读取），保存在库的配置文件（Utility.Ini）[SqlExec] NetHandleCount
	/// </summary>
	public class dlgSqlExecProgressConfig : XtraForm
	{
		private const string SECTION = "SqlExec";
		private const string KEY = "NetHandleCount";

		private LabelControl labelCount;
		private TextEdit textEditCount;
		private SimpleButton simpleButtonOK;
		private SimpleButton simpleButtonCancel;

		/// <summary>
		/// 保存的网络包数目，未保存时为50
		/// </summary>
		public static int LoadConfig()
		{
			return new ZalneNex.Utility.Ini().IniReadInt(SECTION, KEY, 50);
		}

		/// <summary>
		/// 显示设置对话框；确定且输入为正整数时保存并返回true
		/// </summary>
		public static new bool Show()
		{
			using (dlgSqlExecProgressConfig dlg = new dlgSqlExecProgressConfig())
			{
				dlg.textEditCount.Text = LoadConfig().ToString();
				int nCount;
				if (dlg.ShowDialog() != DialogResult.OK || !int.TryParse(dlg.textEditCount.Text.Trim(), out nCount) || nCount <= 0)
					return false;
				new ZalneNex.Utility.Ini().IniWriteInt(SECTION, KEY, nCount);
				return true;
			}
		}

		public dlgSqlExecProgressConfig()
		{
			this.labelCount = new LabelControl();
			this.textEditCount = new TextEdit();
			this.simpleButtonOK = new SimpleButton();
			this.simpleButtonCancel = new SimpleButton();

			this.labelCount.Location = new Point(14, 17);
			this.labelCount.Text = "每次处理的网络包数目：";
			this.textEditCount.Location = new Point(160, 14);
			this.textEditCount.Size = new Size(100, 20);
			this.simpleButtonOK.Location = new Point(92, 48);
			this.simpleButtonOK.Size = new Size(80, 24);
			this.simpleButtonOK.Text = "确定(&O)";
			this.simpleButtonOK.DialogResult = DialogResult.OK;
			this.simpleButtonCancel.Location = new Point(180, 48);
			this.simpleButtonCancel.Size = new Size(80, 24);
			this.simpleButtonCancel.Text = "取消(&C)";
			this.simpleButtonCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.simpleButtonOK;
			this.CancelButton = this.simpleButtonCancel;
			this.ClientSize = new Size(276, 84);
			this.Controls.AddRange(new Control[] { this.labelCount, this.textEditCount, this.simpleButtonOK, this.simpleButtonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "处理配置";
		}
	}
}
