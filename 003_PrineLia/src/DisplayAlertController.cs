/*
 * Shows pop-up alert windows for trade and order notifications, filtered by the logged-in user's
 * notification options and run on the application's UI dispatcher. DisplayAlert is the entry
 * point. It drops null or disabled notifications, re-queues itself on the dispatcher when called
 * off the UI thread, and ignores keys already shown. It then hands the notification to one window
 * builder chosen by its alert event. Each builder adds its window to activeAlertWindows and hooks
 * PreviewClosed to remove it again; ReleaseResources and ApplyTheme walk that same list, and
 * button clicks on the expired and trade-verified windows are passed on through the three public
 * events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using Telerik.Windows.Controls;
using PrineLia.UI;
using BrameVan.Common.OrderManagement;
using System.Windows.Threading;
using BrameVan.Common.RefData;
using BrameVan;

namespace PrineLia
{
    /// <summary>
    /// Holds the open alert windows and the keys already shown; every list access below runs on the
    /// dispatcher's thread or inside a window event handler.
    /// </summary>
    class DisplayAlertController
    {

        /// <summary>
        /// Matches DisplayAlert's signature so Dispatcher.BeginInvoke can queue a call back into it
        /// with the notification as its one argument.
        /// </summary>
        private delegate void DisplayAlertEventHandler(NotificationData NotificationData);

        /// <summary>
        /// Built once in the constructor and reused for every re-queued call instead of allocating
        /// a new delegate each time.
        /// </summary>
        private DisplayAlertEventHandler displayAlertEventHandler;

        /// <summary>
        /// Windows currently open. The Display* builders add to it, and OnAlertWindowPreviewClosed
        /// and ReleaseResources remove from it.
        /// </summary>
        private List<RadWindow> activeAlertWindows = new List<RadWindow>();
        /// <summary>
        /// Keys of every notification shown since the last ReleaseResources. Nothing else removes
        /// entries, so a key stays suppressed after its window is closed.
        /// </summary>
        private List<string> displayAlertKeys = new List<string>();
        /// <summary>
        /// Stays null until InitializePostLogin runs; IsAlertEnabled reads it for the
        /// option-controlled events.
        /// </summary>
        private Options userOptions = null;

        public DisplayAlertController()
        {
            this.displayAlertEventHandler = new DisplayAlertEventHandler(DisplayAlert);
        }

        public void InitializePostLogin()
        {
            // The as-cast leaves userOptions null if OptionsObj is not an Options. The option
            // lookups in IsAlertEnabled then throw inside its catch, and those alerts are not
            // shown.
            userOptions = AppData.OptionsObj as Options;
        }

        public void DisplayAlert(NotificationData NotificationDataObj)
        {
            try
            {
                if (NotificationDataObj == null)
                    return;

                // Any event not handled in IsAlertEnabled comes back false, so only the six events
                // dispatched below ever get past this check. The check also runs on the caller's
                // thread, and again after a re-queue.
                if(IsAlertEnabled(NotificationDataObj) == false)
                    return;

                Dispatcher dispatcher =  null;

                dispatcher = Application.Current.Dispatcher;

                // For example, a notification raised on a background thread is queued here. The
                // queued call re-enters DisplayAlert on the UI thread, passes the checks again and
                // continues below, so the key list and window list are only touched from that
                // thread.
                if (!dispatcher.CheckAccess())
                {
                    dispatcher.BeginInvoke(displayAlertEventHandler, NotificationDataObj);
                    return;
                }

                string NotificationKey = NotificationDataObj.GetKey();

                // Two notifications with the same GetKey value: the first opens a window, the
                // second is only logged and dropped.
                if (displayAlertKeys.Contains(NotificationKey))
                {
                    MessageLogger.Instance.LogMessage("Display Alert: Duplicate Message: " + NotificationDataObj.GetKey());
                    return;
                }

                // The key is recorded before the builder runs. If the builder returns early
                // because its order, trade or RFS payload is null, that key is still blocked from
                // now on.
                displayAlertKeys.Add(NotificationKey);

                MessageLogger.Instance.LogMessage("Display Alert: Showing Notification Window for: " + NotificationKey);

                if (NotificationDataObj.AlertEvent == TradeAlertEvents.TradeVerification)
                {
                    DisplayTradeVerficationAlert(NotificationDataObj);
                }
                else if (NotificationDataObj.AlertEvent == TradeAlertEvents.OrderExpired)
                {
                    DisplayOrderExpiredNotification(NotificationDataObj);
                }
                else if (NotificationDataObj.AlertEvent == TradeAlertEvents.OrderCancelled)
                {
                    DisplayOrderCancelledNotification(NotificationDataObj);
                }
                else if (NotificationDataObj.AlertEvent == TradeAlertEvents.OrderSubmissionPending)
                {
                    DisplayOrderSubmissionPendingAlert(NotificationDataObj);
                }
                else if (NotificationDataObj.AlertEvent == TradeAlertEvents.OrderPending)
                {
                    DisplayOrderPendingAlert(NotificationDataObj);
                }
                else if (NotificationDataObj.AlertEvent == TradeAlertEvents.TradeConfirmationDelayed)
                {
                    DisplayRFSTradeConfirmationDelayAlert(NotificationDataObj);
                }
              

            }
            catch (Exception Ex)
            {
                // Exceptions from filtering, dispatching or building a window are logged here and
                // not rethrown to the caller.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                    "Exception at DisplayAlertController:DisplayAlert", Ex);
            }
        }

        /// <summary>
        /// Closes every tracked window and empties both lists, so keys shown before become
        /// displayable again.
        /// </summary>
        public void ReleaseResources()
        {
            try
            {
                Dispatcher dispatcher =  null;

                dispatcher = Application.Current.Dispatcher;
                if (!dispatcher.CheckAccess())
                {
                    // Re-queues this method on the UI thread with no arguments, in the same way
                    // DisplayAlert re-queues itself.
                    dispatcher.BeginInvoke(new ClearUIEventHandler(ReleaseResources), null);
                    return;
                }
                if (this.activeAlertWindows == null) return;

                
                foreach (RadWindow NotificationWindow in activeAlertWindows)
                {
                    if (NotificationWindow != null)
                    {
                        // The close handler is detached before Close. If PreviewClosed were raised
                        // during Close, the handler would remove the window from
                        // activeAlertWindows while this foreach enumerates it, and a List fails
                        // enumeration once it changes.
                        NotificationWindow.PreviewClosed -= new EventHandler<WindowPreviewClosedEventArgs>(OnAlertWindowPreviewClosed);
                        NotificationWindow.Close();
                    }
                }
                // Cleared after the loop, since the closed windows were not removed one by one.
                activeAlertWindows.Clear();
                displayAlertKeys.Clear();

            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                    "Exception at DisplayAlertController:Clear", Ex);
            }
        }

        /// <summary>
        /// Re-applies the current theme to each open alert window through INotificationWindow,
        /// marshalled onto the UI thread the same way as ReleaseResources.
        /// </summary>
        public void ApplyTheme()
        {
            try
            {
                Dispatcher dispatcher =  null;

                dispatcher = Application.Current.Dispatcher;
                if (!dispatcher.CheckAccess())
                {
                    dispatcher.BeginInvoke(new ClearUIEventHandler(ApplyTheme), null);
                    return;
                }
                if (this.activeAlertWindows == null) return;
                

                foreach (RadWindow NotificationWindow in activeAlertWindows)
                {
                    // The direct cast throws InvalidCastException for a window that does not
                    // implement INotificationWindow. The catch below logs it, and the remaining
                    // windows are skipped.
                    INotificationWindow window = (INotificationWindow)NotificationWindow;
                    if (window == null) return;

                    window.ApplyTheme();
                }

            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                    "Exception at DisplayAlertController:Clear", Ex);
            }
        }

        /// <summary>
        /// Keeps activeAlertWindows in step with windows the user closes. The notification's key
        /// stays in displayAlertKeys.
        /// </summary>
        void OnAlertWindowPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            RadWindow AlertWindow = sender as RadWindow;

            if ((activeAlertWindows != null) && (AlertWindow != null) && activeAlertWindows.Contains(AlertWindow))
            {
                lock (activeAlertWindows)
                {
                    activeAlertWindows.Remove(AlertWindow);
                }
            }
        }

        void OnOrderFillAtMarketRequested(object sender, EventArgs e)
        {
            // Raised by the expired-order window; anything else as sender is ignored.
            FXIOrderExpiredNotificationWindow ExpiredWindow = sender as FXIOrderExpiredNotificationWindow;

            if (ExpiredWindow == null)
                return;

            FillAtMarktEventArgs eargs = new FillAtMarktEventArgs();
            eargs.OrderObj = ExpiredWindow.OrderObj;
            eargs.ViewId = string.Empty;
            // FilledAmountReceived of 0 selects the first channel string; any other value, for
            // example a partly filled order, selects the second.
            if (ExpiredWindow.OrderObj.FilledAmountReceived == 0)
                eargs.TradeChannel = "OCX/DT/ENA/FM";
            else
                eargs.TradeChannel = "OCX/DT/EPA/FM";
            eargs.ViewId = "ALERT";

            // The event is raised only when there are subscribers, but the window is closed either
            // way. Closing raises PreviewClosed, which takes the window off the tracked list.
            if (this.OrderFillAtMarketRequested != null)
            {
                this.OrderFillAtMarketRequested(this, eargs);
            }
            ExpiredWindow.Close();
        }

        /// <summary>
        /// The verification window is closed before the trade data is checked, so a click with
        /// missing data still dismisses the window.
        /// </summary>
        void OnPrintTradeTicketRequested(object sender, TradeTicketEventArgs e)
        {
            FXITradeVerifiedNotificationWindow VerificationWindow = sender as FXITradeVerifiedNotificationWindow;
            if (VerificationWindow != null)
            {
                VerificationWindow.Close();
            }

            if (e == null || e.TradeObj == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR,
                    "Display Alert: User Clicked on Print trade details button, Trade Object is null:");
                return;
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Display Alert: User Clicked on  Print trade details button:" + e.TradeObj.OrderId + "|" + e.TradeObj.TradeId);


            // Subscribers get this controller as the sender and the window's TradeTicketEventArgs
            // unchanged.
            if (this.PrintTradeTicket != null)
                this.PrintTradeTicket(this, e);
        }

        void OnShowTradeTicketRequested(object sender, TradeTicketEventArgs e)
        {
            // Unlike the print handler, this one is wrapped so an exception from a ShowTradeTicket
            // subscriber is logged rather than propagated.
            try
            {
                FXITradeVerifiedNotificationWindow VerificationWindow = sender as FXITradeVerifiedNotificationWindow;
                if (VerificationWindow != null)
                {
                    VerificationWindow.Close();
                }
                if (e == null || e.TradeObj == null)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR,
                        "Display Alert: User Clicked on show trade details button, Trade Object is null:");
                    return;
                }
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Display Alert: User Clicked on show trade details button:" + e.TradeObj.OrderId + "|" + e.TradeObj.TradeId);
                if (this.ShowTradeTicket != null)
                    this.ShowTradeTicket(this, e);
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                    "Exception at DisplayAlertController.OnShowTradeTicketRequested.", Ex);
            }
        }

        /// <summary>
        /// Decides from userOptions and the trade's details whether an alert may be shown. On an
        /// exception it returns whatever AlertEnabled held at that moment, which is false only if
        /// nothing had been assigned yet.
        /// </summary>
        private bool IsAlertEnabled(NotificationData NotificationDataObj)
        {
            TradeAlertEvents AlertEvent = NotificationDataObj.AlertEvent;
            bool AlertEnabled = false;

            try
            {
                if (AlertEvent == TradeAlertEvents.TradeVerification)
                {
                    // Option lookups throw if userOptions or any object along this chain is null;
                    // the empty catch then ends the check.
                    DealAlert tradeVerificationAlert = userOptions.ICCOptionsObj.NotificationOptionsObj.TradeVerificationAlert;

                    AlertEnabled = tradeVerificationAlert.DisplayMessageBox;
                    if(AlertEnabled == false)
                        return AlertEnabled;

                    // Trades whose TradingEvent is neither RFS nor ESP keep the DisplayMessageBox
                    // result.
                    if(NotificationDataObj.TradeObj.TradingEvent == TradingEvents.RFS)
                        AlertEnabled = tradeVerificationAlert.AlertForRFS;
                    else if(NotificationDataObj.TradeObj.TradingEvent == TradingEvents.ESP)
                        AlertEnabled = tradeVerificationAlert.AlertForESP;
                    
                    if( AlertEnabled == false)
                        return AlertEnabled;

                    // && binds tighter than ||, so the test reads (own trader and own org) or
                    // (customer-trade alerts and Maker). A trade by another trader in the same org
                    // with Maker false is hidden here but shown in the branch below, which needs
                    // only the org match.
                    if(tradeVerificationAlert.AlertsForOrganization == false)
                    {
                        if((NotificationDataObj.TradeObj.Trader == UserInfo.UserName) &&
                           (NotificationDataObj.TradeObj.CustomerOrg == UserInfo.OrganizationName) ||
                           ( tradeVerificationAlert.AlertForCustomerTrades && NotificationDataObj.TradeObj.Maker))
                        {
                            AlertEnabled = true;
                        }
                        else
                        {
                            AlertEnabled = false;
                        }
                    }
                    else
                    {
                        if ((NotificationDataObj.TradeObj.CustomerOrg == UserInfo.OrganizationName) ||
                            (tradeVerificationAlert.AlertForCustomerTrades && NotificationDataObj.TradeObj.Maker))
                        {
                            AlertEnabled = true;
                        }
                        else
                        {
                            AlertEnabled = false;
                        }
                    }
                    
                }
                else if(AlertEvent == TradeAlertEvents.OrderPending || 
                        AlertEvent == TradeAlertEvents.OrderSubmissionPending ||
                        AlertEvent == TradeAlertEvents.TradeConfirmationDelayed)
                {
                    // These three events ignore the user options and are always enabled.
                    AlertEnabled = true;
                }
                else if (AlertEvent == TradeAlertEvents.OrderCancelled)
                {
                    // Cancelled and expired orders each follow their own DisplayMessageBox
                    // setting.
                    AlertEnabled = userOptions.ICCOptionsObj.NotificationOptionsObj.OrderCancellationAlert.DisplayMessageBox;
                }
                else if(AlertEvent == TradeAlertEvents.OrderExpired)
                {
                    AlertEnabled = userOptions.ICCOptionsObj.NotificationOptionsObj.OrderExpiryAlert.DisplayMessageBox;
                }
            }
            catch
            {

            }
            return AlertEnabled;
        }

        /// <summary>
        /// Every builder follows the same steps: it returns without a window if its payload is
        /// null, then makes the window topmost, centred and ownerless, tracks it and shows it with
        /// the non-modal Show.
        /// </summary>
        private void DisplayOrderSubmissionPendingAlert(NotificationData NotificationDataObj)
        {
            if (NotificationDataObj.OrderObj == null)
                return;

            FXIOrderSubmissionPendingAlertWindow NotificationWindow = 
                new FXIOrderSubmissionPendingAlertWindow(NotificationDataObj.OrderObj);

            NotificationWindow.IsTopmost = true;
            NotificationWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            NotificationWindow.PreviewClosed += new EventHandler<WindowPreviewClosedEventArgs>(OnAlertWindowPreviewClosed);
            NotificationWindow.Owner = null;
            // The window is tracked before Show, so a close raised at any point after showing
            // finds it in the list.
            activeAlertWindows.Add(NotificationWindow);
            NotificationWindow.Show();
            
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO,
                "Order submission pending alert shown to user for reference Id " + NotificationDataObj.OrderObj.OrderId);
        }

        /// <summary>
        /// Unlike the other builders, this one catches its own exceptions, because wiring the
        /// ticket buttons adds more steps.
        /// </summary>
        private void DisplayTradeVerficationAlert(NotificationData NotificationDataObj)
        {
            try
            {
                if (NotificationDataObj.TradeObj == null)
                    return;

                FXITradeVerifiedNotificationWindow NotificationWindow = new FXITradeVerifiedNotificationWindow(NotificationDataObj.TradeObj);
                NotificationWindow.IsTopmost = true;
                NotificationWindow.IsTopmost = true;
                NotificationWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                NotificationWindow.PreviewClosed += new EventHandler<WindowPreviewClosedEventArgs>(OnAlertWindowPreviewClosed);

                // The window's show and print ticket buttons are passed on through this
                // controller's ShowTradeTicket and PrintTradeTicket events.
                NotificationWindow.ShowTradeTicket += new EventHandler<TradeTicketEventArgs>(OnShowTradeTicketRequested);
                NotificationWindow.PrintTradeTicket += new EventHandler<TradeTicketEventArgs>(OnPrintTradeTicketRequested);
                NotificationWindow.Owner = null;
                activeAlertWindows.Add(NotificationWindow);

                NotificationWindow.Show();
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR,
                    NotificationDataObj.TradeObj.TradeId + " Trade Verification Alert was displayed.");
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,
                    "Exception at DisplayAlertController:DisplayTradeVerficationAlert", Ex);
            }
        }

        private void DisplayOrderExpiredNotification(NotificationData NotificationDataObj)
        {
            if (NotificationDataObj.OrderObj == null)
                return;

            FXIOrderExpiredNotificationWindow NotificationWindow = new FXIOrderExpiredNotificationWindow(NotificationDataObj.OrderObj);
            NotificationWindow.PreviewClosed += new EventHandler<WindowPreviewClosedEventArgs>(OnAlertWindowPreviewClosed);

            // Lets the expired window's fill-at-market action reach OrderFillAtMarketRequested
            // through OnOrderFillAtMarketRequested.
            NotificationWindow.OrderFillAtMarketRequested += new EventHandler(OnOrderFillAtMarketRequested);


            activeAlertWindows.Add(NotificationWindow);
            NotificationWindow.IsTopmost = true;

            NotificationWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            NotificationWindow.Owner = null;
            NotificationWindow.Show();
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO,
                "Order Expired alert shown to user for reference Id " + NotificationDataObj.OrderObj.OrderId);
        }

        /// <summary>
        /// Same steps as the expired-order builder, without the fill-at-market wiring.
        /// </summary>
        private void DisplayOrderCancelledNotification(NotificationData NotificationDataObj)
        {
            if (NotificationDataObj.OrderObj == null)
                return;

            FXIOrderCancelledNotificationWindow NotificationWindow =
                new FXIOrderCancelledNotificationWindow(NotificationDataObj.OrderObj);

            NotificationWindow.PreviewClosed += new EventHandler<WindowPreviewClosedEventArgs>(OnAlertWindowPreviewClosed);

            activeAlertWindows.Add(NotificationWindow);

            NotificationWindow.IsTopmost = true;

            NotificationWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            NotificationWindow.Owner = null;
            NotificationWindow.Show();
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO,
                "Order Expired alert shown to user for reference Id " + NotificationDataObj.OrderObj.OrderId);
        }

        /// <summary>
        /// The log line records the order's filled, unfilled and pending amounts along with its Id.
        /// </summary>
        private void DisplayOrderPendingAlert(NotificationData NotificationDataObj)
        {
            if (NotificationDataObj.OrderObj == null)
                return;

            FXIOrderPendingAlertWindow NotificationWindow =
                new FXIOrderPendingAlertWindow(NotificationDataObj.OrderObj);

            NotificationWindow.IsTopmost = true;
            NotificationWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            NotificationWindow.PreviewClosed += new EventHandler<WindowPreviewClosedEventArgs>(OnAlertWindowPreviewClosed);

            activeAlertWindows.Add(NotificationWindow);

            NotificationWindow.Owner = null;
            NotificationWindow.Show();
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO,
                "Pending Order alert shown to user for reference Id " + NotificationDataObj.OrderObj.OrderId + "|"
                + NotificationDataObj.OrderObj.DisplayFilledAmountReceived + "|"
                + NotificationDataObj.OrderObj.DisplayUnfilledAmountReceived + "|" + NotificationDataObj.OrderObj.PendingAmount);
        }

        /// <summary>
        /// Builds the window from RFSRequestObj rather than OrderObj and logs its TransactionId.
        /// </summary>
        private void DisplayRFSTradeConfirmationDelayAlert(NotificationData NotificationDataObj)
        {
            if (NotificationDataObj.RFSRequestObj == null)
                return;

            FXITradeConfirmationDelayedAlertWindow NotificationWindow =
                new FXITradeConfirmationDelayedAlertWindow(NotificationDataObj.RFSRequestObj);

            NotificationWindow.IsTopmost = true;
            NotificationWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            NotificationWindow.PreviewClosed += new EventHandler<WindowPreviewClosedEventArgs>(OnAlertWindowPreviewClosed);

            activeAlertWindows.Add(NotificationWindow);

            NotificationWindow.Owner = null;
            NotificationWindow.Show();
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO,
                "Trade Confirmation dealyed alert shown to user for reference Id " + NotificationDataObj.RFSRequestObj.TransactionId);
        }

        /// <summary>
        /// Raised only from the alert window handlers above, with this controller as sender.
        /// </summary>
        public event EventHandler<FillAtMarktEventArgs> OrderFillAtMarketRequested;
        public event EventHandler<TradeTicketEventArgs> ShowTradeTicket;
        public event EventHandler<TradeTicketEventArgs> PrintTradeTicket;
    }
}
