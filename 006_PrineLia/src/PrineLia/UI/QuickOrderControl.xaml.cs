/*
 * Provides a one-side quick order drop-down for a currency pair. Opening it fills a ten-row ladder
 * of tick offsets or absolute prices around the market rate, and picking a row by mouse release or
 * Enter raises OrderRequested with a price trimmed to the pair's spot precision. The host must
 * call InitializePostLogin before setting CcyPair or opening the list, because the options and
 * reference data it loads supply the tick size, the quote convention and the display mode.
 * incrementStartIndex and marketRate are shared by the ladder builder, the shift buttons, the
 * mouse wheel and the market-rate handler, which re-selects the row matching a new rate while the
 * list is open. FXIRadDropDownButton hooks the parent window's message loop so that a key release
 * or an outside click closes its popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using BrameVan.Portable.MathUtils;

namespace PrineLia.UI
{
    public partial class QuickOrderControl : UserControl
    {

        #region Private Members
        /// <summary>
        /// Prefixed to positive offsets in incremental mode, so 2.5 shows as "+2.5"; zero and
        /// negative offsets get no prefix.
        /// </summary>
        private const string SYMBOL_PLUS = "+";
        /// <summary>
        /// Row count of the ladder and the step by which the shift buttons move it.
        /// PopulateDataSource indexes dataSource from 0 to PIPS_COUNT-1, so the list built in
        /// Initialize must hold at least this many items.
        /// </summary>
        private const int PIPS_COUNT = 10;
        /// <summary>
        /// Backing delegate for OrderRequested, replaced through compare-exchange in the event
        /// accessors.
        /// </summary>
        private QuickOrderRequestEventHandler m_QuickOrderRequested;
        private bool disableTrading;
        /// <summary>
        /// Decides the button label, whether ladder rows count down (Bid) or up, and which way the
        /// shift buttons move.
        /// </summary>
        private BrameVan.Portable.GridAPI.BidOffer side;
        /// <summary>
        /// Fixed set of row objects reused on every rebuild; their properties are overwritten in
        /// place and the list itself is never replaced.
        /// </summary>
        private List<QODropDownItem> dataSource;
        /// <summary>
        /// Multiplier of the step for the first row; each later row moves by one. Opening the
        /// drop-down resets it to 5 for Bid or -5 otherwise.
        /// </summary>
        private int incrementStartIndex;
        private decimal marketRate;
        /// <summary>
        /// Starts true so the control stays enabled until a host reports that no rate is available.
        /// </summary>
        private bool rateAvailable = true;
        private String ccyPair = String.Empty;
        /// <summary>
        /// Decimal places used when formatting offsets in incremental mode.
        /// </summary>
        private int INCREMENT_MODE_PRECISION = 1;
        /// <summary>
        /// These stay null until InitializePostLogin fills the options and reference data and the
        /// CcyPair setter fills the quote convention; the methods below dereference them without
        /// checks.
        /// </summary>
        private BrameVan.Common.RefData.Options userOptions = null;
        private FXRateBasis fxRateBasis = null;
        private BrameVan.Common.RefData.FXIRefData fxiRefData = null;
      
        #endregion
        

        #region Constructor 
        
        /// <summary>
        /// InitializeComponent must run first, because Initialize attaches handlers to the named
        /// elements it creates.
        /// </summary>
        public QuickOrderControl()
        {
            InitializeComponent();

            Initialize();
        }

      
        
        /// <summary>
        /// Reads options and reference data from global app data; the "as" casts give null if those
        /// objects are of another type. Must run before CcyPair is set, since that setter calls
        /// into fxiRefData.
        /// </summary>
        public void InitializePostLogin()
        {
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as BrameVan.Common.RefData.Options;
            fxiRefData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as  BrameVan.Common.RefData.FXIRefData;
        }

        
        /// <summary>
        /// Looks up theme brushes and styles in application resources. Any exception is logged and
        /// swallowed, so assignments made before the failure remain in effect.
        /// </summary>
        public void ApplyTheme()
        {
            try
            {
                quickOrderBorder.BorderBrush = Application.Current.Resources["FXIQuickOrderButtonBorderColor"] as SolidColorBrush;
                buttonPipIncrement.Style = Application.Current.Resources["FXIQuickOrderButtonStyle"] as Style;
                listBoxPipIncrement.ItemContainerStyle = Application.Current.Resources["FXIQuickOrderRadListboxItemStyle"] as Style;
                listBoxPipIncrement.Style = Application.Current.Resources["FXIQuickOrderRadListBoxStyle"] as Style;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.EXCEPTIONS, "Exception at QuickOrderControl.ApplyTheme.", ex);
            }
        }
        #endregion


        #region Private Methods
       
        /// <summary>
        /// Returns the step between ladder rows. With no pair set it returns 0, so every
        /// incremental row becomes 0 and every absolute row equals the market rate. In absolute
        /// mode the configured tick is passed through GetAbsolutePips to get a rate step for the
        /// pair; in incremental mode it stays as configured.
        /// </summary>
        private decimal GetQuickOrderPipTick()
        {
            decimal quickOrderPipTick = 0;

            if (String.IsNullOrEmpty(ccyPair) == true)
            {
                return quickOrderPipTick;
            }

            BrameVan.Common.RefData.FXICcyPairOptions ccyPairOptions = userOptions.FXIOptionsObj.GetFXICcyPairOptions(ccyPair);

            quickOrderPipTick = (decimal)ccyPairOptions.PricePanelOptionsObj.QuickOrderPipTick;

            //calculate non incremental value
            if (userOptions.ICCOptionsObj.QuickOrderEntryOptions.DisplayValueAsIncremental == false)
            {
                quickOrderPipTick = BrameVan.Portable.Finance.Utils.GetAbsolutePips(quickOrderPipTick, ccyPair);
            }

            return quickOrderPipTick;
        }


        /// <summary>
        /// Rebuilds the rows from incrementStartIndex. Example: Offer just opened (start -5),
        /// incremental mode, tick 0.5 gives rows -2.5, -2.0, ... 0, +0.5 ... +2.0; Bid (start 5)
        /// gives +2.5 down to -2.0. In absolute mode with market 1.2345 and a step of 0.0001, an
        /// Offer ladder runs 1.2340 to 1.2349 and the sixth row, equal to the market, is
        /// highlighted.
        /// </summary>
        private void PopulateDataSource()
        {
            int iteration = incrementStartIndex;
            decimal quickOrderPipTick = GetQuickOrderPipTick();
            for (int i = 0; i < PIPS_COUNT; i++)
            {
                if (userOptions.ICCOptionsObj.QuickOrderEntryOptions.DisplayValueAsIncremental)
                {
                    // Incremental rows hold the raw offset; PlaceOrder turns it into a price only
                    // when an order is sent.
                    dataSource[i].Value = iteration * quickOrderPipTick;
                    string formattedValue = FormatterBase.Instance.GetFormattedValue(dataSource[i].Value, INCREMENT_MODE_PRECISION);
                    if (dataSource[i].Value > 0)
                    {
                        formattedValue = SYMBOL_PLUS + formattedValue;
                    }
                    dataSource[i].DisplayText = formattedValue;
                    // Cleared so fractional digits left from an earlier absolute-mode build are
                    // not shown.
                    dataSource[i].FractionalPips = string.Empty;
                }
                else
                {
                    decimal spread = iteration * quickOrderPipTick;
                    dataSource[i].Value = marketRate + spread;
                    // Splits the price into pips and fractional pips according to the pair's quote
                    // convention, for the two-part row display.
                    RateComponents rateComponents = BrameVan.Portable.Finance.Utils.GetFormattedSpotRateComponents(dataSource[i].Value, fxRateBasis, true);

                    dataSource[i].DisplayText = rateComponents.Pips;
                    dataSource[i].FractionalPips = rateComponents.FractionalPips;
                    // Reset on every pass because row objects are reused; only the row equal to
                    // the market rate (iteration 0) ends up highlighted.
                    dataSource[i].Highlight = false;
                    if (dataSource[i].Value == marketRate)
                    {
                        dataSource[i].Highlight = true;
                    }
                }

                // Bid rows count down so higher values sit at the top; other sides count up.
                if (side == BrameVan.Portable.GridAPI.BidOffer.Bid)
                {
                    iteration--;
                }
                else
                {
                    iteration++;
                }
            }
        }

        /// <summary>
        /// The label depends on side and a permission flag: Bid maps to the SELL or BID key, other
        /// sides to BUY or OFFER, and the key is resolved to text through MessageDisplayUtils.
        /// </summary>
        private void SetButtonText()
        {
            string displayLabel = string.Empty;
            if (side == BrameVan.Portable.GridAPI.BidOffer.Bid)
            {
                displayLabel = BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.DisplayBuySellLabelsInPriceControls == true ?

                     "SELL_TEXT_UPPER_CASE" : "BID_TEXT_PROPER_CASE";
            }
            else
            {
                displayLabel = BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.DisplayBuySellLabelsInPriceControls == true ?

                    "BUY_TEXT_UPPER_CASE" : "OFFER_TEXT_PROPER_CASE";
            }

            this.buttonPipIncrement.Content = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText(displayLabel);
        }


        /// <summary>
        /// Attaches handlers and binds the fixed row list once; later rebuilds only edit these same
        /// items.
        /// </summary>
        private void Initialize()
        {
            // Wire-up events

            this.listBoxPipIncrement.MouseLeftButtonUp += new
                        MouseButtonEventHandler(OnPipIncrementMouseLeftButtonUp);
            this.buttonPipIncrement.PreviewKeyDown += new KeyEventHandler(OnPipIncrementPreviewKeyDown);
            this.buttonPipIncrement.DropDownOpened += new RoutedEventHandler(OnPipIncrementDropDownOpened);
            this.buttonPipIncrement.DropDownOpening += new RoutedEventHandler(OnPipIncrementDropDownOpening);

            this.btnIncrement.Click += new RoutedEventHandler(OnIncrementButtonClick);
            this.btnDecrement.Click += new RoutedEventHandler(OnDecrementButtonClick);
           
            

           
            dataSource = new List<QODropDownItem>();
            dataSource.Add(new QODropDownItem());
            dataSource.Add(new QODropDownItem());
            dataSource.Add(new QODropDownItem());
            dataSource.Add(new QODropDownItem());
            dataSource.Add(new QODropDownItem());
            dataSource.Add(new QODropDownItem());
            dataSource.Add(new QODropDownItem());
            dataSource.Add(new QODropDownItem());
            dataSource.Add(new QODropDownItem());
            dataSource.Add(new QODropDownItem());

            this.listBoxPipIncrement.ItemsSource = dataSource;
            // Turning the wheel over the list shifts the ladder like the buttons: a positive delta
            // increments, anything else decrements.
            this.listBoxPipIncrement.PreviewMouseWheel += new MouseWheelEventHandler(OnPipIncrementMouseWheel);
        }
        

        /// <summary>
        /// Turns the selected row into an order. It does nothing without a rate, closes the
        /// drop-down, scrolls back to the first row for the next opening, and stops if no row is
        /// selected.
        /// </summary>
        private void PlaceOrder()
        {
            if (RateAvailable == false)
            {
                return;
            }

            this.buttonPipIncrement.IsOpen = false;

            if (this.listBoxPipIncrement.Items != null && this.listBoxPipIncrement.Items.Count > 0)
            {
                this.listBoxPipIncrement.ScrollIntoView(this.listBoxPipIncrement.Items[0]);
            }

            if (this.listBoxPipIncrement.SelectedItem == null)
                return;

            try
            {
                QODropDownItem item = this.listBoxPipIncrement.SelectedItem as QODropDownItem;

                if (item != null)
                {
                    decimal value = item.Value;

                    //calculate spread before sending
                    if (userOptions.ICCOptionsObj.QuickOrderEntryOptions.DisplayValueAsIncremental)
                    {
                        // In incremental mode the row holds a point offset; GetSpreadFromPoints
                        // converts it to a rate difference under the pair's quote convention,
                        // which is added to the current market rate. If it returned 0.0002 on a
                        // market of 1.2345, the order price would be 1.2347.
                        value = marketRate + (decimal)(double)BrameVan.Portable.Finance.Utils.GetSpreadFromPoints(fxRateBasis, (double)(double)value);
                    }
                    //trim extra precisions.
                    value = MathUtil.TrimPrecision(value, fxRateBasis.SpotPrecision);

                    // Raised only if a handler is attached; the args carry the trimmed price and
                    // the current Side. Exceptions from handlers are caught and logged below and
                    // do not escape.
                    if (m_QuickOrderRequested != null)
                    {
                        QuickOrderRequestEventArgs qeArgs = new QuickOrderRequestEventArgs(value, Side);
                        this.m_QuickOrderRequested(this, qeArgs);
                    }
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.EXCEPTIONS, "Exception at QuickOrderControl.OnPipIncrementSelectionChanged", ex);
            }

            // Runs even after a logged failure, so the next opening starts with no row chosen.
            this.listBoxPipIncrement.SelectedIndex = -1;
        }

        /// <summary>
        /// Enabled only when trading is allowed and a rate is available; both related setters call
        /// this whenever their value changes.
        /// </summary>
        private void UpdateControlState()
        {
            if (disableTrading == true || rateAvailable == false)
            {
                this.IsEnabled = false;
            }
            else
            {
                this.IsEnabled = true;
            } 
        }
        #endregion


        #region PublicProperties

        /// <summary>
        /// Write-only. The quote convention is looked up only when the pair actually changes, and
        /// the lookup needs fxiRefData from InitializePostLogin.
        /// </summary>
        public string CcyPair
        {
            set
            {
                if (value != ccyPair)
                {
                    ccyPair = value;
                    fxRateBasis = fxiRefData.GetQuoteConvention(ccyPair);
                }
            }
        }

        /// <summary>
        /// Every set refreshes the button label, even when the side is unchanged.
        /// </summary>
        public BrameVan.Portable.GridAPI.BidOffer Side
        {
            get
            {
                return side;
            }
            set
            {
                side = value;
                
                SetButtonText();
            }
        }

        /// <summary>
        /// Re-evaluates enabled state only on a real change.
        /// </summary>
        public bool DisableTrading
        {
            set
            {
                if (disableTrading != value)
                {
                    disableTrading = value;
                    UpdateControlState();
                }
            }
            get
            {
                return disableTrading;
            }
        }

        /// <summary>
        /// PlaceOrder also reads this and returns early while it is false.
        /// </summary>
        public bool RateAvailable
        {
            set
            {
                if (rateAvailable != value)
                {
                    rateAvailable = value;
                    UpdateControlState();
                }
            }
            get
            {
                return rateAvailable;
            }
        }

        /// <summary>
        /// A changed rate only re-selects the matching row; row values stay as built when the list
        /// was opened or shifted.
        /// </summary>
        public decimal MarketRate
        {
            get
            {
                return this.marketRate;
            }
            set
            {
                if (marketRate != value)
                {
                    marketRate = value;
                    //recalculate the tick board values
                    HandleMarketRateUpdate();
                }
            }
        }

        /// <summary>
        /// Adds handlers without a lock: each pass combines the handler with a snapshot of the
        /// field and installs the result only if the field still holds that snapshot. If another
        /// thread changed it in between, CompareExchange returns the newer value and the loop
        /// retries from it.
        /// </summary>
        public event QuickOrderRequestEventHandler OrderRequested
        {
            add
            {
                QuickOrderRequestEventHandler ev = m_QuickOrderRequested;
                QuickOrderRequestEventHandler temp;

                do
                {
                    temp = ev;
                    var newEventHandler = (QuickOrderRequestEventHandler)Delegate.Combine(temp, value);
                    ev = System.Threading.Interlocked.CompareExchange(ref m_QuickOrderRequested, newEventHandler, temp);
                }
                while (ev != temp);
            }
            remove
            {
                QuickOrderRequestEventHandler ev = m_QuickOrderRequested;
                QuickOrderRequestEventHandler temp;

                do
                {
                    temp = ev;
                    // Delegate.Remove returns the snapshot unchanged when the handler is not in
                    // it, so removing an unknown handler leaves the event as it was.
                    var newEventHandler = (QuickOrderRequestEventHandler)Delegate.Remove(temp, value);
                    ev = System.Threading.Interlocked.CompareExchange(ref m_QuickOrderRequested, newEventHandler, temp);
                }
                while (ev != temp);
            }
        }

        /// <summary>
        /// Signature hosts use to receive the requested price and side.
        /// </summary>
        public delegate void QuickOrderRequestEventHandler(object sender, QuickOrderRequestEventArgs e);
        #endregion


        #region Event Handlers
        
        /// <summary>
        /// Keys act only while the drop-down is open: Tab closes it and Enter orders the currently
        /// selected row.
        /// </summary>
        private void OnPipIncrementPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (this.buttonPipIncrement.IsOpen)
            {
                if (e.Key == Key.Tab)
                {
                    this.buttonPipIncrement.IsOpen = false;
                }
                else if (e.Key == Key.Enter)
                {
                    this.PlaceOrder();
                }
            }
        }

        /// <summary>
        /// Shifts the ladder by ten rows. For Bid just opened (start 5) it becomes -5, giving rows
        /// -5 down to -14; for Offer -5 becomes 5, giving rows 5 up to 14. In absolute mode the
        /// market row is then re-selected if it is still in view.
        /// </summary>
        private void OnDecrementButtonClick(object sender, RoutedEventArgs e)
        {
            if (side == BrameVan.Portable.GridAPI.BidOffer.Bid)
            {
                incrementStartIndex -= PIPS_COUNT;
            }
            else
            {
                incrementStartIndex += PIPS_COUNT;
            }

            this.PopulateDataSource();
            this.listBoxPipIncrement.SelectedItem = null;
            HandleMarketRateUpdate();
        }

        /// <summary>
        /// Mirror of the decrement: Bid start 5 becomes 15 (rows 15 down to 6), Offer start -5
        /// becomes -15 (rows -15 up to -6).
        /// </summary>
        private void OnIncrementButtonClick(object sender, RoutedEventArgs e)
        {
            if (side == BrameVan.Portable.GridAPI.BidOffer.Bid)
            {
                incrementStartIndex += PIPS_COUNT;
            }
            else
            {
                incrementStartIndex -= PIPS_COUNT;
            }

            this.PopulateDataSource();
            this.listBoxPipIncrement.SelectedItem = null;
            HandleMarketRateUpdate();
        }

        /// <summary>
        /// Recentres before display: Bid rows run 5 down to -4 and others -5 up to 4, so offset 0,
        /// the market rate, is the sixth row either way.
        /// </summary>
        private void OnPipIncrementDropDownOpening(object sender, RoutedEventArgs e)
        {
            if (side == BrameVan.Portable.GridAPI.BidOffer.Bid)
            {
                incrementStartIndex = 5;
            }
            else
            {
                incrementStartIndex = -5;
            }
            this.PopulateDataSource();
            this.listBoxPipIncrement.SelectedItem = null;
            HandleMarketRateUpdate();
        }

        /// <summary>
        /// Passes null arguments, which the button handlers never read.
        /// </summary>
        private void OnPipIncrementMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                OnIncrementButtonClick(null, null);
            }
            else
            {
                OnDecrementButtonClick(null, null);
            }
        }

        private void OnPipIncrementDropDownOpened(object sender, RoutedEventArgs e)
        {
            //Do nothing
        }


        /// <summary>
        /// Event delegate for making a Quick Order request
        /// </summary>
        /// <param name="sender">The sender of the Tick Quick order event.</param>
        /// <param name="e"></param>
        private void OnPipIncrementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A left button release on the list orders whichever row is selected at that moment.
            this.PlaceOrder();
        }

        /// <summary>
        /// Selects the row whose value equals the market rate, so Enter orders at market. It runs
        /// only while open and in absolute mode. If no row matches, FirstOrDefault yields null, the
        /// selection clears and no row is highlighted.
        /// </summary>
        private void HandleMarketRateUpdate()
        {
            //Don't do any processing if the quick order tick control is not active.
            if (this.buttonPipIncrement.IsOpen == false)
            {
                return;
            }

            //we don't need to predict user click when using Incremental Value
            if(userOptions.ICCOptionsObj.QuickOrderEntryOptions.DisplayValueAsIncremental == true)
            {
                return;
            }

            //find the new index of the value which is highlighted.
            foreach (QODropDownItem item in dataSource)
            {
                item.Highlight = (item.Value == marketRate);
            }

            this.listBoxPipIncrement.SelectedItem = dataSource.Where(i => i.Highlight == true).FirstOrDefault();
        }
        #endregion
    }
    #region QuickOrderRequestEventArgs class
    /// <summary>
    /// Carries the price computed in PlaceOrder and the side at that moment to OrderRequested
    /// handlers.
    /// </summary>
    public class QuickOrderRequestEventArgs
    {
        private BrameVan.Portable.GridAPI.BidOffer bidOffer;
        private decimal userAcceptedPrice;
        
        public QuickOrderRequestEventArgs(Decimal AcceptedPrice, BrameVan.Portable.GridAPI.BidOffer Side)
        {
            this.userAcceptedPrice = AcceptedPrice;
            this.bidOffer = Side;
        }
        
        public decimal UserAcceptedPrice
        {
           get
            {
                return this.userAcceptedPrice;
            }
        }

        public decimal MarketRate { get; set; }

        public BrameVan.Portable.GridAPI.BidOffer OrderSide
        {
            get
            {
                return this.bidOffer;
            }
        }
    }
    #endregion QuickOrderRequestEventArgs class

    /// <summary>
    /// Customized Drop Down button, required to close the drop down popup on key up or on a click outside of it.
    /// </summary>
    public class FXIRadDropDownButton : RadDropDownButton
    {
        /// <summary>
        /// The template's "DropDownPopup" part and its root grid, set in OnApplyTemplate and read
        /// by WndProc for each window message.
        /// </summary>
        Popup popUp;
        Grid popUpChild;
        /// <summary>
        /// Applies the quick order style from application resources and defers the window hook
        /// until Loaded, when the parent window can be found.
        /// </summary>
        public FXIRadDropDownButton()
        {
            Style =  Application.Current.Resources["FXIQuickOrderButtonStyle"] as Style;
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// A template without a part named "DropDownPopup" throws; a popup whose child is not a
        /// Grid leaves popUpChild null, and WndProc then ignores every message.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            popUp = GetTemplateChild("DropDownPopup") as Popup;
            if(popUp == null)
            {
                throw new NotSupportedException("Expected control is not found in Control Templete");
            }

            popUpChild = popUp.Child as Grid;
        }
        /// <summary>
        /// Runs for each message of the parent window. Any key release closes an open popup, and a
        /// left press in the client or non-client area outside the popup's grid also closes it. It
        /// returns zero and leaves handled false, so the window still processes every message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_KEYUP = 0x0101;
            const int WM_LBUTTONDOWN = 0x0201;
            const int WM_NCLBUTTONDOWN = 0x00A1;

            if (popUp != null && popUpChild != null)
            {
                if (msg == WM_KEYUP)
                {
                    if (popUp.IsOpen)
                    {
                        popUp.IsOpen = false;
                    }
                }
                else if (msg == WM_LBUTTONDOWN || msg == WM_NCLBUTTONDOWN)
                {
                    if (popUp.IsOpen)
                    {
                        // The position is relative to the grid, so inside means 0 to ActualWidth
                        // and 0 to ActualHeight; for a 120 by 200 grid, a press at (-3, 50) or
                        // (60, 210) closes the popup.
                        Point popUpChildPos = Mouse.GetPosition(popUpChild);
                        // close the window pop up if user click on outside of the window.
                        if (popUpChildPos.X < 0 || popUpChildPos.X > popUpChild.ActualWidth ||
                            popUpChildPos.Y < 0 || popUpChildPos.Y > popUpChild.ActualHeight)
                        {
                            popUp.IsOpen = false;
                        }
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Finds the enclosing Window and hooks its HwndSource; with no window or no Win32 source,
        /// nothing is hooked. Errors are logged and not rethrown.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Window win = this.ParentOfType<Window>();
                if (win != null)
                {
                    HwndSource source = PresentationSource.FromVisual(win) as HwndSource;
                    if (source != null)
                    {
                        source.AddHook(WndProc);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.EXCEPTIONS, "Failed to load FXIRadDropDownButton", ex);
            }
        }
    }
}
