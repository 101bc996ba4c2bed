/*
 * Checks the logging helpers: PublicFunc's trace log with its ini switch, size cap, LastError and
 * MessageTraceHandler event; DlLog's calls into log4net, captured by a MemoryAppender; and
 * DlLogLocal's background appends to a file in the app folder. Each test detaches its handlers,
 * resets configuration or deletes its files when done, since this state is static or shared on
 * disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalneNex.Utility;

namespace ZalneNex.Tests
{
    public class LogTests
    {
        /// <summary>
        /// Log files live in the application's startup folder, where the code under test writes
        /// them.
        /// </summary>
        static string InApp(string name) { return Path.Combine(Application.StartupPath, name); }

        [Fact]
        public void InitLogTracesToTheFileAndKeepsTheLogSetting()
        {
            var raised = new List<string>();
            PublicFunc.MessageTraceDelegate handler = raised.Add;
            string log = InApp("zn-trace.log");
            // A file of 100 MB or more is started afresh (a sparse file costs no disk).
            using (var fs = File.Create(log)) fs.SetLength(100 * 1024 * 1024);
            // LOG=1 in the default ini switches saving on, which InitLog reads into m_bSaveLog.
            new Ini().IniWriteInt("LOG", "LOG", 1);
            PublicFunc.MessageTraceHandler += handler;
            try
            {
                PublicFunc.InitLog(false, "zn-trace.log");
                Assert.True(PublicFunc.m_bSaveLog);
                string text = PublicFunc.ShowLog(MethodBase.GetCurrentMethod(), "hello trace");
                Assert.Contains("hello trace", text);
                // ShowLog returns the formatted text, keeps it as LastError and hands the same
                // string to each trace handler.
                Assert.Equal(text, PublicFunc.LastError);
                Assert.Equal(new[] { text }, raised);

                string err = PublicFunc.ShowLog(new InvalidOperationException("boom"), MethodBase.GetCurrentMethod(), "extra");
                Assert.Contains("TYPE    ==>> System.InvalidOperationException", err);
                Assert.Contains("MSG     ==>> extra", PublicFunc.LastError);

                // With no listeners nothing is raised and LastError stays.
                PublicFunc.Resetlog(false, false, null);
                // Resetlog with false writes LOG=0 back to the ini, so a later InitLog turns
                // saving off again.
                Assert.Equal(0, new Ini().IniReadInt("LOG", "LOG", 9));
                Assert.Equal("", PublicFunc.ShowLog("quiet"));
                Assert.Equal(err, PublicFunc.LastError);
                // Only the two earlier calls reached the handler.
                Assert.Equal(2, raised.Count);

                string written = File.ReadAllText(log);
                Assert.Contains("hello trace", written);
                Assert.Contains("MESSAGE ==>> System.InvalidOperationException: boom", written);
                // The file was restarted, so it holds just the two entries instead of 100 MB plus
                // them.
                Assert.True(new FileInfo(log).Length < 10000);

                PublicFunc.InitLog(false, "zn-trace.log");
                Assert.False(PublicFunc.m_bSaveLog);
            }
            finally
            {
                // Cleanup removes the handler, calls Resetlog with true and deletes the file, so
                // other tests start without this one's handler or log.
                PublicFunc.MessageTraceHandler -= handler;
                PublicFunc.Resetlog(true, false, null);
                File.Delete(log);
            }
        }

        [Fact]
        public void ShowExceptionErrRaisesTheHandler()
        {
            var raised = new List<string>();
            PublicFunc.MessageTraceDelegate handler = raised.Add;
            PublicFunc.MessageTraceHandler += handler;
            try
            {
                string text = PublicFunc.ShowExceptionErr(new ArgumentException("bad arg"), MethodBase.GetCurrentMethod(), "ctx");
                Assert.Equal(new[] { text }, raised);
                // The text names, in brackets, the declaring class of the method passed in, plus
                // the exception's type and message.
                Assert.Contains("[ZalneNex.Tests.LogTests]", text);
                Assert.Contains("MESSAGE ==>> System.ArgumentException: bad arg", text);
                Assert.Contains("MSG     ==>> ctx", text);
            }
            finally
            {
                PublicFunc.MessageTraceHandler -= handler;
            }
        }

        [Fact]
        public void DlLogWritesThroughConfiguredLog4net()
        {
            var repo = log4net.LogManager.GetRepository(typeof(DlLog).Assembly);
            var mem = new log4net.Appender.MemoryAppender();
            // BasicConfigurator attaches the memory appender to the repository of DlLog's
            // assembly; the finally block resets it so no later test logs into memory.
            log4net.Config.BasicConfigurator.Configure(repo, mem);
            try
            {
                DlLog.Log(MethodBase.GetCurrentMethod(), "first");
                DlLog.Log(new TimeoutException("late"), "second");
                DlLog.Log(typeof(LogTests), "third");
                var events = mem.GetEvents();
                Assert.Equal(3, events.Length);
                Assert.Equal(typeof(LogTests).FullName, events[0].LoggerName);
                Assert.Matches(@"^\[(\d+)\] first\r?\n方    法：Void DlLogWritesThroughConfiguredLog4net\(\)", events[0].RenderedMessage);
                // The [n] prefix is a running counter shared by calls, so its start is read from
                // the first event and the second must carry n + 1.
                int n = int.Parse(Regex.Match(events[0].RenderedMessage, @"\d+").Value);
                Assert.StartsWith("[" + (n + 1) + "] second", events[1].RenderedMessage);
                Assert.IsType<TimeoutException>(events[1].ExceptionObject);
                Assert.Equal("third", events[2].RenderedMessage);
                // Logging with a type gives an unprefixed message at Error level.
                Assert.Equal(log4net.Core.Level.Error, events[2].Level);
            }
            finally
            {
                repo.ResetConfiguration();
            }
        }

        [Fact]
        public void DlLogLocalAppendsTimestampedLinesInTheBackground()
        {
            string file = InApp("zn-local.log");
            File.WriteAllText(file, "old\n");
            var before = Directory.GetFiles(Application.StartupPath, "temp-log*.txt");
            DlLogLocal.log("line one", "zn-local.log");
            DlLogLocal.log("line two", "zn-local.log");
            // A file that cannot be opened sends the error to a temp-log file instead.
            DlLogLocal.log("lost", Path.Combine("no-such-dir", "x.log"));
            string[] lines = null;
            string[] temps = null;
            // Writes happen in the background, so the loop polls up to 50 times at 100 ms, about
            // five seconds, retrying while the file is held and stopping once both lines and a new
            // temp-log file appear.
            for (int i = 0; i < 50; i++)
            {
                Thread.Sleep(100);
                try { lines = File.ReadAllLines(file); } catch (IOException) { continue; }
                // Only temp-log files that did not exist before the calls are counted.
                temps = Directory.GetFiles(Application.StartupPath, "temp-log*.txt").Except(before).ToArray();
                if (lines.Length >= 3 && temps.Length > 0) break;
            }
            Assert.Equal(3, lines.Length);
            Assert.Equal("old", lines[0]);
            // Each line gets a bracketed timestamp with milliseconds and is appended after the
            // existing content.
            Assert.Matches(@"^\[ \d{4}-\d\d-\d\d \d\d:\d\d:\d\d:\d{3} \] line one$", lines[1]);
            Assert.EndsWith(" ] line two", lines[2]);
            Assert.Single(temps);
            Assert.Contains("no-such-dir", File.ReadAllText(temps[0]));
            File.Delete(temps[0]);
            File.Delete(file);
        }
    }
}
