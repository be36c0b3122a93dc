using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using Telerik.Windows.Controls;
using BrameVan.Common.Data;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RFS;
using BrameVan;
using static BrameVan.Common.Utils.ValidationUtils;


namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for SDSwapTradeView.xaml
    /// </summary>
    public partial class SDSwapTradeView : UserControl
    {
        #region Constants

        /// <summary>
        /// Height the notes panel grows to from 0 in the show storyboard, and the height the hide
        /// storyboard shrinks it from.
        /// </summary>
        private const double ORDER_NOTES_PANEL_HEIGHT = 200;
        /// <summary>
        /// Width counterpart of the notes panel height; both storyboards animate width and height
        /// together, so a fully open panel is 300 by 200.
        /// </summary>
        private const double ORDER_NOTES_PANEL_WIDTH = 300;
        /// <summary>
        /// Duration in milliseconds of each show or hide animation of the notes panel, used as a
        /// TimeSpan in InitializeAdditionalNotesCtrlAnimation.
        /// </summary>
        private const int PANEL_TOGGLE_DELAY = 300;
        /// <summary>
        /// Number of leading characters of the sales spot pips string kept as whole pips in
        /// UpdateSalesRateUI; any characters beyond it are shown as fractional pips, so "456" is
        /// split into "45" and "6".
        /// </summary>
        private const int pipsLength = 2;        

        #endregion

        #region Data Members

        /// <summary>
        /// Text of the currency pair in use. It stays empty until a pair is loaded, and
        /// SetDealtCcy, amount validation, UpdatePnL and GetRFSPriceRequest all read it;
        /// CurrencyPair objects are built from it on demand.
        /// </summary>
        private string selectedCcyPair = string.Empty;
        /// <summary>
        /// Unique key created in InitializePostLogin. Price updates, the stored RFS request and
        /// cancel requests are all matched to this view by it, so it is empty until login
        /// initialization has run.
        /// </summary>
        private string viewId = string.Empty;
        /// <summary>
        /// Both controls are created once and swapped in and out as radTransitonCtrl content: the
        /// rate control while quoting, the ticket once both trade legs have arrived.
        /// </summary>
        private SwapCustomerRateControl customerRateCtrl = new SwapCustomerRateControl();
        /// <summary>
        /// Receives the near and far leg trades passed to ProcessTrade and is shown once both are
        /// set; its CloseClick brings the rate control back and returns the view to CLEAR.
        /// </summary>
        private SwapTradeTicketControl tradeTicketCtrl = new SwapTradeTicketControl();
        /// <summary>
        /// Transaction id of the streaming request, recorded when the request reaches PRICESTREAM.
        /// ProcessTrade ignores trades with any other id, and the id is emptied on a failed trade,
        /// on a completed ticket and whenever the view returns to CLEAR.
        /// </summary>
        string activeTransactionId = string.Empty;

        /// <summary>
        /// Variable used to suspend control notifications while loading data.
        /// </summary>
        bool suspendNotifications;

        /// <summary>
        /// Variable used to hold the user options.
        /// </summary>
        Options userOptions;

        /// <summary>
        /// Data source of the Sales Dealer organizations dropdown.
        /// </summary>
        List<RadComboBoxItemEx> sdOrgsDataSource = new List<RadComboBoxItemEx>();

        /// <summary>
        /// Animation used to show the additional notes control.
        /// </summary>
        Storyboard storyBoardToShowAdditionalNotesCtrl;

        /// <summary>
        /// Animation used to hide the additional notes control.
        /// </summary>
        Storyboard storyBoardToHideAdditionalNotesCtrl;

        /// <summary>
        /// Variable used to hold RFS State of the TradeView.
        /// </summary>
        RFSViewStates rfsViewState;

        /// <summary>
        /// Variable used to hold back color when Base Ccy is selected.
        /// </summary>
        Brush dealtCcyBaseBackColor;

        /// <summary>
        /// Variable used to hold fore color when Base Ccy is selected.
        /// </summary>
        Brush dealtCcyBaseForeColor;

        /// <summary>
        /// Variable used to hold back color when Variable Ccy is selected.
        /// </summary>
        Brush dealtCcyTermBackColor;

        /// <summary>
        /// Variable used to hold fore color when Variable Ccy is selected.
        /// </summary>
        Brush dealtCcyTermForeColor;

        /// <summary>
        /// Variable used to hold the delegate to handle UI updation, whenever we receive an update from the grid.
        /// </summary>
        Action<MarketDataBook> uiUpdater;

        /// <summary>
        /// Holds ProcessTrade itself so a call made from another thread can be re-posted to the
        /// dispatcher with the same trade argument.
        /// </summary>
        Action<Trade> processTradeAction;

        /// <summary>
        /// Variable used to hold the current RFS price request.
        /// </summary>
        RFSPriceRequest currentRFSPriceRequest;

        /// <summary>
        /// Variable used to track if the controls contents are valid before we make a price request.
        /// Used to show Error Messages and scroll errornous controls into view.
        /// </summary>
        ValidationResult validationResult;


        /// <summary>
        /// Variable to track if the Customer Rate Freeze is enabled.
        /// </summary>
        bool freezeCustomerRateUpdate;

        /// <summary>
        /// Top-of-book rates from the latest book, kept between updates. bidDataSrcRate feeds the
        /// offer-side sales display and offer-side acceptance, offerDataSrcRate the bid side,
        /// consistently in UpdateUI and GetRFSPriceAcceptEventArgs.
        /// </summary>
        DataSrcRate bidDataSrcRate, offerDataSrcRate;

        /// <summary>
        /// Parsed pair of the last price request, set in GetRFSPriceRequest. UpdatePnL compares the
        /// request's dealt currency with its variable currency to decide whether the notional must
        /// be converted to base units.
        /// </summary>
        CurrencyPair selectedCcyPairObj;

        /// <summary>
        /// STORES THE PRICE DETAILS WHILE TAKING THE PRICE.
        /// </summary>
        SDRFSPriceAcceptEventArgs tradeRequestEventArgs;

        /// <summary>
        /// Window used to show negative spread alert to the end user.
        /// </summary>
        FXIAlertWindow negativeSpreadAlertWindow;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor implementation
        /// </summary>
        public SDSwapTradeView()
        {
            // Creates the controls named in XAML. Initialize below wires their events, so it must
            // come after this call or the named fields would still be null.
            InitializeComponent();

            Initialize();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Used to load Trade View data at login time and when layouts are changed.
        /// </summary>
        /// <param name="LayoutObj"></param>
        public void RestoreLayout(SalesDealerSwapTradeViewLayout LayoutObj)
        {
            // Layouts saved without pair details still restore: an empty CcyPairTenor gives a null
            // pair, dealt currency and amount, and LoadData then falls back to the first listed
            // pair with its base currency.
            if (LayoutObj.CcyPairTenorObj == null)
            {
                LayoutObj.CcyPairTenorObj = new CcyPairTenor();
            }

            // Setting IsChecked raises Checked or Unchecked only when the value changes;
            // HandleMismatchSwapButtonClick is called explicitly further down so the far amount
            // state is right after the amounts are loaded.
            btnMismatchedSwap.IsChecked = LayoutObj.MisMatchedSwap;

            string formattedQuoteAmount = string.Empty;
            string formattedNotionalAmount = string.Empty;

            // Amounts are saved culture-invariant by GetLayoutDetails and converted to the current
            // number format here. If conversion throws, the error is logged and whatever was not
            // converted stays empty, which makes LoadOrderAmountCombo pick the first configured
            // amount.
            try
            {
                if (!String.IsNullOrEmpty(LayoutObj.CcyPairTenorObj.DealtAmount))
                {
                    formattedQuoteAmount = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(LayoutObj.CcyPairTenorObj.DealtAmount);
                }

                if (!string.IsNullOrEmpty(LayoutObj.FarDealtAmount))
                {
                    formattedNotionalAmount = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(LayoutObj.FarDealtAmount);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RFSSwapTradeView.RestoreLayout ", ex);
            }
            
            // Fills the pair list, gives the pickers their tenor lists and loads both amount
            // combos; the saved tenors are applied after it because the pickers only get their
            // tenor lists inside LoadData.
            LoadData(LayoutObj.CcyPairTenorObj.CcyPairName, LayoutObj.CcyPairTenorObj.DealtCcy, formattedQuoteAmount, formattedNotionalAmount);

            // Only a value that is a valid tenor is applied. GetLayoutDetails never stores
            // explicit value dates, so a leg that was set by date gets no saved value here.
            if (RFSUtils.IsValidTenor(LayoutObj.NearTenor))
            {
                nearDatePicker.SetSelectedDateTenor(LayoutObj.NearTenor);
            }

            if (RFSUtils.IsValidTenor(LayoutObj.FarTenor))
            {
                farDatePicker.SetSelectedDateTenor(LayoutObj.FarTenor);
            }

            // Loaded after LoadData so the saved org id and account can pick their entries; an
            // unknown org id falls back to the first org and the saved account is dropped.
            LoadSDOrgDropdown(LayoutObj.SDOrg, LayoutObj.SDAccount);

            if (AppData.UserPermissionsObj.ShowMifid)
            {
                mifidControl.ResoreLayout(LayoutObj.MifidDetails);
            }

            // Re-applies the mismatch state now that both amount combos are filled: unless the
            // swap is mismatched, the far amount is disabled and takes the near amount.
            HandleMismatchSwapButtonClick();

            // Restored notes also tick Remember, so they survive returns to CLEAR and are saved
            // again by GetLayoutDetails.
            if (null != LayoutObj && !string.IsNullOrEmpty(LayoutObj.Notes))
            {
                NotesControl.textBoxOrderNotes.Text = LayoutObj.Notes.Trim();
                NotesControl.checkBoxRember.IsChecked = true;
            }
        }

        /// <summary>
        /// Adds data event subscription.
        /// </summary>
        internal void InitializePostLogin(Control OwnerWindow)
        {
            // A fresh id is created on each call; the price-update filter, the request lookup in
            // GetNothingDoneRequest and the cancel event all key on it.
            viewId = CommonUtils.CreateUniqueViewIdentifier();

            // Cast with as, so an options object of another type leaves userOptions null; LoadData
            // and ApplySettings read its members directly afterwards.
            userOptions = AppData.OptionsObj as Options;

            customerRateCtrl.InitializePostLogin();

            // With the MiFID permission the three MiFID rows get star heights and the control is
            // initialized; without it the rows get zero height, which hides the MiFID control
            // while it stays in the tree.
            if (AppData.UserPermissionsObj.ShowMifid)
            {
                mifidControl.Initialize();
                mifidRow1.Height = new GridLength(1, GridUnitType.Star);
                mifidRow2.Height = new GridLength(1, GridUnitType.Star);
                mifidRow3.Height = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                mifidRow1.Height = new GridLength(0);
                mifidRow2.Height = new GridLength(0);
                mifidRow3.Height = new GridLength(0);
            }

            // Applies the current state's buttons and input locks directly, because the
            // RFSViewState setter only reacts to a change of value.
            HandleRFSViewStateChange();

            // Subscription happens last, once viewId exists, so incoming update ids can be matched
            // to this view.
            SubscribeToDataEvents();
        }

        /// <summary>
        /// Used to set RFS view state as defined by the RFS request state.
        /// </summary>
        /// <param name="RFSRequestObj"></param>
        internal void SetRFSViewState(RFSRequest RFSRequestObj)
        {
            // Maps the request's lifecycle state onto the view state; a null request is ignored
            // and leaves the view as it is.
            if (RFSRequestObj == null)
            {
                return;
            }

            switch (RFSRequestObj.RequestState)
            {
                case RFSRequestStates.PRICESTREAM:
                    {
                        // Only the streaming state records the transaction id, which ProcessTrade
                        // later compares against each incoming trade's TradeId.
                        RFSViewState = RFSViewStates.ESTABLISHED;
                        this.activeTransactionId = RFSRequestObj.TransactionId;
                        return;
                    }
                case RFSRequestStates.DEAL_PENDING:
                    {
                        RFSViewState = RFSViewStates.DEAL_PENDING;
                        return;
                    }
                case RFSRequestStates.FAILURE:
                    {
                        // The failure's error code may mark the near or far picker with a
                        // validation message; this is done before the state changes to CLEAR,
                        // which resets prices and unlocks the inputs.
                        HandleRFSRequestFailed(RFSRequestObj.ErrorCode);
                        RFSViewState = RFSViewStates.CLEAR;
                        return;
                    }
                // Cleared, expired, nothing-done and done-away outcomes all return the view to
                // CLEAR, resetting prices, unlocking inputs and forgetting the transaction id.
                case RFSRequestStates.CLEAR:
                case RFSRequestStates.EXPIRED:
                case RFSRequestStates.NOTHING_DONE:
                case RFSRequestStates.DONE_NK_AWAY:
                    {
                        RFSViewState = RFSViewStates.CLEAR;
                        return;
                    }
                case RFSRequestStates.ERROR:
                    {
                        RFSViewState = RFSViewStates.ERROR;
                        return;
                    }
                // Any other request state leaves the view state untouched.
                default:
                    {
                        return;
                    }
            }
        }

        /// <summary>
        /// Used to process the Trade and show the Ticket.
        /// </summary>
        /// <param name="TradeObj"></param>
        internal void ProcessTrade(Trade TradeObj)
        {
            // Trades may arrive off the UI thread; the call is re-posted asynchronously through
            // processTradeAction with the same trade and this invocation returns at once.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(processTradeAction, TradeObj);
                return;
            }

            // Only trades whose TradeId equals the recorded transaction id are taken; trades for
            // other requests are dropped without any change.
            if (TradeObj.TradeId != this.activeTransactionId)
            {
                return;
            }

            // Trades that arrive while the view is still ESTABLISHED are ignored; legs are taken
            // only once the state has moved on, such as to DEAL_PENDING.
            if (RFSViewState == RFSViewStates.ESTABLISHED)
            {
                return;
            }

            // A failed trade returns the view to CLEAR and forgets the transaction, so any later
            // leg of it is dropped by the id check above.
            if (TradeObj.TradingEvent == TradingEvents.FAIL)
            {
                RFSViewState = RFSViewStates.CLEAR;
                this.activeTransactionId = string.Empty;
                return;
            }

            // A swap completes as two trades; each is stored on its own leg of the ticket, and the
            // ticket is built only once both have arrived, in either order.
            if (TradeObj.IsFarLegTrade)
            {
                tradeTicketCtrl.FarLegTrade = TradeObj;
            }
            else
            {
                tradeTicketCtrl.NearLegTrade = TradeObj;
            }

            if (tradeTicketCtrl.NearLegTrade != null && tradeTicketCtrl.FarLegTrade != null)
            {
                // Populating the ticket and clearing the id means a repeated leg for this
                // transaction is ignored; the ticket replaces the rate control until
                // OnTradeTicketClosed restores it.
                tradeTicketCtrl.Populate();
                this.activeTransactionId = string.Empty;
                radTransitonCtrl.Content = tradeTicketCtrl;
            }
        }

        /// <summary>
        /// Used to get layout details to persist on exiting.
        /// </summary>
        /// <returns></returns>
        internal SalesDealerSwapTradeViewLayout GetLayoutDetails()
        {
            SalesDealerSwapTradeViewLayout layoutObj = new SalesDealerSwapTradeViewLayout();

            // Amounts are stored unformatted so RestoreLayout can reformat them for whatever
            // number format is active then; the dealt currency saved is whatever the near button
            // shows.
            layoutObj.CcyPairTenorObj = new CcyPairTenor() { CcyPairName = selectedCcyPair, DealtAmount = FormatterBase.Instance.GetUnFormattedAmount(comboNearAmount.EditableTextBox.Text), DealtCcy = btnNearDealtCcy.Content as string };
            layoutObj.MisMatchedSwap = btnMismatchedSwap.IsChecked.Value;
            layoutObj.FarDealtAmount = FormatterBase.Instance.GetUnFormattedAmount(comboFarAmount.EditableTextBox.Text);

            // Only tenors are saved; a value date typed into a picker is not a valid tenor and is
            // left out of the layout.
            string nearTenor = nearDatePicker.GetSelectedDateTenor();
            if (!string.IsNullOrEmpty(nearTenor) && RFSUtils.IsValidTenor(nearTenor))
            {
                layoutObj.NearTenor = nearTenor;
            }

            string farTenor = farDatePicker.GetSelectedDateTenor();
            if (!string.IsNullOrEmpty(farTenor) && RFSUtils.IsValidTenor(farTenor))
            {
                layoutObj.FarTenor = farTenor;
            }

            // The org is saved by its id, which LoadSDOrgDropdown matches on restore; nothing is
            // stored when no org is selected.
            string sdOrg = GetSelectedSDOrgCombo();

            if (!string.IsNullOrEmpty(sdOrg))
            {
                layoutObj.SDOrg = sdOrg;
            }

            // Account text is saved only when the account list has entries, so an empty list
            // leaves SDAccount unset.
            if (comboAccount.Items.Count != 0)
            {
                layoutObj.SDAccount = comboAccount.Text;
            }

            if (AppData.UserPermissionsObj.ShowMifid)
            {
                layoutObj.MifidDetails = mifidControl.GetLayoutDetails();
            }

            // Notes are saved only when Remember is ticked; otherwise an empty string is stored
            // and RestoreLayout restores nothing.
            layoutObj.Notes = string.Empty;

            if (NotesControl.checkBoxRember.IsChecked == true)
            {
                layoutObj.Notes = NotesControl.textBoxOrderNotes.Text;
            }

            return layoutObj;
        }

        /// <summary>
        /// Used to reformat fields, based on the changed settings.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            // The rate control reformats its own figures; the amount combos are handled below.
            customerRateCtrl.UpdateNumberFormat();

            // Nothing is reformatted before the combo template has created its editable text box.
            if (comboNearAmount.EditableTextBox != null)
            {
                string formattedDealtAmount = comboNearAmount.EditableTextBox.Text;

                // The formatter rewrites the text in place for the new format; if it reports
                // failure, the near amount falls back to the configured default SPOT deal size for
                // the pair.
                if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref formattedDealtAmount, false))
                {
                    // Writing only when the text differs avoids a needless TextChanged round
                    // through OnOrderAmountComboTextChanged.
                    if (comboNearAmount.EditableTextBox.Text != formattedDealtAmount)
                    {
                        comboNearAmount.EditableTextBox.Text = formattedDealtAmount;
                    }
                }
                else
                {
                    comboNearAmount.EditableTextBox.Text = userOptions.FXIOptionsObj.GetDealSize(comboCcyPair.Text, "SPOT", TradeSide.NONE, true);
                }

                // When the swap is not mismatched the far amount mirrors the near one, so it is
                // copied rather than reformatted separately.
                if (btnMismatchedSwap.IsChecked == false)
                {
                    comboFarAmount.EditableTextBox.Text = comboNearAmount.EditableTextBox.Text;
                }
                else
                {
                    formattedDealtAmount = comboFarAmount.EditableTextBox.Text;
                    if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref formattedDealtAmount, false))
                    {
                        if (comboFarAmount.EditableTextBox.Text != formattedDealtAmount)
                        {
                            comboFarAmount.EditableTextBox.Text = formattedDealtAmount;
                        }
                    }
                    else
                    {
                        comboFarAmount.EditableTextBox.Text = userOptions.FXIOptionsObj.GetDealSize(comboCcyPair.Text, "SPOT", TradeSide.NONE, true);
                    }
                }

                // The remembered last valid texts were captured in the old number format, so both
                // are dropped.
                comboNearAmount.ClearLastValidSelectedText();
                comboFarAmount.ClearLastValidSelectedText();
            }
        }

        /// <summary>
        /// Used to update various control states after returning from settings.
        /// </summary>
        public void ApplySettings()
        {
            // The pair list may change with the settings, so the current pair is remembered by its
            // text and looked up again after the reload.
            string ccyPairText = comboCcyPair.SelectedItem == null ? null : comboCcyPair.SelectedItem.ToString();

            // The handler is detached while reloading so that restoring the selection does not run
            // OnCcyPairSelectionChanged, which would reset the dealt currency and amounts; if the
            // old pair is no longer listed the selection becomes null.
            comboCcyPair.SelectedIndexChanged -= OnCcyPairSelectionChanged;
            LoadCcyPairs();
            comboCcyPair.SelectedItem = ((IEnumerable<string>)(comboCcyPair.Items.OfType<string>().Where(i => i.Equals(ccyPairText)))).FirstOrDefault();
            comboCcyPair.SelectedIndexChanged += OnCcyPairSelectionChanged;

            // With automatic unit shortcuts disabled, text search on both amount combos is turned
            // off.
            comboNearAmount.IsTextSearchEnabled = !userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
            comboFarAmount.IsTextSearchEnabled = !userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;

            // Amounts are reset to the first configured value only if the options ask for it and
            // the view is CLEAR; during a request the current amounts are kept.
            bool Reset = userOptions.RevertToDefaultSizeAfterPriceTaking();

            if (rfsViewState != RFSViewStates.CLEAR)
            {
                Reset = false;
            }

            LoadOrderAmountCombo(comboNearAmount, Reset);
            LoadOrderAmountCombo(comboFarAmount, Reset);

            nearDatePicker.DateFormat = FormatterBase.Instance.GetDateFormat();
            farDatePicker.DateFormat = FormatterBase.Instance.GetDateFormat();

            customerRateCtrl.ApplySettings();
        }

        /// <summary>
        /// Used to release data events subscription.
        /// </summary>
        internal void ReleaseResources()
        {
            // Undoes the static price-update subscription, which would otherwise keep this view
            // reachable and notified; the control events wired in Initialize are not removed here.
            RFSMarketDataBookCollection.RFSPriceUpdateAvailable -= OnRFSPriceUpdateAvailable;
            customerRateCtrl.BuySellClick -= OnBuySellClicked;
            customerRateCtrl.SellBuyClick -= OnSellBuyClicked;
        }

        /// <summary>
        /// Used to apply theme.
        /// </summary>
        internal void ApplyTheme()
        {
            customerRateCtrl.ApplyTheme();
            nearDatePicker.ApplyTheme();
            farDatePicker.ApplyTheme();

            // Theme brushes replace those captured in Initialize; a missing resource, or one that
            // is not a SolidColorBrush, yields null.
            dealtCcyBaseBackColor = Application.Current.Resources["FXIDealtCcyButtonBackColor"] as SolidColorBrush;
            dealtCcyBaseForeColor = Application.Current.Resources["FXIDealtCcyButtonForeColor"] as SolidColorBrush;

            dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
            dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;

            // The dealt colours are reapplied by comparing the near button's text with the pair's
            // base currency, so a view dealing in the term currency keeps the term colours after a
            // theme change.
            bool BaseCcySelected = true;

            CurrencyPair ccyPairObj = new CurrencyPair(selectedCcyPair);

            if (btnNearDealtCcy.Content.ToString() != ccyPairObj.BaseCurrency)
            {
                BaseCcySelected = false;
            }

            SetDealtCcyColor(BaseCcySelected);

            tradeTicketCtrl.ApplyTheme();
        }

        /// <summary>
        /// Adjust the scrollviewer's scrollbar based on whether the trade view is an OCX or not.
        /// </summary>
        /// <param name="IsAttached"></param>
        public void UpdateOCXLayout(bool IsAttached, bool AnimationRequired)
        {
            // Only an attached view in a vertical OCX layout scrolls, with a 560 by 510 minimum
            // grid; in every other case both scrollbars are disabled and the grid has no minimum
            // size.
            if (IsAttached && AppData.CurrentLayout.OCXLayoutType == OCXLayoutTypes.VERTICAL)
            {
                scrollViewer.VerticalScrollBarVisibility = scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                grid.MinHeight = 560;
                grid.MinWidth = 510;
            }
            else
            {
                scrollViewer.VerticalScrollBarVisibility = scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                grid.MinHeight = 0;
                grid.MinWidth = 0;
            }
        }
        #endregion

        #region Event Handler Implementations

        /// <summary>
        /// Handler to handle Clear Button Click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            // Returns inputs to defaults: first SD org (its selection handler reloads accounts),
            // empty tenors, matched swap, first configured amounts, cleared MiFID fields and the
            // base dealt currency.
            if (sdOrgsDataSource.Count != 0)
            {
                comboSDOrg.SelectedItem = sdOrgsDataSource[0];
            }

            nearDatePicker.SetSelectedDateTenor(string.Empty);
            farDatePicker.SetSelectedDateTenor(string.Empty);

            // Unchecking raises the Unchecked handler when the value changes, which disables the
            // far amount and copies the near amount into it.
            btnMismatchedSwap.IsChecked = false;

            if (comboNearAmount.Items.Count != 0)
            {
                comboNearAmount.SelectedIndex = 0;
            }

            if (comboFarAmount.Items.Count != 0)
            {
                comboFarAmount.SelectedIndex = 0;
            }

            if (AppData.UserPermissionsObj.ShowMifid)
            {
                mifidControl.Clear();
            }

            // Skipped when no pair has been selected, since CurrencyPair is built from the pair
            // text.
            if (!string.IsNullOrEmpty(selectedCcyPair))
            {
                CurrencyPair ccyPair = new CurrencyPair(selectedCcyPair);
                SetDealtCcy(ccyPair.BaseCurrency);
            }
        }

        /// <summary>
        /// Event Handler to process incoming SD Rate Update event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="UpdatedViewIds"></param>
        protected void OnRFSPriceUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
        {
            // The event is shared by all views and carries the ids of views whose books changed; a
            // view whose id is not listed ignores it.
            if (!UpdatedViewIds.ContainsKey(viewId))
            {
                return;
            }

            HandleRFSPriceUpdate();
        }


        /// <summary>
        /// Event Handler to handle Customer Rate Freeze.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFreezeButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting the property also tells the rate control; the Reset button unfreezes, which
            // draws the latest book at once.
            FreezeCustomerRateUpdate = true;
        }

        /// <summary>
        /// Event Handler to handle Customer Rate Reset.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnResetButtonClick(object sender, RoutedEventArgs e)
        {
            FreezeCustomerRateUpdate = false;
        }

        /// <summary>
        /// Event Handler to process Ccy Pair Selection Change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnCcyPairSelectionChanged(object sender, EventArgs e)
        {
            // Ignored while LoadCcyPairs fills the list, so rebuilding the list does not reset the
            // view.
            if (suspendNotifications)
            {
                return;
            }

            // Passing null to SetDealtCcy matches neither currency, so the base currency becomes
            // dealt; HandleCcyPairChange then reloads both amounts with reset and sets the PnL
            // currency labels.
            customerRateCtrl.SelectedCcyPair = selectedCcyPair = comboCcyPair.Text;
            SetDealtCcy(null);
            HandleCcyPairChange();
        }

        /// <summary>
        /// Event Handler to process invalid Ccy Pair Selection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnCcyPairNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // Typed text that is not a listed pair is rejected with a warning alert; Cancel tells
            // the combo to refuse the entry.
            e = new FXIComboBoxValidateEventArgs();

            string errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID");
            string appName = ApplicationInfo.ApplicatiionTitle;
            FXIAlertWindow window = new FXIAlertWindow(appName, errorMessage, AlertImages.WARNING);
            window.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
            e.Cancel = true;
        }

        /// <summary>
        /// Event Handler to handle order amount selection changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnOrderAmountChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Runs only when an item was actually added to the selection, and only for a non-empty
            // text that passes amount validation for the pair.
            if (null == e.AddedItems || e.AddedItems.Count == 0)
            {
                return;
            }

            FXIComboBox comboBox = sender as FXIComboBox;
            string value = comboBox.Text;

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            string error = string.Empty;
            if (!InputValidator.ValidateAmount(ref value, false, selectedCcyPair, out error))
            {
                return;
            }

            // A valid near amount is copied to the far combo unless the swap is mismatched; a far
            // amount change needs no further action.
            if (comboBox == comboNearAmount)
            {
                HandleNearLegOrderAmountChanged();
            }
        }

        void OnOrderAmountComboTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Inserts thousand separators while the user types, once the text is a valid amount
            // and ESPDealingUtils says it should be grouped.
            FXIComboBox comboBox = sender as FXIComboBox;

            string value = comboBox.EditableTextBox.Text;

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            string error = string.Empty;
            if (!InputValidator.ValidateAmount(ref value, false, selectedCcyPair, out error))
            {
                return;
            }

            if (ESPDealingUtils.ShouldAddThousandSeparator(value))
            {
                value = FormatterBase.Instance.AddThousandSeparator(value);
                if (value != comboBox.EditableTextBox.Text)
                {
                    // The handler is detached while writing the formatted text, because setting
                    // Text raises TextChanged again and would re-enter this method.
                    comboBox.TextChanged -= OnOrderAmountComboTextChanged;
                    int cursorIndex = comboBox.EditableTextBox.CaretIndex;
                    // A caret at the end of the old text is moved past the end of the longer
                    // formatted text; a caret anywhere else keeps its old index.
                    cursorIndex = (cursorIndex == comboBox.EditableTextBox.Text.Length) ? (value.Length + 1) : cursorIndex;
                    comboBox.EditableTextBox.Text = value;
                    comboBox.EditableTextBox.CaretIndex = cursorIndex;
                    comboBox.TextChanged += OnOrderAmountComboTextChanged;
                }
            }
        }

        void OnOrderAmountComboLostFocus(object sender, RoutedEventArgs e)
        {
            // On leaving the box, a valid amount is written back in the form ValidateAmount
            // returned through its ref argument, then the near amount is mirrored to the far one
            // where the swap is matched.
            FXIComboBox comboBox = sender as FXIComboBox;

            string value = comboBox.EditableTextBox.Text;

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            string error = string.Empty;
            if (!InputValidator.ValidateAmount(ref value, false, selectedCcyPair, out error))
            {
                return;
            }

            if (value != comboBox.EditableTextBox.Text)
            {
                comboBox.Text = value;
            }

            if (comboBox == comboNearAmount)
            {
                HandleNearLegOrderAmountChanged();
            }
        }

        /// <summary>
        /// Event Handler to handle invalid orderamount/notional amount entries.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnOrderAmountNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // Entries not in the list are accepted if they pass validation with the flag set to
            // true; otherwise the box reverts to the last valid text, keeps focus with all text
            // selected, and the entry is cancelled.
            FXIComboBox comboBox = sender as FXIComboBox;

            string value = comboBox.EditableTextBox.Text;

            e = new FXIComboBoxValidateEventArgs();
            string error = string.Empty;

            if (!InputValidator.ValidateAmount(ref value, true, selectedCcyPair, out error))
            {
                if (null != comboBox.EditableTextBox)
                {
                    Amount amt = new Amount();
                    string lastValidText = comboBox.GetLastValidSelectedText(out amt);
                    comboBox.EditableTextBox.Text = lastValidText;
                    comboBox.EditableTextBox.Focus();
                    comboBox.EditableTextBox.SelectAll();
                }

                e.Cancel = true;
            }
        }
      
        /// <summary>
        /// Event Handler to handle Ccy Button Clicks.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDealtCcyClick(object sender, RoutedEventArgs e)
        {
            // Either dealt button flips both, because ToggleDealtCcy writes the same currency to
            // the near and far buttons.
            ToggleDealtCcy(sender as RadButton);
        }

        /// <summary>
        /// Event handler to handle NTG Button Click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNTGButtonClick(object sender, RoutedEventArgs e)
        {
            this.Focus();

            // No nothing-done is sent while the view is waiting in REQUEST_WINDOW after Get Price.
            if (RFSViewState == RFSViewStates.REQUEST_WINDOW)
            {
                return;
            }

            // Null when no RFS request is stored for this view's id; then nothing is sent and the
            // state stays as it is.
            RFSNothingDoneRequest nothingDoneRequest = GetNothingDoneRequest();

            if (nothingDoneRequest == null)
            {
                return;
            }
            // The decline carries both sides' spreads; the view then waits in PENDING_CANCEL, with
            // Cancel disabled, until the state is set again.
            RFSRequestManager.Instance.CancelRFSPrice(nothingDoneRequest);
            RFSViewState = RFSViewStates.PENDING_CANCEL;
        }

        /// <summary>
        /// Event Handler to handle Cancel Price Request Button Click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelPriceButtonClick(object sender, RoutedEventArgs e)
        {
            this.Focus();
            if (RFSViewState == RFSViewStates.REQUEST_WINDOW)
            {
                return;
            }

            // The host performs the cancel for ViewId; the view enters PENDING_CANCEL even when no
            // handler is attached.
            if (CancelRFSPriceClick != null)
            {
                CancelRFSPriceClick(this, ViewId);
            }

            RFSViewState = RFSViewStates.PENDING_CANCEL;
        }

        /// <summary>
        /// Event Handler for Get Price button click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGetPriceButtonClick(object sender, RoutedEventArgs e)
        {
            // Picker errors from earlier attempts or failed requests are removed before validating
            // again.
            ClearValidationErrors();
            validationResult = ValidateInputParameters();

            // All messages are joined under a summary heading; when the alert closes,
            // OnValidationAlertWindowClosed moves focus to a failing control.
            if (validationResult.Errors.Count > 0)
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine(MessageDisplayUtils.Instance.GetDisplayText("ID_ERROR_SUMMARY"));
                foreach (string errors in validationResult.Errors.Values)
                {
                    error.AppendLine(errors);
                }
                ShowValidationAlert(error.ToString(), OnValidationAlertWindowClosed);
                return;
            }

            // RequestForPrice itself acts only when the view is CLEAR, so repeated clicks during a
            // request do nothing further.
            RequestForPrice();
        }

        /// <summary>
        /// Handler to process validation error alert window close.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnValidationAlertWindowClosed(object sender, WindowClosedEventArgs e)
        {
            // Focus goes to the first non-null control found among the error keys; the loop stops
            // there.
            if (validationResult.Errors != null && validationResult.Errors.Count > 0)
            {
                foreach (Control ctrl in validationResult.Errors.Keys)
                {
                    if (null != ctrl)
                    {
                        ctrl.Focus();
                        break;
                    }
                }
            }
        }

        private void OnMismatchedSwapButtonCheckChanged(object sender, RoutedEventArgs e)
        {
            // Both Checked and Unchecked route here, so the far amount's enabled state always
            // follows the toggle.
            HandleMismatchSwapButtonClick();
        }

        private void OnSDOrgSelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            // Suppressed while LoadSDOrgDropdown fills the list, which loads the accounts itself
            // once the org is chosen.
            if (suspendNotifications)
            {
                return;
            }

            LoadAccountDropdown();
        }

        private void OnSDOrgNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // Unknown org text is always refused; the combo is told to reset its value only when
            // there are orgs to go back to.
            e = new FXIComboBoxValidateEventArgs();
            e.Cancel = true;

            if (sdOrgsDataSource.Count != 0)
            {
                e.ResetValue = true;
            }
        }

        private void OnAccountNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            // Same rule as the org combo: unknown account text is refused, and a reset is asked
            // for only when accounts exist.
            e = new FXIComboBoxValidateEventArgs();
            e.Cancel = true;

            if (comboAccount.Items.Count != 0)
            {
                e.ResetValue = true;
            }
        }

        private void OnNearDatePickerDropDownClosed(object sender, RoutedEventArgs e)
        {
            // Closing the near dropdown expands a tenor shortcut into a near and far pair.
            HandleNearTenorShortcut();
        }

        private void OnNearTenorDatePickerLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Focus moving to a part inside the picker is not a real exit, so nothing runs;
            // otherwise the shortcut is expanded first and the shared tenor validation then checks
            // the result.
            if (nearDatePicker.IsKeyboardFocusWithin)
            {
                return;
            }

            HandleNearTenorShortcut();

            OnTenorDatePickerLostKeyboardFocus(sender, e);
        }

        private void OnTenorDatePickerLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Validates one picker's tenor or value date when focus leaves it; both pickers use
            // it, and nearLeg selects the near or far wording of the messages.
            FXITenorDatePicker datePicker = sender as FXITenorDatePicker;

            if (null == datePicker)
            {
                return;
            }

            if (datePicker.IsKeyboardFocusWithin)
            {
                return;
            }

            bool nearLeg = (datePicker == nearDatePicker) ? true : false;

            string selectedText = datePicker.GetSelectedDateTenor();

            // An empty picker is not checked here.
            if (string.IsNullOrEmpty(selectedText))
            {
                return;
            }

            string extractedTenor = string.Empty;
            DateTime extractedValueDate = DateTime.MinValue;

            // ExtractValueDate splits the text into a tenor or a value date parsed with the
            // picker's format; when a tenor is found that differs from the text, the picker is
            // rewritten with the extracted tenor.
            RFSUtils.ExtractValueDate(selectedText, datePicker.DateFormat, out extractedTenor, out extractedValueDate);

            if (!string.IsNullOrEmpty(extractedTenor) && selectedText != extractedTenor)
            {
                datePicker.SetSelectedDateTenor(extractedTenor);
            }

            string errorMessage = string.Empty;

            // Text giving neither a tenor nor a date is refused, as is a date before today's UTC
            // date; a tenor always passes this check.
            if (extractedTenor == string.Empty && extractedValueDate == DateTime.MinValue)
            {
                errorMessage = MessageDisplayUtils.Instance.GetDisplayText(nearLeg ? "ID_NEAR_LEG_INVALID_TENOR_OR_VALUE_DATE" : "ID_FAR_LEG_INVALID_TENOR_OR_VALUE_DATE");
            }
            else if (extractedValueDate != DateTime.MinValue)
            {
                DateTime inputValueDate = extractedValueDate;
                DateTime currentDate = CommonUtils.GetCurrentDateTimeInUtc().Date;
                if (inputValueDate < currentDate)
                {
                    errorMessage = MessageDisplayUtils.Instance.GetDisplayText(nearLeg ? "ID_NEAR_LEG_VALUE_DATE_EARLIER_THAN_TODAY" : "ID_FAR_LEG_VALUE_DATE_EARLIER_THAN_TODAY");
                }
            }

            // On error the alert is shown, the focus change is marked handled and the picker takes
            // focus back so the entry is dealt with first.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ShowValidationAlert(errorMessage, null);
                e.Handled = true;
                datePicker.Focus();
                return;
            }

            // A valid entry clears the errors on both pickers, not only on the one that lost
            // focus.
            ClearValidationError(nearDatePicker);
            ClearValidationError(farDatePicker);
        }

        void OnNearLegTenorValidationErrorWindowClosed(object sender, WindowClosedEventArgs e)
        {
            nearDatePicker.Focus();
        }

        void OnFarLegTenorValidationErrorWindowClosed(object sender, WindowClosedEventArgs e)
        {
            farDatePicker.Focus();
        }

        void OnDatePickerDropDownOpened(object sender, RoutedEventArgs e)
        {
            FXITenorDatePicker datePicker = sender as FXITenorDatePicker;
            if (datePicker == null)
            {
                return;
            }

            // Dates before the current date in the app time zone cannot be picked from the
            // calendar.
            datePicker.SelectableDateStart = BrameVan.Common.Utils.TimeUtils.GetCurrentAppTimeZoneDateTime();
        }

        void OnTradeTicketClosed(object sender, EventArgs e)
        {
            // Closing the ticket shows the rate control again and returns the view to CLEAR, which
            // resets prices and unlocks the inputs.
            radTransitonCtrl.Content = customerRateCtrl;
            RFSViewState = RFSViewStates.CLEAR;
        }

        void OnSellBuyClicked(object sender, EventArgs e)
        {
            // Sell/buy accepts the OFFER side; it needs an established stream and a sent request,
            // and it is dropped when that side has no usable rate.
            if (RFSViewState != RFSViewStates.ESTABLISHED || currentRFSPriceRequest == null)
            {
                return;
            }

            SDRFSPriceAcceptEventArgs args = GetRFSPriceAcceptEventArgs(RFSTradeSides.OFFER);

            if (args == null)
            {
                return;
            }

            NotifyPriceAcceptance(args);
        }

        void OnBuySellClicked(object sender, EventArgs e)
        {
            // Buy/sell accepts the BID side under the same conditions as OnSellBuyClicked.
            if (RFSViewState != RFSViewStates.ESTABLISHED || currentRFSPriceRequest == null)
            {
                return;
            }

            SDRFSPriceAcceptEventArgs args = GetRFSPriceAcceptEventArgs(RFSTradeSides.BID);

            if (args == null)
            {
                return;
            }

            NotifyPriceAcceptance(args);
        }

        void OnConfirmationAlertWindowClosed(object sender, WindowClosedEventArgs e)
        {
            // Dropping the reference tells the CLEAR handling that there is no open alert left to
            // close.
            negativeSpreadAlertWindow = null;
        }              

        #endregion

        #region Event Routers the way to deal with derived implementation

        /// <summary>
        /// Private Event Router to alert the user if the sales rate spread is less than zero and if the option to alert is enabled
        /// </summary>
        /// <param name="TradeRequestEventArgs"></param>
        private void NotifyPriceAcceptance(SDRFSPriceAcceptEventArgs TradeRequestEventArgs)
        {
            tradeRequestEventArgs = TradeRequestEventArgs;
            //added for alerting when sales rate is worse than customer rate for SD org
            if (TradeRequestEventArgs.IsSalesRateWroseThanCustomerRate && AppData.UserPermissionsObj.AllowSalesDealerPositiveSpreadsOnly)
            {
                // When blocked, the alert is all that happens: RFSPriceAccepted is not raised, and
                // the window is closed if the view returns to CLEAR.
                negativeSpreadAlertWindow = new FXIAlertWindow(ApplicationInfo.ApplicatiionTitle, MessageDisplayUtils.Instance.GetDisplayText("ID_SALES_DEALER_NEGATIVE_SPREADS"), AlertImages.WARNING);
                negativeSpreadAlertWindow.Closed += OnConfirmationAlertWindowClosed;
                negativeSpreadAlertWindow.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
            }
            else
            {
                if (RFSPriceAccepted != null)
                {
                    // The host handles the acceptance; this view changes state only when the host
                    // later calls SetRFSViewState or ProcessTrade.
                    RFSPriceAccepted(this, TradeRequestEventArgs);
                }
            }
        }
      

        #endregion
     
        #region Private Methods
        
        /// <summary>
        /// Get Nothing Done request for a swap.
        /// </summary>
        /// <returns></returns>
        private RFSNothingDoneRequest GetNothingDoneRequest()
        {
            // Builds the decline from the reference id of the RFS request stored for this view
            // plus the spreads each side would carry if it were accepted now.
            RFSNothingDoneRequest nothingDoneRequest = new RFSNothingDoneRequest();

            RFSRequest rfsRequest = RFSRequestDetails.GetRFSRequestByViewId(ViewId);

            if (rfsRequest == null)
            {
                return null;
            }

            nothingDoneRequest.ReferenceId = rfsRequest.ReferenceId;

            // A side whose args are null, because it has no quote, no far-leg quote or a zero
            // customer rate, leaves its spread and quote fields at their defaults.
            SDRFSPriceAcceptEventArgs EventArgs = GetRFSPriceAcceptEventArgs(RFSTradeSides.BID);
            if (EventArgs != null)
            {
                nothingDoneRequest.BidSpotSpread = EventArgs.SpotSpread;
                nothingDoneRequest.BidForwardSpread = EventArgs.ForwardSpread;
                nothingDoneRequest.BidFarLegForwardSpread = EventArgs.FarLegForwardSpread;
                if (!string.IsNullOrEmpty(EventArgs.QuoteId))
                    nothingDoneRequest.BidQuoteId = EventArgs.QuoteId;
            }

            EventArgs = GetRFSPriceAcceptEventArgs(RFSTradeSides.OFFER);
            if (EventArgs != null)
            {
                nothingDoneRequest.OfferSpotSpread = EventArgs.SpotSpread;
                nothingDoneRequest.OfferForwardSpread = EventArgs.ForwardSpread;
                nothingDoneRequest.OfferFarLegForwardSpread = EventArgs.FarLegForwardSpread;
                if (!string.IsNullOrEmpty(EventArgs.QuoteId))
                    nothingDoneRequest.OfferQuoteId = EventArgs.QuoteId;
            }

            return nothingDoneRequest;
        }

        /// <summary>
        /// Used to get the request for price acceptance event.
        /// </summary>
        /// <param name="TradeSide"></param>
        /// <returns></returns>
        private SDRFSPriceAcceptEventArgs GetRFSPriceAcceptEventArgs(RFSTradeSides TradeSide)
        {
            // Turns the customer's rates for one side into spreads against the dealer's source
            // rates; returns null when there is no quote, no far-leg quote or the customer spot
            // rate is zero.
            SDRFSPriceAcceptEventArgs EventArgs = new SDRFSPriceAcceptEventArgs();
            EventArgs.FXIView = FXIViews.SWAP;

            // Customer controls are chosen by side, and the source rate from the opposite-named
            // field: BID pairs with offerDataSrcRate and OFFER with bidDataSrcRate, matching how
            // UpdateUI draws them.
            FXSDPriceEntryControl priceEntry = (TradeSide == RFSTradeSides.BID) ? customerRateCtrl.peBidSpotRate : customerRateCtrl.peOfferSpotRate;
            FXNumbericUpDownControl numericUpDown = (TradeSide == RFSTradeSides.BID) ? customerRateCtrl.upDownBidSwapPoints : customerRateCtrl.upDownOfferSwapPoints;

            DataSrcRate dataSourceRate = (TradeSide == RFSTradeSides.BID) ? offerDataSrcRate : bidDataSrcRate;

            decimal rate = priceEntry.GetPrice();

            if (dataSourceRate == null || dataSourceRate.FXQuoteObj == null || rate == 0 || dataSourceRate.FXQuoteObj.FarLegQuote == null)
            {
                return null;
            }

            decimal nearTenorSpread = 0;
            decimal adjustedFarTenorSpread = 0;

            // Get Actual Spot Rate.
            decimal sprate = dataSourceRate.FXQuoteObj.SpotRate;

            // Get Actual Swap Points.
            decimal swappoints = BrameVan.Portable.Finance.Utils.GetAbsolutePips((decimal)numericUpDown.Value.Value, currentRFSPriceRequest.CcyPair);

            // Get Swap Point of our side.
            decimal tenorSpread = dataSourceRate.SwapPoints;

            // Compute the Spot, Forward Spreads of Customers.
            if (TradeSide == RFSTradeSides.BID)
            {
                // Worked example: BID with source spot 1.2500 and customer 1.2490 gives 0.0010,
                // and OFFER with source 1.2500 and customer 1.2510 also gives 0.0010; the far
                // spread compares the source swap points with the customer's points made absolute
                // by GetAbsolutePips.
                nearTenorSpread = sprate - rate;
                adjustedFarTenorSpread = tenorSpread - swappoints;
            }
            else
            {
                nearTenorSpread = rate - sprate;
                adjustedFarTenorSpread = swappoints - tenorSpread;
            }

            // Only a negative far-leg spread sets the worse-rate flag that NotifyPriceAcceptance
            // may block on; a negative spot spread does not.
            if (adjustedFarTenorSpread < 0)
            {
                EventArgs.IsSalesRateWroseThanCustomerRate = true;
            }

            // Record as Forward Spread.
            if (currentRFSPriceRequest.Tenor == "SPOT" || (currentRFSPriceRequest.Tenor != "SPOT" && currentRFSPriceRequest.FarTenor != "SPOT"))
            {
                // The far spread is recorded as FarLegForwardSpread when the near leg is SPOT or
                // neither leg is SPOT, so a 1M near and 3M far pair uses it; only a forward near
                // leg with a SPOT far leg records it as ForwardSpread.
                EventArgs.FarLegForwardSpread = adjustedFarTenorSpread;
            }
            else if (currentRFSPriceRequest.FarTenor == "SPOT")
            {
                EventArgs.ForwardSpread = adjustedFarTenorSpread;
            }
            // The spot spread is recorded whatever the tenors are.
            EventArgs.SpotSpread = nearTenorSpread;

            EventArgs.QuoteId = dataSourceRate.FXQuoteObj.QuoteReferenceId;
            EventArgs.Provider = dataSourceRate.FXQuoteObj.Provider;
            EventArgs.TradeSide = TradeSide;

            // MiFID flags are copied only when the permission is on and the MiFID box is ticked.
            if (AppData.UserPermissionsObj.ShowMifid)
            {
                if (mifidControl.cbMiFID.IsChecked == true)
                {
                    EventArgs.NPFT = mifidControl.btnNPFT.IsChecked;
                    EventArgs.SFT = mifidControl.btnSecFinance.IsChecked;
                }
            }

            return EventArgs;
        }

        #region Sales Dealer
        /// <summary>
        /// This is to avoid manual resize of the columns stretched when Settlement Button is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSalesOfferRateTextBlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the offer swap-points column exactly as wide as the sales offer spot rate text
            // whenever that text resizes.
            txtBlockOfferSwapPoints.Width = txtBlockSalesSpotOfferRate.ActualWidth;
        }

        /// <summary>
        /// Event Handler to handle customer final offer swap point changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCustFinalOfferSwapPointsChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            bool IsBid = false;

            // Fires for every value change; only a user edit, overridden and focused, counts, and
            // it turns the customer-rate freeze on if it is off.
            if (customerRateCtrl.upDownFinalOfferSwapPoints.PriceOverriden && customerRateCtrl.upDownFinalOfferSwapPoints.IsFocusedEx)
            {
                IsBid = true;

                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }
            }

            // If Customer Rate Update is not frozen, just exit.
            if (!freezeCustomerRateUpdate)
            {
                // Without a freeze nothing is synced; while frozen, changes not made by the user
                // stop at the IsBid test.
                return;
            }

            if (IsBid)
            {
                // The user's final offer points are copied into the offer points control, whose
                // own handler copies back only if it also reports PriceOverriden and IsFocusedEx;
                // then the offer PnL and the points spread are recomputed.
                customerRateCtrl.upDownOfferSwapPoints.Value = customerRateCtrl.upDownFinalOfferSwapPoints.Value;
                UpdatePnL(false);
                customerRateCtrl.UpdateSwapPointsSpread(IsBid);
            }
        }

        /// <summary>
        /// Event Handler to handle customer final bid swap point changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCustFinalBidSwapPointsChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            bool IsBid = false;

            // Same pattern as the final offer handler, for the final bid points: a user edit
            // freezes rates and is copied into the bid points control.
            if (customerRateCtrl.upDownFinalBidSwapPoints.PriceOverriden && customerRateCtrl.upDownFinalBidSwapPoints.IsFocusedEx)
            {
                IsBid = true;

                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }
            }

            // If Customer Rate Update is not frozen, just exit.
            if (!freezeCustomerRateUpdate)
            {
                return;
            }

            if (IsBid)
            {
                // The bid points then match the final bid points, and the bid PnL and the points
                // spread are recomputed.
                customerRateCtrl.upDownBidSwapPoints.Value = customerRateCtrl.upDownFinalBidSwapPoints.Value;
                UpdatePnL(true);
                customerRateCtrl.UpdateSwapPointsSpread(IsBid);
            }
        }

        /// <summary>
        /// Event Handler to handle customer offer swap point changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCustOfferSwapPointsChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            bool IsBid = false;

            // Same pattern for the offer points: a user edit freezes rates and is copied into the
            // final offer points.
            if (customerRateCtrl.upDownOfferSwapPoints.PriceOverriden && customerRateCtrl.upDownOfferSwapPoints.IsFocusedEx)
            {
                IsBid = true;

                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }
            }

            // If Customer Rate Update is not frozen, just exit.
            if (!freezeCustomerRateUpdate)
            {
                return;
            }

            if (IsBid)
            {
                customerRateCtrl.upDownFinalOfferSwapPoints.Value = customerRateCtrl.upDownOfferSwapPoints.Value;
                UpdatePnL(false);
                customerRateCtrl.UpdateSwapPointsSpread(IsBid);
            }
        }

        /// <summary>
        /// Event Handler to handle customer bid swap point changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCustBidSwapPointsChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            bool IsBid = false;

            // Same pattern for the bid points: a user edit freezes rates and is copied into the
            // final bid points.
            if (customerRateCtrl.upDownBidSwapPoints.PriceOverriden && customerRateCtrl.upDownBidSwapPoints.IsFocusedEx)
            {
                IsBid = true;

                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }
            }

            // If Customer Rate Update is not frozen, just exit.
            if (!freezeCustomerRateUpdate)
            {
                return;
            }

            if (IsBid)
            {
                customerRateCtrl.upDownFinalBidSwapPoints.Value = customerRateCtrl.upDownBidSwapPoints.Value;
                UpdatePnL(true);
                customerRateCtrl.UpdateSwapPointsSpread(IsBid);
            }
        }

        private void OnCustOfferSpotRateChanged(object sender, EventArgs e)
        {
            // A user edit of the offer spot rate only freezes customer rates; nothing is copied
            // and PnL is not recomputed here.
            if (customerRateCtrl.peOfferSpotRate.PriceOverriden && customerRateCtrl.peOfferSpotRate.IsFocusedEx)
            {
                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }
            }
        }

        private void OnCustBidSpotRateChanged(object sender, EventArgs e)
        {
            // A user edit of the bid spot rate only freezes customer rates, like the offer spot
            // handler.
            if (customerRateCtrl.peBidSpotRate.PriceOverriden && customerRateCtrl.peBidSpotRate.IsFocusedEx)
            {
                if (!freezeCustomerRateUpdate)
                {
                    FreezeCustomerRateUpdate = true;
                }
            }
        }

        /// <summary>
        /// Event Handler when skew and spread is updated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSkewSpreadUpdated(object sender, EventArgs e)
        {
            // Skew or spread changes can move both sides, so both PnL values are recomputed.
            UpdatePnL();
        }

        /// <summary>
        /// Used to handle lost focus of SD Swap Trade View
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSDSwapTradeViewLostFocus(object sender, RoutedEventArgs e)
        {
            borderSD.BorderBrush = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
        }

        /// <summary>
        /// Used to handle got focus of SD Swap Trade View
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSDSwapTradeViewGotFocus(object sender, RoutedEventArgs e)
        {
            // Highlights the border while focus is inside the view; OnSDSwapTradeViewLostFocus
            // puts the normal brush back.
            borderSD.BorderBrush = Application.Current.Resources["pgHeaderHighlightBackground"] as SolidColorBrush;
        }

        private void OnAdditionalNotesClicked(object sender, RoutedEventArgs e)
        {
            // Opens a fully closed panel and closes one whose width and height are both non-zero;
            // a panel with one size zero and the other not ignores the click. Opening ends by
            // locking the trading area, closing ends by unlocking it.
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
            // Layout depends on actual sizes, so it is redone whenever the first row resizes.
            ArrangeControls();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs once after load, when actual sizes are first known.
            ArrangeControls();
        }
        #endregion
        #endregion

        #region Utility Methods

        /// <summary>
        /// Used to process an RFS price update.
        /// </summary>
        private void HandleRFSPriceUpdate()
        {
            // The latest book for this view is read from the shared RFS holder, since the event
            // carries only view ids.
            MarketDataBook MarketDataBookObj = DataSrcHolder.GetRFSInstance().GetMarketDataBookByViewId(viewId);

            if (MarketDataBookObj == null)
            {
                return;
            }

            // If Client Side Trading Flag is true, we already have taken the price.
            if (RFSViewState == RFSViewStates.DEAL_PENDING)
            {
                // DEAL_PENDING keeps the displayed rates fixed while the deal is processed.
                return;
            }

            // The update is always queued to the dispatcher, even from the UI thread, so UpdateUI
            // runs later with the book read here.
            this.Dispatcher.BeginInvoke(uiUpdater, MarketDataBookObj);
        }

        private void SubscribeToDataEvents()
        {
            try
            {
                // Removing before adding keeps exactly one subscription if InitializePostLogin
                // runs more than once.
                RFSMarketDataBookCollection.RFSPriceUpdateAvailable -= OnRFSPriceUpdateAvailable;
            }
            catch (Exception)
            {
            }
            finally
            {
                RFSMarketDataBookCollection.RFSPriceUpdateAvailable += OnRFSPriceUpdateAvailable;
            }
        }

        /// <summary>
        /// Initializes the data members.
        /// </summary>
        private void Initialize()
        {
            // The org combo binds to sdOrgsDataSource, which LoadSDOrgDropdown later fills in
            // place; each item shows its Content.
            comboSDOrg.ItemsSource = sdOrgsDataSource;
            comboSDOrg.DisplayMemberPath = "Content";

            //Store the back/fore colors
            dealtCcyBaseBackColor = btnNearDealtCcy.Background;
            // Base dealt colours are taken from the button's own initial brushes, before any theme
            // is applied.
            dealtCcyBaseForeColor = btnNearDealtCcy.Foreground;

            // If either term brush is missing from the resources, the finally block supplies a
            // fixed fallback brush; an exception from the lookup would still propagate after that.
            try
            {
                //Term ccy back/fore colors
                dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
                dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;
            }
            finally
            {

                // Assigning default values
                if (dealtCcyTermBackColor == null)
                {
                    dealtCcyTermBackColor = new SolidColorBrush(Color.FromArgb((byte)255, (byte)251, (byte)225, (byte)137));
                }

                if (dealtCcyTermForeColor == null)
                {
                    dealtCcyTermForeColor = new SolidColorBrush(Color.FromArgb((byte)255, (byte)0, (byte)0, (byte)0));
                }
            }
          
            //Register Control Events
            comboCcyPair.SelectedIndexChanged += OnCcyPairSelectionChanged;
            comboCcyPair.ItemNotFoundInList += OnCcyPairNotFoundInList;

            // Both amount combos share the same handlers; each handler tells near from far by
            // comparing the sender with comboNearAmount.
            comboNearAmount.SelectionChanged += OnOrderAmountChanged;
            comboNearAmount.TextChanged += new System.Windows.Controls.TextChangedEventHandler(OnOrderAmountComboTextChanged);
            comboNearAmount.ItemNotFoundInList += OnOrderAmountNotFoundInList;
            comboNearAmount.LostFocus += OnOrderAmountComboLostFocus;

            comboFarAmount.SelectionChanged += OnOrderAmountChanged;
            comboFarAmount.TextChanged += new System.Windows.Controls.TextChangedEventHandler(OnOrderAmountComboTextChanged);
            comboFarAmount.ItemNotFoundInList += OnOrderAmountNotFoundInList;
			comboFarAmount.LostFocus += OnOrderAmountComboLostFocus;

            btnNearDealtCcy.Click += OnDealtCcyClick;
            btnFarDealtCcy.Click += OnDealtCcyClick;

            // Only the near picker expands tenor shortcuts; the far picker goes straight to the
            // shared tenor validation.
            nearDatePicker.DropDownClosed += OnNearDatePickerDropDownClosed;
            nearDatePicker.LostKeyboardFocus += OnNearTenorDatePickerLostKeyboardFocus;
            farDatePicker.LostKeyboardFocus += OnTenorDatePickerLostKeyboardFocus;

            nearDatePicker.DropDownOpened += OnDatePickerDropDownOpened;
            farDatePicker.DropDownOpened += OnDatePickerDropDownOpened;

            btnGetPrice.Click += OnGetPriceButtonClick;
            btnCancelPrice.Click += OnCancelPriceButtonClick;

            btnClear.Click += OnClearButtonClick;            

            btnMismatchedSwap.Checked += OnMismatchedSwapButtonCheckChanged;
            btnMismatchedSwap.Unchecked += OnMismatchedSwapButtonCheckChanged;

            // Stored once so HandleRFSPriceUpdate can queue UpdateUI through
            // Dispatcher.BeginInvoke.
            uiUpdater = UpdateUI;

            // Sets up validation binding on the pickers' Tag property, which the UIHelpers error
            // calls rely on.
            UIHelpers.SetValidationBinding(nearDatePicker, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(farDatePicker, FrameworkElement.TagProperty);
            
            comboSDOrg.SelectionChanged += OnSDOrgSelectedIndexChanged;
            comboAccount.ItemNotFoundInList += OnAccountNotFoundInList;

            // Rate control buttons and editors report back here: freeze and reset, nothing done,
            // buy/sell, and every customer rate or points edit.
            customerRateCtrl.btnFreeze.Click += OnFreezeButtonClick;
            customerRateCtrl.btnReset.Click += OnResetButtonClick;
            customerRateCtrl.btnNtgDone.Click += OnNTGButtonClick;
            customerRateCtrl.BuySellClick += OnBuySellClicked;
            customerRateCtrl.SellBuyClick += OnSellBuyClicked;
            customerRateCtrl.peBidSpotRate.PriceChanged += OnCustBidSpotRateChanged;
            customerRateCtrl.peOfferSpotRate.PriceChanged += OnCustOfferSpotRateChanged;

            customerRateCtrl.upDownBidSwapPoints.ValueChanged += OnCustBidSwapPointsChanged;
            customerRateCtrl.upDownOfferSwapPoints.ValueChanged += OnCustOfferSwapPointsChanged;

            customerRateCtrl.upDownFinalBidSwapPoints.ValueChanged += OnCustFinalBidSwapPointsChanged;
            customerRateCtrl.upDownFinalOfferSwapPoints.ValueChanged += OnCustFinalOfferSwapPointsChanged;
            customerRateCtrl.SkewSpreadUpdated += OnSkewSpreadUpdated;
            txtBlockSalesSpotOfferRate.SizeChanged += OnSalesOfferRateTextBlockSizeChanged;

            tradeTicketCtrl.CloseClick += OnTradeTicketClosed;
            // The rate control is the first content; the ticket replaces it once a trade
            // completes.
            radTransitonCtrl.Content = customerRateCtrl;

            processTradeAction = ProcessTrade;

            this.GotFocus += OnSDSwapTradeViewGotFocus;
            this.LostFocus += OnSDSwapTradeViewLostFocus;

            btnNotes.Click += OnAdditionalNotesClicked;

            InitializeAdditionalNotesCtrlAnimation();

            gridFirstRow.SizeChanged += OnFirstRowSizeChanged;
            this.Loaded += OnLoaded;
        }

        private void InitializeAdditionalNotesCtrlAnimation()
        {
            // Two storyboards animate the notes container's Width and Height together for
            // PANEL_TOGGLE_DELAY ms: from 0 to 300 by 200 to show, and back to 0 to hide.
            storyBoardToShowAdditionalNotesCtrl = new Storyboard();

            var widthAnimation = new DoubleAnimation();
            widthAnimation.From = 0;
            widthAnimation.To = ORDER_NOTES_PANEL_WIDTH;
            widthAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, PANEL_TOGGLE_DELAY));

            var heightAnimation = new DoubleAnimation();
            heightAnimation.From = 0;
            heightAnimation.To = ORDER_NOTES_PANEL_HEIGHT;
            heightAnimation.Duration = widthAnimation.Duration;


            storyBoardToShowAdditionalNotesCtrl.Children.Add(widthAnimation);
            Storyboard.SetTargetName(widthAnimation, this.notesControlContainer.Name);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(Control.WidthProperty));

            storyBoardToShowAdditionalNotesCtrl.Children.Add(heightAnimation);
            Storyboard.SetTargetName(heightAnimation, this.notesControlContainer.Name);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(Control.HeightProperty));
            // The trading lock appears only after the show animation finishes.
            storyBoardToShowAdditionalNotesCtrl.Completed += (object obj, EventArgs args) => { DisableTrading(); };

            storyBoardToHideAdditionalNotesCtrl = new Storyboard();
            var widthAnimationForHiding = new DoubleAnimation();
            widthAnimationForHiding.From = ORDER_NOTES_PANEL_WIDTH;
            widthAnimationForHiding.To = 0;
            widthAnimationForHiding.Duration = new Duration(new TimeSpan(0, 0, 0, 0, PANEL_TOGGLE_DELAY));

            var heightAnimationForHiding = new DoubleAnimation();
            heightAnimationForHiding.From = ORDER_NOTES_PANEL_HEIGHT;
            heightAnimationForHiding.To = 0;
            heightAnimationForHiding.Duration = widthAnimation.Duration;


            storyBoardToHideAdditionalNotesCtrl.Children.Add(widthAnimationForHiding);
            Storyboard.SetTargetName(widthAnimationForHiding, this.notesControlContainer.Name);
            Storyboard.SetTargetProperty(widthAnimationForHiding, new PropertyPath(Control.WidthProperty));

            storyBoardToHideAdditionalNotesCtrl.Children.Add(heightAnimationForHiding);
            Storyboard.SetTargetName(heightAnimationForHiding, this.notesControlContainer.Name);
            Storyboard.SetTargetProperty(heightAnimationForHiding, new PropertyPath(Control.HeightProperty));

            // The lock is removed only after the hide animation finishes, so trading stays blocked
            // while the panel is shrinking.
            storyBoardToHideAdditionalNotesCtrl.Completed += (object obj, EventArgs args) => { EnableTrading(); };
        }

        private void DisableTrading()
        {
            // Shows the lock grid over the trading controls while the notes panel is open.
            rfsLockGrid.Visibility = Visibility.Visible;
        }

        private void EnableTrading()
        {
            // Hides the lock grid again once the notes panel has closed.
            rfsLockGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Used to compute the PnL based on the current values in the input controls.
        /// </summary>
        private void UpdatePnL()
        {
            // Bid first, then offer; each call updates its own PnL text.
            UpdatePnL(true);
            UpdatePnL(false);
        }

        /// <summary>
        /// Used to compute the P&L values of the selected trade currency.
        /// </summary>
        /// <param name="IsBid"></param>
        private void UpdatePnL(bool IsBid)
        {
            // A sent request is needed for the dealt amount and currency; before the first request
            // nothing is shown.
            if (currentRFSPriceRequest == null)
            {
                return;
            }

            decimal ourSwapPoints = 0;

            TextBlock sales_spread = IsBid ? txtBlockBidSwapPoints : txtBlockOfferSwapPoints;

            // Dealer points come from the Tag that UpdateSalesRateUI stores on the sales text
            // block; ClearPrice resets it to 0 and an unset Tag counts as 0.
            if (null != sales_spread.Tag)
            {
                ourSwapPoints = (decimal)sales_spread.Tag;
            }
            
            FXNumbericUpDownControl upDown_ctrl = IsBid ? customerRateCtrl.upDownFinalBidSwapPoints : customerRateCtrl.upDownFinalOfferSwapPoints;            
            decimal final_customer_swap_points = (decimal)upDown_ctrl.Value.GetValueOrDefault();            

            TextBlock pnl_ctrl = IsBid ? customerRateCtrl.txtBlockBidPnL : customerRateCtrl.txtBlockOfferPnL;

            FXSDPriceEntryControl spot_ctrl = IsBid ? customerRateCtrl.peBidSpotRate : customerRateCtrl.peOfferSpotRate;
            decimal spot_rate = spot_ctrl.GetPrice();

            decimal spread = 0;

            // The spread is dealer minus customer points on the bid side and customer minus dealer
            // on the offer side, then made absolute by GetAbsolutePips for the pair.
            if (IsBid)
            {
                spread = ourSwapPoints - final_customer_swap_points;
            }
            else
            {
                spread = final_customer_swap_points - ourSwapPoints;
            }
            spread = BrameVan.Portable.Finance.Utils.GetAbsolutePips(spread, selectedCcyPair);
            decimal notional = currentRFSPriceRequest.DealtAmount;

            //Calculate notionalamount from USD to ccyPair base ccy by dividing with spotrate
            if (spot_rate != 0 && selectedCcyPairObj != null && currentRFSPriceRequest.DealtCcy == selectedCcyPairObj.VariableCurrency)
            {
                // A dealt amount in the variable currency is turned into base units by dividing by
                // the customer spot rate: 1,000,000 at 1.25 gives 800,000. A zero spot rate skips
                // the division.
                notional = notional / spot_rate;
            }

            // PnL is spread times notional, shown with two decimals, in the currency that
            // HandleCcyPairChange writes into the PnL labels.
            decimal pnl = spread * notional;
            pnl_ctrl.Text = FormatterBase.Instance.GetFormattedValue(pnl, 2);
        }

        /// <summary>
        /// Used to handle Freeze Button State Change.
        /// </summary>
        private void HandleFreezeStateChange()
        {
            // On unfreeze the latest book is fetched at once so customer rates catch up; freezing
            // needs no action here.
            if (!freezeCustomerRateUpdate)
            {
                HandleRFSPriceUpdate();
            }
        }

        /// <summary>
        /// Used to handle RFS Request Failure.
        /// </summary>
        /// <param name="ErrorCode"></param>
        private void HandleRFSRequestFailed(string ErrorCode)
        {
            // Only near- or far-tenor errors are shown, on the matching picker; other error types,
            // and errors without a message, leave the view unmarked.
            RFSErrorDetails errorDetails = RFSUtils.GetErrorMessage(ErrorCode);

            if (string.IsNullOrEmpty(errorDetails.ErrorMessage))
            {
                return;
            }

            if (errorDetails.ErrorType == RFSErrorTypes.NearLegTenor)
            {
                UIHelpers.SetValidationError(errorDetails.ErrorMessage, nearDatePicker);
            }
            else if (errorDetails.ErrorType == RFSErrorTypes.FarLegTenor)
            {
                UIHelpers.SetValidationError(errorDetails.ErrorMessage, farDatePicker);
            }
        }

        /// <summary>
        /// Used to populate the Sales Dealer organization and account dropdowns.
        /// </summary>
        /// <param name="SelectedOrg"></param>
        /// <param name="SelectedAccount"></param>
        private void LoadSDOrgDropdown(string SelectedOrg, string SelectedAccount)
        {
            try
            {
                // Notifications are suspended so OnSDOrgSelectedIndexChanged does not reload
                // accounts while orgs are filled; the finally clears the flag again, also on the
                // early return.
                suspendNotifications = true;

                Dictionary<string, string> userOrganisationsDetails = userOptions.ICCOptionsObj.CustomerOrganizationsObj.GetOrganizationsList(ClientTradingMode.ONBEHALF);

                // With no orgs the existing list and selection are left as they were.
                if (userOrganisationsDetails == null || userOrganisationsDetails.Count == 0)
                {
                    //We cannot have no organizations or legal entities to trade.
                    return;
                }

                sdOrgsDataSource.Clear();

                List<RadComboBoxItemEx> sdOrgs = new List<RadComboBoxItemEx>();
                foreach (var item in userOrganisationsDetails)
                {
                    sdOrgs.Add(new RadComboBoxItemEx() { Content = item.Value, Id = item.Key });
                }
                // Orgs are sorted by display name; Id keeps the key used for saving and for price
                // requests.
                sdOrgs = sdOrgs.OrderBy(s => s.Content).ToList<RadComboBoxItemEx>();


                foreach (RadComboBoxItemEx org in sdOrgs)
                {
                    sdOrgsDataSource.Add(org);
                }

                RadComboBoxItemEx selItem = null;

                if (!string.IsNullOrEmpty(SelectedOrg))
                {
                    // The saved org is matched by id; an empty or unknown id falls back to the
                    // first org and clears the saved account.
                    selItem = sdOrgsDataSource.FirstOrDefault(t => t.Id == SelectedOrg);
                }

                if (selItem == null)
                {
                    selItem = sdOrgsDataSource[0];
                    SelectedAccount = string.Empty;
                }

                comboSDOrg.SelectedItem = selItem;
                // Called directly because the selection handler is suspended here.
                LoadAccountDropdown();

                // The saved account is used only if it is in the reloaded list; otherwise the
                // first entry is selected.
                if (!string.IsNullOrEmpty(SelectedAccount) && comboAccount.Items.Contains(SelectedAccount))
                {
                    comboAccount.SelectedItem = SelectedAccount;
                }
                else
                {
                    comboAccount.SelectedIndex = 0;
                }
            }
            finally
            {
                suspendNotifications = false;
            }
        }

        /// <summary>
        /// Used to get the selected value from the combo box.
        /// </summary>
        /// <returns></returns>
        private string GetSelectedSDOrgCombo()
        {
            // Returns the org id, or an empty string when nothing is selected or the selection is
            // not a RadComboBoxItemEx.
            if (comboSDOrg.SelectedItem != null)
            {
                RadComboBoxItemEx item = comboSDOrg.SelectedItem as RadComboBoxItemEx;
                if (item != null)
                {
                    return item.Id;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Used to populate the dropdown.
        /// </summary>
        private void LoadAccountDropdown()
        {
            // Accounts are the legal entities of the selected org, sorted, with the first one
            // selected; with no org selected the account list is left untouched.
            string selectedOrg = GetSelectedSDOrgCombo();

            // Load Legal Entities List.
            if (!string.IsNullOrEmpty(selectedOrg))
            {
                List<string> legalEntitiesList = userOptions.ICCOptionsObj.CustomerOrganizationsObj.GetLeList(selectedOrg, ClientTradingMode.ONBEHALF);

                if (null != legalEntitiesList)
                {
                    legalEntitiesList.Sort();                    
                }

                OptionsHelper.LoadDropDownList(comboAccount, legalEntitiesList);
                comboAccount.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Used to populate the ccy pair control.
        /// </summary>
        private void LoadCcyPairs()
        {
            try
            {
                // Without options nothing is loaded; otherwise the list is rebuilt from the
                // configured pairs with selection notifications suspended.
                if (userOptions != null)
                {
                    suspendNotifications = true;

                    if (comboCcyPair.Items != null && comboCcyPair.Items.Count > 0)
                    {
                        comboCcyPair.Items.Clear();
                    }

                    List<string> ccyPairsList = userOptions.FXIOptionsObj.GetCcyPairList();

                    foreach (object ccyPair in ccyPairsList)
                    {
                        comboCcyPair.Items.Add(ccyPair);
                    }
                }
            }
            finally
            {
                suspendNotifications = false;
            }

        }

        /// <summary>
        /// Used to load layout data during layout restore.
        /// </summary>
        /// <param name="SelectedCcyPairText"></param>
        /// <param name="DealtCcyText"></param>
        /// <param name="DealtAmount"></param>
        /// <param name="FarDealtAmount"></param>
        private void LoadData(string SelectedCcyPairText, string DealtCcyText, string DealtAmount, string FarDealtAmount)
        {
            // The list is rebuilt, then the restored pair is selected together with its dealt
            // currency if it is still listed.
            comboCcyPair.Items.Clear();
            LoadCcyPairs();

            if (comboCcyPair.Items.Contains(SelectedCcyPairText))
            {
                selectedCcyPair = SelectedCcyPairText;
                comboCcyPair.SelectedItem = selectedCcyPair;
                SetDealtCcy(DealtCcyText);
            }
            else
            {
                // Otherwise the first pair is taken with its base currency, and both stored
                // amounts are dropped so the first configured amounts are used.
                comboCcyPair.SelectedIndex = 0;
                selectedCcyPair = comboCcyPair.Text;
                CurrencyPair ccypair = new CurrencyPair(selectedCcyPair);
                SetDealtCcy(ccypair.BaseCurrency);
                DealtAmount = string.Empty;
                FarDealtAmount = string.Empty;
            }

            if (comboCcyPair.Items != null && comboCcyPair.Items.Count != 0)
            {
                // When the chosen pair is the first item, the pair-change path runs explicitly,
                // which also sets the dealt currency to base and resets both amounts; the restored
                // amounts are applied afterwards.
                if (selectedCcyPair == comboCcyPair.Items[0].ToString())
                {
                    OnCcyPairSelectionChanged(comboCcyPair, new EventArgs());
                }
            }

            // Pickers get the swap near and far tenor lists and the user's date format.
            nearDatePicker.LoadTenors(RFSUtils.GetSwapNearTenors());
            nearDatePicker.DateFormat = userOptions.ICCOptionsObj.DateFormat;

            farDatePicker.LoadTenors(RFSUtils.GetSwapFarTenors());
            farDatePicker.DateFormat = userOptions.ICCOptionsObj.DateFormat;

            // Amounts are applied after the pair is settled, so the combos hold that pair's
            // configured amounts.
            LoadOrderAmountCombo(comboNearAmount, DealtAmount);
            LoadOrderAmountCombo(comboFarAmount, FarDealtAmount);

            customerRateCtrl.UpdateMaxNotionalAmount();

            comboNearAmount.IsTextSearchEnabled = !userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
            comboFarAmount.IsTextSearchEnabled = !userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
        }

        /// <summary>
        /// Used to request for price.
        /// </summary>
        private void RequestForPrice()
        {
            // If user hits get price button in any other state, do nothing.
            if (rfsViewState != RFSViewStates.CLEAR)
            {
                return;
            }

            // The rate control's price entry quote convention is updated before the request goes
            // out.
            customerRateCtrl.UpdatePriceEntryControlQuoteConvention();

            // The request is built, and stored for PnL and acceptance, only when the host listens;
            // the state still moves to REQUEST_WINDOW, locking inputs and showing Cancel.
            if (RFSPriceRequested != null)
            {
                customerRateCtrl.RFSPriceRequestObj = currentRFSPriceRequest = GetRFSPriceRequest();
                RFSPriceRequested(this, new RFSPriceRequestEventArgs() { RFSPriceRequestObj = currentRFSPriceRequest });
            }

            RFSViewState = RFSViewStates.REQUEST_WINDOW;
        }

        /// <summary>
        /// Used to get RFS price request.
        /// </summary>
        /// <returns></returns>
        private RFSPriceRequest GetRFSPriceRequest()
        {
            // The near amount is read from the editable text and the far amount from the combo's
            // Text; both are sent as absolute decimal amounts.
            Amount orderAmount = new Amount(comboNearAmount.EditableTextBox.Text, false);
            Amount notionalAmount = new Amount(comboFarAmount.Text, false);

            RFSPriceRequest priceRequest = new RFSPriceRequest();
            // The parsed pair is also cached for UpdatePnL.
            selectedCcyPairObj = new CurrencyPair(selectedCcyPair);

            priceRequest.CcyPair = selectedCcyPair;
            priceRequest.FarDealtAmount = notionalAmount.AbsoluteDecimalAmount;
            priceRequest.DealtAmount = orderAmount.AbsoluteDecimalAmount;
            priceRequest.DealtCcy = btnNearDealtCcy.Content as string;
            priceRequest.Expiry = userOptions.ICCOptionsObj.RFSExpiryTime;
            priceRequest.FullBookRequired = true;
            priceRequest.PriceType = TradeTypes.SWAP;
            priceRequest.TradeSide = RFSTradeSides.BID_OFFER;

            // Each leg is sent as a tenor or, when the text is not a valid tenor, as a value date
            // parsed with that picker's format; only the far tenor is trimmed and upper-cased.
            string nearDatePickerTenor = nearDatePicker.GetSelectedDateTenor();
            if (RFSUtils.IsValidTenor(nearDatePickerTenor))
            {
                priceRequest.Tenor = nearDatePickerTenor;
            }
            else
            {
                priceRequest.ValueDate = Converter.ConvertToDateTime(nearDatePickerTenor, nearDatePicker.DateFormat);
            }

            string farDatePickerTenor = farDatePicker.GetSelectedDateTenor();

            if (RFSUtils.IsValidTenor(farDatePickerTenor))
            {
                priceRequest.FarTenor = Converter.ConvertToUpper(farDatePickerTenor.Trim());
            }
            else
            {
                priceRequest.FarValueDate = Converter.ConvertToDateTime(farDatePickerTenor, farDatePicker.DateFormat);
            }

            priceRequest.Channel = "OCX/DT/SD/RFS/SWAP";
            priceRequest.ViewId = ViewId;
            // Account and organization are set in layers: the legal-entity option and the user's
            // own organization first, then the selected SD org and account override them whenever
            // those lists have entries.
            if (AppData.UserPermissionsObj.AllowLegalEntityTrading)
            {
                priceRequest.Account = userOptions.ICCOptionsObj.SelectedLegalEntity;
            }

            // Only the top level of the book is requested; UpdateUI reads index 0 of each side.
            priceRequest.BookDepth = 1;

            priceRequest.IsCustomerSpreadsEnabled = true;
            priceRequest.Organization = UserInfo.OrganizationName;

            if (sdOrgsDataSource.Count != 0)
            {
                priceRequest.Organization = GetSelectedSDOrgCombo();
            }

            if (comboAccount.Items.Count != 0)
            {
                priceRequest.Account = comboAccount.Text;
            }

            if (AppData.UserPermissionsObj.ShowMifid)
            {
                // MiFID fields are added only when the MiFID box is ticked; a "None" choice for
                // decision maker or capacity is left unset.
                if (mifidControl.cbMiFID.IsChecked == true)
                {
                    if (AppData.UserPermissionsObj.AllowMTF)
                    {
                        priceRequest.MTF = mifidControl.cbMTF.IsChecked;
                    }

                    var IDMSelection = mifidControl.comboInvDecision.SelectedItem as RadComboBoxItemEx;
                    string idmCode = IDMSelection.Tag;
                    if (idmCode != "None")
                    {
                        priceRequest.InvestmentDecisionMaker = idmCode;
                    }

                    string capacity = mifidControl.comboCapacity.SelectedItem.ToString();
                    if (capacity != "None")
                    {
                        priceRequest.TradingCapacity = capacity;
                    }
                }
            }
            // Order notes are sent trimmed as settlement instructions; empty notes send nothing.
            string notes = NotesControl.textBoxOrderNotes.Text;
            if (!string.IsNullOrEmpty(notes))
            {
                priceRequest.SettlementInstructions = notes.Trim();
            }

            return priceRequest;
        }

        /// <summary>
        /// Used to process Tenor Near Shortcuts.
        /// </summary>
        private void HandleNearTenorShortcut()
        {
            // A shortcut typed in the near picker is expanded by RFSUtils into a near and a far
            // tenor, which replace both pickers' values; any other text is left for validation.
            string selectedText = nearDatePicker.GetSelectedDateTenor();

            if (string.IsNullOrEmpty(selectedText))
            {
                return;
            }

            if (RFSUtils.IsValidTenorShortcut(selectedText))
            {
                string nearTenor = string.Empty;
                string farTenor = string.Empty;

                RFSUtils.GetNearAndFarTenorForTenorShortCut(selectedText, out nearTenor, out farTenor);

                SetTenors(nearTenor, farTenor);
            }
        }

        /// <summary>
        /// Used to set tenor pairs.
        /// </summary>
        /// <param name="NearTenor"></param>
        /// <param name="FarTenor"></param>
        private void SetTenors(string NearTenor, string FarTenor)
        {
            // Both pickers are set together and their errors cleared, since the values come from
            // one shortcut.
            nearDatePicker.SetSelectedDateTenor(NearTenor);
            farDatePicker.SetSelectedDateTenor(FarTenor);

            ClearValidationError(nearDatePicker);
            ClearValidationError(farDatePicker);
        }

        /// <summary>
        /// Used to clear validation error.
        /// </summary>
        private void ClearValidationErrors()
        {
            ClearValidationError(nearDatePicker);
            ClearValidationError(farDatePicker);
        }

        /// <summary>
        /// Used to clear validation errors of a control.
        /// </summary>
        /// <param name="ControlObj"></param>
        private void ClearValidationError(Control ControlObj)
        {
            UIHelpers.ClearValidationError(ControlObj);
        }

        /// <summary>
        /// Used to validate the input parameters.
        /// </summary>
        private ValidationResult ValidateInputParameters()
        {
            // Collects one message per failing control; Get Price goes ahead only when nothing was
            // collected.
            ValidationResult validationResult = new ValidationResult();

            string errorMessage = string.Empty;
            string error = string.Empty;

            string orderAmount = comboNearAmount.EditableTextBox.Text;
            string ccyPairText = comboCcyPair.EditableTextBox.Text;

            // The pair must be typed exactly as one of the listed items.
            if (string.IsNullOrEmpty(ccyPairText) || !comboCcyPair.Items.Contains(ccyPairText))
            {
                validationResult.Errors.Add(comboCcyPair, MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_CCY_PAIR_NOT_VALID"));
            }

            // An amount error is added only when the validator returns an error key; a failure
            // without a key is not reported.
            bool IsValidOrderAmount = AmountValidator.ValidateAmount(ref orderAmount, false, out error);
            if (!IsValidOrderAmount && !string.IsNullOrEmpty(error))
            {
                errorMessage = MessageDisplayUtils.Instance.GetDisplayText(error);
                validationResult.Errors.Add(comboNearAmount, errorMessage);
            }

            string notionalAmount = comboFarAmount.EditableTextBox.Text;
            IsValidOrderAmount = AmountValidator.ValidateAmount(ref notionalAmount, false, out error);
            if (!IsValidOrderAmount && !string.IsNullOrEmpty(error))
            {
                errorMessage = MessageDisplayUtils.Instance.GetDisplayText(error);
                validationResult.Errors.Add(comboFarAmount, errorMessage);
            }

            string nearLegTenorText = nearDatePicker.GetSelectedDateTenor();
            string nearLegExtractedTenor;
            DateTime nearLegValueDate = DateTime.MinValue;

            // This parses with the picker's DateFormat, the same format used to build the request.
            RFSUtils.ExtractValueDate(nearLegTenorText, nearDatePicker.DateFormat, out nearLegExtractedTenor, out nearLegValueDate);

            DateTime farLegValueDate;
            // A leg counts as valid when its text yields either a tenor or a value date.
            bool nearTenorIsValid = (nearLegExtractedTenor == string.Empty && nearLegValueDate == DateTime.MinValue) ? false : true;

            if (!nearTenorIsValid)
            {
                validationResult.Errors.Add(nearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_NEAR_LEG_INVALID_TENOR_OR_VALUE_DATE"));
            }

            string farLegTenorText = farDatePicker.GetSelectedDateTenor(); ;
            string farLegExtractedTenor;
            RFSUtils.ExtractValueDate(farLegTenorText, farDatePicker.DateFormat, out farLegExtractedTenor, out farLegValueDate);

            bool farTenorIsValid = (farLegExtractedTenor == string.Empty && farLegValueDate == DateTime.MinValue) ? false : true;

            if (!farTenorIsValid)
            {
                validationResult.Errors.Add(farDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_FAR_LEG_INVALID_TENOR_OR_VALUE_DATE"));
            }

            // Cross-leg checks run only when both legs parse and stop at the first failure; each
            // of these errors is reported against the near picker.
            if (nearTenorIsValid && farTenorIsValid)
            {
                DateTime currentDate = CommonUtils.GetCurrentDateTimeInUtc().Date;

                // Identical texts, such as 1M on both legs, describe the same date and are
                // refused.
                if (nearLegTenorText == farLegTenorText)
                {
                    validationResult.Errors.Add(nearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_NEAR_LEG_NEAR_TENOR_SAME_AS_FAR_TENOR"));
                }
                else if (nearLegValueDate != DateTime.MinValue && nearLegValueDate < currentDate)
                {
                    validationResult.Errors.Add(nearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_NEAR_LEG_VALUE_DATE_EARLIER_THAN_TODAY"));
                }
                else if (farLegValueDate != DateTime.MinValue && farLegValueDate < currentDate)
                {
                    validationResult.Errors.Add(nearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_FAR_LEG_VALUE_DATE_EARLIER_THAN_TODAY"));
                }
                else if (nearLegValueDate != DateTime.MinValue && farLegValueDate != DateTime.MinValue && farLegValueDate <= nearLegValueDate)
                {
                    // With both dates explicit, the far date must be strictly later; a far date
                    // equal to the near one fails.
                    validationResult.Errors.Add(nearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_FAR_VALUE_DATE_EARLIER_THAN_NEAR_VALUE_DATE"));
                }
                else if (!string.IsNullOrEmpty(nearLegExtractedTenor) && !string.IsNullOrEmpty(farLegExtractedTenor))
                {
                    string nearTenorUnit = string.Empty, farTenorUnit = string.Empty;
                    int? nearTenorValue = null, farTenorValue = null;
                    // Two tenors are compared only by their numbers and only when their units
                    // match: near 3 and far 1 of the same unit fail, while different units, or a
                    // tenor against a date, are not compared here.
                    RFSUtils.ExtractTenorComponents(nearLegExtractedTenor, out nearTenorUnit, out nearTenorValue);
                    RFSUtils.ExtractTenorComponents(farLegExtractedTenor, out farTenorUnit, out farTenorValue);

                    if (!string.IsNullOrEmpty(nearTenorUnit) && !string.IsNullOrEmpty(farTenorUnit) && nearTenorValue.HasValue && farTenorValue.HasValue)
                    {
                        if (nearTenorUnit == farTenorUnit && nearTenorValue > farTenorValue)
                        {
                            validationResult.Errors.Add(nearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_FAR_VALUE_DATE_EARLIER_THAN_NEAR_VALUE_DATE"));
                        }
                    }
                }
            }

            // MiFID checks are merged in only when both the MiFID and MTF permissions are on and
            // the MiFID control is visible.
            if (AppData.UserPermissionsObj.ShowMifid && AppData.UserPermissionsObj.AllowMTF && mifidControl.Visibility == Visibility.Visible)
            {
                Dictionary<Control, string> mifidValidationResult = mifidControl.ValidateInputParameters();
                foreach (KeyValuePair<Control, string> item in mifidValidationResult)
                {
                    validationResult.Errors.Add(item.Key, item.Value);
                }
            }

            return validationResult;
        }

        /// <summary>
        /// Used to show a message box through a message window with the passed parameters.
        /// </summary>
        /// <param name="ErrorMessage"></param>
        /// <param name="Callback"></param>
        private void ShowValidationAlert(string ErrorMessage, EventHandler<WindowClosedEventArgs> Callback)
        {
            // The alert has only an OK button; the optional callback runs when it closes.
            FXIAlertWindow window = new FXIAlertWindow(ApplicationInfo.ApplicatiionTitle, ErrorMessage, AlertImages.WARNING);

            if (Callback != null)
            {
                window.Closed += Callback;
            }

            window.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
        }

        /// <summary>
        /// Used to handle the toggle of currency button by the user.
        /// </summary>
        /// <param name="DealtCcyButton"></param>
        private void ToggleDealtCcy(RadButton DealtCcyButton)
        {
            // Flips the currency from the clicked button's text: base becomes variable, and any
            // other text becomes base, as does empty text. Both buttons always show the same
            // currency.
            bool BaseCcySelected = true;

            string DealtCcy = DealtCcyButton.Content as string;

            CurrencyPair ccypair = new CurrencyPair(selectedCcyPair);

            if (string.IsNullOrEmpty(DealtCcy))
            {
                DealtCcy = ccypair.BaseCurrency;
            }
            else
            {
                if (ccypair.BaseCurrency == DealtCcy)
                {
                    DealtCcy = ccypair.VariableCurrency;
                    BaseCcySelected = false;
                }
                else
                {
                    DealtCcy = ccypair.BaseCurrency;
                }
            }

            btnNearDealtCcy.Content = DealtCcy;
            btnFarDealtCcy.Content = DealtCcy;

            SetDealtCcyColor(BaseCcySelected);

            // The rate control's buy/sell labels follow the new dealt currency.
            customerRateCtrl.UpdateBuySellButtonTexts(BaseCcySelected, DealtCcy);
        }

        /// <summary>
        /// Used to set the selected dealt currency.
        /// </summary>
        /// <param name="DealtCcyText"></param>
        private void SetDealtCcy(string DealtCcyText)
        {
            bool BaseCcySelected = true;

            // With no pair, both buttons are emptied and given the base colours.
            if (string.IsNullOrEmpty(selectedCcyPair))
            {
                btnNearDealtCcy.Content = string.Empty;
                btnFarDealtCcy.Content =  string.Empty ;
                SetDealtCcyColor(BaseCcySelected);
                return;
            }
            
            CurrencyPair ccypair = new CurrencyPair(selectedCcyPair);

            string DealtCcy = ccypair.BaseCurrency;
              
            // The requested currency is kept only if it is one of the pair's two currencies; null
            // or anything else gives the base currency.
            if (ccypair.BaseCurrency == DealtCcyText || ccypair.VariableCurrency == DealtCcyText)
            {
                DealtCcy = DealtCcyText;
            }

            if (DealtCcy != ccypair.BaseCurrency)
            {
                BaseCcySelected = false;
            }

            btnNearDealtCcy.Content = btnFarDealtCcy.Content = DealtCcy;
            SetDealtCcyColor(BaseCcySelected);
            // Whether the dealt buttons may be clicked is re-evaluated for the new pair.
            DisableTermCcyForMetals();
            customerRateCtrl.UpdateBuySellButtonTexts(BaseCcySelected, DealtCcy);
        }

        private void DisableTermCcyForMetals()
        {
            if (string.IsNullOrEmpty(selectedCcyPair))
            {
                return;
            }

            // Both dealt buttons are disabled when UIHelpers reports term-currency trading as not
            // allowed for the pair, so the dealt currency stays as SetDealtCcy chose it.
            if (!UIHelpers.IsTermCcyTradingAllowed(selectedCcyPair))
            {
                btnNearDealtCcy.IsEnabled = false;
                btnFarDealtCcy.IsEnabled = false;
            }
            else
            {
                btnNearDealtCcy.IsEnabled = true;
                btnFarDealtCcy.IsEnabled = true;
            }
        }

        /// <summary>
        /// Used to set the value of the currenct dealt ccy.
        /// </summary>
        /// <param name="BaseCcySelected"></param>
        private void SetDealtCcyColor(bool BaseCcySelected)
        {
            // Both buttons get the same pair of brushes, base or term, so near and far always look
            // alike.
            if (BaseCcySelected)
            {
                btnNearDealtCcy.Background = dealtCcyBaseBackColor;
                btnNearDealtCcy.Foreground = dealtCcyBaseForeColor;
                btnFarDealtCcy.Background = dealtCcyBaseBackColor;
                btnFarDealtCcy.Foreground = dealtCcyBaseForeColor;
            }
            else
            {
                btnNearDealtCcy.Background = dealtCcyTermBackColor;
                btnNearDealtCcy.Foreground = dealtCcyTermForeColor;
                btnFarDealtCcy.Background = dealtCcyTermBackColor;
                btnFarDealtCcy.Foreground = dealtCcyTermForeColor;
            }
        }

        /// <summary>
        /// Used to handle Near Leg Order Amount changed event.
        /// </summary>
        private void HandleNearLegOrderAmountChanged()
        {
            // In a matched swap the far amount is a copy of the near one; in a mismatched swap the
            // far amount is left alone.
            if (btnMismatchedSwap.IsChecked == false)
            {
                comboFarAmount.EditableTextBox.Text = comboNearAmount.EditableTextBox.Text;
            }
        }

        /// <summary>
        /// Used to handle Mismatch Swap Button State Change.
        /// </summary>
        private void HandleMismatchSwapButtonClick()
        {
            // The far amount is editable only in a mismatched swap; turning mismatch off copies
            // the near amount over it at once.
            this.comboFarAmount.IsEnabled = btnMismatchedSwap.IsChecked.Value;

            if (!comboFarAmount.IsEnabled)
            {
                HandleNearLegOrderAmountChanged();
            }
        }

        /// <summary>
        /// Used to handle Ccy Pair change event.
        /// </summary>
        private void HandleCcyPairChange()
        {
            // Both amounts reset to the first configured amount for the new pair, and the rate
            // control updates its maximum notional.
            LoadOrderAmountCombo(comboNearAmount, true);
            LoadOrderAmountCombo(comboFarAmount, true);
            customerRateCtrl.UpdateMaxNotionalAmount();

            CurrencyPair curPair = new CurrencyPair(selectedCcyPair);
            // PnL labels show the pair's variable currency, the currency of spread times base
            // notional in UpdatePnL.
            customerRateCtrl.txtBlockOfferPnLCcy.Text = customerRateCtrl.txtBlockBidPnLCcy.Text = curPair.VariableCurrency;
            ClearValidationErrors();
        }

        /// <summary>
        /// Used to populate Order Amount combo.
        /// </summary>
        /// <param name="ComboBox"></param>
        /// <param name="Reset"></param>
        private void LoadOrderAmountCombo(FXIComboBox ComboBox, bool Reset)
        {
            // Nothing happens before options are loaded or the editable box exists, or when the
            // pair has no configured amounts.
            if (userOptions == null || ComboBox.EditableTextBox == null)
            {
                return;
            }

            List<string> orderAmounts = userOptions.GetConfiguredOrderAmounts(comboCcyPair.Text);

            if (orderAmounts.Count > 0)
            {
                // The current text is kept across the reload unless it is empty or a reset is
                // asked for, in which case the first configured amount is used.
                string selectedAmount = ComboBox.EditableTextBox.Text;

                OptionsHelper.LoadDropDownList(ComboBox, orderAmounts);

                if (string.IsNullOrEmpty(selectedAmount) || Reset)
                {
                    selectedAmount = ComboBox.Items[0].ToString();
                }

                ComboBox.EditableTextBox.Text = selectedAmount;
            }
        }

        /// <summary>
        /// Used to populate Order Amounts dropdown during load data.
        /// </summary>
        /// <param name="FXIComboBoxObj"></param>
        /// <param name="DealtAmount"></param>
        private void LoadOrderAmountCombo(FXIComboBox FXIComboBoxObj, string DealtAmount)
        {
            // Fills the items from the configured amounts of selectedCcyPair, then shows
            // DealtAmount if it is a valid amount, or else selects the first item.
            FXIComboBoxObj.Items.Clear();

            List<string> orderAmounts = userOptions.GetConfiguredOrderAmounts(selectedCcyPair);

            foreach (string orderAmt in orderAmounts)
            {
                FXIComboBoxObj.Items.Add(orderAmt);
            }

            string error = string.Empty;
            if (string.IsNullOrEmpty(DealtAmount) || !Amount.IsValid(ref DealtAmount, false, out error))
            {
                FXIComboBoxObj.SelectedIndex = 0;
                string selDealAmt = FXIComboBoxObj.Items[0].ToString();
            }
            else
            {
                // Abbreviated amounts get their decimal indicator replaced by the formatter before
                // display.
                if (Validator.IsAbbreviatedAmout(DealtAmount))
                {

                    DealtAmount = FormatterBase.Instance.ReplaceDecimalIndicator(DealtAmount);
                }

                // Both the editable text and Text are set; the editable text only when the
                // template has created the box.
                if (null != FXIComboBoxObj.EditableTextBox)
                {
                    FXIComboBoxObj.EditableTextBox.Text = DealtAmount;
                }

                FXIComboBoxObj.Text = DealtAmount;
            }
        }

        /// <summary>
        /// Used to clear price.
        /// </summary>
        private void ClearPrice()
        {
            // Sales points Tags go to 0 so UpdatePnL sees no dealer points; texts show "--"
            // placeholders and fractional pips are emptied.
            txtBlockBidSwapPoints.Tag = 0m;
            txtBlockOfferSwapPoints.Tag = 0m;
            txtBlockBidSwapPoints.Text = txtBlockOfferSwapPoints.Text = "--";
            txtBlockSwapPointsSpread.Text = "--";
            txtBlockBidSpotRateBigFigure.Text = txtBlockOfferSpotRateBigFigure.Text = "--";
            txtBlockBidSpotRatePips.Text = txtBlockOfferSpotRatePips.Text = "--";
            txtBlockBidSpotRateFractionalPips.Text = txtBlockOfferSpotRateFractionalPips.Text = string.Empty;

            // Clearing also drops any freeze; through the property this tells the rate control and
            // fetches the current book.
            FreezeCustomerRateUpdate = false;
        }

        /// <summary>
        /// Used to update RFS input controls state.
        /// </summary>
        /// <param name="Enable"></param>
        private void UpdateRFSInputControlsState(bool Enable)
        {
            // Locks or unlocks every input that shapes the request, along with Clear, Notes and
            // the MiFID control.
            comboSDOrg.IsEnabled = Enable;
            comboAccount.IsEnabled = Enable;
            comboCcyPair.IsEnabled = Enable;
            nearDatePicker.IsEnabled = Enable;
            farDatePicker.IsEnabled = Enable;
            btnMismatchedSwap.IsEnabled = Enable;
            // Dealt buttons stay disabled for pairs where term-currency trading is not allowed,
            // whatever Enable says.
            if (!UIHelpers.IsTermCcyTradingAllowed(selectedCcyPair))
            {
                btnNearDealtCcy.IsEnabled = false;
                btnFarDealtCcy.IsEnabled = false;
            }
            else
            {
                btnNearDealtCcy.IsEnabled = Enable;
                btnFarDealtCcy.IsEnabled = Enable;
            }
            btnClear.IsEnabled = Enable;
            btnNotes.IsEnabled = Enable;
            mifidControl.IsEnabled = Enable;

            comboNearAmount.IsEnabled = Enable;

            // The far amount is enabled only when unlocking a mismatched swap.
            if (btnMismatchedSwap.IsChecked == false)
            {
                this.comboFarAmount.IsEnabled = false;
            }
            else
            {
                this.comboFarAmount.IsEnabled = Enable;
            }
        }

        /// <summary>
        /// Used to update user selected value date in inputs after receiving a price.
        /// </summary>
        private void SetUserSelectedValueDate()
        {
            // Puts back what the user asked for on each leg, the tenor if one was sent, otherwise
            // the requested value date formatted; UpdateUI had replaced the picker text with tenor
            // plus value date.
            if (currentRFSPriceRequest == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(currentRFSPriceRequest.Tenor))
            {
                nearDatePicker.SetSelectedDateTenor(currentRFSPriceRequest.Tenor);
            }
            else if (currentRFSPriceRequest.ValueDate != DateTime.MinValue)
            {
                nearDatePicker.SetSelectedDateTenor(FormatterBase.Instance.GetFormattedDate(currentRFSPriceRequest.ValueDate));
            }

            if (!string.IsNullOrEmpty(currentRFSPriceRequest.FarTenor))
            {
                farDatePicker.SetSelectedDateTenor(currentRFSPriceRequest.FarTenor);
            }
            else if (currentRFSPriceRequest.FarValueDate != DateTime.MinValue)
            {
                farDatePicker.SetSelectedDateTenor(FormatterBase.Instance.GetFormattedDate(currentRFSPriceRequest.FarValueDate));
            }

            // The tenor and date captions shown during streaming are hidden again.
            nearDateTenorTextBlock.Text = string.Empty;
            nearDateTenorTextBlockBorder.Visibility = Visibility.Collapsed;

            farDateTenorTextBlock.Text = string.Empty;
            farDateTenorTextBlockBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Used to handle RFS View State Change.
        /// </summary>
        private void HandleRFSViewStateChange()
        {
            // Each state sets its own buttons and locks; states not listed here change nothing.
            switch (rfsViewState)
            {
                case RFSViewStates.CLEAR:
                    {
                        // CLEAR is the idle state: prices cleared, Get Price shown, Cancel hidden
                        // but re-enabled for the next request, inputs unlocked and the user's
                        // tenors restored.
                        ClearPrice();

                        btnGetPrice.Visibility = Visibility.Visible;
                        btnGetPrice.IsEnabled = true;

                        btnCancelPrice.Visibility = Visibility.Collapsed;
                        btnCancelPrice.IsEnabled = true;

                        UpdateRFSInputControlsState(true);
                        SetUserSelectedValueDate();

                        // The stream is forgotten, so later trades for it are ignored, and an open
                        // negative-spread alert is closed.
                        activeTransactionId = string.Empty;
                        tradeRequestEventArgs = null;

                        if (negativeSpreadAlertWindow != null)
                        {
                            negativeSpreadAlertWindow.Close();
                        }
                      
                        // Notes survive a return to CLEAR only if Remember is ticked.
                        if (NotesControl.checkBoxRember.IsChecked == false)
                        {
                            NotesControl.textBoxOrderNotes.Text = string.Empty;
                        }
                       
                        break;
                    }
                case RFSViewStates.ESTABLISHED:
                    {
                        // The Cancel button shown since REQUEST_WINDOW stays in place while the
                        // stream is live, so the user can cancel or accept.
                        btnGetPrice.IsEnabled = true;
                        break;
                    }
                case RFSViewStates.PENDING_CANCEL:
                    {
                        // Pending cancel, deal pending and error all disable Cancel so it cannot
                        // be clicked again.
                        btnCancelPrice.IsEnabled = false;
                        break;
                    }
                case RFSViewStates.REQUEST_WINDOW:
                    {
                        // After Get Price the Cancel button replaces Get Price and inputs stay
                        // locked until the view returns to CLEAR.
                        btnCancelPrice.Visibility = Visibility.Visible;

                        btnGetPrice.Visibility = Visibility.Collapsed;
                        UpdateRFSInputControlsState(false);

                        break;
                    }
                case RFSViewStates.DEAL_PENDING:
                    {
                        btnCancelPrice.IsEnabled = false;
                        break;
                    }
                case RFSViewStates.ERROR:
                    {
                        btnCancelPrice.IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Used to update Sales Rates.
        /// </summary>
        /// <param name="DataSrcRateObj"></param>
        /// <param name="IsBid"></param>
        private void UpdateSalesRateUI(DataSrcRate DataSrcRateObj, bool IsBid)
        {
            // Picks the bid or offer text elements; a null rate shows "--" placeholders and stores
            // 0 points.
            TextBlock tbSRPoints = IsBid ? txtBlockBidSwapPoints : txtBlockOfferSwapPoints;
            Run tbSROutRightBigFigure = IsBid ? txtBlockBidSpotRateBigFigure : txtBlockOfferSpotRateBigFigure;
            Run tbSROutRightPips = IsBid ? txtBlockBidSpotRatePips : txtBlockOfferSpotRatePips;
            Run tbSROutRightFractionalPips = IsBid ? txtBlockBidSpotRateFractionalPips : txtBlockOfferSpotRateFractionalPips;

            string bigFigure = "--";
            string pips = "--";
            string fractionalPips = string.Empty;

            string sdSwapPoints = "--";
            decimal sdSwapPointsValue = 0;

            if (DataSrcRateObj != null)
            {
                bigFigure = DataSrcRateObj.DisplaySDSpotRateBigfigure;
                pips = DataSrcRateObj.DisplaySDSpotRatePips;

                // Pips longer than pipsLength are split: "456" shows "45" with "6" as fractional
                // pips; shorter strings stay whole.
                if (pips.Length > pipsLength)
                {
                    fractionalPips = pips.Substring(pipsLength, pips.Length - pipsLength);
                    pips = pips.Substring(0, pipsLength);
                }

                sdSwapPoints = DataSrcRateObj.DisplaySDSwapPoints;

                sdSwapPointsValue = DataSrcRateObj.SalesDealerSwapPoints;
            }

            // The numeric sales points go into Tag for UpdatePnL, while the text shows the display
            // string.
            tbSRPoints.Tag = sdSwapPointsValue;
            tbSRPoints.Text = sdSwapPoints;
            tbSROutRightBigFigure.Text = bigFigure;
            tbSROutRightPips.Text = pips;
            tbSROutRightFractionalPips.Text = fractionalPips;
        }

        /// <summary>
        /// Used to update the view with the received market data book.
        /// </summary>
        /// <param name="MarketDataBookObj"></param>
        void UpdateUI(MarketDataBook MarketDataBookObj)
        {
            try
            {
                // Tenor-based legs show the tenor plus the value date in the picker and caption;
                // legs sent as dates keep their text. A null request throws inside the try and is
                // only logged.
                if (!string.IsNullOrEmpty(MarketDataBookObj.DisplayValueDate) && !string.IsNullOrEmpty(currentRFSPriceRequest.Tenor))
                {
                    string orderDate = RFSUtils.GetDisplayTenor(currentRFSPriceRequest.Tenor) + " " + MarketDataBookObj.DisplayValueDate;
                    nearDatePicker.ShowSelectedDateTenor(orderDate);
                    nearDateTenorTextBlock.Text = orderDate;
                    nearDateTenorTextBlockBorder.Visibility = Visibility.Visible;
                }

                if (!string.IsNullOrEmpty(MarketDataBookObj.DisplayFarValueDate) && !string.IsNullOrEmpty(currentRFSPriceRequest.FarTenor))
                {
                    string farOrderDate = RFSUtils.GetDisplayTenor(currentRFSPriceRequest.FarTenor) + " " + MarketDataBookObj.DisplayFarValueDate;
                    farDatePicker.ShowSelectedDateTenor(farOrderDate);
                    farDateTenorTextBlock.Text = farOrderDate;
                    farDateTenorTextBlockBorder.Visibility = Visibility.Visible;
                }

                // A null side list keeps the previous rate; an empty one clears it.
                if (null != MarketDataBookObj.BidRates)
                {
                    bidDataSrcRate = MarketDataBookObj.BidRates.Count > 0 ? MarketDataBookObj.BidRates[0] : null;
                }

                if (null != MarketDataBookObj.OfferRates)
                {
                    offerDataSrcRate = MarketDataBookObj.OfferRates.Count > 0 ? MarketDataBookObj.OfferRates[0] : null;
                }

                // bidDataSrcRate is drawn into the offer-side elements and offerDataSrcRate into
                // the bid side, the same pairing used when a side is accepted.
                UpdateSalesRateUI(bidDataSrcRate, false);
                UpdateSalesRateUI(offerDataSrcRate, true);
                txtBlockSwapPointsSpread.Text = MarketDataBookObj.DisplaySDSwapPointsSpread;
                // The rate control gets the whole book, then both PnL values are recomputed from
                // the refreshed points.
                customerRateCtrl.UpdateUI(MarketDataBookObj);
                UpdatePnL();
            }
            catch (Exception ex)
            {
                // Errors are logged and that update is dropped; the next book redraws everything.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RFSSwapTradeView.UpdateUI.", ex);
            }
        }

        private void ArrangeControls()
        {
            // The org combo takes a third of the first row after 16 units: a 616-wide row gives
            // 200.
            if (gridFirstRow.ActualWidth > 0)
            {
                comboSDOrg.Width = (gridFirstRow.ActualWidth - 16) / 3;
            }

            // The notes panel sits at the first row's height less 25, with a right margin of the
            // action buttons' width minus 18: 118 wide gives a margin of 100.
            double containerBtnNotesMargin = gridActionBtns.ActualWidth - 20 + 2;
            double containerBtnNotesTopMargin = gridFirstRow.ActualHeight - 25;

            gridNotes.Margin = new Thickness(0, containerBtnNotesTopMargin, containerBtnNotesMargin, 0);

        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Exposes the streaming transaction id; empty when no stream is active.
        /// </summary>
        public string ActiveTransactionId
        {
            get
            {
                return this.activeTransactionId;
            }
        }

        /// <summary>
        /// Event to be fired when the Price Request is made.
        /// </summary>
        internal event EventHandler<RFSPriceRequestEventArgs> RFSPriceRequested;

        /// <summary>
        /// Event to be fired when Cancel Price Clicked.
        /// </summary>
        internal event CancelRFSPriceEventHandler CancelRFSPriceClick;

        /// <summary>
        /// Event to be fired when Price is accepted.
        /// </summary>
        internal event EventHandler<SDRFSPriceAcceptEventArgs> RFSPriceAccepted;

        /// <summary>
        /// Gets / Sets the Customer Rate Update Freeze state.
        /// </summary>
        protected bool FreezeCustomerRateUpdate
        {
            get
            {
                return freezeCustomerRateUpdate;
            }
            set
            {
                // Only a real change is applied: it is mirrored into the rate control and, when
                // unfreezing, the latest book is drawn.
                if (value != freezeCustomerRateUpdate)
                {
                    freezeCustomerRateUpdate = value;

                    customerRateCtrl.FreezeCustomerRateUpdate = value;

                    HandleFreezeStateChange();
                }
            }
        }

        /// <summary>
        /// Used to get / set RFS View State.
        /// </summary>
        public RFSViewStates RFSViewState
        {
            get
            {
                return rfsViewState;
            }
            set
            {
                // Changes only: the rate control is told the new state first, then
                // HandleRFSViewStateChange updates this view; setting the same state again does
                // nothing.
                if (rfsViewState != value)
                {
                    customerRateCtrl.RFSViewState = rfsViewState = value;
                    HandleRFSViewStateChange();
                }
            }
        }

        /// <summary>
        /// Used to get ViewId.
        /// </summary>
        public string ViewId
        {
            // Empty until InitializePostLogin; the cancel event and request lookups use it to
            // address this view.
            get
            {
                return viewId;
            }
        }
        #endregion
    }
}
