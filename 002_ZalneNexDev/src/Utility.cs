/*
 * Supports help tooltips and background work in WinForms. XmlHelp switches the DevExpress default
 * tooltip controller to HTML SuperTips and looks up help entries in an XML manifest resource,
 * returning them as HelpInfo; ResourceFile must be set before FindHelp is called. BackWorker runs
 * the caller's eWorker delegate on a BackgroundWorker with the constructor arguments, and reports
 * progress and a success flag back through its own events.
 */
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Security.Cryptography;
using DevExpress.Utils;
using System.Reflection;

namespace ZalneNex.Dev
{
    /// <summary>
    /// 用来查找XML帮助信息
    /// </summary>
    public class XmlHelp
    {
        /// <summary>
        /// Static, so one resource name is shared by every caller of FindHelp.
        /// </summary>
        static string m_strResourceFile;
        /// <summary>
        /// 初始化，设置Tooltip
        /// </summary>
        public static void Init()
        {
            ToolTipController ctl = ToolTipController.DefaultController;
            ctl.AllowHtmlText = true;
            ctl.ToolTipType = ToolTipType.SuperTip; 
        }
        /// <summary>
        /// 资源文件路径
        /// </summary>
        public static string ResourceFile
        {
            get { return m_strResourceFile; }
            set { m_strResourceFile = value; }
        }
        /// <summary>
        /// 查找帮助信息
        /// ToolTipController.DefaultController.AddClientControl
        /// </summary>
        /// <param name="strID">帮助ID</param>
        /// <returns></returns>
        public static HelpInfo FindHelp(string strID)
        {
            // GetCallingAssembly takes the assembly of the method that calls FindHelp, not this
            // library, so ResourceFile must be a full manifest resource name in that assembly.
            Assembly asm = Assembly.GetCallingAssembly();
            Stream stream = asm.GetManifestResourceStream(m_strResourceFile);

            XmlTextReader xReader = new XmlTextReader(stream);
            xReader.XmlResolver = null;
            HelpInfo help = new HelpInfo(strID);
            // ReadToFollowing stops at the first element named HelpID, e.g. ID 'Save' looks for an
            // element named ID_Save; if none exists, Title and Text keep their empty defaults.
            if (xReader.ReadToFollowing(help.HelpID))
            {
                help.Title = xReader.GetAttribute("title");
                // The title comes from an attribute, and ReadString returns the element's text
                // content.
                help.Text = xReader.ReadString();
            }
            xReader.Close();
            stream.Close();

            return help;
    }
    }
    /// <summary>
    /// 帮助信息类
    /// </summary>
    public class HelpInfo
    {
        /// <summary>
        /// 此ID非原始ID，于属性HelpID有别
        /// </summary>
        public string ID
        {
            get { return m_strID; }
            set { m_strID = value; }
        }
        /// <summary>
        /// 原始的ID前有"ID_"前缀，以作区分
        /// </summary>
        public string HelpID
        {
            // Built from ID on each read, so changing ID changes the element name that FindHelp
            // searches for.
            get { return string.Format("ID_{0}", m_strID); }
        }
        /// <summary>
        /// 显示标题
        /// </summary>
        public string Title
        {
            get { return m_strTitle; }
            set { m_strTitle = value; }
        }
        /// <summary>
        /// 显示文本
        /// </summary>
        public string Text
        {
            get { return m_strText; }
            set { m_strText = value; }
        }

        private string m_strID = "";
        private string m_strTitle = "";
        private string m_strText = "";

        /// <summary>
        /// 新建帮助类
        /// </summary>
        /// <param name="strID">ID是一个不含"ID_"前缀的ID</param>
        public HelpInfo(string strID)
        {
            m_strID = strID;
        }
    }
}

namespace ZalneNex.Dev.Utility
{
    /// <summary>
    /// BackWorker的封装
    /// </summary>
    public class BackWorker
    {
        /// <summary>
        /// Public, so callers can read CancellationPending or attach further handlers directly.
        /// </summary>
        public System.ComponentModel.BackgroundWorker m_worker = new System.ComponentModel.BackgroundWorker();

        /// <summary>
        /// The same array is passed to eWorker and to eComplete, so work can leave results in its
        /// elements for the completion handler.
        /// </summary>
        private object[] m_args;
        public BackWorker(params object[] args)
        {
            m_args = args;

            this.m_worker.WorkerReportsProgress = true;
            this.m_worker.WorkerSupportsCancellation = true;
            this.m_worker.DoWork += new System.ComponentModel.DoWorkEventHandler(m_worker_DoWork);
            this.m_worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(m_worker_RunWorkerCompleted);
            this.m_worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(m_worker_ProgressChanged);
        }

        /// <summary>
        /// With several eWorker handlers attached, only the last one's return value is kept.
        /// </summary>
        public delegate bool WorkerHandler(object sender, params object[] args);
        public event WorkerHandler eWorker;
        
        public delegate void DelegateProgress(object args);
        public event DelegateProgress eProgress;

        public delegate void DelegateComplete(bool bReturn, params object[] args);
        public event DelegateComplete eComplete;


        void m_worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if(eProgress!=null)
                eProgress.Invoke(e.UserState);
        }

        /// <summary>
        /// Written on the worker thread in DoWork and read later in RunWorkerCompleted.
        /// </summary>
        private bool bReturn;
        void m_worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // An exception in eWorker is reported as false; its details are only in e.Error, which
            // is not passed on.
            if (eComplete != null)
                eComplete.Invoke(bReturn && e.Error == null, m_args);
        }

        void m_worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (eWorker != null)
            {
                bReturn= eWorker.Invoke(this, m_args);
            }

        }

        public void Start()
        {
            // BackgroundWorker throws InvalidOperationException if started while still busy.
            this.m_worker.RunWorkerAsync();
        }

        public void Stop()
        {
            // Only requests cancellation by setting CancellationPending; the work stops early only
            // if eWorker checks m_worker.CancellationPending.
            this.m_worker.CancelAsync();
        }

        public void ReportProgress(params object[] args)
        {
            // The percentage is always 0 and the args array becomes UserState, so eProgress
            // receives an object[].
            this.m_worker.ReportProgress(0, args);
        }

    }
}
