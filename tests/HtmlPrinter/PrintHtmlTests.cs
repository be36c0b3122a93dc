using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using PrineLia.UI;
using Tests.CommonLibs;
using Xunit;

namespace Tests.HtmlPrinter
{
    /// <summary>
    /// Runs PrintHtml.exe (016) as a child process the way HtmlTradeTicketPrinter (006) starts it, from a
    /// folder of its own holding what the build puts beside it (the print-spooler stand-in libwinspool.so
    /// and the configs that map winspool.drv to it), against a private CUPS scheduler started through
    /// stubs/winspool/private-cupsd.sh. cups-pdf writes the printed PDF to ~/PDF. Needs a display: without
    /// DISPLAY the run goes through xvfb-run. Under Mono the exit code -1 arrives as 255.
    /// </summary>
    [Collection("commonlibs")]
    public class PrintHtmlTests : RestoresGlobals
    {
        static readonly string CupsScript = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/winspool/private-cupsd.sh"));

        static string Exec(string file, string arguments, string cupsServer, bool mustSucceed = true)
        {
            var start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true };
            start.EnvironmentVariables["LC_ALL"] = "C";
            if (cupsServer != null) start.EnvironmentVariables["CUPS_SERVER"] = cupsServer;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd(), errors = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(120000), file + " did not exit");
                Assert.True(!mustSucceed || process.ExitCode == 0, file + " " + arguments + " exited with " + process.ExitCode + ": " + errors);
                return output.Trim();
            }
        }

        static int Run(string dir, string arguments, string cupsServer)
        {
            string bin = Path.GetDirectoryName(typeof(global::HtmlPrinter.HTMLPagePrintHelper).Assembly.Location);
            foreach (string file in new[] { "PrintHtml.exe", "PrintHtml.exe.config", "IEInterop.dll", "IEInterop.dll.config", "libwinspool.so" })
                File.Copy(Path.Combine(bin, file), Path.Combine(dir, file));
            string exe = Path.Combine(dir, "PrintHtml.exe");
            bool display = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));
            var start = new ProcessStartInfo(display ? "mono" : "xvfb-run", (display ? "" : "-a mono ") + "\"" + exe + "\" " + arguments)
            { UseShellExecute = false, CreateNoWindow = true };
            if (cupsServer != null) start.EnvironmentVariables["CUPS_SERVER"] = cupsServer;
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

        /// <summary>The text of the PDF that cups-pdf writes for the job holding the given text.</summary>
        static string PrintedPdfText(string text, DateTime since)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            for (int i = 0; i < 120; i++, System.Threading.Thread.Sleep(500))
            {
                if (!Directory.Exists(folder)) continue;
                foreach (string pdf in Directory.GetFiles(folder, "*.pdf").Where(f => File.GetLastWriteTime(f) >= since))
                {
                    // A PDF still being written gives no text yet.
                    string content = Exec("pdftotext", "\"" + pdf + "\" -", null, false);
                    if (content.Contains(text))
                    {
                        File.Delete(pdf);
                        return content;
                    }
                }
            }
            return string.Empty;
        }

        [Fact]
        public void TradeTicketPrintsToTheNamedPrinter()
        {
            AppData.OptionsObj = new Options { ICCOptionsObj = new ICCOptions(), FXIOptionsObj = new FXIOptions() };
            string dir = NewDir();
            string tradeId = "T" + new Random().Next(10000000, 99999999);
            Trade trade = new Trade
            {
                TradeId = tradeId, OrderId = "O-9", CcyPair = "EUR/USD", TradeType = TradeTypes.Spot, BuySell = OrderSides.Buy,
                CustomerAccount = "ACC1", DisplayBaseAmount = "1,000,000.00", DisplayTermAmount = "1,085,000.00"
            };
            // The ticket as HtmlTradeTicketPrinter.Print(PrintJob) writes it: the filled template in <TradeId>.html.
            HtmlTradeTicketPrinter printer = HtmlTradeTicketPrinter.Instance();
            string ticket = Path.Combine(dir, tradeId + ".html");
            File.WriteAllText(ticket, printer.GetPrintDocument(trade, printer.GetTradeTicketPrintTemplate(TradeTypes.Spot)));

            string cupsDir = Path.Combine(dir, "cups");
            string cupsServer = Exec("bash", "\"" + CupsScript + "\" start \"" + cupsDir + "\"", null);
            try
            {
                // The default is another printer, created stopped and refusing jobs: a ticket sent there prints nothing.
                Exec("lpadmin", "-p Office -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd", cupsServer);
                Exec("lpadmin", "-d Office", cupsServer);
                DateTime start = DateTime.Now.AddSeconds(-1);

                Assert.Equal(0, Run(dir, "\"" + ticket + "\" \"PDF\"", cupsServer));

                Assert.Contains(tradeId, PrintedPdfText(tradeId, start));
            }
            finally
            {
                Exec("bash", "\"" + CupsScript + "\" stop \"" + cupsDir + "\"", null);
            }
        }

        [Fact]
        public void NoArgumentsExitsWithMinusOne()
        {
            Assert.Equal(255, Run(NewDir(), "", null));
        }
    }
}
