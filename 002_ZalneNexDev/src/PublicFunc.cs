/*
 * Thin wrappers over XtraMessageBox that choose an English or Chinese caption from the shared
 * language flag and set the matching buttons and icon.
 */
using System.Windows.Forms;
using ZalneNex;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace ZalneNex.Dev
{
	public class PublicFunc
	{
		/// <summary>
		/// This is read on every call, so a change to the language flag applies to the next message
		/// box.
		/// </summary>
		public static bool m_bIsEnglish { get { return ZalneNex.PublicFunc.m_bIsEnglish; } }

		// 错误提示
		public  static void MsgError(string text)
		{
			string strTitle = "出错啦";
			if (m_bIsEnglish) { strTitle = "ERROR"; }
			XtraMessageBox.Show(text, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		// 消息提示
		public static void MsgInformation(string text)
		{
			string strTitle = "信息";
			if (m_bIsEnglish) { strTitle = "INFORMATION"; }
			XtraMessageBox.Show(text, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		// 消息提示
		public static void MsgSuccess(string text)
		{
			string strTitle = "操作成功";
			if (m_bIsEnglish) { strTitle = "SUCCESSFULL"; }
			XtraMessageBox.Show(text, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		// 询问提示
		public static bool MsgQuestion(string text)
		{
			string strTitle = "确认操作";
			if (m_bIsEnglish) { strTitle = "CONFIRM"; }
			// Returns true only for Yes; any other result gives false.
			return XtraMessageBox.Show(text, strTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}
	}
}
