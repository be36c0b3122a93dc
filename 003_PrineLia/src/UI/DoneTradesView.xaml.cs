using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;

using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using PrineLia.UI;
using BrameVan;

namespace PrineLia.UI
{
    /// <summary>
    /// Event data for UpdateNetPosition. An empty string means nothing should be shown.
    /// </summary>
    public class NetPositionEventArgs : EventArgs
    {
        //Indicates the numbers & rate for the selected Doen Trades
        public string DisplayNetPosition { get; set; }
    }

    public partial class DoneTradesView : UserControl
    {
        #region Private Members
        /// <summary>
        /// This is raised with the net position text, or with an empty string to clear it.
        /// </summary>
        public event EventHandler<NetPositionEventArgs> UpdateNetPosition;

        private DoneTradesViewHelper helper = null;
        private MouseEventHandler mouseMoveEventHandler = null;

        //Indicates whether the net position is to be displayed or not
        private bool displayNetPosition = false;

        //Indicates the currency pair that was last picked for net position calculation.
        //This is used to detect whether all selected trades are for the same currency pair or not.
        private string netPositionCcyPair = string.Empty;
        // A list of TradeTickets that have been displayed to the user
        private List<FXIReportWindow> tradeTicketWindows = null;
        //Don't use IsPrintKeypadEnabled flag from TradeTicketControl.
        //Since sales traders are asking for keypad print button enabled for failed trade tickets as well.
        private KeyPadCommand printKeyPadCommand = null;

        #endregion // Private Members

        #region C'Tor/D'Tor
        public DoneTradesView()
        {
            InitializeComponent();

            // The helper is given this view and is exposed to the parent through the Helper
            // property.
            helper = new DoneTradesViewHelper(this);
            tradeTicketWindows = new List<FXIReportWindow>();
        }

        #endregion // C'Tor/D'Tor

        #region Properties
        /// <summary>
        /// Ensures to suit the parent requirements
        /// </summary>
        public MonitoringChildViewHelperBase Helper
        {
            get { return helper; }
        }

        /// <summary>
        /// Enables display of the net position of the selected trades
        /// </summary>
        public bool DisplayNetPosition
        {
            get { return displayNetPosition; }
            set
            {
                // Setting the same value again returns early, so no recalculation or event
                // happens.
                if (value == displayNetPosition)
                {
                    return;
                }

                displayNetPosition = value;
                //Reset
                UpdateNetPositionAvgPrice();
            }
        }

        /// <summary>
        /// Retuns the curency pair that was lastly used for net position calculation.
        /// This is used to detect whether all selected trades are for the sme currency pair.
        /// </summary>
        public string NetPositionCcyPair
        {
            get { return netPositionCcyPair; }
        }

        #endregion // Properties

        #region Methods

        public void InitializePostLogin()
        {
            // The print command can run only when its parameter is non-null.
            printKeyPadCommand = new KeyPadCommand(ExecuteKeyPadCommand, CanExecuteKeypadCommand);
            //Set the blotter's source
            doneTradesGridView.ItemsSource = BlottersDataStrore.Instance.TradesRepository;

            try
            {
                //It must be unsubscribed before subscribing as we use the same assembly for both FXIBoard and FPL
                //and FPL switches before authentication and the events remain associated with the previous switch client.
                mouseMoveEventHandler = new MouseEventHandler(OnGridViewMouseMove);

                // Removing a handler that was never added does nothing. Removing first means
                // repeated calls to InitializePostLogin still leave exactly one subscription per
                // event.
                doneTradesGridView.MouseDoubleClick -= OnGridViewMouseDoubleClick;
                doneTradesGridView.RemoveHandler(MouseMoveEvent, mouseMoveEventHandler);
                doneTradesGridView.ElementExporting -= OnElementExporting;
                doneTradesGridView.SelectionChanged -= OnGridViewSelectionChanged;
            }
            catch (Exception)
            {
            }
            finally
            {
                // These subscriptions run in finally, so the handlers are attached even if a
                // removal above throws.
                doneTradesGridView.MouseDoubleClick += OnGridViewMouseDoubleClick;
                // Passing true makes the handler receive mouse moves that the grid has already
                // marked handled.
                doneTradesGridView.AddHandler(MouseMoveEvent, mouseMoveEventHandler, true);
                doneTradesGridView.SelectionChanged += OnGridViewSelectionChanged;
                doneTradesGridView.ElementExporting += OnElementExporting;
            }
            helper.InitializePostLogin();
        }

        private void OnElementExporting(object sender, GridViewElementExportingEventArgs e)
        {
            try
            {
                // Only cell values are changed. Headers and other export elements pass through
                // unchanged.
                if (e.Element != ExportElement.Cell)
                {
                    return;
                }
                // For exported cells the Context is the column, so the execution time column is
                // matched by its UniqueName.
                GridViewDataColumn gridViewColumn = e.Context as GridViewDataColumn;

                if (gridViewColumn != null)
                {
                    if (gridViewColumn.UniqueName == "columnExecutionTime")
                    {
                        string localstr = e.Value as string;
                        // A leading space is added so a spreadsheet opening the export keeps the
                        // execution time as text and does not turn it into a date or number. A
                        // null value becomes a single space.
                        e.Value = " " + localstr;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at DoneTradesView.OnElementExporting:", ex);
            }
        }


        //Apply Theme
        internal void ApplyTheme()
        {
            this.gridDoneTradesBlotter.Background = Application.Current.Resources["FXIBlotterGridBackColor"] as SolidColorBrush;
            this.doneTradesGridView.HorizontalGridLinesBrush = Application.Current.Resources["FXIGridLinesColor"] as SolidColorBrush;
            this.doneTradesGridView.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            foreach (FXIReportWindow window in tradeTicketWindows)
            {
                // Null entries are skipped so one missing window does not stop theming the rest.
                if (window == null)
                {
                    continue;
                }

                window.ApplyTheme();
                // The ticket content is themed separately from its window, since the window's
                // ApplyTheme is called on its own.
                TradeTicketControl tradeTicket = window.Content as TradeTicketControl;

                if (tradeTicket != null)
                {
                    tradeTicket.ApplyTheme();
                }
            }
        }

        ///<summary>
        /// Cleanup method for the View.
        /// Used to unsubscribe from events and clear the resources
        /// </summary>
        public void ReleaseResources()
        {
            try
            {
                //Release resources for unhandled TradeTickets
                foreach (FXIReportWindow window in tradeTicketWindows)
                {
                    // PreviewClosed is detached before Close. Otherwise the handler would remove
                    // the window from tradeTicketWindows while this loop enumerates it, which
                    // throws.
                    window.PreviewClosed -= OnTradeTicketWindowPreviewClosed;
                    window.Close();
                }

                // The list is emptied after every window is closed, so it never holds closed
                // windows.
                tradeTicketWindows.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the Net Position info based on the selected Done Trades
        /// </summary>
        public void UpdateNetPositionAvgPrice()
        {
            bool clearDisplay = false;

            // When validation fails without asking to clear, nothing is raised and subscribers
            // keep the last text they got.
            if (!ValidateCalculateNetPositionParams(out clearDisplay))
            {
                if (clearDisplay)
                {
                    //Clear net position ccypair
                    netPositionCcyPair = string.Empty;

                    if (UpdateNetPosition != null)
                    {
                        // An empty DisplayNetPosition tells subscribers to clear the shown net
                        // position.
                        UpdateNetPosition(this, new NetPositionEventArgs() { DisplayNetPosition = string.Empty });
                    }
                }
                return;
            }

            // The stored pair is only updated inside this calculation.
            string displayNetPositionForSelectedTrade = CalculateNetPositionAvgPrice();

            if (UpdateNetPosition != null)
            {
                UpdateNetPosition(this, new NetPositionEventArgs() { DisplayNetPosition = displayNetPositionForSelectedTrade });
            }
        }

        /// <summary>
        /// Displays the TradeTicketControl onto the view
        /// </summary>
        /// <param name="tradeObj"></param>
        /// <param name="PopulateFarLegTradeDetails"></param>
        public void ShowTradeTicket(Trade TradeObj, bool PopulateFarLegTradeDetails = false)
        {
            if (TradeObj == null)
            {
                return;
            }

            //Create a new instance of window.
            FXIReportWindow TradeTicketWindow = new FXIReportWindow();
            TradeTicketWindow.Header = GetTradeTicketHeader(TradeObj);
            
            //Create a new instance of TradeTicketControl based on the TradeState.
            TradeTicketControl tradeTicket = TradeTicketControl.CreateTradeTicketControl(TradeObj, PopulateFarLegTradeDetails);

            //Set the height of the window to the height according to the TradeTicket fields
            TradeTicketWindow.Height = tradeTicket.GetHeight();
            //Assign the TradeTicket to the Report View
            TradeTicketWindow.Content = tradeTicket;

            // All ticket windows share one keypad print command, which is created in
            // InitializePostLogin. InitializePostLogin must therefore run before any ticket is
            // shown.
            TradeTicketWindow.SubscribeToKeyPadEvents(printKeyPadCommand);
            tradeTicket.PrintButtonClicked += OnTradeTicketPrintButtonClicked;
            tradeTicket.CloseButtonClicked += OnTradeTicketCloseButtonClicked;

            //This handles unexpected closure of TradeTickets as well
            TradeTicketWindow.PreviewClosed += OnTradeTicketWindowPreviewClosed;

            // Open tickets are tracked so that ApplyTheme and ReleaseResources reach them. Each
            // one leaves the list in OnTradeTicketWindowPreviewClosed.
            tradeTicketWindows.Add(TradeTicketWindow);

            TradeTicketWindow.Show();
        }

        public void PrintTradeTicket(Trade TradeObj)
        {
            if(TradeObj == null)
            {
                return;
            }

            TradeTicketControl tradeTicket = TradeTicketControl.CreateTradeTicketControl(TradeObj, false);
            // The ticket control is built only for printing and is never shown in a window.
            OnTradeTicketPrintButtonClicked(tradeTicket, new EventArgs());
        }

        //Finds the top-most FXIReportWindow and prints the corresponding TradeTicketControl if found.
        public bool HandleKeyPadPrintButtonPressed()
        {
            bool isPrintKeypadHandledByDoneTradesView = false;
            FXIReportWindow topMostWindow = null;
            if (tradeTicketWindows != null && tradeTicketWindows.Count != 0)
            {
                // The window with the highest z-index is taken as the one in front.
                topMostWindow = tradeTicketWindows.OrderByDescending(w => w.GetZIndex()).FirstOrDefault();
            }

            if (topMostWindow != null)
            {
                // This returns true as soon as any ticket window exists, even if its content is
                // not a TradeTicketControl. The caller then treats the keypad press as handled.
                isPrintKeypadHandledByDoneTradesView = true;
                TradeTicketControl topMostTradeTicket = topMostWindow.Content as TradeTicketControl;
                if (topMostTradeTicket != null)
                {
                    OnTradeTicketPrintButtonClicked(topMostTradeTicket, new EventArgs());
                }
            }
            return isPrintKeypadHandledByDoneTradesView;
        }


        #region PrintCommand and Execution Method
        private bool CanExecuteKeypadCommand(object Parameter)
        {
            if (Parameter == null)
                return false;

            return true;
        }

        private void ExecuteKeyPadCommand(object Parameter)
        {
            TradeTicketControl tradeTicket = Parameter as TradeTicketControl;
            if (Parameter == null)
                return;

            OnTradeTicketPrintButtonClicked(tradeTicket, new EventArgs());
        }
        #endregion

        #endregion // Methods

        #region Event Handlers
        //Displays the respective TradeTicketControl on DoubleClick of the row
        //This includes Pending/Done Trades
        private void OnGridViewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement PressedElement = e.OriginalSource as FrameworkElement;
            if(PressedElement == null)
            {
                return;
            }

            GridViewCell clickedCell = PressedElement.ParentOfType<GridViewCell>();

            if(clickedCell == null)
            {
                return;
            }

            Trade trade = clickedCell.ParentRow.DataContext as Trade;
            if(trade == null)
            {
                return;
            }

                Trade TradeObj = GetTradeObjectForTradeTicket(trade);
                // The clicked row's IsFarLegTrade is passed on, so the ticket fills in far-leg
                // details even though it is built from the near-leg object.
                this.ShowTradeTicket(TradeObj, trade.IsFarLegTrade);
        }

        /// <summary>
        /// Handles mouse move over the grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGridViewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (displayNetPosition == false)
                return;
        }

        /// <summary>
        /// Handles SelectionChanged for Done Trades
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGridViewSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (DisplayNetPosition == false)
                return;

            foreach (object item in e.AddedItems)
            {
                Trade trade = item as Trade;

                //Validate that all selected rows are for same CcyPair
                //Deselect other rows
                if (string.IsNullOrEmpty(netPositionCcyPair) == false
                    && trade != null
                    && trade.CcyPair != netPositionCcyPair)
                {
                    // The handler is detached around Remove because removing an item raises
                    // SelectionChanged again. Without this, the handler would re-enter itself
                    // while still looping over AddedItems.
                    doneTradesGridView.SelectionChanged -= OnGridViewSelectionChanged;
                    doneTradesGridView.SelectedItems.Remove(item);
                    doneTradesGridView.SelectionChanged += OnGridViewSelectionChanged;

                    continue;
                }
            }
            UpdateNetPositionAvgPrice();
        }

        /// <summary>Handler for Net Position drag
        /// </summary>
        /// <param name="Source">Source of the drag</param>
        private void SelectRowOnMouseMove(FrameworkElement Source)
        {
            if (Source == null)
            {
                return;
            }

            GridViewRow pressedRow = Source.ParentOfType<GridViewRow>();

            if (pressedRow == null)
            {
                return;
            }

            // Set the IsSelected property to true
            if (pressedRow.IsSelected == false)
            {
                // A row is only added while dragging if a pair has already been picked and the
                // row's trade is in that pair. Before any pick this does nothing.
                Trade trade = pressedRow.Item as Trade;

                if (string.IsNullOrEmpty(netPositionCcyPair) == false
                && trade != null
                && trade.CcyPair == netPositionCcyPair)
                {
                    doneTradesGridView.SelectedItems.Add(pressedRow.Item);
                }
            }
        }

        /// <summary>
        /// Handler for TradeTicket for Print
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTradeTicketPrintButtonClicked(object sender, EventArgs e)
        {
            TradeTicketControl tradeTicketControl = sender as TradeTicketControl;
            if (tradeTicketControl == null)
                return;
            //Display Windows Print Dialog
            PrintDialog printDialog = new PrintDialog();
            // Nothing is printed if the user cancels the print dialog.
            if (printDialog.ShowDialog() == true)
            {
                if (tradeTicketControl.IsMarketSnapshotView)
                {
                    // Market snapshot tickets print as a paginated document. Other tickets print
                    // as a single visual.
                    printDialog.PrintDocument(tradeTicketControl.GetMarketSnapshotPrintDocument().DocumentPaginator, "Trade ticket printing.");
                }
                else
                {
                    printDialog.PrintVisual(tradeTicketControl.GetPrintDocument(), "Trade ticket printing.");
                }
            }
        }

        /// <summary>
        /// Handler for TradeTicket for Close 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTradeTicketCloseButtonClicked(object sender, EventArgs e)
        {
            TradeTicketControl tradeTicketControl = sender as TradeTicketControl;
            if (tradeTicketControl == null)
                return;

            FXIReportWindow TradeTicketWindow = tradeTicketControl.Parent as FXIReportWindow;
            if (TradeTicketWindow != null)
            {
                TradeTicketWindow.Close();
            }
        }

        /// <summary>
        /// Handles the window close event of the TradeTicketWindow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTradeTicketWindowPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            FXIReportWindow tradeTicketWindow = sender as FXIReportWindow;
            if (tradeTicketWindows != null && tradeTicketWindow != null && tradeTicketWindows.Contains(tradeTicketWindow))
            {
                //Lock the collection is required as it contains UI items
                lock (tradeTicketWindows)
                {
                    tradeTicketWindows.Remove(tradeTicketWindow);
                }
            }
        }
        #endregion // Event Handlers

        #region Private Methods

        /// <summary>
        /// Validate the parameters before we procedd to calculate the net position
        /// </summary>
        /// <param name="clearDisplay"></param>
        /// <returns></returns>
        private bool ValidateCalculateNetPositionParams(out bool clearDisplay)
        {
            clearDisplay = false;
            if (displayNetPosition == false)
                return false;

            if(doneTradesGridView.SelectedItems == null || doneTradesGridView.SelectedItems.Count == 0)
            {
                // An empty selection clears the shown figure and the stored pair.
                clearDisplay = true;
                return false; 
            }

            bool result = true;

            string Key = string.Empty;

            // Every selected item is cast to Trade, so a selected item of any other type would
            // throw here.
            foreach (Trade p in doneTradesGridView.SelectedItems)
            {
                if (Key == string.Empty)
                    Key = p.CcyPair;

                //Check if the row is from same currency pair
                if (Key != p.CcyPair)
                {
                    // Selected trades with mixed pairs get no net figure. The display and the
                    // stored pair are cleared instead.
                    result = false;
                    //Clear display
                    clearDisplay = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Calculate the net amount and weighted average price for the selected Done Trades
        /// </summary>
        /// <returns>Returns a string containing the net amount and weighted average price for the selected Done Trades</returns>
        private string CalculateNetPositionAvgPrice()
        {
            if (doneTradesGridView.SelectedItems == null || doneTradesGridView.SelectedItems.Count == 0)
            {
                return string.Empty;
            }

            decimal totalBuyAmount = 0.0m;
            decimal totalBuyBaseAmount = 0.0m;
            decimal totalSellAmount = 0.0m;
            decimal totalSellBaseAmount = 0.0m;
            string ccyPair = string.Empty;
            string dealtCcy = string.Empty;

            foreach (Trade p in doneTradesGridView.SelectedItems)
            {
                if (p == null)
                    continue;

                if (ccyPair == string.Empty)
                {
                    ccyPair = p.CcyPair;
                    dealtCcy = p.DealtCcy;
                    // The first selected trade fixes the pair. Selection and drag handling compare
                    // new rows against this value.
                    if (ccyPair != netPositionCcyPair)
                        netPositionCcyPair = ccyPair;
                }

                if (p.BuySell == OrderSides.Buy)
                {
                    totalBuyBaseAmount += p.BaseAmount;
                    totalBuyAmount += p.TermAmount;
                }
                else
                {
                    totalSellBaseAmount += p.BaseAmount;
                    totalSellAmount += p.TermAmount;
                }
            }

            // The net is in base units, buys minus sells. The amount is formatted in the dealt
            // currency of the first selected trade.
            decimal netQty = totalBuyBaseAmount - totalSellBaseAmount;

            decimal averagePrice = 0.0m;
            string formattedPrice = string.Empty;
            string formattedAmount = string.Empty;

            // When buys and sells cancel out, the net is zero and the price stays 0, which avoids
            // a division by zero.
            if (netQty != 0)
            {
                // The weighted average is net term amount over net base amount. For example,
                // buying 1,000,000 base for 1,100,000 term and selling 400,000 base for 436,000
                // term gives 664,000 / 600,000 = 1.106667.
                averagePrice = (totalBuyAmount - totalSellAmount) / (netQty);
            }

            formattedPrice = FormatterBase.Instance.GetFormattedPrice(averagePrice, ccyPair, true, 2);
            formattedAmount = FormatterBase.Instance.GetFormattedAmount(netQty, dealtCcy);

            string display = string.Empty;

            // The singular or plural deal wording depends on how many rows are selected.
            if(doneTradesGridView.SelectedItems.Count > 1)
            {
                display = MessageDisplayUtils.Instance.GetDisplayText("ID_DEALS_TEXT");
            }
            else
            {
                display = MessageDisplayUtils.Instance.GetDisplayText("ID_DEAL_TEXT");
            }
            // The caption takes three arguments in this order: pair, number of selected trades,
            // deal wording.
            display = MessageDisplayUtils.Instance.GetDisplayText("ID_NET_POSITION_LABEL_CAPTION", new object[3] { ccyPair, doneTradesGridView.SelectedItems.Count.ToString(), display });
            // The final text is the caption, then the net amount, then "@" and the average price.
            display += " " + formattedAmount + " @ " + formattedPrice;

            return display;
        }

        /// <summary>
        /// Used to get the Header of the TradeReport(TradeTicket/TradeConfirmation)
        /// </summary>
        /// <param name="tradeObj"></param>
        /// <returns></returns>
        private object GetTradeTicketHeader(Trade TradeObj)
        {
            string HeaderContent = string.Empty;

            if (TradeObj.TradeType == TradeTypes.Spot)
            {
                HeaderContent = MessageDisplayUtils.Instance.GetDisplayText("TRADE_TICKET_HEADER_SPOT");//"Spot Trade Ticket";
            }
            else if (TradeObj.TradeType == TradeTypes.Outright)
            {
                HeaderContent = MessageDisplayUtils.Instance.GetDisplayText("TRADE_TICKET_HEADER_OUTRIGHT");//"Outright Trade Ticket";
            }
            else if (TradeObj.TradeType == TradeTypes.Tom | TradeObj.TradeType == TradeTypes.Fwd)
            {
                HeaderContent = MessageDisplayUtils.Instance.GetDisplayText("TRADE_TICKET_HEADER_SWAP");//"Swap Trade Ticket";
            }

            return HeaderContent;
        }
        /// <summary>
        /// This method return the corresponding swap trade if the far leg trade is passed else it returns the original trade object itself.
        /// </summary>
        /// <param name="TradeObj"></param>
        /// <returns></returns>
        public Trade GetTradeObjectForTradeTicket(Trade TradeObj)
        {
            if (TradeObj.TradeType == TradeTypes.Fwd | TradeObj.TradeType == TradeTypes.Tom)
            {
                if (TradeObj.IsFarLegTrade)
                {
                    // A far-leg Fwd or Tom trade is swapped for the near leg with the same
                    // TradeId. If none is in the repository, this returns null and ShowTradeTicket
                    // opens nothing.
                    return BlottersDataStrore.Instance.TradesRepository.FirstOrDefault(t => t.IsFarLegTrade == false && t.TradeId == TradeObj.TradeId);
                }
            }
            return TradeObj;
        }
        #endregion // Private Methods
    }
}
