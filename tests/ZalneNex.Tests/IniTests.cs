/*
 * Covers the ini helpers: IniEx with an explicit temp file and with the default file, the Ini
 * instance class, and MelbeTorLocation saving and restoring a form's bounds through the same
 * settings.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;
using ZalneNex.Utility;

namespace ZalneNex.Tests
{
    public class IniTests
    {
        [Fact]
        public void IniExWritesSectionsAndReadsBackWithDefaultsAndRanges()
        {
            string file = Path.Combine(Path.GetTempPath(), "zn-iniex-" + System.Guid.NewGuid().ToString("N") + ".ini");
            IniEx.IniWriteValue(file, "db", "server", "127.0.0.1");
            IniEx.IniWriteInt(file, "db", "port", 50);
            IniEx.IniWriteValue(file, "ui", "skin", "blue");
            IniEx.IniWriteValue(file, "db", "server", "localhost");

            // Section and key names match regardless of case, and a rewritten key keeps its place
            // with the new value.
            Assert.Equal("localhost", IniEx.IniReadValue(file, "DB", "Server", "x"));
            Assert.Equal(50, IniEx.IniReadInt(file, "db", "port", 7));
            Assert.Equal("blue", IniEx.IniReadValue(file, "ui", "skin", ""));
            Assert.Equal("none", IniEx.IniReadValue(file, "ui", "missing", "none"));
            // A stored value that is not a number gives the default.
            Assert.Equal(7, IniEx.IniReadInt(file, "ui", "skin", 7));
            // Out of the range 100..10000 gives the default.
            Assert.Equal(101, IniEx.IniReadInt(file, "db", "port", 101, 100, 10000));
            // 50 lies inside 10..100, so the stored value is returned.
            Assert.Equal(50, IniEx.IniReadInt(file, "db", "port", 101, 10, 100));
            // An empty section name throws the base Exception type itself, which Assert.Throws
            // requires exactly.
            Assert.Throws<System.Exception>(() => IniEx.IniReadInt(file, "", "port", 1, 0, 9));
            // New keys land inside their own section, and the file keeps its Unicode encoding.
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(new[] { "[db]", "server=localhost", "port=50", "[ui]", "skin=blue" }, lines);
            Assert.Equal(System.Text.Encoding.Unicode, DlFile.GetFileEncodeType(file));
        }

        [Fact]
        public void IniInstanceUsesTheDefaultFileInTheAppFolder()
        {
            var ini = new Ini();
            ini.IniWriteInt("test-ini", "count", 3);
            // The parameterless Ini, IniEx without a file argument and an Ini on the app path's
            // config.ini all use the same file.
            Assert.Equal(3, new Ini(Ini.IniAppPath() + "config.ini").IniReadInt("test-ini", "count", 0));
            Assert.Equal("3", IniEx.IniReadValue("test-ini", "count", ""));
            Assert.True(File.Exists(Path.Combine(Application.StartupPath, "config.ini")));
        }

        [Fact]
        public void MelbeTorLocationSavesOnCloseAndRestoresTheShape()
        {
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Left = 120, Top = 90, Width = 420, Height = 310 })
            {
                MelbeTorLocation.Init(form, "test", true, true);
                form.Show();
                form.Close();
            }
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Width = 200, Height = 200 })
            {
                // The first form saved its bounds under "test" when closed; the handler built on a
                // new 200 by 200 form restores (120,90,420,310).
                new MelbeTorLocation(form, "test", true, true);
                Assert.Equal(new System.Drawing.Rectangle(120, 90, 420, 310), form.Bounds);
            }
        }
    }
}
