/*
 * Queues log messages from any thread and writes them to files under the application's startup
 * folder on one background thread. The static log methods and DoLog append (message, file) pairs
 * to a shared list under the static lock. The worker removes pairs from the front and writes each
 * as a timestamped line. After each batch it flushes and closes every file it opened, deletes any
 * file that grew past the size limit, then sleeps 100 ms and starts over.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace ZalneNex.Utility {
	public class DlLogLocal {
		/// <summary>
		/// Equals 209,715,200 bytes. A file longer than this after a batch is deleted rather than
		/// trimmed.
		/// </summary>
		public static int MAX_LOG_LENGTH = 200 * 1024 * 1024;

		protected Thread threadLog;

		protected List<KeyValuePair<string, string>> listLog;

		protected static DlLogLocal instance;

		public static DlLogLocal Instance {
			get {
				// Creating the instance also starts the worker thread, so the lock keeps
				// concurrent first calls from starting two writers.
				lock (lockObj) {
					if (instance == null) {
						instance = new DlLogLocal();
					}
				}
				return instance;
			}
		}

		public static void log(string msg, string file) {
			Instance.DoLog(msg, file);
		}

		public static void log(string msg) {
			Instance.DoLog(msg, null);
		}

		/// <summary>
		/// Private, so Instance is the only way in.
		/// </summary>
		private DlLogLocal() {
			this.listLog = new List<KeyValuePair<string, string>>();
			this.threadLog = new Thread(new ThreadStart(OnLog));
			// As a background thread it does not keep the process alive at exit, so messages still
			// queued at that point may not be written.
			this.threadLog.IsBackground = true;
			this.threadLog.Start();
		}
		protected static object lockObj = new object();

		/// <summary>
		/// The file is a path relative to the startup folder. A null or empty file falls back to
		/// log.log.
		/// </summary>
		public void DoLog(string msg, string file) {
			lock (lockObj) {
				if (string.IsNullOrEmpty(file)) {
					file = @"log.log";
				}
				KeyValuePair<string, string> kv = new KeyValuePair<string, string>(msg, file);
				listLog.Add(kv);
			}
		}

		public void OnLog() {
			string strFolder = Application.StartupPath;

			Dictionary<string, StreamWriter> dicFileHandle = new Dictionary<string, StreamWriter>();

			while (true) {
				int n = 0;
				// Count is read without the lock. The front pair is removed inside the lock, so
				// producers can keep adding while a batch drains.
				while (listLog.Count > 0) {
					try {
						string msg = null;
						string file = "";
						lock (lockObj) {
							KeyValuePair<string, string> kv = listLog[0];
							listLog.RemoveAt(0);
							msg = kv.Key;
							file = kv.Value;
						}

						string strPath = Path.Combine(strFolder, (file));

						StreamWriter swLog = null;
						if (dicFileHandle.ContainsKey(file)) {
							swLog = dicFileHandle[file];
						} else {
							// Opened in append mode as UTF-8 and kept in the dictionary, so later
							// messages for the same file in this batch reuse the writer.
							swLog = new StreamWriter(strPath, true, System.Text.Encoding.UTF8);
							dicFileHandle.Add(file, swLog);
						}

						//Put string message to the file. 
						string strMessage = DateTime.Now.ToString("[ yyyy-MM-dd HH:mm:ss:fff ] ") + msg;
						swLog.WriteLine(strMessage);

						n++;
						//超过100行的时候，就立马刷新到系统上面
						if (n > 100) {
							n = 0;
							swLog.Flush();
						}
					} catch (Exception exp) {
						// A failed write goes to a new temp-log file named by the current ticks,
						// so each failure lands in its own file.
						string strPath2 = Path.Combine(strFolder, string.Format("temp-log{0}.txt", DateTime.Now.Ticks.ToString()));
						string strMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff ") + exp.Message + " \r\n";
						File.AppendAllText(strPath2, strMessage, UTF8Encoding.UTF8);
					}
				}

				//批量处理完了之后，统一刷新一遍
				foreach (KeyValuePair<string, StreamWriter> kv in dicFileHandle) {
					kv.Value.Flush();
					//判断日志大小是否超限
					bool bNeedClear = false;
					// Read after Flush, and the writer appends, so the length covers the whole
					// file and not just this batch.
					if (kv.Value.BaseStream.Length > MAX_LOG_LENGTH) {
						bNeedClear = true;
					}

					// Each writer is closed every pass, so no file stays held open between
					// batches. This is why the dictionary is cleared below.
					kv.Value.Close();

					//如果超过阀值，则删除该文件
					if (bNeedClear) {
						string file2 = Path.Combine(strFolder, kv.Key);
						File.Delete(file2);
					}
				}
				dicFileHandle.Clear();

				Thread.Sleep(100);
			}
		}
	}
}
