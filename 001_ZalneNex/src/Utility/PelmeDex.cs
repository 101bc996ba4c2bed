/*
 * Network helpers: a timer that requests one URL repeatedly, opening a URL, reading the host name
 * and first local IPv4 address, testing connectivity, fetching a page, and finding the public IP
 * by scraping a page. InitTimer stores the URL and starts a Windows Forms timer, and each tick
 * runs RequestUrl on a background thread against that URL. GetPublicIP calls IsConnectNetwork
 * first, then downloads the page, extracts the regex group named key and keeps it only if
 * IsValidIp passes. Failures go to PublicFunc and become fallback return values rather than being
 * rethrown.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;

namespace ZalneNex.Utility
{
    public class PelmeDex
    {
        /// <summary>
        /// Web定时器
        /// </summary>
        private Timer m_timerWeb = new Timer();
        /// <summary>
        /// Set by InitTimer and read on every request thread.
        /// </summary>
        private string m_strUrl;

        private const int INTERNET_CONNECTION_MODEM = 1;
        private const int INTERNET_CONNECTION_LAN = 2;
        /// <summary>
        /// 返回电脑的联网状态
        /// </summary>
        /// <param name="dwFlag"></param>
        /// <param name="dwReserved"></param>
        /// <returns></returns>
        [DllImport("winInet.dll")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        #region 内网定时器
        /// <summary>
        /// 定时访问Url
        /// </summary>
        /// <param name="nInterval"></param>
        /// <param name="strUrl"></param>
        public static void InitWebTimer(int nInterval, string strUrl)
        {
            // Each call builds a new instance with its own timer, and the caller gets no reference
            // to it.
            PelmeDex pelmeDex = new PelmeDex();
            pelmeDex.InitTimer(nInterval, strUrl);
        }
        /// <summary>
        /// 初始化定时器：
        /// </summary>
        /// <param name="nInterval"></param>
        /// <param name="strUrl"></param>
        public void InitTimer(int nInterval, string strUrl)
        {
            m_strUrl = strUrl;
            // Interval is in milliseconds, and the Windows Forms timer raises Tick through the
            // message loop, so no requests happen without one.
            m_timerWeb.Interval = nInterval;
            // Each InitTimer call on the same instance adds another handler, so calling it twice
            // starts two request threads per tick.
            m_timerWeb.Tick += timerWeb_Tick;
            m_timerWeb.Start();
        }

        /// <summary>
        /// 定时器游览网页：
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerWeb_Tick(object sender, EventArgs e)
        {
            // Each tick starts one request thread, so the URL is requested once per interval.
            // The request can block for a long time, so it runs off the UI thread; as a background
            // thread it does not keep the process alive on exit.
            System.Threading.Thread tRequest = new System.Threading.Thread(RequestUrl);
            tRequest.IsBackground = true;
            tRequest.Start();
        }
        /// <summary>
        /// 这里会有较长的延时。
        /// </summary>
        private void RequestUrl()
        {
            try
            {
                System.Net.WebRequest webRequest = System.Net.WebRequest.Create(m_strUrl);
                // Only reaching the URL matters, so the response is closed at once without its
                // body being read.
                System.Net.WebResponse respose = webRequest.GetResponse();
                respose.Close();
            }
            catch (Exception err)
            {
                // The error is reported with the URL as context and stays inside this thread, so
                // the timer keeps ticking.
                MethodBase mb = MethodBase.GetCurrentMethod();
                string[] strParameters = new string[] { m_strUrl };
                PublicFunc.ShowExceptionErr(err, mb, strParameters);
            }
        }
        #endregion

        #region 网页相关操作
        #region 执行网页
        /// <summary>
        /// 执行网页
        /// </summary>
        /// <returns></returns>
        public static bool ExecWeb(string strUrl)
        {
            try
            {
                #region
                Process p = new Process();
                // The URL is started as a file name; true is returned as soon as Start returns,
                // and any exception is reported and gives false.
                p.StartInfo.FileName = strUrl;
                p.Start();
                #endregion
                return true;

            }
            catch (Exception err)
            {
                PublicFunc.ShowExceptionErr(err, MethodBase.GetCurrentMethod(), new string[0]);
            }
            return false;
        }
        #endregion

        public static string GetHostName()
        {
            return Dns.GetHostName();
        }
        public static string GetPrivateIP()
        {
            string hostName = Dns.GetHostName();
            IPAddress[] IPs = Dns.GetHostAddresses(hostName);
            string strAddress = "未知";
            if (IPs.Length > 0)
            {
                foreach (IPAddress ip in IPs)
                {
                    // Every non-InterNetwork family is skipped, so the first IPv4 address wins,
                    // and a host with none keeps the 未知 text.
                    if (ip.IsIPv6LinkLocal || ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        continue;
                    }
                    strAddress = ip.ToString();
                    break;
                }
            }
            return strAddress;
        }
        /// <summary>
        /// 通过网站返回客户端的公网IP
        /// </summary>
        /// <returns></returns>
        public static string GetPublicIP(string strWebAddress, string strPattern)
        {
            // An offline check failure returns the empty string without making any request.
            if (!IsConnectNetwork())
            {
                return "";
            }
            string strIpAdress = "";
            try
            {
                WebRequest webReq = WebRequest.Create(strWebAddress);
                // The 2000 ms timeout applies to GetResponse; a timeout throws, is logged below
                // and leaves the result empty.
                webReq.Timeout = 2000;
                WebResponse wr = webReq.GetResponse();
                Stream sr = wr.GetResponseStream();
                StreamReader stm = new StreamReader(sr);
                string ret = stm.ReadToEnd();
                stm.Close();
                sr.Close();
                Regex regex = new Regex(strPattern);
                Match match = regex.Match(ret);
                // The pattern must define a group named key; with no match the value is empty,
                // fails IsValidIp, and the result is empty.
                strIpAdress = match.Groups["key"].Value;
                if (!IsValidIp(strIpAdress))
                {
                    strIpAdress = "";
                }
            }
            catch (Exception err)
            {
                PublicFunc.ShowLog(err, MethodBase.GetCurrentMethod(), new string[] { strWebAddress });
            }
            return strIpAdress;
        }

        /// <summary>
        /// 以网页的全部内容作为公网IP返回
        /// </summary>
        /// <param name="strWebsite"></param>
        /// <returns></returns>
        public static string GetPublicIP(string strWebsite)
        {
            return GetPublicIP(strWebsite, "(?<key>.*)");
        }

        /// <summary>
        /// 通过站长之家站点返回公网IP
        /// </summary>
        /// <returns></returns>
        public static string GetPublicIP_Chanaz()
        {
            return GetPublicIP("http://ip.chinaz.com/", "<span class=\"info3\" >您的IP:\\[<strong class=\"red\">(?<key>.*?)</strong>\\]");
        }
        /// <summary>
        /// 通过realip.info返回公网IP
        /// </summary>
        /// <returns></returns>
        public static string GetPublicIP_Whatsmyip()
        {
            // The pattern only requires four dotted runs of one to three digits inside quotes, and
            // range checking is left to IsValidIp.
            return GetPublicIP("http://www.realip.info/api/p/realip.php", "\"(?<key>\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}\\.\\d{1,3})\"");
        }
        /// <summary>
        /// 检查外网是否具备网络通信功能，主要检查DNS解析
        /// </summary>
        /// <returns></returns>
        public static bool IsConnectNetwork()
        {
            try
            {
                int iCode = 0;
                //1.首先检查是否联网
                bool isConnect = InternetGetConnectedState(ref iCode, 0);
                if (!isConnect)
                {
                    return false;
                }
                //进行DNS解析
                IPAddress[] ipaddress = Dns.GetHostAddresses("www.microsoft.com");
                // An empty result makes the indexing throw, which the catch turns into false; a
                // first address with six characters or fewer also counts as offline.
                if (ipaddress[0].ToString().Length <= 6)
                {
                    return false;
                }
            }
            catch (Exception err)
            {
                PublicFunc.ShowLog(err, MethodBase.GetCurrentMethod(), new string[0]);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 判断IP是否有效
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        public static bool IsValidIp(string strIn)
        {
            string regex = @"^(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])$";
            //分为四段，每段为0-255
            return System.Text.RegularExpressions.Regex.IsMatch(strIn, regex);
        }
        /// <summary>
        /// 得到某个网页的内容
        /// </summary>
        /// <param name="strUrl"></param>
        /// <returns></returns>
        public static string GetUrlContent(string strUrl)
        {
            try
            {

                // This uses the same 2000 ms timeout but has no connectivity check; on failure the
                // error is logged and null is returned instead of an empty string.
                WebRequest webReq = WebRequest.Create(strUrl);
                webReq.Timeout = 2000;
                using (WebResponse wr = webReq.GetResponse())
                {
                    Stream sr = wr.GetResponseStream();
                    StreamReader stm = new StreamReader(sr);
                    string ret = stm.ReadToEnd();
                    stm.Close();
                    sr.Close();
                    return ret;
                }
            }
            catch (Exception err)
            {
                PublicFunc.ShowLog(err, MethodBase.GetCurrentMethod(), new string[] { strUrl });
            }
            return null;
        }
        #endregion
    }
}
