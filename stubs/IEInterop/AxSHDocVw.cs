// Stand-in for AxSHDocVw.AxWebBrowser (AxInterop.SHDocVw, the WinForms wrapper aximp makes of the
// Internet Explorer WebBrowser ActiveX), which can't be had here. It renders nothing: Navigate loads the
// page text and completes, ExecWB(OLECMDID_PRINT) prints that text to the default printer through
// System.Drawing.Printing and then raises PrintTemplateTeardown. Only the members 016 calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Net;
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

        /// <summary>Prints the loaded page's text to the default printer, then raises PrintTemplateTeardown
        /// through the caller's message loop.</summary>
        public void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
        {
            if (cmdID != OLECMDID.OLECMDID_PRINT)
                throw new NotSupportedException("ExecWB " + cmdID);
            string text = WebUtility.HtmlDecode(Regex.Replace(documentText ?? string.Empty, "<[^>]*>", " "));
            using (PrintDocument doc = new PrintDocument())
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            {
                doc.PrintPage += (s, e) => e.Graphics.DrawString(text, font, Brushes.Black, e.MarginBounds);
                doc.Print();
            }
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
                context.Post(_ => OnPrintTemplateTeardown(), null);
            else
                OnPrintTemplateTeardown();
        }

        private void OnPrintTemplateTeardown()
        {
            if (PrintTemplateTeardown != null)
                PrintTemplateTeardown(this, new DWebBrowserEvents2_PrintTemplateTeardownEvent());
        }
    }
}
