using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Threading;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RFS;
using BrameVan.Common.RefData;
using BrameVan.Common.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using Telerik.Windows.Controls;

using PrineLia.UI;
namespace PrineLia
{
    /// <summary>
    /// A singleton coordinator class which handles the display of alerts on
    /// alert conditions
    /// </summary>
    public class AlertNotificationController
    {
        #region Private Data members...

        #region Display Notifications Related...
        /// <summary>
        /// Display Alert Controller object
        /// </summary>
        private DisplayAlertController displayAlertController;

        /// <summary>
        /// Display Alert notification Queue
        /// </summary>
        Queue<NotificationData> displayNotificationQueue;

        /// <summary>
        /// lock object for Notification queue
        /// </summary>
        private object displayLockObj = new object();

        /// <summary>
        /// Display Alert Thread
        /// </summary>
        private Thread displayAlertThread = null;

        #endregion

        /// <summary>
        /// Audio Alert Controller object
        /// </summary>
        private AudioAlertController audioAlertController;

        /// <summary>
        /// Singleton instance of this class
        /// </summary>
        private static AlertNotificationController alertNotificationController;

        /// <summary>
        /// Lock object for singleton creation
        /// </summary>
        private static object syncObj = new object();

        /// <summary>
        /// User Options object
        /// </summary>
        BrameVan.Common.RefData.Options userOptions = null;

        /// <summary>
        /// Audio Alert Thread
        /// </summary>
        private Thread audioAlertThread = null;

        /// <summary>
        /// Audio Alert notification Queue
        /// </summary>
        Queue<NotificationData> audioNotificationQueue;

        /// <summary>
        /// lock object for Notification queue
        /// </summary>
        private object audioLockObj = new object();

        /// <summary>
        /// CancellationTokenSource Object
        /// </summary>
        private CancellationTokenSource cts;

        #endregion

        #region Private Constructor...

        /// <summary>
        /// Default constructor
        /// </summary>
        private AlertNotificationController()
        {
            displayAlertController = new DisplayAlertController();
            audioAlertController = new AudioAlertController();
            displayNotificationQueue = new Queue<NotificationData>();
            audioNotificationQueue = new Queue<NotificationData>();
        }

        #endregion

        #region Public Properties

        #region Singleton and Initialization...

        /// <summary>
        /// Singleton constructor
        /// </summary>
        public static void Initialize()
        {
            // The lock makes sure that two threads calling Initialize at once still create only
            // one instance. Instance returns null until Initialize has run.
            lock (syncObj)
            {
                if (alertNotificationController == null)
                {
                    alertNotificationController = new AlertNotificationController();
                }
            }
        }

        /// <summary>
        /// Singleton property
        /// </summary>
        public static AlertNotificationController Instance
        {
            get { return alertNotificationController; }
        }


        /// <summary>
        /// Post Login initialization of this class
        /// </summary>
        public void InitializePostLogin(System.Windows.Controls.MediaElement MediaElementObj)
        {
            // This is cached at login. OnTradesProcessed reads AppData.OptionsObj again for each
            // trade, so the auto-print setting there reflects the current options.
            userOptions = AppData.OptionsObj as BrameVan.Common.RefData.Options;

            /// Post login initialization of display and audio controllers
            displayAlertController.InitializePostLogin();
            audioAlertController.IntializePostLogin(MediaElementObj);

            /// Initialize notification queue and its thread....
            displayNotificationQueue.Clear();
            audioNotificationQueue.Clear();

            // A new token is made on every post-login call, so threads started after an earlier
            // ReleaseResources are not handed a token that is already cancelled.
            cts = new CancellationTokenSource();

            /// Display alert Notification processing Thread...
            ParameterizedThreadStart threadPrgs = new ParameterizedThreadStart(ProcessDisplayAlerts);
            displayAlertThread = new Thread(threadPrgs);
            // Background threads do not keep the process alive when the application closes.
            displayAlertThread.IsBackground = true;

            displayAlertThread.Start(cts.Token);

            /// Audio alert Notification processing Thread...
            threadPrgs = new ParameterizedThreadStart(ProcessAudioAlerts);
            audioAlertThread = new Thread(threadPrgs);
            audioAlertThread.IsBackground = true;

            audioAlertThread.Start(cts.Token);
            
            /// Subscribe to control events...
            SubscribeToControlEvents();

            /// Subscribe to data events...
            SubscribeToDataEvents();
        }

        #endregion

        #endregion

        #region Public Methods...

        /// <summary>
        /// Place alert at a queue
        /// </summary>
        public void Notify(NotificationData NotificationData)
        {
            // A null notification is ignored, so the worker threads never dequeue null from these
            // calls.
            if (NotificationData == null)
            {
                return;
            }

            // Each item goes into both queues, each under its own lock and with its own Pulse.
            // This lets the display and audio threads run independently, so a slow sound never
            // delays a pop-up.
            lock (displayLockObj)
            {
                // EnQueue the Notification into Notification Queue
                displayNotificationQueue.Enqueue(NotificationData);
                // Fire Notification
                System.Threading.Monitor.Pulse(displayLockObj);
            }

            lock (audioLockObj)
            {
                // EnQueue the Notification into Notification Queue
                audioNotificationQueue.Enqueue(NotificationData);
                // Fire Notification
                System.Threading.Monitor.Pulse(audioLockObj);
            }
        }


        /// <summary>
        /// To release objects
        /// </summary>
        public void ReleaseResources()
        {
            try
            {
                // Detaches from the display controller before releasing it, so no ticket or fill
                // request is forwarded after shutdown.
                displayAlertController.OrderFillAtMarketRequested -= OnOrderFillAtMarketRequested;
                displayAlertController.PrintTradeTicket -= OnPrintTradeTicketRequested;
                displayAlertController.ShowTradeTicket -= OnShowTradeTicketRequested;

                displayAlertController.ReleaseResources();

                audioAlertController.ReleaseResources();

                HtmlTradeTicketPrinter.Instance().ReleaseResources();

                OrderBook.ESPOrderBookInstance.TradesProcessed -= OnTradesProcessed;
                OrderBook.ESPOrderBookInstance.OrderSubmissionPending -= OnOrderSubmissionPending;
                OrderBook.ESPOrderBookInstance.OrderCancelled -= OnOrderCancelled;
                OrderBook.ESPOrderBookInstance.OrderPending -= OnOrderPending;
                RFSRequestManager.Instance.TradesProcessed -= OnTradesProcessed;                
                
                // Cancel is called under the display lock and followed by a Pulse, so a thread
                // sitting in Monitor.Wait wakes at once instead of waiting out its 3000 ms
                // timeout.
                lock (displayLockObj)
                {
                    if (cts != null)
                    {
                        // Ask the thread to finish
                        this.cts.Cancel();
                    }

                    System.Threading.Monitor.Pulse(displayLockObj);
                }

                // This wakes the audio thread so it sees the token that was cancelled above. Both
                // threads share the same token.
                lock (audioLockObj)
                {
                    System.Threading.Monitor.Pulse(audioLockObj);
                }

                if (displayAlertThread != null)
                {
                    if (displayAlertThread.IsAlive == true)
                    {
                        // Each worker gets up to 100 ms to leave its loop on its own before Abort
                        // is called.
                        displayAlertThread.Join(100);
                        displayAlertThread.Abort();
                        displayAlertThread = null;
                    }
                }

                if (audioAlertThread != null)
                {
                    if (audioAlertThread.IsAlive == true)
                    {
                        audioAlertThread.Join(100);
                        audioAlertThread.Abort();
                        audioAlertThread = null;
                    }
                }

                // Unsubscribe to Chief dealer message events...
                if (AppData.IsChiefDealerUser == true)
                {
                    ChiefDealerMessageController.Instance.TradesProcessed -=
                        new EventHandler<TradesProcessedEventArgs>(OnTradesProcessed);
                }

                // Clear the notification queue...
                Clear();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Sets the Singleton object to null
                alertNotificationController = null;
            }
        }


        /// <summary>
        /// Clears both display and audio alert elements
        /// </summary>
        public void Clear()
        {
            //Clears display alerts
            if (displayNotificationQueue != null)
            {
                // This runs without taking the queue locks, and after the worker threads have been
                // stopped.
                displayNotificationQueue.Clear();
            }

            //Clears audio alerts
            if (audioNotificationQueue != null)
            {
                audioNotificationQueue.Clear();
            }            
        }

        /// <summary>
        /// Apply Theme
        /// </summary>
        public void ApplyTheme()
        {
            displayAlertController.ApplyTheme();
        }

        #endregion

        #region Events...

        /// <summary>
        /// Order fill at market requested
        /// </summary>
        public event EventHandler<FillAtMarktEventArgs> OrderFillAtMarketRequested;

        /// <summary>
        /// Order fill at market requested
        /// </summary>
        private void OnOrderFillAtMarketRequested(object sender, FillAtMarktEventArgs e)
        {
            // Requests from the display controller are passed on with the original sender. If
            // nothing is subscribed, the request is dropped.
            if (OrderFillAtMarketRequested != null)
            {
                OrderFillAtMarketRequested(sender, e);
            }
        }

        /// <summary>
        /// Show trade ticket event
        /// </summary>
        public event EventHandler<TradeTicketEventArgs> ShowTradeTicket;

        /// <summary>
        /// Show trade ticket event
        /// </summary>
        private void OnShowTradeTicketRequested(object sender, TradeTicketEventArgs e)
        {
            if (ShowTradeTicket != null)
            {
                ShowTradeTicket(sender, e);
            }
        }

        /// <summary>
        /// Print Trade ticket event
        /// </summary>
        public event EventHandler<TradeTicketEventArgs> PrintTradeTicket;

        /// <summary>
        /// Print Trade ticket event
        /// </summary>
        private void OnPrintTradeTicketRequested(object sender, TradeTicketEventArgs e)
        {
            if (PrintTradeTicket != null)
            {
                PrintTradeTicket(sender, e);
            }
        }

        /// <summary>
        /// Event handler for an order pending event
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void OnOrderPending(Object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || e.OrderObj == null)
            {
                return;
            }

            NotificationData notificationData = new NotificationData
            {
                AlertEvent = TradeAlertEvents.OrderPending,
                OrderObj = e.OrderObj
            };

            // The order id is logged so a pending-order alert can be traced back to the order that
            // raised it.
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Adding order pending to alert notification queue, reference Id " + e.OrderObj.OrderId);
            this.Notify(notificationData);
        }

        /// <summary>
        /// Event handler for an order cancelled event
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void OnOrderCancelled(Object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || e.OrderObj == null)
            {
                return;
            }

            NotificationData notificationData = null;
            // Only the OrderTCS, OrderCanceled and Expired states raise an alert. A cancel event
            // in any other state is dropped. OrderTCS and OrderCanceled both name Cancelled, the
            // state a cancelled order and a trade cancellation that closes it end in, and both
            // alerts are the cancellation alert.
            if (e.OrderObj.OrderState == OrderStates.OrderTCS)
            {
                notificationData = new NotificationData
                {
                    AlertEvent = TradeAlertEvents.TradeCanceled,
                    OrderObj = e.OrderObj
                };
            }
            else if (e.OrderObj.OrderState == OrderStates.OrderCanceled)
            {
                notificationData = new NotificationData
                {
                    AlertEvent = TradeAlertEvents.OrderCanceled,
                    OrderObj = e.OrderObj
                };
            }
            else if (e.OrderObj.OrderState == OrderStates.Expired)
            {
                notificationData = new NotificationData
                {
                    AlertEvent = TradeAlertEvents.OrderExpired,
                    OrderObj = e.OrderObj
                };
            }

            if (notificationData == null)
            {
                return;
            }
            
            this.Notify(notificationData);
        }

        /// <summary>
        /// Event handler for an order submission pending event
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void OnOrderSubmissionPending(Object sender, OrderUpdatedEventArgs e)
        {
            if (e == null || e.OrderObj == null)
            {
                return;
            }

            NotificationData notificationData = new NotificationData
            {
                AlertEvent = TradeAlertEvents.OrderSubmissionPending,
                OrderObj = e.OrderObj
            };

            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Adding order submission pending to alert notification queue, reference Id " + e.OrderObj.OrderId);
            this.Notify(notificationData);
        }


        /// <summary>
        /// Event handler for a new trade processed event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Trades processed event args</param>
        private void OnTradesProcessed(object sender, TradesProcessedEventArgs e)
        {
            if (e == null || e.Trades == null || e.Trades.Count == 0)
            {
                return;
            }

            foreach (Trade trade in e.Trades)
            {
                // Skips trades still being executed, far legs, rejected trades, and trades
                // reloaded by the persistence order query. Only one confirmation is raised per
                // completed near-leg trade.
                if (trade == null || 
                    trade.TradingEvent == TradingEvents.TradeExecutionStarted ||
                    trade.IsFarLegTrade == true || 
                    trade.Rejected == true || 
                    trade.ReceivedInPersistenceOrderQuery == true)
                {
                    continue;
                }

                NotificationData notificationData = new NotificationData
                {
                    AlertEvent = TradeAlertEvents.TradeConfirmation,
                    TradeObj = trade,
                    OrderObj = null
                };

                this.Notify(notificationData);

                // Auto print
                BrameVan.Common.RefData.Options userOptions = AppData.OptionsObj as BrameVan.Common.RefData.Options;
                // This is checked per trade, so a batch with several confirmed trades starts one
                // print thread for each of them.
                if (userOptions.ICCOptionsObj.AutoPrintDealTicket)
                {
                    PrintJob printJob = new PrintJob();
                    printJob.Printer = userOptions.ICCOptionsObj.SelectedPrinter;
                    printJob.Trade = trade;

                    // Create a thread and call Methods as below
                    // Print job need to be executed in new STA thread.Because, the same thread shouldn't get used 
                    // even for following two method calls.
                    // a) WebBrowser.NavigateToString(htmlText)
                    // b) PrintDialog.PrintDialog.PrintDocument(resultObj.PrintDocument, "");
                    //Otherwise it will fail with an exception or wait for very long time.
                    Thread printThread = new Thread(HtmlTradeTicketPrinter.Instance().Print);
                    // The print thread is not marked as a background thread, so a print job can
                    // keep running while the application shuts down.
                    printThread.SetApartmentState(ApartmentState.STA);                    
                    printThread.Start(printJob);

                }
            }
        }

        /// <summary>
        /// Event handler for a RFS request update arguments event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">RFS request update event args</param>
        private void OnRFSRequestStateUpdated(object sender, RFSRequestUpdateEventArgs e)
        {
            if (e == null || e.RFSRequestObj == null)
            {
                return;
            }

            // Only rejected requests raise an alert. Every other state change for a request is
            // ignored.
            if (e.RFSRequestObj.RequestState != RFSRequestStates.RequestRejected)
            {
                return;
            }

            NotificationData notificationData = new NotificationData
            {
                AlertEvent = TradeAlertEvents.RFSRequestRejected,
                RFSRequestObj = e.RFSRequestObj
            };

            this.Notify(notificationData);            
        }

        #endregion

        #region Private Methods...

        /// <summary>
        /// Subscribes to control events
        /// </summary>
        private void SubscribeToControlEvents()
        {
            try
            {
                // Unsubscribe first so that repeated logins don't add duplicate handlers.
                displayAlertController.OrderFillAtMarketRequested -= OnOrderFillAtMarketRequested;
                displayAlertController.ShowTradeTicket -= OnShowTradeTicketRequested;
                displayAlertController.PrintTradeTicket -= OnPrintTradeTicketRequested;
            }
            catch (Exception ex)
            {
            }

            displayAlertController.OrderFillAtMarketRequested += OnOrderFillAtMarketRequested;
            displayAlertController.ShowTradeTicket += OnShowTradeTicketRequested;
            displayAlertController.PrintTradeTicket += OnPrintTradeTicketRequested;
        }

        /// <summary>
        /// Subscribes to data events
        /// </summary>
        private void SubscribeToDataEvents()
        {
            try
            {
                // Removing the handlers before adding them keeps repeated logins from attaching
                // the same handler twice, which would queue every event twice.
                OrderBook.ESPOrderBookInstance.TradesProcessed -= OnTradesProcessed;
                OrderBook.ESPOrderBookInstance.OrderSubmissionPending -= OnOrderSubmissionPending;
                OrderBook.ESPOrderBookInstance.OrderCancelled -= OnOrderCancelled;
                OrderBook.ESPOrderBookInstance.OrderPending -= OnOrderPending;
                RFSRequestManager.Instance.TradesProcessed -= OnTradesProcessed;
                RFSRequestManager.Instance.RFSRequestUpdated -= OnRFSRequestStateUpdated;

                // Unsubscribe to Chief dealer message events...
                if (AppData.IsChiefDealerUser == true)
                {
                    ChiefDealerMessageController.Instance.TradesProcessed -=
                        new EventHandler<TradesProcessedEventArgs>(OnTradesProcessed);
                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                // The subscriptions are in finally, so a failed unsubscribe still leaves the
                // handlers attached. The ESP order book, the RFS manager and the chief dealer
                // controller all route trades to OnTradesProcessed.
                OrderBook.ESPOrderBookInstance.TradesProcessed += OnTradesProcessed;
                OrderBook.ESPOrderBookInstance.OrderSubmissionPending += OnOrderSubmissionPending;
                OrderBook.ESPOrderBookInstance.OrderCancelled += OnOrderCancelled;
                OrderBook.ESPOrderBookInstance.OrderPending += OnOrderPending;
                RFSRequestManager.Instance.TradesProcessed += OnTradesProcessed;
                RFSRequestManager.Instance.RFSRequestUpdated += OnRFSRequestStateUpdated;

                // Subscribe to Chief dealer message events...
                if (AppData.IsChiefDealerUser == true)
                {
                    // Chief dealer trades are subscribed only for chief dealer users.
                    // ReleaseResources checks the same flag before it unsubscribes.
                    ChiefDealerMessageController.Instance.TradesProcessed +=
                        new EventHandler<TradesProcessedEventArgs>(OnTradesProcessed);
                }
            }
        }

        /// <summary>
        /// To process display alert notification
        /// </summary>               
        private void ProcessDisplayAlerts(Object Token)
        {
            CancellationToken cancelToken = (CancellationToken)Token;
            List<NotificationData> notifications;
            int alertCount;
            while (true)
            {
                try
                {
                    // A new list is made on each pass, so a batch being displayed is never changed
                    // by the next pass.
                    notifications = new List<NotificationData>();

                    // Notifications are copied out under the lock and shown after it is released.
                    // This way DisplayAlert never blocks Notify, and producers can keep queuing
                    // while alerts are on screen.
                    lock (displayLockObj)
                    {
                        while (displayNotificationQueue.Count == 0)
                        {
                            // The 3000 ms timeout wakes the thread even without a Pulse, so a
                            // cancellation is seen within about three seconds. The inner break
                            // leaves only this wait loop, and the check below ends the outer loop.
                            System.Threading.Monitor.Wait(displayLockObj, 3000);
                            if (cancelToken.IsCancellationRequested == true)
                            {
                                /* Close the Thread */
                                break;
                            }
                        }

                        // This check is needed as well as the one inside the wait loop. The break
                        // there only ends the wait, and this break is what ends the thread's outer
                        // while loop.
                        if (cancelToken.IsCancellationRequested == true)
                        {
                            /* Close the Thread */
                            break;
                        }

                        notifications.Clear();

                        if (displayNotificationQueue.Count > 0)
                        {
                            // Process all notification...
                            for (alertCount = 0; alertCount < displayNotificationQueue.Count; alertCount++)
                            {
                                notifications.Add(displayNotificationQueue.Dequeue());
                            }
                        }
                    }

                    foreach (NotificationData notificationObj in notifications)
                    {
                        // Null entries are skipped so one bad item does not end the batch. An
                        // exception is logged, and the loop goes on.
                        if (notificationObj != null)
                        {
                            displayAlertController.DisplayAlert(notificationObj);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                                                            "Exception at AlertNotificationController:ProcessDisplayAlerts", ex);
                }
            }


            MessageLogger.Instance.LogMessage("Exiting AlertNotificationController.ProcessDisplayAlerts");
        }

        /// <summary>
        /// To process audio alerts
        /// </summary>
        private void ProcessAudioAlerts(Object Token)
        {
            CancellationToken cancelToken = (CancellationToken)Token;
            NotificationData notification = null;
            while (true)
            {
                try
                {
                    lock (audioLockObj)
                    {
                        while (audioNotificationQueue.Count == 0)
                        {
                            // Same timed wait as the display thread. The audio thread is woken by
                            // Notify's Pulse or by the one in ReleaseResources, and otherwise
                            // every 3000 ms to check the token.
                            System.Threading.Monitor.Wait(audioLockObj, 3000);
                            if (cancelToken.IsCancellationRequested == true)
                            {
                                /* Close the Thread */
                                break;
                            }
                        }

                        // Ends the audio thread's outer loop. Items still queued at cancellation
                        // are never played.
                        if (cancelToken.IsCancellationRequested == true)
                        {
                            /* Close the Thread */
                            break;
                        }


                        notification = null;
                        if (audioAlertController.AudioPlaying == true)
                        {
                            // Waiting on the monitor releases the audio lock while a sound plays,
                            // so Notify can keep queuing meanwhile. The continue then re-checks
                            // the cancellation flag and whether the queue is empty before anything
                            // is dequeued.
                            System.Threading.Monitor.Wait(audioLockObj, 3000);
                            continue;
                        }

                        if (audioNotificationQueue.Count > 0)
                        {
                            notification = audioNotificationQueue.Dequeue();
                        }
                    }

                    if (notification != null)
                    {
                        audioAlertController.PlayAlert(notification);
                        // Waits for the audio controller to signal the end of playback so that
                        // sounds play one at a time. The 5000 ms cap keeps one sound that never
                        // signals from holding up the rest of the queue.
                        audioAlertController.AutoResetEventObj.WaitOne(5000);
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                                                            "Exception at AlertNotificationController:ProcessAudioAlerts", ex);
                }
            }

            MessageLogger.Instance.LogMessage("Exiting AlertNotificationController.ProcessAudioAlerts");
        }

        #endregion
    }
}
