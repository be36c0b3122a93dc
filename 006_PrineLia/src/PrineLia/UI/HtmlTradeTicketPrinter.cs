/*
 * Turns trades into printed trade tickets along two routes. The HTML route fills one of the HTML
 * templates that the singleton loads once with the trade's fields, then writes the result to a
 * file in the system directory. It hands that file and a printer name to a PrintHtml.exe child
 * process and blocks the calling thread until the process's Exited handler clears a shared busy
 * flag and deletes the file. Single jobs enter through Print(object), which skips trades whose
 * order, trade id and side were already seen; batches from Print(PrintJobs) run on a background
 * thread and call the per-job printer directly. The WPF route builds one FixedDocument page per
 * trade and sends the document to a print queue on its own STA thread.
 */
using BrameVan.Common;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Documents;
using BrameVan.Common.RefData;
using System.Drawing.Printing;
using GlobalData = BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    /// <summary>
    /// Obtained only through Instance(), because the constructor is private, so every caller in the
    /// process shares the template dictionary, busy flag, current ticket file path and printed-key
    /// list.
    /// </summary>
    public class HtmlTradeTicketPrinter
    {
        /// <summary>
        /// Page break placed between trade tickets
        /// </summary>
        public static String HTML_PAGE_BREAK = @"<p style=""page-break-after:always;""/>";

        /// <summary>
        /// Guards both the null check and the construction in Instance(), so two threads can't both
        /// build and load the singleton.
        /// </summary>
        private static object singletonLockObj = new object();

        /// <summary>
        /// Created on the first Instance() call and kept for the life of the process.
        /// </summary>
        private static HtmlTradeTicketPrinter tradeTicketPrinter;

        /// <summary>
        /// Held for the whole of Print(PrintJob), including the wait for the child process, so this
        /// class runs one PrintHtml.exe job at a time and the shared ticket file path isn't
        /// replaced while a job is running.
        /// </summary>
        private object printObj = new object();

        /// <summary>
        /// Full path of PrintHtml.exe in the application's base directory, set once in Instance();
        /// Print(PrintJob) wraps it in quotes so spaces in the path survive.
        /// </summary>
        private string printHtmlExePath;

        /// <summary>
        /// Set true by Print(PrintJob) before the child starts and cleared by OnChildProceeExited,
        /// which runs on a thread pool thread when Process.Exited fires; volatile makes the polling
        /// loop read the current value rather than a cached one.
        /// </summary>
        private volatile bool processing;

        /// <summary>
        /// Dictionary containing print trade ticket templates indexed by trade type.  
        /// </summary>
        private Dictionary<TradeTypes, string> tradeTicketPrintTemplates = new Dictionary<TradeTypes, string>();

        /// <summary>
        /// Application Logo path
        /// </summary>
        private string appLogoPath = string.Empty;

        /// <summary>
        /// String containing trade ticket file name.
        /// </summary>
        private string tradetTicketFile;

        /// <summary>
        /// List for managing the printed trade key
        /// </summary>
        private List<string> printedTradeKeys = new List<string>();

        /// <summary>
        /// Object to handle printing of trades.
        /// </summary>
        private object tradeKeysObj = new object();

        /// <summary>
        /// Static Singleton Instance Constructor.
        /// </summary>
        private HtmlTradeTicketPrinter()
        {
            appLogoPath = "file://" + AppDomain.CurrentDomain.BaseDirectory + "Resources/AppLogo.png";
            printedTradeKeys = new List<string>();

        }

        /// <summary>
        /// Creates singleton instance of Trade ticket Object.
        /// </summary>
        /// <returns>Print HTML </returns>
        public static HtmlTradeTicketPrinter Instance()
        {
            // The lock covers both the check and the template loading, so a second caller never
            // receives an instance whose templates are still being read.
            lock (singletonLockObj)
            {
                if (tradeTicketPrinter == null)
                {
                    // The executable path and templates are set only here, on first creation;
                    // later calls return the same object without reading the resources again.
                    tradeTicketPrinter = new HtmlTradeTicketPrinter();
                    tradeTicketPrinter.printHtmlExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrintHtml.exe");

                    // Each template is read in full and stored under its trade type; if a resource
                    // isn't found, its key is simply absent from the dictionary, which affects the
                    // lookups in GetTradeTicketPrintTemplate.
                    Stream templateStream = AppResourceManager.GetResource("TradeTicket.html");
                    if (templateStream != null)
                    {
                        // Disposing the reader also disposes the resource stream it wraps.
                        using (StreamReader reader = new StreamReader(templateStream))
                        {
                            tradeTicketPrinter.tradeTicketPrintTemplates[TradeTypes.Spot] = reader.ReadToEnd();
                        }
                    }

                    // The swap template is stored only under Swap; Drawn trades reach it through
                    // the mapping in GetTradeTicketPrintTemplate.
                    Stream swapTradeTicketStream = AppResourceManager.GetResource("SwapTradeTicket.html");
                    if (swapTradeTicketStream != null)
                    {
                        using (StreamReader reader = new StreamReader(swapTradeTicketStream))
                        {
                            tradeTicketPrinter.tradeTicketPrintTemplates[TradeTypes.Swap] = reader.ReadToEnd();
                        }
                    }

                    // Outright trades have their own template, stored under Outright.
                    Stream outrightTradeTicketTemplate = AppResourceManager.GetResource("OutrightTradeTicket.html");
                    if (outrightTradeTicketTemplate != null)
                    {
                        using (StreamReader reader = new StreamReader(outrightTradeTicketTemplate))
                        {
                            tradeTicketPrinter.tradeTicketPrintTemplates[TradeTypes.Outright] = reader.ReadToEnd();
                        }
                    }
                }
            }

            return tradeTicketPrinter;
        }

        /// <summary>
        /// Gets the height of the window based on tradetype
        /// </summary>
        /// <param name="TradeType"></param>
        /// <returns></returns>
        public int GetPrintWindowHeight(TradeTypes TradeType)
        {
            // The default covers Spot and any type not matched below.
            int height = 400;

            // Worked values: Spot gives 400, Outright 460, and Swap or Drawn 620; the two
            // conditions never overlap, so at most one replaces the default.
            if (TradeType == TradeTypes.Outright)
            {
                height = 460;
            }

            if (TradeType == TradeTypes.Swap || TradeType == TradeTypes.Drawn)
            {
                height = 620;
            }

            return height;
        }

        /// <summary>
        /// Returns HTML code which needs to be printed for given trade type.  
        /// </summary>
        /// <returns>String containing Trade ticket in HTML form</returns> 
        public string GetTradeTicketPrintTemplate(TradeTypes TradeType)
        {
            // Starts empty, so a type outside the three branches falls through to the Spot
            // fallback below.
            string printTemplate = string.Empty;

            // The dictionary indexer throws KeyNotFoundException when the requested template
            // wasn't loaded in Instance(); it does not return null.
            if (TradeType == TradeTypes.Spot)
            {
                printTemplate = tradeTicketPrintTemplates[TradeTypes.Spot];
            }
            else if (TradeType == TradeTypes.Outright)
            {
                printTemplate = tradeTicketPrintTemplates[TradeTypes.Outright];

            }
            else if (TradeType == TradeTypes.Swap || TradeType == TradeTypes.Drawn)
            {
                // Drawn trades share the Swap template, so a Drawn request returns
                // tradeTicketPrintTemplates[Swap].
                printTemplate = tradeTicketPrintTemplates[TradeTypes.Swap];
            }

            // Any other trade type, or a template that loaded as an empty string, falls back to
            // Spot, so the Spot template must be present whenever this line is reached.
            if (String.IsNullOrEmpty(printTemplate))
            {
                printTemplate = tradeTicketPrintTemplates[TradeTypes.Spot];
            }

            return printTemplate;
        }

        /// <summary>
        /// To Release the resources held by this control
        /// </summary>
        public void ReleaseResources()
        {
            // Forgetting the printed keys lets Print(object) accept trades it has already printed,
            // because its duplicate check consults only this list.
            printedTradeKeys.Clear();
        }

        /// <summary>
        /// Returns unique id for trade
        /// </summary>
        /// <param name="TradeObj"></param>
        /// <returns></returns>
        private String GetKey(Trade TradeObj)
        {
            // A null trade yields an empty key, so all null-trade jobs share one key.
            if (TradeObj == null)
                return string.Empty;

            // Joins order id, trade id and side with '|', e.g. OrderId O1 and TradeId T7 on a sell
            // give O1|T7|SELL; any side other than Buy is written as SELL.
            String key = TradeObj.OrderId + "|" + TradeObj.TradeId + "|" + (TradeObj.BuySell == OrderSides.Buy ? "BUY" : "SELL");
            return key;
        }

        /// <summary>
        /// Called when the print process exits; logs failures and deletes the trade ticket file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChildProceeExited(object sender, EventArgs e)
        {
            try
            {
                // The sender is the PrintHtml.exe process started in Print(PrintJob); any
                // exception in this handler is caught and logged.
                Process process = sender as Process;
                // An exit code of -1 from the child is logged as a print failure; other codes go
                // straight to cleanup.
                if (process.ExitCode == -1)
                {
                    string error = string.Empty;

                    if (process.StandardError != null)
                    {
                        process.StandardError.ReadToEnd();
                    }

                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Error Occured while auto printing Trade Ticket Trade:" + error);
                }

                // Releases the process handle, then deletes the ticket file if it still exists, so
                // a trade's HTML stays on disk only while it is being printed.
                process.Close();

                if (File.Exists(tradetTicketFile))
                {
                    File.Delete(tradetTicketFile);
                }
            }
            catch (Exception exp)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "AutoPrintTradeTicket:OnChildProceeExited", exp);
            }
            finally
            {
                // Clearing the flag in finally, even after a logging or delete failure, is what
                // ends the wait loop in Print(PrintJob) and releases printObj for the next job.
                processing = false;
            }
        }   
        /// <summary>
        /// To print the trade ticket
        /// Creates print html and saves in app data folder. Created process on print_html and waits for it complete to exit.
        /// Main application continues in background once the process is invoked
        /// </summary>
        /// <param name="PrintJob"></param>
        private void Print(PrintJob PrintJob)
        {
            // Everything, including the wait for the child, runs under printObj, so concurrent
            // callers queue here and run one job at a time.
            lock (printObj)
            {
                try
                {
                    // The flag is set before the child starts; setting it after Start could let a
                    // fast Exited handler clear it first, and this line would then leave the wait
                    // loop spinning.
                    this.processing = true;

                    // The control supplies the effective trade type that picks the template, and
                    // its GetPrintDocument fills that template.
                    TradeTicketControl tradeTicketControl = TradeTicketControl.CreateTradeTicketControl(PrintJob.Trade, false);

                    string htmltoPrint = GetTradeTicketPrintTemplate(tradeTicketControl.TradeType);
                    // When no template or no filled document comes back, no file is written at
                    // this step.
                    if (!string.IsNullOrEmpty(htmltoPrint))
                    {
                        htmltoPrint = tradeTicketControl.GetPrintDocument(htmltoPrint);
                        if (!string.IsNullOrEmpty(htmltoPrint))
                        {
                            // Replaces the logo marker and its trademark span with an image
                            // element whose source is appLogoPath.
                            htmltoPrint = htmltoPrint.Replace("$APP_LOGO$<span>TM</span>", "<img src=\"" + appLogoPath + "\">");


                            int tradeTicketWindowHeight = GetPrintWindowHeight(PrintJob.Trade.TradeType);
                            // Names the file after the trade id inside the system directory, e.g.
                            // trade T7 gives T7.html; the path is kept in the shared field so
                            // OnChildProceeExited can delete it.
                            tradetTicketFile = Path.Combine(BrameVan.Portable.GlobalData.AppData.SystemDirectory, PrintJob.Trade.TradeId + ".html");
                            File.WriteAllText(tradetTicketFile, htmltoPrint);
                        }
                    }

                    //Auto printing
                    Options options = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
                    // By default the job's own printer is used.
                    string printer = PrintJob.Printer;
                    // When the option asks for the default printer, a new PrintDocument's settings
                    // describe the system default printer; its name replaces the job's printer
                    // only if it is reported as the default and is non-empty.
                    if (options != null && options.ICCOptionsObj.UseDefaultPrinterForAutoPrint)
                    {
                        PrintDocument printDocument = new PrintDocument();
                        if (printDocument.PrinterSettings.IsDefaultPrinter && !string.IsNullOrEmpty(printDocument.PrinterSettings.PrinterName))
                        {
                            printer = printDocument.PrinterSettings.PrinterName;
                        }
                    }

                    // The child runs hidden with no window; EnableRaisingEvents must be true, or
                    // Exited never fires and nothing here clears processing.
                    Process process = new Process();
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.CreateNoWindow = true;
                    process.EnableRaisingEvents = true;
                    process.Exited += this.OnChildProceeExited;
                    // Both arguments are quoted so paths and printer names containing spaces stay
                    // single arguments, e.g. "C:\Sys\T7.html" "Office Printer".
                    process.StartInfo.Arguments = "\"" + tradetTicketFile + "\" \"" + printer + "\"";
                    process.StartInfo.FileName = "\"" + printHtmlExePath + "\"";
                    process.Start();
                   
                    // Polls every 100 ms until the Exited handler clears the flag, keeping this
                    // thread and printObj occupied for the child's whole run; batches reach here
                    // on the background thread started by Print(PrintJobs).
                    while (processing)
                    {
                        Thread.Sleep(100);
                    }
                }
                catch (Exception exp)
                {
                    // The log names the job's requested printer, not a default-printer override
                    // chosen above.
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "PrintJob:Failed to print trade ticket: " + PrintJob.Trade.TradeId + " Printer: " + PrintJob.Printer, exp);
                }
            }
        }

        /// <summary>
        /// To print the trade ticket
        /// </summary>
        /// <param name="parameter"></param>
        public void Print(object parameter)
        {
            try
            {
                // Anything but a PrintJob, including null, is logged as a warning and ignored.
                if (!(parameter is PrintJob))
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "AutoPrintTradeTicket:Print paramer is not PrintJob");
                    return;
                }

                bool lockTaken = false;
                try
                {
                    // The key check and the whole print run under tradeKeysObj, so a second call
                    // for the same trade waits and then finds the key already recorded.
                    System.Threading.Monitor.Enter(tradeKeysObj, ref lockTaken);
                    PrintJob printJob = parameter as PrintJob;
                    string key = GetKey(printJob.Trade);
                    // Duplicates are logged and skipped; the key is added before printing, so a
                    // trade whose print fails is not retried through this method until
                    // ReleaseResources clears the list.
                    if (printedTradeKeys.Contains(key))
                    {
                        MessageLogger.Instance.LogMessage("AutoPrintTradeTicket: Duplicate Message: " + key);
                        return;
                    }
                    printedTradeKeys.Add(key);

                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "AutoPrintTradeTicket: printing started for:" + key);
                    // printJob is typed PrintJob, so this call resolves to the private
                    // Print(PrintJob) overload rather than back into this method.
                    Print(printJob);
                }
                finally
                {
                    // lockTaken guards the Exit, so a failure inside Monitor.Enter doesn't release
                    // a lock this thread never acquired.
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(tradeKeysObj);
                    }
                }
            }
            catch (Exception exp)
            {
                // Clears the busy flag when an exception escapes the inner handlers, then logs it.
                this.processing = false;
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "AutoPrintTradeTicket:Print", exp);
            }
        }

        /// <summary>
        /// Prints a batch of trades to one printer: validates on the caller's thread, then prints
        /// each trade in order on a background thread and returns before printing starts.
        /// </summary>
        public void Print(PrintJobs PrintJobs)
        {
            // A null request, a null or empty trade list, or a blank printer name is logged as a
            // warning and nothing is printed.
            if (PrintJobs == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "PrintTradeTickets:Argument PrintJobs is null");
                return;
            }

            if (PrintJobs.TradeTickets == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "PrintTradeTickets:PrintJobs-TradeTickets is null");
                return;
            }

            // Count() enumerates the sequence, so a lazily produced TradeTickets is iterated here,
            // again in the start log below, and again in the loop.
            if (PrintJobs.TradeTickets.Count() <= 0)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "PrintTradeTickets:PrintJobs-TradeTickets count is 0");
                return;
            }

            if (String.IsNullOrWhiteSpace(PrintJobs.Printer))
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "PrintTradeTickets:PrintJobs-Printer is null or empty");
                return;
            }

            Action<object> printTradeTicket = new Action<object>((Parameter) =>
            {
                // The thread's parameter is the same PrintJobs passed to Start below; this check
                // guards the object-typed lambda signature.
                if (!(Parameter is PrintJobs))
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "PrintTradeTickets:Argument Parameter is not type of PrintJobs");
                    return;
                }

                PrintJobs printJobs = Parameter as PrintJobs;
                try
                {
                    PrintJob asyncPrintJob;
                    // Each trade becomes a PrintJob for the batch printer; because asyncPrintJob
                    // is typed PrintJob, the call binds to the private overload, so batch tickets
                    // skip the duplicate-key check and aren't added to printedTradeKeys.
                    foreach (Trade trade in printJobs.TradeTickets)
                    {
                        asyncPrintJob = new PrintJob()
                        {
                            Trade = trade,
                            Printer = PrintJobs.Printer
                        };

                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "PrintTradeTickets:Printing done trade ticket " + trade.TradeId);
                        // Each call blocks until its child process exits, so tickets print one
                        // after another in list order.
                        Print(asyncPrintJob);
                    }
                }
                catch (Exception exp)
                {
                    // An exception escaping a single print ends the loop, and the trades after it
                    // are not printed.
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.ERROR, "Failed to print user selected done trade tickets");
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to print user selected done trade tickets", exp);
                }
            });

            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, String.Format("PrintTradeTickets:Printing done trade tickets starts\tTrade Tickets: {0}\tSelected Printer: {1}",
                PrintJobs.TradeTickets.Count(), PrintJobs.Printer));

            // The thread is single-threaded-apartment and background, so it doesn't keep the
            // application alive on exit.
            Thread printThread = new Thread(printTradeTicket.Invoke);
            printThread.SetApartmentState(ApartmentState.STA);
            printThread.IsBackground = true;
            printThread.Start(PrintJobs);            
        }
 
        /// <summary>
        /// Prints the trade ticket for a done  trade
        /// </summary>
        /// <param name="TradeTickets"></param>
        public void PrintDoneTradeTickets(IEnumerable<Trade> TradeTickets)
        {
            // Null or empty input returns at once without starting a thread.
            if (TradeTickets == null || TradeTickets.Count() < 1)
            {
                return;
            }

            Action<object> printTradeTicket = new Action<object>((Parameter) =>
            {
                // The lambda reads the captured TradeTickets rather than its parameter; both are
                // the same sequence passed to Start.
                if (Parameter is IEnumerable<Trade>)
                {
                    try
                    {
                        string htmlPage = string.Empty;

                        // Copied to an array once, so the sequence is enumerated a single time for
                        // indexing.
                        Trade[] tradeTickets = TradeTickets.ToArray();

                        if (tradeTickets.Length > 0)
                        {
                            // The first ticket starts the page and each later one is appended
                            // after HTML_PAGE_BREAK, e.g. three trades give doc1, break, doc2,
                            // break, doc3, with no break before the first or after the last.
                            Trade trade = tradeTickets.FirstOrDefault();
                            htmlPage = GetPrintDocument(trade);

                            for (int i = 1; i < tradeTickets.Length; i++)
                            {
                                trade = tradeTickets[i];
                                // Each trade is filled with the template for its own type, so one
                                // page can mix Spot, Outright and Swap layouts.
                                string printDoc = GetPrintDocument(trade);
                                htmlPage = htmlPage + HTML_PAGE_BREAK + printDoc;
                            }
                        }


                        // An empty combined page is logged as a failure; an exception while
                        // filling any template is logged by the catch below and ends the whole
                        // batch.
                        if (!String.IsNullOrEmpty(htmlPage))
                        {
                            int tradeTicketWindowHeight = Instance().GetPrintWindowHeight(TradeTypes.Swap);

                        }
                        else
                        {
                            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.ERROR, "Failed to print trade tickets");
                        }
                    }
                    catch (Exception exp)
                    {
                        MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to print done trade tickets ", exp);
                    }
                }
            });

            // Unlike the other batch methods, this thread keeps the default apartment state.
            Thread printThread = new Thread(printTradeTicket.Invoke);
            printThread.IsBackground = true;
            printThread.Start(TradeTickets);
            
        }

        /// <summary>
        /// Prints the trade ticket for a done  trade using WPF
        /// </summary>
        public void PrintWPFDoneTradeTickets(PrintJobs PrintJobs)
        {
            // Validation matches Print(PrintJobs): a null request, a null or empty trade list, or
            // a blank printer name is logged and nothing is printed; PrintServer is not checked.
            if (PrintJobs == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "PrintWPFDoneTradeTickets:Argument PrintJobs is null");
                return;
            }

            if (PrintJobs.TradeTickets == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "PrintWPFDoneTradeTickets:Argument PrintJobs-TradeTickets is null");
                return;
            }

            if (PrintJobs.TradeTickets.Count() <= 0)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "PrintWPFDoneTradeTickets:Argument PrintJobs-TradeTickets count is 0");
                return;
            }

            if (String.IsNullOrWhiteSpace(PrintJobs.Printer))
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "PrintWPFDoneTradeTickets:Argument PrintJobs-Printer is null or empty");
                return;
            }

            System.Action<object> printTradeTicket = new System.Action<object>((Parameter) =>
            {
                // The lambda runs only with the PrintJobs passed to Start, so this return guards
                // the object parameter.
                if (Parameter == null || !(Parameter is PrintJobs))
                {
                    return;
                }

                try
                {
                    PrintJobs printJobs = Parameter as PrintJobs;
                    Trade[] tradeTickets = printJobs.TradeTickets.ToArray();
                    if (tradeTickets.Length > 0)
                    {
                        // The FixedDocument collects one page per trade, each from a fresh
                        // TradeTicketControl, so the whole batch goes to the printer as a single
                        // job.
                        FixedDocument doc = new FixedDocument();

                        Trade trade = tradeTickets.FirstOrDefault();
                        TradeTicketControl tradeTicketControl = TradeTicketControl.CreateTradeTicketControl(trade, false);

                        PageContent pageContent = tradeTicketControl.GetPrintPage();
                        doc.Pages.Add(pageContent);

                        // Each page is logged with the trade's GetKey value, e.g. O1|T7|BUY.
                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "Page is created for trade ticket " + GetKey(trade));

                        for (int i = 1; i < tradeTickets.Length; i++)
                        {
                            trade = tradeTickets[i];
                            tradeTicketControl = TradeTicketControl.CreateTradeTicketControl(trade, false);
                            pageContent = tradeTicketControl.GetPrintPage();

                            doc.Pages.Add(pageContent);

                            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "Page is created for trade ticket " + GetKey(trade));
                        }

                        PrintDialog pd = new PrintDialog();
                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "Printer: " + printJobs.Printer);
                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.WARN, "Print Server: " + printJobs.PrintServer);

                        // When PrintServer and Printer differ, the queue is looked up by printer
                        // name on the named server, e.g. server \\host with printer Q1; when they
                        // are equal, for instance both Q1, the local machine's print server is
                        // used with that printer name.
                        if (printJobs.PrintServer != printJobs.Printer)
                        {
                            PrintServer printServer = new PrintServer(printJobs.PrintServer);
                            PrintQueue printQueue = printServer.GetPrintQueue(printJobs.Printer);
                            pd.PrintQueue = printQueue;
                        }
                        else
                        {
                            pd.PrintQueue = new PrintQueue(new PrintServer(), printJobs.Printer);
                        }

                        // Prints without showing the dialog, as the job titled "Done Trade
                        // Tickets"; any failure while building pages or printing is logged and not
                        // retried.
                        pd.PrintDocument(doc.DocumentPaginator, "Done Trade Tickets");
                    }
                }
                catch (Exception exp)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to print done trade tickets ", exp);
                }
                return;
            });

            System.Threading.Thread printThread = new System.Threading.Thread(printTradeTicket.Invoke);
            // WPF objects such as FixedDocument, PageContent and PrintDialog must be created on an
            // STA thread, so the apartment is set before Start; IsBackground lets the application
            // exit without waiting for the print.
            printThread.SetApartmentState(System.Threading.ApartmentState.STA);
            printThread.IsBackground = true;
            printThread.Start(PrintJobs);
        }

        private string GetPrintDocument(Trade Trade)
        {
            // Picks the template for the trade's own type and fills it; a null trade throws at the
            // TradeType read.
            return GetPrintDocument(Trade, GetTradeTicketPrintTemplate(Trade.TradeType));
        }

        /// <summary>
        /// Fills the given trade ticket template with the trade's details (also used by the trade
        /// ticket view, which passes the template of its trade type).
        /// </summary>
        public string GetPrintDocument(Trade Trade, string printTemplateStr)
        {
            TradeTypes tradeType = Trade.TradeType;
            // AppData.OptionsObj must be an Options with a non-null FXIOptionsObj, or the
            // time-zone checks below throw NullReferenceException.
            Options options = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            // Labels are the customer account, the localized buys or sells text and a colon, e.g.
            // account A1 with text Buys gives "A1 Buys:".
            String accountBuys = Trade.CustomerAccount + " " + MessageDisplayUtils.Instance.GetDisplayText("BUYS_TEXT_PROPER_CASE") + ":";
            String accountSells = Trade.CustomerAccount + " " + MessageDisplayUtils.Instance.GetDisplayText("SELLS_TEXT_PROPER_CASE") + ":";

            String buys;
            String buysAmount;
            String sells;
            String sellsAmount;

            // CurrencyPair splits CcyPair into the base and variable currencies used in the leg
            // lines.
            CurrencyPair ccyPair = new CurrencyPair(Trade.CcyPair);

            // The account's side decides which currency and amount go on each line: for a Buy with
            // base EUR and variable USD, $BUYS$ gets EUR with DisplayBaseAmount and $SELLS$ gets
            // USD with DisplayTermAmount; a Sell swaps both pairs, and any side other than Buy
            // takes the Sell branch.
            if (Trade.BuySell == OrderSides.Buy)
            {
                buys = ccyPair.BaseCurrency;
                buysAmount = Trade.DisplayBaseAmount;

                sells = ccyPair.VariableCurrency;
                sellsAmount = Trade.DisplayTermAmount;
            }
            else // Sell
            {
                sells = ccyPair.BaseCurrency;
                sellsAmount = Trade.DisplayBaseAmount;

                buys = ccyPair.VariableCurrency;
                buysAmount = Trade.DisplayTermAmount;
            }

            String rptGenDateTime = string.Empty;
            // The configured time zone picks the clock: UTC reads the current UTC time and adds
            // (UTC), any other setting reads local time and adds (Local); both use an abbreviated
            // weekday, day without a leading zero, abbreviated month, four-digit year and 24-hour
            // time.
            if (options.FXIOptionsObj.ApplicationTimeZone == ApplicationTimeZones.UTC)
            {
                DateTime currentDateTime = CommonUtils.GetCurrentDateTimeInUtc();
                rptGenDateTime = currentDateTime.ToString("ddd, d MMM yyyy HH:mm:ss") + " (UTC)";
            }
            else
            {
                DateTime currentDateTime = CommonUtils.GetCurrentDateTime();
                rptGenDateTime = currentDateTime.ToString("ddd, d MMM yyyy HH:mm:ss") + " (Local)";
            }

            String farBuys;
            String farSells;

            // Far amounts follow the same side rule as the near leg and are later paired with the
            // near leg's currencies, so for a Buy $FAR_BUYS$ is the base currency followed by
            // DisplayFarBaseAmount.
            if (Trade.BuySell == OrderSides.Buy)
            {
                farBuys = Trade.DisplayFarBaseAmount;
                farSells = Trade.DisplayFarTermAmount;
            }
            else // Sell
            {
                farSells = Trade.DisplayFarBaseAmount;
                farBuys = Trade.DisplayFarTermAmount;
            }

            // A blank or whitespace UTI prints as N/A in $UTI$; $NEAR_UTI$ below takes Trade.UTI
            // unchanged.
            String uti = Trade.UTI;
            if (String.IsNullOrWhiteSpace(uti))
            {
                uti = "N/A";
            }


            // Execution time gets the same (UTC) or (Local) suffix as the generation time, chosen
            // by the same option.
            String executionDateTime = Trade.DisplayExecutionTime + (options.FXIOptionsObj.ApplicationTimeZone == ApplicationTimeZones.UTC ? " (UTC)" : " (Local)");
            // Placeholders are filled with String.Replace, which is case-sensitive and replaces
            // every occurrence; a placeholder missing from the template is ignored, and a null
            // value removes the placeholder.
            printTemplateStr = printTemplateStr.Replace("$EXECUTION_DATE_TIME$", executionDateTime);

            printTemplateStr = printTemplateStr.Replace("$TRADE_TYPE$", Trade.DisplayTradeType);
            printTemplateStr = printTemplateStr.Replace("$ORGANIZATION$", Trade.CustomerOrg);
            printTemplateStr = printTemplateStr.Replace("$ACCOUNT$", Trade.CustomerAccount);


            printTemplateStr = printTemplateStr.Replace("$USER$", Trade.Trader);
            printTemplateStr = printTemplateStr.Replace("$ORDER_ID$", Trade.OrderId);
            printTemplateStr = printTemplateStr.Replace("$TRADE_ID$", Trade.TradeId);
            printTemplateStr = printTemplateStr.Replace("$TRADE_DATE$", Trade.DisplayTradeDate);
            printTemplateStr = printTemplateStr.Replace("$VALUE_DATE$", Trade.DisplayValueDate);
            printTemplateStr = printTemplateStr.Replace("$CPTY_ID$", Trade.CptyTradeId);
            // Maker trades print the localized maker text; all others print the taker text.
            printTemplateStr = printTemplateStr.Replace("$MAKER_TAKER$", Trade.Maker ? MessageDisplayUtils.Instance.GetDisplayText("MAKER_TEXT_PROPER_CASE") : MessageDisplayUtils.Instance.GetDisplayText("TAKER_TEXT_PROPER_CASE"));
            printTemplateStr = printTemplateStr.Replace("$CCY_PAIR$", Trade.CcyPair);
            printTemplateStr = printTemplateStr.Replace("$ACCOUNT_BUYS$", accountBuys);
            // Tokens that share a word, such as $ACCOUNT$ and $ACCOUNT_BUYS$ or $RATE$ and
            // $SPOT_RATE$, never collide because each token includes its surrounding dollar signs,
            // so their replacement order doesn't matter.
            printTemplateStr = printTemplateStr.Replace("$BUYS$", buys + " " + buysAmount);
            printTemplateStr = printTemplateStr.Replace("$ACCOUNT_SELLS$", accountSells);
            printTemplateStr = printTemplateStr.Replace("$SELLS$", sells + " " + sellsAmount);

            // $SPOT_RATE$ is filled for Spot and Outright here and for Swap and Drawn in the
            // branch below; for any other type the token stays in the output.
            if (tradeType == TradeTypes.Spot || tradeType == TradeTypes.Outright)
            {
                printTemplateStr = printTemplateStr.Replace("$SPOT_RATE$", Trade.DisplaySpotRate);
            }

            printTemplateStr = printTemplateStr.Replace("$CPTY$", Trade.CounterParty);
            printTemplateStr = printTemplateStr.Replace("$CPTY_ACCOUNT$", Trade.CounterPartyAccount);
            printTemplateStr = printTemplateStr.Replace("$STREAM$", Trade.Stream);
            printTemplateStr = printTemplateStr.Replace("$UTI$", uti);
            printTemplateStr = printTemplateStr.Replace("$RPT_GENERATED_TIME$", rptGenDateTime);


            String copyright = BrameVan.Portable.GlobalData.ApplicationInfo.CopyrightText;
            copyright = copyright.Substring(1); //Removing '©' symbol from 'AppConstant.ApplicationCopyrightText', As header attribute of print window does not load return string.
            copyright = "&copy;" + copyright; 

            printTemplateStr = printTemplateStr.Replace("$COPY_RIGHT_TEXT$", copyright);

            // Outright adds forward points, the all-in rate and the tenor; Swap and Drawn fill
            // both legs, where the near leg repeats the main lines' labels, amounts and values and
            // the far leg uses the far amounts, rates, tenor, value date and UTI.
            if (tradeType == TradeTypes.Outright)
            {
                printTemplateStr = printTemplateStr.Replace("$FWD_POINTS$", Trade.DisplayForwardPoints);
                printTemplateStr = printTemplateStr.Replace("$RATE$", Trade.DisplayRate);
                printTemplateStr = printTemplateStr.Replace("$TENOR$", Trade.Tenor);
            }
            else if (tradeType == TradeTypes.Drawn || tradeType == TradeTypes.Swap)
            {

                printTemplateStr = printTemplateStr.Replace("$NEAR_BUYS$", buys + " " + buysAmount);
                printTemplateStr = printTemplateStr.Replace("$NEAR_ACCOUNT_BUYS$", accountBuys);
                printTemplateStr = printTemplateStr.Replace("$NEAR_ACCOUNT_SELLS$", accountSells);
                printTemplateStr = printTemplateStr.Replace("$NEAR_SELLS$", sells + " " + sellsAmount);

                printTemplateStr = printTemplateStr.Replace("$SPOT_RATE$", Trade.DisplaySpotRate);
                printTemplateStr = printTemplateStr.Replace("$NEAR_FORWARD_POINTS$", Trade.DisplayForwardPoints);
                printTemplateStr = printTemplateStr.Replace("$NEAR_RATE$", Trade.DisplayRate);
                printTemplateStr = printTemplateStr.Replace("$NEAR_TENOR$", Trade.Tenor);
                printTemplateStr = printTemplateStr.Replace("$NEAR_VALUE_DATE$", Trade.DisplayValueDate);
                printTemplateStr = printTemplateStr.Replace("$NEAR_UTI$", Trade.UTI);

                printTemplateStr = printTemplateStr.Replace("$FAR_ACCOUNT_SELLS$", accountSells);
                printTemplateStr = printTemplateStr.Replace("$FAR_ACCOUNT_BUYS$", accountBuys);
                printTemplateStr = printTemplateStr.Replace("$FAR_SELLS$", sells + " " + farSells);
                printTemplateStr = printTemplateStr.Replace("$FAR_BUYS$", buys + " " + farBuys);

                printTemplateStr = printTemplateStr.Replace("$FAR_FORWARD_POINTS$", Trade.DisplayFarForwardPoints);
                printTemplateStr = printTemplateStr.Replace("$FAR_RATE$", Trade.DisplayFarRate);
                printTemplateStr = printTemplateStr.Replace("$SWAP_POINTS$", Trade.DisplaySwapPoints);
                printTemplateStr = printTemplateStr.Replace("$FAR_TENOR$", Trade.FarTenor);
                printTemplateStr = printTemplateStr.Replace("$FAR_VALUE_DATE$", Trade.DisplayFarValueDate);
                printTemplateStr = printTemplateStr.Replace("$FAR_UTI$", Trade.FarUTI);
            }

            // Runs last, so any $APP_LOGO$ still in the template becomes the application title; a
            // marker written with the TM span after it ends up as the title followed by that span.
            printTemplateStr = printTemplateStr.Replace("$APP_LOGO$", BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle);
            return printTemplateStr;
        }
    }

    /// <summary>
    /// Carries one trade and a printer name to Print(object) or Print(PrintJob).
    /// </summary>
    public class PrintJob
    {
        /// <summary>
        /// The printer name passed to PrintHtml.exe, unless the default-printer option overrides
        /// it.
        /// </summary>
        public string Printer { get; set; }
        public Trade Trade { get; set; }
    }

    /// <summary>
    /// Batch request used by Print(PrintJobs) and PrintWPFDoneTradeTickets.
    /// </summary>
    public class PrintJobs
    {
        public IEnumerable<Trade> TradeTickets { get; set; }
        /// <summary>
        /// Read only on the WPF route, where it is compared with Printer to choose between a named
        /// print server and the local one.
        /// </summary>
        public string PrintServer { get; set; }
        public string Printer { get; set; }
    }
}
