/*
 * Wraps a BackgroundWorker so derived classes can run SQL work off the calling thread and report
 * back through one PostMessageHandler event. The constructor wires the worker's DoWork,
 * ProgressChanged and RunWorkerCompleted events. Start launches the overridden DoWork, whose
 * progress reports and final result become MsgInfo objects passed to subscribers. AnsweQuestion
 * lets the caller stop a run by requesting cancellation and setting m_bStop, which the work loop
 * has to check for itself.
 */
using System.Data.Common;
using System.Windows.Forms;
using System.ComponentModel;


namespace ZalneNex.Dev.DevForm
{
    /// <summary>
    /// SQL操作工作者基类
    /// </summary>
    public class SqlExecWorkerBase
    {
        public delegate void PostMessage(MsgInfo info);
        public event PostMessage PostMessageHandler;
        public enum MsgStatus { msRunning, msComplete,msError, }
        public class MsgInfo
        {
            public int m_nProgress;
            public int m_nTotalCount;
            public string m_strMsg;
            public MsgStatus m_nStatus;
            public MsgInfo(int nProgress, int nTotalCount, string strMsg, MsgStatus nStatus)
            {
                m_nProgress = nProgress;
                m_nTotalCount = nTotalCount;
                m_strMsg = strMsg;
                m_nStatus = nStatus;
            }
           }
        // 执行进度通知后台工作者
        private void m_worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState is passed on only when it is a string, otherwise the message is null, and
            // the total always comes from m_nTotalCount rather than from the report.
            DoPostMessage(e.ProgressPercentage, m_nTotalCount, e.UserState as string, MsgStatus.msRunning); 
        }
        // 工作线程结束通知后台工作者
        private void m_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run posts nothing, so subscribers get no final message after
            // AnsweQuestion(false). Otherwise DoWork must leave a MsgInfo in e.Result or this cast
            // throws.
            if (e.Cancelled)
            {
                return;
            }
            DoPostMessage((MsgInfo)e.Result);
        }
        
        /// <summary>
        /// The constructor subscribes this method through a delegate, which binds to the most
        /// derived override, so overriding it is enough to supply the work.
        /// </summary>
        public virtual void m_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // 由具体派生类去实现
        }
        protected string FormatProgressMsg(int nProgress, int nTotalCount, params string[] strPrefix)  
        {
            // Only the first prefix is used: for example (3, 10, "Step ") gives "Step 3 / 10", and
            // with no prefix the default text is put in front.
            string strRet = string.Format("{0} / {1}", nProgress, nTotalCount);
            if (strPrefix.Length > 0)
                strRet = strPrefix[0] + strRet;
            else
                strRet = "处理中：" + strRet;
            return strRet;
        }

        protected void DoPostMessage(int nProgess, int nTotalCount, string strMsg, MsgStatus nStatus)
        {
            if (PostMessageHandler != null)
                PostMessageHandler(new MsgInfo(nProgess, nTotalCount, strMsg, nStatus));
        }
        protected void DoPostMessage(MsgInfo info)
        {
            if (PostMessageHandler != null)
                PostMessageHandler(info);
        }
        protected BackgroundWorker m_worker = new BackgroundWorker();
        protected bool m_bStop = false;
        protected object m_args = null;
        protected int m_nHandledCount = 0;
        protected int m_nTotalCount = 100;
        public MsgInfo m_msgInfoErr = null;
        public int m_nSqlNetHandleCount = 50;

        public SqlExecWorkerBase(object args)
        {
            m_args = args;
            // 初始化工作线程
            m_worker.WorkerReportsProgress = true;
            m_worker.WorkerSupportsCancellation = true;
            m_worker.DoWork += new DoWorkEventHandler(m_worker_DoWork);
            m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_worker_RunWorkerCompleted);
            m_worker.ProgressChanged += new ProgressChangedEventHandler(m_worker_ProgressChanged);
            // 从记录文件中获取网络包处理数目
            m_nSqlNetHandleCount = dlgSqlExecProgressConfig.LoadConfig();
        }

        // 回答问题
        public void AnsweQuestion(bool ok)
        {
            if (!ok)
                m_worker.CancelAsync();
            m_bStop = !ok;
        }
        public void Start()
        {
            m_worker.RunWorkerAsync();
        }
        private void Stop()
        {
            m_worker.CancelAsync();
        }
    }
}
