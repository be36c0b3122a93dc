/*
 * Shows one manual RFQ request in a topmost, centred, non-resizable popup and lets the user send,
 * edit or reject it. The constructor that takes a request clears the labels, lays out the leg and
 * rate columns for the trade type and requested side, and then fills the labels. After that it
 * listens to the request's PropertyChanged and refreshes only the part that changed: prices,
 * expiry, state or value dates. Each update method re-posts itself through the Dispatcher when
 * called off the UI thread, so controls are only written on it. The ignoreCloseEvent flag is
 * shared by the button handlers, the close handler and the state handler, so that once a button
 * event has been raised, a later state change or window close does not also raise
 * CloseButtonClick.
 */
using System;
using BrameVan;
using System.Windows;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using System.Windows.Controls;
using System.Windows.Input;
using BrameVan.Portable.GridAPI;
using System.Windows.Shapes;

namespace PrineLia.UI
{
    public partial class MPNotificationWindow : NotificationWindowBase, INotificationWindow
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating the notification window id.
        /// </summary>
        public string Id
        {
            // The id comes from the label, not from the request, so it is empty after Clear and
            // only holds the request id once UpdateUI has run.
            get { return textBlockId.Text; }
        }
        #endregion

        #region Variables

        /// <summary>
        /// UI elements
        /// </summary>
        private Rectangle headerCtrl;
        /// <summary>
        /// Filled from the control template in OnApplyTemplate; they stay null if the template has
        /// no part with the expected name, which is why UpdateHeader checks each one.
        /// </summary>
        private TextBlock headerProvider;
        private TextBlock headerRequestSummary;
        private TextBlock headerReason;
        private RFSTradeSides rfsTradeSide;
        /// <summary>
        /// Set only by the constructor that takes a request; with the parameterless constructor it
        /// stays null, and UpdateUI, UpdateHeader and the button handlers return early on that.
        /// </summary>
        private ManualRFQRequest manualRFQRequest;
        /// <summary>
        /// Becomes true when Send, Edit or Reject raises its event to a subscriber and is never
        /// reset; while true, neither OnClosed nor HandleStateChange raises CloseButtonClick.
        /// </summary>
        private bool ignoreCloseEvent;

        #endregion

        #region Events

        /// <summary>
        /// Event occurs when send button is clicked
        /// </summary>
        public event EventHandler<MRFQButtonClickEventArgs> SendButtonClick;

        /// <summary>
        /// Event occurs when edit button is clicked
        /// </summary>
        public event EventHandler<MRFQButtonClickEventArgs> EditButtonClick;

        /// <summary>
        /// Event occurs when reject button is clicked
        /// </summary>
        public event EventHandler<MRFQButtonClickEventArgs> RejectButtonClick;

        /// <summary>
        /// Event occurs when window close button is clicked
        /// </summary>
        public event EventHandler<MRFQButtonClickEventArgs> CloseButtonClick;
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Public constructor for messages popup window
        /// By default the window will be located at the center of the screen
        /// </summary>
        public MPNotificationWindow()
            : base()
        {
            // InitializeComponent must run first, because Initialize attaches handlers to the
            // named buttons it creates.
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Public constructor for messages popup window
        /// By default the window will be located at the center of the screen
        /// </summary>
        public MPNotificationWindow(ManualRFQRequest ManualRFQRequestObj)
            : this()
        {
            // Clear empties only the labels; the request is not assigned yet, so the window shows
            // blanks until UpdateUI fills them.
            Clear();
            this.manualRFQRequest = ManualRFQRequestObj;
            // The MTF label is hidden when the user lacks the MiFID permission and also for every
            // spot request, even with the permission.
            if (!AppData.UserPermissionsObj.ShowMifid || manualRFQRequest.TradeType == TradeTypes.SPT)
            {
                textBlockMTF.Visibility = Visibility.Collapsed;
            }
            // The maximum must be set before UpdateUI calls UpdateExpiryTime, which ignores any
            // remaining time outside Minimum..Maximum.
            expiryStatusProgressBar.Maximum = manualRFQRequest.Expiry;
            // The subscription is made before the layout and labels are built, so later changes to
            // rates, expiry, state or value date reach the window.
            manualRFQRequest.PropertyChanged += OnManualRFQRequestPropertyChanged;
            // Layout is chosen once from the requested side; later changes only update text and
            // button states, not which columns are visible.
            UpdateLayout(manualRFQRequest.RequestedSide);
            UpdateUI();
        }

        /// <summary>
        /// Called when the template and all parts are applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //Assign UI elements
            headerProvider = GetTemplateChild("headerProvider") as TextBlock;
            // The template part is named headerOrderSummary, but it is held in
            // headerRequestSummary.
            headerRequestSummary = GetTemplateChild("headerOrderSummary") as TextBlock;
            headerReason = GetTemplateChild("headerReason") as TextBlock;

            // UpdateHeader handles a null request or missing template parts, so it can run
            // whenever the template is applied.
            UpdateHeader();
        }
        #endregion

        /// <summary>
        /// Private method which updates the UI with the request data
        /// </summary>
        private void UpdateUI()
        {
            if (manualRFQRequest == null)
            {
                return;
            }

            //Update labels
            textBlockId.Text = manualRFQRequest.Id;
            textBlockCcypair.Text = manualRFQRequest.CcyPair;
            textBlockDealtCcy.Text = manualRFQRequest.DealtCcy;
            textBlockDealtAmount.Text = manualRFQRequest.DisplayDealtAmount;
            textBlockFarLegDealtAmount.Text = manualRFQRequest.DisplayFarDealtAmount;
            textBlockFarLegDealtCcy.Text = manualRFQRequest.DealtCcy;
            // Without the permission the MTF value label keeps whatever text it had, as Clear does
            // not reset it.
            if (AppData.UserPermissionsObj.ShowMifid)
            {
                textBlockMTFValue.Text = manualRFQRequest.DisplayIsMTF;
            }
            UpdateTenorUI();
            textBlockSide.Text = manualRFQRequest.DisplayTradeSide;
            UpdatePricesUI();

            // Expiry and state are refreshed after the prices. During construction no handler can
            // yet be subscribed to CloseButtonClick, so HandleStateChange does not raise it from
            // here even when the state is already past NEW.
            UpdateExpiryTime();
            HandleStateChange();
        }

        private void UpdateTenorUI()
        {
            // BeginInvoke queues the same method on the UI thread and returns at once, so the
            // update happens later and asynchronously.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((Action)UpdateTenorUI);
                return;
            }
            textBlockValueDate.Text = manualRFQRequest.DisplayValueDate;
            // The near value date for FwdFwd and Swap reuses DisplayValueDate, the same text as
            // the main value date label.
            if (manualRFQRequest.TradeType == TradeTypes.FwdFwd || manualRFQRequest.TradeType == TradeTypes.Swap)
            {
                textBlockNearValueDate.Text = manualRFQRequest.DisplayValueDate;
                textBlockFarValueDate.Text = manualRFQRequest.DisplayFarValueDate;
            }
        }

        /// <summary>
        /// Private method which updates the UI with prices data
        /// </summary>
        private void UpdatePricesUI()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((Action)UpdatePricesUI);
                return;
            }
            if (manualRFQRequest == null)
            {
                return;
            }
            //Update columns
            if (manualRFQRequest.BuyRate.SpotRate != null || manualRFQRequest.SellRate.SpotRate != null)
            {
                // A TwoWay request fills both bid and offer; Buy fills only bid and Sell only
                // offer, so the other side keeps the empty text set by Clear.
                if (manualRFQRequest.RequestedSide == RFSTradeSides.TwoWay || manualRFQRequest.RequestedSide == RFSTradeSides.Buy)
                {
                    textBlockBidSPRateBigFigure.Text = manualRFQRequest.BuyRate.DisplaySpreadedSpotRateCompnents.BigFigure;
                    textBlockBidSPRatePips.Text = manualRFQRequest.BuyRate.DisplaySpreadedSpotRateCompnents.Pips;
                    textBlockBidSPRateFracPips.Text = manualRFQRequest.BuyRate.DisplaySpreadedSpotRateCompnents.FractionalPips;
                    // Outright fills the near-leg forward rate and points, FwdFwd and Swap fill
                    // near and far points plus the far rate, and spot fills only the spot columns.
                    if (manualRFQRequest.TradeType == TradeTypes.Outright)
                    {
                        textBlockBidORRateBigFigure.Text = manualRFQRequest.BuyRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.BigFigure;
                        textBlockBidORRatePips.Text = manualRFQRequest.BuyRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.Pips;
                        textBlockBidORRateFracPips.Text = manualRFQRequest.BuyRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.FractionalPips;
                        textBlockBidORPoints.Text = manualRFQRequest.BuyRate.NearLegDetails.DisplaySpreadedFwdPoints;
                    }
                    else if (manualRFQRequest.TradeType == TradeTypes.FwdFwd || manualRFQRequest.TradeType == TradeTypes.Swap)
                    {
                        textBlockBidSwapNearPoints.Text = manualRFQRequest.BuyRate.NearLegDetails.DisplaySpreadedFwdPoints;
                        textBlockBidSwapFarPoints.Text = manualRFQRequest.BuyRate.FarLegDetails.DisplaySpreadedFwdPoints;
                        textBlockBidSWFarRateBigFigure.Text = manualRFQRequest.BuyRate.FarLegDetails.DisplaySpreadedFwdRateCompnents.BigFigure;
                        textBlockBidSWFarRatePips.Text = manualRFQRequest.BuyRate.FarLegDetails.DisplaySpreadedFwdRateCompnents.Pips;
                        textBlockBidSWFarRateFracPips.Text = manualRFQRequest.BuyRate.FarLegDetails.DisplaySpreadedFwdRateCompnents.FractionalPips;
                    }
                }
                if (manualRFQRequest.RequestedSide == RFSTradeSides.TwoWay || manualRFQRequest.RequestedSide == RFSTradeSides.Sell)
                {
                    textBlockOfferSPRateBigFigure.Text = manualRFQRequest.SellRate.DisplaySpreadedSpotRateCompnents.BigFigure;
                    textBlockOfferSPRatePips.Text = manualRFQRequest.SellRate.DisplaySpreadedSpotRateCompnents.Pips;
                    textBlockOfferSPRateFracPips.Text = manualRFQRequest.SellRate.DisplaySpreadedSpotRateCompnents.FractionalPips;
                    if (manualRFQRequest.TradeType == TradeTypes.Outright)
                    {
                        textBlockOfferORRateBigFigure.Text = manualRFQRequest.SellRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.BigFigure;
                        textBlockOfferORRatePips.Text = manualRFQRequest.SellRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.Pips;
                        textBlockOfferORRateFracPips.Text = manualRFQRequest.SellRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.FractionalPips;
                        textBlockOfferORPoints.Text = manualRFQRequest.SellRate.NearLegDetails.DisplaySpreadedFwdPoints;
                    }
                     else if (manualRFQRequest.TradeType == TradeTypes.FwdFwd || manualRFQRequest.TradeType == TradeTypes.Swap)
                     {
                        textBlockOfferSwapNearPoints.Text = manualRFQRequest.SellRate.NearLegDetails.DisplaySpreadedFwdPoints;
                        textBlockOfferSwapFarPoints.Text = manualRFQRequest.SellRate.FarLegDetails.DisplaySpreadedFwdPoints;
                        textBlockOfferSWFarRateBigFigure.Text = manualRFQRequest.SellRate.FarLegDetails.DisplaySpreadedFwdRateCompnents.BigFigure;
                        textBlockOfferSWFarRatePips.Text = manualRFQRequest.SellRate.FarLegDetails.DisplaySpreadedFwdRateCompnents.Pips;
                        textBlockOfferSWFarRateFracPips.Text = manualRFQRequest.SellRate.FarLegDetails.DisplaySpreadedFwdRateCompnents.FractionalPips;

                     }
                }
            }
            else
            {
                // The placeholders replace pips and fractional pips only; big figures and swap
                // points keep their previous text.
                textBlockBidSPRatePips.Text = "--";
                textBlockBidSPRateFracPips.Text = "--";
                textBlockOfferSPRatePips.Text = "--";
                textBlockOfferSPRateFracPips.Text = "--";
                if (manualRFQRequest.TradeType == TradeTypes.Outright)
                {
                    textBlockBidORRatePips.Text = "--";
                    textBlockBidORRateFracPips.Text = "--";
                    textBlockBidORPoints.Text = "--";
                    textBlockOfferORRatePips.Text = "--";
                    textBlockOfferORRateFracPips.Text = "--";
                    textBlockOfferORPoints.Text = "--";
                }
            }
            // This runs after both branches and overrides the offer big figures just written, so
            // in a two-way request only the bid side shows a big figure.
            if (manualRFQRequest.RequestedSide == RFSTradeSides.TwoWay)
            {
                textBlockOfferSPRateBigFigure.Text = string.Empty;
                textBlockOfferORRateBigFigure.Text = string.Empty;
            }
        }

        /// <summary>
        /// Private method which updates the expiry UI 
        /// </summary>
        private void UpdateExpiryTime()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((Action)UpdateExpiryTime);
                return;
            }
            // The value is written only when it lies within the bar's range. For example, with
            // Expiry 30 a remaining time of 45 or -1 leaves the bar and its text unchanged.
            int expiryTimeRemaining = manualRFQRequest.ExpiryTimeRemaining;
            //Update progress bar
            if (expiryTimeRemaining >= expiryStatusProgressBar.Minimum && expiryTimeRemaining <= expiryStatusProgressBar.Maximum)
            {
                expiryStatusProgressBar.Value = expiryTimeRemaining;
                textBlockExpiryTimeRemaining.Text = Converter.ConvertToString(expiryTimeRemaining);
            }
        }

        /// <summary>
        /// Updates the button states and the state label, and raises the close event
        /// once the request is no longer open
        /// </summary>
        private void HandleStateChange()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((Action)HandleStateChange);
                return;
            }
            // Button states are refreshed on every state change, before the state label is
            // updated.
            UpdateButtonStates();
            textBlockState.Text = manualRFQRequest.DisplayState;
            // Once the request is closed the expiry bar is hidden for good; no code path shows it
            // again.
            if (manualRFQRequest.IsClosed)
            {
                progressBarPanel.Visibility = Visibility.Collapsed;

            }
            // Any state other than NEW raises CloseButtonClick unless a button event came first.
            // It can be raised again on each later state change and once more from OnClosed when
            // the window closes.
            if (manualRFQRequest.State != MRFQRequestStates.NEW && !ignoreCloseEvent && CloseButtonClick != null)
            {
                CloseButtonClick(this, new MRFQButtonClickEventArgs(manualRFQRequest.Id));
            }
        }

        /// <summary>
        /// Handles the buttons state
        /// </summary>
        private void UpdateButtonStates()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((Action)UpdateButtonStates);
                return;
            }
            // Send and Edit need a NEW request with rates available, while Reject stays enabled
            // until IsClosed is true, which the request reports separately from State.
            bool isOpen = manualRFQRequest.State == MRFQRequestStates.NEW;
            btnEdit.IsEnabled = isOpen && manualRFQRequest.IsRatesAvailable;
            btnReject.IsEnabled = !manualRFQRequest.IsClosed;
            btnSend.IsEnabled = isOpen && manualRFQRequest.IsRatesAvailable;
            // For FwdFwd and Swap, Edit is enabled whatever the state or rate availability,
            // overriding the line above.
            if (manualRFQRequest.TradeType == TradeTypes.FwdFwd || manualRFQRequest.TradeType == TradeTypes.Swap)
            {
                btnEdit.IsEnabled = true;
            }
        }

        /// <summary>
        /// Updates notification window header
        /// </summary>
        private void UpdateHeader()
        {
            if (headerProvider != null && manualRFQRequest != null)
            {
                headerProvider.Text = manualRFQRequest.CounterPartyOrg;
            }
            if (headerRequestSummary != null && manualRFQRequest != null)
            {
                // The pieces are joined with single spaces; for example, "1M", "EURUSD" and "Swap"
                // give "1M EURUSD Swap".
                headerRequestSummary.Text = manualRFQRequest.DisplayDealtAmount + " " + manualRFQRequest.CcyPair + " " + manualRFQRequest.DisplayTradeType;
            }
            if (headerReason != null)
            {
                // The reason header is always cleared here; nothing in this window writes any
                // other text to it.
                headerReason.Text = string.Empty;
            }
        }

        /// <summary>
        /// Shows or hides the legs and rate columns according to the trade type and the requested side
        /// </summary>
        /// <param name="RFSTradeSide"></param>
        private void UpdateLayout(RFSTradeSides RFSTradeSide)
        {
            // Spot requests hide the outright rate and points columns; Outright keeps the XAML
            // defaults, and only Swap and FwdFwd change the swap grid.
            if (manualRFQRequest.TradeType == TradeTypes.SPT)
            {
                lblORPoints.Visibility = Visibility.Collapsed;
                lblORRate.Visibility = Visibility.Collapsed;
                spBidORPoints.Visibility = Visibility.Collapsed;
                spBidORRate.Visibility = Visibility.Collapsed;
            }
            else if (manualRFQRequest.TradeType == TradeTypes.Swap || manualRFQRequest.TradeType == TradeTypes.FwdFwd)
            {
                // The window is 280 high when both legs have the same amount and 300 when they
                // differ, to make room for the far-leg amount.
                double swapNotificationHeight = 280;
                int colspanValue = 0;
                    // With equal amounts the first two swap-grid rows collapse and the edit button
                    // goes to row 2 of the swap grid. With different amounts it stays at row 0 and
                    // the far-leg amount labels are shown.
                    if (manualRFQRequest.DealtAmount == manualRFQRequest.FarDealtAmount)//same amount in both legs
                    {
                        row0SwapGrid.Height = new GridLength(0);
                        row1SwapGrid.Height = new GridLength(0);
                        colspanValue = 2;
                    }
                    else //different amount in both legs
                    {
                        swapNotificationHeight = 300;
                        textBlockFarLegDealtAmount.Visibility = Visibility.Visible;
                        textBlockFarLegDealtCcy.Visibility = Visibility.Visible;
                        lblValueDate.Visibility = Visibility.Collapsed;
                    }

                    this.Height = swapNotificationHeight;
                    rowSwapValueDate.Height = GridLength.Auto;
                    textBlockValueDate.Visibility = Visibility.Collapsed;

                    lblSWNearPoints.Visibility = Visibility.Visible;
                    textBlockBidSwapNearPoints.Visibility = Visibility.Visible;
                    spSwapNearPoints.Visibility = Visibility.Visible;

                    lblSWFarPoints.Visibility = Visibility.Visible;
                    textBlockBidSwapFarPoints.Visibility = Visibility.Visible;
                    spSwapFarPoints.Visibility = Visibility.Visible;

                    lblSWFarRate.Visibility = Visibility.Visible;
                    textBlockBidSWFarRate.Visibility = Visibility.Visible;
                    spBidSWOfferFarRate.Visibility = Visibility.Visible;

                    lblORPoints.Visibility = Visibility.Collapsed;
                    textBlockBidORPoints.Visibility = Visibility.Collapsed;
                    spBidORPoints.Visibility = Visibility.Collapsed;
                    lblORRate.Visibility = Visibility.Collapsed;
                    textBlockBidORRate.Visibility = Visibility.Collapsed;
                    spBidORRate.Visibility = Visibility.Collapsed;

                    //Change the placement of the Button for swap
                    if (gridMain.Children.Contains(btnEdit))
                    {
                        gridMain.Children.Remove(btnEdit);
                        gridSwap.Children.Add(btnEdit);
                        btnEdit.SetValue(Grid.RowProperty, colspanValue);
                        btnEdit.SetValue(Grid.ColumnProperty, 3);
                        btnEdit.SetValue(Grid.ColumnSpanProperty, 2);
                    }
            }
            // Buy hides the offer cells and Sell hides the bid cells; TwoWay hides neither.
            switch (RFSTradeSide)
            {
                case RFSTradeSides.Buy:
                    textBlockOfferSPRate.Visibility = Visibility.Collapsed;
                    textBlockOfferORPoints.Visibility = Visibility.Collapsed;
                    textBlockOfferORRate.Visibility = Visibility.Collapsed;
                        textBlockOfferSwapFarPoints.Visibility = Visibility.Collapsed;
                        textBlockOfferSwapNearPoints.Visibility = Visibility.Collapsed;
                        textBlockOfferSWFarRate.Visibility = Visibility.Collapsed;
                    break;
                case RFSTradeSides.Sell:
                    textBlockBidSPRate.Visibility = Visibility.Collapsed;
                    textBlockBidORPoints.Visibility = Visibility.Collapsed;
                    textBlockBidORRate.Visibility = Visibility.Collapsed;
                        textBlockBidSwapFarPoints.Visibility = Visibility.Collapsed;
                        textBlockBidSwapNearPoints.Visibility = Visibility.Collapsed;
                        textBlockBidSWFarRate.Visibility = Visibility.Collapsed;
                    break;
            }
            // Separators between bid and offer only make sense when both sides are shown.
            if (RFSTradeSide != RFSTradeSides.TwoWay)
            {
                textBlockORRateSeparator.Visibility = Visibility.Collapsed;
                textBlockORPointsSeparator.Visibility = Visibility.Collapsed;
                textBlockSPRateSeparator.Visibility = Visibility.Collapsed;
                
                lblSwapNearPointsSeparator.Visibility = Visibility.Collapsed;
                lblSwapFarPointsSeparator.Visibility = Visibility.Collapsed;
                textBlockSWFarRateSeparator.Visibility = Visibility.Collapsed;
                
            }
        }

        public void LoadData(RFSTradeSides RFSTradeSide)
        {
        }

        /// <summary>
        /// Resets the id, pair, side, amount, value date and the spot and outright rate cells.
        /// Far-leg, swap, MTF, expiry and state labels are left as they are.
        /// </summary>
        public void Clear()
        {
            textBlockId.Text = string.Empty;
            textBlockCcypair.Text = string.Empty;
            textBlockSide.Text = string.Empty;
            textBlockDealtCcy.Text = string.Empty;
            textBlockDealtAmount.Text = string.Empty;
            textBlockValueDate.Text = string.Empty;
            textBlockBidSPRateBigFigure.Text = string.Empty;
            textBlockBidSPRatePips.Text = string.Empty;
            textBlockBidSPRateFracPips.Text = string.Empty;
            textBlockBidORPoints.Text = string.Empty;
            textBlockBidORRateBigFigure.Text = string.Empty;
            textBlockBidORRatePips.Text = string.Empty;
            textBlockBidORRateFracPips.Text = string.Empty;
            textBlockOfferSPRateBigFigure.Text = string.Empty;
            textBlockOfferSPRatePips.Text = string.Empty;
            textBlockOfferSPRateFracPips.Text = string.Empty;
            textBlockOfferORPoints.Text = string.Empty;
            textBlockOfferORRateBigFigure.Text = string.Empty;
            textBlockOfferORRatePips.Text = string.Empty;
            textBlockOfferORRateFracPips.Text = string.Empty;
        }

        /// <summary>
        /// Applies the current theme to the Notification Window
        /// </summary>
        public void ApplyTheme()
        {
            // Re-reads the window style from application resources, so a theme change picks up the
            // new style.
            SetWindowStyle();
            SetOrderLegTheme();
        }

        public void ApplySettings()
        {
        }

        private void OnManualRFQRequestPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names are matched as literal strings, so renaming these properties on the
            // request stops the matching refresh. A rate change also re-evaluates the buttons
            // because IsRatesAvailable gates Send and Edit.
            if (e.PropertyName == "BuyRate" || e.PropertyName == "SellRate")
            {
                UpdatePricesUI();
                UpdateButtonStates();
            }
            else if (e.PropertyName == "ExpiryTimeRemaining")
            {
                UpdateExpiryTime();
            }
            else if (e.PropertyName == "State")
            {
                HandleStateChange();
            }
            else if (e.PropertyName == "DisplayValueDate")
            {
                UpdateTenorUI();
            }
        }

        private void SetWindowStyle()
        {
            // The "as" cast yields null when the resource is missing or is not a Style, and that
            // null is assigned to Style.
            Style = Application.Current.Resources["SDManualPricingNotifWindowStyle"] as Style;
        }

        #region Initialize

        /// <summary>
        /// Initialize the window
        /// </summary>
        private void Initialize()
        {
            SetWindowStyle();
            // With no owner the popup is not tied to the main window, and IsTopmost keeps it above
            // other windows.
            this.Owner = null;
            IsTopmost = true;
            this.ResizeMode = ResizeMode.NoResize;
            HideMaximizeButton = true;
            HideMinimizeButton = true;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Send, Edit and Reject only raise the window's own events; closing raises
            // CloseButtonClick through OnClosed.
            btnSend.Click += OnSendButtonClick;
            btnEdit.Click += OnEditButtonClick;
            btnReject.Click += OnRejectButtonClick;
            Closed += OnClosed;
            KeyDown += OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter sends only when the Send button is enabled, and the IsRepeat check keeps a
            // held key from sending more than once.
            if (e.Key == Key.Enter && !e.IsRepeat && btnSend.IsEnabled)
            {
                OnSendButtonClick(btnSend, new RoutedEventArgs());
            }
        }
        /// <summary>
        /// A window closed without Send, Edit or Reject raising its event reports the close, with
        /// the request id, to CloseButtonClick subscribers.
        /// </summary>
        private void OnClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            if (manualRFQRequest == null)
            {
                return;
            }
            if (ignoreCloseEvent)
            {
                return;
            }
            if (CloseButtonClick != null)
            {
                CloseButtonClick(this, new MRFQButtonClickEventArgs(manualRFQRequest.Id));
            }
        }
        private void OnRejectButtonClick(object sender, RoutedEventArgs e)
        {
            if (manualRFQRequest == null)
            {
                return;
            }

            
            if (RejectButtonClick != null)
            {
                // The flag is set before the event is raised, so if a subscriber closes the window
                // inside its handler, OnClosed does not also raise CloseButtonClick. Without a
                // subscriber the flag stays false.
                ignoreCloseEvent = true;
                RejectButtonClick(this, new MRFQButtonClickEventArgs(manualRFQRequest.Id));
            }
        }

        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            if (manualRFQRequest == null)
            {
                return;
            }

            if (EditButtonClick != null)
            {
                // As with Reject, the flag is only set when a subscriber exists.
                ignoreCloseEvent = true;
                EditButtonClick(this, new MRFQButtonClickEventArgs(manualRFQRequest.Id));
            }
        }

        private void OnSendButtonClick(object sender, RoutedEventArgs e)
        {
            if (manualRFQRequest == null)
            {
                return;
            }

            if (SendButtonClick != null)
            {
                // Pressing Enter also reaches this path, so the flag is set the same way for
                // keyboard and mouse sends.
                ignoreCloseEvent = true;
                SendButtonClick(this, new MRFQButtonClickEventArgs(manualRFQRequest.Id));
            }
        }
        #endregion


        private void SetOrderLegTheme()
        {
        }
    }
}
