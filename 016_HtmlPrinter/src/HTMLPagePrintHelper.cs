using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;

using System.Windows.Forms;
using System.Security;
namespace HtmlPrinter
{
    /// <summary>
    /// Hidden form that hosts the browser control. PrintPage drives navigation, printing and the
    /// wait loop on the calling thread, so that thread must be STA and must pump messages itself.
    /// </summary>
    public class HTMLPagePrintHelper : Form
    {
        const string LOG_DIR_NAME = "Log\\";
        const string AUTOPRINT_LOG_FILE_NAME = "AutoPrinting.log";
    
        // The custom template teardown event does not seem to fire always.
        // It fires when the Print action initiates from the print toolbar. It definetly does not fire when invoked using ExecWB
        // Also, it seems to be designed to fire only when FireEventOnTemplateTeardown(BSTR* pExOption) is handled in the page. So we will not get any
        // events either for sites that do not have page level handling
        // Hence we depend additionally depend on time elapsed after which we must initiate the our own actions      
        private int TEARDOWN_MAX_WAIT_TIME = 180000; // 180 seconds for PrintTemplateTeardown
        /// <summary>
        /// Measured from the time the request is received, not from the print call. Because
        /// PrintPage sleeps well over 100 ms before printing, this limit has always passed by the
        /// first check after ExecWB.
        /// </summary>
        private int PRINTER_RESET_MAX_WAIT_TIME = 100;// 0.1 seconds option for ChangeDefaultPrinter to PRINTER_RESET_MAX_WAIT_TIME

        /// <summary>
        /// Static and opened once per process in append mode. Every instance shares the same
        /// writer.
        /// </summary>
        private static StreamWriter logger = null;
        private AxSHDocVw.AxWebBrowser printWebBrowser;
        private PrinterSettings pSettings;
        private System.ComponentModel.Container components = null;

        // Note: This can also be implemented as overlapped I/O using procedural WM_COPYDATA Window Message.
        // But that makes the process multi-threaded and probably creates problems with synchronization with
        // ExecWB and the print processes it initiates. Hence explicitly checking here            
        /// <summary>
        /// Indicates if the PrintTemplateTeardown has fired
        /// </summary>
        bool printTemplateTeardownFired = false;
        /// <summary>
        /// Indicates if we have exceeded the maximum amount of time for waiting for PrintTemplateTeardown to fire
        /// </summary>
        bool printTemplateTeardownWaitTimeElapsed = false;
        /// <summary>
        /// Indicates if we have exceeded the minimum amount of time for waiting for the print to acknowledge printer reset
        /// </summary>
        bool printerResetWaitTimeElapsed = false;
        /// <summary>
        /// time when the print request was submitted
        /// </summary>
        double timePrintRequestReceived = 0;
    
        #region Constructor
        public HTMLPagePrintHelper()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Holds the printer handle and DEVMODE buffers across calls, so one instance must be
            // used for the whole job.
            pSettings = new PrinterSettings();
    
            //Handling print teardown event
            printWebBrowser.PrintTemplateTeardown += new AxSHDocVw.DWebBrowserEvents2_PrintTemplateTeardownEventHandler(OnPrintTemplateTeardown);
        }
        #endregion

        #region Time
        /// <summary>
        /// Returns the current time in milliseconds
        /// </summary>
        public static double GetCurrentTimeInMs()
        {
            // Built from local wall-clock ticks, so a clock change while waiting shifts the
            // elapsed time used by CheckPrintTimeOut.
            TimeSpan currentTime = TimeSpan.FromTicks(DateTime.Now.Ticks);
            return currentTime.TotalMilliseconds;
        }
        #endregion
    
        #region Cleanup
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
      
        #region Designer generated code
        void InitializeComponent()
        {
         System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HtmlPrinter.HTMLPagePrintHelper));
         printWebBrowser = new AxSHDocVw.AxWebBrowser();              
         ((System.ComponentModel.ISupportInitialize)(this.printWebBrowser)).BeginInit();
         this.SuspendLayout();
         // printWebBrowser
         this.printWebBrowser.Enabled = true;
         this.printWebBrowser.Location = new System.Drawing.Point(16, 16);
         this.printWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("printWebBrowser.OcxState")));
         this.printWebBrowser.Size = new System.Drawing.Size(168, 150);
         this.printWebBrowser.TabIndex = 0;
         //
         // HTMLPagePrintHelper
         this.AutoScaleBaseSize = new Size(5, 13);
         this.ClientSize = new Size(206,187);
         this.Controls.Add(this.printWebBrowser);
         this.Name = "PrintHTMLPage";
         this.Text = "PrintHTMLPage";
         ((System.ComponentModel.ISupportInitialize)(this.printWebBrowser)).EndInit();
         this.ResumeLayout(false);
        }
        #endregion
    
        #region PrintPage
        /// <summary>
        ///  Sets the specified printer as default, performs the print and resumes the printer setting
        /// </summary>
        /// <param name="TargetURL">Page to print</param>                
        /// <param name="UserSelectedPrinter">The printer which the user wants to use. If default printer is this printer, then it will not be changed
        ///               Please note the UI thread must have refreshed the printer list otherwise the new printer added after form load will not be added</param>
        public bool PrintPage(string TargetURL, string UserSelectedPrinter)
        {
            string defaultPrinter = String.Empty;
            bool printerResetStatus = false;
            // Counts 20 ms loop passes. The timeout is checked on every tenth pass, roughly every
            // 200 ms.
            int cycle = 0; // Used to throttle message handling
            
            try
            {
                cycle = 0;
    
                // Note down the timer ticks. print requested. We will use this to timeout if the print does not complete        
                timePrintRequestReceived = GetCurrentTimeInMs();
                //Set printer orientation in default printer which is required for this silentwebprint dll 
                pSettings.ChangePrinterSetting(1);
                //Just give the spooler a little time. 500 ms doesnt seem like a lot of time but this is more of a precaution as the printerresetwaittime anyware is less than this.
                System.Threading.Thread.Sleep(500);
    
                object Empty = null;
                // Navigate returns at once. The page loads while the loop below pumps messages.
                printWebBrowser.Navigate(TargetURL, ref Empty, ref Empty, ref Empty, ref Empty);
    
                // Passed by reference to ExecWB as the print command's argument.
                object printoptions = (object)3;
    
                // Even if document completed event is not fired we cannot be certain that all elements of the page are downloaded
                // So get into alternative mechanism to detect this
                // Windows.Forms supports delegate calls to UI control method handlers. However using
                // the telltale method, because it is the simplest method to implement
                //
                System.Threading.Thread.Sleep(500);
                // A page that has not reached READYSTATE_COMPLETE once TEARDOWN_MAX_WAIT_TIME has
                // passed since the request fails the print through the catch below.
                while (printWebBrowser.ReadyState != SHDocVw.tagREADYSTATE.READYSTATE_COMPLETE)
                {                
                    // Without pumping messages the browser never makes progress, and ReadyState
                    // would never change.
                    System.Windows.Forms.Application.DoEvents();                    
                    System.Threading.Thread.Sleep(20);
                    CheckPrintTimeOut();
                    if (printTemplateTeardownWaitTimeElapsed) throw new TimeoutException("Page did not load");
                }
                //Give the event a bit more time to fire
                System.Threading.Thread.Sleep(500);
                // Read after the page loads and before any switch. The finally block and the wait
                // loop restore this name.
                defaultPrinter = pSettings.GetDefPrinterName();
                // Optimization: Set Changed printer as default only when it varies from current default printer 
                printerResetStatus = false;
                // A null or empty printer keeps the current default, and printerResetStatus stays
                // false so nothing is restored.
                if (UserSelectedPrinter != null && UserSelectedPrinter != string.Empty && defaultPrinter != UserSelectedPrinter)
                {
                    pSettings.ChangeDefaultPrinter(UserSelectedPrinter);
                    printerResetStatus = true;
                }
    
                try
                {
                    // Prints to whatever is the default printer at this moment. That is why the
                    // default is switched beforehand.
                    printWebBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINT, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref printoptions, ref Empty);
                }
                finally
                {
                    ;// mscordll.dll source indicates that an exception could be thrown here. What exeception is anybodys guess
                }
                // Ends only on the teardown event or after TEARDOWN_MAX_WAIT_TIME (180000 ms, 3
                // minutes). The default printer is restored earlier, once the reset wait has
                // passed.
                while (!printTemplateTeardownWaitTimeElapsed)
                {
                    // Note: print completion can also be detected by send print template teardown message to the window
                    // owning document
                    cycle++;
                    // Throttlle message handling
                    if (cycle == 10)
                    {
                        cycle = 0;
                        // Continue receiving messages, handling window events for
                        // printWebBrowser
                        // Check for Print timeout / Conditions to reset to original settings
                        CheckPrintTimeOut();
                    }
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                    // The default printer is put back while printing may still be running. This
                    // relies on the job having already been bound to the chosen printer.
                    if (printerResetWaitTimeElapsed)
                    {
                        if (printerResetStatus)
                        {
                            // Cleared first, so the finally block does not restore the printer a
                            // second time.
                            printerResetStatus = false;
                            pSettings.ChangeDefaultPrinter(defaultPrinter);
                        }
                    }
                }
            }
           catch (System.Exception e)
            {
                // Failures are only logged. The return value then reflects only whether teardown
                // fired before the exception.
                Log("Exception at HTMLPagePrintHelper.PrintPage: " + TargetURL + "\r\n" + e.Message + "\r\n" + e.StackTrace);
            }
            finally
            {
                // Restores the original default even when an exception cut the loop short.
                if (printerResetStatus)
                {
                    printerResetStatus = false;
                    pSettings.ChangeDefaultPrinter(defaultPrinter);
                }
            }
           
            // True only if PrintTemplateTeardown fired. A timeout counts as failure even if the
            // page printed.
            return printTemplateTeardownFired;
        }
        #endregion
    
        #region CheckPrintTimeOut
        /// <summary>
        /// Checks if the print should have completed by now.
        /// </summary>
        private void CheckPrintTimeOut()
        {
            double currentMSElapsed = GetCurrentTimeInMs();
            double msElapsedSinceRequest = currentMSElapsed - timePrintRequestReceived;
            // Example: the request is received at t, the check runs at t+180001 ms, and the loop
            // ends.
            if (msElapsedSinceRequest > TEARDOWN_MAX_WAIT_TIME)
            {
                printTemplateTeardownWaitTimeElapsed = true;
            }
            if (msElapsedSinceRequest > PRINTER_RESET_MAX_WAIT_TIME)
            {
                printerResetWaitTimeElapsed = true;
            }       
        }
        #endregion
    
        #region Paths
        static string GetCALLATORBaseDirectory()
        {
            //This makes use of the concept that CALLATOR will call an executable where it is present
          return AppDomain.CurrentDomain.BaseDirectory;
        }
    
        static string GetLogDirectory()
        {
            // The base directory ends with a separator, so plain concatenation gives "<base>Log\".
            // The Log folder is not created here.
            string LogDir = GetCALLATORBaseDirectory() + LOG_DIR_NAME;
            return LogDir;
        }
    
        static string GetAutoPrintLogFile()
        {
            return GetLogDirectory() + AUTOPRINT_LOG_FILE_NAME;
        }
    
        #endregion
        #region Logging
        private static StreamWriter GetLogger()
        {
            if (logger == null)
            {
                try
                {
                    // Append mode keeps earlier runs. If opening fails, logger stays null and the
                    // open is retried on the next Log call.
                    logger = new StreamWriter(GetAutoPrintLogFile(), true);
                }
                catch
                {
                    // In case we are unable to log or use the stream object we will just continue executing
                }
            }
            return logger;

        }
    
        /// <summary>
        /// Logs the given message at AutoPrinting.log
        /// </summary>
        /// <param name="Value">Message to log</param>
        static void Log(string Value)
        {
            StreamWriter logFile = GetLogger();
            // Logging is best effort. A missing log file never stops printing.
            if (logFile == null) return;
            // Append Date, time information
            Value = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss,fff - ") + Value;
            logFile.WriteLine(Value);
            // Flushed on every write because the writer is never closed, so lines survive the
            // process exiting.
            logFile.Flush();
        }
        #endregion
      
    
        #region Events
        private void OnPrintTemplateTeardown(object sender, AxSHDocVw.DWebBrowserEvents2_PrintTemplateTeardownEvent e)
        {
            // Not every page issues this event. Hence this event is not dependable on
           
            //Default Printer will be reverted to original in the PrintPage loop
            printTemplateTeardownFired = true;
            // Setting both flags ends the PrintPage loop on its next pass and allows the printer
            // to be restored.
            printTemplateTeardownWaitTimeElapsed = true;
            printerResetWaitTimeElapsed = true;
        }
        #endregion
    }
}
