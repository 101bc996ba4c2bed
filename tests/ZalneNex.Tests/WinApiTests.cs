/*
 * Exercises the Win32-backed helpers: DlHotKey registration by id, DlClipboard copying,
 * App.GetUNCPath and DlIdle callbacks. The hotkey fact works on the shared DlHotKey.Instance and
 * reads its m_dictHotKey to see which ids stay registered. The clipboard result is read in two
 * independent ways, through xsel and through raw user32 calls. The clipboard is then held open
 * directly to show that a copy fails while another holder has it.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalneNex.Utility;

namespace ZalneNex.Tests
{
    // user32.dll is stubs/Win32/user32.c, built beside the tests by Win32.targets.
    public class WinApiTests
    {
        /// <summary>
        /// Direct imports let the test read the clipboard and hold it open without going through
        /// DlClipboard.
        /// </summary>
        [DllImport("user32.dll")] static extern bool OpenClipboard(IntPtr owner);
        [DllImport("user32.dll")] static extern bool CloseClipboard();
        [DllImport("user32.dll")] static extern IntPtr GetClipboardData(uint format);

        [Fact]
        public void HotKeyStartsOncePerIdAndStopReleasesItsKeys()
        {
            // The form provides the window handle the hotkeys are registered against, and it is
            // disposed at the end.
            using (var form = new Form())
            {
                DlHotKey hk = DlHotKey.Instance;
                int id = DlHotKey.BASE_ID_NUMBER + 501;
                Assert.True(hk.StarHotKey(form.Handle, id, DlHotKey.MODKEY.MOD_CONTROL, Keys.F7, null));
                // Starting an id that is already running is refused, even with different keys.
                Assert.False(hk.StarHotKey(form.Handle, id, DlHotKey.MODKEY.MOD_ALT, Keys.F8, null));
                // Another id on keys already taken is refused and leaves no entry behind.
                Assert.False(hk.StarHotKey(form.Handle, id + 1, DlHotKey.MODKEY.MOD_CONTROL, Keys.F7, null));
                Assert.False(hk.m_dictHotKey.ContainsKey(id + 1));

                // Stop returns true only while that id is running, so a second stop gives false.
                Assert.True(hk.StopHotKey(id));
                Assert.False(hk.StopHotKey(id));
                // Once id has released Ctrl+F7, the same keys can be taken by id + 1.
                Assert.True(hk.StarHotKey(form.Handle, id + 1, DlHotKey.MODKEY.MOD_CONTROL, Keys.F7, null));
                // The no-argument StopHotKey stops the started id but keeps its entry, with bStart
                // set to false.
                hk.StopHotKey();
                Assert.False(hk.m_dictHotKey[id + 1].bStart);
            }
        }

        [Fact]
        public void ClipboardKeepsTheCopiedText()
        {
            // Two copies in a row; the checks below need the second to have replaced the first.
            Assert.True(DlClipboard.CopyTextToClipboard("first"));
            Assert.True(DlClipboard.CopyTextToClipboard("剪贴板 text"));
            // On the X clipboard too, where another program pastes it.
            var paste = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xsel", "--clipboard --output") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8 });
            // Reading all of the output before WaitForExit keeps the child from blocking on a full
            // output pipe.
            Assert.Equal("剪贴板 text", paste.StandardOutput.ReadToEnd());
            paste.WaitForExit();
            // Opens the clipboard with no owner window; the finally closes it so later copies can
            // succeed.
            Assert.True(OpenClipboard(IntPtr.Zero));
            try
            {
                Assert.Equal("剪贴板 text", Marshal.PtrToStringUni(GetClipboardData(13)));
                // While another holder has the clipboard open the copy is refused.
                Assert.False(DlClipboard.CopyTextToClipboard("other"));
            }
            finally { CloseClipboard(); }
        }

        [Fact]
        public void UncPathOfADriveNoShareBacksIsThePathItself()
        {
            // The drive letter has no network share behind it, so the path comes back unchanged.
            Assert.Equal(@"X:\share\a.txt", App.GetUNCPath(@"X:\share\a.txt"));
        }

        [Fact]
        public void IdleCallsBackWithTheTimeSinceTheLastInput()
        {
            var seen = new System.Collections.Concurrent.BlockingCollection<long>();
            // BlockingCollection.Add matches DlIdle.Func, so each idle time is queued and TryTake
            // waits up to 5 s for it.
            DlIdle.Func onIdle = seen.Add;
            var idle = new DlIdle(onIdle);
            long first, second;
            Assert.True(seen.TryTake(out first, 5000));
            Assert.True(seen.TryTake(out second, 5000));
            // Unsubscribing after two samples stops any further callbacks.
            idle.OnIdle -= onIdle;
            // No input arrives under Xvfb, so the idle time grows by about the one-second period.
            Assert.InRange(second - first, 800, 2500);
        }
    }
}
