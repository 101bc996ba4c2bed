/*
 * Tests for the ZalneNex.Utility helpers: application paths and version, killing processes by id
 * or name, reading and writing the executable's config file, launching a program with arguments,
 * the shared lock in DlThread, the system font list, and JPEG conversion in DlImage. The tests
 * expect a Unix-like machine, since they run /bin/sleep, chmod and a shell script and look for a
 * Debian font. On success, the files and folders a test creates are deleted, and the config file
 * is always written back to what it was before.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalneNex.Utility;

namespace ZalneNex.Tests
{
    public class AppTests
    {
        /// <summary>
        /// With UseShellExecute off, a bare name like sleep is looked up on the PATH, and the
        /// returned Process carries the real child's Id that the kill tests pass on.
        /// </summary>
        static Process Start(string file, string args)
        {
            return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
        }

        [Fact]
        public void AppPathsPointIntoTheStartupFolder()
        {
            string startup = Application.StartupPath;
            Assert.Equal(startup, App.GetAppParentFullPath());
            Assert.Equal(Path.GetFileName(startup), App.GetAppParentPath());
            Assert.Equal(Path.GetFileName(Application.ExecutablePath), App.GetAppName());
            string backup = App.GetAppBackupPath();
            Assert.Equal(startup + "\\BACKUP\\", backup);
            // Asking for the backup path is expected to leave a BACKUP folder behind, and a second
            // call must give the same string.
            Assert.True(Directory.Exists(Path.Combine(startup, "BACKUP")));
            Assert.Equal(backup, App.GetAppBackupPath());
            Assert.Equal(startup + "\\DB\\", App.GetAppDBPath());
            Assert.True(Directory.Exists(Path.Combine(startup, "DB")));
            // The entry program's version, with the revision padded to four digits.
            Version ver = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            Assert.Equal(string.Format("{0}.{1}.{2}.{3:0000}", ver.Major, ver.Minor, ver.Build, ver.Revision), App.AssemblyVersion);
        }

        [Fact]
        public void KillProcessByIdAndByName()
        {
            var p = Start("sleep", "30");
            // A live id is enough for success, even though the name given matches no process.
            Assert.True(App.KillProcess(p.Id, "no-such-name"));
            Assert.True(p.WaitForExit(5000));

            // By name: a copy of sleep under a name no other process has.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "znsleep");
            File.Copy("/bin/sleep", exe);
            Start("chmod", "+x " + exe).WaitForExit();
            var q = Start(exe, "30");
            // The pause gives the new process time to appear in the process list before it is
            // looked up by name.
            Thread.Sleep(200);
            Assert.True(App.KillProcess(0, "znsleep"));
            Assert.True(q.WaitForExit(5000));
            // Once no process of that name is left, killing by the same name must report false.
            Assert.False(App.KillProcess(0, "znsleep"));
            Directory.Delete(dir, true);

            var r = Start("sleep", "30");
            // The process id is passed as text, and text that is not a number, such as abc, is
            // expected to give false.
            Assert.False(PublicFunc.KillSelf("abc", 0));
            Assert.True(PublicFunc.KillSelf(r.Id.ToString(), 10));
            Assert.True(r.WaitForExit(5000));
        }

        [Fact]
        public void AppConfigSetsAndGetsExeConfigValues()
        {
            string cfg = Application.ExecutablePath + ".config";
            // The whole file is saved first and written back in finally, so the key and the
            // settings added below do not outlive the test, even when an assertion fails.
            string saved = File.ReadAllText(cfg);
            try
            {
                AppConfig.SetConfig("zn-key", "one");
                AppConfig.SetConfig("zn-key", "two");
                Assert.Equal("two", AppConfig.GetConfig("zn-key"));
                // A key that was never set reads as an empty string, not null.
                Assert.Equal("", AppConfig.GetConfig("zn-none"));

                // The system params are user settings as Visual Studio writes them.
                File.WriteAllText(cfg, File.ReadAllText(cfg).Replace("</configuration>",
                    "<userSettings><SettingTest.Properties.Settings><setting name=\"Skin\" serializeAs=\"String\">" +
                    "<value>Blue</value></setting></SettingTest.Properties.Settings></userSettings></configuration>"));
                // Only a setting already declared in the file is expected to change: Skin goes
                // from Blue to Black, while Other, never declared, still reads as empty.
                AppConfig.SetSystemParam("Skin", "Black");
                AppConfig.SetSystemParam("Other", "x");
                Assert.Equal("Black", AppConfig.GetSystemParam("Skin"));
                Assert.Equal("", AppConfig.GetSystemParam("Other"));
            }
            finally
            {
                File.WriteAllText(cfg, saved);
            }
        }

        [Fact]
        public void ExecFileRunsRelativeToTheAppWithAllArguments()
        {
            string script = "zn-exec.sh";
            // Joined as the library joins it.
            string full = AppDomain.CurrentDomain.BaseDirectory + script;
            string output = full + ".out";
            File.Delete(output);
            // The script writes its arguments to a file named after itself with .out added, so
            // that file shows both that the script ran from the application folder and which
            // arguments reached it.
            File.WriteAllText(full, "#!/bin/sh\necho \"$@\" > \"$0.out\"\n");
            Start("chmod", "+x " + full).WaitForExit();
            PublicFunc.BeginRecordTime();
            Assert.True(PublicFunc.ExecFile(script, true, "first", "second"));
            // ExecFile may return before the script has run, so this waits for the output for at
            // most 50 tries of 100 ms, about five seconds.
            for (int i = 0; i < 50 && !File.Exists(output); i++) Thread.Sleep(100);
            // This extra sleep makes sure at least 100 ms pass between BeginRecordTime and
            // EndRecordTime, even when the output appeared at once.
            Thread.Sleep(100);
            Assert.True(PublicFunc.EndRecordTime().TotalMilliseconds >= 100);
            Assert.Equal("first second", File.ReadAllText(output).Trim());
            Assert.False(PublicFunc.ExecFile("/no/such/program", false));
            File.Delete(full);
            File.Delete(output);
        }

        [Fact]
        public void DlThreadEnterHoldsTheLockUntilExit()
        {
            var lockObj = new object();
            // Taking the lock on this thread makes another thread's TryEnter fail, which shows the
            // monitor is really held.
            DlThread.Enter(true, lockObj);
            bool got = true;
            var t = new Thread(() => got = Monitor.TryEnter(lockObj));
            t.Start();
            t.Join();
            Assert.False(got);
            DlThread.Enter(false, lockObj);
            // A second release throws SynchronizationLockException, as Monitor.Exit does when the
            // caller no longer owns the lock.
            Assert.Throws<SynchronizationLockException>(() => DlThread.Enter(false, lockObj));

            // Without a lock object, the shared DlThread.ObjEnter is taken, and Enter(false, null)
            // releases that same object.
            DlThread.Enter(true);
            Assert.True(Monitor.IsEntered(DlThread.ObjEnter));
            DlThread.Enter(false, null);
            Assert.False(Monitor.IsEntered(DlThread.ObjEnter));
        }

        [Fact]
        public void FontListHasTheDebianFonts()
        {
            Assert.Contains("DejaVu Sans", DlSystem.FontList);
            // Assert.Same checks that the list is built once and the same instance comes back on
            // later reads.
            Assert.Same(DlSystem.FontList, DlSystem.FontList);
        }

        [Fact]
        public void DlImageRoundTripsThroughJpegBytes()
        {
            using (var bmp = new Bitmap(8, 6))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Red);
                byte[] data = DlImage.ImageToByte(bmp);
                // 0xFF 0xD8 is the JPEG start-of-image marker.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { data[0], data[1] });
                using (var img = (Bitmap)DlImage.ByteToImage(data))
                {
                    Assert.Equal(new Size(8, 6), img.Size);
                    Color c = img.GetPixel(4, 3);
                    // JPEG is lossy, so the pixel is checked for a range near red rather than an
                    // exact colour.
                    Assert.True(c.R > 200 && c.G < 60 && c.B < 60, c.ToString());
                }
                string file = DlImage.GetImgFile(data);
                Assert.EndsWith(".jpg", file);
                using (var img = Image.FromFile(file)) Assert.Equal(8, img.Width);
                File.Delete(file);
            }
            // Bytes that are not an image give null instead of an exception.
            Assert.Null(DlImage.ByteToImage(new byte[] { 1, 2, 3 }));
            Assert.Null(DlImage.ImageToByte(null));
        }
    }
}
