using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.HtmlPrinter
{
    /// <summary>
    /// Runs PrintHtml.exe (016) as a child process the way HtmlTradeTicketPrinter (006) starts it, in a
    /// folder of its own so its Log\AutoPrinting.log is this run's. Needs a display: without DISPLAY the
    /// run goes through xvfb-run. Under Mono the exit code -1 arrives as 255.
    /// </summary>
    public class PrintHtmlTests
    {
        static int Run(string dir, string arguments)
        {
            string exe = Path.Combine(dir, "PrintHtml.exe");
            File.Copy(typeof(global::HtmlPrinter.HTMLPagePrintHelper).Assembly.Location, exe);
            File.Copy(typeof(AxSHDocVw.AxWebBrowser).Assembly.Location, Path.Combine(dir, "IEInterop.dll"));
            bool display = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));
            var start = new ProcessStartInfo(display ? "mono" : "xvfb-run", (display ? "" : "-a mono ") + "\"" + exe + "\" " + arguments)
            { UseShellExecute = false, CreateNoWindow = true };
            using (Process process = Process.Start(start))
            {
                Assert.True(process.WaitForExit(120000), "PrintHtml.exe did not exit");
                return process.ExitCode;
            }
        }

        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "PrintHtml-" + Guid.NewGuid().ToString("N"));
            // PrintHtml logs to <folder>Log\AutoPrinting.log but does not make Log (with MONO_IOMAP=all it must exist).
            Directory.CreateDirectory(Path.Combine(dir, "Log"));
            return dir;
        }

        [Fact]
        public void TradeTicketLoadsThenStopsAtTheWindowsSpooler()
        {
            string dir = NewDir();
            // Filled template as HtmlTradeTicketPrinter.Print(PrintJob) writes it: logo marker replaced, <TradeId>.html.
            string html = "<html><body>$APP_LOGO$<span>TM</span><h3>Trade Ticket</h3><p>T1001 EUR/USD Buy 1,000,000 @ 1.0850</p></body></html>"
                .Replace("$APP_LOGO$<span>TM</span>", "<img src=\"file://" + dir + "/Resources/AppLogo.png\">");
            string ticket = Path.Combine(dir, "T1001.html");
            File.WriteAllText(ticket, html);

            Assert.Equal(255, Run(dir, "\"" + ticket + "\" \"Office Printer\""));
            string log = File.ReadAllText(Path.Combine(dir, "Log\\AutoPrinting.log"));
            Assert.Contains("Exception at HTMLPagePrintHelper.PrintPage: " + ticket, log);
            // Read only once the page reached READYSTATE_COMPLETE; winspool.drv is Windows only.
            Assert.Contains("PrinterSettings.GetDefPrinterName", log);
        }

        [Fact]
        public void NoArgumentsExitsWithMinusOne()
        {
            Assert.Equal(255, Run(NewDir(), ""));
        }
    }
}
