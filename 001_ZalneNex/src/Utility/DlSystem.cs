/*
 * Builds, on first read, the list of installed font family names that offer a regular or bold
 * style, then returns the cached list. A family whose style check throws is logged and left out.
 * Nothing is locked, so two threads may each build it once.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using System.Drawing.Text;
using System.Drawing;
namespace ZalneNex.Utility {
	public class DlSystem {
		private static List<string> m_FontList;

		public static List<string> FontList {
			get {
				if (m_FontList == null) {
					// Filled in a local list, so a second reader never sees a partly filled one.
					List<string> list = new List<string>();
					InstalledFontCollection fonts = new InstalledFontCollection();
					FontFamily[] ffs = fonts.Families;

					foreach (FontFamily ff in ffs) {
						try {
							if (ff.IsStyleAvailable(FontStyle.Regular) || ff.IsStyleAvailable(FontStyle.Bold)) {
								list.Add(ff.Name);
							}
						} catch (Exception exp) {
							DlLog.Log(exp, "FontList");
						}
					}
					m_FontList = list;
				}

				return m_FontList;
			}
		}
	}
}
