/*
 * Drops key presses that a scanner sends right after Enter while a given control has focus.
 * Settings come from the INI section scanner-suffix. Init builds a handler only when use is
 * nonzero and suffix lists at least one usable key code. The handler hooks the form's KeyDown with
 * KeyPreview on. Any listed key arriving within interval milliseconds of the last Enter is
 * suppressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace ZalneNex.Utility {
	public class DlScannerSuffixHandler {
		private readonly string CONFIG_SEC = "scanner-suffix";

		/// <summary>
		/// Static, so the most recent Init sets logging for every handler.
		/// </summary>
		private static bool m_bLog;

		/// <summary>
		/// Starts at creation time, so listed keys are also swallowed during the first interval
		/// after the handler is built.
		/// </summary>
		private DateTime m_dtLastEnter = DateTime.Now;
		private Form m_form;
		private Control m_text;
		private int m_interval = 100;
		private List<int> m_listSuffix;

		/// <summary>
		/// Returns a new handler, or null when it is disabled or nothing can be filtered. Suffix
		/// parts are hexadecimal codes, and only 1 to 127 are kept. For example, "9,1B,,FF" yields
		/// 9 and 27: the empty part is skipped and FF is out of range.
		/// </summary>
		public DlScannerSuffixHandler Init(Form form, Control text) {
			if (IniEx.IniReadInt(CONFIG_SEC, "use", 0) == 0) {
				return null;
			}

			m_bLog = (IniEx.IniReadInt(CONFIG_SEC, "log", 0) == 1);

			int interval = IniEx.IniReadInt(CONFIG_SEC, "interval", 100);
			string strSuffix = IniEx.IniReadValue(CONFIG_SEC, "suffix", "");
			if (string.IsNullOrEmpty(strSuffix)) {
				return null;
			}

			string[] asKey = strSuffix.Split(',');
			List<int> listKey = new List<int>();
			foreach (string s in asKey) {
				if (s.Length > 0) {
					int n = Convert.ToInt32(s, 16);
					if (n > 0 && n < 128) {
						listKey.Add(n);
					}
				}
			}

			if (listKey.Count <= 0) {
				return null;
			}
			return new DlScannerSuffixHandler(form, text, listKey, interval);
		}

		public DlScannerSuffixHandler() {
		}

		public DlScannerSuffixHandler(Form form, Control text, List<int> suffix, int interval) {
			m_form = form;
			m_text = text;
			m_interval = interval;
			// KeyPreview lets the form see keys before the focused control, so SuppressKeyPress
			// can still stop them.
			m_form.KeyPreview = true;
			m_form.KeyDown += new KeyEventHandler(m_form_KeyDown);
			m_listSuffix = suffix;
		}

		void m_form_KeyDown(object sender, KeyEventArgs e) {
			if (m_bLog) {
				File.AppendAllText(CONFIG_SEC + ".log", System.Convert.ToString((int)(e.KeyCode), 16) + "  " + e.KeyCode.ToString() + "\r\n");
			}

			// The time is measured from the previous Enter, before this Enter updates it.
			TimeSpan span = DateTime.Now.Subtract(m_dtLastEnter);
			if (e.KeyCode == Keys.Enter) {
				m_dtLastEnter = DateTime.Now;
			}

			Console.WriteLine("edit focusd: " + m_text.ContainsFocus + "  " + System.Convert.ToString((int)(e.KeyCode), 16) + "  " + e.KeyCode.ToString());

			// ContainsFocus is also true when a child of the control has focus.
			if (m_text.ContainsFocus) {
				//只有在输入框有焦点的情况下才生效
				if (m_listSuffix.Contains((int)e.KeyCode)) {
					//如果在控制范围之内
					// A listed key is swallowed only within the interval after Enter, default 100
					// ms; the same key typed later by hand passes through.
					if (span.TotalMilliseconds < m_interval) {
						// This also marks the event handled, so the control never receives the
						// character.
						e.SuppressKeyPress = true;
						if (m_bLog) {
							File.AppendAllText(CONFIG_SEC + ".log", "handled: " + System.Convert.ToString((int)(e.KeyCode), 16) + "  " + e.KeyCode.ToString() + "\r\n");
							Console.WriteLine("handled: " + System.Convert.ToString((int)(e.KeyCode), 16) + "  " + e.KeyCode.ToString() + "\r\n");
						}
					}
				}
			}
		}
	}
}
