/*
 * Tests PelmeDex's network helpers and DlXyIp.GetInternetIP against LocalWeb, a small HTTP server
 * that runs for one test on a free loopback port. The server answers first and then records each
 * request as "METHOD path body" in a blocking collection. Tests can therefore wait for calls,
 * count them or check their bodies. Tests that let the library resolve host names itself first
 * check through RequireHosts that those names are mapped in the hosts file. Disposing LocalWeb
 * closes the listener, which also ends its serving thread.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalneNex.Utility;

namespace ZalneNex.Tests
{
    // A web server on 127.0.0.1: /page answers "hello", /ip names the caller's address, any other path is 404.
    sealed class LocalWeb : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public readonly BlockingCollection<string> Requests = new BlockingCollection<string>();

        public LocalWeb()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped at once so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread cannot keep the test process alive once the tests finish.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    // GetContext blocks until a request arrives; after Dispose closes the listener
                    // it throws, and the empty catch ends the loop quietly.
                    HttpListenerContext c = listener.GetContext();
                    // The body is read in full so POST data can be recorded; a GET leaves it
                    // empty, so its entry ends in a space, as in "GET /page ".
                    string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                    string path = c.Request.Url.AbsolutePath;
                    string reply = path == "/page" ? "hello" : path == "/ip" ? "your address: [" + c.Request.RemoteEndPoint.Address + "]\n" : null;
                    if (reply == null) c.Response.StatusCode = 404;
                    byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "");
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                    // The entry is added only after Close, so a client may hold its reply before
                    // the entry appears; tests that need the entry wait on the collection.
                    Requests.Add(c.Request.HttpMethod + " " + path + " " + body);
                }
            }
            catch (Exception) { }
        }

        public void Dispose() { listener.Close(); }

        // Names the library resolves by itself must come from /etc/hosts (.ci/run maps them to 127.0.0.1), so no lookup leaves the machine.
        public static void RequireHosts(params string[] names)
        {
            // From each line, the text after '#' is dropped, the rest is split on spaces and tabs,
            // and the first field (the address) is skipped, so "<addr> ip-a.example ip-b.example #
            // x" yields the two names.
            string[] known = File.ReadAllLines("/etc/hosts").SelectMany(l => l.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Skip(1)).ToArray();
            foreach (string name in names)
                Assert.True(known.Contains(name), name + " is not in /etc/hosts; run .ci/run first");
        }
    }

    public class NetworkTests
    {
        [Fact]
        public void UrlContentAndPublicIpComeFromTheServer()
        {
            LocalWeb.RequireHosts("www.microsoft.com");
            using (var web = new LocalWeb())
            {
                Assert.Equal("hello", PelmeDex.GetUrlContent(web.Url + "page"));
                // A 404 reply gives null, not an empty string.
                Assert.Null(PelmeDex.GetUrlContent(web.Url + "missing"));

                // The named group "key" takes what lies between the brackets of the /ip reply,
                // which is the loopback address.
                Assert.Equal("127.0.0.1", PelmeDex.GetPublicIP(web.Url + "ip", @"\[(?<key>[^\]]*)\]"));
                // The /page reply has no brackets, so the pattern finds nothing and the result is
                // "".
                Assert.Equal("", PelmeDex.GetPublicIP(web.Url + "page", @"\[(?<key>[^\]]*)\]"));
                // The whole first line is the address: this reply has more than an address in it.
                Assert.Equal("", PelmeDex.GetPublicIP(web.Url + "ip"));
            }
        }

        [Fact]
        public void IsValidIpTakesFourPartsOfZeroTo255()
        {
            Assert.True(PelmeDex.IsValidIp("127.0.0.1"));
            Assert.True(PelmeDex.IsValidIp("255.249.100.9"));
            Assert.False(PelmeDex.IsValidIp("256.1.1.1"));
            Assert.False(PelmeDex.IsValidIp("1.2.3"));
            Assert.False(PelmeDex.IsValidIp("1.2.3.4.5"));
            Assert.False(PelmeDex.IsValidIp("ip 1.2.3.4"));
        }

        [Fact]
        public void WebTimerRequestsTheUrlOncePerInterval()
        {
            var pelmeDex = new PelmeDex();
            using (var web = new LocalWeb())
            {
                pelmeDex.InitTimer(100, web.Url + "page");
                var watch = System.Diagnostics.Stopwatch.StartNew();
                // Application.DoEvents pumps this thread's message queue while waiting, for at
                // most 5 seconds or until three requests have been logged.
                while (web.Requests.Count < 3 && watch.ElapsedMilliseconds < 5000) { Application.DoEvents(); Thread.Sleep(10); }
                // The timer has no stop of its own: this test's ends with it.
                ((IDisposable)typeof(PelmeDex).GetField("m_timerWeb", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(pelmeDex)).Dispose();
                // Each entry ends in a space because these GETs send no body.
                Assert.Equal(new[] { "GET /page ", "GET /page ", "GET /page " }, web.Requests.Take(3).ToArray());
                // One request a tick: three ticks took at least two intervals.
                Assert.True(watch.ElapsedMilliseconds >= 200);
            }
        }

        [Fact]
        public void PrivateIpIsAnIPv4AddressOfThisHost()
        {
            // GetPrivateIP works from the host name, so that name must resolve locally.
            LocalWeb.RequireHosts(PelmeDex.GetHostName());
            string ip = PelmeDex.GetPrivateIP();
            // The result must parse as an address, be IPv4, and be one of the addresses DNS gives
            // for this host's name.
            Assert.Equal(AddressFamily.InterNetwork, IPAddress.Parse(ip).AddressFamily);
            Assert.Contains(IPAddress.Parse(ip), Dns.GetHostAddresses(PelmeDex.GetHostName()));
        }

        [Fact]
        public void InternetIpAlsoAsksTheUrlIpSetting()
        {
            // The two built-in lookup names resolve to 127.0.0.1 here, where nothing answers them.
            LocalWeb.RequireHosts("ip-a.example", "ip-b.example");
            using (var web = new LocalWeb())
            {
                // The url-ip setting is the third source GetInternetIP asks; it is cleared again
                // at the end.
                IniEx.IniWriteValue("url-ip", "url", web.Url + "ip");
                var ips = new BlockingCollection<string>();
                // The callback receives one result per source; each result is taken with a
                // 15-second limit, since the results arrive from different sources in any order.
                DlXyIp.GetInternetIP(ips.Add);
                var got = new string[3];
                for (int i = 0; i < 3; i++)
                    Assert.True(ips.TryTake(out got[i], 15000));
                // Sorting fixes the order: the two unanswered names give "", and the /ip reply
                // arrives without its trailing newline.
                Assert.Equal(new[] { "", "", "your address: [127.0.0.1]" }, got.OrderBy(s => s));
                // The setting's url is requested with POST, and the body shown here is sent with
                // it.
                Assert.Equal("POST /ip from quadelix", web.Requests.Take());
                IniEx.IniWriteValue("url-ip", "url", "");
            }
        }
    }
}
