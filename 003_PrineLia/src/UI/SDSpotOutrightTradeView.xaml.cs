namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using BrameVan.Common.Data;
    using BrameVan.Common.RefData;
    using BrameVan.Common.RFS;
    using BrameVan.Common.Utils;
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;

    using CommonUtils = BrameVan.Portable.Utils.CommonUtils;
    using MessageLogger = BrameVan.Portable.Utils.MessageLogger;
    using Converter = BrameVan.Portable.Utils.Converter;
    using MessageDisplayUtils = BrameVan.Portable.Utils.MessageDisplayUtils;
    using DataSrcHolder = BrameVan.Common.Data.DataSrcHolder;
    using FormatterBase = BrameVan.Portable.Utils.FormatterBase;
    using RadComboBoxItemEx = BrameVan.RadComboBoxItemEx;
    using System.Globalization;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Navigation;
    using BrameVan;
    using static BrameVan.Common.Utils.ValidationUtils;

    using Window = System.Windows.Window;
    using Options = BrameVan.Common.RefData.Options;

    /// <summary>
    /// Sales dealer spot/outright RFS trade view.
    /// </summary>
    public partial class SDSpotOutrightTradeView : UserControl
    {
        /// <summary>
        /// Size the notes panel grows to when it is shown and starts from when it is hidden;
        /// OnAdditionalNotesClicked only reopens the panel once both sizes are back to 0, so the
        /// hide animation must end at 0.
        /// </summary>
        private const double ORDER_NOTES_PANEL_HEIGHT = 200;
        private const double ORDER_NOTES_PANEL_WIDTH = 300;
        /// <summary>
        /// Duration in milliseconds of the notes panel animations; the height animations reuse the
        /// Duration of the show width animation.
        /// </summary>
        private const int PANEL_TOGGLE_DELAY = 300;

        #region Members

        /// <summary>
        /// Number of leading characters of the sales-dealer mid-rate pips text that go into the
        /// main text block; UpdateSalesDealerMidRateUI puts the remainder into the fractional
        /// block.
        /// </summary>
        const int pipsLength = 2;
        
        /// <summary>
        /// Pair text last taken from the pair combo. Quote convention, order amounts, max order
        /// size, dealt currency and P&amp;L currency lookups are all keyed on it, and an empty
        /// value makes SetDealtCcy blank the dealt currency button.
        /// </summary>
        string selectedCcyPair = string.Empty;
        /// <summary>
        /// Server-reported errors keyed by the control they belong to. HandleRFSRequestFailed fills
        /// it, ValidateInputParameters merges it into the client checks so a new quote stays
        /// blocked until the user corrects the field, and it is emptied on a pair change or when
        /// the picker loses focus with a valid tenor.
        /// </summary>
        Dictionary<Control, string> serverValidationResult = new Dictionary<Control, string>();
        /// <summary>
        /// Set once in InitializePostLogin. It is the key used to filter shared price updates, to
        /// fetch this view's market data book, and to tag outgoing requests, cancels and
        /// nothing-done lookups.
        /// </summary>
        string viewId = string.Empty;
        /// <summary>
        /// The customer rate and trade ticket controls are created once and swapped in and out of
        /// radTransitonCtrl, so the handlers attached to them in Intialize stay attached across
        /// swaps.
        /// </summary>
        SpotOutrightCustomerRateControl customerRateCtrl = new SpotOutrightCustomerRateControl();
        SpotOutrightTradeTicketControl tradeTicketCtrl = new SpotOutrightTradeTicketControl();
        /// <summary>
        /// Transaction id of the quote currently priced, stored on SERVER_RESPONSE. ProcessTrade
        /// only accepts a trade whose TradeId matches it, and it is emptied when that trade is
        /// handled or the view returns to None.
        /// </summary>
        string activeTransactionId = string.Empty;

        /// <summary>
        /// Set by the max-notional override button; while true UpdateUI skips the notional limit
        /// check so Buy and Sell stay enabled. Only the None state clears it, so the override lasts
        /// for the whole current quote.
        /// </summary>
        bool isUserClickOverrideButton;
        Amount maxNotionalAmount;
        string overrideButtonToolTip;
        /// <summary>
        /// Raised while combos are refilled from code so the pair and SD org selection handlers
        /// ignore the selection events that produces; both loaders lower it again in finally
        /// blocks.
        /// </summary>
        bool suspendNotifications = false;

        List<RadComboBoxItemEx> sdOrgsDataSource = new List<RadComboBoxItemEx>();
        Options userOptions;
        Brush dealtCcyBaseBackColor;
        Brush dealtCcyBaseForeColor;
        Brush dealtCcyTermBackColor;
        Brush dealtCcyTermForeColor;
        /// <summary>
        /// Client countdown in seconds, decremented by the expiry timer; serverExpiryCount holds
        /// the remaining seconds from the latest market data book, and UpdateExpiryTimeControls
        /// shows the smaller of the two. Both restart from the configured expiry in the None state.
        /// </summary>
        int expiryCount = 0;
        int serverExpiryCount = 0;
        /// <summary>
        /// Created on the first PriceObtained state; as a System.Threading timer its callback runs
        /// on a thread-pool thread. The None state pauses it with Change(Infinite) and reuses it
        /// for the next quote.
        /// </summary>
        Timer expiryTimer;
        /// <summary>
        /// Kept in a field so OnValidationAlertWindowClosed can focus the first failing control
        /// after the alert closes.
        /// </summary>
        ValidationResult validationResult;
        /// <summary>
        /// Request last sent. UpdateUI, the P&amp;L, spread and notional checks read its price
        /// type, tenor, dealt amount and dealt currency. It is not cleared on reset, which lets
        /// SetUserSelectedValueDate restore its tenor into the picker.
        /// </summary>
        RFSPriceRequest currentRFSPriceRequest = null;
        /// <summary>
        /// Delegates cached in Intialize so Dispatcher.BeginInvoke calls from background threads
        /// reuse one instance per target method.
        /// </summary>
        Action<MarketDataBook> uiUpdater;
        Action<Trade> processTradeAction;
        Action expiryTimeUpdater;

        /// <summary>
        /// Backing field of RFSViewState; assigning the property instead runs
        /// HandleRFSViewStateChange on a real change.
        /// </summary>
        RFSViewStates rfsViewState;
        
        FXIRefData fxiRefData;
        FXRateBasis fxRateBasis;
        /// <summary>
        /// True once the user edits a customer rate or presses Freeze. While set, incoming prices
        /// no longer overwrite customer spot rates, points, spreads and final prices, and UpdateUI
        /// only refreshes P&amp;L. Change it through FreezeCustomerRateUpdate so the customer
        /// control's own flag stays in step.
        /// </summary>
        bool freezeCustomerRateUpdate;
        /// <summary>
        /// Top-of-book bid and offer from the latest market data book. A book whose rate list is
        /// null keeps the previous value, an empty list sets null, and the Buy, Sell and
        /// nothing-done spread figures are computed from these.
        /// </summary>
        DataSrcRate bidDataSrcRate;
        DataSrcRate offerDataSrcRate;
        /// <summary>
        /// Parsed pair of the last request, set in GetRFSPriceRequest; UpdatePnL uses its variable
        /// currency to decide whether the dealt amount needs converting to base units.
        /// </summary>
        CurrencyPair selectedCcyPairObj;
        /// <summary>
        /// Accept arguments of the last Buy or Sell click, stored in NotifyPriceAcceptance and
        /// dropped in the None state.
        /// </summary>
        SDRFSPriceAcceptEventArgs tradeRequestEventArgs = null;
        /// <summary>
        /// Alert shown when a negative-spread price is blocked; held so the None state can close it
        /// and its Closed handler can drop the reference.
        /// </summary>
        FXIAlertWindow negativeSpreadAlertWindow;

        /// <summary>
        /// Built once in InitializeAdditionalNotesCtrlAnimation and started on
        /// notesControlContainer by the notes button.
        /// </summary>
        Storyboard storyBoardToShowAdditionalNotesCtrl;
        Storyboard storyBoardToHideAdditionalNotesCtrl;

        #endregion Members

        #region Constructor

        public SDSpotOutrightTradeView()
        {
            // InitializeComponent has to come first because Intialize attaches handlers to the
            // controls it creates.
            this.InitializeComponent();
            
            // Only control wiring happens here; data that needs the logged-in user's options is
            // loaded later by InitializePostLogin and RestoreLayout.
            this.Intialize();
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Initialize this control after login is successful.
        /// </summary>
        /// <param name="OwnerWindow">Main window object.</param>
        public void InitializePostLogin(Control OwnerWindow)
        {
            // The options must be in place before HandleRFSViewStateChange below, whose None
            // branch reads the expiry time and other settings from them.
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            viewId = BrameVan.Portable.Utils.CommonUtils.CreateUniqueViewIdentifier();
            // Both countdowns start at the configured expiry in seconds, so the first quote's
            // timer display is full.
            expiryCount = serverExpiryCount = userOptions.ICCOptionsObj.RFSExpiryTime;

            // Subscribes to the shared price event; SubscribeToControlEvents removes any earlier
            // subscription first, so calling this method again does not double the updates.
            this.SubscribeToControlEvents();
            // Runs the state handler directly for the starting state, because the RFSViewState
            // setter only reacts when the value changes; this clears prices, shows Get Quote,
            // unlocks inputs and sets the expiry display.
            this.HandleRFSViewStateChange();
            this.UpdateNumberFormat();

            // Reference data used for quote conventions by RequestForPrice and
            // UpdatePriceEntryControlQuoteConvention.
            fxiRefData = BrameVan.Portable.GlobalData.AppData.FXIRefDataObj as FXIRefData;

            // Show/Hide MiFID
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
            {
                // MiFID fields are initialized and shown only for users with the permission; for
                // others the three MiFID grid rows are collapsed to zero height.
                this.mifidControl.Initialize();
                this.ShowMiFID();
            }
            else
            {
                this.HideMiFID();
            }
        }


        /// <summary>
        /// Apply current theme for controls.
        /// </summary>
        public void ApplyTheme()
        {
            datePicker.ApplyTheme();
            customerRateCtrl.ApplyTheme();

            // Brushes are re-read from the current theme so a theme switch recolors the dealt
            // currency button; unlike Intialize, no fallback brush is applied here.
            this.dealtCcyBaseBackColor = Application.Current.Resources["FXIDealtCcyButtonBackColor"] as SolidColorBrush;
            this.dealtCcyBaseForeColor = Application.Current.Resources["FXIDealtCcyButtonForeColor"] as SolidColorBrush;
            this.dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
            this.dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;

            // Picks the color set by comparing the button's current text with the pair's base
            // currency: for EURUSD, a button showing USD selects the term colors and one showing
            // EUR the base colors.
            bool BaseCcySelected = true;
            CurrencyPair currencyPairObj = new CurrencyPair(selectedCcyPair);
            string currentCcy = (btnDealtCcy.Content).ToString();
            if (currentCcy != currencyPairObj.BaseCurrency)
            {
                BaseCcySelected = false;
            }
             
            this.SetDealtCcyColor(BaseCcySelected);
            this.tradeTicketCtrl.ApplyTheme();
        }

        /// <summary>
        /// Restores the ticket to last saved state of the user.
        /// </summary>
        /// <param name="SDSpotOutrightTradeViewLayout">Layout object.</param>
        public void RestoreLayout(SalesDealerSpotOutrightTradeViewLayout SDSpotOutrightTradeViewLayout)
        {
            try
            {
                SalesDealerSpotOutrightTradeViewLayout layout = SDSpotOutrightTradeViewLayout as SalesDealerSpotOutrightTradeViewLayout;
                string SelectedCcyPairText = string.Empty;
                string DealtAmount = string.Empty;
                string DealtCcyText = string.Empty;
                string Tenor = string.Empty;

                // A missing layout or a missing pair block leaves all four values empty, so
                // LoadData falls back to the first configured pair, the pair's first configured
                // amount and the SPOT tenor.
                if (layout != null && layout.CcyPairTenorObj != null)
                {
                    SelectedCcyPairText = layout.CcyPairTenorObj.CcyPairName;
                    DealtCcyText = layout.CcyPairTenorObj.DealtCcy;

                    if (!string.IsNullOrEmpty(layout.CcyPairTenorObj.DealtAmount))
                    {
                        try
                        {
                            // Saved amounts are culture-invariant and are reformatted for the
                            // current number format; a failure is only logged and leaves the
                            // amount empty, which again selects the first configured amount.
                            DealtAmount = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(layout.CcyPairTenorObj.DealtAmount);
                        }
                        catch (Exception ExceptionObj)
                        {
                            MessageLogger.Instance.LogException(
                                BrameVan.Portable.Utils.MessageLogTypes.ERROR,
                                "Exception at RFSSpotOutrightTradeView.RestoreLayout ",
                                ExceptionObj);
                        }
                    }

                    Tenor = layout.Tenor;
                }

                // The pair, dealt currency, amount and tenor are loaded before the org combo; any
                // exception from here on is caught and logged by the outer handler, leaving the
                // ticket partly restored.
                this.LoadData(SelectedCcyPairText, DealtCcyText, DealtAmount, Tenor);
                // Org and account are matched by the saved id and name; an org id that is no
                // longer configured selects the first org and drops the saved account.
                this.LoadSDOrgDropdown(layout.SDOrg, layout.SDAccount);

                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
                {
                    this.mifidControl.ResoreLayout(layout.MifidDetails);
                }

                if (layout != null &&
                    !string.IsNullOrEmpty(layout.Notes))
                {
                    // Restored notes tick Remember so they survive the next reset, since the None
                    // state empties notes whose Remember box is unticked.
                    this.NotesControl.textBoxOrderNotes.Text = layout.Notes.Trim();
                    this.NotesControl.checkBoxRember.IsChecked = true;
                }

            }
            catch (Exception ExceptionObj)
            {
                MessageLogger.Instance.LogException(
                    BrameVan.Portable.Utils.MessageLogTypes.ERROR,
                    "Exception at SDSpotOutrightTradeView.RestoreLayout ",
                    ExceptionObj);
            }
        }

        /// <summary>
        /// Set view according to current RFS State of Server
        /// </summary>
        /// <param name="RFSRequestObj">RFSRequestObj</param>
        public void SetRFSViewState(RFSRequest RFSRequestObj)
        {
            // A null request is ignored and the view state stays as it is.
            if (RFSRequestObj == null)
            {
                return;
            }

            RFSRequestStates requestState = RFSRequestObj.RequestState;

            switch (requestState)
            {
                // The transaction id stored here is what ProcessTrade later matches incoming
                // trades against.
                case RFSRequestStates.SERVER_RESPONSE:
                    RFSViewState = RFSViewStates.PriceObtained;
                    activeTransactionId = RFSRequestObj.TransactionId;
                    break;

                // Once completion is received HandleRFSPriceUpdate stops posting new books to
                // UpdateUI, so the last prices stay on screen.
                case RFSRequestStates.SERVER_COMPLETION:
                    RFSViewState = RFSViewStates.RFSCompletionReceived;
                    break;

                case RFSRequestStates.RESPONSE_ERROR:
                    // The server error is mapped onto the controls before the reset to None, and
                    // None does not clear serverValidationResult, so a tenor error stays marked on
                    // the picker after the ticket unlocks.
                    this.HandleRFSRequestFailed(RFSRequestObj.ErrorCode);
                    RFSViewState = RFSViewStates.None;
                    break;

                // A withdrawn price (CANCELLED) and an expired one (COMPLETION_RECEIVED_FROM_SENDER_QUEUE)
                // free the ticket; the deal done frees it once its trade ticket is closed.
                case RFSRequestStates.CREATED:
                case RFSRequestStates.COMPLETION_RECEIVED_FROM_SENDER_QUEUE:
                case RFSRequestStates.CANCELLED:
                case RFSRequestStates.JUST_TRADED_EVENT_RECEIVED:
                    RFSViewState = RFSViewStates.None;
                    break;
                // Sent-to-server is shown with the RequestError state, which disables the customer
                // rate controls and the cancel button.
                case RFSRequestStates.SENT_TO_SERVER:
                    RFSViewState = RFSViewStates.RequestError;
                    break;
                // These request states leave the view state unchanged.
                case RFSRequestStates.READY_TO_SEND:
                case RFSRequestStates.ERROR_REPORT_FROM_SERVER:
                case RFSRequestStates.OPERATION_ABORTED:
                case RFSRequestStates.REQUEST_RETRY_INITIATED:
                case RFSRequestStates.REQUEST_RETRY_SENT:
                    break;
            }
        }

        /// <summary>
        /// Updates the trade ticket control.
        /// </summary>
        /// <param name="TradeObj">Trade information.</param>
        public void ProcessTrade(Trade TradeObj)
        {
            // Trades can arrive on a background thread; the call is re-posted to the UI thread
            // through the cached delegate and this invocation returns at once.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(processTradeAction, TradeObj);
                return;
            }
            // Only the trade for the quote this view priced is handled; trades for other views,
            // and any trade after the id has been cleared, are ignored.
            if (TradeObj.TradeId != activeTransactionId)
            {
                return;
            }
            // While the view is still in PriceObtained the trade is ignored, so the rate panel is
            // not replaced under a live price.
            if (rfsViewState == RFSViewStates.PriceObtained)
            {
                return;
            }
            // A cancelled trade unlocks the ticket through the None state and does not show the
            // trade ticket.
            if (TradeObj.TradingEvent == TradingEvents.TradeCanceled)
            {
                RFSViewState = RFSViewStates.None;
                activeTransactionId = string.Empty;
                return;
            }

            // The id is cleared before populating so a repeat of the same trade is ignored; the
            // trade ticket replaces the customer rate control until its Close button swaps the
            // rate control back.
            activeTransactionId = string.Empty;
            tradeTicketCtrl.Populate(TradeObj);
            radTransitonCtrl.Content = tradeTicketCtrl;
        }

        /// <summary>
        /// Handles the change in Number Formatting.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            // Separators are pushed into the price controls first so they parse and show values in
            // the new format.
            this.UpdateNumberFormat();
            if (this.comboAmount.EditableTextBox != null)
            {
                string amount = this.comboAmount.EditableTextBox.Text;
                // The amount text is converted in place to the new separators; if it cannot be
                // converted, the configured default SPOT deal size for the pair replaces it.
                if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref amount))
                {
                    if (this.comboAmount.EditableTextBox.Text != amount)
                    {
                        this.comboAmount.EditableTextBox.Text = amount;
                    }
                }
                else
                {
                    this.comboAmount.EditableTextBox.Text = userOptions.FXIOptionsObj.GetDealSize(comboCcyPair.Text, "SPOT", TradeSide.None, true);
                }
            }
            // Forgetting the last valid text stops a later revert from restoring a value written
            // in the old number format.
            this.comboAmount.ClearLastValidSelectedText();
        }
        
        /// <summary>
        /// Applies the settings when user applies/ ok on options dialog.
        /// </summary>
        public void ApplySettings()
        {
            // Load ccypairs again.
            string currentSelectedPair = this.comboCcyPair.SelectedItem == null ? null : this.comboCcyPair.SelectedItem.ToString();
            // The selection handler is detached while the pair list is reloaded and the old pair
            // reselected, so keeping the same pair does not reset the amount and dealt currency; a
            // pair no longer configured leaves no selection.
            this.comboCcyPair.SelectedIndexChanged -= OnCcyPairSelectionChanged;
            LoadCcyPairs();
            this.comboCcyPair.SelectedItem = this.comboCcyPair.Items.OfType<string>().Where(i => i.Equals(currentSelectedPair)).FirstOrDefault();
            this.comboCcyPair.SelectedIndexChanged += OnCcyPairSelectionChanged;

            // Revert amount shortcut setting for auto unit shortcuts.  
            this.comboAmount.IsTextSearchEnabled = !userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;

            // Load amount  combo.
            bool Reset = userOptions.RevertToDefaultSizeAfterPriceTaking();

            // With an RFS in progress the amount is never reset, whatever the revert-after-trade
            // option says; LoadOrderAmountCombo with Reset false keeps the current text when it is
            // a valid amount.
            if (RFSViewState != RFSViewStates.None)
            {
                Reset = false;
            }

            LoadOrderAmountCombo(this.comboAmount, Reset, this.comboAmount.EditableTextBox.Text);
            this.datePicker.DateFormat = FormatterBase.Instance.GetDateFormat();
            // The limit is reloaded because the options dialog can change the max order size for
            // the pair.
            this.UpdateMaxNotionalAmount();
        }

        /// <summary>
        /// Returns layout info.
        /// </summary>
        /// <returns></returns>
        public SalesDealerSpotOutrightTradeViewLayout GetLayoutDetails()
        {
            SalesDealerSpotOutrightTradeViewLayout layoutDetails = new SalesDealerSpotOutrightTradeViewLayout();

            layoutDetails.CcyPairTenorObj = new CcyPairTenor();

            layoutDetails.CcyPairTenorObj.CcyPairName = this.selectedCcyPair;
            // The amount is stored unformatted so RestoreLayout can rebuild it under any number
            // format.
            layoutDetails.CcyPairTenorObj.DealtAmount = FormatterBase.Instance.GetUnFormattedAmount(comboAmount.EditableTextBox.Text);
            layoutDetails.CcyPairTenorObj.DealtCcy = (btnDealtCcy.Content) as string;
           
            // Only a named tenor that passes IsValidTenor is saved; an explicit value date is
            // dropped, so a restore falls back to SPOT.
            string Tenor = datePicker.GetSelectedDateTenor();
            if (!string.IsNullOrEmpty(Tenor) && RFSUtils.IsValidTenor(Tenor))
            {
                layoutDetails.Tenor = Tenor;
            }

            // The SD org is saved by its id, not its display text, matching the id lookup in
            // LoadSDOrgDropdown.
            string selectedCombo = GetSelectedSDOrgCombo();
            if (!string.IsNullOrEmpty(selectedCombo))
            {
                layoutDetails.SDOrg = selectedCombo;
            }

            // An account is saved only when the chosen org had accounts loaded.
            if (comboAccount.Items.Count != 0)
            {
                layoutDetails.SDAccount = comboAccount.Text;
            }

            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
            {
                layoutDetails.MifidDetails = mifidControl.GetLayoutDetails();
            }

            // Notes are saved only when Remember is ticked; otherwise the layout carries an empty
            // string.
            layoutDetails.Notes = string.Empty;
            if (this.NotesControl.checkBoxRember.IsChecked == true)
            {
                layoutDetails.Notes = this.NotesControl.textBoxOrderNotes.Text;
            }

            return layoutDetails;
        }  
           
        /// <summary>
        /// Release all resources associated with this control.
        /// </summary>
        internal void ReleaseResources()
        {
            // The price event is static, so removing this handler is what stops a discarded view
            // from receiving updates and being kept alive by the event; the customer Buy and Sell
            // handlers are detached as well.
            RFSMarketDataBookCollection.RFSPriceUpdateAvailable -= new RFSMarketDataBookCollection.MarketBookUpdateEventHandler(this.OnRFSPriceUpdateAvailable);  
            customerRateCtrl.BuyClicked -= this.OnCustomerRateBuyClicked;
            customerRateCtrl.SellClicked -= this.OnCustomerRateSellClicked;
        }

        /// <summary>
        /// Updates the OCX layout according to the current OCX layout type.
        /// </summary>
        /// <param name="IsAttached">True if OCX is attached. False otherwise.</param>
        /// <param name="AnimationRequired">True if animation is needed. False otherwise.</param>
        public void UpdateOCXLayout(bool IsAttached, bool AnimationRequired)
        {
            // The full attached layout gets automatic scroll bars and a minimum grid size of 510
            // wide by 560 high; every other layout drops the minimum size and disables scrolling
            // so the grid shrinks to fit.
            if (IsAttached && BrameVan.Portable.GlobalData.AppData.CurrentLayout.OCXLayoutType == OCXLayoutTypes.Full)
            {
                this.scrollViewer.HorizontalScrollBarVisibility = this.scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                this.grid.MinHeight = 560;
                this.grid.MinWidth = 510;
            }
            else
            {
                this.scrollViewer.HorizontalScrollBarVisibility = this.scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                this.grid.MinHeight = 0;
                this.grid.MinWidth = 0;
            }
        }
        #endregion Public Methods

        #region UI Events

        /// <summary>
        /// Occurs when clear button is clicked.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            // Resets inputs to defaults: first SD org, empty tenor, first amount, cleared MiFID
            // fields and the pair's base currency; selecting the first org also reloads its
            // accounts through the org selection handler, while pair and notes are kept.
            if (this.sdOrgsDataSource.Count != 0)
            {
                comboSDOrg.SelectedItem = this.sdOrgsDataSource[0];
            }

            datePicker.SetSelectedDateTenor(string.Empty);
            if (comboAmount.Items.Count != 0)
            {
                comboAmount.SelectedIndex = 0;
            }

            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
            {
                mifidControl.Clear();
            }

            if (!string.IsNullOrEmpty(selectedCcyPair))
            {
                CurrencyPair currencyPair = new CurrencyPair(selectedCcyPair);
                this.SetDealtCcy(currencyPair.BaseCurrency);
            }
        }

        /// <summary>
        /// Occurs when price update is available.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="UpdatedViewIds">Updated view Ids.</param>
        protected virtual void OnRFSPriceUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
        {
            // The event is shared by all views and the dictionary holds the view ids with new
            // data; only this view's id triggers a refresh.
            if (!UpdatedViewIds.ContainsKey(viewId))
            {
                return;
            }

            this.HandleRFSPriceUpdate();
        }

        /// <summary>
        /// Occurs when user clicks get quote button.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnGetQuoteButtonClick(object sender, RoutedEventArgs e)
        {
            // The result is kept in a field so the alert's Closed callback can find the failing
            // controls.
            validationResult = this.ValidateInputParameters();
            if (validationResult.Errors.Count > 0)
            {
                // The alert shows the summary heading followed by one line per failing control,
                // and no request is sent.
                StringBuilder text = new StringBuilder();
                text.AppendLine(
                    MessageDisplayUtils.Instance.GetDisplayText(
                    "ID_ERROR_SUMMARY"));
                foreach (string err in validationResult.Errors.Values)
                {
                    text.AppendLine(err);
                }
                this.ShowValidationAlert(text.ToString(), OnValidationAlertWindowClosed);
                return;
            }

            this.RequestForPrice();
        }

        /// <summary>
        /// Occurs when the validation alert window is closed.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Window close event arguments.</param>
        void OnValidationAlertWindowClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            // Focus goes to the first non-null control the error dictionary yields, so the user
            // lands on a field to correct.
            if (validationResult.Errors != null &&
                validationResult.Errors.Count > 0)
            {
                //Focus should be set to 1st invalid control.
                foreach (Control c in validationResult.Errors.Keys)
                {
                    if (c != null)
                    {
                        c.Focus();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Happens when NTG button is clicked.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Routed event arguments.</param>
        void OnNTGButtonClick(object sender, RoutedEventArgs e)
        {
            this.Focus();
            
            // Nothing-done is ignored until the server has answered the request.
            if (RFSViewState == RFSViewStates.RequestInProgress)
            {
                return;
            }

            // Null when no request is registered under this view id, in which case nothing is sent
            // and the state does not change.
            RFSNothingDoneRequest nothingDoneRequest = this.GetNothingDoneRequest();
            if (nothingDoneRequest == null)
            {
                return;
            }
            BrameVan.Common.RFS.RFSRequestManager.Instance.CancelRFSPrice(nothingDoneRequest);
            // This state disables Cancel and nothing-done until a server state moves the view on.
            RFSViewState = RFSViewStates.NothingDonePriceRequestSent;
        }

        /// <summary>
        /// Occurs when cancel qoute button is clicked.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnCancelQuoteButtonClick(object sender, RoutedEventArgs e)
        {
            this.Focus();

            // Cancelling is ignored until the server has answered the request.
            if (RFSViewState == RFSViewStates.RequestInProgress)
            {
                return;
            }

            // The owner cancels the RFS by view id; the state changes even when no handler is
            // attached.
            if (CancelRFSPriceClick != null)
            {
                CancelRFSPriceClick(this, this.ViewId);
            }
            RFSViewState = RFSViewStates.NothingDonePriceRequestSent;
        }
        
        /// <summary>
        /// Occurs when currency pair selection is changed.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnCcyPairSelectionChanged(object sender, EventArgs e)
        {
            // Ignored while LoadCcyPairs or LoadSDOrgDropdown refill combos from code.
            if (suspendNotifications)
            {
                return;
            } 

            selectedCcyPair = comboCcyPair.Text;
            // Passing null makes SetDealtCcy fall back to the new pair's base currency, so a pair
            // change always starts dealing in base.
            this.SetDealtCcy(null);
            this.HandleCcyPairChange();
        }

        /// <summary>
        /// Occurs when ccy pair is not in list.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnCcyPairNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // Typed pairs must exist in the configured list; an alert is shown and Cancel rejects
            // the typed text.
            e = new FXIComboBoxValidateEventArgs();
            string ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID");
            string Header = BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle; FXIAlertWindow alertWindow = new FXIAlertWindow(Header, ErrorMessage, AlertImages.Warning);
            alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.None, ValidationErrorWindowButtons.None);
            e.Cancel = true;
        }

        /// <summary>
        /// Happens when SDOrg is not found in the current SDOrg dropdown list.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnSDOrgNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // Free text is always rejected; when orgs are loaded the combo is also told to reset
            // to its previous value.
            e = new FXIComboBoxValidateEventArgs();
            e.Cancel = true;

            if (sdOrgsDataSource.Count != 0)
            {
                e.ResetValue = true;
            }
        }
        
        /// <summary>
        /// Happens when Account is not found in the current Account dropdown list.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnAccountNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // Free text is always rejected; when accounts are loaded the combo resets to its
            // previous value.
            e = new FXIComboBoxValidateEventArgs();
            e.Cancel = true;

            if (comboAccount.Items.Count != 0)
            {
                e.ResetValue = true;
            }
        }

        /// <summary>
        /// Occurs when order amount text is changed.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Text change event arguments.</param>
        void OnOrderAmountComboTextChanged(object sender, TextChangedEventArgs e)
        {
            FXIComboBox objUserControl = sender as FXIComboBox;
            string input = objUserControl.EditableTextBox.Text;
            // Empty text is left alone, so clearing the field does not trigger validation.
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            string ControlTagKeyVal = string.Empty;

            // Text that fails validation is left exactly as typed; only valid amounts get
            // reformatted while typing.
            bool valid = InputValidator.ValidateAmount(ref input, false, selectedCcyPair, out ControlTagKeyVal);

            if (!valid)
            {
                return;
            }

            // Thousand separators are inserted while typing when the helper asks for them, e.g.
            // 1000000 becomes 1,000,000 under a comma-grouping format.
            bool flag = ESPDealingUtils.ShouldAddThousandSeparator(input);
            if (flag)
            {
                input = FormatterBase.Instance.AddThousandSeparator(input);
                if (input != objUserControl.EditableTextBox.Text)
                {
                    // The handler detaches itself while the text is rewritten, so setting Text
                    // does not re-enter it.
                    objUserControl.TextChanged -= OnOrderAmountComboTextChanged;

                    int OldCaretIndex = objUserControl.EditableTextBox.CaretIndex;
                    // A caret at the end of the old text gets an index based on the new, longer
                    // text; a caret anywhere else keeps its old index.
                    int newCaretIndex = OldCaretIndex == objUserControl.EditableTextBox.Text.Length ? input.Length + 1 : OldCaretIndex;

                    objUserControl.EditableTextBox.Text = input;
                    objUserControl.EditableTextBox.CaretIndex = newCaretIndex;

                    objUserControl.TextChanged += OnOrderAmountComboTextChanged;
                }
            }
        }

        /// <summary>
        /// Occurs when the amount combo looses focus.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Routed event arguments.</param>
        void OnOrderAmountComboLostFocus(object sender, RoutedEventArgs e)
        {
            FXIComboBox objUserControl = sender as FXIComboBox;
            string input = objUserControl.EditableTextBox.Text;
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            string ControlTagKeyVal = string.Empty;

            // Validation can rewrite the text through the ref parameter; the rewritten form is
            // written back only when it differs, to avoid a needless text change.
            bool valid = InputValidator.ValidateAmount(ref input, false, selectedCcyPair, out ControlTagKeyVal);

            if (!valid)
            {
                return;
            }

            if (input != objUserControl.EditableTextBox.Text)
            {
                objUserControl.Text = input;
            }
        }

        /// <summary>
        /// Occurs when order amount is not found in the list.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnOrderAmountNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            FXIComboBox objUserControl = sender as FXIComboBox;
            string input = objUserControl.EditableTextBox.Text;

            e = new FXIComboBoxValidateEventArgs();

            string ControlTagKeyVal = string.Empty;

            // Unlisted amounts are accepted as long as they validate; otherwise the last valid
            // amount is restored and fully selected for retyping, and the entry is cancelled.
            bool valid = InputValidator.ValidateAmount(ref input, true, selectedCcyPair, out ControlTagKeyVal);
            if (!valid)
            {
                if (objUserControl.EditableTextBox != null)
                {
                    Amount amount = new Amount();
                    string textInTextBox = objUserControl.GetLastValidSelectedText(out amount);
                    objUserControl.EditableTextBox.Text = textInTextBox;
                    objUserControl.EditableTextBox.Focus();
                    objUserControl.EditableTextBox.SelectAll();
                }

                e.Cancel = true;
            }
        }

        /// <summary>
        /// Occurs when dealt ccy is clicked.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Routed event arguments.</param>
        void OnDealtCcyClick(object sender, RoutedEventArgs e)
        {
            // Toggles the dealt currency: for EURUSD, EUR switches to USD, USD or any other text
            // switches back to EUR, and an empty button starts at EUR; the button color and
            // Buy/Sell captions follow.
            bool BaseCcySelected = true;
            string ccyText = btnDealtCcy.Content as string;
            CurrencyPair currencyPair = new CurrencyPair(selectedCcyPair);

            if (string.IsNullOrEmpty(ccyText))
            {
                ccyText = currencyPair.BaseCurrency;
            }
            else if (currencyPair.BaseCurrency == ccyText)
            {
                ccyText = currencyPair.VariableCurrency;
                BaseCcySelected = false;
            }
            else
            {
                ccyText = currencyPair.BaseCurrency;
            }

            btnDealtCcy.Content = ccyText;
            this.SetDealtCcyColor(BaseCcySelected);
            customerRateCtrl.UpdateBuySellButtonTexts(BaseCcySelected, ccyText);
        }

        /// <summary>
        /// Occurs when drop down of date tenor picker is opened.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnDatePickerDropDownOpened(object sender, RoutedEventArgs e)
        {
            // No need to show past dates in the date control.
            FXITenorDatePicker objUserControl = sender as FXITenorDatePicker;

            if (objUserControl == null)
            {
                return;
            }

            // Dates before the current date in the application's time zone cannot be picked from
            // the calendar.
            objUserControl.SelectableDateStart = TimeUtils.GetCurrentAppTimeZoneDateTime();
        }

        /// <summary>
        /// Occurs when tenor picker loses keyboard focus.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnTenorDatePickerLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            FXITenorDatePicker objUserControl = sender as FXITenorDatePicker;
            if (objUserControl == null)
            {
                return;
            }

            // Focus moving between the picker's own inner parts is not a real exit, so nothing is
            // validated then.
            if (objUserControl.IsKeyboardFocusWithin)
            {
                return;
            }

            string Tenor = objUserControl.GetSelectedDateTenor();
            if (string.IsNullOrEmpty(Tenor))
            {
                return;
            }

            string displayTenor = string.Empty;
            DateTime value;
            // ExtractValueDate yields a display tenor, a value date, or both; the picker text is
            // replaced by the display form when the two differ.
            RFSUtils.ExtractValueDate(Tenor, objUserControl.DateFormat, out displayTenor, out value);

            if (!string.IsNullOrEmpty(displayTenor) &&
                Tenor != displayTenor)
            {
                objUserControl.SetSelectedDateTenor(displayTenor);
            }

            string ErrorMessage = string.Empty;

            // Input giving neither a tenor nor a date is unreadable; a readable date before
            // today's UTC date is rejected as well.
            if (displayTenor == string.Empty && value == DateTime.MinValue)
            {
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_TENOR_OR_VALUE_DATE");
            }
            else if (value != DateTime.MinValue)
            {
                DateTime dateFromDateTenor = value;
                DateTime currentServerTime = CommonUtils.GetCurrentDateTimeInUtc().Date;
                if (dateFromDateTenor < currentServerTime)
                {
                    ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_VALUE_DATE_EARLIER_THAN_TODAY");
                }
            }

            // Display error message if any
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                // On error the picker takes focus back so the user must correct it before moving
                // on.
                this.ShowValidationAlert(ErrorMessage, null);
                e.Handled = true;
                objUserControl.Focus();
                return;
            }

            // A valid entry clears an earlier server error for the picker, so the next Get Quote
            // is no longer blocked by it.
            if (serverValidationResult.ContainsKey(objUserControl))
            {
                UIHelpers.ClearValidationError(objUserControl);
                serverValidationResult.Remove(objUserControl);
            }
        }

        /// <summary>
        /// Occurs when SDOrg dropdown selection changes.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnSDOrgSelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            if (suspendNotifications)
            {
                return;
            }

            // Each user change of org reloads that org's accounts and selects the first one.
            this.LoadAccountDropdown();
        }
        
        /// <summary>
        /// Occurs when control size changes.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The customer rate control re-renders its prices for the new size.
            customerRateCtrl.UpdatePrice();
        }

        /// <summary>
        /// Clears the spot rate/points and provider and expiry information.
        /// 
        /// </summary>
        void ClearPrice()
        {
            salesRateControl.ClearPrice();
            customerRateCtrl.ClearPrice();

            // Clearing prices also unfreezes customer rates, so the next quote's prices flow
            // straight into the customer fields.
            this.FreezeCustomerRateUpdate = false;
        }

        /// <summary>
        /// Occurs when time expires.
        /// </summary>
        /// <param name="state"></param>
        void OnExpiryTimerTick(object state)
        {
            // Update the UI.
            if (expiryCount > 0)
            {
                // Called on a thread-pool thread once a second; the count stops at 0 and
                // UpdateExpiryTimeControls marshals the display update to the UI thread.
                expiryCount--;
            }

            UpdateExpiryTimeControls();
        }

        /// <summary>
        /// Occurs when reset button is clicked.
        /// </summary>
        /// <param name="sender">Button object.</param>
        /// <param name="e">Event arguments.</param>
        void OnResetButtonClick(object sender, RoutedEventArgs e)
        {
            // Unfreezing replays the current market data book so the customer fields catch up with
            // the latest price.
            FreezeCustomerRateUpdate = false;
        }

        /// <summary>
        /// Occurs when freeze button is clicked.
        /// </summary>
        /// <param name="sender">Button object.</param>
        /// <param name="e">Event arguments.</param>
        void OnFreezeButtonClick(object sender, RoutedEventArgs e)
        {
            // Freezing keeps the customer fields as they are while new prices keep updating the
            // sales side and P&L.
            FreezeCustomerRateUpdate = true;
        }

        /// <summary>
        /// Occurs when user clicks close buttons on the trade ticket.
        /// </summary>
        /// <param name="sender">Button object.</param>
        /// <param name="e">EventArgs</param>
        void OnTradeTicketCloseClicked(object sender, EventArgs e)
        {
            // Swaps the rate control back in and resets the ticket through the None state.
            radTransitonCtrl.Content = customerRateCtrl;
            RFSViewState = RFSViewStates.None;
        }

        /// <summary>
        /// Occurs when user hits sell button.
        /// </summary>
        /// <param name="sender">Button object.</param>
        /// <param name="e">EventArgs</param>
        void OnCustomerRateSellClicked(object sender, EventArgs e)
        {
            // Only a live price with a known request can be traded.
            if (rfsViewState != RFSViewStates.PriceObtained ||
                currentRFSPriceRequest == null)
            {
                return;
            }
            
            // Sell works on the bid side; the arguments are null when there is no quote or the
            // final bid is 0, and NotifyPriceAcceptance then does nothing.
            SDRFSPriceAcceptEventArgs rfsPriceAcceptEventArgs = this.GetRFSPriceAcceptEventArgs(RFSTradeSides.Sell);

            this.NotifyPriceAcceptance(rfsPriceAcceptEventArgs);
        }

        /// <summary>
        /// Occurs when hits buy button.
        /// </summary>
        /// <param name="sender">Button object.</param>
        /// <param name="e">Routed event arguments.</param>
        void OnCustomerRateBuyClicked(object sender, EventArgs e)
        {
            if (rfsViewState != RFSViewStates.PriceObtained ||
                currentRFSPriceRequest == null)
            {
                return;
            }

            // Buy works on the offer side, with the same null case as Sell.
            SDRFSPriceAcceptEventArgs rfsPriceAcceptEventArgs = this.GetRFSPriceAcceptEventArgs(RFSTradeSides.Buy);

            this.NotifyPriceAcceptance(rfsPriceAcceptEventArgs);
        }

        /// <summary>
        /// Happens when Confirmation alert window is closed.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnConfirmationAlertWindowClosed(object sender, WindowClosedEventArgs e)
        {
            // Drops the reference so the None state does not try to close an alert the user
            // already closed.
            if (negativeSpreadAlertWindow != null)
            {
                negativeSpreadAlertWindow = null;
            }
        }

        /// <summary>
        /// Occurs when price selection confirmation is received from user.
        /// </summary>
        /// <param name="TradeRequestEventArgs">Price acceptance event arguments.</param>
        void NotifyPriceAcceptance(SDRFSPriceAcceptEventArgs TradeRequestEventArgs)
        {
            if (TradeRequestEventArgs == null)
            {
                return;
            }

            // Stored for the life of the quote and dropped again in the None state.
            tradeRequestEventArgs = TradeRequestEventArgs;

            // When the user may only trade positive spreads, a customer price that is worse for
            // the desk than the sales dealer rate is stopped with an alert and no acceptance event
            // is raised.
            if (TradeRequestEventArgs.IsSalesRateWroseThanCustomerRate &&
                BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowSalesDealerPositiveSpreadsOnly)
            {
                this.negativeSpreadAlertWindow = new FXIAlertWindow(
                    BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle,
                    MessageDisplayUtils.Instance.GetDisplayText("ID_SALES_DEALER_NEGATIVE_SPREADS"),
                    AlertImages.Warning);

                this.negativeSpreadAlertWindow.Closed += OnConfirmationAlertWindowClosed;
                this.negativeSpreadAlertWindow.ShowValidationError(null, ValidationErrorWindowButtons.None, ValidationErrorWindowButtons.None);
                return;
            }

            if (RFSPriceAccepted != null)
            {
                RFSPriceAccepted(this, TradeRequestEventArgs);
            }
        }

        /// <summary>
        /// Occurs when user changes the final offer price.
        /// </summary>
        /// <param name="sender">Price entry object.</param>
        /// <param name="e">EventArgs</param>
        void OnFinalOfferPriceChanged(object sender, EventArgs e)
        {
            // Update final points/swap. 
            if (customerRateCtrl.peFinalOfferPrice.PriceOverriden &&
                customerRateCtrl.peFinalOfferPrice.IsFocusedEx)
            {
                // Only a typed override in the focused final price counts as a user edit; it
                // freezes customer rates first so the next incoming price does not overwrite the
                // typed value.
                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }

                // Outright: the typed final price minus the offer spot rate is turned into pips
                // for the points box using the quote basis, e.g. 1.1030 against 1.1000 converts a
                // 0.0030 delta. Spot: the final price becomes the spot rate directly. Either way
                // the spread is forced to recompute.
                if (currentRFSPriceRequest.PriceType == TradeTypes.Outright)
                {
                    decimal finalPrice = customerRateCtrl.peFinalOfferPrice.GetPrice();
                    decimal spotRate = customerRateCtrl.peOfferSpotRate.GetPrice();
                    decimal delta = finalPrice - spotRate;

                    customerRateCtrl.upDownCustRateOfferPoints.Value = Convert.ToDouble(BrameVan.Portable.Finance.Utils.GetForwardPointsInPips(delta, fxRateBasis));
                    this.UpdateCustomerPointsSpread(true);
                }
                else
                {
                    string finalPrice = customerRateCtrl.peFinalOfferPrice.GetFormattedPrice();
                    customerRateCtrl.peOfferSpotRate.UpdatePrice(finalPrice);
                    this.UpdateCustomerSpotRateSpread(true);
                }
            }

            // Offer P&L is refreshed on every change while frozen, including changes written by
            // UpdateCustomerFinalPrice.
            if (freezeCustomerRateUpdate)
            {
                // Upadte P&L
                this.UpdatePnL(false);
            }
        }

        /// <summary>
        /// Occurs when user changes the final bid price.
        /// </summary>
        /// <param name="sender">Price entry object.</param>
        /// <param name="e">EventArgs</param>
        void OnFinalBidPriceChanged(object sender, EventArgs e)
        { 
            // Update final points/swap.
            if (customerRateCtrl.peFinalBidPrice.PriceOverriden &&
                customerRateCtrl.peFinalBidPrice.IsFocusedEx)
            {
                // Same as the offer side: a typed, focused override freezes customer rates before
                // anything is recomputed.
                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }

                // Outright: final bid minus bid spot becomes bid points in pips; Spot: the final
                // bid becomes the bid spot rate. The spread is then forced to recompute.
                if (currentRFSPriceRequest.PriceType == TradeTypes.Outright)
                {
                    decimal finalPrice = customerRateCtrl.peFinalBidPrice.GetPrice();
                    decimal spotRate = customerRateCtrl.peBidSpotRate.GetPrice();
                    decimal delta = finalPrice - spotRate;

                    customerRateCtrl.upDownCustRateBidPoints.Value = Convert.ToDouble(BrameVan.Portable.Finance.Utils.GetForwardPointsInPips(delta, fxRateBasis));
                    this.UpdateCustomerPointsSpread(true);
                }
                else
                {
                    string finalPrice = customerRateCtrl.peFinalBidPrice.GetFormattedPrice();
                    customerRateCtrl.peBidSpotRate.UpdatePrice(finalPrice);
                    this.UpdateCustomerSpotRateSpread(true);
                }
            }
            
            // Bid P&L is refreshed on every change while frozen.
            if (freezeCustomerRateUpdate)
            {
                // Upadte P&L
                this.UpdatePnL(true);
            }
        }
        
        /// <summary>
        /// Occurs when cust spot rate spread is changed by user.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">SpreadUpdatedEventArgs objects.</param>
        void OnCustSpreadPointsUpdated(object sender, SpreadUpdatedEventArgs e)
        {
            // Spread and skew edits on the points side share one handler, which rebuilds points
            // from mid and both final prices.
            HandleCustomerPointsSkewSpreadUpdate();
        }

        /// <summary>
        /// Occurs when cust points skew spread is changed by user.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">SkewUpdatedEventArgs objects.</param>
        void OnCustPointsSkewUpdated(object sender, SkewUpdatedEventArgs e)
        {
            HandleCustomerPointsSkewSpreadUpdate();
        }

        /// <summary>
        /// Occurs when cust spot rate skew spread is changed by user.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">SkewUpdatedEventArgs objects.</param>
        void OnCustSpotRateSkewUpdated(object sender, SkewUpdatedEventArgs e)
        {
            // Spread and skew edits on the spot side share one handler, which rebuilds spot rates
            // from mid and both final prices.
            HandleCustomerSpotRateSkewSpreadUpdate();
        }

        /// <summary>
        /// Occurs when cust spot rate spread is changed by user.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">SpreadUpdatedEventArgs objects.</param>
        void OnCustSpotSpreadUpdated(object sender, SpreadUpdatedEventArgs e)
        {
            HandleCustomerSpotRateSkewSpreadUpdate();
        }
        
        /// <summary>
        /// Occurs when user updates offer points.
        /// </summary>
        /// <param name="sender">Radupdown object.</param>
        /// <param name="e">Event arguments.</param>
        void OnCustOfferPointsChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            // A focused user edit forces the spread to follow the new points and freezes customer
            // rates; a change written from code only matters when rates are already frozen.
            bool forceUpdateSpread = false;
            if (customerRateCtrl.upDownCustRateOfferPoints.PriceOverriden &&
                customerRateCtrl.upDownCustRateOfferPoints.IsFocusedEx)
            {
                forceUpdateSpread = true;
                
                if (!freezeCustomerRateUpdate)
                {
                    this.FreezeCustomerRateUpdate = true;
                }
            }

            if (freezeCustomerRateUpdate)
            {
                // The final offer is not recalculated while the user is typing in it, because that
                // typing is what wrote these points through OnFinalOfferPriceChanged and a
                // recalculation would overwrite the typed price.
                this.UpdateCustomerPointsSpread(forceUpdateSpread);

                // If user has modified bid or offer final price, then, do not make recalculations.
                if (!customerRateCtrl.peFinalOfferPrice.IsFocusedEx)
                {
                    this.UpdateCustomerFinalPrice(false);
                }
            }
        }

        /// <summary>
        /// Occurs when user updates bid points.
        /// </summary>
        /// <param name="sender">Radupdown object.</param>
        /// <param name="e">Event arguments.</param>
        void OnCustBidPointsChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            // Same rule as the offer points: a focused user edit forces the spread and freezes
            // customer rates.
            bool forceUpdateSpread = false;

            if (customerRateCtrl.upDownCustRateBidPoints.PriceOverriden &&
                customerRateCtrl.upDownCustRateBidPoints.IsFocusedEx)
            {
                forceUpdateSpread = true;

                if (!freezeCustomerRateUpdate)
                {
                    this.FreezeCustomerRateUpdate = true;
                }
            }

            if (freezeCustomerRateUpdate)
            {
                // The final bid is left alone while it has focus, since the points were derived
                // from it in OnFinalBidPriceChanged.
                this.UpdateCustomerPointsSpread(forceUpdateSpread);

                // If user has modified bid or offer final price, then, do not make recalculations.
                if (!customerRateCtrl.peFinalBidPrice.IsFocusedEx)
                {
                    this.UpdateCustomerFinalPrice(true);
                }
            }
        }
        
        /// <summary>
        /// Occurs when user updates final offer price.
        /// </summary>
        /// <param name="sender">Price entry control.</param>
        /// <param name="e">Event arguments.</param>
        void OnCustOfferSpotRateChanged(object sender, EventArgs e)
        { 
            // A focused user edit of the offer spot forces the spot spread to follow and freezes
            // customer rates.
            bool forceUpdateSpread = false;
            if (customerRateCtrl.peOfferSpotRate.PriceOverriden &&
                customerRateCtrl.peOfferSpotRate.IsFocusedEx)
            {
                forceUpdateSpread = true;

                if (!freezeCustomerRateUpdate)
                {
                    this.FreezeCustomerRateUpdate = true;
                }
            }

            if (freezeCustomerRateUpdate)
            {
                // The final offer is rebuilt from the new spot unless the user is typing the final
                // offer, which wrote this spot rate for spot requests.
                this.UpdateCustomerSpotRateSpread(forceUpdateSpread);

                // If user has modified bid or offer final price, then, do not make recalculations.
                if (!customerRateCtrl.peFinalOfferPrice.IsFocusedEx)
                {
                    this.UpdateCustomerFinalPrice(false);
                }
            }
        }

        /// <summary>
        /// Occurs when user updates bid price.
        /// </summary>
        /// <param name="sender">Price entry control.</param>
        /// <param name="e">Event arguments.</param>
        void OnCustBidSpotRateChanged(object sender, EventArgs e)
        {
            // A focused user edit of the bid spot forces the spot spread to follow and freezes
            // customer rates.
            bool forceUpdateSpread = false;
            if (customerRateCtrl.peBidSpotRate.PriceOverriden &&
                customerRateCtrl.peBidSpotRate.IsFocusedEx)
            {
                forceUpdateSpread = true;
                
                if (!freezeCustomerRateUpdate)
                {
                    this.FreezeCustomerRateUpdate = true;
                }
            }

            if (freezeCustomerRateUpdate)
            {
                // The final bid is rebuilt from the new spot unless the user is typing the final
                // bid.
                this.UpdateCustomerSpotRateSpread(forceUpdateSpread);

                // If user has modified bid or offer final price, then, do not make recalculations.
                if (!customerRateCtrl.peFinalBidPrice.IsFocusedEx)
                {
                    this.UpdateCustomerFinalPrice(true);
                }
            } 
        }

        /// <summary>
        /// Occurs when value of the tenor picker is changed.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Event arguments.</param>
        void OnTenorDatePickerValueChanged(object sender, TextChangedEventArgs e)
        {
            // Layout and MiFID only switch while no RFS is live, so tenor text written by UpdateUI
            // during a quote does not flip them.
            if (rfsViewState != RFSViewStates.None)
            {
                return;
            }

            var EnteredTenor = datePicker.GetSelectedDateTenor();
            string todaysDate = DateTime.Today.Date.ToString(this.datePicker.DateFormat);
            // Only the exact text SPOT selects the spot layout; every other tenor and every date
            // selects the outright layout.
            if (EnteredTenor == "SPOT")
            {
                UpdateSpotLayout();
            }
            else
            {
                UpdateNonSpotLayout();
            }
           
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
            {
                // MiFID is unticked and hidden for SPOT, TOD, TOM or today's local date in the
                // picker's format, and shown for anything further out.
                if (EnteredTenor == "SPOT" || EnteredTenor == "TOD" || EnteredTenor == "TOM" || EnteredTenor == todaysDate)
                {
                    mifidControl.cbMiFID.IsChecked = false;
                    HideMiFID();
                }
                else
                {
                    ShowMiFID();
                }
            }
        }

        /// <summary>
        /// Occurs when user clicks "Maximum Notional Amount reached" button.
        /// </summary>
        /// <param name="sender">Button object.</param>
        /// <param name="e">Event arguments.</param>
        void OnAmountOverrideButtonClick(object sender, RoutedEventArgs e)
        {
            // Hides the override button and re-enables Buy and Sell; the flag keeps the limit
            // check off until the next None state.
            isUserClickOverrideButton = true;
            this.UpdateMaxAmountButtonState(false, string.Empty);
        }

        #endregion UI Events

        #region Private methods
        /// <summary>
        /// Handles the event when this region loses focus.
        /// </summary>
        /// <remarks>This method will remove the header highlight border around this region.</remarks>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The evnet arguments.
        /// </param>
        private void OnSDSpotOutrightTradeViewLostFocus(object sender, RoutedEventArgs e)
        {
            // Restores the normal border when focus leaves the view.
            borderSD.BorderBrush = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
        }

        /// <summary>
        /// Handles the event when this region gains focus.
        /// </summary>
        /// <remarks>This method will highlight the header of this region to remind user which region he/she is working now.</remarks>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The evnet arguments.
        /// </param>
        private void OnSDSpotOutrightTradeViewGotFocus(object sender, RoutedEventArgs e)
        {
            // Highlights the border while focus is inside the view.
            borderSD.BorderBrush = Application.Current.Resources["pgHeaderHighlightBackground"] as SolidColorBrush;
        }
        private void OnAdditionalNotesClicked(object sender, RoutedEventArgs e)
        {
            // Opens the panel only when fully collapsed and closes it only when both sizes are
            // non-zero; a size where exactly one dimension is zero leaves the click without
            // effect.
            if (notesControlContainer.Width == 0 && notesControlContainer.Height == 0)
            {
                storyBoardToShowAdditionalNotesCtrl.Begin(notesControlContainer);
            }
            else if (notesControlContainer.Width != 0 && notesControlContainer.Height != 0)
            {
                storyBoardToHideAdditionalNotesCtrl.Begin(notesControlContainer);
            }
        }

        private void OnFirstRowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizing the first row changes the SD org combo width and the notes button position.
            this.ArrangeControls();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // ArrangeControls needs actual sizes, which exist only once the view is loaded.
            this.ArrangeControls();
        }
        #endregion Private methods

        #region  Instance methods.

        /// <summary>
        /// Updates the UI.
        /// </summary>
        void HandleRFSPriceUpdate()
        {
            // The book is fetched by this view's id; without a book nothing is updated.
            MarketDataBook MarketDataBookObj = DataSrcHolder.GetRFSInstance().GetMarketDataBookByViewId(viewId);
            if (MarketDataBookObj == null)
            {
                return;
            }

            // After completion the last prices stay on screen.
            if (rfsViewState == RFSViewStates.RFSCompletionReceived)
            {
                return;
            }

            // May run on the price feed thread, so UpdateUI is posted to the UI dispatcher instead
            // of called directly.
            this.Dispatcher.BeginInvoke(uiUpdater, MarketDataBookObj);
        }

        void HandleFreezeStateChange()
        {
            // Only unfreezing replays the book; freezing keeps the current fields.
            if (!freezeCustomerRateUpdate)
            {
                this.HandleRFSPriceUpdate();
            }
        }

        void HandleCustomerPointsSkewSpreadUpdate()
        {
            // Acts only when the control reports its value as overridden by the user.
            if (!customerRateCtrl.pointsSkewSpreadControl.IsValueOverrriden)
            {
                return;
            }

            // Points are rebuilt from mid using the new spread or skew, then both final prices and
            // their P&L follow.
            customerRateCtrl.UpdatePointsFromMid();
            this.UpdateCustomerFinalPrice(true);
            this.UpdateCustomerFinalPrice(false);
        }

        void HandleCustomerSpotRateSkewSpreadUpdate()
        {
            // Acts only when the control reports its value as overridden by the user.
            if (!customerRateCtrl.spotRateSkewSpreadControl.IsValueOverrriden)
            {
                return;
            }

            // Spot rates are rebuilt from mid using the new spread or skew, then both final prices
            // and their P&L follow.
            customerRateCtrl.UpdateSpotRateFromMid();
            this.UpdateCustomerFinalPrice(true);
            this.UpdateCustomerFinalPrice(false);
        }
        /// <summary>
        /// Updates the expiry controls on the UI.
        /// 
        /// </summary>
        void UpdateExpiryTimeControls()
        {
            // Timer ticks arrive off the UI thread, so the update is re-posted through the cached
            // delegate.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(expiryTimeUpdater);
                return;
            }

            // Shows the smaller of the client and server counts, e.g. client 20 and server 18
            // shows 18 seconds.
            int SecondsLeft = serverExpiryCount < expiryCount ? serverExpiryCount : expiryCount;
            // A negative count hides the expiry panel instead of drawing it.
            if (SecondsLeft < 0)
            {
                customerRateCtrl.progressBarPanel.Visibility = Visibility.Collapsed;
                return;
            }

            // Share of the configured expiry as a percentage clamped to the bar's range: 15 of 30
            // seconds gives 50, and a server count above the configured expiry is capped at the
            // bar's maximum.
            double progressBarValue = ((double)SecondsLeft / userOptions.ICCOptionsObj.RFSExpiryTime) * 100;
            if (progressBarValue < customerRateCtrl.expiryStatusProgressBar.Minimum)
            {
                progressBarValue = customerRateCtrl.expiryStatusProgressBar.Minimum;
            }
            else if (progressBarValue > customerRateCtrl.expiryStatusProgressBar.Maximum)
            {
                progressBarValue = customerRateCtrl.expiryStatusProgressBar.Maximum;
            }

            // The remaining seconds are shown as a number next to the bar.
            customerRateCtrl.textBlockExpiryTimeRemaining.Text = Converter.ConvertToString(SecondsLeft);
            customerRateCtrl.expiryStatusProgressBar.Value = progressBarValue;
        }

        void Intialize()
        {
            // Set ItemsSource of source amount combo.
            this.comboSDOrg.ItemsSource = sdOrgsDataSource;
            // The org combo is bound to the sdOrgsDataSource list, which LoadSDOrgDropdown clears
            // and refills in place.
            this.comboSDOrg.DisplayMemberPath = "Content";

            // Base currency colors are taken from the button's own default look.
            this.dealtCcyBaseBackColor = btnDealtCcy.Background;
            this.dealtCcyBaseForeColor = btnDealtCcy.Foreground;

            // Term currency colors come from the theme; the finally block fills in fixed brushes
            // when a resource is missing or is not a SolidColorBrush.
            try
            {
                this.dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
                this.dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;
            }
            finally
            {
                if (dealtCcyTermBackColor == null)
                {
                    dealtCcyTermBackColor = new SolidColorBrush(Color.FromArgb(0xff, 0xfb, 0xe1, 0x89));
                }
                if (dealtCcyTermForeColor == null)
                {
                    dealtCcyTermForeColor = new SolidColorBrush(Color.FromArgb(0xff, 0x00, 0x00, 0x00));
                }
            }

            // Subscribe to events.
            this.SizeChanged += OnSizeChanged;

            // Pair, amount, tenor, org and account combos get handlers that reject unknown entries
            // and keep dependent fields in step.
            comboCcyPair.SelectedIndexChanged += OnCcyPairSelectionChanged;
            comboCcyPair.ItemNotFoundInList += OnCcyPairNotFoundInList;
            comboAmount.ItemNotFoundInList += OnOrderAmountNotFoundInList;
            comboAmount.LostFocus += OnOrderAmountComboLostFocus;
            comboAmount.TextChanged += OnOrderAmountComboTextChanged;
          
            btnDealtCcy.Click += OnDealtCcyClick;
            datePicker.LostKeyboardFocus += OnTenorDatePickerLostKeyboardFocus;
            datePicker.DropDownOpened += OnDatePickerDropDownOpened;
            datePicker.ValueChanged += new EventHandler<TextChangedEventArgs>(OnTenorDatePickerValueChanged);
            comboSDOrg.SelectionChanged += OnSDOrgSelectedIndexChanged;
            comboAccount.ItemNotFoundInList += OnAccountNotFoundInList;

            btnGetQuote.Click += OnGetQuoteButtonClick;
            btnCancelQuote.Click += OnCancelQuoteButtonClick;
            btnClear.Click += OnClearButtonClick;

            // Customer spot, points and final price edits all feed the freeze and recalculation
            // logic of the handlers above.
            customerRateCtrl.peBidSpotRate.PriceChanged += OnCustBidSpotRateChanged;
            customerRateCtrl.peOfferSpotRate.PriceChanged += OnCustOfferSpotRateChanged;
            customerRateCtrl.upDownCustRateBidPoints.ValueChanged += OnCustBidPointsChanged;
            customerRateCtrl.upDownCustRateOfferPoints.ValueChanged += OnCustOfferPointsChanged;

            customerRateCtrl.peFinalBidPrice.PriceChanged += OnFinalBidPriceChanged;
            customerRateCtrl.peFinalOfferPrice.PriceChanged += OnFinalOfferPriceChanged;

            customerRateCtrl.spotRateSkewSpreadControl.SpreadUpdated += OnCustSpotSpreadUpdated;
            customerRateCtrl.spotRateSkewSpreadControl.SkewUpdated += OnCustSpotRateSkewUpdated;
            customerRateCtrl.pointsSkewSpreadControl.SpreadUpdated += OnCustSpreadPointsUpdated;
            customerRateCtrl.pointsSkewSpreadControl.SkewUpdated += OnCustPointsSkewUpdated;

            customerRateCtrl.btnNtgDone.Click += OnNTGButtonClick;

            // Delegates used when calls arrive on background threads and need to be posted to the
            // dispatcher.
            uiUpdater = this.UpdateUI;
            processTradeAction = this.ProcessTrade;
            expiryTimeUpdater = this.UpdateExpiryTimeControls;

            UIHelpers.SetValidationBinding(datePicker, FrameworkElement.TagProperty);

            // The customer rate control is shown at start; ProcessTrade and the trade ticket's
            // Close button swap it with the trade ticket.
            radTransitonCtrl.Content = customerRateCtrl;
            customerRateCtrl.BuyClicked += OnCustomerRateBuyClicked;
            customerRateCtrl.SellClicked += OnCustomerRateSellClicked;
            tradeTicketCtrl.CloseClick += OnTradeTicketCloseClicked;
            customerRateCtrl.btnFreeze.Click += OnFreezeButtonClick;
            customerRateCtrl.btnReset.Click += OnResetButtonClick;
            customerRateCtrl.btnAmountOverride.Click += OnAmountOverrideButtonClick;

            this.GotFocus += OnSDSpotOutrightTradeViewGotFocus;
            this.LostFocus += OnSDSpotOutrightTradeViewLostFocus;
            this.btnNotes.Click += this.OnAdditionalNotesClicked;

            // Builds the two notes panel storyboards once; the notes button only starts them.
            this.InitializeAdditionalNotesCtrlAnimation();

            // Layout depends on the first row's actual size, so it is recomputed when the view
            // loads and whenever that row resizes.
            this.gridFirstRow.SizeChanged += this.OnFirstRowSizeChanged;
            this.Loaded += this.OnLoaded;
        }

        void InitializeAdditionalNotesCtrlAnimation()
        {
            this.storyBoardToShowAdditionalNotesCtrl = new Storyboard();

            // Show animation: width 0 to 300 and height 0 to 200, both over 300 ms.
            DoubleAnimation widthAnimation = new DoubleAnimation();
            widthAnimation.From = 0;
            widthAnimation.To = ORDER_NOTES_PANEL_WIDTH;
            widthAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(PANEL_TOGGLE_DELAY));

            DoubleAnimation heightAnimation = new DoubleAnimation();
            heightAnimation.From = 0;
            heightAnimation.To = ORDER_NOTES_PANEL_HEIGHT;
            heightAnimation.Duration = widthAnimation.Duration;

            this.storyBoardToShowAdditionalNotesCtrl.Children.Add(widthAnimation);
            // Targets are set by name and resolved in the scope of notesControlContainer, which is
            // passed to Begin.
            Storyboard.SetTargetName(widthAnimation, this.notesControlContainer.Name);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(WidthProperty));

            this.storyBoardToShowAdditionalNotesCtrl.Children.Add(heightAnimation);
            Storyboard.SetTargetName(heightAnimation, this.notesControlContainer.Name);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(HeightProperty));
            // Once the panel is fully open the lock grid covers the trading area; the hide
            // storyboard removes it on completion, so no quote or trade click gets through while
            // notes are open.
            this.storyBoardToShowAdditionalNotesCtrl.Completed += (obj, args) => this.DisableTrading();

            this.storyBoardToHideAdditionalNotesCtrl = new Storyboard();

            DoubleAnimation backAnimationWidth = new DoubleAnimation();
            // Hide animation starts from the full show size, so a hide always runs from 300 by 200
            // down to 0.
            backAnimationWidth.From = ORDER_NOTES_PANEL_WIDTH;
            backAnimationWidth.To = 0;
            backAnimationWidth.Duration = new Duration(TimeSpan.FromMilliseconds(PANEL_TOGGLE_DELAY));

            DoubleAnimation backAnimationHeight = new DoubleAnimation();
            backAnimationHeight.From = ORDER_NOTES_PANEL_HEIGHT;
            backAnimationHeight.To = 0;
            backAnimationHeight.Duration = widthAnimation.Duration;

            this.storyBoardToHideAdditionalNotesCtrl.Children.Add(backAnimationWidth);
            Storyboard.SetTargetName(backAnimationWidth, this.notesControlContainer.Name);
            Storyboard.SetTargetProperty(backAnimationWidth, new PropertyPath(WidthProperty));

            this.storyBoardToHideAdditionalNotesCtrl.Children.Add(backAnimationHeight);
            Storyboard.SetTargetName(backAnimationHeight, this.notesControlContainer.Name);
            Storyboard.SetTargetProperty(backAnimationHeight, new PropertyPath(HeightProperty));
            this.storyBoardToHideAdditionalNotesCtrl.Completed += (obj, args) => this.EnableTrading();
        }

        void DisableTrading()
        {
            // The lock grid is made visible over the trading area.
            this.rfsLockGrid.Visibility = Visibility.Visible;
        }

        void EnableTrading()
        {
            // The lock grid is collapsed so the trading area takes clicks again.
            this.rfsLockGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Updates the state of the amount override button.
        /// 
        /// </summary>
        /// <param name="IsVisible">Amount override button.</param>
        /// <param name="ToolTip">Tool tip for the override button.</param>
        void UpdateMaxAmountButtonState(bool IsVisible, string ToolTip)
        { 
            // Check if button is being shown or being hidden.
            if (IsVisible)
            {
                // A visible override button means the size is over the limit: Buy and Sell stay
                // disabled until the user clicks the override.
                customerRateCtrl.btnAmountOverride.Visibility = Visibility.Visible;
                customerRateCtrl.toolTipButtonAmountOverride.Content = ToolTip;
                customerRateCtrl.btnBuy.IsEnabled = false;
                customerRateCtrl.btnSell.IsEnabled = false;
            }
            else if (!IsVisible)
            {
                // Hiding the button clears its tooltip and re-enables Buy and Sell.
                customerRateCtrl.btnAmountOverride.Visibility = Visibility.Collapsed;
                customerRateCtrl.toolTipButtonAmountOverride.Content = string.Empty;
                customerRateCtrl.btnBuy.IsEnabled = true;
                customerRateCtrl.btnSell.IsEnabled = true;
            }
        }

        /// <summary>
        /// Updates the trade controls with Number Format specified in .ini against Culture Info
        /// </summary>
        void UpdateNumberFormat()
        {
            // The points boxes only get a new separator when it differs, while the four price
            // entry controls always reinitialize with the current format and number style.
            string decimalSeparator = FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator;
            if (customerRateCtrl.upDownCustRateBidPoints.NumberDecimalSeparator != decimalSeparator)
            {
                customerRateCtrl.upDownCustRateBidPoints.NumberDecimalSeparator = decimalSeparator;
            }

            if (customerRateCtrl.upDownCustRateOfferPoints.NumberDecimalSeparator != decimalSeparator)
            {
                customerRateCtrl.upDownCustRateOfferPoints.NumberDecimalSeparator = decimalSeparator;
            }

            customerRateCtrl.peBidSpotRate.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj as NumberFormatInfo,
                                                                      FormatterBase.Instance.NumberStyle);
            customerRateCtrl.peOfferSpotRate.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj as NumberFormatInfo,
                                                                        FormatterBase.Instance.NumberStyle);
            customerRateCtrl.peFinalBidPrice.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj as NumberFormatInfo,
                                                                        FormatterBase.Instance.NumberStyle);
            customerRateCtrl.peFinalOfferPrice.InitializeDecimalSeparator(FormatterBase.Instance.NumberFormatInfoObj as NumberFormatInfo,
                                                                          FormatterBase.Instance.NumberStyle);
            customerRateCtrl.spotRateSkewSpreadControl.HandleNumberFormatChange();
            customerRateCtrl.pointsSkewSpreadControl.HandleNumberFormatChange();
        }

        /// <summary>
        /// Displays decimals based on the quote convention for ccypair.
        /// </summary>
        void UpdatePriceEntryControlQuoteConvention()
        {
            // Needs both a selected pair and reference data; without them the price controls keep
            // their previous decimal setup.
            if (string.IsNullOrEmpty(selectedCcyPair))
            {
                return;
            }

            if (fxiRefData == null)
            {
                return;
            }

            FXRateBasis quoteConvention = fxiRefData.GetQuoteConvention(selectedCcyPair);
            customerRateCtrl.UpdatePriceEntryControlQuoteConvention(quoteConvention);
        }

        /// <summary>
        /// Updates customer points spread and points skew
        /// if the data source valid.
        /// 
        /// </summary>
        void UpdateCustomerSpotRateSpread(bool IsForceUpdate = false)
        {
            // A forced update comes from a user edit of a spot rate and drops the override flag,
            // so the spread follows the edited rates.
            if (IsForceUpdate)
            {
                customerRateCtrl.spotRateSkewSpreadControl.IsValueOverrriden = false;
            }

            // Otherwise a spread set by the user is kept and not recalculated.
            if (customerRateCtrl.spotRateSkewSpreadControl.IsValueOverrriden)
            {
                return;
            }

            decimal bidRate = customerRateCtrl.peBidSpotRate.GetPrice();
            decimal offerRate = customerRateCtrl.peOfferSpotRate.GetPrice();

            // Check if bid or offer rates are not valid.
            if (bidRate == 0 || offerRate == 0)
            {
                // A zero bid or offer spot means no usable price, so the spread shows 0.
                customerRateCtrl.spotRateSkewSpreadControl.Spread = 0;
            }
            else
            {
                // The spread is offer minus bid converted to pips by the quote basis, e.g. bid
                // 1.1000 and offer 1.1004 give a 0.0004 delta to convert.
                decimal delta = offerRate - bidRate;
                customerRateCtrl.spotRateSkewSpreadControl.Spread = Convert.ToDecimal(BrameVan.Portable.Finance.Utils.GetSpreadInPips(fxRateBasis, Convert.ToDouble(delta)));
            }

            // The mid rate is only recomputed after a user edit, not after a price update.
            if (IsForceUpdate)
            {
                customerRateCtrl.UpdateSpotMidRate();
            }
        }

        /// <summary>
        /// Updates customer points spread and points skew
        /// if the data source valid.
        /// 
        /// </summary>
        void UpdateCustomerPointsSpread(bool IsForceUpdate = false)
        {
            // A forced update comes from a user edit of points and drops the override flag, so the
            // spread follows the edited points.
            if (IsForceUpdate)
            {
                customerRateCtrl.pointsSkewSpreadControl.IsValueOverrriden = false;
            }

            if (customerRateCtrl.pointsSkewSpreadControl.IsValueOverrriden)
            {
                return;
            }

            // A missing bid or offer points value gives a spread of 0; otherwise the spread is
            // offer minus bid points, e.g. 12.5 and 10.0 give 2.5.
            if (customerRateCtrl.upDownCustRateBidPoints.Value == null ||
                customerRateCtrl.upDownCustRateOfferPoints.Value == null)
            {
                customerRateCtrl.pointsSkewSpreadControl.Spread = 0;
            }
            else
            {
                customerRateCtrl.pointsSkewSpreadControl.Spread = (decimal)(customerRateCtrl.upDownCustRateOfferPoints.Value -
                                                                            customerRateCtrl.upDownCustRateBidPoints.Value).Value;
            }

            if (IsForceUpdate)
            {
                // Mid points are only recomputed after a user edit.
                customerRateCtrl.UpdateMidPoints();
            }
        }

        /// <summary>
        /// Updates dynamic fields from data source.  
        /// 
        /// </summary>
        void UpdateDynamicFieldsUI()
        {
            // While frozen, spreads keep the values the user set or last saw.
            if (freezeCustomerRateUpdate)
            {
                return;
            }

            this.UpdateCustomerSpotRateSpread();
            this.UpdateCustomerPointsSpread();
        }

        /// <summary>
        /// Updates sales dealer UI.
        /// </summary>
        /// <param name="DataSrcRateObj">Data source rate.</param>
        /// <param name="isBid">True if data source is bid. False otherwise.</param>
        void UpdateSalesDealerUI(DataSrcRate DataSrcRateObj, bool isBid)
        {
            // The sales dealer panel shows the raw data source rate for the side.
            salesRateControl.UpdateSalesDealerUI(DataSrcRateObj, isBid);
        }

        /// <summary>
        /// Updates P&L (profit and Loss) based on Sales Dealer Rate and Final Price.
        /// </summary>
        /// <param name="IsBid">True if data source is bid. False otherwise.</param>
        void UpdatePnL(bool IsBid)
        {
            // P&L compares the sales dealer all-in rate with the customer final price on the same
            // side.
            decimal salesDealerAllInRate = salesRateControl.GetSalesDealerAllInRate(IsBid);
            FXSDPriceEntryControl priceEntryControl = IsBid ? customerRateCtrl.peFinalBidPrice : customerRateCtrl.peFinalOfferPrice;

            decimal finalPrice = priceEntryControl.GetPrice();
            TextBlock textBlock = IsBid ? customerRateCtrl.txtBlockBidPnL : customerRateCtrl.txtBlockOfferPnL;

            decimal priceDifference = 0;
            // Bid side: the customer sells at the final bid, so P&L is sales rate minus final bid;
            // offer side: final offer minus sales rate. E.g. offer sales 1.1005 and final 1.1010
            // over 1,000,000 give 500.
            if (IsBid)
            {
                priceDifference = salesDealerAllInRate - finalPrice;
            }
            else
            {
                priceDifference = finalPrice - salesDealerAllInRate;
            }

            // The dealt amount comes from the last request, so this method needs a request to have
            // been sent.
            decimal amount = currentRFSPriceRequest.DealtAmount;

            // Divide the amount by price in case of 'variable ccy'.
            if (finalPrice != 0 && selectedCcyPairObj != null &&
                currentRFSPriceRequest.DealtCcy == selectedCcyPairObj.VariableCurrency)
            {
                // A variable-currency amount is converted to base units first, e.g. 1,100,000 USD
                // at 1.1000 becomes 1,000,000 EUR for EURUSD.
                amount = amount / finalPrice;
            }

            decimal profitNLoss = priceDifference * amount;

            // Shown with two decimals; the P&L currency labels are set to the pair's variable
            // currency by HandleCcyPairChange.
            textBlock.Text = FormatterBase.Instance.GetFormattedValue(profitNLoss, 2);
        }

        /// <summary>
        /// Updates P&L values for Bid and Offer.
        /// </summary>
        void UpdatePnL()
        {
            // Update P&L's according to the final prices.
            this.UpdatePnL(true);
            // Both sides are refreshed, bid then offer.
            this.UpdatePnL(false);
        }

        /// <summary>
        /// Updates customer final price based on the provided spot rate,
        /// points and spread controls.
        /// </summary>
        /// <param name="IsBid">True if data source is bid. False otherwise.</param>
        void UpdateCustomerFinalPrice(bool IsBid)
        {
            // Identify the data source. 
            FXSDPriceEntryControl spotRateControl = IsBid ? customerRateCtrl.peBidSpotRate : customerRateCtrl.peOfferSpotRate;
            // The bid or offer set of spot, final and points controls is chosen by the flag.
            FXSDPriceEntryControl finalPriceControl = IsBid ? customerRateCtrl.peFinalBidPrice : customerRateCtrl.peFinalOfferPrice;
            FXNumbericUpDownControl pointsControl = IsBid ? customerRateCtrl.upDownCustRateBidPoints : customerRateCtrl.upDownCustRateOfferPoints;

            decimal spotRate = spotRateControl.GetPrice();

            // Without a spot rate the final price shows the placeholder text instead of a number.
            if (spotRate == 0)
            {
                finalPriceControl.UpdatePrice("--");
            }
            else
            {
                // Final price is spot plus the points converted from pips to a price delta for the
                // pair; e.g. spot 1.1000 with points converting to 0.0025 gives 1.1025, formatted
                // for the pair.
                decimal calculatedPips = (decimal)pointsControl.Value;
                decimal decimalPoints = BrameVan.Portable.Finance.Utils.GetAbsolutePips(calculatedPips, selectedCcyPair);
                decimal finalPrice = spotRate + decimalPoints;
                string finalPriceString = FormatterBase.Instance.GetFormattedPrice(finalPrice, selectedCcyPair, false);
                finalPriceControl.UpdatePrice(finalPriceString);
            }

            // Update P&L.
            this.UpdatePnL(IsBid);
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        /// <param name="MarketDataBookObj">Market data book object.</param>
        void UpdateUI(MarketDataBook MarketDataBookObj)
        {
            try
            {
                // A book with expiry 0 keeps the previous server countdown.
                if (MarketDataBookObj.Expiry != 0)
                {
                    serverExpiryCount = MarketDataBookObj.Expiry;
                }

                // When the server sends a value date, the tenor and date are shown together in the
                // picker and in the banner above it; SetUserSelectedValueDate hides the banner
                // again on reset.
                if (!string.IsNullOrEmpty(MarketDataBookObj.DisplayValueDate) &&
                    !string.IsNullOrEmpty(currentRFSPriceRequest.Tenor))
                {
                    string displayText = RFSUtils.GetDisplayTenor(currentRFSPriceRequest.Tenor) + " " +
                                         MarketDataBookObj.DisplayValueDate;

                    this.datePicker.ShowSelectedDateTenor(displayText);
                    dateTenorTextBlock.Text = displayText;
                    dateTenorTextBlockBorder.Visibility = Visibility.Visible;
                }

                // Update rates of customer control.
                if (MarketDataBookObj.BidRates != null)
                {
                    // Only the first, best entry of each side is used, matching the book depth of
                    // 1 in the request.
                    bidDataSrcRate = MarketDataBookObj.BidRates.Count > 0 ? MarketDataBookObj.BidRates[0] : null;
                }

                if (MarketDataBookObj.OfferRates != null)
                {
                    offerDataSrcRate = MarketDataBookObj.OfferRates.Count > 0 ? MarketDataBookObj.OfferRates[0] : null;

                }

                // Update Sales dealer UI.
                this.UpdateSalesDealerUI(bidDataSrcRate, true);
                // Sales panel, sales mid, customer rates and the sales spread are all updated from
                // the same book before customer figures are recalculated.
                this.UpdateSalesDealerUI(offerDataSrcRate, false);
                this.UpdateSalesDealerMidRateUI(MarketDataBookObj);
                customerRateCtrl.Update(bidDataSrcRate, offerDataSrcRate);
                salesRateControl.UpdateSpread(MarketDataBookObj.DisplaySDRateSpread);

                // The expiry panel appears only once the sales side has an all-in rate.
                if (salesRateControl.HasAllInRate())
                {
                    // Display the expiry time panel.
                    this.ShowExpiryTimePanel();
                }

                // Update dynamic fields.
                this.UpdateDynamicFieldsUI();

                // Update final prices.
                if (!freezeCustomerRateUpdate)
                {
                    // Unfrozen: both final prices are rebuilt from the new rates; frozen: only P&L
                    // is refreshed against the new sales rates.
                    this.UpdateCustomerFinalPrice(true);
                    this.UpdateCustomerFinalPrice(false);
                }
                else
                {
                    this.UpdatePnL();
                }

                if (!isUserClickOverrideButton)
                {
                    // The notional limit check uses a mid rate from the book; it is skipped once
                    // the user has overridden it for this quote.
                    decimal midRate = RFSUtils.GetMidRateForMaxNotionalAmountValidation(MarketDataBookObj);
                    ValidateMaxNotionalAmount(midRate);
                }
            }
            catch (Exception ExceptionObj)
            {
                // Any failure is logged and the UI keeps whatever was already updated.
                MessageLogger.Instance.LogException(BrameVan.Portable.Utils.MessageLogTypes.ERROR, "Exception at SDSpotOutrightView.UpdateUI.", ExceptionObj);
            }
        }

        void UpdateSalesDealerMidRateUI(MarketDataBook MarketDataBookObj)
        {
            var mid = MarketDataBookObj.DisplaySDMidRatePips;
            string pip = string.Empty;
            // The text is split after pipsLength characters, e.g. 1234 shows 12 and 34, while text
            // of two characters or fewer shows the whole text and a placeholder for the fractional
            // part.
            if (mid.Length > pipsLength)
            {
                pip = mid.Substring(pipsLength, (mid.Length - pipsLength));
                mid = mid.Substring(0, pipsLength);
            }
            else
            {
                pip = "--";
            }

            customerRateCtrl.txtBlockFinalMidRatePips.Text = mid;
            customerRateCtrl.txtBlockFinalMidRateFractionalPips.Text = pip;

        }

        /// <summary>
        /// Shows the progress bar panel.
        /// </summary>
        void ShowExpiryTimePanel()
        {
            // Visibility is only set when it changes.
            if (customerRateCtrl.progressBarPanel.Visibility != Visibility.Visible)
            {
                customerRateCtrl.progressBarPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Uses to subscribe MarketDataBook events.
        /// </summary>
        void SubscribeToControlEvents()
        {
            try
            {
                // Removing before adding keeps exactly one subscription even when
                // InitializePostLogin runs more than once.
                RFSMarketDataBookCollection.RFSPriceUpdateAvailable -= new RFSMarketDataBookCollection.MarketBookUpdateEventHandler(this.OnRFSPriceUpdateAvailable);
            }
            catch
            {
            }
            finally
            {
                RFSMarketDataBookCollection.RFSPriceUpdateAvailable += new RFSMarketDataBookCollection.MarketBookUpdateEventHandler(this.OnRFSPriceUpdateAvailable);
            }
        }
        
        /// <summary>
        /// Populates the validation result control with the received error code.
        /// 
        /// </summary>
        /// <param name="ErrorCode">Error code received from the server</param>
        void HandleRFSRequestFailed(string ErrorCode)
        {
            // An error code with no message text changes nothing, not even earlier server errors.
            RFSErrorDetails errorDetails = RFSUtils.GetErrorMessage(ErrorCode);
            if (string.IsNullOrEmpty(errorDetails.ErrorMessage))
            {
                return;
            }

            // Earlier server errors are replaced; only a near-leg tenor error is marked, on the
            // date picker, and any other type just clears the list.
            serverValidationResult.Clear();
            if (errorDetails.ErrorType == RFSErrorTypes.NearLegTenor)
            {
                UIHelpers.SetValidationError(errorDetails.ErrorMessage, datePicker);
                serverValidationResult[datePicker] = errorDetails.ErrorMessage;
            }
        }

        /// <summary>
        /// Send price request to the server.
        /// 
        /// </summary>
        void RequestForPrice()
        {
            // A new request is only built from the None state; a click in any other state does
            // nothing.
            if (rfsViewState == RFSViewStates.None)
            {
                // The quote convention is fixed per request, used by spread and points conversions
                // until the None state clears it.
                fxRateBasis = fxiRefData.GetQuoteConvention(selectedCcyPair);
                customerRateCtrl.FXRateBasisObj = fxRateBasis;
                this.UpdatePriceEntryControlQuoteConvention();
                // The request object is only built when the owner listens; the state moves to
                // RequestInProgress either way, which locks the inputs.
                if (RFSPriceRequested != null)
                {
                    currentRFSPriceRequest = this.GetRFSPriceRequest();
                    customerRateCtrl.RFSPriceRequestObj = currentRFSPriceRequest;
                    RFSPriceRequested(this, new RFSPriceRequestEventArgs { RFSPriceRequestObj = currentRFSPriceRequest });
                }

                RFSViewState = RFSViewStates.RequestInProgress;
            }
        }

        /// <summary>
        /// Returns order request object updated with data 
        /// entered by the user against a ccy pair and trade side.
        /// </summary>
        /// <returns></returns>
        RFSPriceRequest GetRFSPriceRequest()
        {
            // The amount is parsed from the combo text and its absolute value is sent.
            BrameVan.Portable.Finance.Amount orderAmount = new Amount(comboAmount.EditableTextBox.Text, false);
            // The pair object kept here is what UpdatePnL uses to detect a variable-currency dealt
            // amount.
            this.selectedCcyPairObj = new CurrencyPair(selectedCcyPair);
            RFSPriceRequest RFSPriceRequestObj = new RFSPriceRequest();

            RFSPriceRequestObj.IsCustomerSpreadsEnabled = true;
            // One level of book is requested and only the top entries are read in UpdateUI.
            RFSPriceRequestObj.BookDepth = 1;
            RFSPriceRequestObj.CcyPair = selectedCcyPair;
            RFSPriceRequestObj.DealtAmount = orderAmount.AbsoluteDecimalAmount;
            RFSPriceRequestObj.DealtCcy = btnDealtCcy.Content as string;
            RFSPriceRequestObj.Expiry = userOptions.ICCOptionsObj.RFSExpiryTime;
            RFSPriceRequestObj.FullBookRequired = false;
            // Every request starts as an outright. Only the SPOT tenor switches it to Spot, and the
            // channel string follows that type.
            RFSPriceRequestObj.PriceType = TradeTypes.Outright;
            RFSPriceRequestObj.TradeSide = RFSTradeSides.None;

            // A named tenor is sent as Tenor; any other text is parsed as a date in the picker's
            // format and sent as ValueDate.
            string tenor = datePicker.GetSelectedDateTenor();
            if (RFSUtils.IsValidTenor(tenor))
            {
                RFSPriceRequestObj.Tenor = tenor;
                if (Converter.ConvertToUpper(RFSPriceRequestObj.Tenor) == "SPOT")
                {
                    RFSPriceRequestObj.PriceType = TradeTypes.Spot;
                }
            }
            else
            {
                RFSPriceRequestObj.ValueDate = Converter.ConvertToDateTime(tenor, datePicker.DateFormat);
            }

            RFSPriceRequestObj.Channel = RFSPriceRequestObj.PriceType == TradeTypes.Spot ? "OCX/DT/SD/RFS/SP" : "OCX/DT/SD/RFS/OR";
            RFSPriceRequestObj.ViewId = ViewId;

            // The user's own organization is the default, replaced by the selected SD org id when
            // one is selected.
            RFSPriceRequestObj.Organization = BrameVan.Portable.GlobalData.UserInfo.OrganizationName;
            string selectedCombo = GetSelectedSDOrgCombo();
            if (!string.IsNullOrEmpty(selectedCombo))
            {
                RFSPriceRequestObj.Organization = selectedCombo;
            }

            // An account is only sent when the org has accounts loaded.
            if (comboAccount.Items.Count != 0)
            {
                RFSPriceRequestObj.Account = comboAccount.Text;
            }

            // MiFID fields are sent only for permitted users while the section is visible and
            // ticked; MTF additionally needs its own permission.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid && mifidControl.Visibility == Visibility.Visible && 
                mifidControl.cbMiFID.IsChecked == true)
            {
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowMTF)
                {
                    RFSPriceRequestObj.MTF = mifidControl.cbMTF.IsChecked;
                }
               
                // A tag or value of None marks an unset choice and leaves that request field
                // empty.
                RadComboBoxItemEx selectedItem = mifidControl.comboInvDecision.SelectedItem as RadComboBoxItemEx;
                string key = selectedItem.Tag;
                if (key != "None")
                {
                    RFSPriceRequestObj.InvestmentDecisionMaker = key;
                }
    
                var selectedValue = mifidControl.comboCapacity.SelectedItem.ToString();
                if (selectedValue != "None")
                {
                    RFSPriceRequestObj.TradingCapacity = selectedValue;
                }
            }

            // Order notes are trimmed and sent as settlement instructions; empty notes leave the
            // field unset.
            string notesText = this.NotesControl.textBoxOrderNotes.Text;
            if (!string.IsNullOrEmpty(notesText))
            {
                RFSPriceRequestObj.SettlementInstructions = notesText.Trim();
            }
            
            return RFSPriceRequestObj;
        }

        /// <summary>
        /// Returns selected SD org in combo box.
        /// </summary>
        /// <returns>Selected sd org.</returns>
        string GetSelectedSDOrgCombo()
        {
            // Returns the id of the selected org item, or an empty string when nothing is
            // selected.
            if (comboSDOrg.SelectedItem != null)
            {
                RadComboBoxItemEx selectedItem = comboSDOrg.SelectedItem as RadComboBoxItemEx;

                if (selectedItem != null)
                {
                    return selectedItem.Id;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Loads the SDOrgs list in the balcklist dropdown pre-selecting the given organization.. 
        /// </summary>
        /// <param name="SelectedOrg">Organization/entity to be preselected.</param>
        /// <param name="SelectedAccount">Account to be preselected.</param>
        void LoadSDOrgDropdown(string SelectedOrg, string SelectedAccount)
        {
            // Notifications are suspended so setting the org selection does not reload accounts
            // through the handler; accounts are loaded explicitly below.
            suspendNotifications = true;
            try
            {
                // Customer orgs list.
                Dictionary<string, string> orgsDict = userOptions.ICCOptionsObj.CustomerOrganizationsObj.GetOrganizationsList(ClientTradingMode.SalesDealer);

                // Populate comboSDOrg dropdown.
                if (orgsDict != null &&
                    orgsDict.Count != 0)
                {
                    // A null or empty org list leaves the previous list and selection untouched.
                    sdOrgsDataSource.Clear();
                    List<RadComboBoxItemEx> lstRadComboBoxItemEx = new List<RadComboBoxItemEx>();
                    foreach (KeyValuePair<string, string> entry in orgsDict)
                    {
                        // Dictionary keys are org ids and values are display names; the list is
                        // then ordered by display name.
                        lstRadComboBoxItemEx.Add(new RadComboBoxItemEx { Content = entry.Value, Id = entry.Key });
                    }

                    //order list by org name
                    lstRadComboBoxItemEx = lstRadComboBoxItemEx.OrderBy(s => s.Content).ToList();

                    foreach (RadComboBoxItemEx entry in lstRadComboBoxItemEx)
                    {
                        sdOrgsDataSource.Add(entry);
                    }
                    
                    RadComboBoxItemEx value = null;

                    if (!string.IsNullOrEmpty(SelectedOrg))
                    {
                        value = sdOrgsDataSource.FirstOrDefault(t => t.Id == SelectedOrg);
                    }

                    // An unknown or missing org falls back to the first org by name and drops the
                    // saved account.
                    if (value == null)
                    {
                        value = sdOrgsDataSource[0];
                        SelectedAccount = string.Empty;
                    }

                    comboSDOrg.SelectedItem = value;
                    this.LoadAccountDropdown();

                    // The saved account is reselected only when the org still offers it; otherwise
                    // the first account is taken.
                    if (!string.IsNullOrEmpty(SelectedAccount) &&
                        comboAccount.Items.Contains(SelectedAccount))
                    {
                        comboAccount.SelectedItem = SelectedAccount;
                    }
                    else
                    {
                        comboAccount.SelectedIndex = 0;
                    }
                }
            }
            finally
            {
                suspendNotifications = false;
            }
        }

        /// <summary>
        /// Loads the Account List list in the account dropdown.. 
        /// </summary>
        void LoadAccountDropdown()
        {
            string selectedOrg = GetSelectedSDOrgCombo();

            // Without a selected org the account list keeps its previous items.
            if (!string.IsNullOrEmpty(selectedOrg))
            {
                List<string> retail = userOptions.ICCOptionsObj.CustomerOrganizationsObj.GetLeList(selectedOrg, ClientTradingMode.SalesDealer);
                if (retail != null)
                {
                    retail.Sort();
                }

                // Accounts for the org are sorted by name before loading, and the first one is
                // selected.
                OptionsHelper.LoadDropDownList(comboAccount, retail);
                comboAccount.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Loads all controls on the UI.
        /// </summary>
        /// <param name="SelectedCcyPairText"> Selected Ccy Pair</param>
        /// <param name="DealtCcyText">The Dealt Ccy Text to be set</param>
        /// <param name="DealtAmount">The amount that the user had selected and queried </param>
        /// <param name="tenor">tenor</param>
        void LoadData(string SelectedCcyPairText, string DealtCcyText, string DealtAmount, string tenor)
        {
            var spotCcyPairs = userOptions.FXIOptionsObj.GetCcyPairList();

            // Load ccypairs.
            LoadCcyPairs();

            // A saved pair that is still configured is reselected with its saved dealt currency;
            // otherwise the first pair in base currency is used and the saved amount dropped, as
            // it belonged to another pair.
            if (comboCcyPair.Items.Contains(SelectedCcyPairText))
            {
                this.selectedCcyPair = SelectedCcyPairText;
                comboCcyPair.SelectedItem = this.selectedCcyPair;
                this.SetDealtCcy(DealtCcyText);
            }
            else
            {
                comboCcyPair.SelectedIndex = 0;
                this.selectedCcyPair = comboCcyPair.Text;
                CurrencyPair currencyPair = new CurrencyPair(selectedCcyPair);
                this.SetDealtCcy(currencyPair.BaseCurrency);
                DealtAmount = string.Empty;
            }

            // When the chosen pair is the first item, the selection handler is run directly, which
            // loads that pair's amounts, limit and P&L currency and resets the dealt currency to
            // base.
            if (comboCcyPair.Items != null &&
                comboCcyPair.Items.Count != 0 &&
                this.selectedCcyPair == comboCcyPair.Items[0].ToString())
            {
                OnCcyPairSelectionChanged(comboCcyPair, new EventArgs());
            }

            // Outright tenor choices and the user's date format are loaded before any tenor is set
            // in the picker.
            this.datePicker.LoadTenors(RFSUtils.GetOutrightTenors());
            this.datePicker.DateFormat = userOptions.ICCOptionsObj.DateFormat;
            // The saved amount is applied after the pair's configured amounts are loaded, with
            // Reset false so a valid saved amount is kept.
            this.LoadOrderAmountCombo(comboAmount, false, DealtAmount);
            this.UpdateMaxNotionalAmount();

            this.comboAmount.IsTextSearchEnabled = !userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
            // A saved tenor is used when valid; otherwise the picker starts at SPOT.
            if (RFSUtils.IsValidTenor(tenor))
            {
                this.datePicker.SetSelectedDateTenor(tenor);
            }
            else
            {
                this.datePicker.SetSelectedDateTenor("SPOT");
            }
        }

        /// <summary>
        /// Loads CcyPair list required for combobox.
        /// </summary>
        void LoadCcyPairs()
        {
            Options options = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            try
            {
                // Without options the pair list is left as it was.
                if (options != null)
                {
                    suspendNotifications = true;

                    if (comboCcyPair.Items != null && comboCcyPair.Items.Count > 0)
                    {
                        // The combo is refilled under suspended notifications so the pair
                        // selection handler ignores the clear and the adds.
                        comboCcyPair.Items.Clear();
                    }

                    List<string> ccyPairsList = options.FXIOptionsObj.GetCcyPairList();
                    foreach (var ccypair in ccyPairsList)
                    {
                        comboCcyPair.Items.Add(ccypair);
                    }
                }
            }
            finally
            {
                suspendNotifications = false;
            }
        }

        /// <summary>
        /// Handles the change on RFSRequestObj status.
        /// 
        /// </summary>
        void HandleRFSViewStateChange()
        {
            switch (rfsViewState)
            {
                // None resets the whole ticket for a new quote: prices cleared and unfrozen, Get
                // Quote shown, inputs unlocked, timer paused, countdowns reset, override and
                // notional state cleared, tenor restored, any negative-spread alert closed and
                // unremembered notes emptied.
                case RFSViewStates.None:
                    this.fxRateBasis = null;
                    this.ClearPrice();
                    btnGetQuote.Visibility = Visibility.Visible;
                    btnGetQuote.IsEnabled = true;
                    btnCancelQuote.Visibility = Visibility.Collapsed;
                    btnCancelQuote.IsEnabled = true;
                    customerRateCtrl.progressBarPanel.Visibility = Visibility.Collapsed;
                    this.UpdateRFSInputControlsState(true);

                    // Handle timer.
                    if (expiryTimer != null)
                    {
                        // The timer is paused rather than disposed so PriceObtained can restart
                        // it.
                        expiryTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }

                    serverExpiryCount = expiryCount = userOptions.ICCOptionsObj.RFSExpiryTime;

                    // Update UI.
                    customerRateCtrl.expiryStatusProgressBar.Value = customerRateCtrl.expiryStatusProgressBar.Maximum;
                    customerRateCtrl.textBlockExpiryTimeRemaining.Text = Converter.ConvertToString(userOptions.ICCOptionsObj.RFSExpiryTime);
                    customerRateCtrl.UpdateControlsState(false);

                    activeTransactionId = string.Empty;
                    isUserClickOverrideButton = false;
                    this.UpdateMaxAmountButtonState(false, string.Empty);
                    // The picker goes back to the tenor or date the user requested instead of the
                    // server's display text.
                    this.SetUserSelectedValueDate();
                    this.tradeRequestEventArgs = null;

                    if (this.negativeSpreadAlertWindow != null)
                    {
                        this.negativeSpreadAlertWindow.Close();
                        this.negativeSpreadAlertWindow = null;
                    }

                    if (this.NotesControl.checkBoxRember.IsChecked == false)
                    {
                        this.NotesControl.textBoxOrderNotes.Text = string.Empty;
                    }

                    break;

                // PriceObtained re-enables Get Quote and starts the expiry countdown, creating the
                // timer on the first quote.
                case RFSViewStates.PriceObtained:
                    btnGetQuote.IsEnabled = true;
                    if (expiryTimer == null)
                    {
                        expiryTimer = new Timer(this.OnExpiryTimerTick);
                    }

                    // First tick after one second and then every second.
                    expiryTimer.Change(1000, 1000);

                    break;

                // After nothing-done is sent, Cancel and nothing-done are disabled so the request
                // is not sent twice.
                case RFSViewStates.NothingDonePriceRequestSent:
                    btnCancelQuote.IsEnabled = false;
                    customerRateCtrl.btnNtgDone.IsEnabled = false;
                    break;

                // While a request is outstanding, Cancel replaces Get Quote and all inputs are
                // locked.
                case RFSViewStates.RequestInProgress:
                    btnCancelQuote.Visibility = Visibility.Visible;
                    btnGetQuote.Visibility = Visibility.Collapsed;
                    customerRateCtrl.textBlockExpiryTimeRemaining.Text = Converter.ConvertToString(userOptions.ICCOptionsObj.RFSExpiryTime);
                    this.UpdateRFSInputControlsState(false);
                    break;

                // After completion the customer controls and Cancel are disabled; only a new state
                // unlocks them.
                case RFSViewStates.RFSCompletionReceived:
                    customerRateCtrl.UpdateControlsState(false);
                    btnCancelQuote.IsEnabled = false;
                    break;

                case RFSViewStates.RequestError:
                    customerRateCtrl.UpdateControlsState(false);
                    btnCancelQuote.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Validates the input parameters before submitting an RFS request.
        /// </summary>
        /// <returns>Returns validation result.</returns>
        ValidationResult ValidateInputParameters()
        {
            ValidationResult retval = new ValidationResult();
            string errorMessage = string.Empty;
            string ControlTagKeyVal = string.Empty;

            // The pair is checked against the combo's own items, and the amount against the
            // selected pair.
            string amount = comboAmount.EditableTextBox.Text;
            string ccypair = comboCcyPair.EditableTextBox.Text;

            // Validates ccypair. 
            if (string.IsNullOrEmpty(ccypair) || !comboCcyPair.Items.Contains(ccypair))
            {
                // An empty pair or one not in the configured list is an error on the pair combo.
                retval.Errors.Add(comboCcyPair, MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID"));
            }

            // An invalid amount is reported only
            // when the validator supplies a message key.
            bool valid = InputValidator.ValidateAmount(ref amount, false, selectedCcyPair, out ControlTagKeyVal);
            if (!valid && !string.IsNullOrEmpty(ControlTagKeyVal))
            {
                errorMessage = MessageDisplayUtils.Instance.GetDisplayText(ControlTagKeyVal);
                retval.Errors.Add(comboAmount, errorMessage);
            }

            string dateTenor = datePicker.GetSelectedDateTenor();

            string displayTenor = string.Empty;
            DateTime value;
            // The tenor check mirrors OnTenorDatePickerLostKeyboardFocus: unreadable text, or a
            // date before today's UTC date, is an error on the picker.
            RFSUtils.ExtractValueDate(dateTenor, datePicker.DateFormat, out displayTenor, out value);

            // Input counts as readable when it gives either a display tenor or a date.
            bool isDateTenorAvailable = !(displayTenor == string.Empty && value == DateTime.MinValue);
            if (!isDateTenorAvailable)
            {
                retval.Errors.Add(datePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_TENOR_OR_VALUE_DATE"));
            }

            if (isDateTenorAvailable)
            {
                DateTime dateFromDateTenor = value;
                DateTime currentServerTime = CommonUtils.GetCurrentDateTimeInUtc().Date;
                if (value != DateTime.MinValue && dateFromDateTenor < currentServerTime)
                {
                    retval.Errors.Add(datePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_VALUE_DATE_EARLIER_THAN_TODAY"));
                }
            }
            
            // Server-reported errors block the request too, unless the client checks already
            // flagged the same control.
            foreach (Control objControl in this.serverValidationResult.Keys)
            {
                if (!retval.Errors.ContainsKey(objControl))
                {
                    retval.Errors.Add(objControl, this.serverValidationResult[objControl]);
                }
            }

            // MiFID checks run only for users allowed both MiFID and MTF while the section is
            // visible.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid && BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowMTF && mifidControl.Visibility == Visibility.Visible)
            {
                var mifidErrors = mifidControl.ValidateInputParameters();

                foreach (KeyValuePair<Control, string> entry in mifidErrors)
                {
                    retval.Errors.Add(entry.Key, entry.Value);
                }
            }
            
            return retval;
        }

        /// <summary>
        /// Updates the state of the input controls in the RFS view.
        /// 
        /// </summary>
        void UpdateRFSInputControlsState(bool Enable)
        {
            // All request inputs are locked or unlocked together.
            comboSDOrg.IsEnabled = Enable;
            comboAccount.IsEnabled = Enable;
            comboCcyPair.IsEnabled = Enable;
            datePicker.IsEnabled = Enable;
            comboAmount.IsEnabled = Enable;

            // Handle Dealt currency.
            if (!UIHelpers.IsTermCcyTradingAllowed(selectedCcyPair))
            {
                // For pairs without term-currency trading the dealt currency button stays disabled
                // even when inputs unlock.
                btnDealtCcy.IsEnabled = false;
            }
            else
            {
                btnDealtCcy.IsEnabled = Enable;
            }

            btnClear.IsEnabled = Enable;          
            btnNotes.IsEnabled = Enable;

            mifidControl.IsEnabled = Enable;
        }

        /// <summary>
        /// Handles the change in Order Amount and the Ccypair.
        /// 
        /// 1.Loads combo items to the amount combobox.
        /// 2.Updates the maximum notional amount for validation.
        /// </summary>
        void HandleCcyPairChange()
        {
            // A pair change resets the amount to the first configured value, reloads the size
            // limit and clears server errors.
            LoadOrderAmountCombo(comboAmount, true);
            UpdateMaxNotionalAmount();
            ClearValidationErrors();
            CurrencyPair currency = new CurrencyPair(selectedCcyPair);
            // P&L is shown in the pair's variable currency, e.g. USD for EURUSD.
            customerRateCtrl.txtBlockOfferPnLCcy.Text = customerRateCtrl.txtBlockBidPnLCcy.Text = currency.VariableCurrency;
        }

        /// <summary>
        /// Loads order amount combo box with the amount detail in the config file against the ccy pair selected.
        /// </summary>
        /// <param name="ComboBox">Combo box control.</param>
        /// <param name="Reset"></param>
        /// <param name="DealtAmount"></param>
        void LoadOrderAmountCombo(FXIComboBox ComboBox, bool Reset, string DealtAmount = null)
        {
            Options optionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            // Without options or an editable text box the combo is left as it is.
            if (optionsObj == null ||
                ComboBox.EditableTextBox == null)
            {
                return;
            }

            // Configured amounts are looked up by the pair combo's current text; with none
            // configured the combo keeps its items and text.
            List<string> orderAmnounts = optionsObj.GetConfiguredOrderAmounts(this.comboCcyPair.Text);

            string ControlTagKeyVal = string.Empty;


            if (orderAmnounts.Count > 0)
            {
                OptionsHelper.LoadDropDownList(ComboBox, orderAmnounts);
                string orderAmount = string.Empty;
                // Reset or a missing amount selects the first configured amount; a valid saved
                // amount is used as given, with the decimal indicator of abbreviated forms
                // converted; an invalid one leaves the text empty.
                if (Reset)
                {
                    orderAmount = ComboBox.Items[0].ToString();
                }
                else if (string.IsNullOrEmpty(DealtAmount))
                {
                    orderAmount = ComboBox.Items[0].ToString();
                }
                else
                    if (
                    !string.IsNullOrEmpty(DealtAmount) &&
                    Amount.IsValid(ref DealtAmount, false, out ControlTagKeyVal)
                    )
                {
                    if (Validator.IsAbbreviatedAmout(DealtAmount))
                    {
                        DealtAmount = FormatterBase.Instance.ReplaceDecimalIndicator(DealtAmount);
                    }

                    orderAmount = DealtAmount;
                }

                // Both the text box and the combo text are set so they agree.
                ComboBox.EditableTextBox.Text = orderAmount;
                ComboBox.Text = orderAmount;
            }
        }

        /// <summary>
        /// Gets maximum notional amount and set tooltip for override button.
        /// 
        /// </summary>
        void UpdateMaxNotionalAmount()
        {
            if (string.IsNullOrEmpty(this.selectedCcyPair))
            {
                return;
            }

            if (this.userOptions == null)
            {
                return;
            }

            // A missing max order size yields an empty Amount, and ValidateMaxNotionalAmount skips
            // the check when the limit's absolute amount is 0.
            string maxOrderSz = this.userOptions.FXIOptionsObj.GetMaxOrderSize(this.selectedCcyPair);
            if (string.IsNullOrEmpty(maxOrderSz))
            {
                this.maxNotionalAmount = new Amount();
            }
            else
            {
                this.maxNotionalAmount = new Amount(maxOrderSz);
            }

            // The tooltip text includes the limit in abbreviated form and is shown when the dealt
            // size exceeds it.
            this.overrideButtonToolTip = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_GRID_DEALING_SIZE_OVER_LIMIT_MESSAGE",
                                                                                     this.maxNotionalAmount.AbbreviatedAmount);
        }

        /// <summary>
        /// Sets the text on the Dealt Ccy button.. 
        /// </summary>
        /// <param name="DealtCcyText">Text to be set in the button.</param>
        void SetDealtCcy(string DealtCcyText)
        {
            bool BaseCcySelected = true;

            // With no pair the button is blanked and given the base colors.
            if (string.IsNullOrEmpty(selectedCcyPair))
            {
                btnDealtCcy.Content = string.Empty;
                this.SetDealtCcyColor(BaseCcySelected);
                return;
            }

            CurrencyPair currencyPair = new CurrencyPair(selectedCcyPair);
            string ccyText = currencyPair.BaseCurrency;

            // A requested currency is only taken when it is one of the pair's two currencies; for
            // EURUSD, USD is kept but JPY or null falls back to EUR.
            if (currencyPair.BaseCurrency == DealtCcyText || currencyPair.VariableCurrency == DealtCcyText)
            {
                ccyText = DealtCcyText;
            }

            if (ccyText != currencyPair.BaseCurrency)
            {
                BaseCcySelected = false;
            }

            btnDealtCcy.Content = ccyText;
            this.SetDealtCcyColor(BaseCcySelected);
            // Buy and Sell captions follow the dealt currency and side, and the term button is
            // disabled for pairs that cannot deal in the term currency.
            customerRateCtrl.UpdateBuySellButtonTexts(BaseCcySelected, ccyText);

            //Metal has only one currency and there is not term currency
            DisableTermCcyForMetals();
        }

        void DisableTermCcyForMetals()
        {
            if (string.IsNullOrEmpty(selectedCcyPair))
            {
                return;
            }

            // Pairs that do not allow term-currency trading keep the button disabled; all others
            // enable it.
            if (!UIHelpers.IsTermCcyTradingAllowed(this.selectedCcyPair))
            {
                btnDealtCcy.IsEnabled = false;
                return;
            }

            btnDealtCcy.IsEnabled = true;
        }

        /// <summary>
        /// Sets the background and the forecolors for the dealt ccy button.
        /// </summary>
        /// <param name="BaseCcySelected">True if base ccy is selected. False otherwise.</param>
        void SetDealtCcyColor(bool BaseCcySelected)
        {
            // Base currency uses the base brushes, term currency the term brushes set in Intialize
            // or ApplyTheme.
            if (BaseCcySelected)
            {
                btnDealtCcy.Background = dealtCcyBaseBackColor;
                btnDealtCcy.Foreground = dealtCcyBaseForeColor;
            }
            else
            {
                btnDealtCcy.Background = dealtCcyTermBackColor;
                btnDealtCcy.Foreground = dealtCcyTermForeColor;
            }
        }

        /// <summary>
        /// Clear the validation errors.
        /// </summary>
        void ClearValidationErrors()
        {
            try
            {
                // Server errors and the picker's error mark are cleared together; any failure is
                // only logged.
                serverValidationResult.Clear();
                UIHelpers.ClearValidationError(datePicker);
            }
            catch (Exception ExceptionObj)
            {
                BrameVan.Portable.Utils.MessageLogger.Instance.LogException(BrameVan.Portable.Utils.MessageLogTypes.ERROR, "Exception at SDSpotOutrightTradeView.ClearValidationErrors", ExceptionObj);
            }
        }

        /// <summary>
        /// Shows alert window with the validation message.
        /// </summary>
        /// <param name="ErrorMessage">Error message to be shown.</param>
        void ShowValidationAlert(string ErrorMessage, EventHandler<WindowClosedEventArgs> Callback)
        {
            FXIAlertWindow alertWindow = new FXIAlertWindow(BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle, ErrorMessage, AlertImages.Warning);
            // The callback, when given, runs when the alert is closed.
            if (Callback != null)
            {
                alertWindow.Closed += Callback;
            }

            alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.None, ValidationErrorWindowButtons.None);
        }

        void UpdateSpotLayout()
        {
            var result = datePicker.GetSelectedDateTenor();
            // Sales and customer panels both switch to the spot layout.
            salesRateControl.UpdateSpotLayout();
            customerRateCtrl.UpdateSpotLayout();
        }

        void UpdateNonSpotLayout()
        {
            // Sales and customer panels both switch to the outright layout.
            salesRateControl.UpdateNonSpotLayout();
            customerRateCtrl.UpdateNonSpotLayout();
        }

        /// <summary>
        /// Returns a NothingDoneRequest object updated with last known spot rate and spread info from the server.
        /// 
        /// </summary>
        /// <returns></returns>
        RFSNothingDoneRequest GetNothingDoneRequest()
        {
            RFSNothingDoneRequest hmInRequestObj = new RFSNothingDoneRequest();
            // Without a request registered under this view id there is nothing to cancel and null
            // is returned.
            RFSRequest rfsRequestObj = RFSRequestDetails.GetRFSRequestByViewId(ViewId);
            if (rfsRequestObj == null)
            {
                return null;
            }

            // The reference id ties the nothing-done message to the server's RFS.
            hmInRequestObj.ReferenceId = rfsRequestObj.ReferenceId;

            // When we do nothing done for an rfs.
            // If we had a buy rate, the we send the last buy rate provided form the server.

            SDRFSPriceAcceptEventArgs BuyEventArgs = GetRFSPriceAcceptEventArgs(RFSTradeSides.Sell);

            // Sell-side figures, taken from the customer bid, fill the bid fields; when no bid
            // figures exist the fields stay unset.
            if (BuyEventArgs != null)
            {
                hmInRequestObj.BidSpotSpread = BuyEventArgs.SpotSpread;
                hmInRequestObj.BidForwardSpread = BuyEventArgs.ForwardSpread;

                if (!string.IsNullOrEmpty(BuyEventArgs.QuoteId))
                {
                    hmInRequestObj.BidQuoteId = BuyEventArgs.QuoteId;
                }
            }

            // Buy-side figures, taken from the customer offer, fill the offer fields; when no
            // offer figures exist the fields stay unset.
            SDRFSPriceAcceptEventArgs SellEventArgs = GetRFSPriceAcceptEventArgs(RFSTradeSides.Buy);

            if (SellEventArgs != null)
            {
                hmInRequestObj.OfferSpotSpread = SellEventArgs.SpotSpread;
                hmInRequestObj.OfferForwardSpread = SellEventArgs.ForwardSpread;

                if (!string.IsNullOrEmpty(SellEventArgs.QuoteId))
                {
                    hmInRequestObj.OfferQuoteId = SellEventArgs.QuoteId;
                }
            }

            return hmInRequestObj;
        }

        /// <summary>
        /// Returns spot spread and forward spread along 
        /// with the client buy/sell price.
        /// </summary>
        /// <param name="TradeSide">Trade side buy/sell.</param>
        /// <returns>RFSPriceAcceptEventArgs</returns>
        SDRFSPriceAcceptEventArgs GetRFSPriceAcceptEventArgs(RFSTradeSides TradeSide)
        {
            // Arguments are tagged with this view type so the receiver knows the source.
            SDRFSPriceAcceptEventArgs srfsPriceAcceptEventArgs = new SDRFSPriceAcceptEventArgs();
            srfsPriceAcceptEventArgs.FXIView = FXIViews.SDSpotOutrightTradeView;
        
            // Sell uses the bid final price, bid spot, bid points and bid rate; Buy uses the offer
            // set.
            FXSDPriceEntryControl finalPriceControl = TradeSide == RFSTradeSides.Sell ? customerRateCtrl.peFinalBidPrice : customerRateCtrl.peFinalOfferPrice;
            FXSDPriceEntryControl salesSpotRateControl = TradeSide == RFSTradeSides.Sell ? customerRateCtrl.peBidSpotRate : customerRateCtrl.peOfferSpotRate;
            FXNumbericUpDownControl pointsControl = TradeSide == RFSTradeSides.Sell ? customerRateCtrl.upDownCustRateBidPoints : customerRateCtrl.upDownCustRateOfferPoints;
            
            DataSrcRate currentDataSrcRateObj = TradeSide == RFSTradeSides.Sell ? bidDataSrcRate : offerDataSrcRate;

            decimal? spotSpread = null;
            decimal? forwardSpread = null;

            decimal customerPrice = finalPriceControl.GetPrice();

            // Without a quote for the side or with a zero final price there is nothing to accept,
            // and null is returned.
            if (currentDataSrcRateObj == null ||
                currentDataSrcRateObj.FXQuoteObj == null ||
                customerPrice == 0)
            {
                return null;
            }

            // Spot requests compare against the quote's all-in Rate and carry no forward points.
            // Outright requests split the quote into SpotRate plus ForwardPoints.
            decimal baseRate = currentRFSPriceRequest.PriceType == TradeTypes.Outright ? currentDataSrcRateObj.FXQuoteObj.SpotRate : currentDataSrcRateObj.FXQuoteObj.Rate;
            decimal forwardPts = currentRFSPriceRequest.PriceType == TradeTypes.Outright ? currentDataSrcRateObj.FXQuoteObj.ForwardPoints : 0;

            // The sales dealer rate compared against is the all-in rate for outrights and the spot
            // rate for spot requests.
            decimal sdRate = currentRFSPriceRequest.PriceType == TradeTypes.Outright ? currentDataSrcRateObj.SalesDealerRate : currentDataSrcRateObj.SalesDealerSpotRate;

            // Spot spread is the margin taken from the customer on spot, e.g. a quote spot of
            // 1.1000 against a customer bid spot of 1.0995 gives 0.0005 on Sell, and a customer
            // offer spot of 1.1010 against 1.1005 gives 0.0005 on Buy.
            if (TradeSide == RFSTradeSides.Sell)
            {
                spotSpread = baseRate - salesSpotRateControl.GetPrice();
            }
            else
            {
                spotSpread = salesSpotRateControl.GetPrice() - baseRate;
            }

            // Outright forward spread converts the customer points to a price delta and compares
            // it with the quote's forward points in the same direction as the spot spread; spot
            // requests leave it null.
            if (currentRFSPriceRequest.PriceType == TradeTypes.Outright)
            {
                forwardSpread = BrameVan.Portable.Finance.Utils.GetAbsolutePips((decimal)pointsControl.Value, currentRFSPriceRequest.CcyPair);

                if (TradeSide == RFSTradeSides.Sell)
                {
                    forwardSpread = forwardPts - forwardSpread;
                }
                else
                {
                    forwardSpread = forwardSpread - forwardPts; 
                }
            }

            // Flags a price worse for the desk than the sales rate: selling above it or buying
            // below it; NotifyPriceAcceptance may block such prices.
            if ((TradeSide == RFSTradeSides.Sell && customerPrice > sdRate) ||
                (TradeSide == RFSTradeSides.Buy && customerPrice < sdRate))
            {
                srfsPriceAcceptEventArgs.IsSalesRateWroseThanCustomerRate = true;
            }


            srfsPriceAcceptEventArgs.CustomerPrice = customerPrice;
            srfsPriceAcceptEventArgs.ForwardSpread = forwardSpread;
            srfsPriceAcceptEventArgs.SpotSpread = spotSpread;

            // Quote reference and provider come from the quote that priced the chosen side.
            srfsPriceAcceptEventArgs.QuoteId = currentDataSrcRateObj.FXQuoteObj.QuoteReferenceId;
            srfsPriceAcceptEventArgs.Provider = currentDataSrcRateObj.FXQuoteObj.Provider;
            srfsPriceAcceptEventArgs.TradeSide = TradeSide;

            // MiFID flags are only added for permitted users with the MiFID box ticked.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid && mifidControl.cbMiFID.IsChecked == true)
            {
                srfsPriceAcceptEventArgs.NPFT = mifidControl.btnNPFT.IsChecked;
                srfsPriceAcceptEventArgs.SFT = mifidControl.btnSecFinance.IsChecked;
            }


            return srfsPriceAcceptEventArgs;
        }

        /// <summary>
        /// Validates the order amount against the maximum notional amount
        /// and fires events for showing error alert.
        /// </summary>
        void ValidateMaxNotionalAmount(decimal MidRate)
        {
            // A zero mid rate cannot convert amounts, so the override button is hidden.
            if (MidRate == 0)
            {
                UpdateMaxAmountButtonState(false, string.Empty);
                return;
            }


            // Reset alert status.
            if (currentRFSPriceRequest == null ||
                maxNotionalAmount.AbsoluteDecimalAmount == 0 ||
                MidRate == 0 ||
                isUserClickOverrideButton)
            {
                // Without a request, with no limit, or after an override the button is hidden and
                // nothing is checked.
                if (customerRateCtrl.btnAmountOverride.Visibility == Visibility.Visible)
                {
                    this.UpdateMaxAmountButtonState(false, string.Empty);
                }

                return;
            }

            CurrencyPair currencyPair = new CurrencyPair(currentRFSPriceRequest.CcyPair);

            decimal dealtAmount = currentRFSPriceRequest.DealtAmount;

            // Variable-currency amounts are converted to base at the mid rate, e.g. 1,200,000 USD
            // at 1.2 is 1,000,000 EUR for EURUSD.
            if (currencyPair.VariableCurrency == currentRFSPriceRequest.DealtCcy)
            {
                dealtAmount = dealtAmount / MidRate;
            }

            // Above the limit the override button appears and Buy and Sell are disabled; at or
            // below it they are enabled.
            if (dealtAmount > maxNotionalAmount.AbsoluteDecimalAmount)
            {
                this.UpdateMaxAmountButtonState(true, overrideButtonToolTip);
                return;
            }

            this.UpdateMaxAmountButtonState(false, string.Empty);
        }

        void SetUserSelectedValueDate()
        {
            // Before any request there is nothing to restore.
            if (currentRFSPriceRequest == null)
            {
                return;
            }

            // The requested tenor wins; an explicit value date is shown in the application's date
            // format instead.
            if (!string.IsNullOrEmpty(currentRFSPriceRequest.Tenor))
            {
                this.datePicker.SetSelectedDateTenor(currentRFSPriceRequest.Tenor);
            }
            else if(currentRFSPriceRequest.ValueDate != DateTime.MinValue)
            {
                this.datePicker.SetSelectedDateTenor(FormatterBase.Instance.GetFormattedDate(currentRFSPriceRequest.ValueDate));
            }

            // The server's tenor and date banner is hidden until the next book brings a value
            // date.
            dateTenorTextBlock.Text = string.Empty;
            dateTenorTextBlockBorder.Visibility = Visibility.Collapsed;
        }

        void ShowMiFID()
        {
            // Visible MiFID rows share space by star sizing.
            this.mifidControl.Visibility = Visibility.Visible;
            this.mifidRow1.Height = new GridLength(1, GridUnitType.Star);
            this.mifidRow2.Height = new GridLength(1, GridUnitType.Star);
            this.mifidRow3.Height = new GridLength(1, GridUnitType.Star);
        }

        void HideMiFID()
        {
            // Hidden MiFID rows take no space at all.
            this.mifidControl.Visibility = Visibility.Collapsed;
            this.mifidRow1.Height = new GridLength(0);
            this.mifidRow2.Height = new GridLength(0);
            this.mifidRow3.Height = new GridLength(0);
        }

        private void ArrangeControls()
        {
            // The org combo gets a third of the first row after 16 units of spacing, e.g. a
            // 316-wide row gives 100.
            if (this.gridFirstRow.ActualWidth > 0)
            {
                double newWidth = (this.gridFirstRow.ActualWidth - 16) / 3.0;
                this.comboSDOrg.Width = newWidth;
            }

            // The notes grid is placed by margins from the action buttons and first row sizes,
            // e.g. buttons 118 wide and a row 41 high give a right margin of 100 and a top margin
            // of 20.
            double horizontalMargin = this.gridActionBtns.ActualWidth - 18;
            double verticalMargin = this.gridFirstRow.ActualHeight - 21;

            this.gridNotes.Margin = new Thickness(0, verticalMargin, horizontalMargin, 0);
        }
        #endregion Instance methods.

        #region Properties

        /// <summary>
        /// Gets the current state of RFS view.
        /// </summary>
        public RFSViewStates RFSViewState
        {
            get
            {
                return rfsViewState;
            }

            set
            {
                // Setting the same state again does nothing, so the reset in
                // HandleRFSViewStateChange only runs on a real change.
                if (rfsViewState != value)
                {
                    rfsViewState = value;
                    this.HandleRFSViewStateChange();
                }
            }
        }

        /// <summary>
        /// Gets view identifier.
        /// </summary>
        public string ViewId
        {
            get
            {
                // Unique per view and set after login; it keys price books, requests and cancels
                // for this view.
                return viewId;
            }
        }

        /// <summary>
        /// Gets or sets FreezeState.
        /// </summary>
        protected bool FreezeCustomerRateUpdate
        {
            get
            {
                return freezeCustomerRateUpdate;
            }

            set
            {
                // The customer control gets the same flag, and unfreezing replays the current book
                // through HandleFreezeStateChange.
                if (freezeCustomerRateUpdate != value)
                {
                    freezeCustomerRateUpdate = value;
                    customerRateCtrl.FreezeCustomerRateUpdate = value;
                    this.HandleFreezeStateChange();
                }
            }
        }

        /// <summary>
        /// Gets current active transaction id.
        /// </summary>
        public string ActiveTransactionId
        {
            get
            {
                // Empty when no quote is priced or once its trade has been handled.
                return activeTransactionId;
            }
        }
        #endregion Properties

        #region Events
        /// <summary>
        /// Raised by RequestForPrice with the built request; the owner sends it to the server.
        /// </summary>
        internal event EventHandler<RFSPriceRequestEventArgs> RFSPriceRequested;

        /// <summary>
        /// Raised by the Cancel button with this view's id.
        /// </summary>
        internal event CancelRFSPriceEventHandler CancelRFSPriceClick;

        /// <summary>
        /// Raised by NotifyPriceAcceptance for a Buy or Sell click unless a negative spread was
        /// blocked.
        /// </summary>
        internal event EventHandler<SDRFSPriceAcceptEventArgs> RFSPriceAccepted;
        #endregion Events
    }
}
