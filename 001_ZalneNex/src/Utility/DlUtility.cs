/*
 * Gathers WinForms helpers that share one INI reader/writer and a log4net wrapper. IniEx rereads
 * the whole file on every call under a single lock. It keeps the parsed lines and the positions it
 * found in static fields, so a write can reuse the lookup it has just made. The scanner filter,
 * the Esc-close and the seven-click helpers count key or mouse presses inside a time window taken
 * from a Stopwatch or DateTime. Hot keys are registered through user32 and delivered by
 * subclassing the owning window, idle time is polled on a background thread, and form bounds are
 * loaded from the INI file on construction and written back when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Reflection;
using System.Diagnostics;

namespace ZalneNex.Utility
{
    /**
     * 功能：为扫描枪在确定时间间隔内压入，做过滤处理
     * 
     * 使用方法
     * 1.在config.ini增加scanner-suffix
     * use=1 //启用，
     * interval=100 //时间间隔100毫秒内
     * log=1 //调试时用，生成扫描枪后缀内容
     * suffix=0d //枪后缀，枪确定枪内置为回车0x0d，扫描枪如果有后缀，就会特定时间间隔响应后缀，使按回车看回车好像生效了，其实过滤了一个回车符，把回车符输入到其它窗体里了，这种输入方式极为不友好
     *  在suffix后增加扫描枪有后缀，比如0d 5F，设置为"0d,5f" 注意,用逗号
     * 2. 在form keydown中增加 if (dlScannerSuffixHandlerEx.DoClearSuffix(textBox1, e)) { return; }，textbox1为要扫描的控件
     */
   public class DlScannerSuffixHandlerEx
    {
       /// <summary>
       /// Filtering stays off unless use=1 in the scanner-suffix section; when it is off, the
       /// constructor stops reading and DoClearSuffix returns false for every key.
       /// </summary>
       bool m_bUse;
       /// <summary>
       /// Static, so the log setting read by the most recently constructed instance applies to
       /// every instance.
       /// </summary>
       static bool m_bLog;
       /// <summary>
       /// Starts at construction time, so a listed key arriving within one interval of creation is
       /// also treated as scanner noise.
       /// </summary>
       DateTime m_dtLastEnter = DateTime.Now;
       /// <summary>
       /// Stays null when the suffix setting is empty or yields no usable code, which leaves
       /// filtering inactive even with use=1.
       /// </summary>
       List<int> m_listSuffix;
       /// <summary>
       /// The configured interval is copied here only after at least one suffix code has been
       /// parsed.
       /// </summary>
       int m_interval = 100;
       readonly string CONFIG_SEC = "scanner-suffix";
       public DlScannerSuffixHandlerEx()
       {
           m_bUse = IniEx.IniReadInt(CONFIG_SEC, "use", 0) == 1 ? true : false;
           if (!m_bUse)
               return;
           m_bLog = IniEx.IniReadInt(CONFIG_SEC, "log", 0) == 1 ? true : false;
           int time = IniEx.IniReadInt(CONFIG_SEC, "interval", 100);
           string suffix = IniEx.IniReadValue(CONFIG_SEC, "suffix", "");
           if (string.IsNullOrEmpty(suffix))
               return;
           // Entries are hexadecimal, so "0d,5f" yields 13 and 95; empty entries from doubled
           // commas are skipped and codes outside 1..127 are dropped.
           var arrSuffix = suffix.Split(',');
           var listSuffix = new List<int>();
           foreach (var item in arrSuffix)
           {
               if (item.Length <= 0)
                   continue;
               // Convert.ToInt32 with base 16 throws FormatException on an entry that is not hex,
               // and that exception leaves the constructor.
               int iItem = Convert.ToInt32(item, 16);
               if (iItem > 0 && iItem < 128)
                   listSuffix.Add(iItem);
           }

           if (listSuffix.Count <= 0) 
               return;

           m_interval = time;
           m_listSuffix = listSuffix;
       }

       /// <summary>
       /// Call from the form's KeyDown with the scanned control; true means the key was swallowed
       /// and the caller should return. The codes are compared with e.KeyCode, so configured values
       /// are Keys codes, not characters.
       /// </summary>
       public bool DoClearSuffix(Control edit, KeyEventArgs e)
       {
           if (!m_bUse)
               return false;
           if (m_bLog)
               File.AppendAllText(CONFIG_SEC+".log",Convert.ToString((int)e.KeyCode, 16) + "  " + e.KeyCode.ToString() + "\r\n");
           // Every Return restarts the window. A listed suffix key counts as scanner noise only if
           // it arrives within m_interval ms of the previous Return, measured before this one.
           var span = DateTime.Now.Subtract(m_dtLastEnter);
           if (e.KeyCode == Keys.Return)
               m_dtLastEnter = DateTime.Now;
           // Writes every key to the console, whether or not logging is enabled.
           Console.WriteLine("edit focusd: " +edit.ContainsFocus+ "  " + Convert.ToString((int)e.KeyCode, 16) + "  " + e.KeyCode.ToString());
           // Only keys that arrive while the scan control or one of its children has focus are
           // considered.
           if (edit.ContainsFocus && m_listSuffix != null &&
               m_listSuffix.Contains((int)e.KeyCode))
           {
               // With interval 100 and suffix 0d: a Return at 0 ms passes because the previous
               // Return was long ago, and a second Return at 40 ms has a span of 40 and is
               // suppressed.
               if (span.TotalMilliseconds < m_interval)
               {
                   // Setting SuppressKeyPress also marks the event handled, so no KeyPress follows
                   // and the control never receives the key.
                   e.SuppressKeyPress = true;
                   if (m_bLog)
                   {
                       File.AppendAllText(CONFIG_SEC + ".log", "handled: " + Convert.ToString((int)e.KeyCode, 16) + "  " + e.KeyCode.ToString()+"\r\n");
                       Console.WriteLine( "handled: " + Convert.ToString((int)e.KeyCode, 16) + "  " + e.KeyCode.ToString() + "\r\n");
                   }
                   return true;
               }
           }
           return false;
       }
    }

   /**
    * 功能：在重复点3次esc键，关闭窗体
    * 使用方法：DlEscCloseHandler.Init(this, 0);
    * */
   public class DlEscCloseHandler
   {
       Form form;
       /// <summary>
       /// Esc presses counted in the current two-second window.
       /// </summary>
       int escPressedCount;
       /// <summary>
       /// Presses needed to close the form; the constructor keeps 3 when count is zero or negative.
       /// </summary>
       private int limitCount=3;
       Stopwatch m_stopwatch;
       /// <summary>
       /// The new handler is not stored; the KeyDown subscription on the form keeps it alive as
       /// long as the form.
       /// </summary>
       public static void Init(Form form,int count)
       {
           new DlEscCloseHandler(form,count);
       }
       public DlEscCloseHandler(Form form, int count)
       {
           this.form = form;
           // KeyPreview lets the form's KeyDown see Esc even while a child control has focus.
           this.form.KeyPreview = true;
           form.KeyDown += new KeyEventHandler(form_KeyDown);
           if (count > 0)
           {
               limitCount = count;
           }
          
           m_stopwatch = new Stopwatch();
       }

       /// <summary>
       /// The window runs from its first press, not from the latest. With limit 3, presses at 0,
       /// 500 and 1500 ms close the form. Presses at 0, 1500 and 2100 ms reset at the third press
       /// and leave the count at 1.
       /// </summary>
       void CalcEscClose()
       {
           if (!m_stopwatch.IsRunning)
           {
               m_stopwatch.Start();
           }
           if (m_stopwatch.ElapsedMilliseconds > 2000)
           {
               m_stopwatch.Reset();
               m_stopwatch.Start();
               escPressedCount = 0;
           }

           escPressedCount++;
           if (escPressedCount >= limitCount)
           {
               // The count is cleared before Close, so a form whose closing is cancelled starts
               // counting afresh.
               escPressedCount = 0;
               form.Close();
           }
       }
       void form_KeyDown(object sender, KeyEventArgs e)
       {
           if (e.KeyCode == Keys.Escape)
           {
               CalcEscClose();
           }
       }
   }

   public class DlLog
   {
       /// <summary>
       /// Sequence number shared by all Log calls that add a prefix; GetIndex returns it and then
       /// increments it, giving [0], [1] and so on.
       /// </summary>
       static int m_nIndex = 0;
       /// <summary>
       /// These two overloads log at Error level under the logger for type t, without the sequence
       /// prefix.
       /// </summary>
       static public void Log(Type t, Exception ex )
       {
           log4net.ILog log = log4net.LogManager.GetLogger(t);
           log.Error("Error", ex);
       }
       static public void Log(Type t, string msg)
       {
           log4net.ILog log = log4net.LogManager.GetLogger(t);
           log.Error(msg);
       }
       /// <summary>
       /// log的输出信息，显示方法名，
       /// </summary>
       /// <param name="msg">可变string数组，用于自定义信息</param>
       /// <returns>方法名，+ 自定义信息</returns>
       static public string Log(MethodBase method,params string[] optionalMsg)
       {
           // The optional messages come first, one per line, followed by the method signature; the
           // returned text lacks the [n] prefix that goes to the log.
           StringBuilder sbParam = new StringBuilder(1024);

           for (int i = 0; i < optionalMsg.Length; i++)
           {
               sbParam.AppendLine(optionalMsg[i]);
           }

           if (method != null)
           {
               // Only argument {1}, method.ToString(), appears in the text; the declaring type is
               // passed but not formatted.
               sbParam.AppendFormat("方    法：{1}", method.DeclaringType.ToString(), method.ToString());
               sbParam.AppendLine();
           }

           log4net.ILog log = null;
           // With a method, the logger is named after its declaring type; otherwise the logger
           // with an empty name is used.
           if (method != null)
               log = log4net.LogManager.GetLogger(method.DeclaringType);
               else
               log = log4net.LogManager.GetLogger("");
           log.Error(GetIndex() + sbParam.ToString());

           return sbParam.ToString();
       }

       static public string Log(Exception ex, params string[] optionalMsg)
       {
           // The exception is handed to log4net as a separate argument, so its details follow the
           // logged text and are not part of the returned string.
           StringBuilder sbParam = new StringBuilder(1024);
           for (int i = 0; i < optionalMsg.Length; i++)
           {
               sbParam.AppendLine(optionalMsg[i]);
           }
           // With no messages, a blank line keeps the heading off the line that carries the [n]
           // prefix.
           if (optionalMsg.Length == 0)
           {
               sbParam.AppendLine();
           }
           sbParam.AppendLine("异    常："); 
           log4net.ILog log = log4net.LogManager.GetLogger("");
           log.Error(GetIndex() +sbParam.ToString(), ex);
           return sbParam.ToString();
       }

       /// <summary>
       /// Each message is written on its own line to the empty-named logger.
       /// </summary>
       static public string Log(params string[] optionalMsg)
       {
           StringBuilder sbParam = new StringBuilder(1024);
           foreach (string msg in optionalMsg)
           {
               sbParam.Append(msg);
               sbParam.AppendLine();
           }
              log4net.ILog log = log4net.LogManager.GetLogger("");
           log.Error(GetIndex() + sbParam.ToString());
           return sbParam.ToString();
       }

       /// <summary>
       /// Post-increment, so the first call returns "[0] ".
       /// </summary>
       static public string GetIndex()
       {
           return string.Format("[{0}] ",m_nIndex++);
       }
   }

   /// <summary>
   /// 关闭窗体时，保存大小，下次打开时，保存类型，对话框不允许设置窗体大小
   /// </summary>
    public class MelbeTorLocation {
        Form form;
        string name;
        bool useLocation;
        bool useLength;
        /// <summary>
        /// Restores the saved bounds at once and saves them again on FormClosed, using the INI
        /// section location-&lt;name&gt;.
        /// </summary>
        public MelbeTorLocation(Form form, string name, bool useLocation, bool useLength)
        {
            this.form = form;
            this.name = name;
            this.useLocation = useLocation;
            this.useLength = useLength;
            loadShape(form, name, useLocation, useLength);
            form.FormClosed += new FormClosedEventHandler(form_FormClosed);
        }

        public static MelbeTorLocation Init(Form form, string name, bool useLocation, bool useLength)
        {
            return new MelbeTorLocation(form, name, useLocation, useLength);
        }

        void form_FormClosed(object sender, FormClosedEventArgs e)
        {
            saveShape(form, name, useLocation, useLength);
        }

        /// <summary>
        /// Positions are applied only when greater than zero, so a saved 0 or a negative left or
        /// top leaves the form where it is.
        /// </summary>
        public void loadShape(Form form, string name, bool location, bool length)
        {
            string sec = "location-" + name;
            if (location)
            {
                int nPos = IniEx.IniReadInt(sec, "left", -1);
                if (nPos != -1 && nPos > 0)
                    form.Left = nPos;
                nPos = IniEx.IniReadInt(sec, "top", -1);
                if (nPos != -1 && nPos > 0)
                    form.Top = nPos;
            }

            if (length)
            {
                // 101 is the default and means nothing usable: the ranged read returns it when the
                // key is missing and when the value lies outside 100..10000. For example, width=50
                // leaves the width unchanged.
                int nSize = IniEx.IniReadInt(sec, "width", 101,100,10000);
                if (nSize != 101)
                    form.Width = nSize;
                nSize = IniEx.IniReadInt(sec, "Height", 101,100,10000);
                if (nSize != 101)
                    form.Height = nSize;
            }
        }

        public static void saveShape(Form form, string name, bool location, bool length)
        {
            // Bounds of a minimized or maximized form are not stored, so the next load restores
            // the last normal-state size and position.
            if (form.WindowState != FormWindowState.Normal)
                return;
            string key = "location-" + name;
            if (location)
            {
                IniEx.IniWriteInt(key, "left", form.Left);
                IniEx.IniWriteInt(key, "top", form.Top);
            }
            if (length)
            {
                IniEx.IniWriteInt(key, "width", form.Width);
                IniEx.IniWriteInt(key, "Height", form.Height);
            }
        }
    }

    public class DlCtrlClick7
    {
        /// <summary>
        /// copyMsg and showFile are shared by every registered control; each add call overwrites
        /// them, so the last call decides for all controls.
        /// </summary>
        bool copyMsg = true;
        bool showFile = true;
        /// <summary>
        /// Text per control; the keys are exactly the controls that have a MouseDown handler
        /// attached.
        /// </summary>
        Dictionary<Control, string> dict = new Dictionary<Control, string>();
        Stopwatch m_stopwatch = new Stopwatch();
        /// <summary>
        /// One counter serves all controls, so clicks on different registered controls add up
        /// together.
        /// </summary>
        int m_nClickCount = 0;
        public void add(Control ctrl, string text, bool copyMsg, bool showFile)
        {
            this.copyMsg = copyMsg;
            this.showFile = showFile;
            // Re-adding a control only replaces its text, so its MouseDown handler is attached
            // just once.
            if (dict.ContainsKey(ctrl))
            {
                dict[ctrl] = text;
                return;
            }
            dict.Add(ctrl, text);
            ctrl.MouseDown += new MouseEventHandler(ctrl_MouseDown);
        }
        void ctrl_MouseDown(object sender, MouseEventArgs e)
        {
            MouseDownShowTxt(sender as Control);
        }

        /// <summary>
        /// The five-second window starts at the first click and is reset only when a click arrives
        /// after it has expired; that click then counts as 1.
        /// </summary>
        private void startStopwatch()
        {
            if (!m_stopwatch.IsRunning)
            {
                m_stopwatch.Start();
            }
            else
            {
                if (m_stopwatch.ElapsedMilliseconds > 5000)
                {
                    m_stopwatch.Reset();
                    m_stopwatch.Start();
                    m_nClickCount = 0;
                }
            }
            m_nClickCount++;
        }
        /// <summary>
        /// On the seventh click the counter is cleared, and the control's text is copied, written
        /// to a UTF-8 .txt file that is then opened, or both. An empty text does nothing, and the
        /// stopwatch keeps running from the window's first click.
        /// </summary>
        void MouseDownShowTxt(Control ctrl)
        {
            startStopwatch();
            if (m_nClickCount >= 7)
            {
                m_nClickCount = 0;
                if (ctrl != null)
                {
                    try
                    {
                        var text = dict[ctrl];
                        if (string.IsNullOrEmpty(text))
                            return;

                        if(copyMsg)
                         PublicFunc.CopyText(text);
                        if (showFile)
                        {
                            string path = DlFile.GetTempFile(false) + ".txt";
                            File.WriteAllText(path, text, Encoding.UTF8);
                            DlFile.ExecFile(path, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the lookup, the clipboard, the file write or opening
                        // the file is reported through PublicFunc.ShowLog and does not propagate.
                        PublicFunc.ShowLog(ex, MethodBase.GetCurrentMethod(), "MouseDownShowTxt");
                    }
                }
            }
        }
    }

   public static class DlClipboard
    {
        [DllImport("user32.dll")]
        static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll")]
        static extern bool CloseClipboard();

        [DllImport("user32.dll")]
        static extern IntPtr SetClipboardData(uint uFormat, IntPtr data);

        /// <summary>
        /// Format id for null-terminated UTF-16 text, which is what StringToHGlobalUni produces.
        /// </summary>
        private const uint CF_UNICODETEXT = 13;

        public static bool CopyTextToClipboard(string text)
        {
            // IntPtr.Zero ties the clipboard to the current task rather than to a window; false
            // comes back when the clipboard cannot be opened, for example while another window
            // holds it open.
            if (!OpenClipboard(IntPtr.Zero))
            {
                return false;
            }
            IntPtr hGlobal = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(text);

            bool bSet = SetClipboardData(CF_UNICODETEXT, hGlobal) != IntPtr.Zero;
            // The clipboard owns the memory only when it took the data.
            if (!bSet) System.Runtime.InteropServices.Marshal.FreeHGlobal(hGlobal);
            // The clipboard is closed on both outcomes so other programs can open it again.
            CloseClipboard();
            return bSet;
        }
    }

    
   /// <summary>
   /// 注册热键
   /// </summary>
   public class DlHotKey
   {
       [DllImport("user32.dll")]
       public static extern bool RegisterHotKey(IntPtr wnd, int id, MODKEY mode, Keys vk);
       [DllImport("user32.dll")]
       public static extern bool UnregisterHotKey(IntPtr wnd, int id);
       /// <summary>
       /// Used only as the starting value of HotKeyWndProc.m_WParam, which its constructor replaces
       /// with the id.
       /// </summary>
       public const int BASE_ID_NUMBER = 10000;
       /// <summary>
       /// Flags that can be combined with |; for example, MOD_CONTROL | MOD_SHIFT gives 0x0006.
       /// </summary>
       public enum MODKEY
       {
           MOD_NONE = 0x0000,
           MOD_ALT = 0x0001,
           MOD_CONTROL = 0x0002,
           MOD_SHIFT = 0x0004,
           MOD_WIN = 0x0008,
       }
       private static DlHotKey m_instance;
       /// <summary>
       /// Created on first access and reused afterwards.
       /// </summary>
       public static DlHotKey Instance
       {
           get
           {
               if (m_instance == null)
               {
                   m_instance = new DlHotKey();
               }
               return (m_instance);
           }
       }

       public delegate void delegateHotKey(int nID);
       private DlHotKey()
       {
       }

       public class HotKeyInfo {
           public IntPtr nHandle = IntPtr.Zero;
           public int nID;
           //Modifiers to define this hotkey
           public MODKEY mode;
           //Virtual key code
           public Keys key;
           public delegateHotKey OnHotKey;
           public HotKeyWndProc proc;
           public bool bStart;
       }
       /// <summary>
       /// Hot keys by id; the id is both the RegisterHotKey id and the wParam that arrives with the
       /// hot key message.
       /// </summary>
       public Dictionary<int, HotKeyInfo> m_dictHotKey = new Dictionary<int, HotKeyInfo>();

       /// <summary>
       /// Returns false for an id already in the dictionary, before RegisterHotKey is called. On
       /// success, the window at nHandle is subclassed by a HotKeyWndProc that calls onHotKey with
       /// the id on the thread that owns that window.
       /// </summary>
       public bool StarHotKey(IntPtr nHandle, int nID, MODKEY mode, Keys key, delegateHotKey onHotKey)
       {
           if (m_dictHotKey.ContainsKey(nID))
               return false;

           try
           {
               // RegisterHotKey fails when the same key combination is already registered; the
               // failure is logged and nothing is stored.
               if (RegisterHotKey(nHandle, nID, mode, key) == false)
               {
                   DlLog.Log(MethodBase.GetCurrentMethod(), string.Format("注册热键失败！{0} {1} {2}", nID, mode, key));
                   return (false);
               }
               HotKeyInfo info = new HotKeyInfo();
               info.nHandle = nHandle;
               info.nID = nID;
               info.mode = mode;
               info.key = key;
               info.OnHotKey = onHotKey;
               info.proc=new HotKeyWndProc(nHandle, nID, onHotKey);
               info.bStart = true;
               m_dictHotKey.Add(nID,info);

               DlLog.Log(MethodBase.GetCurrentMethod(), string.Format("注册热键成功！{0} {1} {2}", nID, mode, key));
               return (true);
           }
           catch (Exception)
           {
               DlLog.Log(MethodBase.GetCurrentMethod(), string.Format("注册热键失败！{0} {1} {2}", nID, mode, key));
           }

           return (false);
       }
       /// <summary>
       /// Unregisters the key and removes the subclass, but the entry stays in the dictionary with
       /// bStart false, so a second call for the same id returns false.
       /// </summary>
       public bool StopHotKey(int nID)
       {
           if (!m_dictHotKey.ContainsKey(nID))
             return false;

           var hotkey = m_dictHotKey[nID];

           if (hotkey.bStart)
           {
               if (UnregisterHotKey(hotkey.nHandle, hotkey.nID) == false)
               {
                   DlLog.Log(MethodBase.GetCurrentMethod(), string.Format("卸载热键失败！{0} {1} {2}", hotkey.nID, hotkey.mode, hotkey.key));
                   return (false);
               }
               hotkey.bStart = false;
               // ReleaseHandle detaches the NativeWindow, so its WndProc stops receiving the
               // window's messages.
               hotkey.proc.ReleaseHandle();
               DlLog.Log(MethodBase.GetCurrentMethod(), string.Format("卸载热键成功！{0} {1} {2}", hotkey.nID, hotkey.mode, hotkey.key));

               return true;
           }
           return false;
       }
       /// <summary>
       /// Stops every entry; StopHotKey(int) does not change the dictionary, so enumerating it here
       /// does not throw.
       /// </summary>
       public void StopHotKey()
       {
           foreach (var kp in m_dictHotKey)
           {
               StopHotKey(kp.Key);
           }
       }

       //wparam 区分热键
       public class HotKeyWndProc : NativeWindow
       {
           private delegateHotKey m_onHotKey;
           private int m_WParam = BASE_ID_NUMBER;


           /// <summary>
           /// Several ids on one window each assign their own NativeWindow to the same handle;
           /// because WndProc always passes the message on to base, every instance and the window
           /// still receive it.
           /// </summary>
           public HotKeyWndProc(IntPtr nHandle, int nID, delegateHotKey onHotKey)
           {
               AssignHandle(nHandle);
               m_WParam = nID;
               m_onHotKey = onHotKey;
           }
           protected override void WndProc(ref System.Windows.Forms.Message m)
           {
               // 0x0312 is WM_HOTKEY, whose wParam carries the id that was given to
               // RegisterHotKey.
               if (m.Msg == 0x0312)
               {
                   if (m.WParam.ToInt32() == m_WParam && m_onHotKey != null)
                   {
                       m_onHotKey(m_WParam);
                   }
               }
               base.WndProc(ref m);
           }
       }
   }

   /// <summary>
   /// 程序空闲
   /// 使用方式：
   /// private void OnIdle(long nIdle)
   /// {
   ///     if (nIdle > 3000)
   ///         BackToFront();
   /// }
   /// </summary>
   public class DlIdle
   {
       public delegate void Func(long nIdle);
       /// <summary>
       /// Handler list read by the polling thread.
       /// </summary>
       Func m_onIdle;
       public event Func OnIdle
       {
           // Add and remove are synchronized because the background thread reads m_onIdle while callers
           // may subscribe.
           [MethodImpl(MethodImplOptions.Synchronized)]
           add
           {
               m_onIdle += value;
           }

           [MethodImpl(MethodImplOptions.Synchronized)]
           remove
           {
               m_onIdle -= value;
           }
       }

       /// <summary>
       /// The first handler is stored directly and polling starts at once. Callbacks run on that
       /// background thread, so handlers must Invoke onto the UI thread before touching controls.
       /// </summary>
       public DlIdle(Func onIdle)
       {
           m_onIdle = onIdle;
           Thread thread = new Thread(new ThreadStart(OnThread));
           // A background thread does not keep the process running once the last foreground thread
           // has ended.
           thread.IsBackground = true;
           thread.Start();
       }

       private void OnThread()
       {
           // Starts at 0 so the first pass reports at once; after that, reports come about once
           // per second while the loop sleeps 1 ms between checks.
           long dStart = 0;
           while (true)
           {
               DateTime dt = DateTime.Now;
               if (dt.Ticks - dStart > TimeSpan.TicksPerSecond)// 1毫秒=10000；1秒=10000000，
               {
                   dStart = DateTime.Now.Ticks;
                   long nTime = GetLastInputTime();
                   // Copying to a local keeps a concurrent remove from leaving null between the
                   // check and the call.
                   Func h = m_onIdle;
                   if (h != null) h(nTime);
               }
               System.Threading.Thread.Sleep(1);
           }
       }

       [StructLayout(LayoutKind.Sequential)]
       struct LASTINPUTINFO
       {
           [MarshalAs(UnmanagedType.U4)]
           public int cbSize;
           [MarshalAs(UnmanagedType.U4)]
           public uint dwTime;
       }

       [DllImport("user32.dll")]
       static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
       static long GetLastInputTime()
       {
           LASTINPUTINFO inf = new LASTINPUTINFO();
           // GetLastInputInfo requires cbSize to hold the struct size, 8 bytes here, before the
           // call.
           inf.cbSize = Marshal.SizeOf(inf);

           if (!GetLastInputInfo(ref inf))
           {
               // A failed call reports 0, which callers see as no idle time.
               return 0;
           }
           else
           {
               // Both values are millisecond tick counts since boot. For example, TickCount 50000
               // and dwTime 47000 give 3000 ms idle. Both wrap after 49.7 days, so the difference
               // is taken as unsigned.
               return (uint)System.Environment.TickCount - inf.dwTime;
           }
       }
   }

    /// <summary>
    /// 扩展KeyValuePair类，用作ComboBox的项，显示Value
    /// </summary>
    public class ComboKeyValuePairEx<TKey, TValue> : IConvertible
    {

        protected TKey m_key;
        protected TValue m_value;
        /// <summary>
        /// Free payload carried with the item; ToString ignores it.
        /// </summary>
        protected Object m_Tag;

        public ComboKeyValuePairEx()
        {
        }

        public ComboKeyValuePairEx(TKey key, TValue value)
        {
            m_key = key;
            m_value = value;
        }

        public ComboKeyValuePairEx(TKey key, TValue value, Object tag)
        {
            m_key = key;
            m_value = value;
            m_Tag = tag;
        }


        public TKey Key
        {
            get
            {
                return m_key;
            }
            set
            {
                m_key = value;
            }
        }

        public TValue Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        public Object Tag
        {
            get
            {
                return m_Tag;
            }
            set
            {
                m_Tag = value;
            }
        }

        /// <summary>
        /// A ComboBox shows an item by its ToString, so the list displays Value; a null Value
        /// throws NullReferenceException here.
        /// </summary>
        public override string ToString()
        {
            return m_value.ToString();
        }


        #region IConvertible 成员

        public TypeCode GetTypeCode()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public char ToChar(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public double ToDouble(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public short ToInt16(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int ToInt32(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public long ToInt64(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public float ToSingle(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Ignores the provider and returns the same text as ToString().
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return m_value.ToString();
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }

    /// <summary>
    /// win下原始ini格式的读写
    /// </summary>
    public class IniEx
    {
        #region 内部变量
        /// <summary>
        /// Full path of the file used by the latest read; Init sets it, so all the static state
        /// here describes only the most recent call.
        /// </summary>
        protected static string m_strFile;
        #endregion
        /// <summary>
        /// Encoding of the latest read, reused by IniWriteValue so that a rewrite keeps the file's
        /// encoding; a missing file leaves it at UTF-16 from Init.
        /// </summary>
        protected static System.Text.Encoding m_encodingType = System.Text.Encoding.Unicode;

        /// <summary>
        /// Guards the shared static fields; Monitor locks are reentrant, so IniWriteValue can call
        /// IniReadValue while it holds the lock.
        /// </summary>
        protected static Object oLock = new Object();
        #region 读写工具函数
        /// <summary>
        /// Indexes of the section header, of the next section header and of the last matching key
        /// line, each -1 when not found; IniReadValue sets them and IniWriteValue uses them right
        /// after.
        /// </summary>
        protected static int m_nIndex1;
        protected static int m_nIndex2;
        protected static int m_nIndexFind;
        protected static string[] m_strLines;
        /// <summary>
        /// 初始化文件名称，路径
        /// </summary>
        /// <param name="strFile"></param>
        protected static void Init(string strFile)
        {
            // An empty name means config.ini; relative names are resolved against
            // Application.StartupPath, and the folder is created as needed.
            if (string.IsNullOrEmpty(strFile))
            {
                m_strFile = "config.ini";
            }
            else
            {
                m_strFile = strFile;
            }

            if (!Path.IsPathRooted(m_strFile))
                m_strFile = Path.Combine(Application.StartupPath, m_strFile);
            string dir = Path.GetDirectoryName(m_strFile);
            DlFile.CreateDir(dir);

            m_encodingType = Encoding.Unicode;
        }

        /// <summary>
        /// 清空已读取的行
        /// </summary>
        public static void Close()
        {
            m_strLines = null;
        }

        /// <summary>
        /// Rereads the whole file on each call; a missing file gives zero lines rather than an
        /// error.
        /// </summary>
        protected static void Read(string file)
        {
            m_strLines = new string[0];
            Init(file);
            if (!File.Exists(m_strFile))
            {
                return;
            }
            m_encodingType = DlFile.GetFileEncodeType(m_strFile);
            Console.WriteLine("存在文件编码： " + m_encodingType);
            m_strLines = File.ReadAllLines(m_strFile, m_encodingType);
        }

        protected static void Read(string file, Encoding encoding)
        {
            m_strLines = new string[0];
            Init(file);
            if (!File.Exists(m_strFile))
            {
                return;
            }
            //使用files的编码类型
            if (encoding == Encoding.Default)
            {
                // Encoding.Default works as a request to detect the file's encoding, so it cannot
                // be used to force the system code page.
                m_encodingType = DlFile.GetFileEncodeType(m_strFile);
            }
            else
            {
                m_encodingType = encoding;
            }
            m_strLines = File.ReadAllLines(m_strFile, m_encodingType);
        }
        /// <summary>
        /// 从ini中读取值
        /// [server-connect]
        /// prefer=store
        /// encoding =default 表示自动识别
        /// </summary>
        /// <param name="strSec">sections:[server-connect]</param>
        /// <param name="strKey">key:preffer</param>
        /// <param name="strDefault">default return value</param>
        /// <returns></returns>
        public static string IniReadValue(string strSec, string strKey, string strDefault)
        {
            return IniReadValue("", strSec, strKey, strDefault, Encoding.Default);
        }
        public static string IniReadValue(string file, string strSec, string strKey, string strDefault)
        {
            return IniReadValue(file, strSec, strKey, strDefault, Encoding.Default);
        }

        /// <summary>
        /// Finds the section header (trimmed, case-insensitive), then checks lines up to the next
        /// [..] header. Keys match case-insensitively on the text before the first '=', and a later
        /// duplicate overrides an earlier one. For "[a]", "x = 1", "[b]" and key X the result is
        /// "1", with m_nIndex1 0, m_nIndexFind 1 and m_nIndex2 2.
        /// </summary>
        public static string IniReadValue(string file, string strSec, string strKey, string strDefault, Encoding encoding)
        {
            lock (oLock)
            {
                Read(file, encoding);
                strSec = "[" + strSec + "]";
                m_nIndex1 = -1;
                m_nIndex2 = -1;
                m_nIndexFind = -1;
                string strResult = "";
                for (var i = 0; i < m_strLines.Length; i++)
                {
                    string strLine = m_strLines[i].Trim();
                    if (m_nIndex1 < 0)
                    {
                        if (string.Compare(strSec, strLine, true) == 0)
                        {
                            m_nIndex1 = i;
                        }
                    }
                    else
                    {
                        if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                        {
                            m_nIndex2 = i;
                            break;
                        }
                        int nIndex = strLine.IndexOf('=');
                        // nIndex > 0 skips lines without '=' and lines that begin with '='.
                        if (nIndex > 0)
                        {
                            string strKey2 = strLine.Substring(0, nIndex).Trim();
                            if (string.Compare(strKey2, strKey, true) == 0)
                            {
                                string strValue2 = strLine.Remove(0, nIndex + 1);
                                strResult = strValue2.Trim();
                                m_nIndexFind = i;
                            }
                        }
                    }
                }
                // A key that is present but has an empty value also returns the default.
                if (string.IsNullOrEmpty(strResult))
                {
                    strResult = strDefault;
                }
                return strResult;

            }
        }

        /// <summary>
        /// 读int类型，解决部分类型不是int时转换失败
        /// </summary>
        /// <param name="strSec"></param>
        /// <param name="strKey"></param>
        /// <param name="nDefault"></param>
        /// <returns></returns>
        public static int IniReadInt(string strSec, string strKey, int nDefault)
        {
            return IniReadInt("", strSec, strKey, nDefault, Encoding.Default);
        }
        /// <summary>
        /// A value that does not parse, such as "abc" or "1.5", gives nDefault.
        /// </summary>
        public static int IniReadInt(string file, string strSec, string strKey, int nDefault)
        {
            string strDefault = nDefault.ToString();
            string strValue = IniReadValue(file, strSec, strKey, strDefault);
            int nResult = 0;
            if (!int.TryParse(strValue, out nResult))
            {
                nResult = nDefault;
            }
            return nResult;
        }

        public static int IniReadInt(string file, string strSec, string strKey, int nDefault, Encoding encoding)
        {
            string strDefault = nDefault.ToString();
            string strValue = IniReadValue(file, strSec, strKey, strDefault, encoding);
            int nResult = 0;
            if (!int.TryParse(strValue, out nResult))
            {
                nResult = nDefault;
            }
            return nResult;
        }

        /// <summary>
        /// 写入ini格式
        /// </summary>
        /// <param name="strSec"></param>
        /// <param name="strKey"></param>
        /// <param name="strValue"></param>
        public static void IniWriteValue(string strSec, string strKey, string strValue)
        {
            IniWriteValue("", strSec, strKey, strValue);
        }
        /// <summary>
        /// Rereads the file first, so the lines and indexes used below reflect its current
        /// contents. If the stored value already equals strValue nothing is written, and writing an
        /// empty string to a missing key also writes nothing.
        /// </summary>
        public static void IniWriteValue(string file, string strSec, string strKey, string strValue)
        {
            lock (oLock)
            {
                string strOldValue = IniReadValue(file, strSec, strKey, "");
                if (strOldValue == strValue)
                {
                    return;
                }

                List<string> listLines = new List<string>(m_strLines);
                string strKeyLine = string.Format("{0}={1}", strKey, strValue);
                // An existing key line is replaced whole by strKey=strValue, dropping its original
                // spacing and key case.
                if (m_nIndexFind > 0)
                {
                    listLines[m_nIndexFind] = strKeyLine;
                }
                else if (m_nIndex1 >= 0)
                {
                    int nEndPos = listLines.Count;
                    if (m_nIndex2 >= 0)
                    {
                        nEndPos = m_nIndex2;
                    }
                    bool bInserted = false;
                    // The first blank line inside the section is reused; m_strLines and listLines
                    // still share indexes here because nothing has been inserted yet.
                    for (var i = m_nIndex1 + 1; i < nEndPos; i++)
                    {
                        string strTemp = m_strLines[i].Trim();
                        if (string.IsNullOrEmpty(strTemp))
                        {
                            listLines[i] = strKeyLine;
                            bInserted = true;
                            break;
                        }
                    }
                    if (!bInserted)
                    {
                        // Otherwise the line goes just before the next section header, or at the
                        // end of the file when the section is the last one.
                        if (m_nIndex2 > 0)
                        {
                            listLines.Insert(m_nIndex2, strKeyLine);
                        }
                        else
                        {
                            listLines.Add(strKeyLine);
                        }
                    }
                }
                else
                {
                    // When there is no such section, the header and key are appended at the end,
                    // for example [location-main] followed by left=10.
                    listLines.Add(string.Format("[{0}]", strSec));
                    listLines.Add(strKeyLine);
                }
                try
                {
                    File.WriteAllLines(m_strFile, listLines.ToArray(), m_encodingType);
                }
                catch (Exception ex)
                {
                    // Write errors are logged and swallowed, so callers cannot tell that the value
                    // was not saved.
                    DlLog.Log(ex, "IniWriteValue", file, strSec, strKey, strValue);
                }
            }
        }

        /// <summary>
        /// 向ini的strSec写入strKey，nValue
        /// 调用方式： IniWriteInt("config", "5000", 1);
        /// </summary>
        /// <param name="strSec"></param>
        /// <param name="strKey"></param>
        /// <param name="nValue"></param>
        public static void IniWriteInt(string strSec, string strKey, int nValue)
        {
            IniWriteInt("", strSec, strKey, nValue);
        }
        /// <summary>
        /// The integer is stored as decimal text, which IniReadInt parses back.
        /// </summary>
        public static void IniWriteInt(string file, string strSec, string strKey, int nValue)
        {
            IniWriteValue(file, strSec, strKey, nValue.ToString());
        }
        #endregion


        /// <summary>
        /// 读取整数，超出min,max范围时返回默认值
        /// </summary>
        /// <param name="file"></param>
        /// <param name="sec"></param>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int IniReadInt(string file, string sec, string key, int defaultValue, int min, int max, Encoding encoding)
        {
            // Unlike the other readers, this one throws on an empty section or key name.
            if (string.IsNullOrEmpty(sec))
            {
                throw new Exception("sec is not allowed empty");
            }
            else if (string.IsNullOrEmpty(key))
            {
                throw new Exception("key is not allowed empty");
            }
            int val = IniReadInt(file, sec, key, defaultValue, encoding);

            // The range is inclusive and the default itself is not checked: with min 100, max
            // 10000 and default 101, a stored 99 or 10001 returns 101.
            if (val < min || val > max)
                val = defaultValue;
            return val;
        }

        public static int IniReadInt(string file, string sec, string key, int defaultValue, int min, int max)
        {
            return IniReadInt(file, sec, key, defaultValue, min, max, Encoding.Default);
        }

        public static int IniReadInt(string sec, string key, int defaultValue, int min, int max)
        {
            return IniReadInt("", sec, key, defaultValue, min, max);
        }
    }
}
