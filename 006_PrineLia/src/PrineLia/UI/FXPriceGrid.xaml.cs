/*
 * Shows live FX prices for one currency pair in one of three layouts: a board, a price ladder or a
 * full book. The user picks the pair, the dealt currency and the amount, and the grid raises
 * events so its host can subscribe, place orders and link panels. Initialize wires the handlers,
 * and LoadData fills the combos and ends in HandleViewLoad, which publishes the subscription
 * through DealingViewConfigUpdated. InitializePostLogin builds the price rows through SetBookDepth
 * and attaches to the static market-data, benchmark and RFS events. Those updates are marshalled
 * with Dispatcher.BeginInvoke into the UpdateUI methods, keyed by the view ids from GetUID.
 * ReleaseResources must run before the grid is dropped, because the static events keep it alive.
 */
using System;
using BrameVan;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

using BrameVan.Portable.Finance;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Common.Data;
using BrameVan.Common.RefData;


using MarketDataBook = BrameVan.Common.Data.MarketDataBook;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXPriceGrid.xaml
    /// </summary>
    public partial class FXPriceGrid : UserControl
    {

        #region  constants

        public const int MIN_HEIGHT = 105;
        public const int MIN_WIDTH = 250;

        private const int TOP_MARGIN = 3;
        private const int BOTTOM_MARGIN = 3;
        private const int TOB_SEPARATOR_HEIGHT = 4;

        public const string TOP_MARGIN_ROW = "TOP_MARGIN_ROW";
        public const string TOB_SEPARATOR_ROW = "TOB_SEPARATOR_ROW";
        public const string BOTTOM_MARGIN_ROW = "BOTTOM_MARGIN_ROW";

        private const string SPOT_VALUE_DATE_DISPLAY_LABEL = "SP";

        /// <summary>
        /// Grid columns inside bookDepthPriceControlContainer where AddPriceControls places the bid
        /// and offer controls of the depth rows. The top-of-book controls use columns 0 and 1 of
        /// their own container instead.
        /// </summary>
        public const int BID_COLUMN_INDEX = 4;
        /// <summary>
        /// Width of the override-button column. UpdateMaxOrderAmountOverrideButton swaps it with
        /// the zoom column below, so only one of the two header buttons takes space at a time.
        /// </summary>
        private const int ORDER_AMOUNT_OVERRIDE_BUTTON_COLUMN_WIDTH = 20;
        /// <summary>
        /// Width restored to the zoom column whenever the override button is hidden; it is set to 0
        /// while the override button shows.
        /// </summary>
        private const int ZOOM_BUTTON_COLUMN_WIDTH = 24;

        public const int ORDER_AMOUNT_COLUMN_INDEX = 0;
        public const int ORDER_AMOUNT_COLUMN_WIDTH = 118;

        public const int ORDER_AMOUNT_SEPARATOR_WIDTH = 4;
        public const int OFFER_COLUMN_INDEX = 5;

        /// <summary>
        /// Appended to the main view id in GetUID to make the id of the board's second
        /// subscription, the fixed-size best-price book stored at index 1 of viewIdCollection.
        /// </summary>
        protected const string BEST_PRICE_VIEW_SUFFIX = "-BP";

        /// <summary>
        /// Top-of-book price controls get an even margin. The depth margins below drop the top edge
        /// so ladder rows sit flush. These are instance fields in spite of their constant-style
        /// names.
        /// </summary>
        public Thickness BID_COLUMN_MARGIN = new Thickness(4, 4, 4, 4);
        public Thickness FULL_BOOK_LADDER_BID_COLUMN_MARGIN = new Thickness(4, 0, 4, 4);
        public Thickness OFFER_COLUMN_MARGIN = new Thickness(4, 4, 4, 4);
        public Thickness FULL_BOOK_LADDER_OFFER_COLUMN_MARGIN = new Thickness(4, 0, 4, 4);
        /// <summary>
        /// Applied to tickerColumn only when AddTickerUI receives a non-null element; until then
        /// the XAML width stands.
        /// </summary>
        public GridLength TICKER_VIEW_WIDTH = new GridLength(190);
        /// <summary>
        /// Row height for the quick-order row, kept as a public instance field.
        /// </summary>
        public GridLength QUICK_ORDERS_ROW_HEIGHT = new GridLength(20);

        /// <summary>
        /// Static and writable: every construction runs Initialize, which overwrites both tooltips
        /// with localized text, so all grids share the last text loaded.
        /// </summary>
        private static string TOOLTIP_ZOOM_IN = "Zoom In";
        private static string TOOLTIP_ZOOM_OUT = "Zoom Out";

        #endregion

        #region delegates
        /// <summary>
        /// Signature used to marshal a market book onto the UI thread. Initialize binds two
        /// instances, one to UpdateUI and one to UpdateAdditionalPriceOnUI.
        /// </summary>
        private delegate void UpdateUIDelegate(MarketDataBook marketDataBook);
        public delegate void PriceGridControlStateEventHandler(object sender, PriceGridControlStateEventArgs e);

        /// <summary>
        /// Parameterless callback used both for benchmark refreshes and for ReregisterEvents when
        /// it must re-post itself to the dispatcher.
        /// </summary>
        private delegate void UpdateUIEventHandler();

        #endregion

        #region  events

        /// <summary>
        /// Raised by HandleConfigurationChange with one entry for the main subscription, plus a
        /// best-price entry on the board. Nothing is raised while the pair is empty or the amount
        /// is zero.
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;
        /// <summary>
        /// Raised when an order is placed by clicking a price control, either directly or after the
        /// confirmation window's Yes.
        /// </summary>
        public event EventHandler<PriceControlClickEventArgs> PriceControlClick;
        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;
        /// <summary>
        /// Raised by HandleMidOrderRequested, only after the pair text passes
        /// ValidateInputControls.
        /// </summary>
        public event EventHandler<MidRateOrderRequestEventArgs> MidRateOrderRequested;
        /// <summary>
        /// Raised by submitQuickOrder, possibly after the user confirms an off-market alert.
        /// </summary>
        public event EventHandler<QuickOrderRequestEventArgs> QuickOrderControlOrderRequested;
        /// <summary>
        /// Raised by OnZoomToggled with the new state, after the button's image and tooltip have
        /// been switched.
        /// </summary>
        public event PriceGridControlStateEventHandler ZoomButtonTogged;
        /// <summary>
        /// Raised by the turbo button when no RFS is in progress, carrying a request from
        /// GetRFSPriceRequest with TurboMode set.
        /// </summary>
        public event EventHandler<RFSPriceRequestEventArgs> RFSPriceRequested;
        /// <summary>
        /// Raised with the main view id when the turbo button is clicked during an active RFS.
        /// </summary>
        public event CancelRFSPriceEventHandler CancelRFSPriceClick;
        public event EventHandler RemoveCcyPairClicked;

        #endregion

        #region member variables

        /// <summary>
        /// Created in CreateSpreadControl and holds the top-of-book and VWAP spread controls. Its
        /// row is moved by UpdateQuickOrderRowContent and its height follows the associated bid
        /// control. It stays null until a spread control is created.
        /// </summary>
        protected SpreadControlsContainer spreadControlsContainer;
        /// <summary>
        /// Shows the spread of the best-price book, set in UpdateAdditionalPriceOnUI. It is cleared
        /// to "--" by ClearPrices.
        /// </summary>
        private SpreadControl tobSpreadControl;
        /// <summary>
        /// VWAP spread controls keyed by book index. Only indexes for which SpreadDisplayRequired
        /// returns true get an entry, and UpdateSpreadOnUI skips the missing keys.
        /// </summary>
        protected Dictionary<int, SpreadControl> vwapSpreadControls;
        /// <summary>
        /// Number of rows built by the last SetBookDepth call. The constructor assigns it through
        /// the property, but no controls exist until SetBookDepth runs.
        /// </summary>
        private int bookDepth;
        /// <summary>
        /// Chooses the layout and which features are wired. It is set before Initialize because
        /// Initialize reads it.
        /// </summary>
        private FXIViews dealingViewType;
        /// <summary>
        /// Index 0 holds the main view id. On the board, index 1 holds the best-price id. GetUID
        /// fills it lazily, and GetViewIds exposes it.
        /// </summary>
        protected Dictionary<int, string> viewIdCollection = new Dictionary<int, string>();
        /// <summary>
        /// Null until the first GetUID call; after that the same id is returned for the life of the
        /// grid.
        /// </summary>
        private string viewId;

        #endregion

        #region  local variables

        /// <summary>
        /// Border brushes swapped by OnGotFocus and OnLostFocus to highlight the focused grid.
        /// </summary>
        private Brush borderNormalColor;
        private Brush borderHighlightColor;
        /// <summary>
        /// Colors applied to the dealt-currency button by SetDealtCcyColor. The base pair comes
        /// from the XAML button in Initialize and is replaced by theme resources in ApplyTheme.
        /// </summary>
        private Brush dealtCcyBaseBackColor;
        private Brush dealtCcyBaseForeColor;
        private Brush dealtCcyTermBackColor;
        private Brush dealtCcyTermForeColor;

        /// <summary>
        /// Delegates created once in Initialize and reused on every dispatcher post.
        /// </summary>
        private UpdateUIDelegate uiUpdater;
        private UpdateUIDelegate additionalPriceUIUpdater;
        private UpdateUIEventHandler benchMarkPriceUIUpdater;

        /// <summary>
        /// Localized proper-case sell and buy captions loaded in Initialize.
        /// </summary>
        protected string sellText = string.Empty;
        protected string buyText = string.Empty;

        /// <summary>
        /// Text of the current currency pair. Most handlers return early while it is null or empty,
        /// which includes HandleConfigurationChange, LoadQuickOrderOptions and
        /// UpdateMaxOrderAmountOverrideButton.
        /// </summary>
        protected string selectedCcyPair;
        /// <summary>
        /// Last validated amount text. GetOrderAmount parses it on demand, so it must hold a string
        /// that Amount accepts.
        /// </summary>
        protected string selectedOrderAmount;

        /// <summary>
        /// Provider list given by the constructor or SetSubscriptionProviderList; derived grids use
        /// it through UpdateProviderLogoControls.
        /// </summary>
        protected List<string> subscriptionProviderList;
        /// <summary>
        /// True while LoadCcyPairs refills the pair combo, so that OnCcyPairSelectionChanged
        /// ignores the selection events raised during the rebuild.
        /// </summary>
        protected bool suspendNotifications;
        /// <summary>
        /// Shared user options. They are fetched in InitializePostLogin and ApplySettings and
        /// re-fetched lazily in UpdateAdditionalPriceDisplayState. Several handlers dereference
        /// them without a null check, so they must be set before prices or orders arrive.
        /// </summary>
        protected Options userOptions;
        /// <summary>
        /// Set when the user accepts an amount above the configured maximum. While it is set, the
        /// override button stays hidden for that amount. HandleOrderAmountChange clears it once the
        /// amount value changes.
        /// </summary>
        private bool userClickedOverrideButton;
        /// <summary>
        /// Read by OnValidationErrorMessageWindowClosed to decide whether to restore the last valid
        /// amount into amountControlValidated.
        /// </summary>
        protected bool amountInvalid;
        private FXIComboBox amountControlValidated;
        /// <summary>
        /// Maximum order size in base currency from the per-pair options. A value of 0 means no
        /// limit, and the override check then never shows the button.
        /// </summary>
        private decimal maxNotionalAmountInBaseCcy;

        /// <summary>
        /// Parsed form of selectedCcyPair. UpdateMaxOrderAmountOverrideButton rebuilds it when its
        /// name no longer matches the selected text.
        /// </summary>
        protected CurrencyPair selectedCurrencyPairObj;
        protected string selectedDealtCcy;
        /// <summary>
        /// Absolute decimal amount in the dealt currency, compared against the maximum after
        /// converting to base currency.
        /// </summary>
        private decimal selectedOrderAmountValue;
        /// <summary>
        /// Mid rate of the last main market book, used to convert term-currency amounts to base
        /// currency.
        /// </summary>
        private decimal midRate;
        /// <summary>
        /// Quick-order request held while an off-market alert is open. It is cleared after it is
        /// submitted or declined, so each request goes out at most once.
        /// </summary>
        private QuickOrderRequestEventArgs quickOrderRequestEventArgs;
        /// <summary>
        /// ESP or RFS. Each update handler drops the events that belong to the other mode.
        /// </summary>
        protected PriceDisplayModes priceDisplayMode;
        /// <summary>
        /// Current step of the turbo RFS flow. Its setter drives HandleRFSViewStateChange.
        /// </summary>
        private RFSViewStates rfsViewState;
        /// <summary>
        /// Pairs whose prices must show as not tradable. ApplyTheme(Grid) matches them against the
        /// pair combo text.
        /// </summary>
        protected List<string> disabledCcyPairs;
        /// <summary>
        /// At most one of each confirmation window is tracked. The Close methods detach the button
        /// handlers before closing and reset the field to null.
        /// </summary>
        protected FXIOrderSubmissionConfirmationWindow ordersubmitConfirmWindow;
        private FXIMidOrderSubmissionConfirmationWindow midOrderSubmitConfigWindow;
        /// <summary>
        /// Copied into every configuration update built by HandleConfigurationChange.
        /// </summary>
        private bool excludeFromPanelLinking;
        private bool enableAdditionalPriceDisplay = true;

        #endregion

        #region constructor

        /// <summary>
        /// Default layout is the board with one row. InitializeComponent must run first because
        /// Initialize hooks events on the XAML controls.
        /// </summary>
        public FXPriceGrid()
        {
            InitializeComponent();
            this.dealingViewType = FXIViews.FXBoard;
            Initialize();
            this.BookDepth = 1;
        }

        /// <summary>
        /// The view type is stored before Initialize, which wires the zoom and remove buttons only
        /// for the board and amount not-found validation only outside the full book. The depth is
        /// applied later by SetBookDepth.
        /// </summary>
        public FXPriceGrid(FXIViews DealingViewType, int BookDepth, List<string> ProviderList)
        {
            InitializeComponent();
            this.dealingViewType = DealingViewType;
            this.subscriptionProviderList = ProviderList;
            Initialize();
            this.BookDepth = BookDepth;
        }

        #endregion

        #region properties

        /// <summary>
        /// Virtual accessors to the XAML controls, so a derived grid can return other controls.
        /// UpdateRFSInputControlsState reaches the pair combo and the dealt-currency button through
        /// them.
        /// </summary>
        public virtual FXIComboBox CcyPairCombo
        {
            get { return comboCcyPair; }
        }

        public virtual Button DealtCcyButton
        {
            get { return btnDealtCcy; }
        }

        public virtual FXIComboBox OrderAmountCombo
        {
            get { return comboOrderAmount; }
        }

        /// <summary>
        /// Stores the mid rate and re-runs the max-size check only when it matters for the result.
        /// </summary>
        protected decimal MidRate
        {
            get { return midRate; }
            set
            {
                // Identical updates are ignored, because every market tick assigns this property.
                if (midRate == value)
                {
                    return;
                }

                decimal previousMidRate = midRate;
                midRate = value;

                // The check re-runs when the rate moves between zero and non-zero, since a zero
                // mid suppresses the button. With a term-currency dealt amount it re-runs on every
                // change, since the base equivalent depends on the rate. For example, with EUR
                // dealt a move from 1.10 to 1.11 does nothing, while with USD dealt it re-checks.
                if (((previousMidRate == 0) && (midRate != 0)) || ((midRate == 0) && (previousMidRate != 0)) ||
                    ((selectedCurrencyPairObj != null) && !string.IsNullOrEmpty(selectedDealtCcy) && (selectedCurrencyPairObj.VariableCurrency == selectedDealtCcy)))
                {
                    UpdateMaxOrderAmountOverrideButton(0);
                }
            }
        }

        /// <summary>
        /// Each assignment re-evaluates the override button, because a change between base and term
        /// currency changes the converted amount.
        /// </summary>
        protected string SelectedDealtCcy
        {
            get { return selectedDealtCcy; }
            set
            {
                selectedDealtCcy = value;
                ValidateMaxOrderAmountOverrideButton();
            }
        }

        /// <summary>
        /// Re-checks on every assignment, even when the value is unchanged.
        /// </summary>
        protected decimal SelectedOrderAmountValue
        {
            get { return selectedOrderAmountValue; }
            set
            {
                selectedOrderAmountValue = value;
                UpdateMaxOrderAmountOverrideButton(0);
            }
        }

        /// <summary>
        /// Re-checks only on a real change. Setting it to true hides the button, because the check
        /// skips showing it once the user has consented.
        /// </summary>
        protected bool UserClickedOverrideButton
        {
            get { return userClickedOverrideButton; }
            set
            {
                if (userClickedOverrideButton != value)
                {
                    userClickedOverrideButton = value;
                    UpdateMaxOrderAmountOverrideButton(0);
                }
            }
        }

        /// <summary>
        /// Assigning a different maximum re-runs the override check. UpdateMaxNotionalAmount also
        /// writes the backing field directly, which skips this check.
        /// </summary>
        protected decimal MaxNotionalAmountInBaseCcy
        {
            get { return maxNotionalAmountInBaseCcy; }
            set
            {
                if (maxNotionalAmountInBaseCcy != value)
                {
                    maxNotionalAmountInBaseCcy = value;
                    ValidateMaxOrderAmountOverrideButton();
                }
            }
        }

        /// <summary>
        /// The setter is protected; the depth is fixed by the constructor and by SetBookDepth.
        /// </summary>
        public int BookDepth
        {
            get { return bookDepth; }
            protected set { bookDepth = value; }
        }

        /// <summary>
        /// A real change clears all prices and re-renders for the new mode; see
        /// HandlePriceDisplayModeChange.
        /// </summary>
        public PriceDisplayModes PriceDisplayMode
        {
            get { return priceDisplayMode; }
            set
            {
                if (priceDisplayMode != value)
                {
                    priceDisplayMode = value;
                    HandlePriceDisplayModeChange();
                }
            }
        }

        /// <summary>
        /// A real change applies the enable and disable rules of the new state in
        /// HandleRFSViewStateChange.
        /// </summary>
        public RFSViewStates RFSViewState
        {
            get { return rfsViewState; }
            set
            {
                if (rfsViewState != value)
                {
                    rfsViewState = value;
                    HandleRFSViewStateChange();
                }
            }
        }

        /// <summary>
        /// The setter always re-evaluates the display state, even when the value is unchanged.
        /// </summary>
        public bool EnableAdditionalPriceDisplay
        {
            get { return enableAdditionalPriceDisplay; }
            set
            {
                enableAdditionalPriceDisplay = value;
                UpdateAdditionalPriceDisplayState();
            }
        }

        public bool ExcludeFromPanelLinking
        {
            get { return excludeFromPanelLinking; }
            set { excludeFromPanelLinking = value; }
        }

        #endregion

        /// <summary>
        /// Returns the live dictionary rather than a copy. It is empty until GetUID has run once.
        /// </summary>
        public Dictionary<int, string> GetViewIds()
        {
            return viewIdCollection;
        }

        /// <summary>
        /// Default pair list from the user options, or an empty list when none are loaded. Derived
        /// grids override it to supply their own list.
        /// </summary>
        protected virtual List<string> GetCcyPairsForLoading()
        {
            Options optionsObj = AppData.OptionsObj as Options;
            if (optionsObj != null)
            {
                return optionsObj.FXIOptionsObj.GetCcyPairList();
            }
            return new List<string>();
        }

        /// <summary>
        /// Rebuilds the pair list and keeps the current selection, without triggering a pair
        /// change.
        /// </summary>
        protected virtual void ReloadCcyPairs()
        {
            string selectedCcyPairText = (comboCcyPair.SelectedItem != null) ? comboCcyPair.SelectedItem.ToString() : null;
            // The handler is detached so that rebuilding and restoring the selection does not
            // reach HandleCcyPairChange and publish a new subscription.
            comboCcyPair.SelectedIndexChanged -= this.OnCcyPairSelectionChanged;
            LoadCcyPairs();
            // The selection is restored by exact text match. If the pair is no longer listed, the
            // selection becomes null.
            comboCcyPair.SelectedItem = comboCcyPair.Items.OfType<string>().Where(i => i.Equals(selectedCcyPairText)).FirstOrDefault();
            comboCcyPair.SelectedIndexChanged += this.OnCcyPairSelectionChanged;
        }

        /// <summary>
        /// Clears the pair combo first; when no options are loaded the combo stays empty.
        /// </summary>
        protected virtual void LoadCcyPairs()
        {
            comboCcyPair.Items.Clear();
            Options optionsObj = AppData.OptionsObj as Options;

            try
            {
                if (optionsObj != null)
                {
                    // Set inside the try so that the finally block always clears it, even if
                    // loading the list throws.
                    suspendNotifications = true;
                    List<string> ccyPairList = GetCcyPairsForLoading();

                    foreach (string value in ccyPairList)
                    {
                        comboCcyPair.Items.Add(value);
                    }
                }
            }
            finally
            {
                suspendNotifications = false;
            }
        }

        /// <summary>
        /// Fills the combos from saved values and publishes the first subscription. It must run
        /// before HandleViewLoad can read the button and amount text.
        /// </summary>
        public void LoadData(string SelectedCcyPairText, string DealtCcyText, string DealtAmount)
        {
            LoadCcyPairs();

            // The saved pair is used only if it is still in the list; its saved dealt currency is
            // then validated by SetDealtCcy.
            if (comboCcyPair.Items.Contains(SelectedCcyPairText))
            {
                comboCcyPair.SelectedItem = selectedCcyPair = SelectedCcyPairText;
                SetDealtCcy(DealtCcyText);
            }
            else
            {
                // Otherwise the first listed pair is used with its base currency. The saved amount
                // is dropped so the first configured amount is used instead.
                comboCcyPair.SelectedIndex = 0;
                selectedCcyPair = comboCcyPair.Text;

                CurrencyPair ccyPair = new CurrencyPair(selectedCcyPair);
                SetDealtCcy(ccyPair.BaseCurrency);
                DealtAmount = string.Empty;
            }

            // Fills the amount list for the chosen pair and applies the saved amount if it parses.
            LoadOrderAmountCombo(DealtAmount);

            // The ladder builds its rows here; the board builds its single row in
            // InitializePostLogin.
            if (dealingViewType == FXIViews.PriceLadder)
            {
                SetBookDepth(BookDepth);
            }

            // Runs last, because it reads the pair, the dealt currency and the amount set above.
            HandleViewLoad();
        }

        /// <summary>
        /// Finishes setup once user options and permissions exist. It builds the price rows,
        /// initializes them and attaches to the static data events. Each event uses a
        /// remove-then-add pattern, so a repeated call leaves a single subscription.
        /// </summary>
        public void InitializePostLogin()
        {
            userOptions = AppData.OptionsObj as Options;
            selectedCcyPair = comboCcyPair.SelectedItem as string;

            // Creates the price and spread controls for the current depth. The initialization
            // loops below work on these controls.
            SetBookDepth(BookDepth);

            try
            {
                // Removing first makes a second call harmless, since removing a handler that is
                // not attached does nothing.
                ESPMarketDataBookCollection.MarketBookUpdateAvailable -= OnMarketBookUpdateAvailable;
            }
            finally
            {
                ESPMarketDataBookCollection.MarketBookUpdateAvailable += OnMarketBookUpdateAvailable;
            }

            // Initializes every price control in both containers and applies the rules for
            // provider names and bid/offer labels.
            InitializePostLogin(tobPriceControlContainer);
            InitializePostLogin(bookDepthPriceControlContainer);

            midRateControl.Initialize();
            SubscribeToControlEvents();

            // The quick-order controls are fixed to their sides here; UpdateUI later feeds them
            // the top-of-book rate of that side.
            bidQuickOrderControl.InitializePostLogin();
            offerQuickOrderControl.InitializePostLogin();
            bidQuickOrderControl.Side = BidOffer.Bid;
            offerQuickOrderControl.Side = BidOffer.Offer;

            // Without the spread permission, the top-of-book spread is turned off through
            // UpdateAdditionalPriceDisplayState and every VWAP spread control is collapsed.
            bool spreadDisplayPermissionExists = true;
            if (!AppData.UserPermissionsObj.DisplayPriceSpread)
            {
                spreadDisplayPermissionExists = false;
                UpdateAdditionalPriceDisplayState();
            }

            foreach (SpreadControl sc in vwapSpreadControls.Values)
            {
                if ((sc != null) && !spreadDisplayPermissionExists)
                {
                    sc.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            // Benchmark prices feed the mid-rate control, which exists only in the board and
            // ladder layouts.
            if ((dealingViewType == FXIViews.FXBoard) || (dealingViewType == FXIViews.PriceLadder))
            {
                try
                {
                    BenchmarkDataStore.GetInstance().BenchmarkPriceUpdateAvailable -= this.OnBenchmarkPriceUpdateAvailable;
                }
                finally
                {
                    BenchmarkDataStore.GetInstance().BenchmarkPriceUpdateAvailable += this.OnBenchmarkPriceUpdateAvailable;
                }
            }

            // RFS prices are shown only on the board, where the turbo button is available.
            if (dealingViewType == FXIViews.FXBoard)
            {
                try
                {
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
        }

        /// <summary>
        /// Only the top-of-book controls carry buy and sell labels; depth rows are not changed.
        /// </summary>
        public void DisplayBuySellLabels(bool Display)
        {
            for (int index = 0; index < tobPriceControlContainer.Children.Count; index++)
            {
                if (tobPriceControlContainer.Children[index] is FXPriceControlBase)
                {
                    FXPriceControlBase priceControl = (tobPriceControlContainer.Children[index] as FXPriceControlBase);
                    if (priceControl != null)
                    {
                        priceControl.DisplayBuySellLabels(Display);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a request state from the RFS flow onto the view state. Every terminal state returns
        /// the grid to None, which switches back to ESP. States not listed leave the view
        /// unchanged.
        /// </summary>
        public void SetRFSViewState(RFSRequestStates RFSRequestState)
        {
            switch (RFSRequestState)
            {
                case RFSRequestStates.Streaming:
                    RFSViewState = RFSViewStates.Active;
                    break;

                case RFSRequestStates.AwaitingTradeResult:
                    RFSViewState = RFSViewStates.TradePending;
                    break;

                case RFSRequestStates.Cancelled:
                case RFSRequestStates.Expired:
                case RFSRequestStates.Ignored:
                case RFSRequestStates.RFSError:
                case RFSRequestStates.Completed:
                    RFSViewState = RFSViewStates.None;
                    break;
            }
        }

        #region public

        /// <summary>
        /// A null element is ignored, so the ticker column keeps its XAML width.
        /// </summary>
        public void AddTickerUI(UIElement TikcerViewUIElement)
        {
            if (TikcerViewUIElement == null)
            {
                return;
            }

            tickerColumn.Width = TICKER_VIEW_WIDTH;            
            tickerViewContainer.Child = TikcerViewUIElement;
        }

        /// <summary>
        /// Shows or hides the mid-rate control and both quick-order controls together. It then
        /// re-lays out the top-of-book controls: they move to row 1 with a span of 1 while the mid
        /// control is visible, and back to row 0 with a span of 2 otherwise.
        /// </summary>
        public void EnableMidOrderEntry(bool Enable)
        {
            if (Enable)
            {
                midRateControl.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                midRateControl.Visibility = System.Windows.Visibility.Collapsed;
            }

            EnableQuickOrderEntry(Enable);
            UpdateQuickOrderRowContent();
        }

        private void EnableQuickOrderEntry(bool Enable)
        {
            if (Enable)
            {
                bidQuickOrderControl.Visibility = System.Windows.Visibility.Visible;
                offerQuickOrderControl.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                bidQuickOrderControl.Visibility = System.Windows.Visibility.Collapsed;
                offerQuickOrderControl.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The button's Tag holds the current state. A request for the same state does nothing. The
        /// first call always applies, because Tag starts as null.
        /// </summary>
        public void UpdateZoomButtonState(PriceGridControlStates NewState)
        {
            if (buttonZoomToggle.Tag != null)
            {
                PriceGridControlStates currentState = (PriceGridControlStates)buttonZoomToggle.Tag;
                if (currentState == NewState)
                {
                    return;
                }
            }

            buttonZoomToggle.Tag = NewState;
            switch (NewState)
            {
                case PriceGridControlStates.Maximized:
                    ToolTipService.SetToolTip(buttonZoomToggle, TOOLTIP_ZOOM_OUT);
                    buttonZoomToggle.Content = Application.Current.Resources["imageZoomOut"] as BitmapImage;
                    break;

                case PriceGridControlStates.Normal:
                    ToolTipService.SetToolTip(buttonZoomToggle, TOOLTIP_ZOOM_IN);
                    buttonZoomToggle.Content = Application.Current.Resources["imageZoomIn"] as BitmapImage;
                    break;
            }
        }

        /// <summary>
        /// Stores the list and lets a derived grid refresh its provider logos; the base hook is
        /// empty.
        /// </summary>
        public void SetSubscriptionProviderList(List<string> ProviderList)
        {
            this.subscriptionProviderList = ProviderList;
            UpdateProviderLogoControls();
        }

        /// <summary>
        /// Decides whether the top-of-book controls show the extra best-price pips and whether the
        /// spread shows beside them.
        /// </summary>
        private void UpdateAdditionalPriceDisplayState()
        {
            if (userOptions == null)
            {
                userOptions = AppData.OptionsObj as Options;
            }

            bool additionalPriceDisplayRequired = false;
            // Extra prices appear only while streaming ESP on the board and only when the user
            // options ask for the top-of-book price on the board.
            if ((priceDisplayMode == PriceDisplayModes.ESP) && (dealingViewType == FXIViews.FXBoard) &&
                (userOptions != null) && (userOptions.FXIOptionsObj != null))
            {
                additionalPriceDisplayRequired = userOptions.FXIOptionsObj.ShowTopOfBookPriceOnBoard ? true : false;
            }

            // The spread additionally needs the display-spread permission. Without it, the extra
            // price can show with no spread.
            bool spreadDisplayRequired = additionalPriceDisplayRequired;
            if (spreadDisplayRequired && (!AppData.UserPermissionsObj.DisplayPriceSpread))
            {
                spreadDisplayRequired = false;
            }

            // Null until CreateSpreadControl has run, for example before SetBookDepth.
            if (spreadControlsContainer != null)
            {
                spreadControlsContainer.EnableTOBSpreadDisplay(spreadDisplayRequired);            
            }

            for (int index = 0; index < tobPriceControlContainer.Children.Count; index++)
            {
                FXPriceControlBase priceControl = (tobPriceControlContainer.Children[index] as FXPriceControlBase);
                if (priceControl != null)
                {
                    priceControl.EnableAdditionalPriceDisplay(additionalPriceDisplayRequired, spreadDisplayRequired);
                }
            }
        }

        /// <summary>
        /// An empty amount returns zero, which HandleConfigurationChange treats as "do not
        /// publish". The base ignores BookIndex; derived grids with amounts per row override this.
        /// </summary>
        public virtual Amount GetOrderAmount(int BookIndex)
        {
            if (string.IsNullOrEmpty(selectedOrderAmount))
            {
                return new Amount(0m);
            }
            // The second argument decides whether a bare number gets an automatic unit suffix,
            // based on the user options and the pair.
            Amount orderAmountObj = new Amount(selectedOrderAmount, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions,selectedCcyPair));
            return orderAmountObj;
        }

        /// <summary>
        /// Switches to a listed pair and resets the dealt currency to the pair's base currency.
        /// Unknown pairs and the pair already selected are ignored.
        /// </summary>
        public void ChangeCcyPair(string CcyPairText)
        {
            string selectedText = comboCcyPair.SelectedItem as string;
            if (selectedText == CcyPairText)
            {
                return;
            }

            if (comboCcyPair.Items.Contains(CcyPairText))
            {
                comboCcyPair.SelectedItem = CcyPairText;
                SetDealtCcy(null);
            }
        }

        /// <summary>
        /// Re-renders the typed amount after a change of number format.
        /// </summary>
        public virtual void HandleNumberFormattingChange()
        {
            if (comboOrderAmount.EditableTextBox != null)
            {
                string dealtAmount = comboOrderAmount.EditableTextBox.Text;

                // If the amount cannot be reformatted, it is replaced with the default spot deal
                // size for the pair.
                if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref dealtAmount))
                {
                    if (comboOrderAmount.EditableTextBox.Text != dealtAmount)
                    {
                        comboOrderAmount.EditableTextBox.Text = dealtAmount;
                        selectedOrderAmount = dealtAmount;
                    }
                }
                else
                {
                    string selectedCcyPairText = comboCcyPair.Text;
                    string defaultOrderAmt = userOptions.FXIOptionsObj.GetDealSize(selectedCcyPairText, "SPOT", BrameVan.Portable.Finance.TradeSide.Deal,false);
                    comboOrderAmount.EditableTextBox.Text = defaultOrderAmt;
                    selectedOrderAmount = defaultOrderAmt;
                }
            }

            // Forgets the remembered last valid text, which was held in the old format.
            comboOrderAmount.ClearLastValidSelectedText();
           
        }

        /// <summary>
        /// Re-applies the user options after they change. It keeps the pair, rewrites a bare amount
        /// when automatic unit shortcuts are on, reloads the amount list and refreshes the limits
        /// and order controls that depend on the options.
        /// </summary>
        public virtual void ApplySettings()
        {
            // Runs first so the pair list matches the new options before the amount is checked
            // against the pair.
            ReloadCcyPairs();

            userOptions = AppData.OptionsObj as Options;
            userOptions.FXIOptionsObj.GetFXICcyPairOptions(comboCcyPair.Text);

            // Only amounts without a billion, million or thousand suffix are re-validated, since
            // validation may add a unit. A suffixed amount is left as typed.
            if (!userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts)
            {
                string amount = comboOrderAmount.EditableTextBox.Text;

                if ((!string.IsNullOrEmpty(amount)) && (!amount.EndsWith(Amount.UOMBillion.Symbol))
                    && (!amount.EndsWith(Amount.UOMMillion.Symbol))
                    && (!amount.EndsWith(Amount.UOMThousand.Symbol)))
                {
                    string amountErrorString = string.Empty;
                    if (InputValidator.ValidateAmount(ref amount, false, selectedCcyPair, out amountErrorString))
                    {
                        if (amount != comboOrderAmount.EditableTextBox.Text)
                        {
                            comboOrderAmount.Text = amount;
                            selectedOrderAmount = amount;
                        }
                    }
                }
            }

            // Type-ahead search in the amount combo follows the same automatic-shortcut option.
            comboOrderAmount.IsTextSearchEnabled = !(userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts);

            // The amount resets to the default only if the options ask for it after price taking
            // and the grid is not in RFS, where the amount of the open request must stay.
            bool resetOrderAmountCombo = userOptions.RevertToDefaultSizeAfterPriceTaking();
            if (priceDisplayMode == PriceDisplayModes.RFS)
            {
                resetOrderAmountCombo = false;
            }
            LoadOrderAmountCombo(resetOrderAmountCombo);

            // The new options may change the pair's maximum order size, which in turn changes the
            // override check.
            UpdateMaxNotionalAmount();
            LoadQuickOrderOptions();
            UpdateMidRateControlTradingState();

            UpdateAdditionalPriceDisplayState();
        }

        /// <summary>
        /// Blanks all prices and spreads, clears the mid price and marks both quick-order controls
        /// as having no rate.
        /// </summary>
        public virtual void ClearPrices()
        {
            ClearPrices(tobPriceControlContainer);
            ClearPrices(bookDepthPriceControlContainer);

            foreach (SpreadControl spreadControl in vwapSpreadControls.Values)
            {
                if (spreadControl == null)
                {
                    return;
                }

                spreadControl.SetSpread("--", false);
            }

            if (tobSpreadControl != null)
            {
                tobSpreadControl.SetSpread("--", false);
            }

            if (midRateControl != null)
            {
                midRateControl.ClearPrice();
            }

            // A zero market rate with RateAvailable false keeps the quick-order controls from
            // using a stale price.
            bidQuickOrderControl.MarketRate = 0;
            offerQuickOrderControl.MarketRate = 0;
            bidQuickOrderControl.RateAvailable = false;
            offerQuickOrderControl.RateAvailable = false;
        }

        /// <summary>
        /// Re-reads every themed brush and style. Any exception is swallowed so that a missing
        /// resource cannot break the view, and ReregisterEvents still runs from the finally block.
        /// </summary>
        public virtual void ApplyTheme()
        {
            try
            {
                borderNormalColor = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
                borderHighlightColor = Application.Current.Resources["pgHeaderHighlightBackground"] as SolidColorBrush;

                dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
                dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;

                priceGridBorder.BorderBrush = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
                try
                {
                    Thickness pgBorderThickness = new Thickness(Convert.ToDouble(Application.Current.Resources["pgBorderThickness"]));
                    priceGridBorder.BorderThickness = pgBorderThickness;
                }
                catch { }
                gridHeader.Background = Application.Current.Resources["pgHeaderNormalBackground"] as SolidColorBrush;

                comboCcyPair.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
                comboCcyPair.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

                comboOrderAmount.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
                comboOrderAmount.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboOrderAmount.ItemContainerStyle = Application.Current.Resources["FXComboDealtAmountItemStyle"] as Style;

                comboOrderAmount.TextBoxStyle = Application.Current.Resources["Win8ComboTextStyle"] as Style;

                valueDateTextBlock.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
                btnAmountOverride.Style = Application.Current.Resources["FXIOverrideButtonStyle"] as Style;

                btnDealtCcy.Style = Application.Current.Resources["FXIDealtCcyButtonStyle"] as Style;
                btnDealtCcy.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                // The base-currency colors now come from the theme and replace the XAML colors
                // captured in Initialize.
                dealtCcyBaseBackColor = Application.Current.Resources["FXIDealtCcyButtonBackColor"] as SolidColorBrush;
                dealtCcyBaseForeColor = Application.Current.Resources["FXIDealtCcyButtonForeColor"] as SolidColorBrush;
                // The button colors are chosen by comparing the button text with the base currency
                // of the selected pair.
                bool baseCcySelected = true;
                CurrencyPair ccypairObj = new CurrencyPair(selectedCcyPair);
                if (btnDealtCcy.Content.ToString() != ccypairObj.BaseCurrency)
                {
                    baseCcySelected = false;
                }
                SetDealtCcyColor(baseCcySelected);

                priceGridContainer.Background = Application.Current.Resources["pgBackground"] as SolidColorBrush;

                if (tobSpreadControl != null)
                {
                    tobSpreadControl.ApplyTheme();
                    SolidColorBrush spreadControlColor = Application.Current.Resources["pscTOBBackground"] as SolidColorBrush;
                    tobSpreadControl.SetBackground(spreadControlColor);
                }

                bidQuickOrderControl.ApplyTheme();
                midRateControl.ApplyTheme();
                offerQuickOrderControl.ApplyTheme();

                ApplyTheme(tobPriceControlContainer);
                ApplyTheme(bookDepthPriceControlContainer);

                // Every VWAP spread control is themed. A null entry would throw here, and that is
                // swallowed by the outer catch.
                foreach (SpreadControl spreadControl in vwapSpreadControls.Values)
                {
                    spreadControl.ApplyTheme();
                }

                labelDealtCcy.Foreground = Application.Current.Resources["oepTextForeColor"] as SolidColorBrush;

                buttonZoomToggle.Style = Application.Current.Resources["FXIImageButton"] as Style;
                buttonRemoveCcyPair.Style = Application.Current.Resources["FXIImageButton"] as Style;
            }
            catch (Exception)
            {
            }
            finally
            {
                // The amount combo is re-initialized after a theme change even when theming
                // failed.
                ReregisterEvents();
            }
        }

        /// <summary>
        /// Stores the disabled pairs and re-applies the trading state to every price control.
        /// </summary>
        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            disabledCcyPairs = DisabledCcyPairs;
            UpdateTradingState();
        }

        /// <summary>
        /// Re-posts itself to the UI thread when called from another thread. ApplyTheme(Grid) then
        /// pushes TradingDisabled and the display mode into every price control.
        /// </summary>
        protected virtual void UpdateTradingState()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(UpdateTradingState));
                return;
            }			

            ApplyTheme(tobPriceControlContainer);
            ApplyTheme(bookDepthPriceControlContainer);
        }

        /// <summary>
        /// A provider change is published like any other configuration change, for the main row
        /// only.
        /// </summary>
        public virtual void HandlePreferredProviderChange()
        {
            HandleConfigurationChange(DealingViewConfigProperties.Providers, GetUID(0), 0);
        }

        /// <summary>
        /// Marshals to the UI thread before touching the amount combo.
        /// </summary>
        private void ReregisterEvents()
        {
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new UpdateUIEventHandler(ReregisterEvents));
                return;
            }			

            comboOrderAmount.InitializeControl();
        }

        /// <summary>
        /// Detaches from the static data events under the same view-type conditions used to attach
        /// them, and closes any open confirmation windows. Without this, the static collections
        /// keep calling into the grid.
        /// </summary>
        public void ReleaseResources()
        {
            ESPMarketDataBookCollection.MarketBookUpdateAvailable -= OnMarketBookUpdateAvailable;
            if ((dealingViewType == FXIViews.FXBoard) || (dealingViewType == FXIViews.PriceLadder))
            {
                BenchmarkDataStore.GetInstance().BenchmarkPriceUpdateAvailable -= this.OnBenchmarkPriceUpdateAvailable;
            }

            if (dealingViewType == FXIViews.FXBoard)
            {
                RFSMarketDataBookCollection.RFSPriceUpdateAvailable -= OnRFSPriceUpdateAvailable;
            }

            if (midOrderSubmitConfigWindow != null)
            {
                CloseMidOrderSubmitConfirmWindow();
            }

            if (ordersubmitConfirmWindow != null)
            {
                CloseOrdersubmitConfirmWindow();
            }
        }

        #endregion

        /// <summary>
        /// The remove and zoom buttons share the header. Showing remove hides zoom; hiding remove
        /// brings zoom back only on the board.
        /// </summary>
        public void ChangeRemoveCcyPairOption(Visibility Visibility)
        {
            buttonRemoveCcyPair.Visibility = Visibility;
            if (Visibility == System.Windows.Visibility.Visible)
            {
                buttonZoomToggle.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                if (dealingViewType == FXIViews.FXBoard)
                {
                    buttonZoomToggle.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        #region  protected members

        /// <summary>
        /// Returns the subscription id of a row and creates the ids on the first call.
        /// </summary>
        protected virtual string GetUID(int BookIndex)
        {
            if (!string.IsNullOrEmpty(viewId))
            {
                // On the board, index 1 is the best-price view; every other index shares the main
                // id.
                if ((dealingViewType == FXIViews.FXBoard) && (BookIndex != 0))
                {
                    return viewIdCollection[BookIndex];
                }
                return viewId;
            }

            // Create a new ID
            viewIdCollection.Clear();

            // A new id is created only while viewId is empty. For example, a new id "X" gives {0:
            // "X"} and, on the board, {1: "X-BP"}.
            viewId = CommonUtils.CreateUniqueViewIdentifier();
            viewIdCollection[0] = viewId;

            if (dealingViewType == FXIViews.FXBoard)
            {
                viewIdCollection[1] = viewId + BEST_PRICE_VIEW_SUFFIX;
            }

            return viewId;
        }

        /// <summary>
        /// Empty hooks in the base grid. SetBookDepth calls CreateOrderAmountControls for every row
        /// so that derived grids can add controls for each row.
        /// </summary>
        protected virtual void SetProviderLogoColumnWidth()
        {

        }

        protected virtual void CreateProviderLogoControl(int RowIndex, int BookIndex)
        {
            
        }

        protected virtual void UpdateProviderLogoControls()
        {
            
        }

        protected virtual void CreateOrderAmountControls(int RowIndex, int BookIndex)
        {
        }

        protected virtual void SetOrderAmountColumnWidth()
        {
            
        }

        /// <summary>
        /// Creates the bid or offer control of one row: top-of-book types for row 0 and depth types
        /// for the other rows.
        /// </summary>
        protected virtual FXPriceControlBase CreatePriceControl(bool TopOfTheBookControl,string UniqueId, bool BidControl, int BookIndex)
        {
            FXPriceControlBase priceControl = null;

            if (BidControl)                     
            {
                if (TopOfTheBookControl)
                {
                    priceControl = new FXBidPriceControlTop(UniqueId, BidControl, BookIndex);
                    if (this.dealingViewType == FXIViews.PriceLadder)
                    {
                        priceControl.Margin = BID_COLUMN_MARGIN;
                    }
                    else
                    {
                        priceControl.Margin = BID_COLUMN_MARGIN;
                        // Top-of-book controls outside the ladder hide their total size.
                        priceControl.HideTotalSize(true);
                    }
                }
                else
                {
                    // Depth controls use the margin without a top edge so ladder rows stack
                    // tightly.
                    priceControl = new FXBidPriceControlDepth(UniqueId, BidControl, BookIndex);
                    priceControl.Margin = FULL_BOOK_LADDER_BID_COLUMN_MARGIN;
                }
            }
            else
            {
                if (TopOfTheBookControl)
                {
                    priceControl = new FXOfferPriceControlTop(UniqueId, BidControl, BookIndex);
                    if (this.dealingViewType == FXIViews.PriceLadder)
                    {
                        priceControl.Margin = OFFER_COLUMN_MARGIN;
                    }
                    else
                    {
                        priceControl.Margin = OFFER_COLUMN_MARGIN;
                        priceControl.HideTotalSize(true);
                    }
                }
                else
                {
                    priceControl = new FXOfferPriceControlDepth(UniqueId, BidControl, BookIndex);
                    priceControl.Margin = FULL_BOOK_LADDER_OFFER_COLUMN_MARGIN;
                }
            }

            return priceControl;
        }

        /// <summary>
        /// Creates the spread pair for a row that needs one: a top-of-book spread and a VWAP spread
        /// in one container. The container is laid over the bid and offer columns of the
        /// top-of-book grid.
        /// </summary>
        protected virtual void CreateSpreadControl(int BookIndex, FXPriceControlBase AssociatedPriceControl)
        {
            if (!SpreadDisplayRequired(BookIndex))
            {
                return;
            }

            // Each call replaces tobSpreadControl and spreadControlsContainer, so the latest row
            // that needs a spread owns them.
            tobSpreadControl = new SpreadControl();
            SolidColorBrush spreadControlColor = Application.Current.Resources["pscTOBBackground"] as SolidColorBrush;
            tobSpreadControl.SetBackground(spreadControlColor);
            tobSpreadControl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            tobSpreadControl.Margin = new Thickness(0, 1, 0, 1);

            SpreadControl vwapSpreadControl = new SpreadControl();
            vwapSpreadControl.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            vwapSpreadControl.Margin = new Thickness(0, 0, 0, 2);
            vwapSpreadControls[BookIndex] = vwapSpreadControl;

            // The container spans two rows and both columns, the same area the top-of-book
            // controls cover in AddPriceControls.
            spreadControlsContainer = new SpreadControlsContainer();
            Grid.SetRow(spreadControlsContainer, BookIndex);
            Grid.SetRowSpan(spreadControlsContainer, 2);
            Grid.SetColumn(spreadControlsContainer, 0);
            Grid.SetColumnSpan(spreadControlsContainer, 2);

            spreadControlsContainer.tobSpreadContainer.Child = tobSpreadControl;
            spreadControlsContainer.vwapSpreadContainer.Child = vwapSpreadControl;

            tobPriceControlContainer.Children.Add(spreadControlsContainer);

            // The container's height follows the bid control's height from then on; see
            // OnPriceControlAssociatedWithSpreadControlSizeChanged.
            AssociatedPriceControl.SizeChanged += OnPriceControlAssociatedWithSpreadControlSizeChanged;
        }

        /// <summary>
        /// By default only the top-of-book row gets a spread.
        /// </summary>
        protected virtual bool SpreadDisplayRequired(int BookIndex)
        {
            return (BookIndex == 0);
        }

        /// <summary>
        /// The board subscribes to the top of the book and the ladder to the full book. Any other
        /// view type keeps the default, the top.
        /// </summary>
        protected MarketDataViewTypes GetMarkettDataViewType()
        {
            MarketDataViewTypes marketDataViewType = MarketDataViewTypes.Top;

            switch (dealingViewType)
            {
                case FXIViews.FXBoard:
                    marketDataViewType = MarketDataViewTypes.Top;
                    break;

                case FXIViews.PriceLadder:
                    marketDataViewType = MarketDataViewTypes.FullBook;
                    break;

                default:
                    break;
            }

            return marketDataViewType;
        }

        /// <summary>
        /// In test mode with a preferred provider, the subscription is limited to that provider. A
        /// null return leaves the provider list of the update untouched.
        /// </summary>
        protected virtual List<string> GetProvidersForSubscription(int RowIndex)
        {
            if (AppData.UserPermissionsObj.EnableTestMode && !String.IsNullOrEmpty(userOptions.FXIOptionsObj.TestModePreferredProvider))
            {
                return new List<string>() { userOptions.FXIOptionsObj.TestModePreferredProvider };
            }
            return null;
        }

        /// <summary>
        /// Captures the current pair, dealt currency and amount, then publishes the first
        /// subscription.
        /// </summary>
        protected virtual void HandleViewLoad()
        {
            selectedCurrencyPairObj = new CurrencyPair(selectedCcyPair);
            SelectedDealtCcy = btnDealtCcy.Content as string;
            // The amount is parsed without automatic unit suffixes, so text such as "5" stays 5
            // rather than gaining a unit.
            Amount orderAmount = new Amount(comboOrderAmount.EditableTextBox.Text, false);
            selectedOrderAmount = orderAmount.AbbreviatedAmount;
            SelectedOrderAmountValue = orderAmount.AbsoluteDecimalAmount;

            // This local hides the field of the same name, so the field is not updated here.
            Options userOptions = AppData.OptionsObj as Options;
            if (userOptions != null)
            {
                comboOrderAmount.IsTextSearchEnabled = !(userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts);
            }

            // Published after the setters above, because HandleConfigurationChange reads the
            // amount through GetOrderAmount.
            HandleConfigurationChange(DealingViewConfigProperties.ViewLoad, GetUID(0), 0);
            UpdateMaxNotionalAmount();
            LoadQuickOrderOptions();
            UpdateTurboButtonVisibility();
        }

        /// <summary>
        /// Publishes the new pair, then resets the amount list to the pair's default sizes.
        /// </summary>
        protected virtual void HandleCcyPairChange()
        {
            // This call uses selectedCcyPair directly, so the cached pair object updated below is
            // not needed for it.
            HandleConfigurationChange(DealingViewConfigProperties.CcyPair, GetUID(0), 0);
            selectedCurrencyPairObj = new CurrencyPair(selectedCcyPair);
            // Reset forces the first configured amount and publishes it again through
            // HandleOrderAmountChange.
            LoadOrderAmountCombo(true);
            UpdateMaxNotionalAmount();
            LoadQuickOrderOptions();
        }

        /// <summary>
        /// Publishes the new amount and clears the user's max-size consent when the amount value
        /// changed.
        /// </summary>
        protected virtual void HandleOrderAmountChange()
        {
            HandleConfigurationChange(DealingViewConfigProperties.DealtAmount, GetUID(0), 0);
            // For example, consent given for 10M is dropped when the amount becomes 20M, and the
            // override button can show again.
            if (selectedOrderAmountValue != GetOrderAmount(0).AbsoluteDecimalAmount)
            {
                UserClickedOverrideButton = false;
            }
            SelectedOrderAmountValue = GetOrderAmount(0).AbsoluteDecimalAmount;
        }

        protected virtual void HandleDealtCcyChange()
        {
            HandleConfigurationChange(DealingViewConfigProperties.DealtCcy, GetUID(0), 0);
            SelectedDealtCcy = btnDealtCcy.Content as string;
        }

        /// <summary>
        /// Handles RFS price updates, which arrive on the RFS source's thread.
        /// </summary>
        protected virtual void OnRFSPriceUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
        {
            // Ignored while streaming ESP, because the RFS book would overwrite the ESP prices.
            if (priceDisplayMode == PriceDisplayModes.ESP)
            {
                return;
            }
            string displayDataViewId = GetUID(0);
            if (!UpdatedViewIds.ContainsKey(displayDataViewId))
            {
                return;
            }
            MarketDataBook marketDataBook = DataSrcHolder.GetRFSInstance().GetMarketDataBookByViewId(displayDataViewId);
            if (marketDataBook == null)
            {
                return;
            }
            // Prices freeze while a trade result is pending, so the user sees the price that was
            // dealt on.
            if (rfsViewState == RFSViewStates.TradePending)
            {
                return;
            }
            // Rendering is posted to the dispatcher that owns the price controls.
            priceControlContainer.Dispatcher.BeginInvoke(uiUpdater, marketDataBook);
        }

        /// <summary>
        /// Handles ESP book updates. The main view id feeds the price controls. On the board, the
        /// best-price id feeds the extra pips and the top-of-book spread.
        /// </summary>
        protected virtual void OnMarketBookUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
        {
            if (priceDisplayMode == PriceDisplayModes.RFS)
            {
                return;
            }
            // The updated-id dictionary is checked first, so books of other grids are never
            // fetched.
            string displayDataViewId = GetUID(0);
            if (UpdatedViewIds.ContainsKey(displayDataViewId))
            {
                MarketDataBook marketDataBook = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(displayDataViewId);
                if (marketDataBook == null)
                {
                    return;
                }
                priceControlContainer.Dispatcher.BeginInvoke(uiUpdater, marketDataBook);
            }

            // On the board this returns the best-price id, while the other layouts get the main id
            // again, which the board-only condition excludes.
            displayDataViewId = GetUID(1);
            if ((dealingViewType == FXIViews.FXBoard) && UpdatedViewIds.ContainsKey(displayDataViewId))
            {
                MarketDataBook bestPriceMarketDataBook = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(displayDataViewId);

                if (bestPriceMarketDataBook == null)
                {
                    return;
                }
                priceControlContainer.Dispatcher.BeginInvoke(additionalPriceUIUpdater, bestPriceMarketDataBook);
            }
        }

        /// <summary>
        /// Picks the rate at the control's book index from the control's side. It returns null when
        /// that side has no rates or fewer than BookIndex+1, for example index 3 with three bid
        /// rates.
        /// </summary>
        protected virtual DataSrcRate GetMarketData(MarketDataBook MarketDataBookObj, FXPriceControlBase PriceControl)
        {
            DataSrcRate marketData = null;

            if (PriceControl.IsBidControl)
            {
                if ((MarketDataBookObj.BidRates != null) && ((MarketDataBookObj.BidRates.Count) > PriceControl.BookIndex))
                {
                    marketData = MarketDataBookObj.BidRates[PriceControl.BookIndex];
                }
            }
            else
            {
                if ((MarketDataBookObj.OfferRates != null) && ((MarketDataBookObj.OfferRates.Count) > PriceControl.BookIndex))
                {
                    marketData = MarketDataBookObj.OfferRates[PriceControl.BookIndex];
                }
            }

            return marketData;
        }

        /// <summary>
        /// Posts a benchmark refresh only when the selected pair is among the updated pairs and the
        /// grid is not in RFS mode.
        /// </summary>
        protected virtual void OnBenchmarkPriceUpdateAvailable(object sender, BenchmarkPriceUpdateEventArgs e)
        {
            if (e == null || e.UpdatedCcyPairs == null)
            {
                return;
            }

            if (!e.UpdatedCcyPairs.Contains(selectedCcyPair))
            {
                return;
            }
            if (priceDisplayMode == PriceDisplayModes.RFS)
            {
                return;
            }
            priceControlContainer.Dispatcher.BeginInvoke(benchMarkPriceUIUpdater);
        }

        /// <summary>
        /// Shows the benchmark mid for the pair in the mid-rate control and refreshes an open
        /// mid-order confirmation window. With no benchmark price, the control is cleared.
        /// </summary>
        protected virtual void UpdateBenchMarkUI()
        {
            DisplayFXBenchmarkPrice fxigPrice = BenchmarkDataStore.GetInstance().GetFXBenchmarkPrice(FXBenchmarkPriceSources.PRMPFXIG, selectedCcyPair);
            if (fxigPrice != null)
            {
                midRateControl.UpdatePrice(fxigPrice);
            }
            else
            {
                midRateControl.ClearPrice();
            }

            if (midOrderSubmitConfigWindow != null)
            {
                midOrderSubmitConfigWindow.UpdatePrice();
            }
        }

        /// <summary>
        /// Returns the configured buy and sell sizes for the pair, with empty entries removed. It
        /// returns an empty list when there is no pair or no options.
        /// </summary>
        protected virtual List<string> GetConfiguredOrderAmounts(string CcyPair)
        {
            List<string> dealSizeList = new List<string>();

            if (string.IsNullOrEmpty(CcyPair) || (userOptions == null))
            {
                return dealSizeList;
            }

            List<string> configuredOrderAmounts = userOptions.FXIOptionsObj.GetBuySellSizes(CcyPair);
            foreach (string amount in configuredOrderAmounts)
            {
                if (!string.IsNullOrEmpty(amount))
                {
                    dealSizeList.Add(amount);
                }
            }

            return dealSizeList;
        }

        /// <summary>
        /// Rebuilds the amount list for selectedCcyPair and applies DealtAmount when it is valid.
        /// Otherwise the first configured amount is selected.
        /// </summary>
        protected virtual void LoadOrderAmountCombo(string DealtAmount)
        {
            comboOrderAmount.Items.Clear();

            List<string> configuredOrderAmounts = GetConfiguredOrderAmounts(selectedCcyPair);

            foreach (string amount in configuredOrderAmounts)
            {
                comboOrderAmount.Items.Add(amount);
            }

            string amountErrorString = string.Empty;
            // Amount.IsValid may normalize DealtAmount through ref before it is written to the
            // combo.
            if (!string.IsNullOrEmpty(DealtAmount) && (Amount.IsValid(ref DealtAmount,false, out amountErrorString)))
            {
                if (comboOrderAmount.EditableTextBox != null)
                {
                    comboOrderAmount.EditableTextBox.Text = DealtAmount;
                }

                comboOrderAmount.Text = DealtAmount;
            }
            else
            {
                comboOrderAmount.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Used when the pair or options change. It reloads the list for the pair in the combo, and
        /// with Reset it selects the first amount and republishes. It does nothing until options
        /// and the editable text box exist.
        /// </summary>
        private void LoadOrderAmountCombo(bool Reset)
        {
            if ((userOptions == null) || (comboOrderAmount.EditableTextBox == null))
            {
                return;
            }

            // The combo text is used here, which may differ from selectedCcyPair while a pair
            // change is in progress.
            List<string> configuredOrderAmounts = GetConfiguredOrderAmounts(comboCcyPair.Text);
            if (configuredOrderAmounts.Count > 0)
            {
                string dealAmount = selectedOrderAmount;

                OptionsHelper.LoadDropDownList(comboOrderAmount, configuredOrderAmounts);

                // With Reset, or when no amount was chosen yet, the first configured size is
                // shown; otherwise the current amount is kept.
                if (string.IsNullOrEmpty(dealAmount) || Reset)
                {
                    comboOrderAmount.EditableTextBox.Text = comboOrderAmount.Items[0].ToString();
                }
                else
                {
                    comboOrderAmount.EditableTextBox.Text = dealAmount;
                }
            }            

            // Without configured sizes the text is left as it is, but Reset still validates and
            // publishes it.
            if (Reset)
            {
                string amountErrorString = string.Empty;
                string orderAmount = comboOrderAmount.EditableTextBox.Text;

                if (!Amount.IsValid(ref orderAmount, false, out amountErrorString))
                {
                    return;
                }

                // The normalized text is stored before publishing, because HandleOrderAmountChange
                // reads it through GetOrderAmount.
                selectedOrderAmount = orderAmount;
                HandleOrderAmountChange();
            }
        }

        /// <summary>
        /// Hooks for grids with controls per row. The base grid has a single amount and mid rate
        /// and ignores BookIndex.
        /// </summary>
        protected virtual void StoreRowControlDetails(int BookIndex, FXPriceControlBase BidControl, FXPriceControlBase OfferControl)
        {
        }

        protected virtual decimal GetSelectedOrderAmountValue(int BookIndex)
        {
            return SelectedOrderAmountValue;
        }

        protected virtual decimal GetMideRate(int BookIndex)
        {
            return MidRate;
        }

        /// <summary>
        /// Shows or hides the override button and adjusts what the user can reach.
        /// </summary>
        protected virtual void UpdateMaxOrderAmountOverrideButton(int BookIndex, bool ShowButton)
        {
            if (ShowButton)
            {
                // While the button shows, both content areas are disabled and the override column
                // takes the zoom column's width.
                priceGridContentControl1.IsEnabled = priceGridContentControl2.IsEnabled = false;
                zoomButtonContainer.Width = new GridLength(0);
                overrideBtnContainer.Width = new GridLength(ORDER_AMOUNT_OVERRIDE_BUTTON_COLUMN_WIDTH);
                btnAmountOverride.Visibility = System.Windows.Visibility.Visible;

                MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Dealt amount " + selectedOrderAmount + " exceeded max order size. Override button displayed for currency pair " + selectedCcyPair + " on " + dealingViewType);
            }
            else
            {
                priceGridContentControl1.IsEnabled = priceGridContentControl2.IsEnabled = true;
                zoomButtonContainer.Width = new GridLength(ZOOM_BUTTON_COLUMN_WIDTH);
                overrideBtnContainer.Width = new GridLength(0);
                btnAmountOverride.Visibility = System.Windows.Visibility.Collapsed;
            }
            // UpdateTradingState runs after the visibility change, because ApplyTheme(Grid) marks
            // prices untradable while the button is visible.
            UpdateTurboButtonVisibility();
            UpdateTradingState();
        }

        protected virtual bool IsUserClickedOverrideButton(int BookIndex)
        {
            return UserClickedOverrideButton;
        }

        /// <summary>
        /// The tooltip text comes from UpdateMaxNotionalAmount and includes the configured maximum.
        /// </summary>
        protected virtual void UpdateDealtAmountOverrideButtonToolTip(string ToolTipString)
        {
            toolTipButtonAmountOverride.Content = ToolTipString;
        }
        #endregion

        #region private members

        /// <summary>
        /// One-time setup called from both constructors after InitializeComponent. It loads
        /// localized texts, captures brushes and attaches every UI handler.
        /// </summary>
        private void Initialize()
        {
            btnClose.IsTabStop = false;
            vwapSpreadControls = new Dictionary<int, SpreadControl>();

            sellText = MessageDisplayUtils.Instance.GetDisplayText("SELL_TEXT_PROPER_CASE");
            buyText = MessageDisplayUtils.Instance.GetDisplayText("BUY_TEXT_PROPER_CASE");
            // The shared static zoom tooltips are refreshed with localized text.
            TOOLTIP_ZOOM_IN = MessageDisplayUtils.Instance.GetDisplayText("ZOOM_IN");
            TOOLTIP_ZOOM_OUT = MessageDisplayUtils.Instance.GetDisplayText("ZOOM_OUT");

            // The XAML colors of the button stand for base-currency dealing until ApplyTheme
            // replaces them.
            dealtCcyBaseBackColor = btnDealtCcy.Background;
            dealtCcyBaseForeColor = btnDealtCcy.Foreground;

            try
            {
                borderNormalColor = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
                borderHighlightColor = Application.Current.Resources["pgHeaderHighlightBackground"] as SolidColorBrush;

                dealtCcyTermBackColor = Application.Current.Resources["dcbTermCcyBackground"] as SolidColorBrush;
                dealtCcyTermForeColor = Application.Current.Resources["dcbTermCcyForeground"] as SolidColorBrush;
            }
            finally
            {
                // Fixed fallback brushes are used when the theme has no term-currency colors.
                if(dealtCcyTermBackColor == null)
                {
                    dealtCcyTermBackColor = new SolidColorBrush(Color.FromArgb(255, 251, 225, 137));
                }

                if(dealtCcyTermForeColor == null)
                {
                    dealtCcyTermForeColor = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                }
            }

            // The pair handlers are attached here. ReloadCcyPairs detaches and reattaches the
            // selection handler around its rebuild.
            comboCcyPair.SelectedIndexChanged += this.OnCcyPairSelectionChanged;
            comboCcyPair.ItemNotFoundInList += OnCcyPairNotFoundInList;

            comboOrderAmount.SelectionChanged += this.OnOrderAmountChanged;
            comboOrderAmount.TextChanged += OnOrderAmountComboTextChanged;
            // The full book gets no not-found validation for amounts.
            if (dealingViewType != FXIViews.FullBook)
                comboOrderAmount.ItemNotFoundInList += this.OnOrderAmountNotFoundInList;           
            comboOrderAmount.LostFocus += this.OnOrderAmountComboLostFocus;

            btnDealtCcy.Click += this.OnDealtCcyClick;
            btnClose.Click += this.OnCloseButtonClick;
            btnAmountOverride.Click += this.OnOrderAmountOverrideButtonClick;
            btnRFSTurbo.Click += this.OnTurboButtonClick;

            // Zoom and remove-pair buttons are wired only on the board; in other layouts they keep
            // their XAML state.
            if (dealingViewType == FXIViews.FXBoard)
            {
                buttonZoomToggle.Visibility = System.Windows.Visibility.Visible;  
                UpdateZoomButtonState(PriceGridControlStates.Normal);
                buttonZoomToggle.Click += this.OnZoomToggled;
                buttonRemoveCcyPair.Click += this.OnRemoveCcyPairClick;
            }

            // Bound once and reused by every dispatcher post in the update handlers.
            uiUpdater = new UpdateUIDelegate(UpdateUI);
            additionalPriceUIUpdater = new UpdateUIDelegate(UpdateAdditionalPriceOnUI);
            benchMarkPriceUIUpdater = new UpdateUIEventHandler(this.UpdateBenchMarkUI);

            // A click anywhere in the grid and changes of focus drive focus handling and the
            // border highlight.
            this.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
            this.GotFocus += this.OnGotFocus;
            this.LostFocus += this.OnLostFocus;
            this.Loaded += this.OnLoaded;
            this.SizeChanged += this.OnSizeChanged;
        }

        /// <summary>
        /// Initializes each price control in a container and applies the rules for provider names
        /// and bid/offer labels.
        /// </summary>
        private void InitializePostLogin(Grid PriceControlsContainer)
        {
            for (int index = 0; index < PriceControlsContainer.Children.Count; index++)
            {
                if (PriceControlsContainer.Children[index] is FXPriceControlBase)
                {
                    FXPriceControlBase priceControl = (PriceControlsContainer.Children[index] as FXPriceControlBase);
                    if (priceControl != null)
                    {
                        priceControl.Initialize();

                        // Provider names follow the permission in the ladder but are always hidden
                        // on the board and in the full book.
                        bool hideProviderName = !AppData.UserPermissionsObj.DisplayProviderNameInTradingUI;
                        if ((dealingViewType == FXIViews.FXBoard) || (dealingViewType == FXIViews.FullBook))
                        {
                            hideProviderName = true;
                        }
                        priceControl.HideProviderName(hideProviderName);

                        // On the board, with the permission, bid controls are labelled BID and
                        // offer controls OFFER.
                        if ((dealingViewType == FXIViews.FXBoard) && AppData.UserPermissionsObj.DisplayBidOfferLabelsInPriceControls)
                        {
                            if (!priceControl.IsBidControl)
                            {
                                priceControl.BuySellText = MessageDisplayUtils.Instance.GetDisplayText("OFFER_TEXT_UPPER_CASE");
                            }
                            else
                            {
                                priceControl.BuySellText = MessageDisplayUtils.Instance.GetDisplayText("BID_TEXT_UPPER_CASE");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lays out the sections for the view type, then creates one bid/offer pair, its spread and
        /// its row details for each book level.
        /// </summary>
        protected virtual void SetBookDepth(int BookDepth)
        {
            // A depth of zero or less becomes one row, so at least the top of the book is built.
            if (BookDepth <= 0)
            {
                BookDepth = 1;
            }

            // The board stretches the top-of-book area over three rows and collapses depth. The
            // ladder splits the space evenly. The full book collapses the top-of-book rows.
            switch (dealingViewType)
            {
                case FXIViews.FXBoard:
                    Grid.SetRowSpan(tobPriceControlContainer, 3);
                    rowBookDepthSection.Height = new GridLength(0);
                    break;

                case FXIViews.PriceLadder:
                    rowHeaderTOBSection.Height = new GridLength(1, GridUnitType.Star);
                    rowBookDepthSection.Height = new GridLength(1, GridUnitType.Star);
                    break;

                case FXIViews.FullBook:
                    rowHeaderTOBSection.Height = rowHeaderSection.Height;
                    rowTOBSection.Height = new GridLength(0);
                    rowPaddingMidMargin.Height = new GridLength(0);
                    break;
            }


            for (int bookIndex = 0; bookIndex < BookDepth; bookIndex++)
            {
                int rowIndex = bookIndex;
                // Row 0 gets top-of-book controls; every later row gets depth controls.
                bool tobControl = (rowIndex == 0) ? true : false;
                string uniqueId = GetUID(rowIndex);

                // The hook is called with the book index and then the row index, the reverse of
                // its parameter names. Both values are equal here.
                CreateOrderAmountControls(bookIndex, rowIndex);

                FXPriceControlBase bidPriceControl = CreatePriceControl(tobControl, uniqueId, true, rowIndex);
                FXPriceControlBase offerPriceControl = CreatePriceControl(tobControl, uniqueId, false, rowIndex);
                AddPriceControls(bidPriceControl, offerPriceControl, tobControl, rowIndex);

                // Only rows accepted by SpreadDisplayRequired get spread controls; the bid control
                // is passed so the spread height can follow it.
                CreateSpreadControl(rowIndex, bidPriceControl);

                StoreRowControlDetails(rowIndex, bidPriceControl, offerPriceControl);
            }

            // The stored depth is the normalized value, at least 1.
            bookDepth = BookDepth;
                 
        }

        /// <summary>
        /// Places a row's controls. Top-of-book controls go into their own grid at row 0 with a
        /// span of 2, bid in column 0 and offer in column 1.
        /// </summary>
        protected virtual void AddPriceControls(FXPriceControlBase BidControl, FXPriceControlBase OfferControl, bool TOBControl, int BookIndex)
        {
            int rowIndex = 0;

            if (TOBControl)
            {
                Grid.SetRow(BidControl, rowIndex);
                Grid.SetRowSpan(BidControl, 2);
                Grid.SetColumn(BidControl, 0);
                tobPriceControlContainer.Children.Add(BidControl);

                Grid.SetRow(OfferControl, rowIndex);
                Grid.SetRowSpan(OfferControl, 2);
                Grid.SetColumn(OfferControl, 1);
                tobPriceControlContainer.Children.Add(OfferControl);
            }
            else
            {
                // Depth rows start at row 0 of the depth grid, because the top of the book is not
                // there. For example, BookIndex 3 goes to row 2.
                rowIndex = (BookIndex > 0) ? (BookIndex - 1) : BookIndex;
                Grid.SetRow(BidControl, rowIndex); 
                Grid.SetColumn(BidControl, BID_COLUMN_INDEX);
                bookDepthPriceControlContainer.Children.Add(BidControl);

                Grid.SetRow(OfferControl, rowIndex);
                Grid.SetColumn(OfferControl, OFFER_COLUMN_INDEX);
                bookDepthPriceControlContainer.Children.Add(OfferControl);
            }
        }

        /// <summary>
        /// Attaches order handlers to every price control and, on the board and ladder, to the mid
        /// and quick-order controls. Each handler is removed before it is added so a repeated call
        /// does not double up.
        /// </summary>
        private void SubscribeToControlEvents()
        {
            SubscribeToControlEvents(tobPriceControlContainer);
            SubscribeToControlEvents(bookDepthPriceControlContainer);

            // Only these layouts contain the mid and quick-order controls in use.
            if ((dealingViewType == FXIViews.FXBoard) || (dealingViewType == FXIViews.PriceLadder))
            {
                try
                {
                    midRateControl.MidRateOrderRequested -= OnMidRateOrderRequested;
                    bidQuickOrderControl.OrderRequested -= OnQuickOrderControlOrderRequested;
                    offerQuickOrderControl.OrderRequested -= OnQuickOrderControlOrderRequested;                    
                }
                catch (Exception)
                {
                }
                finally
                {
                    midRateControl.MidRateOrderRequested += OnMidRateOrderRequested;
                    bidQuickOrderControl.OrderRequested += OnQuickOrderControlOrderRequested;
                    offerQuickOrderControl.OrderRequested += OnQuickOrderControlOrderRequested;
                }
            }
        }

        /// <summary>
        /// The remove-then-add pattern leaves each price control with one OrderRequested handler,
        /// even if called again.
        /// </summary>
        private void SubscribeToControlEvents(Grid PriceControlsContainer)
        {
            for (int index = 0; index < PriceControlsContainer.Children.Count; index++)
            {
                if (PriceControlsContainer.Children[index] is FXPriceControlBase)
                {
                    FXPriceControlBase priceControl = (PriceControlsContainer.Children[index] as FXPriceControlBase);
                    if (priceControl != null)
                    {
                        try
                        {
                            priceControl.OrderRequested -= OnOrderRequested;                           
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            priceControl.OrderRequested += OnOrderRequested;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the dealt currency for the selected pair. Only the pair's two currencies are
        /// accepted; anything else falls back to the base currency.
        /// </summary>
        private void SetDealtCcy(string DealtCcyText)
        {
            bool baseCcySelected = true;

            // With no pair, the button is blanked and shown in base colors.
            if (string.IsNullOrEmpty(selectedCcyPair))
            {
                btnDealtCcy.Content = string.Empty;
                SetDealtCcyColor(baseCcySelected);
                return;
            }

            CurrencyPair currencyPairObj = new CurrencyPair(selectedCcyPair);
            string dealtCcyToDisplay = currencyPairObj.BaseCurrency;

            // For a pair with base EUR and term USD, "USD" is kept, while "GBP" or null becomes
            // "EUR".
            if (currencyPairObj.BaseCurrency == DealtCcyText || currencyPairObj.VariableCurrency == DealtCcyText)
            {
                dealtCcyToDisplay = DealtCcyText;
            }
                

            if (dealtCcyToDisplay != currencyPairObj.BaseCurrency)
            {
                baseCcySelected = false;
            }
            btnDealtCcy.Content = dealtCcyToDisplay;
            // Setting the property re-runs the max-size check for the new currency.
            SelectedDealtCcy = dealtCcyToDisplay;
            SetDealtCcyColor(baseCcySelected);
            // Runs last so the enabled state matches the pair just applied.
            DisableTermCcyForMetals();
        }

        /// <summary>
        /// Flips the button between base and term currency, with an empty button going to base. It
        /// does not update SelectedDealtCcy; HandleDealtCcyChange does that right after.
        /// </summary>
        private void ToggleDealtCcy()
        {
            bool baseCcySelected = true;
            string dealtCcyText = btnDealtCcy.Content as string;
            CurrencyPair ccyPairObj = new CurrencyPair(selectedCcyPair);
            if (string.IsNullOrEmpty(dealtCcyText))
            {
                dealtCcyText = ccyPairObj.BaseCurrency;
            }
            else
            {
                if (ccyPairObj.BaseCurrency == dealtCcyText)
                {
                    dealtCcyText = ccyPairObj.VariableCurrency;
                    baseCcySelected = false; 
                }  
                else 
                {
                    dealtCcyText = ccyPairObj.BaseCurrency;
                }				
            }

            btnDealtCcy.Content = dealtCcyText;
            SetDealtCcyColor(baseCcySelected);
        }

        /// <summary>
        /// Disables the dealt-currency button for pairs where UIHelpers forbids term-currency
        /// trading, and enables it for the others.
        /// </summary>
        private void DisableTermCcyForMetals()
        {
            if (string.IsNullOrEmpty(selectedCcyPair))
                return;

            if (!UIHelpers.IsTermCcyTradingAllowed(selectedCcyPair))
                btnDealtCcy.IsEnabled = false;
            else
                btnDealtCcy.IsEnabled = true;
        }

        /// <summary>
        /// Base-currency dealing uses the base colors and term-currency dealing the term colors.
        /// </summary>
        private void SetDealtCcyColor(bool BaseCcySelected)
        {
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
        /// Builds the subscription request for the current selection and raises
        /// DealingViewConfigUpdated. For pair, load and dealt-currency changes in the board and
        /// ladder, it also refreshes the benchmark price and the mid-trading state.
        /// </summary>
        protected void HandleConfigurationChange(DealingViewConfigProperties ModifiedProperty, string RowId, int BookIndex)
        {
            // Nothing is published until a pair is selected.
            if (string.IsNullOrEmpty(selectedCcyPair))
            {
                return;
            }

            DealingViewConfigUpdateInfo dealingViewConfigUpdateInfoObj = new DealingViewConfigUpdateInfo();
            dealingViewConfigUpdateInfoObj.ID = RowId;
            dealingViewConfigUpdateInfoObj.ModifiedProperty = ModifiedProperty;
            dealingViewConfigUpdateInfoObj.CcyPair = selectedCcyPair;

            try
            {
                // A zero amount, or any failure while reading it, abandons the publish, so no
                // subscription is ever sent without a size.
                dealingViewConfigUpdateInfoObj.DealtAmount = (decimal)GetOrderAmount(BookIndex).AbsoluteAmount;
                if(dealingViewConfigUpdateInfoObj.DealtAmount == 0)
                {
                    return;
                }
            }
            catch
            {
                return; 
            }

            // The dealt currency is taken from the button text, so ToggleDealtCcy must update the
            // button before this runs.
            dealingViewConfigUpdateInfoObj.DealtCcy = btnDealtCcy.Content.ToString();

            dealingViewConfigUpdateInfoObj.Tenor = "SPOT";
            dealingViewConfigUpdateInfoObj.FXIView = dealingViewType;
            dealingViewConfigUpdateInfoObj.MarketDataViewType = GetMarkettDataViewType();

            // A provider list is set only when GetProvidersForSubscription returns one; otherwise
            // the default of the update object stays.
            List<string> providerList = GetProvidersForSubscription(BookIndex);
            if (providerList != null)
            {
                dealingViewConfigUpdateInfoObj.ProviderList = providerList;
            }

            dealingViewConfigUpdateInfoObj.ExcludeFromPanelLinking = excludeFromPanelLinking;            
            
            DealingViewConfigUpdateEventArgs eventArgsObj = new DealingViewConfigUpdateEventArgs();
            List<DealingViewConfigUpdateInfo> dealingViewConfigUpdateInfoList = new List<DealingViewConfigUpdateInfo>();
            dealingViewConfigUpdateInfoList.Add(dealingViewConfigUpdateInfoObj);

            // The board adds a second request for the best-price book.
            if (dealingViewType == FXIViews.FXBoard)
            {
                DealingViewConfigUpdateInfo bestPriceConfigUpdateInfoObj =
                    GetBestPriceSubscriptionRequestData(dealingViewConfigUpdateInfoObj);

                dealingViewConfigUpdateInfoList.Add(bestPriceConfigUpdateInfoObj);
            }

            eventArgsObj.DealingViewConfigUpdateList = dealingViewConfigUpdateInfoList.ToArray();
            // The event is raised only when there are subscribers.
            if ((DealingViewConfigUpdated != null))
            {
                DealingViewConfigUpdated(this, eventArgsObj);
            }

            // The benchmark refresh is posted rather than run, so it happens after the current UI
            // work.
            if ((dealingViewType == FXIViews.FXBoard) || (dealingViewType == FXIViews.PriceLadder))
            {
                if (ModifiedProperty == DealingViewConfigProperties.CcyPair || ModifiedProperty == DealingViewConfigProperties.ViewLoad || ModifiedProperty == DealingViewConfigProperties.DealtCcy)
                {
                    priceControlContainer.Dispatcher.BeginInvoke(benchMarkPriceUIUpdater); 
                    UpdateMidRateControlTradingState();
                }
            }
        }

        /// <summary>
        /// Enables or disables mid-rate trading from the order type and reference data. The first
        /// rule that matches wins.
        /// </summary>
        private void UpdateMidRateControlTradingState()
        {
            if ((dealingViewType == FXIViews.FXBoard) || (dealingViewType == FXIViews.PriceLadder))
            {
                string disabledMessage = string.Empty;
                bool disableMidRateTrading = false;

                CurrencyPair ccyPairObj = new CurrencyPair(selectedCcyPair);
                string dealtCcy = btnDealtCcy.Content as string;
                FXIRefData fxiRefData = AppData.FXIRefDataObj as FXIRefData;

                // Market and TWAP mid orders need CLOB to be enabled, and RiskNet orders need
                // RiskNet to be enabled. These two rules disable trading with an empty message.
                OrderTypes midOrderType = userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType;
                if (((midOrderType == OrderTypes.Market) || (midOrderType == OrderTypes.TWAP)) && (!fxiRefData.RiskNetRefData.ClobEnabled))
                {
                    disableMidRateTrading = true;
                    disabledMessage = string.Empty;
                }
                else if ((midOrderType == OrderTypes.RiskNet) && (!fxiRefData.RiskNetRefData.RiskNetEnabled))
                {
                    disableMidRateTrading = true;
                    disabledMessage = string.Empty;
                }
                else if (dealtCcy != ccyPairObj.BaseCurrency)
                {
                    // Mid orders must be dealt in the base currency; a term-currency selection
                    // shows the dealt-currency message.
                    disableMidRateTrading = true;
                    disabledMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_MID_ORDER_DEALT_CCY");
                }
                else if (userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.RiskNet)
                {                    
                    // A RiskNet order also needs the pair to appear in the non-fixing RiskNet pair
                    // list.
                    if ((fxiRefData != null) && (!fxiRefData.RiskNetRefData.NonFixingRiskNetDataCollection.
                            GetRiskNetReferenceData().GetCcyPairs().Contains(selectedCcyPair)))
                    {
                        disableMidRateTrading = true;
                        disabledMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_OCX_RISKNET_CCY_PAIR");
                    }
                }

                // The result is applied in one call, with the message explaining why trading is
                // off when there is one.
                midRateControl.DisableTrading(disableMidRateTrading, disabledMessage);
            }
        }

        /// <summary>
        /// Copies the main request into a best-price request with its own view type, the best-price
        /// id from GetUID(1) and a fixed amount.
        /// </summary>
        private DealingViewConfigUpdateInfo GetBestPriceSubscriptionRequestData(DealingViewConfigUpdateInfo DealingViewConfigUpdateInfoObj)
        {
            DealingViewConfigUpdateInfo eventArgs = new DealingViewConfigUpdateInfo(DealingViewConfigUpdateInfoObj);
            eventArgs.MarketDataViewType = MarketDataViewTypes.BestPrice;
            eventArgs.ID = GetUID(1);

            // Metal pairs use 1000 and all other pairs use 1000000.
            if (AppData.IsMetalCurrencyPair(eventArgs.CcyPair))
            {
                eventArgs.DealtAmount = 1000;
            }
            else
            {
                eventArgs.DealtAmount = 1000000;
            }
            return eventArgs;
        }

        /// <summary>
        /// Updates the top-of-book controls, and in the ladder also the depth rows.
        /// </summary>
        private void UpdateUI(MarketDataBook MarketDataBookObj)
        {
            UpdateUI(tobPriceControlContainer, MarketDataBookObj);

            if (dealingViewType == FXIViews.PriceLadder)
            {
                UpdateUI(bookDepthPriceControlContainer, MarketDataBookObj);
            }
        }

        /// <summary>
        /// Renders one market book into every price control of a container. It feeds the
        /// top-of-book rates to the quick-order controls and stores the book's mid rate.
        /// </summary>
        private void UpdateUI(Grid PriceControlsContainer, MarketDataBook MarketDataBookObj)
        {
            if (PriceControlsContainer == null)
            {
                return;
            }

            int childCount = PriceControlsContainer.Children.Count;
            try
            {
                for (int index = 0; index < childCount; index++)
                {
                    if (PriceControlsContainer.Children[index] is FXPriceControlBase)
                    {
                        FXPriceControlBase priceControl = (PriceControlsContainer.Children[index] as FXPriceControlBase);
                        if (priceControl != null)
                        {
                            // Prices come first, then the spread for the control's book index.
                            UpdateUI(MarketDataBookObj, priceControl);
                            UpdateSpreadOnUI(MarketDataBookObj, priceControl.BookIndex);

                            // Only level-0 prices feed the quick-order controls, the bid control
                            // to the bid side and the offer control to the offer side.
                            if (priceControl.BookIndex == 0)
                            {
                                QuickOrderControl quickOrderControl = priceControl.IsBidControl ? bidQuickOrderControl : offerQuickOrderControl;
                                // A big figure of "--" means no price, so the quick-order control
                                // reports no rate.
                                quickOrderControl.RateAvailable = (priceControl.BigFigure == "--" ? false : true);
                                quickOrderControl.MarketRate = priceControl.Price;
                            }
                        }
                    }
                }

                // Set after the loop. A changed mid can re-run the max-size check, which in turn
                // re-applies the trading state.
                MidRate = MarketDataBookObj.MidRate;
            }
            catch (Exception ex)
            {
                // Errors are logged so a bad book does not stop later updates.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXPriceGrid.UpdateUI.", ex);
            }
        }

        /// <summary>
        /// Renders the best-price book into the top-of-book controls as extra pips and updates the
        /// top-of-book spread.
        /// </summary>
        private void UpdateAdditionalPriceOnUI(MarketDataBook MarketDataBookObj)
        {
            int childCount = tobPriceControlContainer.Children.Count;
            try
            {
                for (int index = 0; index < childCount; index++)
                {
                    if (tobPriceControlContainer.Children[index] is FXPriceControlBase)
                    {
                        FXPriceControlBase priceControl = (tobPriceControlContainer.Children[index] as FXPriceControlBase);
                        if (priceControl != null)
                        {
                            UpdateAdditionalPriceUI(MarketDataBookObj, priceControl);
                        }
                    }
                }

                // A negative spread is flagged to the spread control.
                if (tobSpreadControl != null)
                {
                    tobSpreadControl.SetSpread(MarketDataBookObj.DisplayPriceSpread, (MarketDataBookObj.PriceSpread < 0) ? true : false);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXPriceGrid.UpdateAdditionalPriceUI.", ex);
            }
        }

        /// <summary>
        /// Splits the best-price pips after two characters. For example, "456" gives pips "45" and
        /// fractional "6", while "45" gives "45" and "--". Without a rate both parts show "--".
        /// </summary>
        private void UpdateAdditionalPriceUI(MarketDataBook MarketDataBookObj, FXPriceControlBase PriceControl)
        {
            int pipsIndex = 2;
            DataSrcRate marketData = GetMarketData(MarketDataBookObj, PriceControl);
            string pips = "--";
            string fractionalPips = "--";
            if (marketData != null)
            {
                pips = marketData.PipsWithSpread;
                if (pips.Length > pipsIndex)
                {
                    fractionalPips = pips.Substring(pipsIndex, pips.Length - pipsIndex);
                    pips = pips.Substring(0, pipsIndex);
                }
            }

            PriceControl.AdditionalPips = pips;
            PriceControl.AdditionalFractionalPips = fractionalPips;
        }

        /// <summary>
        /// Copies one rate into a price control and uses "--" and a zero price when no rate is
        /// present.
        /// </summary>
        protected virtual void UpdateUI(MarketDataBook MarketDataBookObj, FXPriceControlBase PriceControl)
        {
            int pipsIndex = 2;
            DataSrcRate marketData = GetMarketData(MarketDataBookObj, PriceControl);
            string bigFigure = "--";
            string pips = "--";
            string fractionalPips = "--";
            string provider = "--";
            string volume = "--";
            string totalVolume = "--";
            decimal price = 0;
            bool userOrder = false;

            PriceMovementIndicators priceMovementIndicator = PriceMovementIndicators.None;
            string quoteId = string.Empty;
            // On the board, a book that cannot fill the requested size shows no price unless the
            // options allow prices for the largest size available.
            if ((dealingViewType == FXIViews.FXBoard) && (MarketDataBookObj.IsLessThanRequestedSize) && (!userOptions.FXIOptionsObj.ShowPricesForMaxSizeAvailable))
            {
                marketData = null;
            }

            if (marketData != null)
            {
                price = marketData.MarketRateWithSlippage;
                bigFigure = marketData.BigFigureWithSpread;
                pips = marketData.PipsWithSpread;
                // With a rate, the fraction defaults to empty rather than "--". For example, pips
                // "123" give "12" and "3", while "12" gives "12" and an empty fraction.
                fractionalPips = string.Empty;
                if (pips.Length > pipsIndex)
                {
                    fractionalPips = pips.Substring(pipsIndex, pips.Length - pipsIndex);
                    pips = pips.Substring(0, pipsIndex);
                }
                provider = marketData.ProviderName;
                volume = marketData.Volume;
                totalVolume = marketData.TotalVolume;
                // A negative indicator shows a down move and a positive one an up move; zero
                // leaves None.
                if (marketData.PriceMovementIndicator < 0)
                {
                    priceMovementIndicator = PriceMovementIndicators.Down;
                }
                if (marketData.PriceMovementIndicator > 0)
                {
                    priceMovementIndicator = PriceMovementIndicators.Up;
                }

                // Marks prices that come from the user's own orders.
                userOrder = ((marketData.DisplayType == RateControlDisplayTypes.User) ? true : false);
                if ((marketData.FXQuoteObj != null) && (!string.IsNullOrEmpty(marketData.FXQuoteObj.QuoteReferenceId)))
                {
                    quoteId = marketData.FXQuoteObj.QuoteReferenceId;
                }
            }

            PriceControl.UserOrder = userOrder;
            PriceControl.Price = price;
            PriceControl.BigFigure = bigFigure;
            PriceControl.Pips = pips;
            PriceControl.FractionalPips = fractionalPips;
            PriceControl.Provider = provider;
            PriceControl.Size = volume;
            PriceControl.TotalSize = totalVolume;
            PriceControl.PriceMovementIndicator = priceMovementIndicator;
            PriceControl.QuoteId = quoteId;

            // A control without pips gets a zero price, and OnOrderRequested ignores clicks on a
            // zero price.
            if (PriceControl.Pips == "--")
            {
                PriceControl.Price = 0;
            }

            // The value date follows the same too-small-book rule as the prices.
            UpdateValueDataOnUI(MarketDataBookObj, PriceControl);

            // An open confirmation window for this control is refreshed so it shows the latest
            // price.
            if ((ordersubmitConfirmWindow != null) && (ordersubmitConfirmWindow.FXPriceControlBaseObj == PriceControl))
            {
                ordersubmitConfirmWindow.UpdatePrice();
            }
        }

        /// <summary>
        /// Offer controls show the book's value date text. Bid controls show the spot label when a
        /// date exists and stay empty otherwise.
        /// </summary>
        protected virtual void UpdateValueDataOnUI(MarketDataBook MarketDataBookObj, FXPriceControlBase PriceControl)
        {
            if ((dealingViewType == FXIViews.FXBoard) && (MarketDataBookObj.IsLessThanRequestedSize) && (!userOptions.FXIOptionsObj.ShowPricesForMaxSizeAvailable))
            {
                PriceControl.ValueDate = string.Empty;
                return;
            }

            if (!PriceControl.IsBidControl)
            {
                PriceControl.ValueDate = MarketDataBookObj.DisplayValueDate;
                return;
            }

            if (string.IsNullOrEmpty(MarketDataBookObj.DisplayValueDate))
            {
                PriceControl.ValueDate = string.Empty;
                return;
            }
            // The bid side shows the fixed spot label rather than the date itself.
            PriceControl.ValueDate = SPOT_VALUE_DATE_DISPLAY_LABEL;
        }

        /// <summary>
        /// Updates the VWAP spread of a book index if that row has one. The spread is blanked in
        /// the same too-small-book case that hides prices.
        /// </summary>
        protected virtual void UpdateSpreadOnUI(MarketDataBook MarketDataBookObj, int BookIndex)
        {
            if (!vwapSpreadControls.ContainsKey(BookIndex))
            {
                return;
            }
            SpreadControl spreadControl = vwapSpreadControls[BookIndex];

            if (spreadControl == null)
            {
                return;
            }

            // Same condition as in UpdateUI, so the spread never shows for a book whose prices are
            // hidden.
            if ((dealingViewType == FXIViews.FXBoard) && (MarketDataBookObj.IsLessThanRequestedSize) && (!userOptions.FXIOptionsObj.ShowPricesForMaxSizeAvailable))
            {
                spreadControl.SetSpread("--", false);
                return;
            }

            spreadControl.SetSpread(MarketDataBookObj.DisplayPriceSpread, (MarketDataBookObj.PriceSpread < 0) ? true : false);
        }

        /// <summary>
        /// After an order from a price control, resets the amount to the default spot size when the
        /// options ask for it.
        /// </summary>
        protected virtual void ResetDealtAmountOnOrderSubmission()
        {
            Options options = AppData.OptionsObj as Options;
            if (options == null)
            {
                return;
            }

            // The default is fetched in culture-invariant form and converted to the user's format;
            // if that fails, the unconverted text is used and the error logged.
            if (options.RevertToDefaultSizeAfterPriceTaking())
            {                 
                string orderSize = options.FXIOptionsObj.GetDealSize(comboCcyPair.Text, "SPOT", BrameVan.Portable.Finance.TradeSide.Deal, true);

                if (!string.IsNullOrWhiteSpace(orderSize))
                {
                    try
                    {
                        // Convert to culture specific string
                        orderSize = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(orderSize);
                    } 
                    catch (Exception ex)
                    {
                        MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to get formatted amount", ex);
                    }
                }

                comboOrderAmount.Text = orderSize;
            }
        }

        /// <summary>
        /// Decides whether the dealt amount exceeds the pair's maximum in base currency and shows
        /// or hides the override button to match.
        /// </summary>
        protected void UpdateMaxOrderAmountOverrideButton(int BookIndex)
        {
            if (string.IsNullOrEmpty(selectedCcyPair))
            {
                return;
            }

            // The cached pair object is rebuilt when it is missing or belongs to another pair.
            if (selectedCurrencyPairObj == null || (selectedCurrencyPairObj.Name != selectedCcyPair && !string.IsNullOrEmpty(selectedCcyPair)))
            {
                selectedCurrencyPairObj = new CurrencyPair(selectedCcyPair);
            }

            decimal selectedAmount = GetSelectedOrderAmountValue(BookIndex);
            string ccyForSelectedAmount = btnDealtCcy.Content as string;
            decimal midRate = GetMideRate(BookIndex);
            bool showButton = false;
            bool userClickedOverrideBtn = IsUserClickedOverrideButton(BookIndex);

            // A term-currency amount is converted to base by dividing by the mid. For example,
            // 11,000,000 USD at a mid of 1.10 becomes 10,000,000 EUR.
            if ((selectedCurrencyPairObj.VariableCurrency == ccyForSelectedAmount) && (midRate != 0))
            {
                selectedAmount = selectedAmount / midRate;
            }

            // The button shows only above the maximum, without user consent, and with both a
            // non-zero mid and a non-zero maximum. With a maximum of 5,000,000, the example above
            // shows it.
            if ((selectedAmount > MaxNotionalAmountInBaseCcy) && (!userClickedOverrideBtn) && (midRate!=0) && (MaxNotionalAmountInBaseCcy != 0))
            {
                showButton = true;
            }

            UpdateMaxOrderAmountOverrideButton(BookIndex, showButton);
        }

        /// <summary>
        /// Loads the pair's maximum order size into MaxNotionalAmountInBaseCcy and sets the
        /// override tooltip. It does nothing while options are missing.
        /// </summary>
        protected void UpdateMaxNotionalAmount()
        {
            if (userOptions != null)
            {
                FXICcyPairOptions fxiCcyPairOptionsObj = userOptions.FXIOptionsObj.GetFXICcyPairOptions(selectedCcyPair);

                // Without per-pair options or a configured maximum, no limit applies.
                if ((fxiCcyPairOptionsObj != null) && !string.IsNullOrEmpty(fxiCcyPairOptionsObj.OrderPanelOptionsObj.MaximumOrderSize))
                {
                    this.MaxNotionalAmountInBaseCcy = new Amount(fxiCcyPairOptionsObj.OrderPanelOptionsObj.MaximumOrderSize).AbsoluteDecimalAmount;
                }
                else
                {
                    this.MaxNotionalAmountInBaseCcy = 0;
                }

                // The tooltip is updated only when a maximum is configured; otherwise the last
                // tooltip text stays.
                if ((fxiCcyPairOptionsObj != null) && (!string.IsNullOrEmpty(fxiCcyPairOptionsObj.OrderPanelOptionsObj.MaximumOrderSize)))
                {
                    Amount maxNotionalAmountInBaseCcy = new Amount(fxiCcyPairOptionsObj.OrderPanelOptionsObj.MaximumOrderSize);
                    this.maxNotionalAmountInBaseCcy = maxNotionalAmountInBaseCcy.AbsoluteDecimalAmount;
                    string toolTipString = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_GRID_DEALING_SIZE_OVER_LIMIT_MESSAGE", maxNotionalAmountInBaseCcy.AbbreviatedAmount);
                    UpdateDealtAmountOverrideButtonToolTip(toolTipString);
                }
            }
        }

        /// <summary>
        /// Points both quick-order controls at the selected pair; it does nothing while no pair is
        /// selected.
        /// </summary>
        private void LoadQuickOrderOptions()
        {
            if (string.IsNullOrEmpty(selectedCcyPair))
            {
                return;
            }

            bidQuickOrderControl.CcyPair = selectedCcyPair;
            offerQuickOrderControl.CcyPair = selectedCcyPair;
        }

        /// <summary>
        /// Moves the top-of-book controls and the spread container to fit the mid-rate control.
        /// With the mid visible they take row 1 with a span of 1, otherwise row 0 with a span of 2.
        /// Only the board and ladder have this row.
        /// </summary>
        private void UpdateQuickOrderRowContent()
        {
            if ((dealingViewType != FXIViews.FXBoard) && (dealingViewType != FXIViews.PriceLadder))
            {
                return;
            }

            int newTOBRow = 0;
            int newTOBRowSpan = 2;

            if (midRateControl.Visibility == System.Windows.Visibility.Visible)
            {
                newTOBRow = 1;
                newTOBRowSpan = 1;
            }

            for (int index = 0; index < tobPriceControlContainer.Children.Count; index++)
            {
                if (tobPriceControlContainer.Children[index] is FXPriceControlBase)
                {
                    FXPriceControlBase priceControl = (tobPriceControlContainer.Children[index] as FXPriceControlBase);
                    if (priceControl != null)
                    {
                        UpdateQuickOrderRowContent(priceControl, newTOBRow, newTOBRowSpan);
                    }
                }
            }
        }

        /// <summary>
        /// The empty catch keeps a failure, such as a null spread container before any spread
        /// control exists, from propagating; the price control has already been moved.
        /// </summary>
        private void UpdateQuickOrderRowContent(FXPriceControlBase PriceControlSpanned, int TOBRowIndex, int TOBRowSpan)
        {
            try
            {
                Grid.SetRow(PriceControlSpanned, TOBRowIndex);
                Grid.SetRowSpan(PriceControlSpanned, TOBRowSpan);
                PriceControlSpanned.UpdateAspectRatio(true);

                // The spread container follows the price controls so it stays laid over them.
                Grid.SetRow(spreadControlsContainer, TOBRowIndex);
                Grid.SetRowSpan(spreadControlsContainer, TOBRowSpan);
            }
            catch { }
        }

        /// <summary>
        /// Clears the main and extra prices of each control and refreshes a confirmation window
        /// that shows one of them.
        /// </summary>
        private void ClearPrices(Grid PriceControlsContainer)
        {
            for (int index = 0; index < PriceControlsContainer.Children.Count; index++)
            {
                if (PriceControlsContainer.Children[index] is FXPriceControlBase)
                {
                    FXPriceControlBase priceControl = (PriceControlsContainer.Children[index] as FXPriceControlBase);
                    if (priceControl != null)
                    {
                        priceControl.ClearPrice();
                        priceControl.ClearAdditionalPrice();

                        if ((ordersubmitConfirmWindow != null) && (ordersubmitConfirmWindow.FXPriceControlBaseObj == priceControl))
                        {
                            ordersubmitConfirmWindow.UpdatePrice();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-themes every price control and marks it untradable while the override button shows or
        /// the pair is disabled.
        /// </summary>
        private void ApplyTheme(Grid PriceControlsContainer)
        {
            if (PriceControlsContainer == null)
            {
                return;
            }

            int childCount = PriceControlsContainer.Children.Count;
            bool tradingDisabled = false;

            // The visible override button disables trading regardless of the disabled-pair list.
            if (btnAmountOverride.Visibility == System.Windows.Visibility.Visible)
            {
                tradingDisabled = true;
            }
            else
            {
                // Uses the combo text, which matches the disabled list only when written the same
                // way.
                string currencypair = comboCcyPair.Text;
                if (disabledCcyPairs != null && disabledCcyPairs.Contains(currencypair))
                {
                    tradingDisabled = true;
                }
            }
           

            try
            {
                for (int index = 0; index < childCount; index++)
                {
                    if (PriceControlsContainer.Children[index] is FXPriceControlBase)
                    {
                        FXPriceControlBase priceControl = (PriceControlsContainer.Children[index] as FXPriceControlBase);
                        if (priceControl != null)
                        {
                            priceControl.TradingDisabled = tradingDisabled;
                            priceControl.PriceDisplayMode = priceDisplayMode;
                            priceControl.ApplyTheme();                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXPriceGrid.UpdateUI.", ex);
            }
        }

        /// <summary>
        /// Records the grid's pair as the active pair in the shared options, writing only when it
        /// differs.
        /// </summary>
        private void SetActiveCcyPairInOptions()
        {
            if (AppData.OptionsObj == null)
            {
                return;
            }
            if (comboCcyPair.SelectedItem != null)
            {
                string selectedCcyPair = comboCcyPair.SelectedItem.ToString();
                FXIOptions fxiOptionsObj = (AppData.OptionsObj as Options).FXIOptionsObj;
                if (fxiOptionsObj.SelectedCcyPair != selectedCcyPair)
                {
                    fxiOptionsObj.SelectedCcyPair = selectedCcyPair;
                }
            }
        }

        /// <summary>
        /// Raises the pending quick order once and then clears it; with nothing pending it does
        /// nothing.
        /// </summary>
        private void submitQuickOrder()
        {
            if (quickOrderRequestEventArgs == null)
            {
                return;
            }

            if (QuickOrderControlOrderRequested != null)
            {
                QuickOrderControlOrderRequested(this, quickOrderRequestEventArgs);
            }

            quickOrderRequestEventArgs = null;
        }

        /// <summary>
        /// Applies the control rules of each RFS view state.
        /// </summary>
        private void HandleRFSViewStateChange()
        {
            switch (rfsViewState)
            {
                // Idle again: the turbo button is re-enabled and unchecked, prices go back to ESP
                // and the inputs unlock.
                case RFSViewStates.None:
                    btnRFSTurbo.IsEnabled = true;
                    btnRFSTurbo.IsChecked = false;
                    PriceDisplayMode = PriceDisplayModes.ESP;
                    priceControlContainer.IsEnabled = true;
                    UpdateRFSInputControlsState(true);
                    break;

                case RFSViewStates.Active:
                    btnRFSTurbo.IsEnabled = true;
                    break;

                case RFSViewStates.Cancelling:
                    btnRFSTurbo.IsEnabled = false;
                    break;

                // Once a request is sent, prices switch to RFS and the pair, dealt currency and
                // amount are locked until the flow ends.
                case RFSViewStates.Pending:
                    PriceDisplayMode = PriceDisplayModes.RFS;
                    UpdateRFSInputControlsState(false);
                    break;

                // While a trade result is pending, both the turbo button and the price area are
                // disabled so no second deal can be clicked.
                case RFSViewStates.TradePending:
                    btnRFSTurbo.IsEnabled = false;
                    priceControlContainer.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Locks or unlocks the three inputs that define an RFS request.
        /// </summary>
        private void UpdateRFSInputControlsState(bool Enable)
        {
            CcyPairCombo.IsEnabled = Enable;
            DealtCcyButton.IsEnabled = Enable;
            comboOrderAmount.IsEnabled = Enable;
        }

        /// <summary>
        /// Clears all prices and re-applies the display rules for the new mode, then re-applies the
        /// trading state.
        /// </summary>
        private void HandlePriceDisplayModeChange()
        {
            ClearPrices();

            UpdateAdditionalPriceDisplayState();

            string tooltip = string.Empty;
            switch (priceDisplayMode)
            {
                case PriceDisplayModes.ESP:
                    // Switching back to ESP replays the cached main book through the normal update
                    // path, using a dictionary that holds only the main id, so prices show without
                    // waiting for the next tick.
                    Dictionary<string, int> marketbookDict = new Dictionary<string, int>();
                    marketbookDict.Add(this.GetUID(0), 0);

                    OnMarketBookUpdateAvailable(this, marketbookDict);
                    UpdateBenchMarkUI();
                    tooltip = MessageDisplayUtils.Instance.GetDisplayText("FULL_AMOUNT_TEXT");
                    ToolTipService.SetToolTip(btnRFSTurbo, tooltip);
                    
                    break;

                // Only the tooltip changes; RFS prices arrive through OnRFSPriceUpdateAvailable.
                case PriceDisplayModes.RFS:
                    tooltip = MessageDisplayUtils.Instance.GetDisplayText("CANCEL_FULL_AMOUNT_TEXT");
                    ToolTipService.SetToolTip(btnRFSTurbo, tooltip);
                    break;
            }

            UpdateTradingState();
        }

        /// <summary>
        /// Builds a live two-way spot RFS request for the selected pair, amount and dealt currency,
        /// with a depth of 1 and an expiry value of 120.
        /// </summary>
        private RFSPriceRequest GetRFSPriceRequest()
        {
            RFSPriceRequest request = new RFSPriceRequest();
            request.BookDepth = 1;
            request.CcyPair = selectedCcyPair;
            request.DealtAmount = GetSelectedOrderAmountValue(0);
            request.DealtCcy = btnDealtCcy.Content.ToString();
            request.Expiry = 120;
            request.FullBookRequired = false;
            request.Organization = UserInfo.OrganizationName;
            request.PriceType = TradeTypes.Live;
            request.TradeSide = RFSTradeSides.Buy_Sell;
            request.Tenor = "SPOT";
            request.Channel = "OCX/DT/BD/FA";
            // The view id is the same as the ESP main id, so OnRFSPriceUpdateAvailable matches the
            // RFS updates for this grid.
            request.ViewId = GetUID(0);
            request.Account = userOptions.ICCOptionsObj.SelectedLegalEntity;

            return request;
        }

        private void UpdateTurboButtonVisibility() 
        {
        }

        /// <summary>
        /// Detaches the button handlers before closing so a later click cannot reach the grid, then
        /// resets the field.
        /// </summary>
        private void CloseMidOrderSubmitConfirmWindow()
        {
            if (midOrderSubmitConfigWindow == null)
            {
                return;
            }

            midOrderSubmitConfigWindow.btnYes.Click -= this.OnMidOrderSubmitConfirmYesButtonClick;
            midOrderSubmitConfigWindow.btnNo.Click -= this.OnMidOrderSubmitConfirmNoButtonClick;
            midOrderSubmitConfigWindow.Close();

            midOrderSubmitConfigWindow = null;
        }

        private void CloseOrdersubmitConfirmWindow()
        {
            if (ordersubmitConfirmWindow == null)
            {
                return;
            }

            ordersubmitConfirmWindow.btnYes.Click -= this.OnOrderSubmitConfirmYesButtonClick;
            ordersubmitConfirmWindow.btnNo.Click -= this.OnOrderSubmitConfirmNoButtonClick;
            ordersubmitConfirmWindow.Close();
            ordersubmitConfirmWindow = null;
        }

        /// <summary>
        /// Shows a modal error for an invalid pair with a single OK button.
        /// </summary>
        private void ShowCcyPairErrorAlert()
        {
            string errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ESP_CCY_PAIR_NOT_VALID");
            string title = ApplicationInfo.ApplicatiionTitle;
            FXIAlertWindow alert = new FXIAlertWindow(title, errorMessage, AlertImages.Error);
            alert.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
        }

        /// <summary>
        /// The typed pair text must match a listed item exactly; otherwise focus returns to the
        /// pair box and the request is refused.
        /// </summary>
        private bool ValidateInputControls()
        {
            bool inputValid = true;

            string ccyPair = comboCcyPair.EditableTextBox.Text;

            if (string.IsNullOrEmpty(ccyPair) || !comboCcyPair.Items.Contains(ccyPair))
            {
                inputValid = false;
                comboCcyPair.EditableTextBox.Focus();
            }

            return inputValid;
        }

        /// <summary>
        /// Raises the price click for the host to place the order, then resets the amount if the
        /// options ask for it.
        /// </summary>
        private void HandlePriceControlClick(FXPriceControlBase PriceControlObj)
        {
            if (PriceControlObj == null)
            {
                return;
            }

            if (PriceControlClick != null)
            {
                PriceControlClick(this, new PriceControlClickEventArgs() { FXPriceControlBase = PriceControlObj, FXPriceGridObj = this });
            }

            ResetDealtAmountOnOrderSubmission();
        }

        /// <summary>
        /// The mid order is forwarded only when the pair text is valid.
        /// </summary>
        private void HandleMidOrderRequested(MidRateOrderRequestEventArgs e)
        {
            if (!ValidateInputControls())
            {
                return;
            }

            if (MidRateOrderRequested != null)
            {
                MidRateOrderRequested(this, e);
            }
        }

        /// <summary>
        /// The turbo button drives the RFS flow. From None it requests a price and moves to
        /// Pending. In Pending the click is ignored. In any other state it asks to cancel and moves
        /// to Cancelling.
        /// </summary>
        private void OnTurboButtonClick(object sender, RoutedEventArgs e)
        {
            if (rfsViewState == RFSViewStates.None)
            {
                if (RFSPriceRequested != null)
                {
                    RFSPriceRequest request = GetRFSPriceRequest();
                    request.TurboMode = true;
                    RFSPriceRequested(this, new RFSPriceRequestEventArgs() { RFSPriceRequestObj = request });
                }
                // The state moves to Pending even when no one is subscribed to RFSPriceRequested.
                RFSViewState = RFSViewStates.Pending;
                return;
            }

            // The first check reads the field and this one the property; both hold the same value.
            if (RFSViewState == RFSViewStates.Pending)
            {
                return;
            }

            // The cancel request carries the main view id, the same id the RFS request used.
            if (CancelRFSPriceClick != null)
            {
                CancelRFSPriceClick(this, GetUID(0));
            }

            RFSViewState = RFSViewStates.Cancelling;
        }

        /// <summary>
        /// Fits the amount combo to its container minus its own margins. If the computation fails,
        /// for instance when the margins are wider than the container, the previous MaxWidth stays.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                comboOrderAmount.MaxWidth = comboOrderAmountContainer.ActualWidth - comboOrderAmount.Margin.Left - comboOrderAmount.Margin.Right;
            }
            catch { }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                comboOrderAmount.MaxWidth = comboOrderAmountContainer.ActualWidth - comboOrderAmount.Margin.Left - comboOrderAmount.Margin.Right;
            }
            catch { }
        }

        /// <summary>
        /// Flips between Normal and Maximized, starting from Normal when the Tag is unset, updates
        /// the button and raises the new state. Without subscribers nothing changes.
        /// </summary>
        private void OnZoomToggled(object sender, RoutedEventArgs e)
        {
            if (ZoomButtonTogged != null)
            {
                PriceGridControlStates lastState = PriceGridControlStates.Normal;

                if (buttonZoomToggle.Tag != null)
                {
                    lastState = (PriceGridControlStates)buttonZoomToggle.Tag;
                }

                PriceGridControlStates currentState = lastState == PriceGridControlStates.Normal ? PriceGridControlStates.Maximized : PriceGridControlStates.Normal;
                UpdateZoomButtonState(currentState);

                PriceGridControlStateEventArgs eventArgs = new PriceGridControlStateEventArgs(currentState);
                ZoomButtonTogged(this, eventArgs);
            }
        }

        /// <summary>
        /// Lets the host remove this pair's grid; the grid itself does nothing.
        /// </summary>
        private void OnRemoveCcyPairClick(object sender, RoutedEventArgs e)
        {
            if (RemoveCcyPairClicked != null)
            {
                RemoveCcyPairClicked(this, new EventArgs());
            }
        }

        /// <summary>
        /// A click in the grid while it lacks keyboard focus moves focus to the pair combo, which
        /// in turn fires OnGotFocus.
        /// </summary>
        protected virtual void OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!IsKeyboardFocusWithin)
            {
                comboCcyPair.Focus();
            }
        } 

        /// <summary>
        /// Highlights the border, records the active pair and tells linked panels the pair of this
        /// grid.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            priceGridBorder.BorderBrush = borderHighlightColor;
            SetActiveCcyPairInOptions();
            if (CcyPairLinkUpdated != null)
            {
                // Linking is raised with the non-best link type, together with the view type of
                // this grid.
                CcyPairLinkEventArgs eventArgs = new CcyPairLinkEventArgs(selectedCcyPair, dealingViewType, PanelLinks.NonBest);
                CcyPairLinkUpdated(this, eventArgs);
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            priceGridBorder.BorderBrush = borderNormalColor;
        }

        /// <summary>
        /// Keeps the spread container as tall as its associated price control.
        /// </summary>
        protected void OnPriceControlAssociatedWithSpreadControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            FXPriceControlBase priceControl = sender as FXPriceControlBase;
            if(priceControl == null)
            {
                return;
            }
            spreadControlsContainer.Height = priceControl.ControlHeight;
        }

        /// <summary>
        /// Applies a user's pair change: dealt currency back to base, new subscription and amount
        /// list, then the trading state for the new pair.
        /// </summary>
        private void OnCcyPairSelectionChanged(object sender, EventArgs e)
        {
            // Skipped while LoadCcyPairs rebuilds the list.
            if (suspendNotifications)
            {
                return;
            }

            selectedCcyPair = comboCcyPair.Text;
            // A new pair always starts dealing in its base currency.
            SetDealtCcy(null);
            HandleCcyPairChange();
            UpdateTradingState();
        }

        /// <summary>
        /// An unlisted pair raises an error alert and cancels the entry so the combo keeps its
        /// selection.
        /// </summary>
        private void OnCcyPairNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();

            ShowCcyPairErrorAlert();

            // Indicate a CcyPair was not selected
            e.Cancel = true;
        }

        private void OnCcyPairValidationAlertWindowClosed(object sender, WindowClosedEventArgs e)
        {
            CcyPairCombo.Focus();
        }

        /// <summary>
        /// Handles picking an amount from the list. The text is validated, and possibly normalized,
        /// before it is stored and published.
        /// </summary>
        private void OnOrderAmountChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems == null || e.AddedItems.Count==0) //if new dealt amount is not added shadowpricegrid won't receive event, this if-statement fixed it
                return;

            string orderAmount = comboOrderAmount.Text;
            if (string.IsNullOrEmpty(orderAmount))
            {
                return;
            }
            string amountErrorString = string.Empty;
            // Invalid text is ignored here; OnOrderAmountNotFoundInList handles rejection.
            if (!InputValidator.ValidateAmount(ref orderAmount, false, selectedCcyPair, out amountErrorString))
            {
                return;
            }
            selectedOrderAmount = orderAmount;
            HandleOrderAmountChange();
        }

        /// <summary>
        /// Handles typing in the amount box. Valid text may get thousand separators, and the amount
        /// as typed is stored and published on each keystroke.
        /// </summary>
        private void OnOrderAmountComboTextChanged(object sender, TextChangedEventArgs e)
        {
            FXIComboBox comboBoxCtrl = sender as FXIComboBox;
            string orderAmount = comboBoxCtrl.EditableTextBox.Text;
            string updatedOrderAmount = orderAmount;

            if (string.IsNullOrEmpty(orderAmount))
            {
                return;
            }

            string amountErrorString = string.Empty;
            if (!InputValidator.ValidateAmount(ref updatedOrderAmount, false, selectedCcyPair, out amountErrorString))
            {
                return;
            }
            // Separators are inserted into the typed text, not the validated copy.
            if(ESPDealingUtils.ShouldAddThousandSeparator(orderAmount))
            {
                updatedOrderAmount = FormatterBase.Instance.AddThousandSeparator(orderAmount);
                if(updatedOrderAmount != comboBoxCtrl.EditableTextBox.Text)
                {
                    // The handler is detached while the text is rewritten, because that change
                    // would re-enter this method.
                    comboOrderAmount.TextChanged -= OnOrderAmountComboTextChanged;
                    int currentCaretIndex = comboBoxCtrl.EditableTextBox.CaretIndex;
                    // if caret is set at end, added separator characters would leave it before the last character
                    currentCaretIndex = currentCaretIndex == comboBoxCtrl.EditableTextBox.Text.Length ? updatedOrderAmount.Length + 1 : currentCaretIndex;
                    comboBoxCtrl.EditableTextBox.Text = updatedOrderAmount;
                    comboBoxCtrl.EditableTextBox.CaretIndex = currentCaretIndex;
                    comboOrderAmount.TextChanged += OnOrderAmountComboTextChanged;
                }
            }
            // The text as typed, before separators, is stored as the selected amount.
            selectedOrderAmount = orderAmount;
            HandleOrderAmountChange();
        }

        /// <summary>
        /// On leaving the amount box, valid text is replaced by its normalized form and published.
        /// </summary>
        private void OnOrderAmountComboLostFocus(object sender, RoutedEventArgs e)
        {
            FXIComboBox comboBoxCtrl = sender as FXIComboBox;
            string orderAmount = comboBoxCtrl.EditableTextBox.Text;
            if (string.IsNullOrEmpty(orderAmount))
            {
                return;
            }

            string amountErrorString = string.Empty;
            if (!InputValidator.ValidateAmount(ref orderAmount, false, selectedCcyPair, out amountErrorString))
            {
                return;
            }

            // The combo is updated only when validation changed the text.
            if (orderAmount != comboBoxCtrl.EditableTextBox.Text)
            {
                comboBoxCtrl.Text = orderAmount;
            }

            selectedOrderAmount = orderAmount;
            HandleOrderAmountChange();
        }

        /// <summary>
        /// Applies strict validation to an amount not in the list. Invalid text is replaced by the
        /// last valid selection, focused and selected, and the entry is cancelled.
        /// </summary>
        private void OnOrderAmountNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            FXIComboBox comboBoxCtrl = sender as FXIComboBox;
            string orderAmount = comboBoxCtrl.EditableTextBox.Text;

            e = new FXIComboBoxValidateEventArgs();

            string amountErrorString = string.Empty;
            if (!InputValidator.ValidateAmount(ref orderAmount, true, selectedCcyPair, out amountErrorString))
            {
                if (comboBoxCtrl.EditableTextBox != null)
                {
                    Amount previousValidAmountObj = new Amount();
                    // The combo remembers the last valid selection and returns its text here.
                    string previousValidAmount = comboBoxCtrl.GetLastValidSelectedText(out previousValidAmountObj);
                    comboBoxCtrl.EditableTextBox.Text = previousValidAmount;
                    comboBoxCtrl.EditableTextBox.Focus();
                    comboBoxCtrl.EditableTextBox.SelectAll();
                }
                e.Cancel = true;
            }
        }

        /// <summary>
        /// After a validation error window closes, restores the last valid amount into the combo
        /// that failed, once.
        /// </summary>
        private void OnValidationErrorMessageWindowClosed(object sender, WindowClosedEventArgs e)
        {
            if (!amountInvalid)
            {
                return;
            }
            // Cleared first so a second close does not restore again.
            amountInvalid = false;

            if (amountControlValidated == null)
            {
                return;
            }

            if (amountControlValidated.EditableTextBox != null)
            {
                Amount latestValidValue = null;
                string previousValidAmount = amountControlValidated.GetLastValidSelectedText(out latestValidValue);
                amountControlValidated.EditableTextBox.Text = previousValidAmount;
                amountControlValidated.EditableTextBox.Focus();
                amountControlValidated.EditableTextBox.SelectAll();
            }
        }

        /// <summary>
        /// The button is toggled before publishing, because HandleConfigurationChange reads the
        /// dealt currency from the button text.
        /// </summary>
        private void OnDealtCcyClick(object sender, RoutedEventArgs e)
        {
            ToggleDealtCcy();
            HandleDealtCcyChange();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Logs the consent and sets the flag, whose setter hides the button and re-enables
        /// trading.
        /// </summary>
        private void OnOrderAmountOverrideButtonClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "User clicked override icon to place " + selectedCcyPair + " order for " + selectedOrderAmount + " from " + dealingViewType);
            UserClickedOverrideButton = true;
        }

        /// <summary>
        /// Handles a click on a price control: zero prices are ignored, the pair text is checked,
        /// and the order is either sent at once or after a modal confirmation.
        /// </summary>
        protected void OnOrderRequested(object sender, EventArgs e)
        {
            FXPriceControlBase senderPriceControl = sender as FXPriceControlBase;
            // A zero price means no rate is shown; see UpdateUI.
            if (senderPriceControl.Price == 0)
            {
                return;
            }

            if (!ValidateInputControls())
            {
                return;
            }

            // Without confirmation the click goes straight to HandlePriceControlClick.
            if (!userOptions.FXIOptionsObj.ConfirmOrderSubmission)
            {
                HandlePriceControlClick(senderPriceControl);
                return;
            }
            // Handlers of a previous window are detached before it is replaced, so old buttons
            // cannot fire into the grid.
            if (ordersubmitConfirmWindow != null)
            {
                ordersubmitConfirmWindow.btnYes.Click -= this.OnOrderSubmitConfirmYesButtonClick;
                ordersubmitConfirmWindow.btnNo.Click -= this.OnOrderSubmitConfirmNoButtonClick;
            }
            ordersubmitConfirmWindow = new FXIOrderSubmissionConfirmationWindow(this, senderPriceControl);
            ordersubmitConfirmWindow.btnYes.Click += this.OnOrderSubmitConfirmYesButtonClick;
            ordersubmitConfirmWindow.btnNo.Click += this.OnOrderSubmitConfirmNoButtonClick;
            ordersubmitConfirmWindow.IsTopmost = true;               
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Alert displayed for order submission confirmation: " + ordersubmitConfirmWindow.OrderDetails);
            // ShowDialog blocks until the user answers; the Yes and No handlers finish the flow.
            ordersubmitConfirmWindow.ShowDialog();
        }

        /// <summary>
        /// Same confirmation flow as for price controls, for mid-rate orders.
        /// </summary>
        private void OnMidRateOrderRequested(object sender, MidRateOrderRequestEventArgs e)
        {
            if (!userOptions.FXIOptionsObj.ConfirmOrderSubmission)
            {
                HandleMidOrderRequested(e);
                return;
            }

            // A previous mid window has its handlers detached before it is replaced.
            if (midOrderSubmitConfigWindow != null)
            {
                midOrderSubmitConfigWindow.btnYes.Click -= this.OnMidOrderSubmitConfirmYesButtonClick;
                midOrderSubmitConfigWindow.btnNo.Click -= this.OnMidOrderSubmitConfirmNoButtonClick;
            }
            midOrderSubmitConfigWindow = new FXIMidOrderSubmissionConfirmationWindow(this, sender as MidRateTradeControl, e);
            midOrderSubmitConfigWindow.btnYes.Click += this.OnMidOrderSubmitConfirmYesButtonClick;
            midOrderSubmitConfigWindow.btnNo.Click += this.OnMidOrderSubmitConfirmNoButtonClick;
            midOrderSubmitConfigWindow.IsTopmost = true;
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Alert displayed for order submission confirmation: " + midOrderSubmitConfigWindow.OrderDetails);
            midOrderSubmitConfigWindow.ShowDialog();
        }

        /// <summary>
        /// Handles a quick order: it checks the pair and a tradable top-of-book rate in the cached
        /// ESP book, then sends the order or first warns about an off-market price.
        /// </summary>
        private void OnQuickOrderControlOrderRequested(object sender, QuickOrderRequestEventArgs e)
        {
            if(!ValidateInputControls())
            {
                return;
            }

            // Uses the cached ESP book of the main view, not the RFS book.
            MarketDataBook marketDataBook = DataSrcHolder.GetInstance().GetMarketDataBookByViewId(GetUID(0));

            if (marketDataBook == null)
            {
                return;
            }

            List<DataSrcRate> marketRateList = (e.OrderSide == BidOffer.Bid) ? marketDataBook.BidRates : marketDataBook.OfferRates;            
            if ((marketRateList == null) || (marketRateList.Count == 0) || (marketRateList[0] == null))
            {
                return;
            }
            DataSrcRate topOfBookRate = marketRateList[0];
            
            // A top rate with no price or no quote cannot back an order, so an alert is shown and
            // nothing is sent.
            if ((topOfBookRate.BigFigureWithSpread == "--") || (topOfBookRate.FXQuoteObj == null))
            {
                string title = ApplicationInfo.ApplicatiionTitle;            
                string alertMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_MARKET_RATE_UNAVAILABLE");
                FXIAlertWindow alertWin = new FXIAlertWindow(title, alertMessage, AlertImages.Error);
                alertWin.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
                return;
            }

            FXIRefData fxiRefData = AppData.FXIRefDataObj as FXIRefData;
            // Pairs without a quote convention are dropped without a message.
            FXRateBasis ccyQuoteConvention = fxiRefData.GetQuoteConvention(selectedCcyPair);
            if (ccyQuoteConvention == null)
            {
                return;
            }
           
            decimal userAcceptedPrice = e.UserAcceptedPrice;
            // The market rate comes from the requested side's top rate, read before any side swap.
            e.MarketRate = topOfBookRate.MarketRateWithSlippage;

            BidOffer orderSide = e.OrderSide;
            // With the buy/sell label permission on, the side is swapped before the off-market
            // checks.
            if (AppData.UserPermissionsObj.DisplayBuySellLabelsInPriceControls)
            {
                orderSide = (e.OrderSide == BidOffer.Bid) ? BidOffer.Offer : BidOffer.Bid;
            }

            // Stored so that submitQuickOrder, or the alert's close handler, can send it.
            quickOrderRequestEventArgs = e;
            // Only market orders are checked for an off-market price; every other type is
            // submitted at once.
            if (userOptions.ICCOptionsObj.QuickOrderEntryOptions.OrderType == OrderTypes.Market)
            {
                // A bid above the best offer asks for confirmation, unless the options turn that
                // alert off. For example, a bid at 1.1050 with an offer at 1.1040 triggers it.
                // Without an offer the order is sent.
                if (orderSide == BidOffer.Bid)
                {
                    // The off-market comparison is made only when an offer rate is available.
                    bool offerAvailable = (marketDataBook.OfferRates != null) && (marketDataBook.OfferRates.Count > 0) && (marketDataBook.OfferRates[0] != null);
                    decimal offerRate = offerAvailable ? marketDataBook.OfferRates[0].MarketRateWithSlippage : 0;

                    if (offerAvailable && userAcceptedPrice > offerRate && !userOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert)
                    {
                        FXIAlertWindow alertWindow = new FXIAlertWindow(ApplicationInfo.ApplicatiionTitle, MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_BID_GREATER_THAN_OFFER_CONTINUE"), AlertImages.Information);
                        alertWindow.Closed += OnQuickOrderOverrideConfirmWindowClosed;
                        alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.YesNo, ValidationErrorWindowButtons.No);
                    }
                    else
                        submitQuickOrder();
                }
                else if (orderSide == BidOffer.Offer)
                {
                    bool bidAvailable = (marketDataBook.BidRates != null) && (marketDataBook.BidRates.Count > 0) && (marketDataBook.BidRates[0] != null);
                    decimal bidRate = bidAvailable ? marketDataBook.BidRates[0].MarketRateWithSlippage : 0;

                    // On the offer side, a price below the best bid triggers the same yes/no
                    // alert.
                    if (bidAvailable && userAcceptedPrice < bidRate && !userOptions.ICCOptionsObj.OrderEntryOptionsObj.DisableOffMarketPriceOrderAlert)
                    {
                        FXIAlertWindow alertWindow = new FXIAlertWindow(ApplicationInfo.ApplicatiionTitle, MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_OFFER_LESSER_THAN_BID_CONTINUE"), AlertImages.Information);
                        alertWindow.Closed += OnQuickOrderOverrideConfirmWindowClosed;
                        alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.YesNo, ValidationErrorWindowButtons.No);
                    }
                    else
                        submitQuickOrder();
                }

            }
            else
            {
                submitQuickOrder();
            }
        }

        private void OnQuickOrderOverrideConfirmWindowClosed(object sender, WindowClosedEventArgs e)
        {
            // Declining or dismissing an off-market alert drops the pending quick order.
            if (e.DialogResult != true)
            {
                quickOrderRequestEventArgs = null;
                return;
            }
            else
            {
                submitQuickOrder();
            }
        }

        /// <summary>
        /// Default re-check for the single row; derived grids override it to check their own rows.
        /// </summary>
        protected virtual void ValidateMaxOrderAmountOverrideButton()
        {
            UpdateMaxOrderAmountOverrideButton(0);
        }

        /// <summary>
        /// The details are logged before closing, because closing resets the window field to null.
        /// </summary>
        private void OnOrderSubmitConfirmNoButtonClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "User declined order submission: " + ordersubmitConfirmWindow.OrderDetails);
            CloseOrdersubmitConfirmWindow();
        }

        private void OnMidOrderSubmitConfirmNoButtonClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "User declined order submission: " + midOrderSubmitConfigWindow.OrderDetails);
            CloseMidOrderSubmitConfirmWindow();
        }

        /// <summary>
        /// Takes the request from the window before closing it. A missing mid price or pips of "--"
        /// abandons the order.
        /// </summary>
        private void OnMidOrderSubmitConfirmYesButtonClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "User confirmed order submission: " + midOrderSubmitConfigWindow.OrderDetails);
            MidRateOrderRequestEventArgs orderRequest = midOrderSubmitConfigWindow.MidOrderRequestEventArgsObj;
            CloseMidOrderSubmitConfirmWindow();
            // The mid price may have lapsed while the window was open; see UpdateBenchMarkUI.
            if (orderRequest.MidPrice == null ||  orderRequest.MidPrice.DisplayMid.Pips == "--")
            {
                return;
            }

            HandleMidOrderRequested(orderRequest);
        }

        /// <summary>
        /// Takes the confirmed price control before closing the window and sends the order only if
        /// the control still shows pips.
        /// </summary>
        private void OnOrderSubmitConfirmYesButtonClick(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "User confirmed order submission: " + ordersubmitConfirmWindow.OrderDetails);
            // The control is read first, because CloseOrdersubmitConfirmWindow resets the window
            // field to null.
            FXPriceControlBase priceControl = ordersubmitConfirmWindow.FXPriceControlBaseObj;
            CloseOrdersubmitConfirmWindow();
            if (priceControl.Pips == "--")
            {
                return;
            }

            HandlePriceControlClick(priceControl);
        }
        #endregion
    }
}
