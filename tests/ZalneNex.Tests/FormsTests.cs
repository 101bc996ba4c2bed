/*
 * Drives the library's WinForms controls and helpers under Mono on Xvfb with real key strokes and
 * window messages, pumping the message queue after each step. Internal Mono types reached by
 * reflection give a form X input focus and deliver messages such as WM_CHAR and mouse events.
 * Shown places and activates a form, and Answer and Modal run a timer beside a blocking message
 * box or dialog so keys can be sent while it waits. Several tests touch shared state
 * (MsgHandler.ThisHandler, the clipboard, the default ini file) and set or restore it around their
 * checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZalneNex.Ctrl;
using ZalneNex.MelbeTor;
using ZalneNex.Utility;

namespace ZalneNex.Tests
{
    /// <summary>WinForms helpers driven by real key strokes (SendKeys) and window messages under Xvfb.</summary>
    public class FormsTests
    {
        const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Static;
        static readonly Type X11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
        static readonly Type Msg = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
        /// <summary>
        /// Types are looked up by name inside the Windows Forms assembly itself; the SendMessage
        /// overload is picked by its exact parameter list of handle, message enum and two IntPtr
        /// values.
        /// </summary>
        static readonly MethodInfo SendMsg = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("SendMessage", Internal, null, new[] { typeof(IntPtr), Msg, typeof(IntPtr), typeof(IntPtr) }, null);

        /// <summary>
        /// Runs DoEvents ten times with 5 ms sleeps, about 50 ms in all, so queued messages and
        /// timer work settle before the next assertion.
        /// </summary>
        static void Pump() { for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(5); } }

        /// <summary>Xvfb runs no window manager, so the form gets the X input focus here as a WM would give it.</summary>
        internal static void Activate(Form f)
        {
            MethodInfo m = X11.GetMethod("XSetInputFocus", Internal);
            m.Invoke(null, new object[] { X11.GetField("DisplayHandle", Internal).GetValue(null), f.Handle, Enum.ToObject(m.GetParameters()[2].ParameterType, 1), IntPtr.Zero });
            Pump();
        }

        static Form Shown(Form f, params Control[] ctrls)
        {
            // A fixed position of (50,50) gives tests that depend on screen coordinates, like the
            // drag test, known numbers.
            f.StartPosition = FormStartPosition.Manual;
            f.Location = new Point(50, 50);
            foreach (Control c in ctrls) f.Controls.Add(c);
            f.Show();
            Pump();
            Activate(f);
            return f;
        }

        /// <summary>Sends a window message through Mono's message path (WM_CHAR, mouse messages).</summary>
        static void Send(Control c, int msg, int wParam, int x = 0, int y = 0)
        {
            // lParam packs y into the high 16 bits and x into the low ones: client point (10,20)
            // becomes (20 << 16) | 10.
            SendMsg.Invoke(null, new object[] { c.Handle, Enum.ToObject(Msg, msg), (IntPtr)wParam, (IntPtr)((y << 16) | x) });
            Pump();
        }

        internal static void Press(string keys) { SendKeys.SendWait(keys); Pump(); }

        /// <summary>Runs show while a timer answers the message box it opens with Enter.</summary>
        static T Answer<T>(System.Func<T> show)
        {
            int ticks = 0;
            using (Timer t = new Timer { Interval = 200 })
            {
                t.Tick += delegate
                {
                    // The newest open form is taken to be the box that show opened; after twenty
                    // ticks, about four seconds, it is closed outright.
                    Form box = Application.OpenForms[Application.OpenForms.Count - 1];
                    if (++ticks > 20) box.Close();
                    Activate(box);
                    SendKeys.Send("{ENTER}");
                };
                t.Start();
                // show blocks in the box's own message loop, which still runs this timer's ticks;
                // the timer is disposed once show returns.
                return show();
            }
        }

        [Fact]
        public void ElmeRo_HighlightsAndEnterSelectsNextTextBox()
        {
            ElmeRo a = new ElmeRo { Text = "1" };
            TextBox b = new TextBox { Text = "abc", Top = 40 };
            a.CtrlNext = b;
            using (Shown(new Form(), a, b))
            {
                a.Focus(); Pump();
                Assert.Equal(Color.FromArgb(220, 220, 255), a.BackColor);
                // Enter moves focus to CtrlNext and selects all three characters of abc, and
                // leaving restores the white back colour.
                Press("{ENTER}");
                Assert.True(b.Focused);
                Assert.Equal(3, b.SelectionLength);
                Assert.Equal(Color.FromArgb(255, 255, 255), a.BackColor);
            }
        }

        [Fact]
        public void ElmeRo_ChecksAndMessageBoxes()
        {
            // A single space counts as empty, so MsgEmpty shows its box and returns true.
            ElmeRo a = new ElmeRo { Text = " " };
            using (Shown(new Form(), a))
            {
                Assert.True(Answer(() => a.MsgEmpty("empty")));
                a.Text = "x";
                Assert.False(a.MsgEmpty("empty"));
                Assert.True(Answer(() => a.MsgInvalidDouble("double")));
                // The Msg variants show a box and return true when the text fails; InvalidInt and
                // InvalidDouble check without a box.
                Assert.True(a.InvalidInt());
                a.Text = " 2.5 ";
                Assert.False(a.MsgInvalidDouble("double"));
                Assert.True(Answer(() => a.MsgInvalidInt("int")));
                // After the failed integer check the whole text is selected: " 2.5 " is five
                // characters with its spaces.
                Assert.Equal(5, a.SelectionLength);
                a.Text = "12";
                Assert.False(a.MsgInvalidInt("int"));
                Assert.False(a.InvalidDouble());
                Assert.True(Answer(() => PublicFunc.MsgQuestion("yes?")));
                Assert.True(Answer(() => { PublicFunc.MsgError("error"); return true; }));
            }
        }

        /// <summary>Runs f modal (Tab and Enter reach buttons and focus moves only in a real message loop; DoEvents skips
        /// dialog keys), calls start once shown and check (no asserts there) half a second later, then closes it.</summary>
        static void Modal(Form f, System.Action start, System.Action check)
        {
            // start runs only once the dialog is visible and active, so its keys reach the modal
            // loop.
            f.Shown += delegate { Activate(f); start(); };
            using (Timer t = new Timer { Interval = 500 })
            {
                t.Tick += delegate { t.Stop(); check(); f.Close(); };
                t.Start();
                f.ShowDialog();
            }
            // ShowDialog does not dispose a dialog when it closes, so it is disposed here.
            f.Dispose();
        }

        [Fact]
        public void ElmeRo_EnterPressesNextButton()
        {
            ElmeRo a = new ElmeRo();
            Button ok = new Button { Top = 40 };
            int clicks = 0;
            ok.Click += delegate { clicks++; };
            a.CtrlNext = ok;
            Form f = new Form();
            f.Controls.AddRange(new Control[] { a, ok });
            bool focused = false;
            Modal(f, () => { a.Focus(); SendKeys.Send("{ENTER}"); }, () => focused = ok.Focused);
            Assert.True(focused);
            // Enter both moves focus to the button and clicks it exactly once.
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void DlgBaseFrm_AutoSenKeyEnterMovesInTabOrder()
        {
            TextBox t1 = new TextBox { TabIndex = 0 }, t2 = new TextBox { TabIndex = 2, Top = 40 }, t3 = new TextBox { TabIndex = 1, Top = 80 };
            dlgBaseFrm f = new dlgBaseFrm { AutoSenKey = true };
            f.Controls.AddRange(new Control[] { t1, t2, t3 });
            bool moved = false;
            // TabIndex, not the order in Controls, picks the next box: t3 has index 1, so Enter
            // from t1 (index 0) lands there rather than on t2.
            Modal(f, () => { t1.Focus(); SendKeys.Send("{ENTER}"); }, () => moved = t3.Focused);
            Assert.True(moved);
        }

        [Fact]
        public void FormDrag_LeftDragMovesBorderlessForm()
        {
            using (Form f = Shown(new Form { FormBorderStyle = FormBorderStyle.None, Size = new Size(200, 100) }))
            {
                FormDrag.AddForm(f, Point.Empty);
                Cursor.Position = new Point(60, 70);
                Send(f, 0x201, 1, 10, 20);              // WM_LBUTTONDOWN at client (10,20)
                Cursor.Position = new Point(300, 200);
                Send(f, 0x200, 1, 250, 150);            // WM_MOUSEMOVE, left button held
                // Trace: the form sits at (50,50) and the press is at client (10,20), cursor
                // (60,70); the cursor at (300,200) minus that grab offset gives (290,180), the
                // same as (50,50) plus the client move of (240,130).
                Assert.Equal(new Point(290, 180), f.Location);
                // Releasing the left button ends the drag, so the later move without a button
                // leaves the form in place.
                Send(f, 0x202, 0, 250, 150);
                Cursor.Position = new Point(400, 400);
                Send(f, 0x200, 0, 350, 350);            // no button: the form stays
                Assert.Equal(new Point(290, 180), f.Location);
            }
        }

        [Fact]
        public void SBC2DBC_FullWidthDigitsBecomeAscii()
        {
            TextBox tb = new TextBox();
            using (Shown(new Form(), tb))
            {
                SBC2DBC sbc = new SBC2DBC();
                sbc.AddControl(tb, false);
                tb.Focus();
                // With negatives off, the full-width digits become 1 and 2, the letter and both
                // minus signs are dropped, the ideographic full stop becomes a dot and 5 is kept,
                // giving 12.5.
                foreach (char c in "１２a－。5-") Send(tb, 0x102, c);   // WM_CHAR
                Assert.Equal("12.5", tb.Text);
                sbc.AllowNegative = true;
                // Allowing negatives lets a plain minus through at the end, where the same
                // character was dropped before.
                Send(tb, 0x102, '－');
                Send(tb, 0x102, 8);
                Send(tb, 0x102, '-');
                Assert.Equal("12.5-", tb.Text);
            }
        }

        class Client : Form, IMsgClient
        {
            public int Got;
            public void AcceptMsg(object sender, EventArgs e) { Got++; }
        }

        class Server : IMsgServer
        {
            public event EventHandler Msg;
            public void Raise() { if (Msg != null) Msg(this, EventArgs.Empty); }
        }

        [Fact]
        public void MsgHandler_MdiChildrenAndAddedClientsReceive()
        {
            Server server = new Server();
            using (Form main = Shown(new Form { IsMdiContainer = true, Size = new Size(600, 400) }))
            {
                Client c1 = new Client { MdiParent = main };
                c1.Show(); Pump();
                // The handler is a static singleton; clearing it first keeps earlier tests from
                // leaking in, and it is cleared again at the end.
                MsgHandler.ThisHandler = null;
                // c1 was shown before the handler existed yet receives the first message, so
                // CreateHandler picks up MDI children already open.
                MsgHandler h = MsgHandler.CreateHandler(server, main);
                Client c2 = new Client { MdiParent = main };
                c2.Show(); Pump();
                h.AddClient(c2);
                server.Raise();
                Assert.Equal(1, c1.Got);
                Assert.Equal(1, c2.Got);
                // A closed client gets nothing more: c2 stays at 1 while c1 reaches 2.
                c2.Close(); Pump();
                server.Raise();
                Assert.Equal(2, c1.Got);
                Assert.Equal(1, c2.Got);
                // Creating it again on the same server subscribes no child twice.
                MsgHandler.CreateHandler(server, main);
                server.Raise();
                Assert.Equal(3, c1.Got);
                // A closed child, and a client added before its server was replaced, leave the servers.
                Client c3 = new Client();
                c3.Show(); Pump();
                h.AddClient(c3);
                Server server2 = new Server();
                MsgHandler.CreateHandler(server2, main);
                c1.Close(); c3.Close(); Pump();
                server.Raise();
                server2.Raise();
                // c3 is no MDI child, so it was known only through h; after the switch to server2
                // and the closes, neither server reaches it or c1.
                Assert.Equal(0, c3.Got);
                Assert.Equal(3, c1.Got);
            }
            MsgHandler.ThisHandler = null;
        }

        /// <summary>
        /// A site whose DesignMode is true; assigning it to the outer panel is enough for
        /// DesignMode2 to report design mode for the inner one.
        /// </summary>
        class DesignSite : ISite
        {
            public IComponent Component { get; set; }
            public IContainer Container { get { return null; } }
            public bool DesignMode { get { return true; } }
            public string Name { get; set; }
            public object GetService(Type t) { return null; }
        }

        [Fact]
        public void Public_FullScreenAndDesignMode()
        {
            Panel outer = new Panel(), inner = new Panel();
            outer.Controls.Add(inner);
            // Without a window manager X never reports a maximized window, so the form is configured before Show.
            using (Form f = new Form { FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                Public.ConfigFullScreen(f, true);
                Assert.Equal(FormBorderStyle.None, f.FormBorderStyle);
                Assert.Equal(FormWindowState.Maximized, f.WindowState);
                Public.ConfigFullScreen(f, false);
                // Turning full screen off gives a sizable border, not the FixedDialog the form
                // started with.
                Assert.Equal(FormBorderStyle.Sizable, f.FormBorderStyle);
                Assert.Equal(FormWindowState.Normal, f.WindowState);
                Shown(f, outer);
                Assert.False(Public.DesignMode);
                Assert.False(Public.DesignMode2(inner));
                outer.Site = new DesignSite { Component = outer };
                Assert.True(Public.DesignMode2(inner));
                outer.Site = null;
            }
        }

        [Fact]
        public void DlEscCloseHandler_ThirdEscapeCloses()
        {
            TextBox tb = new TextBox();
            using (Form f = Shown(new Form(), tb))
            {
                bool closed = false;
                f.FormClosed += delegate { closed = true; };
                // Escape presses on a child control count too; two leave the form open.
                DlEscCloseHandler.Init(f, 0);
                tb.Focus();
                Send(tb, 0x100, 0x1B); Send(tb, 0x100, 0x1B);   // WM_KEYDOWN Escape
                Assert.False(closed);
                Send(tb, 0x100, 0x1B);
                Assert.True(closed);
            }
        }

        [Fact]
        public void DlCtrlClick7_SeventhClickCopiesTextThroughClipboard()
        {
            Label lbl = new Label { Text = "click" };
            // A GUID makes the text unique, so neither the clipboard check nor the temp-file
            // search can match something left by another run.
            string text = "点击7 " + Guid.NewGuid();
            using (Shown(new Form(), lbl))
            {
                PublicFunc.CopyText("none");
                new DlCtrlClick7().add(lbl, text, true, false);
                // Six full clicks copy nothing, leaving the marker set above on the clipboard; the
                // seventh button-down alone triggers the copy.
                for (int i = 0; i < 6; i++) { Send(lbl, 0x201, 1, 5, 5); Send(lbl, 0x202, 0, 5, 5); }
                Assert.Equal("none", PublicFunc.PastText());
                Send(lbl, 0x201, 1, 5, 5);
                Assert.Equal(text, PublicFunc.PastText());
                // showFile false: no temp .txt is written (and nothing is opened)
                Assert.DoesNotContain(System.IO.Directory.GetFiles(System.IO.Path.GetTempPath(), "*.txt"), p => System.IO.File.ReadAllText(p).Contains(text));
            }
        }

        /// <summary>Both suffix handlers on one form under the given [scanner-suffix] settings: the keys the
        /// text box saw, then those DoClearSuffix swallowed.</summary>
        static Keys[][] ScannerSuffix(int interval, string suffix, System.Action<TextBox> press)
        {
            // The settings go to the default ini file before either handler is created.
            IniEx.IniWriteValue("scanner-suffix", "use", "1");
            IniEx.IniWriteValue("scanner-suffix", "interval", interval.ToString());
            IniEx.IniWriteValue("scanner-suffix", "suffix", suffix);
            TextBox tb = new TextBox();
            List<Keys> seen = new List<Keys>(), swallowed = new List<Keys>();
            tb.KeyDown += (s, e) => seen.Add(e.KeyCode);
            using (Form f = Shown(new Form(), tb))
            {
                Assert.NotNull(new DlScannerSuffixHandler().Init(f, tb));
                DlScannerSuffixHandlerEx ex = new DlScannerSuffixHandlerEx();
                // DoClearSuffix sees each key the form receives; a true result is recorded as
                // swallowed, and the tests expect such keys never to reach the box's own KeyDown.
                f.KeyDown += (s, e) => { if (ex.DoClearSuffix(tb, e)) swallowed.Add(e.KeyCode); };
                tb.Focus();
                System.Threading.Thread.Sleep(interval + 100);
                press(tb);
            }
            return new[] { seen.ToArray(), swallowed.ToArray() };
        }

        [Fact]
        public void ScannerSuffix_KeyRightAfterEnterIsSwallowed()
        {
            Keys[][] keys = ScannerSuffix(500, "41,,5f", tb =>   // Keys.A and Keys.Sleep
            {
                // The a typed right after Enter falls within 500 ms and its code 0x41 is in the
                // suffix list, so it is swallowed; the b after it is not listed and passes.
                Press("ab{ENTER}"); Press("a"); Press("b");
                Assert.Equal("abb", tb.Text);   // the swallowed key's character does not reach the box either
            });
            Assert.Equal(new[] { Keys.A, Keys.B, Keys.Enter, Keys.B }, keys[0]);
            Assert.Equal(new[] { Keys.A }, keys[1]);
        }

        [Fact]
        public void ScannerSuffix_SecondEnterOfTheScannerIsSwallowed()
        {
            Keys[][] keys = ScannerSuffix(300, "0d", tb =>
            {
                // The second Enter follows the first within 300 ms and is swallowed; after a 650
                // ms pause the third Enter is farther than the interval away and reaches the box.
                Press("4711{ENTER}{ENTER}");
                System.Threading.Thread.Sleep(650);
                Press("{ENTER}");
            });
            Assert.Equal(new[] { Keys.D4, Keys.D7, Keys.D1, Keys.D1, Keys.Enter, Keys.Enter }, keys[0]);
            Assert.Equal(new[] { Keys.Enter }, keys[1]);
        }
    }
}
