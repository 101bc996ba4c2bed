/*
 * Exercises Regs and AlnoRix on Mono's file-backed registry, which starts empty. Each test
 * therefore creates the keys it needs and removes them in finally. The string-key overloads of
 * Regs work under HKLM\SOFTWARE, which is why cleanup deletes SOFTWARE\ZalneNexTest. The
 * RegistryKey overloads take a root and a full path. AlnoRix reads port names from values placed
 * under HARDWARE\DEVICEMAP.
 */
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using ZalneNex.Utility;

namespace ZalneNex.Tests
{
    // Mono keeps its own registry on Linux (/etc/mono/registry for HKLM, ~/.mono/registry for HKCU).
    public class RegistryTests
    {
        const string Sub = "ZalneNexTest";

        [Fact]
        public void RegsWritesReadsAndDeletesItems()
        {
            try
            {
                Assert.True(Regs.WriteItem(Sub, "Name", "v1"));
                Assert.True(Regs.IsItemExist(Sub, "Name"));
                string value = "keep";
                // ReadItem returns 0 on success and fills the ref value.
                Assert.Equal(0, Regs.ReadItem(Sub, "Name", ref value));
                Assert.Equal("v1", value);
                // A missing item returns 1 and leaves value as it was; the check two lines below
                // shows "v1" survives a missing key too.
                Assert.Equal(1, Regs.ReadItem(Sub, "Missing", ref value));
                Assert.Equal(1, Regs.ReadItem(Sub + "X", "Name", ref value));
                Assert.Equal("v1", value);

                // A DWORD is no string item, yet the RegistryKey overload reads it as text.
                Assert.True(Regs.WriteItem(Registry.LocalMachine, @"SOFTWARE\" + Sub, "Num", 5, RegistryValueKind.DWord));
                // The short overloads only see string items: the DWORD 5 counts as absent and
                // ReadItem returns 1.
                Assert.False(Regs.IsItemExist(Sub, "Num"));
                Assert.Equal(1, Regs.ReadItem(Sub, "Num", ref value));
                // Through the RegistryKey overload the same DWORD comes back as the text "5".
                Assert.Equal(0, Regs.ReadItem(Registry.LocalMachine, @"SOFTWARE\" + Sub, "Num", ref value));
                Assert.Equal("5", value);

                Assert.True(Regs.DeleteItem(Sub, "Name"));
                // A second delete of the same item returns false because it is already gone.
                Assert.False(Regs.DeleteItem(Sub, "Name"));
                Assert.False(Regs.IsItemExist(Sub, "Name"));

                // A key with child keys is not deleted.
                Assert.True(Regs.WriteItem(Sub + @"\Child", "c", "1"));
                // DeleteKey refuses a key with a child key; once the child is removed the parent
                // goes, and a third call finds nothing to delete.
                Assert.False(Regs.DeleteKey(Sub));
                Assert.True(Regs.DeleteKey(Sub + @"\Child"));
                Assert.True(Regs.DeleteKey(Sub));
                Assert.False(Regs.DeleteKey(Sub));
            }
            finally
            {
                // With false, DeleteSubKeyTree does not throw when the key is already gone, so
                // cleanup works whether the test ended early or not.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\" + Sub, false);
            }
        }

        [Fact]
        public void RunItemsLiveUnderTheRunKey()
        {
            // Windows always has the Run key; Mono's registry starts empty.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").Close();
            // RunItem with true adds the entry with that path. With false and null it removes the
            // entry, after which ReadRunItem returns "".
            Regs.RunItem("ZalneNexTest", true, "/opt/zn/app.exe");
            Assert.Equal("/opt/zn/app.exe", Regs.ReadRunItem("ZalneNexTest"));
            Regs.RunItem("ZalneNexTest", false, null);
            Assert.Equal("", Regs.ReadRunItem("ZalneNexTest"));
            Regs.DeleteRunItem("ZalneNexTest");
        }

        [Fact]
        public void SetCurrencyTwoDigitsWritesOnlyForOneDigitCurrency()
        {
            // The thread culture is saved and restored in finally so the changed culture does not
            // carry over into later tests on this thread.
            var saved = Thread.CurrentThread.CurrentCulture;
            // Mono's HKCU starts empty, so Control Panel is created before SetCurrencyTwoDigits
            // writes under it.
            Registry.CurrentUser.CreateSubKey("Control Panel").Close();
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // The invariant culture already has 2 currency digits, so nothing is written and
                // the result is false.
                Assert.False(Regs.SetCurrencyTwoDigits());

                // Cultures from GetCultureInfo are read-only, and setting CurrencyDecimalDigits on
                // one throws; the clone is writable.
                var one = (CultureInfo)CultureInfo.GetCultureInfo("zh-CN").Clone();
                one.NumberFormat.CurrencyDecimalDigits = 1;
                Thread.CurrentThread.CurrentCulture = one;
                // With a 1-digit currency, Control Panel\International\iCurrDigits under HKCU is
                // set to "2" and true is returned.
                Assert.True(Regs.SetCurrencyTwoDigits());
                string digits = null;
                Assert.Equal(0, Regs.ReadItem(Registry.CurrentUser, @"Control Panel\International", "iCurrDigits", ref digits));
                Assert.Equal("2", digits);
                // After writing under HKCU, Regs' shared m_RegKey and m_ParentKey are back on
                // LocalMachine and SOFTWARE, so later string-key calls go to HKLM\SOFTWARE again.
                Assert.Same(Registry.LocalMachine, Regs.m_RegKey);
                Assert.Equal("SOFTWARE", Regs.m_ParentKey);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
                Registry.CurrentUser.DeleteSubKeyTree(@"Control Panel\International", false);
            }
        }

        [Fact]
        public void AlnoRixListsPortsFromTheDeviceMap()
        {
            const string map = @"HARDWARE\DEVICEMAP\";
            // Each value maps a device name to a port: "COM7" directly, and LPT3 through a
            // "\DosDevices\" path.
            using (var k = Registry.LocalMachine.CreateSubKey(map + "SERIALCOMM")) k.SetValue(@"\Device\ZnSerial0", "COM7");
            using (var k = Registry.LocalMachine.CreateSubKey(map + "PARALLEL PORTS")) k.SetValue(@"\Device\ZnParallel0", @"\DosDevices\LPT3");
            try
            {
                // Argument 2 lists serial ports and 1 lists parallel ports, with LPT3 freed of its
                // "\DosDevices\" prefix; 0 lists both, parallel ones first.
                Assert.Contains("COM7", AlnoRix.ListPorts(2));
                Assert.Contains("LPT3", AlnoRix.ListPorts(1));
                var both = AlnoRix.ListPorts(0);
                Assert.True(System.Array.IndexOf(both, "LPT3") < System.Array.IndexOf(both, "COM7"));
                // ListPorts closes Registry.LocalMachine, which must stay usable.
                Assert.True(Regs.WriteItem(Sub, "After", "1"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\" + Sub, false);
                // Only the test values are removed; the DEVICEMAP keys stay.
                Registry.LocalMachine.OpenSubKey(map + "SERIALCOMM", true).DeleteValue(@"\Device\ZnSerial0");
                Registry.LocalMachine.OpenSubKey(map + "PARALLEL PORTS", true).DeleteValue(@"\Device\ZnParallel0");
            }
            // There are 13 baud rates in a fixed order: index 6 is 9600 and index 12 is 115200.
            var rates = AlnoRix.GetBaudRates();
            Assert.Equal(13, rates.Length);
            Assert.Equal("9600", rates[6]);
            Assert.Equal("115200", rates[12]);
        }
    }
}
