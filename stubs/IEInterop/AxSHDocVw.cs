// Stand-in for AxSHDocVw.AxWebBrowser (AxInterop.SHDocVw, the WinForms wrapper aximp makes of the
// Internet Explorer WebBrowser ActiveX), which can't be had here. It renders nothing: Navigate loads the
// page text and completes, ExecWB(OLECMDID_PRINT) prints that text through System.Drawing.Printing to the
// print spooler's default printer, in that printer's orientation, asking the spooler (winspool.drv; the
// stand-in in stubs/winspool under Mono), then raises PrintTemplateTeardown. Only the members 016 calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using SHDocVw;

namespace AxSHDocVw
{
    public delegate void DWebBrowserEvents2_PrintTemplateTeardownEventHandler(object sender, DWebBrowserEvents2_PrintTemplateTeardownEvent e);

    public class DWebBrowserEvents2_PrintTemplateTeardownEvent
    {
    }

    public class AxWebBrowser : Control, ISupportInitialize
    {
        private volatile tagREADYSTATE readyState = tagREADYSTATE.READYSTATE_UNINITIALIZED;
        private string documentText;

        public event DWebBrowserEvents2_PrintTemplateTeardownEventHandler PrintTemplateTeardown;

        const int DM_OUT_BUFFER = 2;
        const short DMORIENT_LANDSCAPE = 2;
        /// <summary>Offset of dmOrientation in DEVMODEA: after the 32-byte name, four shorts and dmFields.</summary>
        const int DEVMODE_ORIENTATION_OFFSET = 44;

        [DllImport("winspool.drv")]
        static extern bool GetDefaultPrinter(StringBuilder pszBuffer, ref int pcchBuffer);

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", CharSet = CharSet.Ansi, ExactSpelling = true)]
        static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", EntryPoint = "DocumentPropertiesA", CharSet = CharSet.Ansi, ExactSpelling = true)]
        static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        [DllImport("winspool.drv")]
        static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>Persisted control state from the form's resources; kept, not read.</summary>
        public AxHost.State OcxState { get; set; }

        public tagREADYSTATE ReadyState
        {
            get { return readyState; }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        /// <summary>Returns at once; the page (a path or URL) loads in the background and ReadyState
        /// turns COMPLETE once it has, or has failed to, as the real control shows an error page.</summary>
        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            readyState = tagREADYSTATE.READYSTATE_LOADING;
            documentText = null;
            Uri uri;
            if (!Uri.TryCreate(URL, UriKind.Absolute, out uri))
                uri = new Uri(System.IO.Path.GetFullPath(URL));
            WebClient client = new WebClient();
            client.DownloadStringCompleted += (s, e) =>
            {
                documentText = e.Error == null ? e.Result : null;
                readyState = tagREADYSTATE.READYSTATE_COMPLETE;
                client.Dispose();
            };
            client.DownloadStringAsync(uri);
        }

        /// <summary>Prints the loaded page's text to the spooler's default printer, then raises
        /// PrintTemplateTeardown through the caller's message loop.</summary>
        public void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
        {
            if (cmdID != OLECMDID.OLECMDID_PRINT)
                throw new NotSupportedException("ExecWB " + cmdID);
            string text = WebUtility.HtmlDecode(Regex.Replace(documentText ?? string.Empty, "<[^>]*>", " "));
            using (PrintDocument doc = new PrintDocument())
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            {
                int size = 0;
                GetDefaultPrinter(null, ref size);
                StringBuilder printer = new StringBuilder(size);
                // With no default printer PrintDocument keeps its own, and Print fails as it finds none.
                if (GetDefaultPrinter(printer, ref size))
                {
                    doc.PrinterSettings.PrinterName = printer.ToString();
                    doc.DefaultPageSettings.Landscape = IsLandscape(printer.ToString());
                }
                doc.PrintPage += (s, e) => e.Graphics.DrawString(text, font, Brushes.Black, e.MarginBounds);
                doc.Print();
            }
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
                context.Post(_ => OnPrintTemplateTeardown(), null);
            else
                OnPrintTemplateTeardown();
        }

        /// <summary>Whether the printer's settings (its DEVMODE) in the spooler are landscape.</summary>
        private static bool IsLandscape(string printerName)
        {
            IntPtr printer;
            if (!OpenPrinter(printerName, out printer, IntPtr.Zero))
                return false;
            IntPtr devMode = Marshal.AllocHGlobal(DocumentProperties(IntPtr.Zero, printer, printerName, IntPtr.Zero, IntPtr.Zero, 0));
            try
            {
                return DocumentProperties(IntPtr.Zero, printer, printerName, devMode, IntPtr.Zero, DM_OUT_BUFFER) > 0
                    && Marshal.ReadInt16(devMode, DEVMODE_ORIENTATION_OFFSET) == DMORIENT_LANDSCAPE;
            }
            finally
            {
                Marshal.FreeHGlobal(devMode);
                ClosePrinter(printer);
            }
        }

        private void OnPrintTemplateTeardown()
        {
            if (PrintTemplateTeardown != null)
                PrintTemplateTeardown(this, new DWebBrowserEvents2_PrintTemplateTeardownEvent());
        }
    }
}
