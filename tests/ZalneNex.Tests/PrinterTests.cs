using Xunit;
using PrintFunc = ZalneNex.Print.PublicFunc;

namespace ZalneNex.Tests
{
    // The printer is CUPS's PDF queue (printer-driver-cups-pdf) that .ci/run adds and makes the default.
    public class PrinterTests
    {
        [Fact]
        public void CupsPdfQueueIsInstalledAndDefault()
        {
            Assert.True(PrintFunc.IsPrinterExists());
            Assert.Contains("PDF", PrintFunc.GetPrinters());
            Assert.Equal("PDF", PrintFunc.GetPrinterDefault());
            Assert.Equal("PDF", PrintFunc.GetPrinter(PrintFunc.DEFAULT_PRINTER_NAME));
            Assert.True(PrintFunc.GetPrinterExists("PDF"));
            // Names match exactly; an unknown name falls back to the default in GetPrinterEx.
            Assert.False(PrintFunc.GetPrinterExists("pdf"));
            Assert.Equal("PDF", PrintFunc.GetPrinterEx("no such printer"));
        }
    }
}
