/*
 * Collects a currency pair, amount, tenor or value date, liquidity providers, MiFID fields and
 * notes, and raises a price request event, then shows the top bid and offer quotes that arrive for
 * its own view id until a quote is accepted, the request is cancelled or it ends. The rfsViewState
 * field (Normal, PriceRequested, PriceUpdated, PriceCanceled, OrderDealt) decides which buttons
 * and inputs are usable; the owner moves it through SetRFSViewState as the request's state
 * changes. Price updates come in on a static event, are filtered by viewId and marshalled to the
 * dispatcher, where UpdateUI fills both price controls and checks the dealt amount against a max
 * notional limit. A thread-pool timer counts down the seconds left on the quote. The constructor
 * builds the price controls and panel animations, but InitializePostLogin must run before most
 * other members, because it creates the configuration view, reads the options and assigns the view
 * id they all use.
 */
namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for RFSSpotOutrightTradeView.xaml
    /// </summary>
    using BrameVan;
    using BrameVan.Common.Data;
    using BrameVan.Common.RefData;
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using GlobalData = BrameVan.Portable.GlobalData;

    public partial class RFSSpotOutrightTradeView : UserControl
    {
        /// <summary>
        /// Static and not readonly: Intialize overwrites both tooltip texts with localized strings,
        /// so every instance's constructor rewrites them for all instances.
        /// </summary>
        private static string TOOLTIP_ZOOM_IN = "Zoom In";
        private static string TOOLTIP_ZOOM_OUT = "Zoom Out";

        /// <summary>
        /// Raised only from RequestForPrice, when the view is Normal and a handler is attached; the
        /// args carry the same request object kept in currentRFSPriceRequest.
        /// </summary>
        public event EventHandler<RFSPriceRequestEventArgs> RFSPriceRequested;
        /// <summary>
        /// Raised with ViewId when Cancel is clicked, except while the view is still
        /// PriceRequested, when the click is ignored.
        /// </summary>
        public event CancelRFSPriceEventHandler CancelRFSPriceClick;
        /// <summary>
        /// Raised whenever the bid or offer price control raises OrderRequested; the args carry the
        /// sending control and, when MiFID is ticked, the NPFT and securities-financing flags.
        /// </summary>
        public event EventHandler<RFSPriceControlClickEventArgs> RFSPriceAccepted;
        /// <summary>
        /// Raised after a zoom click has flipped the state stored in the zoom button's Tag.
        /// </summary>
        public event EventHandler ZoomButtonTogged;

        /// <summary>
        /// Target width of the LP configuration panel at the end of its show animation; its hide
        /// animation starts from this value.
        /// </summary>
        private const double LPCONFIG_PANEL_WIDTH = 370;
        private const double LPCONFIG_PANEL_HEIGHT = 270;
        /// <summary>
        /// Target size of the order notes panel, used the same way by the notes show and hide
        /// animations.
        /// </summary>
        private const double ORDER_NOTES_PANEL_HEIGHT = 200;
        private const double ORDER_NOTES_PANEL_WIDTH = 300;
        /// <summary>
        /// Duration in milliseconds of all four panel animations, LP and notes alike, so each open
        /// or close takes 300 ms.
        /// </summary>
        private const int LPCONFIG_PANEL_TOGGLE_DELAY = 300;
        private string selectedCcyPair = string.Empty;
        /// <summary>
        /// Created in the constructor by CreatePriceControls, so they exist before
        /// InitializePostLogin calls Initialize on them; the bid control sits in grid column 0 and
        /// the offer control in column 1.
        /// </summary>
        private FXRFSPriceControlBase bidPriceControl = null, offerPriceControl = null;
        /// <summary>
        /// Empty until InitializePostLogin assigns a new unique id; price updates are matched
        /// against it and every request carries it, so a request sent before that call would carry
        /// an empty id.
        /// </summary>
        private string viewId = string.Empty;
        /// <summary>
        /// When true, currency pair changes from the configuration view are ignored.
        /// </summary>
        private bool suspendNotifications = false;
        private Options userOptions = null;
        private Brush borderNormalColor, borderHighlightColor;
        /// <summary>
        /// Both delegates are built once in Intialize so the repeated Dispatcher.BeginInvoke calls
        /// reuse them.
        /// </summary>
        private Action<MarketDataBook> uiUpdater = null;
        private Action expiryTimeUpdater = null;

        private RFSViewStates rfsViewState = RFSViewStates.Normal;
        /// <summary>
        /// Created on the first switch to PriceUpdated and then reused; it ticks once a second on a
        /// thread-pool thread and is paused with Change(-1, -1) when the view returns to Normal.
        /// </summary>
        private Timer expiryTimer = null;
        /// <summary>
        /// Counts down once per timer tick from the configured expiry and stops at 0.
        /// </summary>
        private int expiryCount = 0;
        /// <summary>
        /// Overwritten by each market book carrying a non-zero Expiry; the countdown shows the
        /// smaller of this and expiryCount, so a shorter server time wins.
        /// </summary>
        private int serverExpiryCount = 0; // server decides how much time the dealer got to trade on price
        /// <summary>
        /// Errors reported by the server per input control; HandleRFSRequestFailed fills it,
        /// ValidateInputParameters merges it into each Get Price check, and the tenor picker's
        /// entry is dropped once the picker validates locally.
        /// </summary>
        private Dictionary<Control, string> serverValidationResult = new Dictionary<Control, string>();
        /// <summary>
        /// Null until UpdateTradingState is called; a pair found in it disables trading on both
        /// price controls.
        /// </summary>
        private List<string> disabledCcyPairs = null;
        /// <summary>
        /// Set when the user clicks the amount override button; while true, UpdateUI skips the max
        /// notional check, and only the return to Normal clears it.
        /// </summary>
        private bool isUserClickOverrideButton = false;
        /// <summary>
        /// Per-pair limit from the options; ValidateMaxNotionalAmount treats an
        /// AbsoluteDecimalAmount of 0 as no limit.
        /// </summary>
        private Amount maxNotionalAmount;
        private Amount selectedOrderAmount;
        /// <summary>
        /// The last request sent; UpdateUI, the max notional check and the tenor restore on Normal
        /// all read it, and it is not cleared when the view returns to Normal.
        /// </summary>
        private RFSPriceRequest currentRFSPriceRequest = null;
        /// <summary>
        /// Built in UpdateMaxNotionalAmount from the limit's abbreviated amount and shown on the
        /// override button when the limit is exceeded.
        /// </summary>
        private string overrideButtonToolTip = null;
        /// <summary>
        /// Kept from the last Get Price check so the alert's close callback can move focus to the
        /// first control that failed.
        /// </summary>
        private ValidationResult validationResult = null;
        /// <summary>
        /// Provider order shown in the LP configuration panel; selectedProviders is the subset
        /// added to each request, and both start as the full enabled list.
        /// </summary>
        private IEnumerable<string> sortedProviders = Enumerable.Empty<string>();
        private IEnumerable<string> selectedProviders = Enumerable.Empty<string>();

        /// <summary>
        /// Null until InitializePostLogin picks the one-way or two-way configuration view by
        /// permission; most members dereference it without a null check.
        /// </summary>
        private IRFSSpotOutrightConfiguration configView = null;
        private Storyboard storyBoardToShowLPConfigCtrl;
        private Storyboard storyBoardToHideLPConfigCtrl;
        private Storyboard storyBoardToShowAdditionalNotesCtrl;
        private Storyboard storyBoardToHideAdditionalNotesCtrl;


        /// <summary>
        /// The setter only acts on an actual change, so assigning the current state again does not
        /// rerun HandleRFSViewStateChange.
        /// </summary>
        public RFSViewStates RFSViewState
        {
            get
            {
                return rfsViewState;
            }


            set
            {
                if (rfsViewState != value)
                {
                    rfsViewState = value;
                    HandleRFSViewStateChange();
                }
            }
        }

        public string ViewId
        {
            get
            {
                return viewId;
            }
        }

        /// <summary>
        /// InitializeComponent has to run first because CreatePriceControls adds to the XAML grid
        /// priceControlContainer and Intialize wires XAML buttons; the configuration view is not
        /// created here.
        /// </summary>
        public RFSSpotOutrightTradeView()
        {
            InitializeComponent();
            CreatePriceControls();
            Intialize();
        }

        /// <summary>
        /// Must be called once before ApplyTheme, ApplySettings, RestoreLayout or any user input,
        /// since these use configView and userOptions set here.
        /// </summary>
        public void InitializePostLogin(Control OwnerWindow)
        {
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.EnableGPSOneWayRFS)
            {
                configView = new RFSSpotOutrightOneWayConfigurationView();
            }
            else
            {
                configView = new RFSSpotOutrightTwoWayConfigurationView();
            }
            // The chosen view is hosted in the content control, and its amount combo and tenor
            // picker handlers are attached below, so the rest of the class works the same with
            // either variant.
            configurationContentControl.Content = configView;
            configView.InitializePostLogin();
            configView.CcyPairChanged += new EventHandler(OnCcyPairSelectionChanged);
            configView.ComboBoxAmount.ItemNotFoundInList += new FXIComboBoxValidateEventHandler(OnOrderAmountNotFoundInList);
            configView.ComboBoxAmount.LostFocus += new RoutedEventHandler(OnOrderAmountComboLostFocus);
            configView.ComboBoxAmount.TextChanged += new TextChangedEventHandler(OnOrderAmountComboTextChanged);
            configView.TenorDatePicker.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(OnTenorDatePickerLostKeyboardFocus);
            configView.TenorDatePicker.DropDownOpened += OnDatePickerDropDownOpened;
            configView.TenorDatePicker.ValueChanged += OnTenorDatePickerValueChanged;
            // Binds the picker's validation to its Tag property, which gives the validation error
            // template set in ApplyTheme something to display.
            UIHelpers.SetValidationBinding(configView.TenorDatePicker, Control.TagProperty);
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            viewId = CommonUtils.CreateUniqueViewIdentifier();
            // Both countdown counters start at the configured expiry in seconds.
            expiryCount = serverExpiryCount = userOptions.ICCOptionsObj.RFSExpiryTime;
            bidPriceControl.Initialize();
            offerPriceControl.Initialize();
            // Remove-then-add subscription, so a repeated call leaves one handler on each event.
            SubscribeToControlEvents();
            // Called directly because rfsViewState already starts as Normal and the property
            // setter would not fire; this puts the buttons, timer display and inputs into their
            // Normal layout.
            HandleRFSViewStateChange();

            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
            {
                rfsMiFIDControl.Initialize(RFSUtils.GetMifidTakerCapacityList());
                ShowMiFID();
            }

            bidPriceControl.HideProviderName(!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.DisplayProviderNameInTradingUI);
            offerPriceControl.HideProviderName(!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.DisplayProviderNameInTradingUI);

            // Two separate calls, so the sorted and selected lists start as distinct enumerables
            // with the same content.
            selectedProviders = userOptions.FXIOptionsObj.GetRFSEnabledProvidersList();
            sortedProviders = userOptions.FXIOptionsObj.GetRFSEnabledProvidersList();
            lpConfigControl.InitializePostLogin();
            bool IsProviderConfigurationAllowed = RFSUtils.IsProviderConfigurationAllowed();
            // Without provider configuration the LP button and its column collapse and the notes
            // button column gets a fixed 80 width instead.
            if (!IsProviderConfigurationAllowed)
            {
                btnConfigLP.Visibility = Visibility.Collapsed;
                columnLpConfig.Width = new GridLength(0);
                gridNotesColumn2.Width= new GridLength(80);
                gridLPConfigPanel.Visibility =  Visibility.Collapsed;
            }

            // Applied after the price controls are initialized, from the same permission, to both
            // sides.
            bidPriceControl.HideOutrightPoints = BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideOutrightPoints;
            offerPriceControl.HideOutrightPoints = BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideOutrightPoints;
        }

        /// <summary>
        /// Grows the configuration row to 108 so the MiFID control fits; HideMiFID shrinks it back
        /// to 72. Both do nothing without the ShowMifid permission.
        /// </summary>
        private void ShowMiFID()
        {
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
                return;

            this.rowConfiguration.Height = new GridLength(108);
            this.rfsMiFIDControl.Visibility = Visibility.Visible;
            configView.ConfigMiFID(this.rfsMiFIDControl, true);
        }

        private void HideMiFID()
        {
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
                return;

            this.rowConfiguration.Height = new GridLength(72);
            this.rfsMiFIDControl.Visibility = Visibility.Collapsed;
            configView.ConfigMiFID(this.rfsMiFIDControl, false);
        }

        /// <summary>
        /// Pulls brushes and styles from application resources by key; the "as" casts yield null
        /// for a missing or differently typed resource. The price controls and the configuration
        /// view then apply their own themes.
        /// </summary>
        public void ApplyTheme()
        {
            borderNormalColor = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
            borderHighlightColor = Application.Current.Resources["pgHeaderHighlightBackground"] as SolidColorBrush;
            this.rfsSpotOutrightBorder.BorderBrush = borderNormalColor;
            this.rfsSpotOutrightGrid.Background = Application.Current.Resources["pgBackground"] as SolidColorBrush;
            configView.ComboBoxAmount.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            configView.ComboBoxAmount.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            configView.ComboBoxAmount.ItemContainerStyle = Application.Current.Resources["FXComboDealtAmountItemStyle"] as Style;
            configView.ComboBoxAmount.TextBoxStyle = Application.Current.Resources["Win8ComboTextStyle"] as Style;
            configView.TenorDatePicker.ApplyTheme();
            configView.TenorDatePicker.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);
            configView.TenorDateTextBlockContainer.Background = Application.Current.Resources["dtpBackColor"] as SolidColorBrush;
            configView.TenorDateTextBlock.Foreground = Application.Current.Resources["rfsTenorDateForeColor"] as SolidColorBrush;
            btnGetPrice.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            btnCancelPrice.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            labelExpiresIn.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
            textBlockExpiryTimeRemaining.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
            labelSeconds.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
            expiryStatusProgressBar.Style = Application.Current.Resources["FXIProgressBarStyle"] as Style;
            expiryStatusProgressBar.Background = Application.Current.Resources["rfxExpiryProgressBarBackColor"] as Brush;
            expiryStatusProgressBar.Foreground = Application.Current.Resources["rfxExpiryProgressBarFillColor"] as Brush;
            btnAmountOverride.Style = Application.Current.Resources["FXIOverrideButtonStyle"] as Style;
            ApplyThemeForPriceControls();
            configView.ApplyTheme();
        }

        /// <summary>
        /// The amount is reset to the configured default only in Normal, so a live request keeps
        /// the typed amount; otherwise the current text is passed back in and kept if it is still a
        /// valid amount.
        /// </summary>
        public void ApplySettings()
        {
            configView.ComboBoxAmount.IsTextSearchEnabled = !userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
            bool RevertToDefaultSize = userOptions.RevertToDefaultSizeAfterPriceTaking();
            if (this.RFSViewState != RFSViewStates.Normal) RevertToDefaultSize = false;
            LoadOrderAmountCombo(configView.ComboBoxAmount, RevertToDefaultSize, configView.ComboBoxAmount.EditableTextBox.Text);
            configView.TenorDatePicker.DateFormat = FormatterBase.Instance.GetDateFormat();
            UpdateMaxNotionalAmount();
            configView.ApplySettings();
        }

        /// <summary>
        /// Rewrites the amount text for a new number format; if the formatter cannot convert it,
        /// the text falls back to the configured spot deal size for the selected pair.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            if (configView.ComboBoxAmount.EditableTextBox != null)
            {
                string AmountText = configView.ComboBoxAmount.EditableTextBox.Text;
                if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref AmountText))
                {
                    if (configView.ComboBoxAmount.EditableTextBox.Text != AmountText)
                        configView.ComboBoxAmount.EditableTextBox.Text = AmountText;
                }
                else
                    configView.ComboBoxAmount.EditableTextBox.Text = userOptions.FXIOptionsObj.GetDealSize(selectedCcyPair, "SPOT", TradeSide.BuyOrSell, true);
            }

            // The combo's remembered last valid text was in the old format, so it is cleared in
            // every case.
            configView.ComboBoxAmount.ClearLastValidSelectedText();
        }

        /// <summary>
        /// Saves the amount in unformatted form, which RestoreLayout turns back into display form
        /// with GetFormattedAmountFromCultureInvariant.
        /// </summary>
        public RFSSpotOutrightTradeViewLayout GetLayoutDetails()
        {
            RFSSpotOutrightTradeViewLayout LayoutObj = new RFSSpotOutrightTradeViewLayout();
            LayoutObj.CcyPairTenorObj = new CcyPairTenor()
            {
                CcyPairName = selectedCcyPair,
                DealtAmount = FormatterBase.Instance.GetUnFormattedAmount(configView.ComboBoxAmount.EditableTextBox.Text),
                DealtCcy = configView.DealtCcy
            };
            string Tenor = configView.TenorDatePicker.GetSelectedDateTenor();
            // Only a recognised tenor is saved; a typed value date is not kept, so a restored view
            // falls back to SPOT.
            if (!string.IsNullOrEmpty(Tenor) && RFSUtils.IsValidTenor(Tenor))
            {
                LayoutObj.Tenor = Tenor;
            }

            LayoutObj.RFSTradeSide = configView.GetTradeSide();
            LayoutObj.SetSortedProviders(sortedProviders);
            LayoutObj.SetSelectedProviders(selectedProviders);
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
            {
                LayoutObj.MifidDetails = rfsMiFIDControl.GetLayoutDetails();
            }

            LayoutObj.Notes = string.Empty;
            // Notes are saved only when the remember box is ticked; otherwise an empty string is
            // stored.
            if (NotesControl.checkBoxRember.IsChecked == true)
                LayoutObj.Notes = NotesControl.textBoxOrderNotes.Text;

            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowLegalEntityTrading)
                LayoutObj.LegalEntiry = configView.GetSelectedLegalEntity();

            return LayoutObj;
        }

        /// <summary>
        /// Reads the saved pair, dealt currency, amount, tenor and provider lists, lets the
        /// configuration view restore itself, then loads amounts and tenors and reconciles the
        /// provider lists with the currently enabled providers.
        /// </summary>
        public void RestoreLayout(RFSSpotOutrightTradeViewLayout LayoutObj)
        {
            string CurrencyPair = string.Empty, DealtAmount = null, Tenor = string.Empty, DealtCcy = string.Empty;
            if (null != LayoutObj && null != LayoutObj.CcyPairTenorObj)
            {
                CurrencyPair = LayoutObj.CcyPairTenorObj.CcyPairName;
                DealtCcy = LayoutObj.CcyPairTenorObj.DealtCcy;
                if (!string.IsNullOrEmpty(LayoutObj.CcyPairTenorObj.DealtAmount))
                {
                    try
                    {
                        // A failure here is logged and DealtAmount stays null, which makes
                        // LoadData pick the first configured amount.
                        DealtAmount = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(LayoutObj.CcyPairTenorObj.DealtAmount);
                    }
                    catch(Exception e)
                    {
                        MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RFSSpotOutrightTradeView.RestoreLayout ", e);
                    }
                }
                Tenor = LayoutObj.Tenor;

                if (RFSUtils.IsProviderConfigurationAllowed())
                {
                    sortedProviders = LayoutObj.GetSortedProviders();
                    selectedProviders = LayoutObj.GetSelectedProviders();
                }
            }

            // The configuration view restores first, so the currency pair read back from it is in
            // place before LoadData loads that pair's amount list.
            configView.RestoreLayout(LayoutObj);
            selectedCcyPair = configView.SelectedCcyPair;
            LoadData(DealtAmount, Tenor);
            // With no saved order the view falls back to every enabled provider, all selected.
            // Otherwise Item2 from the sync call is appended to both lists: for example a saved
            // order [A, B] with Item1 [A, B] and Item2 [C] gives sorted [A, B, C], and C is also
            // added to the selection.
            if (sortedProviders == null || (sortedProviders != null && sortedProviders.Count() == 0))
            {
                sortedProviders = userOptions.FXIOptionsObj.GetRFSEnabledProvidersList();
                selectedProviders = sortedProviders;
            }
            else
            {
                // An empty saved selection is left empty; ValidateInputParameters then reports it
                // when provider configuration is allowed.
                if (selectedProviders.Count() != 0)
                    selectedProviders = RFSUtils.GetSyncronizedRFSSelectedProviders(selectedProviders);
                Tuple<IEnumerable<string>, IEnumerable<string>> SortedProviderLists = RFSUtils.GetSyncronizedRFSSortedProviders(sortedProviders);

                if (SortedProviderLists.Item2.Count() != 0)
                {
                    sortedProviders = SortedProviderLists.Item1.Concat(SortedProviderLists.Item2);
                    selectedProviders = selectedProviders.Concat(SortedProviderLists.Item2);
                }
                else
                    sortedProviders = SortedProviderLists.Item1;
            }
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
            {
                rfsMiFIDControl.ResoreLayout(LayoutObj.MifidDetails);
            }

            // Restored notes tick the remember box, so the return to Normal will not clear them.
            if (null != LayoutObj && !string.IsNullOrEmpty(LayoutObj.Notes))
            {
                NotesControl.textBoxOrderNotes.Text = LayoutObj.Notes.Trim();
                NotesControl.checkBoxRember.IsChecked = true;
            }

            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowLegalEntityTrading)
            {
                // An empty saved legal entity falls back to the user's default from the options.
                string LegalEntity = LayoutObj.LegalEntiry;
                if (string.IsNullOrEmpty(LegalEntity))
                    LegalEntity = userOptions.ICCOptionsObj.SelectedLegalEntity;

                configView.LoadAccounts(LegalEntity);
            }
        }

        /// <summary>
        /// Returning to Normal clears both prices, pauses the countdown, unlocks the inputs and
        /// restores the user's tenor.
        /// </summary>
        public void ClearPrices()
        {
            if (RFSViewState != RFSViewStates.Normal)
                RFSViewState = RFSViewStates.Normal;
        }

        private void ClearPrice()
        {
            bidPriceControl.ClearPrice();
            offerPriceControl.ClearPrice();
        }

        /// <summary>
        /// Unsubscribes from the static price update event; as long as that subscription stays, the
        /// static event keeps a reference to this view and keeps calling it.
        /// </summary>
        public void ReleaseResources()
        {
            RFSMarketDataBookCollection.RFSPriceUpdateAvailable -= new RFSMarketDataBookCollection.MarketBookUpdateEventHandler(OnRFSPriceUpdateAvailable);
            bidPriceControl.OrderRequested -= new EventHandler(OnRFSPriceAccepted);
            offerPriceControl.OrderRequested -= new EventHandler(OnRFSPriceAccepted);
        }

        /// <summary>
        /// Stores the list and reapplies the trading-disabled flag to both price controls at once.
        /// </summary>
        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
            this.disabledCcyPairs = DisabledCcyPairs;
            ApplyThemeForPriceControls();
        }

        /// <summary>
        /// Maps a request's state onto the view; states not listed leave the view as it is.
        /// </summary>
        public void SetRFSViewState(RFSRequest RFSRequestObj)
        {
            if (null == RFSRequestObj)
                return;

            switch (RFSRequestObj.RequestState)
            {
                case RFSRequestStates.Active:
                    RFSViewState = RFSViewStates.PriceUpdated;
                    break;
                case RFSRequestStates.AllTradesCompleted:
                    RFSViewState = RFSViewStates.OrderDealt;
                    break;
                case RFSRequestStates.Failed:
                    // The server error is recorded against its input before the switch to Normal,
                    // so it shows up on the next Get Price check.
                    HandleRFSRequestFailed(RFSRequestObj.ErrorCode);
                    RFSViewState = RFSViewStates.Normal;
                    break;
                case RFSRequestStates.NA:
                case RFSRequestStates.Cancelled:
                case RFSRequestStates.Returned:
                case RFSRequestStates.AllTradesStale:
                case RFSRequestStates.OrderProcessingFailed:
                    RFSViewState = RFSViewStates.Normal;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The button's Tag holds the current zoom state; a null Tag means no state yet, so the
        /// first call always sets the tooltip and image, and a repeat of the current state returns
        /// early.
        /// </summary>
        public void UpdateZoomButtonState(PriceGridControlStates NewState)
        {
            if (this.buttonZoomToggle.Tag != null)
            {
                PriceGridControlStates CurrentState = (PriceGridControlStates)this.buttonZoomToggle.Tag;
                if (CurrentState == NewState)
                    return;
            }
            this.buttonZoomToggle.Tag = NewState;
            switch (NewState)
            {
                case PriceGridControlStates.ZoomIn:
                    ToolTipService.SetToolTip(this.buttonZoomToggle, TOOLTIP_ZOOM_IN);
                    buttonZoomToggle.Content = Application.Current.Resources["imageZoomIn"] as BitmapImage;
                    break;
                case PriceGridControlStates.ZoomOut:
                    ToolTipService.SetToolTip(this.buttonZoomToggle, TOOLTIP_ZOOM_OUT);
                    buttonZoomToggle.Content = Application.Current.Resources["imageZoomOut"] as BitmapImage;
                    break;
            }
        }

        /// <summary>
        /// Keeps selectedCcyPair in step with the configuration view, then reloads amounts and
        /// limits for the new pair.
        /// </summary>
        private void OnCcyPairSelectionChanged(object sender, EventArgs e)
        {
            if (suspendNotifications)
                return;
            selectedCcyPair = configView.SelectedCcyPair;
            HandleCcyPairChange();
        }

        /// <summary>
        /// Adds thousand separators while the user types, only for text that validates as an
        /// amount.
        /// </summary>
        private void OnOrderAmountComboTextChanged(object sender, TextChangedEventArgs e)
        {
            FXIComboBox ComboBox = sender as FXIComboBox;
            string OrderAmountText = ComboBox.EditableTextBox.Text;
            if (string.IsNullOrEmpty(OrderAmountText))
                return;
            string ErrorResourceId = string.Empty;
            if (!InputValidator.ValidateAmount(ref OrderAmountText, false, selectedCcyPair, out ErrorResourceId))
                return;

            if (ESPDealingUtils.ShouldAddThousandSeparator(OrderAmountText))
            {
                OrderAmountText = FormatterBase.Instance.AddThousandSeparator(OrderAmountText);
                if (OrderAmountText != ComboBox.EditableTextBox.Text)
                {
                    // The handler is detached while the text is rewritten, because setting Text
                    // raises TextChanged again and would re-enter this method.
                    ComboBox.TextChanged -= new TextChangedEventHandler(OnOrderAmountComboTextChanged);
                    int SelectionStart = ComboBox.EditableTextBox.CaretIndex;
                    // A caret at the end is moved past the new end: with a comma separator, typing
                    // "1000" with the caret at 4 gives "1,000" and a requested caret index of 6;
                    // any other caret position keeps its index.
                    SelectionStart = SelectionStart == ComboBox.EditableTextBox.Text.Length ? OrderAmountText.Length + 1 : SelectionStart;
                    ComboBox.EditableTextBox.Text = OrderAmountText;
                    ComboBox.EditableTextBox.CaretIndex = SelectionStart;
                    ComboBox.TextChanged += new TextChangedEventHandler(OnOrderAmountComboTextChanged);
                }
            }
        }

        /// <summary>
        /// On leaving the combo, the validator may rewrite the text through its ref parameter; the
        /// rewritten text goes back into the combo and becomes selectedOrderAmount. Empty or
        /// invalid text is left untouched.
        /// </summary>
        private void OnOrderAmountComboLostFocus(object sender, RoutedEventArgs e)
        {
            FXIComboBox ComboBox = sender as FXIComboBox;
            string OrderAmountText = ComboBox.EditableTextBox.Text;
            if (string.IsNullOrEmpty(OrderAmountText))
                return;
            string ErrorResourceId = string.Empty;
            if (!InputValidator.ValidateAmount(ref OrderAmountText, false, selectedCcyPair, out ErrorResourceId))
                return;

            if (OrderAmountText != ComboBox.EditableTextBox.Text)
                ComboBox.Text = OrderAmountText;
            selectedOrderAmount = GetAmountObj(OrderAmountText);
        }

        /// <summary>
        /// Runs when typed text matches no list item; it validates with the stricter true flag and,
        /// on failure, restores the last valid text, refocuses and selects it, and sets Cancel. The
        /// out argument is always assigned.
        /// </summary>
        private void OnOrderAmountNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            FXIComboBox ComboBox = sender as FXIComboBox;
            string OrderAmountText = ComboBox.EditableTextBox.Text;
            e = new FXIComboBoxValidateEventArgs();
            string ErrorResourceId = string.Empty;
            if (!InputValidator.ValidateAmount(ref OrderAmountText, true, selectedCcyPair, out ErrorResourceId))
            {
                if (ComboBox.EditableTextBox != null)
                {
                    Amount amount = new Amount();
                    string LastValidSelected = ComboBox.GetLastValidSelectedText(out amount);
                    ComboBox.EditableTextBox.Text = LastValidSelected;
                    ComboBox.EditableTextBox.Focus();
                    ComboBox.EditableTextBox.SelectAll();
                }
                e.Cancel = true;
            }
        }

        private void OnCancelPriceButtonClick(object sender, RoutedEventArgs e)
        {
            // Taking focus moves it off the input controls, which runs their lost-focus handlers
            // before the state check.
            this.Focus();
            if (rfsViewState == RFSViewStates.PriceRequested)
                return;
            if (CancelRFSPriceClick != null)
                CancelRFSPriceClick(this, ViewId);
            RFSViewState = RFSViewStates.PriceCanceled;
        }

        /// <summary>
        /// Focus is taken first so the amount and tenor lost-focus handlers run before validation;
        /// any errors are joined under a summary line, one per line, and no request is sent.
        /// </summary>
        private void OnGetPriceButtonClick(object sender, RoutedEventArgs e)
        {
            this.Focus();
            validationResult = ValidateInputParameters();
            if (validationResult.Errors.Count > 0)
            {
                System.Text.StringBuilder ErrorMessage = new System.Text.StringBuilder();
                ErrorMessage.AppendLine(MessageDisplayUtils.Instance.GetDisplayText("ID_ERROR_SUMMARY"));
                foreach (string message in validationResult.Errors.Values)
                {
                    ErrorMessage.AppendLine(message);
                }
                ShowValidationAlert(ErrorMessage.ToString(), OnValidationAlertWindowClosed);
                return;
            }
            RequestForPrice();
        }

        /// <summary>
        /// Focuses the first non-null control among the error keys, in the dictionary's enumeration
        /// order.
        /// </summary>
        private void OnValidationAlertWindowClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            if (validationResult.Errors != null && validationResult.Errors.Count > 0)
            {
                foreach (Control control in validationResult.Errors.Keys)
                {
                    if (control != null)
                    {
                        control.Focus();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the tenor picker when keyboard focus leaves it completely; moving focus inside
        /// the picker, such as to its own parts, is ignored.
        /// </summary>
        private void OnTenorDatePickerLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            FXITenorDatePicker TenorDatePicker = sender as FXITenorDatePicker;
            if (null == TenorDatePicker)
                return;

            if (TenorDatePicker.IsKeyboardFocusWithin)
                return;

            string StringTenorValue = TenorDatePicker.GetSelectedDateTenor();
            if (string.IsNullOrEmpty(StringTenorValue))
                return;
            string Tenor = string.Empty;
            DateTime ValueDate;
            // Splits the entry into a tenor or a value date; a recognised tenor written
            // differently replaces the text, so the picker shows the tenor's own form.
            RFSUtils.ExtractValueDate(StringTenorValue, TenorDatePicker.DateFormat, out Tenor, out ValueDate);
            if (!string.IsNullOrEmpty(Tenor) && StringTenorValue != Tenor)
                TenorDatePicker.SetSelectedDateTenor(Tenor);

            string ErrorMessage = string.Empty;
            // Neither a tenor nor a date means the entry is unreadable; a date is also rejected
            // when it is earlier than today's UTC date.
            if ((Tenor == string.Empty) && (ValueDate == DateTime.MinValue))
            {
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_TENOR_OR_VALUE_DATE");
            }
            else if (ValueDate != DateTime.MinValue)
            {
                DateTime SelectedValueDate = ValueDate;
                DateTime TodayDate = CommonUtils.GetCurrentDateTimeInUtc().Date;
                if (SelectedValueDate < TodayDate)
                {
                    ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_VALUE_DATE_EARLIER_THAN_TODAY");
                }
            }
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                EventHandler<Telerik.Windows.Controls.WindowClosedEventArgs> Callback = null;
                ShowValidationAlert(ErrorMessage, Callback);

                // Marking the event handled and refocusing the picker keeps the user on the bad
                // entry.
                e.Handled = true;
                TenorDatePicker.Focus();
            }
            else if (serverValidationResult.ContainsKey(TenorDatePicker))
            {
                UIHelpers.ClearValidationError(TenorDatePicker);
                serverValidationResult.Remove(TenorDatePicker);
            }
        }

        /// <summary>
        /// Only in Normal: near dates (SPOT, TOD, TOM or today's date in the picker format) untick
        /// and hide MiFID, and any other tenor or date shows it.
        /// </summary>
        private void OnTenorDatePickerValueChanged(object sender, TextChangedEventArgs e)
        {
            if (rfsViewState != RFSViewStates.Normal)
                return;

            string StringTenorValue = configView.TenorDatePicker.GetSelectedDateTenor();
            string currentDateTenor = DateTime.Today.Date.ToString(configView.TenorDatePicker.DateFormat);
            if (StringTenorValue == "SPOT" || StringTenorValue == "TOD" ||
                StringTenorValue == "TOM" || StringTenorValue == currentDateTenor)
            {
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
                {
                    rfsMiFIDControl.CheckBoxMiFID.IsChecked = false;
                    HideMiFID();
                }
            }
            else if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
            {
                ShowMiFID();
            }
        }

        /// <summary>
        /// The override stays in force until the view returns to Normal; hiding the button also
        /// re-enables both price controls.
        /// </summary>
        private void OnAmountOverrideButtonClick(object sender, RoutedEventArgs e)
        {
            isUserClickOverrideButton = true;
            UpdateMaxAmountButtonState(false, string.Empty);
        }

        /// <summary>
        /// Runs on a thread-pool thread; the count stops at 0, and UpdateExpiryTimeControls
        /// marshals itself to the UI thread.
        /// </summary>
        private void OnExpiryTimerTick(object state)
        {
            if (expiryCount > 0)
                expiryCount--;
            UpdateExpiryTimeControls();
        }

        /// <summary>
        /// Builds the accept args from the clicked price control; the MiFID flags are added only
        /// when MiFID is allowed and ticked, otherwise they keep their defaults.
        /// </summary>
        private void OnRFSPriceAccepted(object sender, EventArgs e)
        {
            RFSPriceControlClickEventArgs priceControleventArgs = new RFSPriceControlClickEventArgs();
            priceControleventArgs.FXPriceControlBase = sender as FXPriceControlBase;
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
            {
                if (rfsMiFIDControl.CheckBoxMiFID.IsChecked == true)
                {
                    priceControleventArgs.NPFT = rfsMiFIDControl.ButtonNPFT.IsChecked;
                    priceControleventArgs.SFT = rfsMiFIDControl.ButtonSecFinance.IsChecked;
                }
            }
            if (this.RFSPriceAccepted != null)
                this.RFSPriceAccepted(this, priceControleventArgs);
        }

        /// <summary>
        /// Every view gets this static event, so it returns unless its own viewId is among the
        /// updated ids. Once the order is dealt, updates are dropped so the dealt prices stay on
        /// screen; others go to UpdateUI through the dispatcher.
        /// </summary>
        protected virtual void OnRFSPriceUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
        {
            if (!UpdatedViewIds.ContainsKey(viewId))
                return;
            
            MarketDataBook RFSMarketBookObj = DataSrcHolder.GetRFSInstance().GetMarketDataBookByViewId(viewId);
            if (null == RFSMarketBookObj)
                return;
            
            if (rfsViewState == RFSViewStates.OrderDealt)
                return;
            this.Dispatcher.BeginInvoke(uiUpdater, RFSMarketBookObj);
        }

        /// <summary>
        /// Does nothing with no subscriber; a null Tag counts as ZoomIn, so the first click
        /// switches to ZoomOut before the event is raised.
        /// </summary>
        private void OnZoomButtonToggled(object sender, RoutedEventArgs e)
        {
            if (ZoomButtonTogged != null)
            {
                PriceGridControlStates state = PriceGridControlStates.ZoomIn;
                if (this.buttonZoomToggle.Tag != null)
                    state = (PriceGridControlStates)this.buttonZoomToggle.Tag;
                PriceGridControlStates NewState = state == PriceGridControlStates.ZoomIn ? PriceGridControlStates.ZoomOut : PriceGridControlStates.ZoomIn;
                UpdateZoomButtonState(NewState);
                ZoomButtonTogged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Resets the earliest selectable date to the current app-timezone time each time the
        /// calendar opens.
        /// </summary>
        private void OnDatePickerDropDownOpened(object sender, RoutedEventArgs e)
        {
            configView.TenorDatePicker.SelectableDateStart = BrameVan.Common.Utils.TimeUtils.GetCurrentAppTimeZoneDateTime();
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            this.rfsSpotOutrightBorder.BorderBrush = borderNormalColor;
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            this.rfsSpotOutrightBorder.BorderBrush = borderHighlightColor;
        }

        /// <summary>
        /// Clicking anywhere in the view focuses it unless focus is already inside, which also
        /// switches on the highlighted border through OnGotFocus.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsKeyboardFocusWithin == false)
                this.Focus();
        }

        /// <summary>
        /// Opens the LP panel when it is fully closed and closes it when fully open, the close only
        /// once lpConfigControl validates; while an animation is running, width and height are
        /// mixed and the click is ignored.
        /// </summary>
        private void OnConfigLPClicked(object sender, RoutedEventArgs e)
        {
            if (lpConfigControlContainer.Width == 0 && lpConfigControlContainer.Height == 0)
            {
                storyBoardToShowLPConfigCtrl.Begin(this.lpConfigControlContainer);
            }
            else if (lpConfigControlContainer.Width != 0 && lpConfigControlContainer.Height != 0)
            {
                if (lpConfigControl.ValidateControls())
                    storyBoardToHideLPConfigCtrl.Begin(this.lpConfigControlContainer);
            }
        }

        private void OnAdditionalNotesClicked(object sender, RoutedEventArgs e)
        {
            if (notesControlContainer.Width == 0 && notesControlContainer.Height == 0)
                storyBoardToShowAdditionalNotesCtrl.Begin(this.notesControlContainer);
            else if (notesControlContainer.Width != 0 && notesControlContainer.Height != 0)
            {
                storyBoardToHideAdditionalNotesCtrl.Begin(this.notesControlContainer);
            }
        }

        /// <summary>
        /// Builds the notes panel storyboards: 0 to 300 by 0 to 200 on show, the reverse on hide,
        /// both running 300 ms. Targets are given by name, so the container's x:Name must resolve
        /// from the element passed to Begin.
        /// </summary>
        private void InitializeAdditionalNotesCtrlAnimation()
        {
            this.storyBoardToShowAdditionalNotesCtrl = new Storyboard();
            DoubleAnimation widthAnimation = new DoubleAnimation();
            widthAnimation.From = 0;
            widthAnimation.To = ORDER_NOTES_PANEL_WIDTH;
            widthAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, LPCONFIG_PANEL_TOGGLE_DELAY));

            DoubleAnimation heightAnimation = new DoubleAnimation();
            heightAnimation.From = 0;
            heightAnimation.To = ORDER_NOTES_PANEL_HEIGHT;
            heightAnimation.Duration = widthAnimation.Duration;

            storyBoardToShowAdditionalNotesCtrl.Children.Add(widthAnimation);
            Storyboard.SetTargetName(widthAnimation, notesControlContainer.Name);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(FrameworkElement.WidthProperty));
            storyBoardToShowAdditionalNotesCtrl.Children.Add(heightAnimation);
            Storyboard.SetTargetName(heightAnimation, notesControlContainer.Name);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(FrameworkElement.HeightProperty));

            // After opening, the LP panel grid drops to z-index 99 and trading is locked; after
            // closing it goes to 120 and trading is unlocked.
            storyBoardToShowAdditionalNotesCtrl.Completed += (object obj, EventArgs args) =>
            {
                Panel.SetZIndex(gridLPConfigPanel, 99);
                DisableTrading();
            };

            storyBoardToHideAdditionalNotesCtrl = new Storyboard();

            widthAnimation = new DoubleAnimation();
            widthAnimation.From = ORDER_NOTES_PANEL_WIDTH;
            widthAnimation.To = 0;
            widthAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, LPCONFIG_PANEL_TOGGLE_DELAY));

            heightAnimation = new DoubleAnimation();
            heightAnimation.From = ORDER_NOTES_PANEL_HEIGHT;
            heightAnimation.To = 0;
            heightAnimation.Duration = widthAnimation.Duration;

            storyBoardToHideAdditionalNotesCtrl.Children.Add(widthAnimation);
            Storyboard.SetTargetName(widthAnimation, notesControlContainer.Name);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(FrameworkElement.WidthProperty));
            storyBoardToHideAdditionalNotesCtrl.Children.Add(heightAnimation);
            Storyboard.SetTargetName(heightAnimation, notesControlContainer.Name);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(FrameworkElement.HeightProperty));

            storyBoardToHideAdditionalNotesCtrl.Completed += (object obj, EventArgs args) =>
            {
                Panel.SetZIndex(gridLPConfigPanel, 120);
                EnableTrading();
            };
        }

        /// <summary>
        /// Builds the LP panel storyboards, 0 to 370 by 0 to 270 and back, in the same way as the
        /// notes ones.
        /// </summary>
        private void InitializeLPCtrlAnimation()
        {
            this.storyBoardToShowLPConfigCtrl = new Storyboard();
            DoubleAnimation widthAnimation = new DoubleAnimation();
            widthAnimation.From = 0;
            widthAnimation.To = LPCONFIG_PANEL_WIDTH;
            widthAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, LPCONFIG_PANEL_TOGGLE_DELAY));

            DoubleAnimation heightAnimation = new DoubleAnimation();
            heightAnimation.From = 0;
            heightAnimation.To = LPCONFIG_PANEL_HEIGHT;
            heightAnimation.Duration = widthAnimation.Duration;

            storyBoardToShowLPConfigCtrl.Children.Add(widthAnimation);
            Storyboard.SetTargetName(widthAnimation, lpConfigControlContainer.Name);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(FrameworkElement.WidthProperty));
            storyBoardToShowLPConfigCtrl.Children.Add(heightAnimation);
            Storyboard.SetTargetName(heightAnimation, lpConfigControlContainer.Name);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(FrameworkElement.HeightProperty));

            // The saved lists are loaded into the LP control only once the panel has fully opened,
            // with the default sort type.
            storyBoardToShowLPConfigCtrl.Completed += (object obj, EventArgs args) =>
            {
                Panel.SetZIndex(gridNotesConfigPanel, 99);
                DisableTrading();
                LiquidityProviderConfigDetails liquidityProviderConfigDetails = new LiquidityProviderConfigDetails(sortedProviders, selectedProviders, RFSPriceSortType.Default);
                lpConfigControl.LoadLPConfiguration(liquidityProviderConfigDetails);
            };

            storyBoardToHideLPConfigCtrl = new Storyboard();
            widthAnimation = new DoubleAnimation();
            widthAnimation.From = LPCONFIG_PANEL_WIDTH;
            widthAnimation.To = 0;
            widthAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, LPCONFIG_PANEL_TOGGLE_DELAY));

            heightAnimation = new DoubleAnimation();
            heightAnimation.From = LPCONFIG_PANEL_HEIGHT;
            heightAnimation.To = 0;
            heightAnimation.Duration = widthAnimation.Duration;

            storyBoardToHideLPConfigCtrl.Children.Add(widthAnimation);
            Storyboard.SetTargetName(widthAnimation, lpConfigControlContainer.Name);
            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(FrameworkElement.WidthProperty));
            storyBoardToHideLPConfigCtrl.Children.Add(heightAnimation);
            Storyboard.SetTargetName(heightAnimation, lpConfigControlContainer.Name);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath(FrameworkElement.HeightProperty));

            // On close, the edited order and selection become the lists used in later requests and
            // layouts, and the notes panel grid returns to z-index 110.
            storyBoardToHideLPConfigCtrl.Completed += (object obj, EventArgs args) =>
            {
                LiquidityProviderConfigDetails liquidityProviderConfigDetails = lpConfigControl.GetLPConfiguration();
                sortedProviders = liquidityProviderConfigDetails.SortedProviders;
                selectedProviders = liquidityProviderConfigDetails.SelectedProviders;
                Panel.SetZIndex(gridNotesConfigPanel, 110);
                EnableTrading();
            };
        }

        /// <summary>
        /// Disables the view and stretches two lock panes to half the current ActualWidth each, so
        /// together they cover it; a later resize does not change their width.
        /// </summary>
        private void DisableTrading()
        {
            viewContainer.IsEnabled = false;
            leftLockPane.HorizontalAlignment = HorizontalAlignment.Stretch;
            rightLockPane.HorizontalAlignment = HorizontalAlignment.Stretch;
            leftLockPane.Width = rightLockPane.Width = (this.ActualWidth / 2);
        }

        /// <summary>
        /// Undoes DisableTrading: re-enables the view and shrinks the lock panes back to zero width
        /// at their edges.
        /// </summary>
        private void EnableTrading()
        {
            this.viewContainer.IsEnabled = true;
            leftLockPane.Width = rightLockPane.Width = 0;
            leftLockPane.HorizontalAlignment = HorizontalAlignment.Left;
            rightLockPane.HorizontalAlignment = HorizontalAlignment.Right;
        }

        /// <summary>
        /// Each price control gets its own unique identifier and is placed in row 0 of
        /// priceControlContainer.
        /// </summary>
        private void CreatePriceControls()
        {
            bidPriceControl = new FXBidPriceControlOutright(CommonUtils.CreateUniqueViewIdentifier(), true, 0);
            bidPriceControl.Margin = new Thickness(4, 4, 4, 0);
            Grid.SetRow(bidPriceControl, 0);
            Grid.SetColumn(bidPriceControl, 0);
            priceControlContainer.Children.Add(bidPriceControl);

            offerPriceControl = new FXOfferPriceControlOutright(CommonUtils.CreateUniqueViewIdentifier(), false, 0);
            offerPriceControl.Margin = new Thickness(4, 4, 4, 0);
            Grid.SetRow(offerPriceControl, 0);
            Grid.SetColumn(offerPriceControl, 1);
            priceControlContainer.Children.Add(offerPriceControl);
        }

        /// <summary>
        /// Loads the localized zoom tooltips, border brushes and button handlers, caches the UI
        /// delegates, and builds both panel animations so they exist before any panel button is
        /// clicked.
        /// </summary>
        private void Intialize()
        {
            this.Focusable = true;
            TOOLTIP_ZOOM_IN = MessageDisplayUtils.Instance.GetDisplayText("ZOOM_IN");
            TOOLTIP_ZOOM_OUT = MessageDisplayUtils.Instance.GetDisplayText("ZOOM_OUT");
            borderNormalColor = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
            borderHighlightColor = Application.Current.Resources["pgHeaderHighlightBackground"] as SolidColorBrush;
            btnGetPrice.Click += new RoutedEventHandler(OnGetPriceButtonClick);
            btnCancelPrice.Click += new RoutedEventHandler(OnCancelPriceButtonClick);
            btnAmountOverride.Click += new RoutedEventHandler(OnAmountOverrideButtonClick);
            buttonZoomToggle.Click += new RoutedEventHandler(OnZoomButtonToggled);
            uiUpdater = new Action<MarketDataBook>(UpdateUI);
            expiryTimeUpdater = new Action(UpdateExpiryTimeControls);
            this.GotFocus += new RoutedEventHandler(OnGotFocus);
            this.LostFocus += new RoutedEventHandler(OnLostFocus);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
            btnConfigLP.Click += new RoutedEventHandler(OnConfigLPClicked);
            btnNotes.Click += new RoutedEventHandler(OnAdditionalNotesClicked);
            InitializeLPCtrlAnimation();
            InitializeAdditionalNotesCtrlAnimation();
        }

        /// <summary>
        /// The removals come first so repeated calls never leave two subscriptions; C# delegate
        /// removal matches on target and method, so a new delegate instance still removes the
        /// earlier one, and removing one that was never added does nothing.
        /// </summary>
        private void SubscribeToControlEvents()
        {
            try
            {
                RFSMarketDataBookCollection.RFSPriceUpdateAvailable -= new RFSMarketDataBookCollection.MarketBookUpdateEventHandler(OnRFSPriceUpdateAvailable);
                bidPriceControl.OrderRequested -= new EventHandler(OnRFSPriceAccepted);
                offerPriceControl.OrderRequested -= new EventHandler(OnRFSPriceAccepted);
            }
            catch (Exception)
            {

            }
            finally
            {
                RFSMarketDataBookCollection.RFSPriceUpdateAvailable += new RFSMarketDataBookCollection.MarketBookUpdateEventHandler(OnRFSPriceUpdateAvailable);
                bidPriceControl.OrderRequested += new EventHandler(OnRFSPriceAccepted);
                offerPriceControl.OrderRequested += new EventHandler(OnRFSPriceAccepted);
            }
        }

        /// <summary>
        /// Loads the outright tenor list and date format, then the amount; an empty or unrecognised
        /// tenor falls back to SPOT.
        /// </summary>
        private void LoadData(string DealtAmount, string tenor)
        {
            configView.TenorDatePicker.LoadTenors(RFSUtils.GetOutrightTenors());
            configView.TenorDatePicker.DateFormat = userOptions.ICCOptionsObj.DateFormat;

            LoadOrderAmountCombo(configView.ComboBoxAmount, false, DealtAmount);
            UpdateMaxNotionalAmount();
            configView.ComboBoxAmount.IsTextSearchEnabled = !userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
            if (RFSUtils.IsValidTenor(tenor))
            {
                configView.TenorDatePicker.SetSelectedDateTenor(tenor);
            }
            else
                configView.TenorDatePicker.SetSelectedDateTenor("SPOT");
        }

        /// <summary>
        /// Switches both price controls to the Spot or Outright layout of the last request.
        /// </summary>
        private void UpdatePriceControlLayout()
        {
            if (currentRFSPriceRequest != null)
            {
                this.bidPriceControl.UpdateLayout(currentRFSPriceRequest.PriceType);
                this.offerPriceControl.UpdateLayout(currentRFSPriceRequest.PriceType);
            }
        }

        /// <summary>
        /// Only acts in Normal; the state moves to PriceRequested even when no handler is attached,
        /// locking the inputs.
        /// </summary>
        private void RequestForPrice()
        {
            if (rfsViewState == RFSViewStates.Normal)
            {
                if (this.RFSPriceRequested != null)
                {
                    currentRFSPriceRequest = GetRFSPriceRequest();
                    this.RFSPriceRequested(this, new RFSPriceRequestEventArgs() { RFSPriceRequestObj = currentRFSPriceRequest });
                    UpdatePriceControlLayout();
                }
                RFSViewState = RFSViewStates.PriceRequested;
            }
        }

        /// <summary>
        /// Builds a one-level top-of-book request from the inputs. For example a "SPOT" tenor gives
        /// a Spot request, "1W" gives Outright with that Tenor, and text that is no tenor is parsed
        /// with the picker's date format as the ValueDate of an Outright request.
        /// </summary>
        private RFSPriceRequest GetRFSPriceRequest()
        {
            Amount DealtAmount = new Amount(configView.ComboBoxAmount.EditableTextBox.Text);
            RFSPriceRequest RFSPriceRequestObj = new RFSPriceRequest();
            RFSPriceRequestObj.BookDepth = 1;
            RFSPriceRequestObj.CcyPair = selectedCcyPair;
            RFSPriceRequestObj.DealtAmount = DealtAmount.AbsoluteDecimalAmount;
            RFSPriceRequestObj.DealtCcy = configView.DealtCcy;
            RFSPriceRequestObj.Expiry = userOptions.ICCOptionsObj.RFSExpiryTime;
            RFSPriceRequestObj.FullBookRequired = false;
            RFSPriceRequestObj.Organization = BrameVan.Portable.GlobalData.UserInfo.OrganizationName;
            RFSPriceRequestObj.PriceType = TradeTypes.Outright;
            RFSPriceRequestObj.TradeSide = configView.GetTradeSide();
            string Tenor = configView.TenorDatePicker.GetSelectedDateTenor();
            if (RFSUtils.IsValidTenor(Tenor))
            {
                RFSPriceRequestObj.Tenor = Tenor;
                if (Converter.ConvertToUpper(RFSPriceRequestObj.Tenor) == "SPOT")
                    RFSPriceRequestObj.PriceType = TradeTypes.Spot;
            }
            else
            {
                RFSPriceRequestObj.ValueDate = Converter.ConvertToDateTime(Tenor, configView.TenorDatePicker.DateFormat);
            }

            // The channel string depends only on the resulting price type, Spot or not.
            RFSPriceRequestObj.Channel = RFSPriceRequestObj.PriceType == TradeTypes.Spot ? "OCX/DT/RFS/SP" : "OCX/DT/RFS/OR";
            RFSPriceRequestObj.ViewId = ViewId;
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowLegalEntityTrading)
                RFSPriceRequestObj.Account = configView.GetSelectedLegalEntity();
            // Only the selected providers are sent, in the list's current order.
            RFSPriceRequestObj.Providers.AddRange(selectedProviders);
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid)
            {
                if (rfsMiFIDControl.CheckBoxMiFID.IsChecked == true)
                {
                    if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowMTF)
                        RFSPriceRequestObj.MTF = rfsMiFIDControl.CheckBoxMTF.IsChecked;
                    // Entries tagged or named "None" mean no choice, so those fields are left
                    // unset on the request.
                    RadComboBoxItemEx IDM = rfsMiFIDControl.ComboBoxInvDecisionMaker.SelectedItem as RadComboBoxItemEx;
                    string IDMValue = IDM.Tag;
                    if (IDMValue != "None")
                        RFSPriceRequestObj.InvestmentDecisionMaker = IDMValue;

                    string tradingCapacityValue = rfsMiFIDControl.ComboBoxTradingCapacity.SelectedItem.ToString();
                    if (tradingCapacityValue != "None")
                        RFSPriceRequestObj.TradingCapacity = tradingCapacityValue;
                }
            }
            // Typed notes are sent trimmed as settlement instructions whether or not the remember
            // box is ticked.
            string Notes = NotesControl.textBoxOrderNotes.Text;
            if (!string.IsNullOrEmpty(Notes))
                RFSPriceRequestObj.SettlementInstructions = Notes.Trim();
            return RFSPriceRequestObj;
        }

        /// <summary>
        /// Shortens SPOT to SP for the picker's display text; other tenors pass through unchanged.
        /// </summary>
        private string GetDisplayTenor(string DisplayTenor)
        {
            if (DisplayTenor == "SPOT")
                return "SP";
            return DisplayTenor;
        }

        /// <summary>
        /// Applies one market book on the UI thread: a non-zero Expiry replaces the server
        /// countdown, the tenor display gains the value date, each side's top rate fills its
        /// control, and then the max notional limit is checked unless overridden.
        /// </summary>
        private void UpdateUI(MarketDataBook MarketDataBookObj)
        {
            try
            {
                if (MarketDataBookObj.Expiry != 0)
                    serverExpiryCount = MarketDataBookObj.Expiry;

                // The tenor prefix plus the book's display value date is shown both in the picker
                // and in a visible text block; SetUserSelectedValueDate undoes this when the view
                // returns to Normal.
                if (!string.IsNullOrEmpty(MarketDataBookObj.DisplayValueDate) && !string.IsNullOrEmpty(currentRFSPriceRequest.Tenor))
                {
                    string DispayValueDate = GetDisplayTenor(currentRFSPriceRequest.Tenor) + " " + MarketDataBookObj.DisplayValueDate;
                    configView.TenorDatePicker.ShowSelectedDateTenor(DispayValueDate);
                    configView.TenorDateTextBlock.Text = DispayValueDate;
                    configView.TenorDateTextBlockContainer.Visibility = Visibility.Visible;
                }

                // A null rate list leaves that side's control untouched, while an empty one passes
                // null and resets the control to "--".
                if (MarketDataBookObj.BidRates != null)
                    UpdateUI(MarketDataBookObj.BidRates.Count > 0 ? MarketDataBookObj.BidRates[0] : null, bidPriceControl);
                if (MarketDataBookObj.OfferRates != null)
                    UpdateUI(MarketDataBookObj.OfferRates.Count > 0 ? MarketDataBookObj.OfferRates[0] : null, offerPriceControl);

                if (!isUserClickOverrideButton)
                {
                    decimal MidRate = RFSUtils.GetMidRateForMaxNotionalAmountValidation(MarketDataBookObj);
                    ValidateMaxNotionalAmount(MidRate);
                }
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RFSSwapTradeView.UpdateUI.", e);
            }
        }

        /// <summary>
        /// Copies one rate into a price control; a null rate leaves every field at its "--" or
        /// empty default.
        /// </summary>
        private void UpdateUI(DataSrcRate DataSrcRateObj, FXRFSPriceControlBase PriceControlObj)
        {
            if (null == PriceControlObj)
                return;

            int FractionalPipsLength = 2;
            string Provider = "--";
            string MidRatePips = string.Empty;
            string SpotRate = "--";
            string OutrightPoints = string.Empty;
            string BigFigure = "--";
            string Pips = "--";
            string FractionalPips = string.Empty;
            string Amount1 = "--";
            string Amount2 = "--";
            string QuoteID = string.Empty;
            string ProviderQuoteID = string.Empty;
            PriceMovementIndicators PriceMovementIndicator = PriceMovementIndicators.None;
            decimal Price = 0;
            if (DataSrcRateObj != null)
            {
                Provider = DataSrcRateObj.ProviderName;
                SpotRate = DataSrcRateObj.DisplaySpotRate;

                BigFigure = DataSrcRateObj.BigFigureWithSpread;
                Pips = DataSrcRateObj.PipsWithSpread;
                FractionalPips = string.Empty;
                // The first two characters become Pips and the rest FractionalPips: "456" gives
                // "45" and "6", while "45" stays whole with no fractional part.
                if (Pips.Length > FractionalPipsLength)
                {
                    FractionalPips = Pips.Substring(FractionalPipsLength, Pips.Length - FractionalPipsLength);
                    Pips = Pips.Substring(0, FractionalPipsLength);
                }

                OutrightPoints = DataSrcRateObj.DisplayNearLegForwardPoints;

                if (DataSrcRateObj.PriceMovementIndicator > 0)
                {
                    PriceMovementIndicator = PriceMovementIndicators.Up;
                }
                else if (DataSrcRateObj.PriceMovementIndicator < 0)
                {
                    PriceMovementIndicator = PriceMovementIndicators.Down;
                }

                if (null != DataSrcRateObj.FXQuoteObj)
                {
                    QuoteID = DataSrcRateObj.FXQuoteObj.QuoteReferenceId;
                    Price = DataSrcRateObj.FXQuoteObj.Rate;
                }

                MidRatePips = DataSrcRateObj.DisplayMidRatePips;

                // The amount order is reversed between sides: the bid control's BuyAmount gets the
                // term amount and the offer's gets the base amount.
                if (PriceControlObj.IsBidControl)
                {
                    Amount1 = DataSrcRateObj.DisplayTermAmount;
                    Amount2 = DataSrcRateObj.DisplayBaseAmount;
                }
                else
                {
                    Amount1 = DataSrcRateObj.DisplayBaseAmount;
                    Amount2 = DataSrcRateObj.DisplayTermAmount;
                }
            }
            // Tested before the control is overwritten, so the expiry panel appears on the first
            // real price after a "--" placeholder.
            if (PriceControlObj.Provider == "--" && BigFigure != "--")
            {
                ShowExpiryTimePanel();
            }
            PriceControlObj.Provider = Provider;
            PriceControlObj.SpotRate = SpotRate;
            PriceControlObj.MidRate = MidRatePips;
            PriceControlObj.OutrightPoints = OutrightPoints;
            PriceControlObj.QuoteId = QuoteID;
            PriceControlObj.PriceMovementIndicator = PriceMovementIndicator;
            PriceControlObj.Price = Price;
            PriceControlObj.BigFigure = BigFigure;
            PriceControlObj.Pips = Pips;
            PriceControlObj.FractionalPips = FractionalPips;
            PriceControlObj.BuyAmount = Amount1;
            PriceControlObj.SellAmount = Amount2;
        }

        private void ShowExpiryTimePanel()
        {
            if (progressBarPanel.Visibility != Visibility.Visible)
                this.progressBarPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Compares the request size in base currency with the pair's limit, using the mid rate
        /// when the amount is dealt in the variable currency; a zero mid rate hides the override
        /// button and returns.
        /// </summary>
        private void ValidateMaxNotionalAmount(decimal MidRate)
        {
            if (MidRate == 0)
            {
                UpdateMaxAmountButtonState(false, string.Empty);
                return;
            }

            // No request, no limit or an override in place skip the check; a visible override
            // button is hidden first.
            if (null == currentRFSPriceRequest ||
                maxNotionalAmount.AbsoluteDecimalAmount == 0 ||
                MidRate == 0 ||
                isUserClickOverrideButton)
            {
                if (btnAmountOverride.Visibility == Visibility.Visible)
                {
                    UpdateMaxAmountButtonState(false, string.Empty);
                }
                return;
            }

            CurrencyPair CcyPair = new CurrencyPair(currentRFSPriceRequest.CcyPair);
            // The larger of the near and far amounts is checked; an amount in the variable
            // currency is converted, so 1,300,000 at a mid of 1.3 becomes 1,000,000 before the
            // comparison.
            decimal DealtAmount = Math.Max(currentRFSPriceRequest.DealtAmount, currentRFSPriceRequest.FarDealtAmount);
            if (CcyPair.VariableCurrency == currentRFSPriceRequest.DealtCcy)
            {
                DealtAmount = DealtAmount / MidRate;
            }
            // Over the limit shows the override button with its tooltip, which also disables both
            // price controls until the user overrides.
            if (DealtAmount > maxNotionalAmount.AbsoluteDecimalAmount)
                UpdateMaxAmountButtonState(true, overrideButtonToolTip);
            else
                UpdateMaxAmountButtonState(false, string.Empty);
        }

        /// <summary>
        /// Reads the per-pair max order size; an empty setting gives a default Amount. Skips
        /// silently before a pair is chosen or options are loaded.
        /// </summary>
        private void UpdateMaxNotionalAmount()
        {
            if (string.IsNullOrEmpty(selectedCcyPair))
                return;

            if (null == userOptions)
                return;

            string MaxOrderSize = userOptions.FXIOptionsObj.GetMaxOrderSize(selectedCcyPair);
            if (string.IsNullOrEmpty(MaxOrderSize))
                maxNotionalAmount = new Amount();
            else
                maxNotionalAmount = new Amount(MaxOrderSize);

            overrideButtonToolTip = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_GRID_DEALING_SIZE_OVER_LIMIT_MESSAGE", maxNotionalAmount.AbbreviatedAmount);
        }

        /// <summary>
        /// A new pair resets the amount to its first configured size, reloads the limit, reapplies
        /// the trading-disabled state and drops all validation errors, server ones included.
        /// </summary>
        private void HandleCcyPairChange()
        {
            LoadOrderAmountCombo(configView.ComboBoxAmount, true);
            UpdateMaxNotionalAmount();
            ApplyThemeForPriceControls();
            ClearValidationErrors();
        }

        /// <summary>
        /// Trading is disabled while the override button is showing or when the pair is in the
        /// disabled list; the themes are reapplied afterwards so the controls show the flag.
        /// </summary>
        private void ApplyThemeForPriceControls()
        {
            bool bTradingstatus = false;
            if (btnAmountOverride.Visibility == Visibility.Visible)
            {
                bTradingstatus = true;
            }
            else
            {
                string CurrencyPair = selectedCcyPair;
                if (null != disabledCcyPairs && disabledCcyPairs.Contains(CurrencyPair))
                {
                    bTradingstatus = true;
                }
            }
            bidPriceControl.TradingDisabled = bTradingstatus;
            offerPriceControl.TradingDisabled = bTradingstatus;
            bidPriceControl.ApplyTheme();
            offerPriceControl.ApplyTheme();
        }

        /// <summary>
        /// Fills the combo with the pair's configured amounts and picks the shown one; with no
        /// configured amounts the combo is left as it is.
        /// </summary>
        private void LoadOrderAmountCombo(FXIComboBox ComboBox, bool Reset, string DealtAmount = null)
        {
            if (null == userOptions || null == ComboBox.EditableTextBox)
                return;

            List<string> Amounts = userOptions.GetConfiguredOrderAmounts(selectedCcyPair);
            string ErrorResourceID = string.Empty;
            if (Amounts.Count > 0)
            {
                OptionsHelper.LoadDropDownList(ComboBox, Amounts);
                string defaultAmount = string.Empty;
                // Reset or no given amount selects the first list entry; a given amount is used
                // only if valid, so an invalid one leaves defaultAmount empty and clears the text.
                if (Reset)
                    defaultAmount = ComboBox.Items[0].ToString();
                else
                {
                    if (string.IsNullOrEmpty(DealtAmount))
                        defaultAmount = ComboBox.Items[0].ToString();
                    else
                    {
                        if (!string.IsNullOrEmpty(DealtAmount) &&
                            Amount.IsValid(ref DealtAmount, false, out ErrorResourceID))
                        {
                            // Abbreviated amounts get the decimal indicator replaced before being
                            // shown.
                            if (Validator.IsAbbreviatedAmout(DealtAmount))
                            {
                                DealtAmount = FormatterBase.Instance.ReplaceDecimalIndicator(DealtAmount);
                            }
                            defaultAmount = DealtAmount;
                        }
                    }
                }

                ComboBox.EditableTextBox.Text = defaultAmount;
                ComboBox.Text = defaultAmount;
                selectedOrderAmount = GetAmountObj(defaultAmount);
            }
        }

        /// <summary>
        /// Locks or unlocks the inputs that shape a request, so they cannot change while a price is
        /// live.
        /// </summary>
        private void UpdateRFSInputControlsState(bool Enable)
        {
            this.configurationContentControl.IsEnabled = Enable;
            this.rfsMiFIDControl.IsEnabled = Enable;
            this.btnConfigLP.IsEnabled = Enable;
            this.btnNotes.IsEnabled = Enable;
        }

        /// <summary>
        /// Puts the user's own tenor or value date back into the picker, replacing the streamed
        /// value date text, then hides the text block.
        /// </summary>
        private void SetUserSelectedValueDate()
        {
            if (null == currentRFSPriceRequest)
                return;
            if (!string.IsNullOrEmpty(currentRFSPriceRequest.Tenor))
            {
                configView.TenorDatePicker.SetSelectedDateTenor(currentRFSPriceRequest.Tenor);
            }
            else if (currentRFSPriceRequest.ValueDate != DateTime.MinValue)
            {
                configView.TenorDatePicker.SetSelectedDateTenor(FormatterBase.Instance.GetFormattedDate(currentRFSPriceRequest.ValueDate));
            }
            configView.TenorDateTextBlock.Text = string.Empty;
            configView.TenorDateTextBlockContainer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Lays out buttons, timer and inputs for the current state; it runs only on actual state
        /// changes and once from InitializePostLogin.
        /// </summary>
        private void HandleRFSViewStateChange()
        {
            switch (rfsViewState)
            {
                case RFSViewStates.Normal:
                    ClearPrice();
                    btnGetPrice.Visibility = Visibility.Visible;
                    btnGetPrice.IsEnabled = true;
                    btnCancelPrice.Visibility = Visibility.Collapsed;
                    btnCancelPrice.IsEnabled = true;
                    progressBarPanel.Visibility = Visibility.Collapsed;
                    UpdateRFSInputControlsState(true);
                    // Change(-1, -1) pauses the timer without disposing it, so the next
                    // PriceUpdated reuses it.
                    if (null != expiryTimer)
                        expiryTimer.Change(-1, -1);
                    // Resets both counters and the progress bar to the full configured expiry for
                    // the next request.
                    serverExpiryCount = expiryCount = userOptions.ICCOptionsObj.RFSExpiryTime;
                    expiryStatusProgressBar.Value = expiryStatusProgressBar.Maximum;
                    textBlockExpiryTimeRemaining.Text = userOptions.ICCOptionsObj.RFSExpiryTime.ToString();
                    isUserClickOverrideButton = false;
                    UpdateMaxAmountButtonState(false, string.Empty);
                    SetUserSelectedValueDate();
                    // Notes are kept between requests only when the remember box is ticked.
                    if (this.NotesControl.checkBoxRember.IsChecked==false)
                        this.NotesControl.textBoxOrderNotes.Text = string.Empty;
                    break;

                case RFSViewStates.PriceUpdated:
                    btnGetPrice.IsEnabled = true;
                    if (null == expiryTimer)
                    {
                        expiryTimer = new Timer(OnExpiryTimerTick);
                    }
                    // Starts the one-second ticks from now; since the setter ignores repeats,
                    // further price updates do not restart the countdown.
                    expiryTimer.Change(1000, 1000);
                    break;

                // Only disables Cancel; the owner's later Cancelled state brings the view back to
                // Normal.
                case RFSViewStates.PriceCanceled:
                    btnCancelPrice.IsEnabled = false;
                    break;

                case RFSViewStates.PriceRequested:
                    btnCancelPrice.Visibility = Visibility.Visible;
                    btnGetPrice.Visibility = Visibility.Collapsed;
                    textBlockExpiryTimeRemaining.Text = userOptions.ICCOptionsObj.RFSExpiryTime.ToString();
                    UpdateRFSInputControlsState(false);
                    break;

                // Both price controls are disabled and OnRFSPriceUpdateAvailable drops further
                // updates, so the dealt prices stay frozen.
                case RFSViewStates.OrderDealt:
                    btnCancelPrice.IsEnabled = false;
                    bidPriceControl.IsEnabled = false;
                    offerPriceControl.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Timer ticks arrive off the UI thread, so the method re-posts itself to the dispatcher
        /// before touching any control.
        /// </summary>
        private void UpdateExpiryTimeControls()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(expiryTimeUpdater);
                return;
            }

            // Shows the smaller of the local and server counts; a negative server value hides the
            // panel.
            int localExpiry = serverExpiryCount < expiryCount ? serverExpiryCount : expiryCount;
            if (localExpiry < 0)
            {
                this.progressBarPanel.Visibility = Visibility.Collapsed;
                return;
            }

            // Expressed as a percentage of the configured expiry and clamped to the bar's range: 7
            // seconds left of 10 gives 70.
            double expiryStatusProgressBarValue = ((double)localExpiry / (double)userOptions.ICCOptionsObj.RFSExpiryTime) * 100;
            if (expiryStatusProgressBarValue < expiryStatusProgressBar.Minimum)
            {
                expiryStatusProgressBarValue = expiryStatusProgressBar.Minimum;
            }
            else if (expiryStatusProgressBarValue > expiryStatusProgressBar.Maximum)
            {
                expiryStatusProgressBarValue = expiryStatusProgressBar.Maximum;
            }

            textBlockExpiryTimeRemaining.Text = localExpiry.ToString();
            expiryStatusProgressBar.Value = expiryStatusProgressBarValue;
        }

        /// <summary>
        /// The override button and the price controls move together: showing the button disables
        /// both controls, and hiding it enables them.
        /// </summary>
        private void UpdateMaxAmountButtonState(bool IsVisible, string ToolTip)
        {
            if (IsVisible)
            {
                btnAmountOverride.Visibility = Visibility.Visible;
                toolTipButtonAmountOverride.Content = ToolTip;
                this.bidPriceControl.IsEnabled = false;
                this.offerPriceControl.IsEnabled = false;
            }
            else
            {
                if (!IsVisible)
                {
                    btnAmountOverride.Visibility = Visibility.Collapsed;
                    toolTipButtonAmountOverride.Content = string.Empty;
                    this.bidPriceControl.IsEnabled = true;
                    this.offerPriceControl.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Drops stored server errors and the picker's error display, for example after a pair
        /// change.
        /// </summary>
        private void ClearValidationErrors()
        {
            serverValidationResult.Clear();
            UIHelpers.ClearValidationError(configView.TenorDatePicker);
        }

        /// <summary>
        /// Merges the configuration view's checks with the amount, tenor or date, stored server
        /// errors, MiFID fields and provider selection into one error map keyed by control.
        /// </summary>
        private ValidationResult ValidateInputParameters()
        {
            ValidationResult oValidationResult = configView.ValidateInputParameters();

            string ErrorMessage = string.Empty;
            string ErrorResourceId = string.Empty;
            string OrderAmountText = configView.ComboBoxAmount.EditableTextBox.Text;
            bool IsValidOrderAmount = InputValidator.ValidateAmount(ref OrderAmountText, false, selectedCcyPair, out ErrorResourceId);
            // An amount error is recorded only when the validator also gives a message resource
            // id.
            if (!IsValidOrderAmount && !string.IsNullOrEmpty(ErrorResourceId))
            {
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText(ErrorResourceId);
                oValidationResult.Errors.Add(configView.ComboBoxAmount, ErrorMessage);
            }

            string StringTenorValue = configView.TenorDatePicker.GetSelectedDateTenor();
            string Tenor = string.Empty;
            DateTime ValueDate;
            RFSUtils.ExtractValueDate(StringTenorValue, configView.TenorDatePicker.DateFormat, out Tenor, out ValueDate);

            bool IsValidTenorValueDate = (Tenor != string.Empty || ValueDate != DateTime.MinValue);
            if (!IsValidTenorValueDate)
            {
                // The value is neither valid tenor nor value date
                oValidationResult.Errors.Add(configView.TenorDatePicker,
                    MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_TENOR_OR_VALUE_DATE"));
            }

            // A tenor counts as today, so only a typed value date can fail the earlier-than-today
            // check.
            if (IsValidTenorValueDate)
            {
                DateTime SelectedValueDate;
                if (ValueDate != DateTime.MinValue)
                {
                    // User has entered value date
                    SelectedValueDate = ValueDate;
                }
                else
                {
                    // User has chosen a tenor
                    DateTime TodayDate = CommonUtils.GetCurrentDateTimeInUtc().Date;
                    SelectedValueDate = TodayDate;
                }

                DateTime CurrentDateTime = CommonUtils.GetCurrentDateTimeInUtc();
                DateTime TodayDate1 = CurrentDateTime.Date;
                if (SelectedValueDate != DateTime.MinValue && SelectedValueDate < TodayDate1)
                {
                    // The selected value date is before today's date
                    oValidationResult.Errors.Add(configView.TenorDatePicker,
                        MessageDisplayUtils.Instance.GetDisplayText("ID_VALUE_DATE_EARLIER_THAN_TODAY"));
                }
            }

            // Server errors are added only for controls without a local error, so each control
            // keeps one message.
            foreach (Control key in serverValidationResult.Keys)
            {
                if (!oValidationResult.Errors.ContainsKey(key))
                    oValidationResult.Errors.Add(key, serverValidationResult[key]);
            }

            // MiFID fields are checked only when MiFID and MTF are both permitted and the MiFID
            // control is showing.
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowMifid && BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowMTF && this.rfsMiFIDControl.Visibility == Visibility.Visible)
            {
                Dictionary<Control, string> DictMiFIDErrors = rfsMiFIDControl.ValidateInputParameters();
                foreach (var mifidError in DictMiFIDErrors)
                {
                    oValidationResult.Errors.Add(mifidError.Key, mifidError.Value);
                }
            }

            // An empty provider selection blocks the request, with the error attached to the LP
            // button.
            if (RFSUtils.IsProviderConfigurationAllowed())
            {
                if (selectedProviders.Count() == 0)
                    oValidationResult.Errors.Add(this.btnConfigLP, MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_SWAP_LP_CONFIG_PROVIDE_ERROR"));
            }

            return oValidationResult;
        }

        /// <summary>
        /// Shows a modal-style error alert; the callback is optional and is attached to the
        /// window's Closed event only when given.
        /// </summary>
        private void ShowValidationAlert(string ErrorMessage, EventHandler<Telerik.Windows.Controls.WindowClosedEventArgs> Callback)
        {
            FXIAlertWindow alertWindow = new FXIAlertWindow(BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle, ErrorMessage, AlertImages.Error);
            if (Callback != null)
            {
                alertWindow.Closed += Callback;
            }
            alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
        }

        /// <summary>
        /// A code with no known message leaves earlier server errors in place; a known one clears
        /// them, and only a near-leg tenor error is recorded, against the picker.
        /// </summary>
        private void HandleRFSRequestFailed(string ErrorCode)
        {
            RFSErrorDetails ErrorDetails = RFSUtils.GetErrorMessage(ErrorCode);
            if (string.IsNullOrEmpty(ErrorDetails.ErrorMessage))
                return;

            serverValidationResult.Clear();
            if (ErrorDetails.ErrorType == RFSErrorTypes.NearLegTenor)
            {
                UIHelpers.SetValidationError(ErrorDetails.ErrorMessage, configView.TenorDatePicker);
                serverValidationResult[configView.TenorDatePicker] = ErrorDetails.ErrorMessage;
            }
        }

        /// <summary>
        /// Empty text gives a zero amount; otherwise the options decide whether an automatic unit
        /// shortcut is applied for the pair.
        /// </summary>
        private Amount GetAmountObj(string AmountText)
        {
            if (string.IsNullOrEmpty(AmountText))
                return new Amount(0m);

            Amount Amount = new Amount(AmountText, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions, selectedCcyPair));
            return Amount;
        }
    }
}
