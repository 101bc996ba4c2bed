/*
 * Static helpers for a WinForms application: message boxes, clipboard access, starting processes,
 * timing, logging, pinyin initials and deep cloning. Logging goes through
 * System.Diagnostics.Trace. InitLog reads a saved flag and calls Resetlog, which rebuilds the
 * Trace listeners and saves the flag again. The ShowLog overloads format a block of text and pass
 * it to ShowLog(params string[]), which writes it to Trace, raises MessageTraceHandler and stores
 * it as LastError. ShowLog writes nothing and returns an empty string when Trace has no listeners,
 * for example after Resetlog with both console and file output off. All fields are public statics
 * shared by every thread and caller.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Drawing;
using System.Reflection;

namespace ZalneNex
{
    /// <summary>
    ///  公共函数（仅用于Winform应用程序，否则不能用）
    /// </summary>
    public class PublicFunc
    {
        public static bool m_bIsEnglish = false;
        
        /// <summary>
        /// Shared colour value; nothing in this class reads it.
        /// </summary>
        public static Color ColorAlternate = Color.Lavender;

        //开始计时（毫秒）
        public static DateTime m_dtBeginRecord = DateTime.Now;

        /// <summary>
        /// Only ShowExceptionErr and ShowConsole check this flag before writing to the console; the
        /// ShowLog path ignores it.
        /// </summary>
        public static bool m_bShowConsoleMessage = true;
        /// <summary>
        /// Set by InitLog and Resetlog, which also save it, so the choice persists between runs.
        /// </summary>
        public static bool m_bSaveLog = false;
        /// <summary>
        /// Fallback file name used by Resetlog when it is given an empty path.
        /// </summary>
        public static string m_strLogFile = "log.log";
        /// <summary>
        /// Holds the last text written by ShowLog(params string[]), which need not be an error.
        /// </summary>
        private static string m_strLastError = "";
        public static bool m_bShowLogTime = true;
        /// <summary>
        /// Counter appended to each time-stamped log entry and incremented once per entry.
        /// </summary>
        public static long m_nLogIndex = 0;

        #region IO相关

        /// <summary>
        /// 出错提示相关
        /// </summary>
        /// <param name="text"></param>
        public static void MsgError(string text)
        {
            MessageBox.Show(text, "出错啦", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static void MsgInformation(string text)
        {
            MessageBox.Show(text, "信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public static void MsgSuccess(string text)
        {
            MessageBox.Show(text, "操作成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Returns true only when the user presses Yes; closing the dialog any other way gives
        /// false.
        /// </summary>
        public static bool MsgQuestion(string text)
        {
            return DialogResult.Yes == MessageBox.Show(text, "确认操作", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
        //获取应用程序路径
        public static string GetAppPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
        public static bool CheckIP(string strIP)
        {
            string[] arrIP = strIP.Split('.');
            if (arrIP.Length != 4)
                return false;

            foreach (string s in arrIP)
            {
                int n = 0;
                if (int.TryParse(s, out n) == false || n < 0 || n > 255)
                    return false;
            }
            return true;
        }

        public static string GetSystemTempPath()
        {
            return System.IO.Path.GetTempPath();
        }
        public static string GetTempFilePath()
        {
            return System.IO.Path.GetTempFileName();
        }
        /// <summary>
        /// 执行外部命令
        /// </summary>
        /// <param name="strFile"></param>
        /// <param name="bRelative"></param>
        /// <param name="strArgs"></param>
        /// <returns></returns>
        [Obsolete("请使用 ZalneNex.Utility.DlFile.ExecFile")]
        public static bool ExecFile(string strFile, bool bRelative, params string[] strArgs)
        {
            try
            {
                if (bRelative)
                {
                    strFile = AppDomain.CurrentDomain.BaseDirectory + strFile;
                }

                using (System.Diagnostics.Process ps = new System.Diagnostics.Process())
                {
                    ps.StartInfo.FileName = strFile;
                    if (strArgs.Length > 0)
                    {
                        ps.StartInfo.Arguments = string.Join(" ", strArgs);
                    }
                    ps.Start();
                }
                return true;
            }
            catch (System.Exception unknown)
            {
                Console.WriteLine("Error<<{0}>>", System.Reflection.MethodBase.GetCurrentMethod().Name);
                Console.WriteLine("{0}", unknown.Message);
            }
            return false;
        }
        [Obsolete("请使用 ZalneNex.Utility.DlFile.ExecFile")]
        public static bool ExecFile(string strFile)
        {
            try
            {
                System.Diagnostics.Process.Start(strFile);
                return true;
            }
            catch (System.Exception unknown)
            {
                Console.WriteLine("Error<<{0}>>", System.Reflection.MethodBase.GetCurrentMethod().Name);
                Console.WriteLine("{0}", unknown.Message);
            }
            return false;
        }

        /// <summary>
        /// strArgs must be a positive process id in text form; anything else parses to 0 and
        /// returns false. Returns true once the id is passed to KillProcess and the wait has
        /// elapsed, whatever KillProcess did.
        /// </summary>
        public static bool KillSelf(string strArgs, int millisecondsTimeOut)
        {
            int nPid = 0;
            int.TryParse(strArgs, out nPid);
            if (nPid > 0)
            {
                ZalneNex.Utility.App.KillProcess(nPid, "");
                System.Threading.Thread.Sleep(millisecondsTimeOut);
                return true;
            }
            return false;
        }


        /// <summary>
        /// 执行外部网页
        /// </summary>
        /// <param name="strUrl"></param>
        /// <returns></returns>
        [Obsolete("请使用 ZalneNex.Utility.PelmeDex.ExecWeb")]
        public static bool ExecWeb(string strUrl)
        {
            try
            {
                string strIEPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Internet Explorer\\IEXPLORE.EXE";
                System.Diagnostics.Process.Start(strIEPath, strUrl);
                return true;
            }
            catch (System.Exception unknown)
            {
                PublicFunc.ShowExceptionErr(unknown, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// Treats DBNull, the value ADO.NET returns for database NULL, the same as a C# null.
        /// </summary>
        public static bool IsNull(object obj)
        {
            return (obj == null || obj is DBNull);
        }

        /// <summary>
        /// Returns oRet in place of null or DBNull, and obj otherwise.
        /// </summary>
        public static object IsNull(object obj, object oRet)
        {
            if (IsNull(obj))
            {
                return oRet;
            }
            return obj;
        }
        /// <summary>
        /// 复制文字到剪贴板
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static bool CopyText(string strText)
        {
            try
            {
                Clipboard.SetText(strText);
                return true;
            }
            catch (System.Exception unknown)
            {
                PublicFunc.ShowExceptionErr(unknown, System.Reflection.MethodBase.GetCurrentMethod(), strText);
            }
            return false;
        }

        /// <summary>
        /// 从剪贴板复制文字
        /// </summary>
        /// <returns></returns>
        public static string PastText()
        {
            try
            {
                return Clipboard.GetText();
            }
            catch (System.Exception unknown)
            {
                PublicFunc.ShowExceptionErr(unknown, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return null;
        }
        #endregion


        #region 计时相关

        /// <summary>
        /// Starts the single shared stopwatch used by EndRecordTime. Without this call, timing
        /// counts from when the class was first initialised.
        /// </summary>
        public static void BeginRecordTime()
        {
            m_dtBeginRecord = System.DateTime.Now;

            Console.WriteLine("开始计时（毫秒）：" + m_dtBeginRecord.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        /// <summary>
        /// Measures from the last BeginRecordTime and leaves the start time unchanged, so repeated
        /// calls measure growing intervals from the same start.
        /// </summary>
        public static TimeSpan EndRecordTime()
        {
            DateTime dtEnd = System.DateTime.Now;

            Console.WriteLine("结束计时（毫秒）："+ dtEnd.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            return dtEnd.Subtract(m_dtBeginRecord);
        }
        public static void EndRecordTimeOutput()
        {
            Console.WriteLine("经历时间（毫秒）：" + EndRecordTime().TotalMilliseconds);
        }
        #endregion
        public delegate void MessageTraceDelegate(string strMsg);

        /// <summary>
        /// Receives every formatted block from ShowLog, ShowExceptionErr and ShowConsole, on the
        /// caller's thread.
        /// </summary>
        public static event MessageTraceDelegate MessageTraceHandler;

        public static string LastError
        {
            get
            {
                return m_strLastError;
            }
        }

        /// <summary>
        /// Reads the LOG flag from ZalneNex.Utility.Ini, using the current m_bSaveLog as the
        /// default; any value above 0 turns file logging on.
        /// </summary>
        public static void InitLog(bool bShowConsole, string strLogFile)
        {
            ZalneNex.Utility.Ini ini = new ZalneNex.Utility.Ini();

            PublicFunc.m_bSaveLog = ini.IniReadInt("LOG", "LOG", PublicFunc.m_bSaveLog ? 1 : 0) > 0 ? true : false;

            PublicFunc.Resetlog(bShowConsole, PublicFunc.m_bSaveLog, strLogFile);
        }

        /// <summary>
        /// Trace.Close flushes and closes the existing listeners before they are removed, so the
        /// old log file is released before a new listener opens it. AutoFlush makes every Trace
        /// write reach the file immediately.
        /// </summary>
        public static void Resetlog(bool bShowConsole, bool bShowLog, string strLogFile)
        {
            PublicFunc.m_bSaveLog = bShowLog;

            Trace.Close();
            Trace.Listeners.Clear();
            Trace.AutoFlush = true;
            if (bShowConsole)
            {
                // DefaultTraceListener sends output to an attached debugger rather than to
                // Console.
                Trace.Listeners.Add(new System.Diagnostics.DefaultTraceListener());
            }

            if (bShowLog)
            {
                string strLog = strLogFile;
                if (string.IsNullOrEmpty(strLog))
                    strLog = PublicFunc.m_strLogFile;
                // A name with no backslash is placed under the path from
                // ZalneNex.Utility.App.GetAppParentFullPath; a name that contains one is used as
                // given.
                if (strLog.Contains("\\") == false)
                {
                    strLog = string.Format("{0}\\{1}", 
                        ZalneNex.Utility.App.GetAppParentFullPath(),strLog);
                }
                try
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(strLog);
                    // A file of at least 100 * 1024 * 1024 = 104,857,600 bytes is deleted so
                    // logging starts afresh. If deletion fails, the message is printed and logging
                    // appends to the old file.
                    if (fi.Exists && fi.Length >= 100 * 1024 * 1024)
                    {
                        System.IO.File.Delete(strLog);//删除旧的文件重新开始
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("ResetLog 删除文件失败：" + ex.Message);
                }

                Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(strLog, "brirera"));
            }

            ZalneNex.Utility.Ini ini = new ZalneNex.Utility.Ini();
            // Saves the chosen flag so the next InitLog restores it.
            ini.IniWriteInt("LOG", "LOG", bShowLog ? 1 : 0);
        }


        /// <summary>
        /// 显示出错信息
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="method"></param>
        /// <param name="optionalMsg"></param>
        [Obsolete("请使用ShowLog()")]
        public static string ShowExceptionErr(Exception ex, MethodBase method, params string[] optionalMsg)
        {
            StringBuilder sb = new StringBuilder(1024);
            sb.AppendFormat("----------[{0}]=====>>[{1}]----------", method.DeclaringType.ToString(), method.ToString());
            sb.AppendLine();
            sb.AppendFormat("TYPE    ==>> {0}", ex.GetType().ToString());
            sb.AppendLine();
            // Formatting the exception with {0} uses its ToString, which includes the stack trace
            // and inner exceptions.
            sb.AppendFormat("MESSAGE ==>> {0}", ex);
            sb.AppendLine();
            if (optionalMsg.Length > 0)
            {
                sb.AppendFormat("MSG     ==>> {0}", optionalMsg[0]);
                sb.AppendLine();
            }

            sb.AppendFormat("----------");
            sb.AppendLine();

            if (m_bShowConsoleMessage)
            {
                Console.WriteLine(sb.ToString());
            }
            if (MessageTraceHandler != null)
            {
                MessageTraceHandler(sb.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// 显示出错信息
        /// </summary>
        /// <param name="method"></param>
        /// <param name="optionalMsg"></param>
        [Obsolete("请使用ShowLog()，多线程调用时，会产生死锁现象，原因不明")]
        public static string ShowConsole(MethodBase method, params string[] optionalMsg)
        {
            StringBuilder sb = new StringBuilder(1024);
            sb.AppendFormat("----------[{0}]=====>>[{1}]----------", method.DeclaringType.ToString(), method.ToString());
            sb.AppendLine();
            foreach (string s in optionalMsg)
            {
                sb.Append(s);
                sb.AppendLine();
            }

            sb.AppendFormat("----------");
            sb.AppendLine();

            if (m_bShowConsoleMessage)
            {
                Console.WriteLine(sb.ToString());
            }
            if (MessageTraceHandler != null)
            {
                MessageTraceHandler(sb.ToString());
            }

            return sb.ToString();
        }
        /// <summary>
        /// 显示出错信息
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="method"></param>
        /// <param name="optionalMsg"></param>
        public static string ShowLog(Exception ex, MethodBase method, params string[] optionalMsg)
        {
            StringBuilder sb = new StringBuilder(1024);
            sb.AppendFormat("----------[{0}]=====>>[{1}]----------", method.DeclaringType.ToString(), method.ToString());
            sb.AppendLine();
            sb.AppendFormat("TYPE    ==>> {0}", ex.GetType().ToString());
            sb.AppendLine();
            sb.AppendFormat("MESSAGE ==>> {0}", ex);
            sb.AppendLine();
            if (optionalMsg.Length > 0)
            {
                sb.AppendFormat("MSG     ==>> {0}", optionalMsg[0]);
                sb.AppendLine();
            }

            sb.AppendFormat("----------");

            return ShowLog(sb.ToString());
        }

        /// <summary>
        /// 显示出错信息
        /// </summary>
        /// <param name="method"></param>
        /// <param name="optionalMsg"></param>
        public static string ShowLog(MethodBase method, params string[] optionalMsg)
        {
            // Returns before formatting anything when no listener would receive it.
            if (Trace.Listeners.Count == 0)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(1024);
            sb.AppendFormat("----------[{0}]=====>>[{1}]----------", method.DeclaringType.ToString(), method.ToString());
            sb.AppendLine();
            foreach (string s in optionalMsg)
            {
                sb.Append(s);
                sb.AppendLine();
            }

            sb.AppendFormat("----------");



            return ShowLog(sb.ToString());
        }

        /// <summary>
        /// Each string becomes one line, preceded by a timestamp line when m_bShowLogTime is set.
        /// Example: the first entry starts with the current time followed by " - 0".
        /// </summary>
        public static string ShowLog(params string[] optionalMsg)
        {
            if (Trace.Listeners.Count == 0)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder(1024);

            if (m_bShowLogTime)
            {
                // The counter is joined onto the format string itself; digits have no meaning in a
                // DateTime custom format, so they are copied through unchanged.
                sb.AppendLine(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff - " + m_nLogIndex++));
            }
            foreach (string s in optionalMsg)
            {
                sb.Append(s);
                sb.AppendLine();
            }

            Trace.WriteLine(sb.ToString());

            

            if (MessageTraceHandler != null)
            {
                MessageTraceHandler(sb.ToString());
            }

            m_strLastError = sb.ToString();

            return sb.ToString();
        }
        #region 声音相关

        public static void PlayOKSound()
        {
            System.Media.SystemSounds.Exclamation.Play();
        }

        public static void PlayErrorSound()
        {
            System.Media.SystemSounds.Hand.Play();
        }

        #endregion

        /// <summary>
        /// Despite its name, returns the full path of the running executable and does not touch the
        /// clipboard.
        /// </summary>
        public static string CopyText()
        {
            return Application.ExecutablePath;
        }

        [Obsolete("请使用DlLib.Utility.JianPin2")]
        public static string Get拼音简码(string IndexTxt)
        {
            //汉字转拼音简码
            string Index = null;

            for (int i = 0; i < IndexTxt.Length; i++)
            {
                Index += GetOneIndex(IndexTxt.Substring(i, 1));
            }



            return Index;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an empty string.
        /// </summary>
        public static string Get首字的简码(string str)
        {
            return GetOneIndex(str.Substring(0, 1));
        }

        /// <summary>
        /// A character below 256 is returned uppercased as it is. Any other character is encoded as
        /// GB2312, each of its two bytes has 160 subtracted, and the results are written as
        /// two-digit numbers and joined. Example: bytes 176 and 161 give "16" and "01", so the code
        /// is 1601.
        /// </summary>
        private static string GetOneIndex(string OneIndexTxt)
        {
            if (Convert.ToChar(OneIndexTxt) < 256 && Convert.ToChar(OneIndexTxt) >= 0)
            {
                return OneIndexTxt.ToUpper();
            }
            else
            {
                System.Text.Encoding CodePageGB2312 = System.Text.Encoding.GetEncoding("gb2312");
                byte[] Unicodebytes = System.Text.Encoding.Unicode.GetBytes(OneIndexTxt);
                // A character GB2312 cannot represent becomes a one-byte replacement, so bytes[1]
                // throws and the catch returns an empty string.
                byte[] bytes = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, CodePageGB2312, Unicodebytes);
                try
                {
                    string charcode = Convert.ToInt32(string.Format("{0:D2}"
                        , Convert.ToInt16(bytes[0]) - 160)
                        + string.Format("{0:D2}", Convert.ToInt16(bytes[1]) - 160)).ToString();

                    return GetInitialByGBCode(Convert.ToInt32(charcode)).ToUpper();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.ToString());
                    return "";
                }
            }
        }

        /// <summary>
        /// Codes 1601–5589 map to letters through fixed ranges; for example 1601–1636 give "A". I,
        /// U and V are not in the ranges. Codes outside every range, such as 5590–5600, give a
        /// single space.
        /// </summary>
        private static string GetInitialByGBCode(int GBCode)
        {
            if (GBCode >= 1601 && GBCode < 1637) { return "A"; }
            if (GBCode >= 1637 && GBCode < 1833) { return "B"; }
            if (GBCode >= 1833 && GBCode < 2078) { return "C"; }
            if (GBCode >= 2078 && GBCode < 2274) { return "D"; }
            if (GBCode >= 2274 && GBCode < 2302) { return "E"; }
            if (GBCode >= 2302 && GBCode < 2433) { return "F"; }
            if (GBCode >= 2433 && GBCode < 2594) { return "G"; }
            if (GBCode >= 2594 && GBCode < 2787) { return "H"; }
            if (GBCode >= 2787 && GBCode < 3106) { return "J"; }
            if (GBCode >= 3106 && GBCode < 3212) { return "K"; }
            if (GBCode >= 3212 && GBCode < 3472) { return "L"; }
            if (GBCode >= 3472 && GBCode < 3635) { return "M"; }
            if (GBCode >= 3635 && GBCode < 3722) { return "N"; }
            if (GBCode >= 3722 && GBCode < 3730) { return "O"; }
            if (GBCode >= 3730 && GBCode < 3858) { return "P"; }
            if (GBCode >= 3858 && GBCode < 4027) { return "Q"; }
            if (GBCode >= 4027 && GBCode < 4086) { return "R"; }
            if (GBCode >= 4086 && GBCode < 4390) { return "S"; }
            if (GBCode >= 4390 && GBCode < 4558) { return "T"; }
            if (GBCode >= 4558 && GBCode < 4684) { return "W"; }
            if (GBCode >= 4684 && GBCode < 4925) { return "X"; }
            if (GBCode >= 4925 && GBCode < 5249) { return "Y"; }
            if (GBCode >= 5249 && GBCode <= 5589) { return "Z"; }

            // The first two digits less 56, times 94, plus the last two digits, give a 1-based
            // position in strInitials. Example: 5601 → 0 × 94 + 1 = 1, so index 0; 5702 → 1 × 94 +
            // 2 = 96, so index 95. GetOneIndex uppercases the character found.
            if (GBCode >= 5601 && GBCode <= 8794)
            {
                string strInitials = "cjwgnspgcenegypbtwxzdxykygtpjnmjqmbsgzscyjsyyfpggbzgydywjkgaljswkbjqhyjwpdzlsgmrybywwccgznkydgttngjeyekzydcjnmcylqlypyqbqrpzslwbdgkjfyxjwcltbncxjjjjcxdtqsqzycdxxhgckbphffsspybgmxjbbyglbhlssmzmpjhsojnghdzcdklgjhsgqzhxqgkezzwymcscjnyetxadzpmdssmzjjqjyzcjjfwqjbdzbjgdnzcbwhgxhqkmwfbpbqdtjjzkqhylcgxfptyjyyzpsjlfchmqshgmmxsxjpkdcmbbqbefsjwhwwgckpylqbgldlcctnmaeddksjngkcsgxlhzaybdbtsdkdylhgymylcxpycjndqjwxqxfyyfjlejbzrwccqhqcsbzkymgplbmcrqcflnymyqmsqtrbcjthztqfrxchxmcjcjlxqgjmshzkbswxemdlckfsydsglycjjssjnqbjctyhbftdcyjdgwyghqfrxwckqkxebpdjpxjqsrmebwgjlbjslyysmdxlclqkxlhtjrjjmbjhxhwywcbhtrxxglhjhfbmgykldyxzpplggpmtcbbajjzyljtyanjgbjflqgdzyqcaxbkclecjsznslyzhlxlzcghbxzhznytdsbcjkdlzayffydlabbgqszkggldndnyskjshdlxxbcghxyggdjmmzngmmccgwzszxsjbznmlzdthcqydbdllscddnlkjyhjsycjlkohqasdhnhcsgaehdaashtcplcpqybsdmpjlpcjaqlcdhjjasprchngjnlhlyyqyhwzpnccgwwmzffjqqqqxxaclbhkdjxdgmmydjxzllsygxgkjrywzwyclzmcsjzldbndcfcxyhlschycjqppqagmnyxpfrkssbjlyxyjjglnscmhcwwmnzjjlhmhchsyppttxrycsxbyhcsmxjsxnbwgpxxtaybgajcxlypdccwqocwkccsbnhcpdyznbcyytyckskybsqkkytqqxfcwchcwkelcqbsqyjqcclmthsywhmktlkjlychwheqjhtjhppqpqscfymmcmgbmhglgsllysdllljpchmjhwljcyhzjxhdxjlhxrswlwzjcbxmhzqxsdzpmgfcsglsdymjshxpjxomyqknmyblrthbcftpmgyxlchlhlzylxgsssscclsldclepbhshxyyfhbmgdfycnjqwlqhjjcywjztejjdhfblqxtqkwhdchqxagtlxljxmsljhdzkzjecxjcjnmbbjcsfywkbjzghysdcpqyrsljpclpwxsdwejbjcbcnaytmgmbapclyqbclzxcbnmsggfnzjjbzsfqyndxhpcqkzczwalsbccjxpozgwkybsgxfcfcdkhjbstlqfsgdslqwzkxtmhsbgzhjcrglyjbpmljsxlcjqqhzmjczydjwbmjklddpmjegxyhylxhlqyqhkycwcjmyhxnatjhyccxzpcqlbzwwwtwbqcmlbmynjcccxbbsnzzljpljxyztzlgcldcklyrzzgqtgjhhgjljaxfgfjzslcfdqzlclgjdjcsnclljpjqdcclcjxmyzftsxgcgsbrzxjqqcczhgyjdjqqlzxjyldlbcyamcstylbdjbyregklzdzhldszchznwczcllwjqjjjkdgjcolbbzppglghtgzcygezmycnqcycyhbhgxkamtxyxnbskyzzgjzlqjdfcjxdygjqjjpmgwgjjjpkjsbgbmmcjssclpqpdxcdyykypcjddyygywchjrtgcnyqldkljczzgzccjgdyksgpzmdlcphnjafyzdjcnmwescsglbtzcgmsdllyxqsxsbljsbbsgghfjlwpmzjnlyywdqshzxtyywhmcyhywdbxbtlmswyyfsbjcbdxxlhjhfpsxzqhfzmqcztqcxzxrdkdjhnnyzqqfnqdmmgnydxmjgdhcdycbffallztdltfkmxqzdngeqdbdczjdxbzgsqqddjcmbkxffxmkdmcsychzcmljdjynhprsjmkmpcklgdbqtfzswtfgglyplljzhgjjgypzltcsmcnbtjbhfkdhbyzgkpbbymtdlsxsbnpdkleycjnycdykzddhqgsdzsctarlltkzlgecllkjljjaqnbdggghfjtzqjsecshalqfmmgjnlyjbbtmlycxdcjpldlpcqdhsycbzsckbzmsljflhrbjsnbrgjhxpdgdjybzgdlgcsezgxlblgyxtwmabchecmwyjyzlljjshlgndjlslygkdzpzxjyyzlpcxszfgwyydlyhcljscmbjhblyjlycblydpdqysxktbytdkdxjypcnrjmfdjgklccjbctbjddbblblcdqrppxjcglzcshltoljnmdddlngkaqakgjgyhheznmshrphqqjchgmfprxcjgdychghlyrzqlcngjnzsqdkqjymszswlcfqjqxgbggxmdjwlmcrnfkkfsyyljbmqammmycctbshcptxxzzsmphfshmclmldjfyqxsdyjdjjzzhqpdszglssjbckbxyqzjsgpsxjzqznqtbdkwxjkhhgflbcsmdldgdzdblzkycqnncsybzbfglzzxswmsccmqnjqsbdqsjtxxmbldxcclzshzcxrqjgjylxzfjphymzqqydfqjjlcznzjcdgzygcdxmzysctlkphtxhtlbjxjlxscdqccbbqjfqzfsltjbtkqbsxjjljchczdbzjdczjccprnlqcgpfczlclcxzdmxmphgsgzgszzqjxlwtjpfsyaslcjbtckwcwmytcsjjljcqlwzmalbxyfbpnlschtgjwejjxxglljstgshjqlzfkcgnndszfdeqfhbsaqdgylbxmmygszldydjmjjrgbjgkgdhgkblgkbdmbylxwcxyttybkmrjjzxqjbhlmhmjjzmqasldcyxyqdlqcafywyxqhz";

                string strGBCode = GBCode.ToString();
                int nPos = (Convert.ToInt16(strGBCode.Substring(0, 2)) - 56) * 94
                    + Convert.ToInt16(strGBCode.Substring(strGBCode.Length - 2, 2));
                return strInitials.Substring(nPos - 1, 1);

            }

            return " ";
        }

        /// <summary>
        /// 深度Clone目标，使得仿真环境里面的数据进行修改的时候不会影响到什么
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static object DeepClone(object source)
        {
            if (source == null)
            {
                return null;
            }

            object retValue = null;

            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(ms, source);

                    // The stream has to be rewound to the start because Serialize leaves it
                    // positioned at the end.
                    ms.Position = 0;
                    retValue = bf.Deserialize(ms);
                }
                catch (Exception ex)
                {
                    PublicFunc.ShowConsole(MethodBase.GetCurrentMethod(), ex.Message, "[Serializable]");
                }
            }
            return retValue;
        }
    }
}
