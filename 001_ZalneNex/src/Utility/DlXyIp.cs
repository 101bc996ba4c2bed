/*
 * Asks HTTP endpoints for the machine's public address. Each URL gets a fixed POST body on a
 * thread-pool worker through BeginInvoke, and each trimmed reply goes to the stored callback. The
 * callback therefore runs once per URL, on worker threads, in completion order. A failed request
 * yields an empty string. The static overload adds two fixed URLs and an optional one from the INI
 * section url-ip.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

#endregion

namespace ZalneNex.Utility {
	public class DlXyIp {
		/// <summary>
		/// One handler per instance: a second call on the same object replaces it for requests
		/// still pending.
		/// </summary>
		private Action<string> OnGetIpHandler;

		/// <summary>
		/// 获取互联网IP,如果异常就返回空
		/// </summary>
		/// <param name="strUrl"></param>
		/// <returns></returns>
		public string GetInternetIP(string strUrl) {
			try {
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(strUrl);
				// 5000 ms, applied to getting the request stream and to the response.
				req.Timeout = 5000;
				req.ContentType = "application/json";
				req.Method = "POST";
				byte[] bys = Encoding.UTF8.GetBytes("from quadelix");
				string strJson;
				using (Stream reqStream = req.GetRequestStream()) {
					reqStream.Write(bys, 0, bys.Length);
				}
				using (WebResponse resp = req.GetResponse()) {
					StreamReader sr = new StreamReader(resp.GetResponseStream());
					strJson = sr.ReadToEnd();
					sr.Close();
				}
				strJson = strJson.Trim();

				DlLog.Log(System.Reflection.MethodBase.GetCurrentMethod(), strUrl, "find ip ok: " + strJson);
				return strJson.Trim();
			} catch (Exception exp) {
				DlLog.Log(exp, strUrl, "find ip error");
			}

			return "";
		}

		public void GetInternetIP(string[] aryUrl, Action<string> onGetIpHandler) {
			OnGetIpHandler = onGetIpHandler;
			foreach (string url in aryUrl) {
				// This is the namespace's Func, so the first type argument is the result.
				Func<string, string> d = GetInternetIP;
				// The delegate itself is passed as state so the callback can call EndInvoke on it.
				d.BeginInvoke(url, OnGetIpCallback, d);
			}
		}

		private void OnGetIpCallback(IAsyncResult ia) {
			try {
				Func<string, string> fu = ia.AsyncState as Func<string, string>;

				// GetInternetIP catches its own errors, so this normally gives the reply or an
				// empty string.
				string strIp = fu.EndInvoke(ia);

				if (OnGetIpHandler != null) {
					OnGetIpHandler(strIp);
				}
			} catch (Exception exp) {
				DlLog.Log(exp);
			}
		}

		public static void GetInternetIP(Action<string> onGetIpHandler) {
			List<string> aryUrl = new List<string>();
			aryUrl.Add("http://ip-a.example:8080/calc/client-ip.jsp");
			aryUrl.Add("http://ip-b.example/calc/client-ip2.php");
			string additionalUrl = IniEx.IniReadValue("url-ip", "url", "");
			if (!string.IsNullOrEmpty(additionalUrl)) {
				aryUrl.Add(additionalUrl);
			}

			new DlXyIp().GetInternetIP(aryUrl.ToArray(), onGetIpHandler);
		}
	}
}
