/*
 * A WPF card that shows one manual RFQ request: its id, currency pair, side, amount, tenor,
 * customer, expiry countdown, bid and offer rates, a status-coloured background and action
 * buttons. The constructor that takes a request wires the buttons, listens to the request's
 * PropertyChanged, fixes the side-dependent layout and then fills every field. Each change
 * notification goes to a narrow refresh method, and those methods re-post themselves to the
 * Dispatcher when they are called off the UI thread. Button clicks are raised again as this
 * control's own events, carrying the request id, so the host decides what each action does.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrameVan.App
{
    /// <summary>
    /// Interaction logic for ManualRFQStatusControl.xaml
    /// </summary>
    public partial class ManualRFQStatusControl : UserControl
    {
        #region Fields

        /// <summary>
        /// The request on display. Only the second constructor sets it, so it stays null after the
        /// parameterless one. Most refresh methods read it without a null check, so they must only
        /// run once it is set.
        /// </summary>
        BrameVan.Portable.GridAPI.ManualRFQRequest request;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the visual tree only. No button handlers are wired and no request is attached, so
        /// RequestId returns an empty string and clicks raise nothing.
        /// </summary>
        public ManualRFQStatusControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The order matters. InitializeComponent creates the named elements that every later step
        /// touches. The request is stored before its PropertyChanged is subscribed, so handlers
        /// never see a null field. UpdateLayout hides the unrequested side before UpdateUI fills
        /// the text.
        /// </summary>
        public ManualRFQStatusControl(BrameVan.Portable.GridAPI.ManualRFQRequest MRFQRequest)
        {
            InitializeComponent();

            SubscribeToControlEvents();

            request = MRFQRequest;

            request.PropertyChanged += OnRequestPropertyChanged;
            UpdateLayout(request.RequestedSide, request.TradeType);
            UpdateUI();
        }

        #endregion

        #region Property

        /// <summary>
        /// Returns an empty string rather than null when no request is attached, so callers can
        /// compare ids without a null check.
        /// </summary>
        public string RequestId
        {
            get
            {
                if (request != null)
                {
                    return request.Id;
                }

                return string.Empty;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Re-reads both styles from the application resources, so call it after the theme
        /// dictionaries have been swapped. The "as Style" cast yields null when a key is missing.
        /// UpdateBackground reads request.State, so this method needs a control built with a
        /// request.
        /// </summary>
        public void ApplyTheme()
        {
            expiryStatusProgressBar.Style = Application.Current.Resources["FXIProgressBarStyle"] as Style;
            btnEdit.Style = Application.Current.Resources["FXIImageButton"] as Style;
            UpdateBackground();
        }

        #endregion

        #region Backing Fields

        /// <summary>
        /// Delegates behind the custom event accessors below. The accessors only combine and remove
        /// handlers, and the On...ButtonClick methods invoke these fields directly.
        /// </summary>
        EventHandler outerClearButtonClick;
        EventHandler<MRFQButtonClickEventArgs> outerSendButtonClick;
        EventHandler<MRFQButtonClickEventArgs> outerRejectButtonClick;
        EventHandler<MRFQButtonClickEventArgs> outerWithdrawButtonClick;
        EventHandler<MRFQButtonClickEventArgs> outerEditButtonClick;

        #endregion

        #region Events

        public event EventHandler ClearButtonClick
        {
            add
            {
                outerClearButtonClick += value;
            }
            remove
            {
                outerClearButtonClick -= value;
            }
        }
       
        /// <summary>
        /// Raised by btnPrice, since no button carries this event's name.
        /// </summary>
        public event EventHandler<MRFQButtonClickEventArgs> SendButtonClick
        {
            add
            {
                outerSendButtonClick += value;
            }
            remove
            {
                outerSendButtonClick -= value;
            }
        }

        public event EventHandler<MRFQButtonClickEventArgs> RejectButtonClick
        {
            add
            {
                outerRejectButtonClick += value;
            }
            remove
            {
                outerRejectButtonClick -= value;
            }
        }

        public event EventHandler<MRFQButtonClickEventArgs> WithdrawButtonClick
        {
            add
            {
                outerWithdrawButtonClick += value;
            }
            remove
            {
                outerWithdrawButtonClick -= value;
            }
        }

        public event EventHandler<MRFQButtonClickEventArgs> EditButtonClick
        {
            add
            {
                outerEditButtonClick += value;
            }
            remove
            {
                outerEditButtonClick -= value;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Links each named XAML button to its private handler. Only the request constructor calls
        /// it. A second call would attach every handler again, and each click would then raise its
        /// event twice.
        /// </summary>
        private void SubscribeToControlEvents()
        {
            btnEdit.Click += OnEditButtonClick;
            btnPrice.Click += OnPriceButtonClick;
            btnReject.Click += OnRejectButtonClick;
            btnWithDraw.Click += OnWithdrawButtonClick;
            btnClear.Click += OnClearButtonClick;
        }


        /// <summary>
        /// Unlike the other actions, Clear is raised even when no request is attached, and it
        /// carries plain EventArgs with no id. A host that needs the request must use the sender.
        /// </summary>
        private void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            if (outerClearButtonClick != null)
            {
                outerClearButtonClick(this, new EventArgs());
            }
        }
        /// <summary>
        /// Withdraw, Reject, Price and Edit share this pattern: nothing happens without a request,
        /// and otherwise the event is raised with request.Id once a subscriber is present.
        /// </summary>
        private void OnWithdrawButtonClick(object sender, RoutedEventArgs e)
        {
            if (request == null)
            {
                return;
            }

            if (outerWithdrawButtonClick != null)
            {
                outerWithdrawButtonClick(this, new MRFQButtonClickEventArgs(request.Id));
            }
        }

        private void OnRejectButtonClick(object sender, RoutedEventArgs e)
        {
            if (request == null)
            {
                return;
            }

            if (outerRejectButtonClick != null)
            {
                outerRejectButtonClick(this, new MRFQButtonClickEventArgs(request.Id));
            }
        }

        private void OnPriceButtonClick(object sender, RoutedEventArgs e)
        {
            if (request == null)
            {
                return;
            }

                if (outerSendButtonClick != null)
                {
                    outerSendButtonClick(this, new MRFQButtonClickEventArgs(request.Id));
                }       
        }

        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            if (request == null)
            {
                return;
            }

            if (outerEditButtonClick != null)
            {
                outerEditButtonClick(this, new MRFQButtonClickEventArgs(request.Id));
            }
        }
        /// <summary>
        /// Dispatches on exact property-name strings, and any other name is ignored. A rate change
        /// refreshes buttons twice, because UpdatePricesUI also ends with UpdateButtonStates.
        /// </summary>
        void OnRequestPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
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
            else if (e.PropertyName == "LoggedInUserEditing")
            {
                // since edit might have been clicked by another user
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// If it is called from a background thread, it queues itself on the Dispatcher and
        /// returns. A value outside the bar's Minimum to Maximum range leaves both the bar and the
        /// text unchanged. For example, with Maximum 30, a value of 31 is dropped and 12 shows as
        /// 12.
        /// </summary>
        private void UpdateExpiryTime()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(UpdateExpiryTime));
            }
            else
            {
                int expiryTimeElapsed = request.ExpiryTimeRemaining;
                if ((expiryTimeElapsed >= expiryStatusProgressBar.Minimum) && (expiryTimeElapsed <= expiryStatusProgressBar.Maximum))
                {
                    expiryStatusProgressBar.Value = expiryTimeElapsed;
                    textBlockExpiryTimeRemaining.Text = BrameVan.Portable.Utils.Converter.ConvertToString(expiryTimeElapsed);
                }
            }
        }

        /// <summary>
        /// Refreshes the status text, the buttons and the background together on the UI thread,
        /// because all three depend on request.State.
        /// </summary>
        private void HandleStateChange()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(HandleStateChange));
            }
            else
            {
                textBlockStatus.Text = request.DisplayState;
                UpdateButtonStates();
                UpdateBackground();
            }
        }

        /// <summary>
        /// A closed request shows only Clear and hides the countdown. For an open request, Quoted
        /// shows Withdraw in place of Price, and other states show Price enabled by rate
        /// availability. Any state other than New then disables Price and Edit and enables Reject
        /// and Withdraw only while the logged-in user is editing. So Quoting with rates still
        /// leaves Price disabled. The open branch never sets the visibility of Reject, Edit or
        /// Clear, so they keep whatever they already had.
        /// </summary>
        private void UpdateButtonStates()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(UpdateButtonStates));
            }
            else
            {
                if (request.IsClosed)
                {
                    btnWithDraw.Visibility = Visibility.Collapsed;
                    btnReject.Visibility = Visibility.Collapsed;
                    btnPrice.Visibility = Visibility.Collapsed;
                    btnEdit.Visibility = Visibility.Collapsed;
                    btnClear.Visibility = Visibility.Visible;
                    progressBarPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if(request.State == BrameVan.Portable.GridAPI.MRFQRequestStates.Quoted )
                    {
                        btnWithDraw.Visibility = Visibility.Visible;
                        btnPrice.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        btnPrice.Visibility = Visibility.Visible;
                        btnWithDraw.Visibility = Visibility.Collapsed;
                        btnPrice.IsEnabled = request.IsRatesAvailable;
                    }

                    if (request.State != BrameVan.Portable.GridAPI.MRFQRequestStates.New)
                    {
                        btnPrice.IsEnabled = false;
                        btnEdit.IsEnabled = false;
                        btnReject.IsEnabled = request.LoggedInUserEditing;
                        btnWithDraw.IsEnabled = request.LoggedInUserEditing;
                    }
                    else
                    {
                        btnEdit.IsEnabled = request.IsRatesAvailable;
                        btnReject.IsEnabled = true;
                        btnWithDraw.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Each brush is read with "as SolidColorBrush", so a missing key or a different brush type
        /// sets the background to null.
        /// </summary>
        private void UpdateBackground()
        {
            // Expired and Lost share one brush, as do both verified states and Withdrawn. Any state
            // not listed leaves the previous background in place.
            switch (request.State)
            {
                case BrameVan.Portable.GridAPI.MRFQRequestStates.New:
                    controlBorder.Background = Application.Current.Resources["mpOSCNewStateBackground"] as SolidColorBrush;
                    break;
                case BrameVan.Portable.GridAPI.MRFQRequestStates.Quoting:
                    controlBorder.Background = Application.Current.Resources["mpOSCQuotingStateBackground"] as SolidColorBrush;
                    break;
                case BrameVan.Portable.GridAPI.MRFQRequestStates.Quoted:
                    controlBorder.Background = Application.Current.Resources["mpOSCQuotedStateBackground"] as SolidColorBrush;
                    break;
                case BrameVan.Portable.GridAPI.MRFQRequestStates.Expired:
                case BrameVan.Portable.GridAPI.MRFQRequestStates.Lost:
                    controlBorder.Background = Application.Current.Resources["mpOSCExpiredStateBackground"] as SolidColorBrush;
                    break;
                case BrameVan.Portable.GridAPI.MRFQRequestStates.Rejected:
                    controlBorder.Background = Application.Current.Resources["mpOSCRejectedStateBackground"] as SolidColorBrush;
                    break;
                case BrameVan.Portable.GridAPI.MRFQRequestStates.Verified:
                case BrameVan.Portable.GridAPI.MRFQRequestStates.VERIFIED_SELL:
                case BrameVan.Portable.GridAPI.MRFQRequestStates.Withdrawn:
                    controlBorder.Background = Application.Current.Resources["mpOSCVerifiedStateBackground"] as SolidColorBrush;
                    break;
            }
        }

        /// <summary>
        /// Fills the fields that do not change once, from the constructor only. For Swap and
        /// FwdFwd, both amounts are shown joined by " / " only when the near and far dealt amounts
        /// differ, while the tenor always shows both dates.
        /// </summary>
        private void UpdateUI()
        {
            textBlockId.Text = request.Id;
            textBlockCcyPair.Text = request.CcyPair;
            textBlockRFSTradeSide.Text = request.DisplayTradeSide;

            string amount = request.DisplayAbbrivatedDealtAmount;

            if(request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.Swap || request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.FwdFwd)
            {
                if (request.DealtAmount != request.FarDealtAmount)
                {
                    amount += " / " + request.DisplayAbbrivatedFarDealtAmount;
                }
            }
            textBlockOrderAmount.Text = amount;
            textBlockDealtCcy.Text = request.DealtCcy;
            textBlockCustName.Text = request.CounterPartyOrg;
            textBlockRFSTradeType.Text = request.DisplayTradeType;
            UpdateTenorUI();
            // Maximum must be set before UpdateExpiryTime runs, because that method drops any
            // value outside the bar's current range.
            expiryStatusProgressBar.Maximum = request.Expiry;
            textBlockChannel.Text = request.DisplayChannel;
           
            UpdateExpiryTime();
            // Sets the status, buttons and background. UpdatePricesUI then runs UpdateButtonStates
            // again, once the rates are known.
            HandleStateChange();
            UpdatePricesUI();
        }

        /// <summary>
        /// Queues itself on the Dispatcher when it is called off the UI thread. It runs again
        /// whenever DisplayValueDate changes, and the far date is then read fresh.
        /// </summary>
        private void UpdateTenorUI()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(UpdateTenorUI));
            }
            else
            {
                string tenor = request.DisplayValueDate;
                // Swap and forward-forward always show both value dates, even when they are the same.
                if (request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.Swap || request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.FwdFwd)
                {
                    tenor += " / " + request.DisplayFarValueDate;
                }

                textBlockTenor.Text = tenor;
            }
        }

        /// <summary>
        /// Each of the six text runs starts as "--". Only the requested sides, and only when rates
        /// are available, get real values. Trade types other than Spot, Outright, Swap and FwdFwd
        /// keep "--". For a two-way spot quote with rates, the bid shows all three parts and the
        /// offer shows only pips and fractional pips. Without rates, the bid shows "--" three times
        /// and the offer shows "", "--", "--".
        /// </summary>
        private void UpdatePricesUI()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(UpdatePricesUI));
            }
            else
            {
                if (request == null)
                {
                    return;
                }

                string bidRateBigFigure = "--";
                string bidRatePips = "--";
                string bidRateFracPips = "--";

                string offerRateBigFigure = "--";
                string offerRatePips = "--";
                string offerRateFracPips = "--";

                if (request.IsRatesAvailable)
                {
                    if(request.RequestedSide == BrameVan.Portable.GlobalData.RFSTradeSides.Two_Way || request.RequestedSide == BrameVan.Portable.GlobalData.RFSTradeSides.Bid)
                    {
                        if (request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.Spot)
                        {
                            bidRateBigFigure = request.BuyRate.DisplaySpreadedSpotRateCompnents.BigFigure;
                            bidRatePips = request.BuyRate.DisplaySpreadedSpotRateCompnents.Pips;
                            bidRateFracPips = request.BuyRate.DisplaySpreadedSpotRateCompnents.FractionalPips;
                        }
                        else if(request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.Outright)
                        {
                            bidRateBigFigure = request.BuyRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.BigFigure;
                            bidRatePips = request.BuyRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.Pips;
                            bidRateFracPips = request.BuyRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.FractionalPips;
                        }
                        else if (request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.Swap || request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.FwdFwd)
                        {
                            // Swap and forward-forward quotes show only the swap points, in the
                            // bold pips run. The big figure and fractional runs are emptied, not
                            // left as "--".
                            bidRateFracPips = bidRateBigFigure = string.Empty;
                            bidRatePips = request.BuyRate.DisplaySpreadedSwapPoints;
                        }
                    }

                    if (request.RequestedSide == BrameVan.Portable.GlobalData.RFSTradeSides.Two_Way || request.RequestedSide == BrameVan.Portable.GlobalData.RFSTradeSides.Offer)
                    {
                        if (request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.Spot)
                        {
                            offerRateBigFigure = request.SellRate.DisplaySpreadedSpotRateCompnents.BigFigure;
                            offerRatePips = request.SellRate.DisplaySpreadedSpotRateCompnents.Pips;
                            offerRateFracPips = request.SellRate.DisplaySpreadedSpotRateCompnents.FractionalPips;
                        }
                        else if (request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.Outright)
                        {
                            offerRateBigFigure = request.SellRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.BigFigure;
                            offerRatePips = request.SellRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.Pips;
                            offerRateFracPips = request.SellRate.NearLegDetails.DisplaySpreadedFwdRateCompnents.FractionalPips;
                        }
                        else if (request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.Swap || request.TradeType == BrameVan.Portable.GridAPI.TradeTypes.FwdFwd)
                        {
                            offerRateFracPips = offerRateBigFigure = string.Empty;
                            offerRatePips = request.SellRate.DisplaySpreadedSwapPoints;
                        }
                    }
                }

                // A two-way quote shows the big figure once, on the bid side, so the offer's copy
                // is blanked even when it is still the "--" placeholder.
                if (request.RequestedSide == BrameVan.Portable.GlobalData.RFSTradeSides.Two_Way)
                {
                    offerRateBigFigure = string.Empty;
                }

                textBlockBidRateBigFigure.Text = bidRateBigFigure;
                textBlockBidRatePips.Text = bidRatePips;
                textBlockBidRateFracPips.Text = bidRateFracPips;
                textBlockOfferRateBigFigure.Text = offerRateBigFigure;
                textBlockOfferRatePips.Text = offerRatePips;
                textBlockOfferRateFracPips.Text = offerRateFracPips;
                // Called again here because Price and Edit enablement depends on IsRatesAvailable,
                // which can change along with the rates.
                UpdateButtonStates();
            }
        }
        /// <summary>
        /// Works from the values passed in, not the request. UpdateUI later overwrites both text
        /// blocks with the request's display strings. Bid collapses the offer block and Offer
        /// collapses the bid block. Any side other than Two_Way collapses the separator, and a side
        /// that is neither Bid nor Offer keeps both rate blocks. Nothing here makes an element
        /// visible again.
        /// </summary>
        private void UpdateLayout(BrameVan.Portable.GlobalData.RFSTradeSides RFSTradeSide, BrameVan.Portable.GridAPI.TradeTypes TradeType)
        {
            textBlockRFSTradeSide.Text = BrameVan.Portable.GridAPI.RFSTradeSidesDisplayNameMap.GetDisplayName(RFSTradeSide);
            textBlockRFSTradeType.Text = BrameVan.Portable.Utils.Converter.ConvertToString(TradeType);

            switch (RFSTradeSide)
            {
                case BrameVan.Portable.GlobalData.RFSTradeSides.Bid:
                    textBlockOfferRate.Visibility = Visibility.Collapsed;
                    break;
                case BrameVan.Portable.GlobalData.RFSTradeSides.Offer:
                    textBlockBidRate.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }

            if ( RFSTradeSide != BrameVan.Portable.GlobalData.RFSTradeSides.Two_Way)
            {
                textBlockRateSeparator.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

   }
}
