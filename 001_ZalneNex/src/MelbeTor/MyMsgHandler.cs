/*
 * Restricts text boxes to numeric keys and relays messages from a message server to MDI child
 * forms. SBC2DBC hooks KeyPress on each registered TextBox, swallowing keys outside a fixed set
 * and rewriting full-width digits, full stop and hyphen to ASCII. MsgHandler is a process-wide
 * singleton from CreateHandler; it subscribes each IMsgClient form's AcceptMsg to the current
 * server's Msg event and unsubscribes it when the form closes. A later CreateHandler call with a
 * new server moves existing MDI children from the old server to the new one.
 */
using System;
using System.Windows.Forms;

namespace ZalneNex.MelbeTor
{
    public class SBC2DBC
    {
        /// <summary>
        /// Each character here maps by index to the character at the same position in m_strDBC, so
        /// both strings must keep the same length and order.
        /// </summary>
        static string m_strSBC = "０１２３４５６７８９。－";
        static string m_strDBC = "0123456789.-";
        /// <summary>
        /// One flag shared by every text box this instance handles; the two-argument AddControl
        /// overwrites it for all of them.
        /// </summary>
        bool m_bAllowNegative = true;
        #region 数字键盘转换为电脑键盘只允许输入0-9 .
        /// <summary>
        /// Climbs the Parent chain and returns the first control whose parent is a Form (that
        /// control, not the form), or null when no ancestor is a Form.
        /// </summary>
        private Control GetForm(Control ctrl)
        {
            if (ctrl.Parent is Form)
            {
                return ctrl;
            }
            else if (ctrl.Parent != null)
            {
                return GetForm(ctrl.Parent);
            }
            else
            {
                return null;
            }
        }
        void ctrl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A key is swallowed unless it is in either table or is character code 8 (backspace);
            // for example 'a' is rejected while '３' and '3' pass.
            e.Handled = (m_strDBC.IndexOf(e.KeyChar) < 0 && m_strSBC.IndexOf(e.KeyChar) < 0 && e.KeyChar != 8);
            if (!e.Handled && !m_bAllowNegative)
            {
                if (e.KeyChar == '-' || e.KeyChar == '－') e.Handled = true;
            }
            if (e.Handled) return;
            // Full-width keys are replaced in place: '３' sits at index 3 in m_strSBC and becomes
            // m_strDBC[3], which is '3'.
            int nPos = m_strSBC.IndexOf(e.KeyChar);
            if (nPos >= 0)
            {
                Console.WriteLine(e.KeyChar);
                e.KeyChar = m_strDBC[nPos];
            }
            return;
        }
        public bool AllowNegative
        {
            get
            {
                return m_bAllowNegative;
            }
            set
            {
                m_bAllowNegative = value;
            }
        }

        public void AddControl(TextBox ctrl)
        {
            Form form = GetForm(ctrl) as Form;
            if (form != null) form.KeyPreview = true;
            ctrl.KeyPress += new KeyPressEventHandler(ctrl_KeyPress);
        }
        public void AddControl(TextBox ctrl, bool AllowNegative)
        {
            Form form = GetForm(ctrl) as Form;
            if (form != null) form.KeyPreview = true;
            ctrl.KeyPress += new KeyPressEventHandler(ctrl_KeyPress);
            m_bAllowNegative = AllowNegative;
        }
        #endregion
    }

    /// <summary>
    /// 信息处理器类
    /// </summary>
    public class MsgHandler
    {
        /// <summary>
        /// 声明全局作用的MsgHandler变量
        /// </summary>
        public static MsgHandler ThisHandler;

        /// <summary>
        /// 信息服务器
        /// </summary>
        IMsgServer m_server;

        Form m_main;        // 主窗口的引用

        // 私有构造函数
        private MsgHandler(IMsgServer server, Form fMain)
        {
            m_server = server;
            m_main = fMain;
        }
        /// <summary>
        /// Moves each MDI child from the previous server to this one, so a child receives every
        /// message once, and leaves the server when it closes.
        /// </summary>
        public void SetServer(IMsgServer server)
        {
            // The old server is kept so children are detached from it before attaching to the new
            // one; passing the same server again removes then re-adds, leaving one subscription
            // per child.
            IMsgServer old = m_server;
            m_server = server;

            if (m_main != null)
            {
                //找每一个子窗口，进行设置
                foreach (Form child in m_main.MdiChildren)
                {
                    IMsgClient client = child as IMsgClient;
                    if (client != null)
                    {
                        // 添加client到信息接收列表
                        if (old != null) old.Msg -= new EventHandler(client.AcceptMsg);
                        m_server.Msg += new EventHandler(client.AcceptMsg);
                        // 用Close事件离开信息接收列表
                        child.FormClosed -= new FormClosedEventHandler(Client_FormClosed);
                        child.FormClosed += new FormClosedEventHandler(Client_FormClosed);
                    }
                }
            }
        }
        /// <summary>
        /// 添加一个client到msghandler中
        /// </summary>
        /// <param name="fClient"></param>
        public void AddClient(Form fClient)
        {
            IMsgClient client = fClient as IMsgClient;
            if (m_server == null || client == null) return;

            // 添加client到信息列表
            m_server.Msg += new EventHandler(client.AcceptMsg);
            // 用Close事件离开信息接收列表（也离开添加时的服务器，即使它已被替换）
            IMsgServer server = m_server;
            fClient.FormClosed += delegate { server.Msg -= new EventHandler(client.AcceptMsg); };
            fClient.FormClosed += new FormClosedEventHandler(Client_FormClosed);
        }

        void Client_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Detaches from whichever server is current when the form closes; sender is the
            // closing form, registered here only when it implements IMsgClient.
            m_server.Msg -= new EventHandler((sender as IMsgClient).AcceptMsg);
        }

        /// <summary>
        /// 创建信息处理器的方法
        /// </summary>
        /// <param name="server">信息服务器</param>
        /// <param name="fMain">需要注册信息接收的主窗体</param>
        /// <returns></returns>
        public static MsgHandler CreateHandler(IMsgServer server, Form fMain)
        {
            // 保证全局只有一个handler
            if (ThisHandler == null)
                ThisHandler = new MsgHandler(server, fMain);

            // On later calls the existing instance is reused and fMain is ignored; only the server
            // changes, with MDI children moved over.
            ThisHandler.SetServer(server);
            return ThisHandler;
        }

        public static MsgHandler CreateHandler(IMsgServer server)
        {
            // 保证全局只有一个handler
            if (ThisHandler == null)
                ThisHandler = new MsgHandler(server, null);

            ThisHandler.SetServer(server);
            return ThisHandler;
        }
    }
}
