/*
 * Lets the user pick a currency pair and an order type, fill in that type's input control, and
 * submit order requests that subscribers receive through events. Initialize runs from the
 * constructor and builds the input controls and request builders. InitializePostLogin then applies
 * permissions and creates the toolbar that RestoreLayout uses, so it runs first. Changing the type
 * swaps the control in grid row 3 and refits row heights, tab order and any detached window.
 * Submission passes the checks in OnOrderSubmitRequested and the optional confirmation in
 * SubmitOrder, then a nested builder turns the active control into one request or a set of linked
 * legs.
 */
using BrameVan.Common.Utils;

namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BrameVan;
    using PrineLia;
    using BrameVan.Common.Data;
    using BrameVan.Common.OrderManagement;
    using BrameVan.Common.RefData;
    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;

    public partial class OrderEntryView : UserControl, IDealingViewBase
    {
        #region Private Data

        /// <summary>
        /// Row heights in device-independent pixels. Checking the notes box sets the notes row to
        /// the expanded value, and unchecking it sets the collapsed value.
        /// </summary>
        public const double ORDER_NOTES_EXPANDED_HEIGHT = 60;
        public const double ORDER_NOTES_COLLAPSED_HEIGHT = 36;
        /// <summary>
        /// The summary row switches between 200 and 36 as the summary expander opens and closes.
        /// Both values reach SetOrderEntryWindowHeight through the row's ActualHeight.
        /// </summary>
        public const double ORDER_SUMMARY_EXPANDED_HEIGHT = 200;
        public const double ORDER_SUMMARY_COLLAPSED_HEIGHT = 36;
        /// <summary>
        /// Height of the submit button row while the button is visible.
        /// HandleOrderTypeSelectionChange sets the row to 0 instead when the button is hidden for
        /// market orders.
        /// </summary>
        public const double ORDER_COMMAND_EXPANDED_HEIGHT = 36;
        /// <summary>
        /// Fixed part of the detached window height. SetOrderEntryWindowHeight adds it to the
        /// margin below and to the current actual heights of the variable rows.
        /// </summary>
        public const double ORDER_ENTRY_FIXED_ROWS_TOTAL_HEIGHT = 90;
        private const double ORDER_TYPE_CONTROL_REDUCED_HEIGHT = 38;
        /// <summary>
        /// GetTearOffEventArgs adds this to ActualWidth, so the detached window, which includes its
        /// own border, is wide enough for the view.
        /// </summary>
        private const double ORDER_ENTRY_WINDOW_BORDER_WIDTH = 8;
        /// <summary>
        /// Extra vertical margin added to the detached window height in SetOrderEntryWindowHeight.
        /// </summary>
        private const double ORDER_ENTRY_MARGIN_HEIGHT = 9;
        TimeSpan resizeTimeSpan = new TimeSpan(0, 0, 0, 0, 200);
        private const int COLUMN_INDEX_REFERENCE_RATE_CONTROL = 0;
        /// <summary>
        /// Same row index as the literal 3 that HandleOrderTypeSelectionChange uses when it swaps
        /// the order input control in gridMain.
        /// </summary>
        private const int ROW_INDEX_ORDER_INPUT_CONTROL = 3;
        /// <summary>
        /// Backing delegates for the public events further down. The add and remove accessors
        /// change only these fields.
        /// </summary>
        private DealingViewConfigUpdateEventHandler dealingViewConfigUpdated;
        private EventHandler<OrderSubmitRequestEventArgs> orderSubmissionRequested;
        private EventHandler<OrderBatchSubmitRequestEventArgs> orderBatchSubmissionRequested;
        private EventHandler<CcyPairLinkEventArgs> ccyPairLinkUpdated;
        private TearOffEventHandler tearOffButtonClicked;
        /// <summary>
        /// Set in InitializePostLogin. SubmitOrder, OnOrderSubmitRequested and
        /// GetProvidersForSubscription dereference it, so they rely on login initialization having
        /// run.
        /// </summary>
        private Options userOptions = null;
        /// <summary>
        /// Decides which input control, reference rate control and request builder are used. It
        /// starts as a limit order, and LoadOrderTypes resets it to one.
        /// </summary>
        private OrderTypes selectedOrderType = OrderTypes.LimitOrder;
        /// <summary>
        /// True only while LoadCurrencyPairDropdown clears and refills the combo. This keeps the
        /// selection churn from reaching SelectedCcyPair through OnCcyPairSelectedIndexChanged.
        /// </summary>
        private bool suspendNotifications;
        /// <summary>
        /// Unique per instance and created in Initialize. It tags configuration updates and filters
        /// the market book updates and order submission statuses meant for this view.
        /// </summary>
        private string viewId = string.Empty;
        /// <summary>
        /// The current pair. Change it through the SelectedCcyPair setter, so that a change raises
        /// a configuration update and informs the active input control.
        /// </summary>
        private string selectedCcyPair = null;
        /// <summary>
        /// Kept after the dialog closes, so OnMarketBookUpdateAvailable can refresh its message
        /// while it is still visible for a market order.
        /// </summary>
        FXIAllOrderSubmissionConfirmationWindow orderConfirmationPopup = null;
        /// <summary>
        /// One builder per order family, all created in Initialize and reused for every submission.
        /// Each builder keeps the view and control of its latest call in its own fields.
        /// </summary>
        BasicOrderRequestBuilder basicOrderRequestBuilder = null;
        TPSLOrderRequestBuilder tpslOrderRequestBuilder = null;
        IfDoneOrderRequestBuilder ifDoneOrderRequestBuilder = null;
        NonFixingRiskNetOrderRequestBuilder nonFixingRiskNetOrderRequestBuilder = null;
        OCXFixingOrderRequestBuilder ocxFixingOrderRequestBuilder = null;
        TWAPOrderRequestBuilder twapOrderRequestBuilder = null;
        LitSwitchOrderRequestBuilder litSwitchOrderRequestBuilder = null;
        DarkSwitchOrderRequestBuilder darkSwitchOrderRequestBuilder = null;
        LoopOrderRequestBuilder loopOrderRequestBuilder = null;

        /// <summary>
        /// Created in code by InitializeOrderInputEntryControls, not in XAML.
        /// HandleOrderTypeSelectionChange places one of the two reference rate controls into
        /// referenceRateContainer.
        /// </summary>
        private RefernceMarketRateControl refernceMarketRateControl;
        private BasicOrderInputEntryControl basicOrderInputEntryControl;
        private NonFixingRiskNetOrderInputEntryControl nonFixingRiskNetOrderInputEntryControl;
        private TWAPOrderInputEntryControl twapOrderInputEntryControl;
        /// <summary>
        /// The TWAP, lit-switch and dark-switch inputs share one control class. The TWAPControlMode
        /// passed to the constructor tells them apart.
        /// </summary>
        private TWAPOrderInputEntryControl litSwitchAlgoOrderInputEntryControl;
        private TWAPOrderInputEntryControl darkSwitchAlgoOrderInputEntryControl;
        private FixingRiskNetOrderInputEntryControl fixingRiskNetOrderInputEntryControl;
        private LoopOrderInputEntryControl loopOrderInputControl;
        private ReferenceMidRateControl referenceMidRateControl;
        /// <summary>
        /// The input control currently shown in grid row 3. It starts as the basic control and is
        /// replaced when an order type needs a different control.
        /// </summary>
        private IOrderInputEntryControl activeOrderInputEntryControl;
        private IOrderInputEntryControl[] orderInputControls;
        /// <summary>
        /// Wraps DisplayOrderSubmissionStatus, so a status that arrives off the UI thread can be
        /// re-posted to the dispatcher with the same argument.
        /// </summary>
        private OrderSubmissionStatusUIEventHandler showOrderSubmissionStatus;
        /// <summary>
        /// Set to orderEntryPanel in InitializePostLogin. Status and warning messages are shown
        /// through it.
        /// </summary>
        private FXIPanel ownerWindow;
        /// <summary>
        /// The saved layout, taken from AppData in RestoreLayout. It stays null until then, which
        /// is why the load and panel toggle handlers check it.
        /// </summary>
        private OrderEntryLayout orderEntryLayout;
        /// <summary>
        /// False while the view lives in a detached window. In that state the Attached setter also
        /// hides the expand button.
        /// </summary>
        private bool attached;
        /// <summary>
        /// Set when the submit button is clicked from the keyboard and cleared when Enter is
        /// released. A held Enter key therefore submits only once.
        /// </summary>
        private bool ignoreEnterKeyPress;
        /// <summary>
        /// True from the start of a tear-off until 200 ms after the tear-off event is raised.
        /// OnViewLoaded returns early during that time, so re-parenting does not rebuild the order
        /// type UI.
        /// </summary>
        private bool tearOffInProcess;
        /// <summary>
        /// Each binding is kept so UnSubscribeKeyPadEvents can remove the exact instance it added,
        /// whether from the main window or from this view.
        /// </summary>
        private KeyBinding bidButtonKeyBinding;
        private KeyBinding offerButtonKeyBinding;
        private KeyBinding ordersButtonKeyBinding;
        private KeyBinding size1ButtonKeyBinding;
        private KeyBinding size2ButtonKeyBinding;
        private KeyBinding size3ButtonKeyBinding;
        private KeyBinding size4ButtonKeyBinding;
        private KeyBinding bidPlusOneButtonKeyBinding;
        private KeyBinding offerMinusOneButtonKeyBinding;
        private KeyBinding atButtonKeyBinding;
        private KeyBinding cancelButtonKeyBinding;

        #endregion Private Data

        #region Constructor

        /// <summary>
        /// InitializeComponent must run first, because Initialize reads named XAML elements such as
        /// comboCcyPair, orderEntryPanel and buttonSubmitOrder.
        /// </summary>
        public OrderEntryView()
        {
            InitializeComponent();
            Initialize();
        } 
        #endregion

        #region Public Methods
        /// <summary>
        /// Called once the user is logged in, because it reads permissions and options from
        /// AppData. The OwnerWindow argument is not read; messages go to orderEntryPanel instead.
        /// </summary>
        public void InitializePostLogin(Control OwnerWindow)
        {
            this.ownerWindow = this.orderEntryPanel;

            // The tear-off button appears only when detachable panels are permitted.
            this.orderEntryPanel.TearOffButtonVisibility = AppData.UserPermissionsObj.AllowDetachablePanels ? Visibility.Visible : Visibility.Collapsed;

            // Without OMS permission the OMS grid is hidden here. DisplayOMS returns early for
            // every order type in that case, so the grid stays hidden.
            if (false == AppData.UserPermissionsObj.AllowOrdersToOMS)
            {
                refernceMarketRateControl.gridOMS.Visibility = Visibility.Collapsed;
            }

            // The toolbar exists only from this point on. RestoreLayout and ApplyTheme both use
            // it, so both depend on this method having run.
            toolBar = new OrderEntryViewToolbar();
            toolBar.PanelLinkChanged += new OrderEntryViewToolbar.PanelLinkChangedEventHandler(OnPanelLinkSelectionChanged);
            this.orderEntryPanel.AddAdditionalTitlebarContent(toolBar);

            this.orderEntryPanel.TransitionControlMargin = new System.Windows.Thickness(70, 0, 0, 0);

            // The `as` cast leaves userOptions null if the options object is of another type.
            userOptions = AppData.OptionsObj as Options;

            // Each input control does its own post-login setup before LoadOrderTypes calls LoadUI
            // on the one that becomes active.
            basicOrderInputEntryControl.InitializePostLogin();
            nonFixingRiskNetOrderInputEntryControl.InitializePostLogin();
            twapOrderInputEntryControl.InitializePostLogin();
            fixingRiskNetOrderInputEntryControl.InitializePostLogin();
            litSwitchAlgoOrderInputEntryControl.InitializePostLogin();
            darkSwitchAlgoOrderInputEntryControl.InitializePostLogin();
            loopOrderInputControl.InitializePostLogin();
            this.orderTypesControl.InitializePostLogin();
            
            // Resets the type to limit and builds the matching UI, so the view always starts with
            // the limit order control in row 3.
            this.LoadOrderTypes();
            // This is a static event. ReleaseResources unsubscribes it; until then the collection
            // holds a reference to this view.
            ESPMarketDataBookCollection.MarketBookUpdateAvailable += OnMarketBookUpdateAvailable;

            // Only the risk-net and fixing controls use benchmark prices, so this subscription
            // depends on those permissions.
            if (AppData.UserPermissionsObj.AllowNonFixingRiskNetOrders || AppData.UserPermissionsObj.AllowOCXFixingOrders)
            {
                BenchmarkDataStore.GetInstance().BenchmarkPriceUpdateAvailable += OnBenchmarkPriceUpdateAvailable;
            }

            this.showOrderSubmissionStatus = new OrderSubmissionStatusUIEventHandler(DisplayOrderSubmissionStatus);
            PanelLinkHelper.CcyPairLinkUpdated += OnPanelLinkHelperCcyPairLinkUpdated;

            // Expand and collapse share one handler, which copies the panel state into the saved
            // layout.
            orderEntryPanel.PanelExpanded += OnPanelSizeToggled;
            orderEntryPanel.PanelCollapsed += OnPanelSizeToggled;

            // Keyboard shortcuts are added here. ClearPrices removes them again through
            // UnSubscribeKeyPadEvents.
            this.SubscribeToKeyPadEvents();
        }

        /// <summary>
        /// Re-reads every brush, style and font from the application resources after a theme
        /// switch. Lookups use `as`, so a missing key leaves a null value instead of throwing.
        /// </summary>
        public void ApplyTheme()
        {
            try
            {
                // The toolbar is taken out of the title bar before the panel re-themes and put
                // back in the finally block, so it returns even if a step throws. All exceptions
                // are swallowed.
                orderEntryPanel.RemoveAdditionalTitlebarContent(toolBar);
                orderEntryPanel.ApplyTheme();
                this.borderOrderEntry.Background = Application.Current.Resources["oepBackColor"] as System.Windows.Media.SolidColorBrush;
                this.borderOrderEntry.BorderBrush = Application.Current.Resources["oepBorderColor"] as System.Windows.Media.SolidColorBrush;

                this.toolBar.ApplyTheme();
                // The link colour is applied again after the toolbar's own theme step.
                this.toolBar.SetPanelLinkColor(this.activePanelLink);

                this.comboCcyPair.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
                this.comboCcyPair.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
                // The validation template shows the Tag-bound error set up in Initialize on the
                // combo.
                this.comboCcyPair.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);

                this.refernceMarketRateControl.ApplyTheme();
                this.separator1.ApplyTheme();
                this.orderTypesControl.ApplyTheme();
                this.separator2.ApplyTheme();

                this.orderNotesHeaderTextBlock.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
                this.orderNotesHeaderTextBlock.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;

                this.textBoxOrderNotes.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;

                this.expanderBorder.Background= Application.Current.Resources["oepBackColor"] as System.Windows.Media.SolidColorBrush;
                this.checkBoxOrderNotes.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
                this.checkBoxOrderNotes.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
                this.checkBoxOrderNotes.Style = Application.Current.Resources["FXICheckBoxStyle"] as Style;
                this.separator3.ApplyTheme();

                this.orderSummaryHeaderTextBlock.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
                this.orderSummaryHeaderTextBlock.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;

                this.borderOrderSummary.Background = Application.Current.Resources["oepSummaryBackColor"] as System.Windows.Media.SolidColorBrush;
                this.textBlockOrderSummary.Foreground = Application.Current.Resources["oepSummaryForeColor"] as System.Windows.Media.SolidColorBrush;
                this.textBlockOrderSummary.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;

                this.separator4.ApplyTheme();
                this.buttonSubmitOrder.Style = Application.Current.Resources["FXIButtonStyle"] as Style;


                // Each input control re-themes itself. The null checks cover a call made before
                // the controls exist.
                if (null != basicOrderInputEntryControl) {
                    basicOrderInputEntryControl.ApplyTheme();
                }
                if (null != nonFixingRiskNetOrderInputEntryControl) {
                    nonFixingRiskNetOrderInputEntryControl.ApplyTheme();
                }
                if (null != twapOrderInputEntryControl) {
                    twapOrderInputEntryControl.ApplyTheme();
                }
                if (null != fixingRiskNetOrderInputEntryControl) {
                    fixingRiskNetOrderInputEntryControl.ApplyTheme();
                }
                if (null != litSwitchAlgoOrderInputEntryControl) {
                    litSwitchAlgoOrderInputEntryControl.ApplyTheme();
                }
                if (null != darkSwitchAlgoOrderInputEntryControl) {
                    darkSwitchAlgoOrderInputEntryControl.ApplyTheme();
                }
                if (null != loopOrderInputControl) {
                    loopOrderInputControl.ApplyTheme();
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                orderEntryPanel.AddAdditionalTitlebarContent(toolBar);
            }
        }

        public void ApplySettings()
        {
            // With nothing selected, nothing is reselected after the reload.
            string ccyPair = this.comboCcyPair.SelectedItem == null ? null : this.comboCcyPair.SelectedItem.ToString();
            // The handler is detached so that reloading and reselecting the list neither changes
            // SelectedCcyPair nor raises a configuration update. LoadCurrencyPairDropdown also
            // sets suspendNotifications itself.
            this.comboCcyPair.SelectedIndexChanged -= this.OnCcyPairSelectedIndexChanged;
            this.LoadCurrencyPairDropdown();
            // Reselects the earlier pair only if it is still in the reloaded list. Otherwise the
            // combo ends with no selection, while selectedCcyPair keeps its old value.
            this.comboCcyPair.SelectedItem = this.comboCcyPair.Items.OfType<string>().Where((i) => i.Equals(ccyPair)).FirstOrDefault();
            this.comboCcyPair.SelectedIndexChanged += this.OnCcyPairSelectedIndexChanged;

            // After the pair list is reloaded, each input control reloads its own settings.
            if (null != this.basicOrderInputEntryControl) {
                this.basicOrderInputEntryControl.ApplySettings();
            }
            if (null != this.nonFixingRiskNetOrderInputEntryControl) {
                this.nonFixingRiskNetOrderInputEntryControl.ApplySettings();
            }
            if (null != this.twapOrderInputEntryControl) {
                this.twapOrderInputEntryControl.ApplySettings();
            }
            if (null != this.fixingRiskNetOrderInputEntryControl) {
                this.fixingRiskNetOrderInputEntryControl.ApplySettings();
            }
            if (null != this.litSwitchAlgoOrderInputEntryControl) {
             this.litSwitchAlgoOrderInputEntryControl.ApplySettings();
            }
            if (null != this.darkSwitchAlgoOrderInputEntryControl) {
                this.darkSwitchAlgoOrderInputEntryControl.ApplySettings();
            }
            if (null != this.loopOrderInputControl) {
                this.loopOrderInputControl.ApplySettings();
            }
        }

        /// <summary>
        /// Forwards a number format change to each input control so their prices and amounts are
        /// reformatted.
        /// </summary>
        public void HandleNumberFormattingChange()
        {
            if (null != this.basicOrderInputEntryControl) {
                this.basicOrderInputEntryControl.HandleNumberFormattingChange();
            }
            if (null != this.nonFixingRiskNetOrderInputEntryControl) {
                this.nonFixingRiskNetOrderInputEntryControl.HandleNumberFormattingChange();
            }
            if (null != this.twapOrderInputEntryControl) {
                this.twapOrderInputEntryControl.HandleNumberFormattingChange();
            }
            if (null != this.fixingRiskNetOrderInputEntryControl) {
                this.fixingRiskNetOrderInputEntryControl.HandleNumberFormattingChange();
            }
            if (null != this.litSwitchAlgoOrderInputEntryControl) {
                this.litSwitchAlgoOrderInputEntryControl.HandleNumberFormattingChange();
            }
            if (null != this.darkSwitchAlgoOrderInputEntryControl) {
                this.darkSwitchAlgoOrderInputEntryControl.HandleNumberFormattingChange();
            }
            if (null != this.loopOrderInputControl) {
                this.loopOrderInputControl.HandleNumberFormattingChange();
            }
        }

        /// <summary>
        /// Sends the configuration again with PreferredProvider as the changed property.
        /// HandleConfigurationChange does nothing while no pair is selected.
        /// </summary>
        public void HandlePreferredProviderChange()
        {
            this.HandleConfigurationChange(DealingViewConfigProperties.PreferredProvider);
        }

        /// <summary>
        /// Captures the current state for saving: the pair name from the combo text, the dealt
        /// currency from the active control, the panel link, the floating flag, the collapse state,
        /// and the size truncated to whole pixels. Window position, window state and the top-most
        /// flag are added only for a floating view whose detachable window is found.
        /// </summary>
        public OrderEntryLayout GetLayoutDetails()
        {
            OrderEntryLayout layout = new OrderEntryLayout();
            layout.CcyPairTenorObj = new CcyPairTenor();
            layout.CcyPairTenorObj.CcyPairName = this.comboCcyPair.Text;
            layout.CcyPairTenorObj.DealtCcy = this.activeOrderInputEntryControl.GetDealtCcy();
            layout.PanelLink = this.activePanelLink;
            layout.Floating = !this.Attached;

            layout.IsCollapsed = !this.orderEntryPanel.IsExpanded;
            layout.Size = new ViewSize((int)this.ActualWidth, (int)this.ActualHeight);

            if (layout.Floating) // This is to store window location on tear off
            {
                FXIDetachableWindow window = UIHelpers.FindParent<FXIDetachableWindow>(this);
                if (null != window)
                {
                    layout.Location = new ViewLocation((int)window.Left, (int)window.Top);
                    layout.WindowState = window.WindowState.ToString();
                    layout.TopMost = window.Topmost;
                }
            }

            return layout;
        }


        public void CreateDefaultLayout()
        {

        }

        /// <summary>
        /// Applies the saved layout from AppData in three steps: panel link, then currency pair,
        /// then a full configuration update. The toolbar used here is created by
        /// InitializePostLogin.
        /// </summary>
        public void RestoreLayout()
        {
            this.orderEntryLayout = AppData.Layout.DealingViews.OrderEntryLayoutObj;

            // Unknown means the view is not linked. Only a real link recolours the toolbar and
            // becomes the active link.
            if (this.orderEntryLayout.PanelLink != PanelLinks.Unknown)
            {
                this.toolBar.SetPanelLinkColor(this.orderEntryLayout.PanelLink);
                this.activePanelLink = this.orderEntryLayout.PanelLink;
            }

            // Falls back to the first default pair when the layout has no pair name.
            string ccyPair = ApplicationLayout.DefaultCcyPairs[0];

            if (null != this.orderEntryLayout &&
                null != this.orderEntryLayout.CcyPairTenorObj &&
                false == string.IsNullOrEmpty(this.orderEntryLayout.CcyPairTenorObj.CcyPairName)) {
                ccyPair = this.orderEntryLayout.CcyPairTenorObj.CcyPairName;
            }

            // LoadData fills the combo and selects the pair, or selects the first item when the
            // pair is not listed.
            LoadData(ccyPair);
            // Syncs the field with what the combo actually selected. The setter raises an update
            // only if this differs from the value LoadData already set.
            this.SelectedCcyPair = this.comboCcyPair.SelectedItem as string;
            // A full update is raised last, whatever happened above, so subscribers receive every
            // property for the chosen pair.
            HandleConfigurationChange(DealingViewConfigProperties.All);
        }

        /// <summary>
        /// Clears prices in the input controls. As a side effect it also removes the keyboard
        /// shortcuts, which come back only through SubscribeToKeyPadEvents, called from
        /// InitializePostLogin.
        /// </summary>
        public void ClearPrices()
        {
            if (false == this.Dispatcher.CheckAccess()) // To handle Delegates coming from the _objLayer
            {
                // Off the UI thread, the call is re-posted asynchronously to the dispatcher, so
                // the caller returns before anything is cleared.
                this.Dispatcher.BeginInvoke((ClearUIEventHandler)delegate
                {
                    this.ClearPrices();
                });
            }
            else
            {
                // The basic control is created in Initialize and never replaced, so it is called
                // without a null check.
                basicOrderInputEntryControl.ClearPrices();

                if (null != nonFixingRiskNetOrderInputEntryControl)
                {
                    nonFixingRiskNetOrderInputEntryControl.ClearPrices();
                }
                if (null != twapOrderInputEntryControl)
                {
                    twapOrderInputEntryControl.ClearPrices();
                }
                if (null != litSwitchAlgoOrderInputEntryControl)
                {
                    litSwitchAlgoOrderInputEntryControl.ClearPrices();
                }
                if (null != darkSwitchAlgoOrderInputEntryControl)
                {
                    darkSwitchAlgoOrderInputEntryControl.ClearPrices();
                }
                if (null != loopOrderInputControl)
                {
                    loopOrderInputControl.ClearPrices();
                }

                UnSubscribeKeyPadEvents();
            }
        }

        /// <summary>
        /// Moves to the UI thread first. It then detaches from the static panel-link and market
        /// book events and, for a floating view, closes its detached window.
        /// </summary>
        public void ReleaseResources()
        {
            if (false == this.Dispatcher.CheckAccess()) // To handle Delegates coming from the _objLayer
            {
                this.Dispatcher.BeginInvoke((ClearUIEventHandler)delegate
                {
                    this.ReleaseResources();
                });
                // The return stops the off-thread call from also running the cleanup; the posted
                // call does the cleanup on the UI thread.
                return;
            }

            PanelLinkHelper.CcyPairLinkUpdated -= OnPanelLinkHelperCcyPairLinkUpdated;
            ESPMarketDataBookCollection.MarketBookUpdateAvailable -= OnMarketBookUpdateAvailable;
            // Only a torn-off view has its own window to close. An attached view is left in place.
            if (false == this.Attached)
            {
                FXIDetachableWindow window = UIHelpers.FindParent<FXIDetachableWindow>(this);
                if (null != window)
                {
                    TearOffHelper.CloseDetachedWindow(window);
                }
            }
        }

        public FXIViews FXIView
        {
            get
            {
                return FXIViews.OrderEntryViewObj;
            }
        }

        public void UpdateTradingState(List<string> DisabledCcyPairs)
        {
        }

        public void EnablAdvancedTrading(bool Enable)
        {
        }

        #endregion Public Methods

        #region Long_Request_Details

        /// <summary>
        /// Takes effect only when the value actually changes. Detaching hides the panel's expand
        /// button and reattaching shows it.
        /// </summary>
        public bool Attached
        {
            get { return attached; }
            set
            {
                if (attached != value)
                {
                    attached = value;
                    this.orderEntryPanel.ExpandButtonVisibility = !attached ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Exposed so BasicOrderRequestBuilder can read the OMS manual radio button when it decides
        /// IsManualOrder.
        /// </summary>
        public RefernceMarketRateControl ReferenceMarketRateControlObj
        {
            get
            {
                return this.refernceMarketRateControl;
            }
        }

        public ReferenceMidRateControl ReferenceMidRateControlObj
        {
            get
            {
                return this.referenceMidRateControl;
            }
        }


        public string ViewId
        {
            get { return viewId; }
        }

        /// <summary>
        /// Assigning a different value calls HandleCcyPairChange, which raises an ActiveCcyPair
        /// configuration update and tells the active input control. Assigning the same value does
        /// nothing.
        /// </summary>
        public string SelectedCcyPair
        {
            get { return selectedCcyPair; }
            set
            {
                if (value != selectedCcyPair)
                {
                    selectedCcyPair = value;
                    this.HandleCcyPairChange();
                }
            }
        }
        #endregion Long_Request_Details

        #region Public_Events
        /// <summary>
        /// Wherever the view raises one of these events, it checks the field for null first, so
        /// raising with no subscriber does nothing.
        /// </summary>
        public event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated
        {
            add { this.dealingViewConfigUpdated += value; }
            remove { this.dealingViewConfigUpdated -= value; }
        }
        public event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested
        {
            add { this.orderSubmissionRequested += value; }
            remove { this.orderSubmissionRequested -= value; }
        }

        public event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested
        {
            add { this.orderBatchSubmissionRequested += value; }
            remove { this.orderBatchSubmissionRequested -= value; }
        }

        public event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated
        {
            add { this.ccyPairLinkUpdated += value; }
            remove { this.ccyPairLinkUpdated -= value; }
        }

        public event TearOffEventHandler TearOffButtonClicked
        {
            add { this.tearOffButtonClicked += value; }
            remove { this.tearOffButtonClicked -= value; }
        } 
        #endregion Public_Events

        #region User Interface
        /// <summary>
        /// Runs from the constructor, before login. It creates child controls and builders and
        /// wires UI events; anything that needs permissions or options waits for
        /// InitializePostLogin.
        /// </summary>
        private void Initialize()
        {
            // Binds validation to the Tag property, so errors on the combo and price controls
            // appear through the error template set in ApplyTheme.
            UIHelpers.SetValidationBinding(this.comboCcyPair, FrameworkElement.TagProperty);

            // The child controls must exist before the next lines reach into the price controls of
            // refernceMarketRateControl.
            this.InitializeOrderInputEntryControls();
            UIHelpers.SetValidationBinding(this.refernceMarketRateControl.bidPriceControl, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(this.refernceMarketRateControl.offerPriceControl, FrameworkElement.TagProperty);
            // The identifier is created once and never changes, so subscribers can match later
            // updates to this view.
            viewId = CommonUtils.CreateUniqueViewIdentifier();

            // attached starts false, so this assignment passes the setter's change check and shows
            // the expand button.
            this.Attached = true;

            this.basicOrderRequestBuilder = new BasicOrderRequestBuilder();
            this.tpslOrderRequestBuilder = new TPSLOrderRequestBuilder();
            this.ifDoneOrderRequestBuilder = new IfDoneOrderRequestBuilder();
            this.nonFixingRiskNetOrderRequestBuilder = new NonFixingRiskNetOrderRequestBuilder();
            this.ocxFixingOrderRequestBuilder = new OCXFixingOrderRequestBuilder();
            this.twapOrderRequestBuilder = new TWAPOrderRequestBuilder();
            this.litSwitchOrderRequestBuilder = new LitSwitchOrderRequestBuilder();
            this.darkSwitchOrderRequestBuilder = new DarkSwitchOrderRequestBuilder();
            this.loopOrderRequestBuilder = new LoopOrderRequestBuilder();

            // Marks which price box shows the bid and which shows the offer, then blanks both
            // until prices arrive.
            this.refernceMarketRateControl.bidPriceControl.IsBid = true;
            this.refernceMarketRateControl.offerPriceControl.IsBid = false;
            this.refernceMarketRateControl.bidPriceControl.ClearPrice();
            this.refernceMarketRateControl.offerPriceControl.ClearPrice();
            // Order type clicks go to OnOrderTypeSelectionChanged, which ignores a reselection of
            // the current type.
            this.orderTypesControl.OrderTypeSelectionChanged += new OrderTypesControl.OrderTypeSelectionChangeEventHandler(OnOrderTypeSelectionChanged);


            this.comboCcyPair.SelectedIndexChanged += new EventHandler(OnCcyPairSelectedIndexChanged);
            // Text that is not in the pair list raises ItemNotFoundInList, whose handler shows an
            // alert and cancels the entry.
            this.comboCcyPair.ItemNotFoundInList += new FXIComboBoxValidateEventHandler(OnCcyPairItemNotFoundInList);
            //New Panel Related Code
            this.orderEntryPanel.TearOffButtonClicked += OnTearOffButtonClicked;

            // The Click and KeyUp handlers work as a pair: the click handler blocks keyboard
            // repeats, and releasing Enter clears the block.
            this.buttonSubmitOrder.Click += new RoutedEventHandler(OnSubmitOrderButtonClick);
            this.buttonSubmitOrder.KeyUp += new KeyEventHandler(OnSubmitButtonKeyUp);

            // Loaded fires each time the view joins a visual tree, including after a tear-off,
            // which is why its handler checks tearOffInProcess.
            this.Loaded += new RoutedEventHandler(OnViewLoaded);
            // Releasing the mouse button and gaining focus both push this view's pair into the
            // shared options.
            MouseLeftButtonUp += OnOrderEntryViewMouseLeftButtonUp;
            GotFocus += OnOrderEntryViewGotFocus;

            this.orderEntryPanel.ExpandButtonVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Builds the reference rate controls and one input control per input family, passing this
        /// view to each. The three TWAP-class instances differ only in their TWAPControlMode.
        /// </summary>
        private void InitializeOrderInputEntryControls()
        {
            this.refernceMarketRateControl = new RefernceMarketRateControl();
            this.referenceMidRateControl = new ReferenceMidRateControl();

            this.basicOrderInputEntryControl = new BasicOrderInputEntryControl(this);
            this.loopOrderInputControl = new LoopOrderInputEntryControl(this);
            this.nonFixingRiskNetOrderInputEntryControl = new NonFixingRiskNetOrderInputEntryControl(this);
            this.fixingRiskNetOrderInputEntryControl = new FixingRiskNetOrderInputEntryControl(this);
            this.twapOrderInputEntryControl = new TWAPOrderInputEntryControl(this,TWAPControlMode.TWAP);
            this.litSwitchAlgoOrderInputEntryControl = new TWAPOrderInputEntryControl(this,TWAPControlMode.LitSwitchAlgo);
            this.darkSwitchAlgoOrderInputEntryControl = new TWAPOrderInputEntryControl(this, TWAPControlMode.DarkSwitchAlgo);

            this.orderInputControls = new IOrderInputEntryControl[] 
            { 
                this.basicOrderInputEntryControl,
                this.loopOrderInputControl, 
                this.nonFixingRiskNetOrderInputEntryControl, 
                this.fixingRiskNetOrderInputEntryControl, 
                this.twapOrderInputEntryControl,
                this.litSwitchAlgoOrderInputEntryControl, 
                this.darkSwitchAlgoOrderInputEntryControl 
            };

            // Only the basic and loop controls raise their own submit request. For the algo,
            // fixing and non-fixing controls, Enter in the amount box is hooked below instead.
            this.basicOrderInputEntryControl.OrderSubmitRequested += new EventHandler(this.OnOrderSubmitRequested);
            this.loopOrderInputControl.OrderSubmitRequested += new EventHandler(this.OnOrderSubmitRequested);
            // Size change events let the view resize row 3, and any detached window, when a
            // control grows or shrinks.
            this.basicOrderInputEntryControl.LayoutChanged += new EventHandler(OnBasicOrderInputEntryControlLayoutChanged);
            this.twapOrderInputEntryControl.TWAPControlSizeChanged += new EventHandler(OnTWAPControlSizeChanged);
            this.litSwitchAlgoOrderInputEntryControl.TWAPControlSizeChanged += new EventHandler(OnLitSwitchAlgoOrderControlSizeChanged);
            this.darkSwitchAlgoOrderInputEntryControl.TWAPControlSizeChanged += new EventHandler(OnDarkSwitchAlgoOrderControlSizeChanged);

            // Enter in the amount box of the algo, fixing and non-fixing controls submits the
            // order through OnOrderAmountPreviewKeyDown.
            this.twapOrderInputEntryControl.orderAmountInputControl.textBoxAmount.PreviewKeyDown += OnOrderAmountPreviewKeyDown;
            this.litSwitchAlgoOrderInputEntryControl.orderAmountInputControl.textBoxAmount.PreviewKeyDown += OnOrderAmountPreviewKeyDown;
            this.darkSwitchAlgoOrderInputEntryControl.orderAmountInputControl.textBoxAmount.PreviewKeyDown += OnOrderAmountPreviewKeyDown;
            this.fixingRiskNetOrderInputEntryControl.orderAmountInputControl.textBoxAmount.PreviewKeyDown += OnOrderAmountPreviewKeyDown;
            this.nonFixingRiskNetOrderInputEntryControl.orderAmountInputControl.textBoxAmount.PreviewKeyDown += OnOrderAmountPreviewKeyDown;

            // Matches the limit order type that selectedOrderType starts with.
            this.activeOrderInputEntryControl = basicOrderInputEntryControl;
        }

        /// <summary>
        /// Gets the order types supported for this user, shows them with limit selected, and
        /// rebuilds the UI for the limit type.
        /// </summary>
        private void LoadOrderTypes()
        {
            List<OrderTypes> supportedOrderTypes = OrderTypesDisplayNameMap.GetSupportedOrderTypes();

            selectedOrderType = OrderTypes.LimitOrder;
            orderTypesControl.UpdateOrderTypes(supportedOrderTypes, selectedOrderType);

            this.HandleOrderTypeSelectionChange();
        }

        /// <summary>
        /// Replaces the combo items with the pair list from the options. If the options are
        /// missing, the items are left unchanged.
        /// </summary>
        private void LoadCurrencyPairDropdown()
        {
            Options options = AppData.OptionsObj as Options;
            try
            {
                if (null != options)
                {
                    // Suppresses OnCcyPairSelectedIndexChanged while the list is cleared and
                    // refilled, because clearing can change the selection. The finally block
                    // resets the flag even if loading throws.
                    this.suspendNotifications = true;
                    if (null != this.comboCcyPair.Items && this.comboCcyPair.Items.Count > 0)
                    {
                        this.comboCcyPair.Items.Clear();
                    }
                    List<string> ccyPairList = options.FXIOptionsObj.GetCcyPairList();
                    foreach (string ccyPair in ccyPairList)
                    {
                        this.comboCcyPair.Items.Add(ccyPair);
                    }
                }
            }
            finally
            {
                this.suspendNotifications = false;
            }
        }

        /// <summary>
        /// Makes sure the pair list is loaded, then selects the requested pair if it is listed, or
        /// the first item otherwise.
        /// </summary>
        private void LoadData(string SelectedCcyPairText)
        {
            // Loads only when the list is empty, so a repeat call keeps the existing items.
            if (this.comboCcyPair.Items.Count == 0)
            {
                this.LoadCurrencyPairDropdown();
            }
            if (this.comboCcyPair.Items.Contains(SelectedCcyPairText))
            {
                // The chained assignment sets SelectedCcyPair first, which raises its update, and
                // then selects the combo item. The index change that follows finds the same pair
                // and raises nothing more.
                this.comboCcyPair.SelectedItem = this.SelectedCcyPair = SelectedCcyPairText;
            }
            else
            {
                // Selecting index 0 raises SelectedIndexChanged, which sets SelectedCcyPair from
                // the combo text.
                this.comboCcyPair.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Publishes one configuration entry describing what this view needs subscribed for the
        /// selected pair. Returns without raising anything while no pair is selected.
        /// </summary>
        private void HandleConfigurationChange(DealingViewConfigProperties ModifiedProperty)
        {
            if (string.IsNullOrEmpty(selectedCcyPair)) { return; }

            DealingViewConfigUpdateInfo lyoutUpdateInfo = new DealingViewConfigUpdateInfo();

            lyoutUpdateInfo.ID = this.viewId;
            lyoutUpdateInfo.ModifiedProperty = ModifiedProperty;
            lyoutUpdateInfo.CcyPair = selectedCcyPair;
            // This is a list only in test mode with a preferred provider set; otherwise it is
            // null.
            lyoutUpdateInfo.ProviderList = this.GetProvidersForSubscription();
            // Metal pairs use 1,000 as the dealt amount and all other pairs use 1,000,000. The
            // dealt currency is always the base currency parsed from the pair, and the tenor is
            // always SPOT.
            if (!AppData.IsMetalCurrencyPair(selectedCcyPair))
            {
                lyoutUpdateInfo.DealtAmount = new decimal(1000000);
            }
            else
            {
                lyoutUpdateInfo.DealtAmount = new decimal(1000);
            }

            CurrencyPair ccy = new CurrencyPair(selectedCcyPair);
            lyoutUpdateInfo.DealtCcy = ccy.BaseCurrency;
            lyoutUpdateInfo.Tenor = "SPOT";
            lyoutUpdateInfo.FXIView = FXIViews.OrderEntryViewObj;
            lyoutUpdateInfo.MarketDataViewType = MarketDataViewTypes.OrderEntryView;

            DealingViewConfigUpdateEventArgs eventArgs = new DealingViewConfigUpdateEventArgs
            {
                DealingViewConfigUpdateList = new DealingViewConfigUpdateInfo[] { lyoutUpdateInfo }
            };

            // Subscribers receive the event synchronously, before the panel link is updated below.
            if (null != this.dealingViewConfigUpdated)
            {
                this.dealingViewConfigUpdated(this, eventArgs);
            }

            // Only a pair change is pushed to the linked panels; other property changes stay
            // local.
            if (lyoutUpdateInfo.ModifiedProperty == DealingViewConfigProperties.ActiveCcyPair)
            {
                PanelLinkHelper.UpdateLink(this.activePanelLink, lyoutUpdateInfo.CcyPair, string.Empty);
            }
        }

        /// <summary>
        /// In test mode with a preferred provider set, subscription is limited to that one
        /// provider. Otherwise null is returned and no list is passed.
        /// </summary>
        private List<string> GetProvidersForSubscription()
        {
            if(AppData.UserPermissionsObj.EnableTestMode && false == string.IsNullOrEmpty(userOptions.FXIOptionsObj.TestModePreferredProvider))
            {
                return new List<string> { userOptions.FXIOptionsObj.TestModePreferredProvider };
            }

            return null;
        }


        /// <summary>
        /// Combines the active control's validation with the view's own checks. The pair is
        /// rejected when nothing is selected or when the typed text is not in the list.
        /// </summary>
        private ValidationResult ValidateControls()
        {
            ValidationResult validationResult = new ValidationResult();
            validationResult = this.activeOrderInputEntryControl.ValidateInputControls();

            // The typed text is checked against the list because it may have been edited since
            // selectedCcyPair was set.
            if (string.IsNullOrEmpty(selectedCcyPair) || false == this.comboCcyPair.Items.Contains(this.comboCcyPair.EditableTextBox.Text))
            {
                validationResult.Errors[this.comboCcyPair] = "Invalid Ccy pair";
            }

            // The order query check runs only when there are no errors so far. It also shows a
            // warning in the panel as a side effect.
            if (validationResult.Errors.Count == 0 && this.ActiveOrderQueryInProgress())
            {
                validationResult.Errors[this] = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ORDER_NOT_SUBMITTED");
                validationResult.IsValid = false;
            }

            return validationResult;
        }

        /// <summary>
        /// Reads a global flag. While a query of active orders is running, it shows the
        /// not-submitted warning and returns true.
        /// </summary>
        bool ActiveOrderQueryInProgress()
        {
            if (AppData.ActiveOrderQueryIsInProgress)
            {
                string message = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ORDER_NOT_SUBMITTED");

                this.ownerWindow.DisplayMessage(message, MesssageDisplayTypes.Warning);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Raises the configuration update before the active control reacts to the new pair.
        /// </summary>
        private void HandleCcyPairChange()
        {
            HandleConfigurationChange(DealingViewConfigProperties.ActiveCcyPair);
            this.activeOrderInputEntryControl.HandleCurrencyPairChange();
        }

        /// <summary>
        /// Based on the order type selected the corresponding order entry control and reference rate control.
        /// And requests orderEntryControl to do its own Loading GUI actions.
        /// </summary>
        private void HandleOrderTypeSelectionChange()
        {
            // OrderEntryControls are shared between the order types, so don't load more than one control
            // at the same time.
            UIElement orderEntryControl = GetOrderInputEntryControl(this.selectedOrderType);

            // Reference rate controls are not shared, as these are simple controls.
            UIElement referenceRateControl = GetReferenceRateControl(this.selectedOrderType);

            // Collects the children currently in row 3, normally just the previous input control.
            List<UIElement> controlsInRow3 = new List<UIElement>(this.gridMain.Children.Cast<FrameworkElement>().Where((i) => Grid.GetRow(i) == 3).ToList());

            bool updateControlVisibility = false;
            // The swap happens only when the wanted control is not already in row 3. Reselecting a
            // type that shares the basic control therefore does not call LoadUI again.
            if (controlsInRow3 != null && false == controlsInRow3.Contains(orderEntryControl))
            {
                foreach (UIElement item in controlsInRow3)
                {
                    this.gridMain.Children.Remove(item);
                }

                updateControlVisibility = true;
            }
            else if (controlsInRow3 == null)
            {
                updateControlVisibility = true;
            }

            if (updateControlVisibility)
            {
                // The control is added, placed in row 3, made the active control, and then loads
                // its UI.
                this.gridMain.Children.Add(orderEntryControl);
                Grid.SetRow((FrameworkElement)orderEntryControl, 3);
                this.activeOrderInputEntryControl = orderEntryControl as IOrderInputEntryControl;
                this.activeOrderInputEntryControl.LoadUI();
            }

            // The reference rate control is swapped on every call.
            this.referenceRateContainer.Child = referenceRateControl;
            this.AdjustReferenceRateControlLayout(this.selectedOrderType);
            this.DisplayOMS(this.selectedOrderType);

            // Market orders hide the submit button and collapse its row to zero. All other types
            // show the button at its 36-pixel height.
            if (this.selectedOrderType == OrderTypes.MarketOrder)
            {
                this.buttonSubmitOrder.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.buttonSubmitOrder.Visibility = Visibility.Visible;
            }

            if (this.buttonSubmitOrder.Visibility == Visibility.Visible)
            {
                rowCommandButtons.Height = new GridLength(ORDER_COMMAND_EXPANDED_HEIGHT);
            }
            else
            {
                rowCommandButtons.Height = new GridLength(0);
            }

            // The active control adjusts first. Its height then sets row 3, the detached window
            // height is recomputed from the row heights, and the tab order is rebuilt.
            this.activeOrderInputEntryControl.HandleOrderTypeSelectionChange();
            this.UpdateOrderInputEntryControlSize();
            this.SetOrderEntryWindowHeight();
            this.SetTabOrder();
        }

        /// <summary>
        /// If the control reports a height of zero or less, row 3 keeps its previous height.
        /// </summary>
        private void UpdateOrderInputEntryControlSize()
        {
            if (this.activeOrderInputEntryControl.GetControlHeight() > 0)
            {
                this.rowOrderInputEntryControl.Height = new GridLength(this.activeOrderInputEntryControl.GetControlHeight(), GridUnitType.Pixel);
            }

        }

        /// <summary>
        /// Gives controls ascending tab indices in visual order for the selected type. Each time
        /// picker receives a start index plus a block of tabIndexGap indices, and the if-done
        /// control gets a block of 10.
        /// </summary>
        private void SetTabOrder()
        {
            int tabIndexGap = 5;
            int tabIndex = 0;

            this.comboCcyPair.TabIndex = tabIndex++;
            this.orderTypesControl.buttonLimitOrderType.TabIndex = tabIndex++;
            this.orderTypesControl.buttonMarketOrderType.TabIndex = tabIndex++;
            this.orderTypesControl.stopOrdersMenuButton.TabIndex = tabIndex++;
            this.orderTypesControl.buttonTPSLOrderType.TabIndex = tabIndex++;
            this.orderTypesControl.buttonPegOrderType.TabIndex = tabIndex++;
            this.orderTypesControl.buttonNonFixingRiskNetOrderType.TabIndex = tabIndex++;
            this.orderTypesControl.algoOrdersMenuButton.TabIndex = tabIndex++;
            
            // Example for a limit order with if-done allowed: combo 0, type buttons 1 to 7, bid
            // price 8, dealt currency 9, buy amount 10, buy show amount 11, if-done block 12 to
            // 21, buy button 22, offer price 23, sell amount 24, sell show amount 25, sell button
            // 26, start time 27, start picker 28 to 32, start date 33, time in force 34, its
            // picker 35 to 39, end date 40, then notes 41 and 42, summary 43 and submit 44.
            if ((this.orderTypesControl.OrderTypeSelected == OrderTypes.LimitOrder) ||
                (this.orderTypesControl.OrderTypeSelected == OrderTypes.MarketOrder) ||
                (this.orderTypesControl.OrderTypeSelected == OrderTypes.StopOrder) ||
                (this.orderTypesControl.OrderTypeSelected == OrderTypes.TPSLOrder))
            {
                if (this.orderTypesControl.OrderTypeSelected != OrderTypes.TPSLOrder)
                {
                    this.basicOrderInputEntryControl.priceControlBid.TabIndex = tabIndex++;
                }
                else
                {
                    this.basicOrderInputEntryControl.TPSLOrderConfigurationControlObj.priceControlTPLimitBid.TabIndex = tabIndex++;
                    this.basicOrderInputEntryControl.TPSLOrderConfigurationControlObj.priceControlTPTriggerBid.TabIndex = tabIndex++;
                }
                this.basicOrderInputEntryControl.buttonDealtCcy.TabIndex = tabIndex++;
                this.basicOrderInputEntryControl.comboBuyAmount.TabIndex = tabIndex++;
                this.basicOrderInputEntryControl.textBoxBuyShowAmount.TabIndex = tabIndex++;
                // Range and trigger type can be reached by Tab only for market and stop orders.
                // For limit and TP/SL orders they are taken out of the tab sequence.
                if ((this.orderTypesControl.OrderTypeSelected == OrderTypes.MarketOrder) || 
                    (this.orderTypesControl.OrderTypeSelected == OrderTypes.StopOrder))
                {
                    this.basicOrderInputEntryControl.numericUpDownRange.IsTabStop = true;
                    this.basicOrderInputEntryControl.comboTriggerTypes.IsTabStop = true;
                    this.basicOrderInputEntryControl.numericUpDownRange.TabIndex = tabIndex++;
                    this.basicOrderInputEntryControl.comboTriggerTypes.TabIndex = tabIndex++;
                }
                else
                {
                    this.basicOrderInputEntryControl.numericUpDownRange.IsTabStop = false;
                    this.basicOrderInputEntryControl.comboTriggerTypes.IsTabStop = false;
                }

                // The if-done control sets its own indices starting here, and the counter then
                // skips 10 past it.
                if (AppData.UserPermissionsObj.AllowIfDoneOrders && (this.orderTypesControl.OrderTypeSelected != OrderTypes.TPSLOrder))
                {
                    this.basicOrderInputEntryControl.ifDoneOrderControl.SetTabIndex(tabIndex);
                    tabIndex += 10;
                }

                if (this.orderTypesControl.OrderTypeSelected != OrderTypes.TPSLOrder)
                {
                    this.basicOrderInputEntryControl.buttonBuy.TabIndex = tabIndex++;
                    this.basicOrderInputEntryControl.priceControlOffer.TabIndex = tabIndex++;
                }
                else
                {
                    this.basicOrderInputEntryControl.TPSLOrderConfigurationControlObj.priceControlTPLimitOffer.TabIndex = tabIndex++;
                    this.basicOrderInputEntryControl.TPSLOrderConfigurationControlObj.priceControlTPTriggerOffer.TabIndex = tabIndex++;
              
                }
                this.basicOrderInputEntryControl.comboSellAmount.TabIndex = tabIndex++;
                this.basicOrderInputEntryControl.textBoxSellShowAmount.TabIndex = tabIndex++;
                this.basicOrderInputEntryControl.buttonSell.TabIndex = tabIndex++;
                this.basicOrderInputEntryControl.orderStartTimeControl.comboStartTime.TabIndex = tabIndex++;
                this.basicOrderInputEntryControl.orderStartTimeControl.timePickerStartTime.SetTabIndex(tabIndex);
                tabIndex += tabIndexGap;
                this.basicOrderInputEntryControl.orderStartTimeControl.dateTimePickerStartTime.TabIndex = tabIndex++;


                this.basicOrderInputEntryControl.orderTIFControl.comboTimeInForce.TabIndex = tabIndex++;
                this.basicOrderInputEntryControl.orderTIFControl.timePickerTIF.SetTabIndex(tabIndex);
                tabIndex += tabIndexGap;

                this.basicOrderInputEntryControl.orderTIFControl.dateTimePickerEndTime.TabIndex = tabIndex++;
            }
            else if (this.orderTypesControl.OrderTypeSelected == OrderTypes.NonFixingRiskNetOrder)
            {
                // Non-fixing risk-net order, in tab order: side, amount, dealt currency, time in
                // force and its picker, then the venue time picker, residual action and start
                // time.
                this.nonFixingRiskNetOrderInputEntryControl.orderAmountInputControl.comboBuySell.TabIndex = tabIndex++;
                this.nonFixingRiskNetOrderInputEntryControl.orderAmountInputControl.textBoxAmount.TabIndex = tabIndex++;
                this.nonFixingRiskNetOrderInputEntryControl.orderAmountInputControl.buttonDealtCcy.TabIndex = tabIndex++;
                this.nonFixingRiskNetOrderInputEntryControl.orderTIFControl.comboTimeInForce.TabIndex = tabIndex++;
                this.nonFixingRiskNetOrderInputEntryControl.orderTIFControl.timePickerTIF.SetTabIndex(tabIndex);
                tabIndex += tabIndexGap;

                this.nonFixingRiskNetOrderInputEntryControl.midRateMatchConfigControl.timePickerTimeInVenue.SetTabIndex(tabIndex);
                tabIndex += tabIndexGap;
                this.nonFixingRiskNetOrderInputEntryControl.midRateMatchConfigControl.checkBoxResidualAction.TabIndex = tabIndex++;
                this.nonFixingRiskNetOrderInputEntryControl.orderStartTimeControl.comboStartTime.TabIndex = tabIndex++;
            }
            else if (this.orderTypesControl.OrderTypeSelected == OrderTypes.FixingRiskNetOrder)
            {
                this.fixingRiskNetOrderInputEntryControl.orderAmountInputControl.comboBuySell.TabIndex = tabIndex++;
                this.fixingRiskNetOrderInputEntryControl.orderAmountInputControl.textBoxAmount.TabIndex = tabIndex++;
                this.fixingRiskNetOrderInputEntryControl.orderAmountInputControl.buttonDealtCcy.TabIndex = tabIndex++;
                this.fixingRiskNetOrderInputEntryControl.fixingConfigControl.comboFixingSources.TabIndex = tabIndex++;
                this.fixingRiskNetOrderInputEntryControl.fixingConfigControl.orderTIFControl.comboTimeInForce.TabIndex = tabIndex++;
                this.fixingRiskNetOrderInputEntryControl.fixingConfigControl.orderTIFControl.timePickerTIF.SetTabIndex(tabIndex);
                tabIndex += tabIndexGap;
                this.fixingRiskNetOrderInputEntryControl.fixingConfigControl.radioBtnFillUsingTWAP.TabIndex = tabIndex++;
                this.fixingRiskNetOrderInputEntryControl.fixingConfigControl.radioBtnCancelBalance.TabIndex = tabIndex++;
            }
            else if (this.orderTypesControl.OrderTypeSelected == OrderTypes.TWAPOrder)
            {
                this.twapOrderInputEntryControl.orderAmountInputControl.comboBuySell.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.orderAmountInputControl.textBoxAmount.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.orderAmountInputControl.buttonDealtCcy.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.timePickerTotalExecutionTime.SetTabIndex(tabIndex);
                tabIndex += tabIndexGap;
                this.twapOrderInputEntryControl.checkBoxNoWorseThan.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.priceControlNoWorseThan.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.expanderClipDetails.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.textBoxClipSize.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.checkBoxRandomizeSize.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.sliderRandomizeSize.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.checkBoxRange.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.numericUpDownRange.TabIndex = tabIndex++;
                // Here the picker gets the current index and the counter moves on by one more than
                // the gap, so this block spans six indices.
                this.twapOrderInputEntryControl.timePickerClipInterval.SetTabIndex(tabIndex++);
                tabIndex += tabIndexGap;
                this.twapOrderInputEntryControl.checkBoxRandomizeInterval.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.sliderRandomizeInterval.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.orderStartTimeControl.comboStartTime.TabIndex=tabIndex++;
                this.twapOrderInputEntryControl.orderStartTimeControl.timePickerStartTime.SetTabIndex(tabIndex);
                tabIndex += tabIndexGap;
                this.twapOrderInputEntryControl.orderStartTimeControl.dateTimePickerStartTime.TabIndex = tabIndex++;

                this.twapOrderInputEntryControl.radioBtnCancel.TabIndex = tabIndex++;
                this.twapOrderInputEntryControl.radioBtnFill.TabIndex = tabIndex++;
            }
            //Order Notes
            this.checkBoxOrderNotes.TabIndex = tabIndex++;
            this.textBoxOrderNotes.TabIndex = tabIndex++;
            this.expanderOrderSummary.TabIndex = tabIndex++;
            // The submit button always ends the tab sequence. Peg, stop-limit, lit-switch,
            // dark-switch and loop types match none of the branches above, so for them only the
            // notes, summary and submit indices follow the order type buttons.
            this.buttonSubmitOrder.TabIndex = tabIndex++;
        }

        /// <summary>
        /// Market-driven types use the bid/offer control, and risk-net and fixing types use the
        /// mid-rate control. If-done and any unlisted type return null, which leaves
        /// referenceRateContainer empty.
        /// </summary>
        private UIElement GetReferenceRateControl(OrderTypes OrderType)
        {
            UIElement referenceRateControl = null;

            switch (OrderType)
            {
                case OrderTypes.MarketOrder:
                case OrderTypes.LimitOrder:
                case OrderTypes.StopOrder:
                case OrderTypes.PegOrder:
                case OrderTypes.StopLimitOrder:
                case OrderTypes.TWAPOrder:
                case OrderTypes.TPSLOrder:
                case OrderTypes.LitSwitchAlgo:
                case OrderTypes.DarkSwitchAlgo:
                case OrderTypes.LoopOrder:
                    referenceRateControl = this.refernceMarketRateControl;
                    break;
                case OrderTypes.NonFixingRiskNetOrder:
                case OrderTypes.FixingRiskNetOrder:
                    referenceRateControl = this.referenceMidRateControl;
                    break;
                case OrderTypes.IfDoneOrder:
                    break;
            }
            return referenceRateControl;
        }

        /// <summary>
        /// Market, limit, stop, stop-limit, peg and TP/SL share the basic control. TP/SL entry is
        /// switched on or off on it as a side effect of choosing the control, so this call must
        /// come before LoadUI.
        /// </summary>
        private UIElement GetOrderInputEntryControl(OrderTypes OrderType)
        {
            UIElement orderEntryControl = null;
            switch (OrderType)
            {
                case OrderTypes.MarketOrder:
                case OrderTypes.LimitOrder:
                case OrderTypes.StopOrder:
                case OrderTypes.PegOrder:
                case OrderTypes.StopLimitOrder:
                    orderEntryControl = this.basicOrderInputEntryControl;
                    this.basicOrderInputEntryControl.DisableTpSlOrderEntry();
                    break;
                case OrderTypes.TPSLOrder:
                    orderEntryControl = this.basicOrderInputEntryControl;
                    this.basicOrderInputEntryControl.EnableTpSlOrderEntry();
                    break;
                // Risk-net, fixing and each TWAP-mode type have a dedicated control, so no extra
                // switching is done for them.
                case OrderTypes.NonFixingRiskNetOrder:
                    orderEntryControl = this.nonFixingRiskNetOrderInputEntryControl;
                    break;
                case OrderTypes.FixingRiskNetOrder:
                    orderEntryControl = this.fixingRiskNetOrderInputEntryControl;
                    break;
                case OrderTypes.TWAPOrder:
                    orderEntryControl = this.twapOrderInputEntryControl;
                    break;
                case OrderTypes.LitSwitchAlgo:
                    orderEntryControl = this.litSwitchAlgoOrderInputEntryControl;
                    break;
                case OrderTypes.DarkSwitchAlgo:
                    orderEntryControl = this.darkSwitchAlgoOrderInputEntryControl;
                    break;
                case OrderTypes.LoopOrder:
                    orderEntryControl = this.loopOrderInputControl;
                    break;
                // If-done, and any type not listed, returns null. If-done legs are built from the
                // basic control's own if-done section in GetOrderRequest.
                case OrderTypes.IfDoneOrder:
                    break;
            }
            return orderEntryControl;
        }

        /// <summary>
        /// Sets the market rate control's column widths per order type. For market, limit, stop and
        /// loop, the star ratios 2:4:4:2 split, for example, 240 pixels into 40, 80, 80 and 40.
        /// TP/SL hides the fourth column. The algo types use fixed widths of 64, 120 and 120 pixels
        /// and give the rest to the fourth column. Peg and stop-limit are not listed and keep
        /// whatever widths were set before.
        /// </summary>
        private void AdjustReferenceRateControlLayout(OrderTypes OrderType)
        {
            switch (OrderType)
            {
                case OrderTypes.MarketOrder:
                case OrderTypes.LimitOrder:
                case OrderTypes.StopOrder:
                case OrderTypes.LoopOrder:
                    this.refernceMarketRateControl.C1.Width = new GridLength(2, GridUnitType.Star);
                    this.refernceMarketRateControl.C2.Width = new GridLength(4, GridUnitType.Star);
                    this.refernceMarketRateControl.C3.Width = new GridLength(4, GridUnitType.Star);
                    this.refernceMarketRateControl.C4.Width = new GridLength(2, GridUnitType.Star);
                    break;
                case OrderTypes.TPSLOrder:
                    this.refernceMarketRateControl.C1.Width = new GridLength(0.18, GridUnitType.Star);
                    this.refernceMarketRateControl.C2.Width = new GridLength(0.41, GridUnitType.Star);
                    this.refernceMarketRateControl.C3.Width = new GridLength(0.41, GridUnitType.Star);
                    this.refernceMarketRateControl.C4.Width = new GridLength(0, GridUnitType.Star);
                    break;
                case OrderTypes.TWAPOrder:
                case OrderTypes.LitSwitchAlgo:
                case OrderTypes.DarkSwitchAlgo:
                    this.refernceMarketRateControl.C1.Width = new GridLength(64, GridUnitType.Pixel);
                    this.refernceMarketRateControl.C2.Width = new GridLength(120, GridUnitType.Pixel);
                    this.refernceMarketRateControl.C3.Width = new GridLength(120, GridUnitType.Pixel);
                    this.refernceMarketRateControl.C4.Width = new GridLength(1, GridUnitType.Star);
                    break;
                case OrderTypes.NonFixingRiskNetOrder:
                case OrderTypes.FixingRiskNetOrder:
                    // The mid-rate control is pinned to the left at a fixed width of 242.
                    this.referenceMidRateControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    this.referenceMidRateControl.Width = 242;
                    break;

                case OrderTypes.IfDoneOrder:
                    break;
            }
        }

        /// <summary>
        /// Shows or hides the OMS routing grid per order type, and only for users with OMS
        /// permission. Limit and stop show it. If-done, dark-switch, risk-net and fixing are not
        /// listed and leave it as it was.
        /// </summary>
        private void DisplayOMS(OrderTypes OrderType)
        {
            if (!AppData.UserPermissionsObj.AllowOrdersToOMS) { return; }
            switch (OrderType)
            {
                case OrderTypes.LimitOrder:
                case OrderTypes.StopOrder:
                    this.refernceMarketRateControl.gridOMS.Visibility = Visibility.Visible;
                    break;

                case OrderTypes.MarketOrder:
                case OrderTypes.PegOrder:
                case OrderTypes.StopLimitOrder:
                case OrderTypes.TWAPOrder:
                case OrderTypes.TPSLOrder:
                case OrderTypes.LitSwitchAlgo:
                case OrderTypes.LoopOrder:
                    this.refernceMarketRateControl.gridOMS.Visibility = Visibility.Collapsed;
                    break;
                case OrderTypes.IfDoneOrder:
                case OrderTypes.DarkSwitchAlgo:
                    break;
            }
        }

        /// <summary>
        /// Picks the builder for the selected type and collects its output into one list of zero,
        /// one or several linked requests. The result is never null; an empty list means nothing
        /// could be built.
        /// </summary>
        private List<OrderRequest> GetOrderRequest()
        {
            List<OrderRequest> ifDoneOrderRequestList = null;
            OrderRequest orderRequest = null;

            try
            {
                switch (this.selectedOrderType)
                {
                    case OrderTypes.MarketOrder:
                    case OrderTypes.LimitOrder:
                    case OrderTypes.StopOrder:
                    case OrderTypes.PegOrder:
                    case OrderTypes.StopLimitOrder:
                        // A basic type becomes an if-done set only when if-done is permitted, its
                        // checkbox is ticked, and at least one of the stop-loss and take-profit
                        // legs is ticked. Otherwise a single request is built.
                        if (AppData.UserPermissionsObj.AllowIfDoneOrders && null != this.basicOrderInputEntryControl.ifDoneOrderControl &&
                            (this.basicOrderInputEntryControl.ifDoneOrderControl.checkBoxIfDone.IsChecked ?? false)
                            && ((this.basicOrderInputEntryControl.ifDoneOrderControl.checkBoxSLTrigger.IsChecked ?? false)
                            || (this.basicOrderInputEntryControl.ifDoneOrderControl.checkBoxTPLimit.IsChecked ?? false)))
                        {
                            ifDoneOrderRequestList = ifDoneOrderRequestBuilder.GetOrderRequests(this, this.basicOrderInputEntryControl);
                        }
                        else
                        {
                            orderRequest = basicOrderRequestBuilder.GetOrderRequest(this, this.basicOrderInputEntryControl);
                        }
                        break;

                    // TP/SL always yields a pair of linked legs and loop yields its two orders, so
                    // both use the list variable even though they are not if-done orders.
                    case OrderTypes.TPSLOrder:
                        ifDoneOrderRequestList = tpslOrderRequestBuilder.GetOrderRequests(this, this.basicOrderInputEntryControl);
                        break;
                    case OrderTypes.NonFixingRiskNetOrder:
                        orderRequest = nonFixingRiskNetOrderRequestBuilder.GetOrderRequest(this, this.nonFixingRiskNetOrderInputEntryControl);
                        break;

                    case OrderTypes.TWAPOrder:
                        orderRequest = twapOrderRequestBuilder.GetOrderRequest(this,this.twapOrderInputEntryControl);
                        break;
                    case OrderTypes.LitSwitchAlgo:
                        orderRequest = litSwitchOrderRequestBuilder.GetOrderRequest(this, this.litSwitchAlgoOrderInputEntryControl);
                        break;
                    case OrderTypes.DarkSwitchAlgo:
                        orderRequest = darkSwitchOrderRequestBuilder.GetOrderRequest(this, this.darkSwitchAlgoOrderInputEntryControl);
                        break;
                    case OrderTypes.FixingRiskNetOrder:
                        orderRequest = ocxFixingOrderRequestBuilder.GetOrderRequest(this, this.fixingRiskNetOrderInputEntryControl);
                        break;
                    case OrderTypes.LoopOrder:
                        ifDoneOrderRequestList = loopOrderRequestBuilder.GetOrderRequest(this, this.loopOrderInputControl);
                        break;
                    case OrderTypes.IfDoneOrder:
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception that escapes a builder is logged and the single request is dropped,
                // so the caller gets an empty list and submits nothing.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderEntryView.GetOrderRequest ", ex);
                orderRequest = null;
            }

            List<OrderRequest> orderRequests = new List<OrderRequest>();

            // The single request, if there is one, comes first, followed by any list entries in
            // builder order.
            if (null != orderRequest)
            {
                orderRequests.Add(orderRequest);
            }

            if (null != ifDoneOrderRequestList)
            {
                orderRequests.AddRange(ifDoneOrderRequestList);
            }

            return orderRequests;
        }

        /// <summary>
        /// Resizes the detached window to fit the current rows. An attached view is left to its
        /// host's layout.
        /// </summary>
        private void SetOrderEntryWindowHeight()
        {
            if (false == this.Attached)
            {
                FXIDetachableWindow window = UIHelpers.FindParent<FXIDetachableWindow>(this);

                if (null == window) { return; }

                // UpdateLayout forces a layout pass, so the ActualHeight values below include row
                // height changes made just before this call.
                this.UpdateLayout();
                // Example: with notes and summary collapsed at 36 each and the submit row at 36,
                // the height is the non-client height plus 9 + 90 + 108, plus the order type row
                // and the input control row.
                window.Height = FXIDetachableWindow.NON_CLIENT_AREA_HEIGHT + ORDER_ENTRY_MARGIN_HEIGHT + ORDER_ENTRY_FIXED_ROWS_TOTAL_HEIGHT + this.rowOrderType.ActualHeight + rowOrderInputEntryControl.ActualHeight + this.rowOrderNotes.ActualHeight + this.rowOrderSummary.ActualHeight + this.rowCommandButtons.ActualHeight;
            }
        }

        /// <summary>
        /// Describes the detached window to open: the view width plus the 8-pixel border, the
        /// current height, and a position 16 pixels right of and below the view's top-left corner
        /// on screen. RestoreTearOffState replaces that position with the saved one.
        /// </summary>
        private TearOffEventArgs GetTearOffEventArgs()
        {
            TearOffEventArgs tearOffArgs = new TearOffEventArgs();
            tearOffArgs.WindowSize = new Size(this.ActualWidth + ORDER_ENTRY_WINDOW_BORDER_WIDTH, this.ActualHeight);
            tearOffArgs.Location = this.PointToScreen(new Point(0, 0));
            tearOffArgs.Location = new Point(tearOffArgs.Location.X + 16, tearOffArgs.Location.Y + 16);
            tearOffArgs.DetachPanel = this;
            // CanMinimize lets the user minimise the detached window but not resize it. Its height
            // is set from code in SetOrderEntryWindowHeight.
            tearOffArgs.ResizeModeType = ResizeMode.CanMinimize;

            return tearOffArgs;
        }

        /// <summary>
        /// Shows a validation error alert, pointing at the given control, with OK as both the
        /// default and the only button.
        /// </summary>
        private void ShowErrorAlert(string ErrorMessage, FrameworkElement ErrorControl)
        {
            FXIAlertWindow errorWindow = new FXIAlertWindow(MessageDisplayUtils.Instance.GetDisplayText("ID_VALIDATION_ERROR_CAPTION"), ErrorMessage, AlertImages.Error);

            errorWindow.ShowValidationError(ErrorControl, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
        }

        /// <summary>
        /// Writes this view's pair into the shared options when it differs, so the most recently
        /// focused or clicked view sets the active pair. Any exception, including a failed cast to
        /// Options, is logged and ignored.
        /// </summary>
        private void SetActiveCcyPairInOptions()
        {
            if (this.selectedCcyPair != string.Empty)
            {
                if (null == AppData.OptionsObj) { return; } // This method is triggered on the GotFocus event of the Ccy pair combo

                try
                {
                    FXIOptions options = (AppData.OptionsObj as Options).FXIOptionsObj;
                    if (options.SelectedCcyPair != selectedCcyPair)
                    {
                        options.SelectedCcyPair = this.selectedCcyPair;
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderEntryView:SetActiveCcyPairInOptions", ex);
                }

            }
        }

        /// <summary>
        /// Shows a warning with Yes and No buttons, No being the default.
        /// OnConfirmationAlertWindowClosed submits only when the dialog result is true.
        /// </summary>
        private void ShowConfirmationAlert(string ConfirmationMessage, FrameworkElement ConfirmationControl)
        {
            FXIAlertWindow confirmationWindow = new FXIAlertWindow(MessageDisplayUtils.Instance.GetDisplayText("ID_VALIDATION_WARNING_CAPTION"), ConfirmationMessage, AlertImages.Warning);
            confirmationWindow.Closed += new EventHandler<Telerik.Windows.Controls.WindowClosedEventArgs>(OnConfirmationAlertWindowClosed);
            confirmationWindow.ShowValidationError(ConfirmationControl, ValidationErrorWindowButtons.No, ValidationErrorWindowButtons.Yes | ValidationErrorWindowButtons.No);
        }

        /// <summary>
        /// Submits at once or after the user confirms, depending on the ConfirmOrderSubmission
        /// option. Exceptions are logged and the order is not sent.
        /// </summary>
        private void SubmitOrder()
        {
            try
            {
                // The requests are built inside this action. With confirmation on, they reflect
                // the inputs at the moment the user answers Yes, not when the dialog opened.
                Action submitOrder = () =>
                {
                    List<OrderRequest> orderRequests = this.GetOrderRequest();
                    // An empty list means no request could be built. Nothing is sent and the
                    // inputs are not reset.
                    if (null == orderRequests || orderRequests.Count == 0)
                    {
                        MessageLogger.Instance.LogMessage("DEBUG: Error occured while creating Order Request, Order not submitted from OrderEntryView.");
                        return;
                    }
                    // Routing by count and type. A limit order yields one request and uses the
                    // single event. A loop yields two, each sent through the single event. TP/SL
                    // or if-done yields two or three, sent together through the batch event.
                    if (null != this.orderSubmissionRequested && orderRequests.Count == 1)
                    {
                        OrderSubmitRequestEventArgs eventArgs = new OrderSubmitRequestEventArgs();
                        eventArgs.OrderRequestObj = orderRequests[0];
                        this.orderSubmissionRequested(this, eventArgs);
                    }
                    else if (null != this.orderSubmissionRequested && orderRequests.Count != 0
                        && (selectedOrderType == OrderTypes.LoopOrder)) // For Loop submit both the orders separately
                    {
                        foreach (OrderRequest orderRequest in orderRequests)
                        {
                            // Null entries in a loop set are skipped rather than sent.
                            if(orderRequest != null)
                            {
                                OrderSubmitRequestEventArgs eventArgs = new OrderSubmitRequestEventArgs();
                                eventArgs.OrderRequestObj = orderRequest;
                                this.orderSubmissionRequested(this, eventArgs);
                            }
                        }
                    }
                    else if (null != this.orderBatchSubmissionRequested && orderRequests.Count > 1)
                    {
                        OrderBatchSubmitRequestEventArgs eventArgs = new OrderBatchSubmitRequestEventArgs();
                        eventArgs.OrderRequests = orderRequests;
                        this.orderBatchSubmissionRequested(this, eventArgs);
                    }
                    // The active control resets after the events are raised, even if no subscriber
                    // handled them.
                    activeOrderInputEntryControl.ResetAfterOrderSubmission();
                };

                if (false == this.userOptions.FXIOptionsObj.ConfirmOrderSubmission)
                {
                    submitOrder();
                }
                else
                {
                    // The confirmation text comes from the active control and is logged before the
                    // dialog opens.
                    string confirmationMessage = activeOrderInputEntryControl.GetOrderConfirmationMessage();
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.LOG_LEVEL_ERROR, "User is asked to confirm below order submission\n" + confirmationMessage);
                    // The dialog is stored in a field so market book updates can refresh its text
                    // while it is open.
                    orderConfirmationPopup = new FXIAllOrderSubmissionConfirmationWindow(confirmationMessage, this.selectedOrderType);

                    string orderTypeString = OrderTypesDisplayNameMap.GetDisplayName(selectedOrderType);
                    orderConfirmationPopup.Header = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_CONFIRMATION_HEADER", this.selectedCcyPair, orderTypeString);
                    // Yes closes the dialog and then runs the same submit action used when
                    // confirmation is off.
                    orderConfirmationPopup.Yes.Click += (obj, args)=>
                        {
                            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.LOG_LEVEL_ERROR, "User has confirmed order submission\n");
                            orderConfirmationPopup.Close();

                            submitOrder();
                        };

                    orderConfirmationPopup.No.Click += (obj, args)=>
                    {
                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.LOG_LEVEL_ERROR, "User has rejected order submission\n");
                        orderConfirmationPopup.Close();
                    };
                    // ShowDialog blocks here until the user answers.
                    orderConfirmationPopup.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderEntryView.SubmitOrder ", ex);
            }
        }

        #region Keyboard shortcut commands
        /// <summary>
        /// One command handles every shortcut, and each binding's command parameter names the
        /// action. Bid, offer and the orders gesture are bound on the main window, so they work
        /// wherever focus is. The size, plus-one, minus-one, at and cancel keys are bound on this
        /// view and work only when focus is inside it.
        /// </summary>
        private void SubscribeToKeyPadEvents()
        {
            KeyPadCommand keyPadCommand = new KeyPadCommand(this.ExecuteKeyPadCommand, this.CanExecuteKeypadCommand);
            Window window = Application.Current.MainWindow;

            bidButtonKeyBinding = new KeyBinding(keyPadCommand, new KeyGesture(Key.I, ModifierKeys.Control));
            bidButtonKeyBinding.CommandParameter = KeypadCommands.BidButtonClickCommand;

            offerButtonKeyBinding = new KeyBinding(keyPadCommand, new KeyGesture(Key.O, ModifierKeys.Control));
            offerButtonKeyBinding.CommandParameter = KeypadCommands.OfferButtonClickCommand;

            // Alt with the keys M and O brings the order entry forward.
            MultiKeyGesture gesture = new MultiKeyGesture(new List<Key>() { Key.M, Key.O }, ModifierKeys.Alt);
            ordersButtonKeyBinding = new KeyBinding(keyPadCommand, gesture);
            ordersButtonKeyBinding.CommandParameter = KeypadCommands.OrdersButtonClickIfPRICESEnabledCommand;

            window.InputBindings.Add(bidButtonKeyBinding);
            window.InputBindings.Add(offerButtonKeyBinding);
            window.InputBindings.Add(ordersButtonKeyBinding);

            // The size gestures come from the shared CommonKeyGesture instance rather than being
            // fixed here.
            size1ButtonKeyBinding = new KeyBinding(keyPadCommand, CommonKeyGesture.Instance.Size1KeyGuster);
            size1ButtonKeyBinding.CommandParameter = KeypadCommands.Size1ButtonClickCommand;

            size2ButtonKeyBinding = new KeyBinding(keyPadCommand, CommonKeyGesture.Instance.Size2KeyGuster);
            size2ButtonKeyBinding.CommandParameter = KeypadCommands.Size2ButtonClickCommand;

            size3ButtonKeyBinding = new KeyBinding(keyPadCommand, CommonKeyGesture.Instance.Size3KeyGuster);
            size3ButtonKeyBinding.CommandParameter = KeypadCommands.Size3ButtonClickCommand;

            size4ButtonKeyBinding = new KeyBinding(keyPadCommand, CommonKeyGesture.Instance.Size4KeyGuster);
            size4ButtonKeyBinding.CommandParameter = KeypadCommands.Size4ButtonClickCommand;

            // Shift+F1 is bid plus one and Shift+F2 is offer minus one. Alt+C, set below, is
            // cancel.
            bidPlusOneButtonKeyBinding = new KeyBinding(keyPadCommand, new KeyGesture(Key.F1, ModifierKeys.Shift));
            bidPlusOneButtonKeyBinding.CommandParameter = KeypadCommands.BidPlusOneButtonClickCommand;

            offerMinusOneButtonKeyBinding = new KeyBinding(keyPadCommand, new KeyGesture(Key.F2, ModifierKeys.Shift));
            offerMinusOneButtonKeyBinding.CommandParameter = KeypadCommands.OfferMinusOneButtonClickCommand;

            atButtonKeyBinding = new KeyBinding(keyPadCommand, new KeyGesture(Key.Oem7, ModifierKeys.Shift));
            atButtonKeyBinding.CommandParameter = KeypadCommands.AtButtonClickCommand;

            cancelButtonKeyBinding = new KeyBinding(keyPadCommand, new KeyGesture(Key.C, ModifierKeys.Alt));
            cancelButtonKeyBinding.CommandParameter = KeypadCommands.CancelButtonClickCommand;

            this.InputBindings.Add(size1ButtonKeyBinding);
            this.InputBindings.Add(size2ButtonKeyBinding);
            this.InputBindings.Add(size3ButtonKeyBinding);
            this.InputBindings.Add(size4ButtonKeyBinding);
            this.InputBindings.Add(bidPlusOneButtonKeyBinding);
            this.InputBindings.Add(offerMinusOneButtonKeyBinding);
            this.InputBindings.Add(atButtonKeyBinding);
            this.InputBindings.Add(cancelButtonKeyBinding);
        }

        /// <summary>
        /// Any non-null parameter enables the command; ExecuteKeyPadCommand checks the parameter
        /// again.
        /// </summary>
        private bool CanExecuteKeypadCommand(object Parameter)
        {
            if (null == Parameter) { return false; }

            return true;
        }

        /// <summary>
        /// Executes the Keypad command coming from the key pad, finds the Order Entry that needs to get the event and calls its HandleKeyPadCommand
        /// to handle the corresponding event.
        /// </summary>
        /// <param name="Parameter">Keypad command</param>
        private void ExecuteKeyPadCommand(object Parameter)
        {
            if (null == Parameter) { return; }

            // Every binding above sets a KeypadCommands value as its parameter, so the cast holds
            // for them. Values not listed below reach the default case and do nothing.
            KeypadCommands command = (KeypadCommands)Parameter;
            switch (command)
            {
                case KeypadCommands.BidButtonClickCommand:
                case KeypadCommands.OfferButtonClickCommand:
                    {
                        // Bid and offer first bring this view forward and focus the pair combo,
                        // then let the active control act.
                        this.SelectOrderEntry();
                        this.activeOrderInputEntryControl.HandleKeyPadCommand(command);
                    }
                    break;

                case KeypadCommands.BidPlusOneButtonClickCommand:
                case KeypadCommands.OfferMinusOneButtonClickCommand:
                case KeypadCommands.Size1ButtonClickCommand:
                case KeypadCommands.Size2ButtonClickCommand:
                case KeypadCommands.Size3ButtonClickCommand:
                case KeypadCommands.Size4ButtonClickCommand:
                case KeypadCommands.AtButtonClickCommand:
                case KeypadCommands.CancelButtonClickCommand:
                    {
                        // These act on the active control without moving focus. They are bound on
                        // this view, so focus is already inside it.
                        this.activeOrderInputEntryControl.HandleKeyPadCommand(command);
                    };
                    break;

                case KeypadCommands.OrdersButtonClickIfPRICESEnabledCommand:
                    // The orders shortcut only brings the view forward; nothing is sent to the
                    // input control.
                    this.SelectOrderEntry();
                    break;

                default: return;
            }

        }

        /// <summary>
        /// Focuses the view when attached, or brings its detachable window to the front and focuses
        /// it when floating. Either way, focus ends on the pair combo.
        /// </summary>
        private void SelectOrderEntry()
        {
            if (attached)
            {
                this.Focus();
            }
            else
            {
                FXIDetachableWindow window = UIHelpers.FindParent<FXIDetachableWindow>(this);
                if (null != window)
                {
                    window.BringToFront();
                    window.Focus();
                }
            }

            this.comboCcyPair.Focus();
        }

        /// <summary>
        /// Removes the exact binding instances that SubscribeToKeyPadEvents added, from the same
        /// collections.
        /// </summary>
        private void UnSubscribeKeyPadEvents()
        {
            Window window = Application.Current.MainWindow;

            UIHelpers.RemoveBinding(window.InputBindings, this.bidButtonKeyBinding);
            UIHelpers.RemoveBinding(window.InputBindings, this.offerButtonKeyBinding);
            UIHelpers.RemoveBinding(window.InputBindings, this.ordersButtonKeyBinding);

            UIHelpers.RemoveBinding(this.InputBindings, this.bidPlusOneButtonKeyBinding);
            UIHelpers.RemoveBinding(this.InputBindings, this.offerMinusOneButtonKeyBinding);
            UIHelpers.RemoveBinding(this.InputBindings, this.atButtonKeyBinding);
            UIHelpers.RemoveBinding(this.InputBindings, this.cancelButtonKeyBinding);
            UIHelpers.RemoveBinding(this.InputBindings, this.size1ButtonKeyBinding);
            UIHelpers.RemoveBinding(this.InputBindings, this.size2ButtonKeyBinding);
            UIHelpers.RemoveBinding(this.InputBindings, this.size3ButtonKeyBinding);
            UIHelpers.RemoveBinding(this.InputBindings, this.size4ButtonKeyBinding);
        } 
        #endregion Keyboard shortcut commands
        #endregion User Interface

        #region UI_Events

        /// <summary>
        /// Skipped during a tear-off. Otherwise it restores the expanded state from the saved
        /// layout, rebuilds the UI for the current order type, and blanks the value date.
        /// </summary>
        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            if (tearOffInProcess) { return; }

            if (null != this.orderEntryLayout)
            {
                this.orderEntryPanel.IsExpanded = !this.orderEntryLayout.IsCollapsed;
            }

            // Calling this on every load re-syncs row 3, the row heights and the tab order with
            // the selected type.
            this.HandleOrderTypeSelectionChange();
            this.refernceMarketRateControl.textBlockValueDateValue.Text = string.Empty;
        }

        /// <summary>
        /// Keeps the saved layout's collapsed flag in step with the panel, so GetLayoutDetails and
        /// tear-off see the current state.
        /// </summary>
        private void OnPanelSizeToggled(object sender, EventArgs e)
        {
            if (null != this.orderEntryLayout)
            {
                this.orderEntryLayout.IsCollapsed = !orderEntryPanel.IsExpanded;
            }
        }

        /// <summary>
        /// Starts a tear-off or a re-attach from the panel button. A click while attached whose
        /// tear-off state is false changes nothing and is ignored.
        /// </summary>
        private void OnTearOffButtonClicked(object sender, PanelButtonClickedEventArgs e)
        {
            if (true == this.Attached && e.TearOffState == false)
            {
                return;
            }
            // Set before anything else, so the Loaded events fired while the view moves to its new
            // window are ignored.
            tearOffInProcess = true;

            // Focus moves to the combo before the view leaves its current parent.
            this.comboCcyPair.Focus();
            
            // A collapsed attached panel is expanded first and the tear-off runs 500 ms later, so
            // GetTearOffEventArgs measures the expanded view. Otherwise the tear-off runs at once.
            if (true == this.Attached && this.orderEntryLayout.IsCollapsed)
            {
                orderEntryPanel.IsExpanded = true;
                // The delay runs on a worker thread and the tear-off is posted back to the
                // dispatcher, because the view may only be touched on the UI thread.
                new System.Threading.Tasks.Task(() =>
                    {
                        System.Threading.Thread.Sleep(500);
                        this.Dispatcher.BeginInvoke(new Action<PanelButtonClickedEventArgs>(HandleTearOffButtonClick), e);
                    }).Start();
            }
            else
            {
                HandleTearOffButtonClick(e);
            }
        }

        /// <summary>
        /// Raises the tear-off request when there is a subscriber. Either way, tearOffInProcess is
        /// cleared 200 ms later on the UI thread, giving the re-parented view's Loaded event time
        /// to pass.
        /// </summary>
        private void HandleTearOffButtonClick(PanelButtonClickedEventArgs EventArgs)
        {
            if (null != this.tearOffButtonClicked)
            {
                TearOffEventArgs tearOffArgs = GetTearOffEventArgs();
                tearOffArgs.TearOffState = EventArgs.TearOffState;
                this.tearOffButtonClicked(this, tearOffArgs);
            }

            Action action = new Action(() => tearOffInProcess = false);
            new System.Threading.Tasks.Task(() =>
            {
                System.Threading.Thread.Sleep(200);
                this.Dispatcher.BeginInvoke(action);
            }).Start();
        }

        /// <summary>
        /// Uses the combo text rather than the selected item. Ignored while the list is being
        /// refilled.
        /// </summary>
        private void OnCcyPairSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.suspendNotifications == true) { return; }

            this.SelectedCcyPair = this.comboCcyPair.Text;
        }

        /// <summary>
        /// Rejects text that is not a listed pair. The out argument is always created, an alert is
        /// shown, and Cancel tells the combo to refuse the entry.
        /// </summary>
        private void OnCcyPairItemNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
        {
            e = new FXIComboBoxValidateEventArgs();

            string errorMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_ESP_CCY_PAIR_NOT_VALID");
            this.ShowErrorAlert(errorMessage, this);
            e.Cancel = true;
        }

        /// <summary>
        /// Reselecting the current type does nothing, so the input control is not reloaded.
        /// </summary>
        private void OnOrderTypeSelectionChanged(object sender, OrderTypes OrderTypeSelected)
        {
            if (this.selectedOrderType == OrderTypeSelected) { return; }

            this.selectedOrderType = OrderTypeSelected;
            this.HandleOrderTypeSelectionChange();
        }

        /// <summary>
        /// The reset button clears the inputs of whichever control is active.
        /// </summary>
        private void OnResetButtonClick(object sender, RoutedEventArgs e)
        {
            this.activeOrderInputEntryControl.HandleResetButtonClick();
        }

        /// <summary>
        /// We need to resize the OEtab size to accommodate the Order Summary that comes below whenever the Basic OE controls grows.
        /// This happens when the SLTrigger CB is checked and it has to accommodate the SLTrigger price NCC.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBasicOrderInputEntryControlLayoutChanged(object sender, EventArgs e)
        {
            this.rowOrderInputEntryControl.Height = new GridLength(this.basicOrderInputEntryControl.GetControlHeight(), GridUnitType.Pixel);
            this.SetOrderEntryWindowHeight();
        }

        /// <summary>
        /// When the TWAP control sizes is changed like the TWAP configuration control is checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTWAPControlSizeChanged(object sender, EventArgs e)
        {
            this.rowOrderInputEntryControl.Height = new GridLength(this.twapOrderInputEntryControl.GetControlHeight(), GridUnitType.Pixel);
            this.SetOrderEntryWindowHeight();
        }

        /// <summary>
        /// When the Lit-Switch Algo control sizes is changed like the TWAP configuration control is checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLitSwitchAlgoOrderControlSizeChanged(object sender, EventArgs e)
        {
            this.rowOrderInputEntryControl.Height = new GridLength(this.litSwitchAlgoOrderInputEntryControl.GetControlHeight(), GridUnitType.Pixel);
            this.SetOrderEntryWindowHeight();
        }

        /// <summary>
        /// When the Dark-Switch Algo control sizes is changed like the TWAP configuration control is checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDarkSwitchAlgoOrderControlSizeChanged(object sender, EventArgs e)
        {
            this.rowOrderInputEntryControl.Height = new GridLength(this.darkSwitchAlgoOrderInputEntryControl.GetControlHeight(), GridUnitType.Pixel);
            this.SetOrderEntryWindowHeight();
        }

        /// <summary>
        /// Checking the notes box shows the text box, grows the notes row to 60 pixels, opens the
        /// expander, focuses the text box and refits any detached window.
        /// </summary>
        private void OnOrderNotesChecked(object sender, RoutedEventArgs e)
        {
            textBoxOrderNotes.Visibility = Visibility.Visible;
            this.rowOrderNotes.Height = new GridLength(ORDER_NOTES_EXPANDED_HEIGHT, GridUnitType.Pixel);
            this.expanderOrderNotes.IsExpanded = true;
            textBoxOrderNotes.Focus();
            this.SetOrderEntryWindowHeight();
        }

        /// <summary>
        /// Unchecking hides the text box and returns the row to 36 pixels. The notes text is not
        /// cleared here.
        /// </summary>
        private void OnOrderNotesUnchecked(object sender, RoutedEventArgs e)
        {
            textBoxOrderNotes.Visibility = Visibility.Collapsed;
            this.rowOrderNotes.Height = new GridLength(ORDER_NOTES_COLLAPSED_HEIGHT, GridUnitType.Pixel);
            this.expanderOrderNotes.IsExpanded = false;
            this.SetOrderEntryWindowHeight();
        }

        /// <summary>
        /// The summary row grows to 200 pixels when expanded and returns to 36 when collapsed, and
        /// a detached window is refitted each time.
        /// </summary>
        private void OnOrderSummaryExpanded(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            this.rowOrderSummary.Height = new GridLength(ORDER_SUMMARY_EXPANDED_HEIGHT);
            this.SetOrderEntryWindowHeight();
        }

        private void OnSummaryCollapsed(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            this.rowOrderSummary.Height = new GridLength(ORDER_SUMMARY_COLLAPSED_HEIGHT);
            this.SetOrderEntryWindowHeight();
        }

        /// <summary>
        /// A keyboard click is let through once and then blocked until OnSubmitButtonKeyUp sees
        /// Enter released, so an auto-repeating Enter does not submit repeatedly. Mouse clicks
        /// always pass.
        /// </summary>
        private void OnSubmitOrderButtonClick(object sender, RoutedEventArgs e)
        {
            if (InputManager.Current.MostRecentInputDevice is KeyboardDevice)
            {
                if (ignoreEnterKeyPress) { return; }

                ignoreEnterKeyPress = true;
            }
            this.OnOrderSubmitRequested(this.buttonSubmitOrder, new EventArgs());
        }

        /// <summary>
        /// Enter in an amount box submits the order; auto-repeated key-downs are ignored.
        /// </summary>
        private void OnOrderAmountPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && false == e.IsRepeat)
            {
                this.OnOrderSubmitRequested(this.buttonSubmitOrder, new EventArgs());
            }
        }

        private void OnSubmitButtonKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ignoreEnterKeyPress = false;
            }
        }

        /// <summary>
        /// Checks run in this order: the active control copies its inputs into the request
        /// parameters, then validation, the user's trading switch, the trading credentials and the
        /// rapid-hit protection for the pair. Warnings then ask for confirmation. Any failed check
        /// stops the submission.
        /// </summary>
        private void OnOrderSubmitRequested(object sender, EventArgs e)
        {
            try
            {
                this.activeOrderInputEntryControl.UpdateOrderRequestParameters();
                ValidationResult validationResult = this.ValidateControls();
                // Submission stops here only when the result is marked invalid and carries at
                // least one error.
                if (!validationResult.IsValid && validationResult.Errors.Count > 0)
                {
                    return;
                }
                // When the user has switched trading off, the request is only logged, with no
                // message on screen.
                if (false == this.userOptions.FXIOptionsObj.IsTradingEnabledByUser)
                {
                    MessageLogger.Instance.LogMessage("Order Entry: Order submission ignored... Trading disabled by user ");
                    return;
                }
                if (false == AppData.IsTradingEnabled)
                {
                    string message = MessageDisplayUtils.Instance.GetDisplayText("ID_NO_TRADING_CREDENTIAL_ERR");
                    this.orderEntryPanel.DisplayMessage(message, MesssageDisplayTypes.Error);
                    return;

                }

                // Rapid-hit protection can disable trading for a single pair; the panel then shows
                // an error naming that pair.
                if (false == RapidHitProtector.Instance.IsTradingEnabled(selectedCcyPair))
                {
                    string message = MessageDisplayUtils.Instance.GetDisplayText("ID_RAPID_HIT_PROTECTION_DISABLE_TRADING", this.selectedCcyPair);
                    this.orderEntryPanel.DisplayMessage(message, MesssageDisplayTypes.Error);
                    return;
                }

                // Warnings are joined one per line, followed by a blank line and the continue
                // question. With two warnings the text reads w1, w2, a blank line, then the
                // question. The method then returns, and a Yes answer submits later through
                // OnConfirmationAlertWindowClosed, which skips these checks.
                if (validationResult.Warnings.Count > 0)
                {
                    System.Text.StringBuilder message = new System.Text.StringBuilder();
                    foreach (string warning in validationResult.Warnings)
                    {
                        message.Append(warning);
                        message.Append("\r\n");
                    }
                    message.Append("\r\n").Append(MessageDisplayUtils.Instance.GetDisplayText("ID_WARNING_CONTINUE"));
                    this.ShowConfirmationAlert(message.ToString(), this);
                    return;
                }

                // SubmitOrder may still show its own confirmation dialog when that option is on.
                this.SubmitOrder();

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderEntryView.OnOrderSubmitRequested", ex);
            }
        }

        /// <summary>
        /// Only a true dialog result submits; No, or closing the window, does nothing.
        /// </summary>
        private void OnConfirmationAlertWindowClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            if (e.DialogResult ?? false)
            {
                this.SubmitOrder();
            }
        }

        /// <summary>
        /// The argument maps view identifiers to counts, and only updates that name this view are
        /// handled. The update can arrive off the UI thread, which is why the dialog refresh below
        /// is marshalled.
        /// </summary>
        private void OnMarketBookUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
        {
            if (false == UpdatedViewIds.ContainsKey(viewId)) { return; }

            if (null != activeOrderInputEntryControl)
            {
                this.activeOrderInputEntryControl.HandleMarketBookUpdateAvailable();

                // Only market orders refresh an open confirmation dialog, so its text follows the
                // latest book.
                if (null != this.orderConfirmationPopup
                    && this.selectedOrderType == OrderTypes.MarketOrder)
                {
                    Action action = () => 
                    {
                        // The dialog field outlives the dialog, so a closed dialog is skipped.
                        if (false == this.orderConfirmationPopup.IsVisible) { return; }
                        string orderConfirmationMessage = this.activeOrderInputEntryControl.GetOrderConfirmationMessage();
                        this.orderConfirmationPopup.UpdateMessage(orderConfirmationMessage);
                    };

                    if (false == this.Dispatcher.CheckAccess())
                    {
                        this.Dispatcher.BeginInvoke(action);
                    }
                    else
                    {
                        action();
                    }
                }
            }
        }

        /// <summary>
        /// Forwards benchmark price updates only when the updated pairs include this view's pair; a
        /// null list is ignored.
        /// </summary>
        private void OnBenchmarkPriceUpdateAvailable(object sender, BenchmarkPriceUpdateEventArgs e)
        {
            if (null == e.UpdatedCcyPairs) { return; }

            if (false == e.UpdatedCcyPairs.Contains(this.selectedCcyPair)) { return; }

            if (null != activeOrderInputEntryControl)
            {
                this.activeOrderInputEntryControl.HandleBenchMarkUpdateAvailable();
            }
        }

        /// <summary>
        /// Handles a new link colour. If the linked group has no pair yet, this view publishes its
        /// own pair. Otherwise it records its current pair in the options and then switches to the
        /// group's pair.
        /// </summary>
        private void OnPanelLinkSelectionChanged(object sender, PanelLinks PanelLinkColor)
        {
            this.activePanelLink = PanelLinkColor;
            string activeCcyPair = PanelLinkHelper.GetPanelLinkCcyPair(this.activePanelLink, string.Empty);

            if (string.IsNullOrEmpty(activeCcyPair))
            {
                if(false == string.IsNullOrEmpty(this.comboCcyPair.Text))
                {
                    PanelLinkHelper.UpdateLink(this.activePanelLink, this.comboCcyPair.Text, string.Empty);
                }
            }
            else
            {
                this.SetActiveCcyPairInOptions();
                this.ChangeCcyPair(activeCcyPair);
            }
        }

        /// <summary>
        /// Follows pair changes from other panels only when this view is linked and the change is
        /// for its own link colour.
        /// </summary>
        private void OnPanelLinkHelperCcyPairLinkUpdated(object sender, CcyPairLinkEventArgs e)
        {
            if (this.activePanelLink == PanelLinks.Unknown) { return; }

            if (e.PanelLink != this.activePanelLink) { return; }

            this.ChangeCcyPair(e.CcyPairName);
        }

        private void OnOrderEntryViewGotFocus(object sender, RoutedEventArgs e)
        {
            this.SetActiveCcyPairInOptions();
        }

        private void OnOrderEntryViewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SetActiveCcyPairInOptions();
        }
        #endregion UI_Events

        #region Internal Interface Methods

        /// <summary>
        /// Builders call this to read the type chosen at submission time.
        /// </summary>
        public OrderTypes GetSelectedOrderType()
        {
            return this.selectedOrderType;
        }

        /// <summary>
        /// Selects a pair from outside, for example through a panel link. Unknown pairs and the
        /// pair already selected are ignored. A real change passes through the combo's index change
        /// to SelectedCcyPair, which then also updates the link.
        /// </summary>
        public void ChangeCcyPair(string CcyPairText)
        {
            // If this view's own link update comes back through
            // OnPanelLinkHelperCcyPairLinkUpdated, this check returns early.
            if (this.comboCcyPair.SelectedItem as string == CcyPairText)
            {
                return;
            }

            if (this.comboCcyPair.Items.Contains(CcyPairText))
            {
                this.comboCcyPair.SelectedItem = CcyPairText;
            }
        }

        /// <summary>
        /// Shows the submission result for an order placed from this view. A null argument, a
        /// missing view identifier or another view's identifier is ignored.
        /// </summary>
        public void DisplayOrderSubmissionStatus(OrderUpdatedEventArgs OrderUpdatedEventArgsObj)
        {
            if (null == OrderUpdatedEventArgsObj || string.IsNullOrEmpty(OrderUpdatedEventArgsObj.ViewId) || null == OrderUpdatedEventArgsObj.OrderObj) { return; }

            if (OrderUpdatedEventArgsObj.ViewId != this.viewId) { return; }

            if (false == this.Dispatcher.CheckAccess())
            {
                // Re-posted to the UI thread through the stored delegate, and the off-thread call
                // returns.
                this.Dispatcher.BeginInvoke(this.showOrderSubmissionStatus, OrderUpdatedEventArgsObj);
                return;
            }

            try
            {
                string message = string.Empty;
                MesssageDisplayTypes messageStatus = MesssageDisplayTypes.Informational;
                
                // A new order shows the success text and a rejection shows the failure text as an
                // error. For any other trading event the message stays empty and informational.
                if (OrderUpdatedEventArgsObj.OrderObj.TradingEvent == TradingEvents.NewInElite)
                {
                    message = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_SUBMIT_SUCCESS", OrderUpdatedEventArgsObj.OrderObj.OrderId);
                }
                else if (OrderUpdatedEventArgsObj.OrderObj.TradingEvent == TradingEvents.RejectedByElite)
                {
                    message = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_SUBMIT_FAILED", OrderUpdatedEventArgsObj.OrderObj.OrderId);
                    messageStatus = MesssageDisplayTypes.Error;
                }
                this.ownerWindow.DisplayMessage(message, messageStatus);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FullBookView.ShowOrderSubmissionResponse ", ex);
            }
        }

        /// <summary>
        /// Reopens the detached window at startup when the saved layout was floating and the user
        /// is allowed to see order entry. Without a tear-off subscriber nothing happens.
        /// </summary>
        public void RestoreTearOffState()
        {
            if (null == this.orderEntryLayout) { return; }

            if (false == this.orderEntryLayout.Floating) { return; } // if detach state is false no need to do anything

            if (AppData.UserPermissionsObj.HideOrderEntry) { return; } // Don't open the Order Entry if Permission is not there.

            if (tearOffButtonClicked != null)
            {
                // The tear-off button state is set first, then the request is raised with the
                // saved location and window state.
                this.orderEntryPanel.SetTearOffButtonState(false);
                TearOffEventArgs tearOffArgs = GetTearOffEventArgs();
                tearOffArgs.TearOffState = true;
                tearOffArgs.Location = new System.Windows.Point(this.orderEntryLayout.Location.X, this.orderEntryLayout.Location.Y);
                tearOffArgs.FXIView = FXIViews.OrderEntryViewObj;
                System.Windows.WindowState windowState = WindowState.Normal;
                // The saved window state is parsed ignoring case. An empty or unknown value leaves
                // DetachWindowState unset.
                if (false == string.IsNullOrEmpty(this.orderEntryLayout.WindowState)
                    && Enum.TryParse(this.orderEntryLayout.WindowState, true, out windowState))
                {
                    tearOffArgs.DetachWindowState = windowState;
                }
                this.tearOffButtonClicked(this, tearOffArgs);

                // The top-most state is restored after the window has been requested.
                if (this.orderEntryLayout.TopMost)
                {
                    this.orderEntryPanel.SetTopMostButtonState(true);
                }
            }
        }

        #endregion Internal Interface Methods
    
        #region CCY_Pair_Link_Members

        /// <summary>
        /// Unknown means the view is not linked to other panels. OnPanelLinkSelectionChanged
        /// changes it when the toolbar selection changes.
        /// </summary>
        private PanelLinks activePanelLink = PanelLinks.Unknown;
        /// <summary>
        /// Created in InitializePostLogin and kept in the panel's title bar.
        /// </summary>
        OrderEntryViewToolbar toolBar = null;

        #endregion CCY_Pair_Link_Members

        #region Order Request Builders

        /// <summary>
        /// Builds limit, market, stop, stop-limit and peg orders from the basic control. The public
        /// method stores the view, control and options in fields, then calls the inherited
        /// parameterless GetOrderRequest. The overrides below read those fields, so the fields must
        /// be set first.
        /// </summary>
        private class BasicOrderRequestBuilder : OrderEntryRequestBuilder
        {
            protected BasicOrderInputEntryControl basicOrderInputEntryControl;

            public OrderRequest GetOrderRequest(OrderEntryView OrderEntryViewObj, BasicOrderInputEntryControl BasicOrderInputEntryControlObj)
            {
                OrderRequest orderRequest = null;
                try
                {
                    this.orderEntryView = OrderEntryViewObj;
                    this.basicOrderInputEntryControl = BasicOrderInputEntryControlObj;
                    this.userOptions = AppData.OptionsObj as Options;

                    // Any missing input gives null. An exception is logged and also gives null.
                    if (null == this.orderEntryView || null == this.userOptions || null == this.basicOrderInputEntryControl)
                    {
                        return null;
                    }

                    // The type is captured once per call; GetPrice and IsManualOrder use it.
                    this.selectedOrderType = this.orderEntryView.GetSelectedOrderType();
                    orderRequest = this.GetOrderRequest();
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderEntryOrderRequestBuilder.GetOrderRequest:", ex);
                }
                return orderRequest;
            }

            protected override string GetDealtCcy()
            {
                return this.basicOrderInputEntryControl.buttonDealtCcy.Content as string;
            }

            protected override List<OrderExecutionStrategies> GetExecutionStrategies()
            {
                List<OrderExecutionStrategies> executionStrategies = base.GetExecutionStrategies();
                OrderTypes orderType = this.GetOrderType();

                // Stop, stop-limit and peg orders get a range plus a bid or offer trigger. All
                // other basic types are at-rate.
                if (orderType == OrderTypes.StopOrder || orderType == OrderTypes.PegOrder || orderType == OrderTypes.StopLimitOrder)
                {
                    executionStrategies.Add(OrderExecutionStrategies.Range);
                    // The trigger strategies are added only when the trigger combo exists, and any
                    // text that does not map to Bid counts as an offer trigger. For a stop order
                    // with Bid chosen, the result is the base list followed by Range, BidTrigger
                    // and StopTrigger.
                    if (null != this.basicOrderInputEntryControl.comboTriggerTypes)
                    {
                        BidOffer triggerType = BidOfferDisplayNameMap.GetValueForDisplayName(this.basicOrderInputEntryControl.comboTriggerTypes.Text);
                        if (triggerType == BidOffer.Bid)
                        {
                            executionStrategies.Add(OrderExecutionStrategies.BidTrigger);
                        }
                        else
                        {
                            executionStrategies.Add(OrderExecutionStrategies.OfferTrigger);
                        }
                        executionStrategies.Add(OrderExecutionStrategies.StopTrigger);
                    }
                }
                else
                {
                    executionStrategies.Add(OrderExecutionStrategies.AtRate);
                }
                return executionStrategies;
            }

            /// <summary>
            /// An end time string is produced only for the EndAt expiry type; every other type
            /// sends an empty string.
            /// </summary>
            protected override string GetEndTime()
            {
                OrderExpiryTimeParams expiryTimeParams = this.basicOrderInputEntryControl.orderTIFControl.ExpiryTimeParams;
                if (expiryTimeParams.OrderExpiryType == OrderExpiryTypes.EndAt)
                {
                    return this.GetEndAtTime(expiryTimeParams);
                }
                return string.Empty;
            }

            /// <summary>
            /// Good-till-time sends the span in milliseconds, so 5 minutes becomes 300000. Other
            /// expiry types send 0.
            /// </summary>
            protected override decimal GetExpiryTime()
            {
                OrderExpiryTimeParams expiryTimeParams = this.basicOrderInputEntryControl.orderTIFControl.ExpiryTimeParams;
                decimal expiryTime = 0;
                if (expiryTimeParams.OrderExpiryType == OrderExpiryTypes.GoodTillTime)
                {
                    expiryTime = (decimal)expiryTimeParams.ExpiryTimeSpan.TotalMilliseconds;
                }
                return expiryTime;
            }

            /// <summary>
            /// Only market orders carry a range. The value is read from the range box, which must
            /// hold a value. In a fast market it is multiplied by the user's multiplier, so a range
            /// of 3 with a multiplier of 2 sends 6.
            /// </summary>
            protected override decimal GetMarketRange()
            {
                decimal marketRange = 0;
                if (this.GetOrderType() != OrderTypes.MarketOrder)
                {
                    return marketRange;
                }

                marketRange = (decimal)this.basicOrderInputEntryControl.numericUpDownRange.Value.Value;
                if (AppData.IsFastMarketEnabled)
                {
                    marketRange *= (decimal)this.userOptions.FXIOptionsObj.FastMarketMultiplier;
                }
                return marketRange;
            }

            /// <summary>
            /// With full fill ticked, the minimum quantity equals the order amount; otherwise the
            /// base rule applies.
            /// </summary>
            protected override decimal GetMinQuantity()
            {
                decimal orderAmount = this.GetOrderAmount();
                if (this.basicOrderInputEntryControl.checkBoxFullFill.IsChecked ?? false)
                {
                    return orderAmount;
                }
                return base.GetMinQuantity();
            }

            protected override decimal GetMaxShowSize()
            {
                OrderTypes orderType = this.GetOrderType();
                // Manual (OMS) orders, stop, stop-limit and peg orders show nothing.
                if (this.IsManualOrder)
                {
                    return 0;
                }
                if (orderType == OrderTypes.StopOrder || orderType == OrderTypes.PegOrder || orderType == OrderTypes.StopLimitOrder)
                {
                    return 0;
                }

                // The show amount box follows the requested side. Example for an order of
                // 5,000,000: an empty box shows 5,000,000; a zero amount shows 0; full fill shows
                // 5,000,000; a parsed 2,000,000 shows 2,000,000; a parsed 8,000,000, or the
                // hide-show-amount option, is capped at 5,000,000.
                TextBox showAmountTextBox = this.basicOrderInputEntryControl.OrderSideRequested == OrderSides.Buy ? this.basicOrderInputEntryControl.textBoxBuyShowAmount : this.basicOrderInputEntryControl.textBoxSellShowAmount;
                if (null == showAmountTextBox)
                {
                    return 0;
                }

                decimal orderAmount = this.GetOrderAmount();
                if (string.IsNullOrEmpty(showAmountTextBox.Text))
                {
                    return orderAmount;
                }
                if (ValidationUtils.AmountValidator.IsZeroAmountString(showAmountTextBox.Text))
                {
                    return 0;
                }
                if (this.basicOrderInputEntryControl.checkBoxFullFill.IsChecked ?? false)
                {
                    return orderAmount;
                }

                Amount showAmount = new Amount(showAmountTextBox.Text, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.userOptions, this.GetCcyPair()));
                decimal maxShowSize = showAmount.AbsoluteDecimalAmount;
                if (maxShowSize > orderAmount || this.userOptions.ICCOptionsObj.OrderEntryOptionsObj.HideShowAmount)
                {
                    maxShowSize = orderAmount;
                }
                return maxShowSize;
            }

            /// <summary>
            /// Reads the buy or sell combo depending on the requested side, parses it with the
            /// user's unit shortcut setting, and sends the absolute value.
            /// </summary>
            protected override decimal GetOrderAmount()
            {
                FXIComboBox amountComboBox = this.basicOrderInputEntryControl.OrderSideRequested == OrderSides.Buy ? this.basicOrderInputEntryControl.comboBuyAmount : this.basicOrderInputEntryControl.comboSellAmount;
                Amount amount = new Amount(amountComboBox.EditableTextBox.Text, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.userOptions, this.GetCcyPair()));
                return amount.AbsoluteDecimalAmount;
            }

            protected override OrderSides GetOrderSide()
            {
                return this.basicOrderInputEntryControl.OrderSideRequested;
            }

            /// <summary>
            /// Reads the view's type live, so one builder instance serves all basic types. The
            /// TP/SL subclass overrides this.
            /// </summary>
            protected override OrderTypes GetOrderType()
            {
                return this.orderEntryView.GetSelectedOrderType();
            }

            protected override decimal GetPrice()
            {
                FXPriceEntryControl priceControl = this.basicOrderInputEntryControl.OrderSideRequested == OrderSides.Buy ? this.basicOrderInputEntryControl.priceControlBid : this.basicOrderInputEntryControl.priceControlOffer;
                // Peg and stop-limit orders take their price from the stop-limit control, not the
                // bid or offer control (which holds a stop-limit's stop price).
                if (this.selectedOrderType == OrderTypes.PegOrder || this.selectedOrderType == OrderTypes.StopLimitOrder)
                {
                    priceControl = this.basicOrderInputEntryControl.priceControlStopLimit;
                }
                // A missing price control throws; the public GetOrderRequest catches the exception
                // and returns null.
                if (null == priceControl)
                {
                    throw new Exception("BasicOrderRequestBuilder.GetPrice, Price Control is Null");
                }
                return priceControl.GetPrice();
            }

            protected override string GetStartTime()
            {
                OrderStartTimeParams startTimeParams = this.basicOrderInputEntryControl.orderStartTimeControl.StartTimeParams;
                return this.GetStartTime(startTimeParams);
            }

            /// <summary>
            /// The stop price always comes from the side's bid or offer control. This holds for peg
            /// and stop-limit orders too, whose limit price comes from the stop-limit control.
            /// </summary>
            protected override decimal GetStopPrice()
            {
                FXPriceEntryControl priceControl = this.basicOrderInputEntryControl.OrderSideRequested == OrderSides.Buy ? this.basicOrderInputEntryControl.priceControlBid : this.basicOrderInputEntryControl.priceControlOffer;
                if (null == priceControl)
                {
                    throw new Exception("BasicOrderRequestBuilder.GetStopPrice, Price Control is Null");
                }
                return priceControl.GetPrice();
            }

            /// <summary>
            /// Maps the displayed time-in-force text back to its server value.
            /// </summary>
            protected override OrderExpiryTypes GetTimeInForce()
            {
                return OrderExpiryTypesDisplayNameMap.GetServerValueFromDisplayName(this.basicOrderInputEntryControl.orderTIFControl.comboTimeInForce.Text);
            }

            protected override bool IsPureMarketOrder
            {
                get { return false; }
            }

            /// <summary>
            /// Manual routing applies only with OMS permission, only to limit and stop orders, and
            /// follows the manual radio button. Every other case returns false.
            /// </summary>
            protected override bool IsManualOrder
            {
                get
                {
                    if (AppData.UserPermissionsObj.AllowOrdersToOMS &&
                        (this.selectedOrderType == OrderTypes.LimitOrder || this.selectedOrderType == OrderTypes.StopOrder))
                    {
                        return this.orderEntryView.ReferenceMarketRateControlObj.rbOMSManual.IsChecked.Value;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds a non-fixing risk-net order: a pure market order directed to the venue named in
        /// the non-fixing risk-net reference data, with no price, range, show size or minimum
        /// quantity.
        /// </summary>
        private class NonFixingRiskNetOrderRequestBuilder : OrderEntryRequestBuilder
        {
            private NonFixingRiskNetOrderInputEntryControl nonFixingRiskNetInputEntryControl;

            public OrderRequest GetOrderRequest(OrderEntryView OrderEntryViewObj, NonFixingRiskNetOrderInputEntryControl NonFixingRiskNetOrderInputEntryControlObj)
            {
                OrderRequest orderRequest = null;
                try
                {
                    this.orderEntryView = OrderEntryViewObj;
                    this.nonFixingRiskNetInputEntryControl = NonFixingRiskNetOrderInputEntryControlObj;
                    this.userOptions = AppData.OptionsObj as Options;

                    if (null == this.orderEntryView || null == this.userOptions || null == this.nonFixingRiskNetInputEntryControl)
                    {
                        return null;
                    }

                    this.selectedOrderType = this.orderEntryView.GetSelectedOrderType();
                    orderRequest = this.GetOrderRequest();
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderEntryOrderRequestBuilder.GetOrderRequest:", ex);
                }
                return orderRequest;
            }

            protected override string GetDealtCcy()
            {
                return this.nonFixingRiskNetInputEntryControl.orderAmountInputControl.buttonDealtCcy.Content as string;
            }

            protected override string GetEndTime()
            {
                OrderExpiryTimeParams expiryTimeParams = this.nonFixingRiskNetInputEntryControl.orderTIFControl.ExpiryTimeParams;
                if (expiryTimeParams.OrderExpiryType == OrderExpiryTypes.EndAt)
                {
                    return this.GetEndAtTime(expiryTimeParams);
                }
                return string.Empty;
            }

            /// <summary>
            /// RiskNet is always sent, preceded by OkToCross when the residual action box is
            /// ticked.
            /// </summary>
            protected override List<OrderExecutionStrategies> GetExecutionStrategies()
            {
                List<OrderExecutionStrategies> executionStrategies = new List<OrderExecutionStrategies>();
                if (this.nonFixingRiskNetInputEntryControl.midRateMatchConfigControl.checkBoxResidualAction.IsChecked ?? false)
                {
                    executionStrategies.Add(OrderExecutionStrategies.OkToCross);
                }
                executionStrategies.Add(OrderExecutionStrategies.RiskNet);
                return executionStrategies;
            }

            protected override decimal GetExpiryTime()
            {
                OrderExpiryTimeParams expiryTimeParams = this.nonFixingRiskNetInputEntryControl.orderTIFControl.ExpiryTimeParams;
                decimal expiryTime = 0;
                if (expiryTimeParams.OrderExpiryType == OrderExpiryTypes.GoodTillTime)
                {
                    expiryTime = (decimal)expiryTimeParams.ExpiryTimeSpan.TotalMilliseconds;
                }
                return expiryTime;
            }

            protected override decimal GetMarketRange()
            {
                return 0;
            }

            protected override decimal GetMaxShowSize()
            {
                return 0;
            }

            protected override decimal GetMinQuantity()
            {
                return 0;
            }

            protected override decimal GetOrderAmount()
            {
                // Unlike the basic builder, the amount here is parsed without the automatic unit
                // shortcut setting.
                Amount amount = new Amount(this.nonFixingRiskNetInputEntryControl.orderAmountInputControl.textBoxAmount.Text);
                return amount.AbsoluteDecimalAmount;
            }

            /// <summary>
            /// The buy/sell choice is expressed in the dealt currency. When the dealt currency is
            /// the pair's variable currency the side is flipped, so buying the variable currency
            /// becomes a sell of the pair.
            /// </summary>
            protected override OrderSides GetOrderSide()
            {
                OrderSides orderSide = OrderSidesDisplayNameMap.GetValueForDisplayName(this.nonFixingRiskNetInputEntryControl.orderAmountInputControl.comboBuySell.Text);
                string dealtCcy = this.GetDealtCcy();
                CurrencyPair ccyPair = new CurrencyPair(this.orderEntryView.comboCcyPair.Text);
                if (ccyPair.VariableCurrency == dealtCcy)
                {
                    orderSide = orderSide == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;
                }
                return orderSide;
            }

            /// <summary>
            /// Risk-net orders are always sent as market orders, with price and stop price both 0.
            /// </summary>
            protected override OrderTypes GetOrderType()
            {
                return OrderTypes.MarketOrder;
            }

            protected override decimal GetPrice()
            {
                return 0;
            }

            protected override decimal GetStopPrice()
            {
                return 0;
            }

            protected override string GetStartTime()
            {
                OrderStartTimeParams startTimeParams = this.nonFixingRiskNetInputEntryControl.orderStartTimeControl.StartTimeParams;
                return this.GetStartTime(startTimeParams);
            }

            protected override OrderExpiryTypes GetTimeInForce()
            {
                return OrderExpiryTypesDisplayNameMap.GetServerValueFromDisplayName(this.nonFixingRiskNetInputEntryControl.orderTIFControl.comboTimeInForce.Text);
            }

            protected override string GetTradeChannel()
            {
                return "OCX/DT/OE/RISKNET";
            }

            /// <summary>
            /// Time in risk-net is set only when residual action is ticked. Good-till-time holds
            /// back 3 seconds: 60 seconds gives 57, 3 or fewer gives 2, and fractions are
            /// truncated. Good-till-day holds back 60 seconds from the end of day, so 3600 gives
            /// 3540, while 45 gives 42. Other types give 0.
            /// </summary>
            protected override int GetTimeInRiskeNet()
            {
                int timeInRiskNet = 0;
                if (this.nonFixingRiskNetInputEntryControl.midRateMatchConfigControl.checkBoxResidualAction.IsChecked ?? false)
                {
                    OrderExpiryTimeParams expiryTimeParams = this.nonFixingRiskNetInputEntryControl.orderTIFControl.ExpiryTimeParams;
                    if (expiryTimeParams.OrderExpiryType == OrderExpiryTypes.GoodTillTime)
                    {
                        decimal expirySeconds = (decimal)expiryTimeParams.ExpiryTimeSpan.TotalSeconds;
                        timeInRiskNet = expirySeconds <= 3 ? 2 : (int)(expirySeconds - 3);
                    }
                    else if (expiryTimeParams.OrderExpiryType == OrderExpiryTypes.GoodTillDay)
                    {
                        int secondsUntilEndOfDay = CommonUtils.GetTimeLeftUntilEOD();
                        timeInRiskNet = secondsUntilEndOfDay > 60 ? secondsUntilEndOfDay - 60 : secondsUntilEndOfDay - 3;
                    }
                }
                return timeInRiskNet;
            }

            /// <summary>
            /// The only preferred provider is the venue named in the non-fixing risk-net reference
            /// data.
            /// </summary>
            protected override List<string> GetPreferredProviders()
            {
                List<string> preferredProviders = new List<string>();
                FXIRefData refData = AppData.FXIRefDataObj as FXIRefData;
                preferredProviders.Add(refData.RiskNetRefData.NonFixingRiskNetDataCollection.GetRiskNetReferenceData().VenueName);
                return preferredProviders;
            }

            protected override bool IsDirectedOrder
            {
                get { return true; }
            }

            protected override bool IsPureMarketOrder
            {
                get { return true; }
            }

            protected override string GetMetaData()
            {
                return "COT/NonFixingRiskNet";
            }
        }

        /// <summary>
        /// Builds TWAP orders and serves as the base for the lit-switch and dark-switch builders.
        /// The order is good-till-time, takes its expiry from the algo's end span, and carries the
        /// algo parameters.
        /// </summary>
        private class TWAPOrderRequestBuilder : OrderEntryRequestBuilder
        {
            protected TWAPOrderInputEntryControl twapOrderInputEntryControl;

            public OrderRequest GetOrderRequest(OrderEntryView OrderEntryViewObj, TWAPOrderInputEntryControl TWAPOrderInputEntryControlObj)
            {
                OrderRequest orderRequest = null;
                try
                {
                    this.orderEntryView = OrderEntryViewObj;
                    this.twapOrderInputEntryControl = TWAPOrderInputEntryControlObj;
                    this.userOptions = AppData.OptionsObj as Options;

                    if (null == this.orderEntryView || null == this.userOptions || null == this.twapOrderInputEntryControl)
                    {
                        return null;
                    }

                    this.selectedOrderType = this.orderEntryView.GetSelectedOrderType();
                    orderRequest = this.GetOrderRequest();
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderEntryOrderRequestBuilder.GetOrderRequest:", ex);
                }
                return orderRequest;
            }

            protected override string GetDealtCcy()
            {
                return this.twapOrderInputEntryControl.orderAmountInputControl.buttonDealtCcy.Content as string;
            }

            protected override string GetEndTime()
            {
                return string.Empty;
            }

            protected override List<OrderExecutionStrategies> GetExecutionStrategies()
            {
                // OkToCross and Range are sent for every TWAP-family order, including lit-switch
                // and dark-switch.
                return new List<OrderExecutionStrategies> { OrderExecutionStrategies.OkToCross, OrderExecutionStrategies.Range };
            }

            protected override decimal GetExpiryTime()
            {
                // Example: an end span of 10 minutes gives 600000 milliseconds.
                return (decimal)this.twapOrderInputEntryControl.TradingAlgoObj.EndTimeSpan.TotalMilliseconds;
            }

            protected override decimal GetMarketRange()
            {
                return 0;
            }

            protected override decimal GetMaxShowSize()
            {
                return 0;
            }

            protected override decimal GetMinQuantity()
            {
                return 0;
            }

            protected override decimal GetOrderAmount()
            {
                Amount amount = new Amount(this.twapOrderInputEntryControl.orderAmountInputControl.textBoxAmount.Text);
                return amount.AbsoluteDecimalAmount;
            }

            protected override OrderSides GetOrderSide()
            {
                OrderSides orderSide = OrderSidesDisplayNameMap.GetValueForDisplayName(this.twapOrderInputEntryControl.orderAmountInputControl.comboBuySell.Text);
                string dealtCcy = this.GetDealtCcy();
                CurrencyPair ccyPair = new CurrencyPair(this.orderEntryView.comboCcyPair.Text);
                if (ccyPair.VariableCurrency == dealtCcy)
                {
                    orderSide = orderSide == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;
                }
                return orderSide;
            }

            /// <summary>
            /// With no-worse-than ticked, the order is a limit order at that price; otherwise it is
            /// a market order with price 0.
            /// </summary>
            protected override OrderTypes GetOrderType()
            {
                if (this.twapOrderInputEntryControl.checkBoxNoWorseThan.IsChecked ?? false)
                {
                    return OrderTypes.LimitOrder;
                }
                return OrderTypes.MarketOrder;
            }

            protected override decimal GetPrice()
            {
                if (this.twapOrderInputEntryControl.checkBoxNoWorseThan.IsChecked ?? false)
                {
                    return this.twapOrderInputEntryControl.priceControlNoWorseThan.GetPrice();
                }
                return 0;
            }

            protected override decimal GetStopPrice()
            {
                return 0;
            }

            protected override string GetStartTime()
            {
                OrderStartTimeParams startTimeParams = this.twapOrderInputEntryControl.orderStartTimeControl.StartTimeParams;
                return this.GetStartTime(startTimeParams);
            }

            protected override OrderExpiryTypes GetTimeInForce()
            {
                // Time in force is always good-till-time; GetExpiryTime supplies the length.
                return OrderExpiryTypes.GoodTillTime;
            }

            /// <summary>
            /// When fills at mid-rate are enabled, three values switch together: the channel
            /// becomes the TWAPPLUS one, the strategy name becomes "TWAP PLUS", and the algo type
            /// becomes DarkSwitch.
            /// </summary>
            protected override string GetTradeChannel()
            {
                string tradeChannel = "OCX/DT/OE/TWAP";
                if (this.IsFillsAtMidRateEnabled())
                {
                    tradeChannel = "OCX/DT/OE/TWAPPLUS";
                }
                return tradeChannel;
            }

            protected override int GetTimeInRiskeNet()
            {
                return 0;
            }

            protected override List<string> GetPreferredProviders()
            {
                return base.GetPreferredProviders();
            }

            protected override bool IsDirectedOrder
            {
                get { return false; }
            }

            protected override bool IsPureMarketOrder
            {
                get { return true; }
            }

            /// <summary>
            /// The fast-market multiplication is applied to the object Clone returns. For example,
            /// a range of 4 with a multiplier of 1.5 becomes 6.
            /// </summary>
            protected override TradingAlgo GetExecutionStrategyParams()
            {
                TradingAlgo tradingAlgo = this.twapOrderInputEntryControl.TradingAlgoObj.Clone();
                if (AppData.IsFastMarketEnabled)
                {
                    tradingAlgo.ExecutionRange = tradingAlgo.ExecutionRange * (decimal)this.userOptions.FXIOptionsObj.FastMarketMultiplier;
                }
                return tradingAlgo;
            }

            protected override string GetExecutionStrategyName()
            {
                if (this.IsFillsAtMidRateEnabled())
                {
                    return "TWAP PLUS";
                }
                return "TWAP";
            }

            protected override string GetMetaData()
            {
                return this.GetStartAndEndMetaData() + "COT/TWAP";
            }

            protected override AlgoStrategyTypes GetAlgoStrategyType()
            {
                if (this.IsFillsAtMidRateEnabled())
                {
                    return AlgoStrategyTypes.DarkSwitch;
                }
                return AlgoStrategyTypes.TWAP;
            }

            /// <summary>
            /// Appends a comma to non-empty start and end metadata so the order-type tag can
            /// follow: "X" becomes "X," and then "X,COT/TWAP". An empty value leaves just the tag,
            /// and a trailing comma is not doubled.
            /// </summary>
            protected string GetStartAndEndMetaData()
            {
                string metaData = this.twapOrderInputEntryControl.TradingAlgoObj.GetStartAtAndEndAtMetaData();
                if (false == string.IsNullOrEmpty(metaData) && false == metaData.EndsWith(","))
                {
                    metaData += ",";
                }
                return metaData;
            }

            /// <summary>
            /// Both conditions are needed: the checkbox must be visible and ticked.
            /// </summary>
            private bool IsFillsAtMidRateEnabled()
            {
                return this.twapOrderInputEntryControl.checkBoxEnableFillsAtMidRate.Visibility == Visibility.Visible
                    && (this.twapOrderInputEntryControl.checkBoxEnableFillsAtMidRate.IsChecked ?? false);
            }
        }

        /// <summary>
        /// Dark-switch orders reuse all the TWAP logic and replace only the channel, the metadata
        /// tag and the algo type. The strategy name still comes from the TWAP builder.
        /// </summary>
        private class DarkSwitchOrderRequestBuilder : TWAPOrderRequestBuilder
        {
            protected override string GetTradeChannel()
            {
                return "OCX/DT/OE/DS";
            }

            protected override string GetMetaData()
            {
                return this.GetStartAndEndMetaData() + "COT/DarkSwitch";
            }

            protected override AlgoStrategyTypes GetAlgoStrategyType()
            {
                return AlgoStrategyTypes.DarkSwitch;
            }
        }

        /// <summary>
        /// Lit-switch orders add a visible size: the show amount capped by the clip size. A show
        /// amount of 3,000,000 with clips of 1,000,000 shows 1,000,000.
        /// </summary>
        private class LitSwitchOrderRequestBuilder : TWAPOrderRequestBuilder
        {
            protected override decimal GetMaxShowSize()
            {
                Amount showAmount = new Amount(this.twapOrderInputEntryControl.textBoxShowAmount.Text);
                decimal maxShowSize = showAmount.AbsoluteDecimalAmount;
                Amount clipSize = new Amount(this.twapOrderInputEntryControl.textBoxClipSize.Text);
                if (maxShowSize > clipSize.AbsoluteDecimalAmount)
                {
                    maxShowSize = clipSize.AbsoluteDecimalAmount;
                }
                return maxShowSize;
            }

            protected override string GetTradeChannel()
            {
                return "OCX/DT/OE/LS";
            }

            protected override string GetMetaData()
            {
                return this.GetStartAndEndMetaData() + "COT/LitSwitch";
            }

            protected override AlgoStrategyTypes GetAlgoStrategyType()
            {
                return AlgoStrategyTypes.LitSwitch;
            }
        }

        /// <summary>
        /// Builds an if-done set from the basic control: the parent order, then an optional
        /// take-profit leg and an optional stop-loss leg. Returns null if the parent cannot be
        /// built or if linking fails.
        /// </summary>
        private class IfDoneOrderRequestBuilder : BasicOrderRequestBuilder
        {
            public List<OrderRequest> GetOrderRequests(OrderEntryView OrderEntryViewObj, BasicOrderInputEntryControl BasicOrderInputEntryControlObj)
            {
                List<OrderRequest> orderRequests = new List<OrderRequest>();
                OrderRequest parentOrderRequest = this.GetOrderRequest(OrderEntryViewObj, BasicOrderInputEntryControlObj);
                if (null == parentOrderRequest)
                {
                    return null;
                }

                try
                {
                    orderRequests.Add(parentOrderRequest);
                    OrderRequest takeProfitOrderRequest = this.GetIfDoneTPOrderRequest(parentOrderRequest);
                    OrderRequest stopLossOrderRequest = this.GetIfDoneSLOrderRequest(parentOrderRequest);

                    // Take profit and stop loss cancel each other
                    if (null != takeProfitOrderRequest && null != stopLossOrderRequest)
                    {
                        // Each leg lists the other leg's client order id in an OCO entry.
                        ContingencyParams takeProfitContingency = new ContingencyParams { ContingencyType = OrderContingencyTypes.OCO, LinkedOrderIds = new List<string>() };
                        takeProfitContingency.LinkedOrderIds.Add(stopLossOrderRequest.ClientOrderId);
                        takeProfitOrderRequest.ContingencyParamsCollection.Add(takeProfitContingency);

                        ContingencyParams stopLossContingency = new ContingencyParams { ContingencyType = OrderContingencyTypes.OCO, LinkedOrderIds = new List<string>() };
                        stopLossContingency.LinkedOrderIds.Add(takeProfitOrderRequest.ClientOrderId);
                        stopLossOrderRequest.ContingencyParamsCollection.Add(stopLossContingency);
                    }

                    // The parent's metadata records the leg prices. With both legs present it
                    // reads IfDoneTP/<limit price>,IfDoneSL/<stop price>.
                    string metaData = string.Empty;
                    if (null != takeProfitOrderRequest)
                    {
                        metaData = "IfDoneTP/" + Converter.ConvertToString(takeProfitOrderRequest.Price);
                    }
                    if (false == string.IsNullOrEmpty(metaData))
                    {
                        metaData += ",";
                    }
                    if (null != stopLossOrderRequest)
                    {
                        metaData = metaData + "IfDoneSL/" + Converter.ConvertToString(stopLossOrderRequest.StopPrice);
                    }
                    parentOrderRequest.MetaData = metaData;
                    // The parent's contingency list is replaced, so it ends up with a single OTO
                    // entry that lists every leg's client order id.
                    parentOrderRequest.ContingencyParamsCollection = new List<ContingencyParams>();

                    ContingencyParams ifDoneContingency = new ContingencyParams();
                    ifDoneContingency.ContingencyType = OrderContingencyTypes.OTO;
                    ifDoneContingency.LinkedOrderIds = new List<string>();
                    if (null != takeProfitOrderRequest)
                    {
                        ifDoneContingency.LinkedOrderIds.Add(takeProfitOrderRequest.ClientOrderId);
                        // Each leg also gets a bare OTO entry. Legs are appended after the parent,
                        // take-profit first, then stop-loss.
                        takeProfitOrderRequest.ContingencyParamsCollection.Add(new ContingencyParams { ContingencyType = OrderContingencyTypes.OTO });
                        orderRequests.Add(takeProfitOrderRequest);
                    }
                    if (null != stopLossOrderRequest)
                    {
                        ifDoneContingency.LinkedOrderIds.Add(stopLossOrderRequest.ClientOrderId);
                        stopLossOrderRequest.ContingencyParamsCollection.Add(new ContingencyParams { ContingencyType = OrderContingencyTypes.OTO });
                        orderRequests.Add(stopLossOrderRequest);
                    }
                    parentOrderRequest.ContingencyParamsCollection.Add(ifDoneContingency);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at IfDoneOrderRequestBuilder.GetOrderRequest:", ex);
                    orderRequests = null;
                }
                return orderRequests;
            }

            /// <summary>
            /// Take-profit leg: a clone of the parent with a new client order id, the opposite
            /// side, limit type, the take-profit price, OkToCross and AtRate, no range, and a fresh
            /// contingency list. Returns null unless both if-done and take-profit are ticked.
            /// </summary>
            private OrderRequest GetIfDoneTPOrderRequest(OrderRequest ParentOrderRequest)
            {
                IfDoneOrderConfigurationControl ifDoneControl = this.basicOrderInputEntryControl.ifDoneOrderControl;
                OrderRequest takeProfitOrderRequest = null;

                if ((ifDoneControl.checkBoxIfDone.IsChecked ?? false) && (ifDoneControl.checkBoxTPLimit.IsChecked ?? false))
                {
                    takeProfitOrderRequest = ParentOrderRequest.Clone();
                    takeProfitOrderRequest.ClientOrderId = this.GetNewClientOrderId();
                    takeProfitOrderRequest.OrderType = OrderTypes.LimitOrder;
                    takeProfitOrderRequest.BuySell = ParentOrderRequest.BuySell == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;
                    takeProfitOrderRequest.Price = ifDoneControl.priceControlTPLimit.GetPrice();
                    takeProfitOrderRequest.ExecutionStrategies.Clear();
                    takeProfitOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.OkToCross);
                    takeProfitOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.AtRate);
                    takeProfitOrderRequest.PureMarketOrder = false;
                    takeProfitOrderRequest.MarketRange = 0;

                    // Show size: the hide option shows the full parent amount. A zero string shows
                    // 0. Other text is parsed and capped at the parent amount. An empty box shows
                    // the full parent amount.
                    if (this.userOptions.ICCOptionsObj.OrderEntryOptionsObj.HideShowAmount)
                    {
                        takeProfitOrderRequest.MaxShowSize = ParentOrderRequest.OrderAmount;
                    }
                    else if (false == string.IsNullOrEmpty(ifDoneControl.textBoxBuyShowAmount.Text))
                    {
                        if (ValidationUtils.AmountValidator.IsZeroAmountString(ifDoneControl.textBoxBuyShowAmount.Text))
                        {
                            takeProfitOrderRequest.MaxShowSize = 0;
                        }
                        else
                        {
                            Amount showAmount = new Amount(ifDoneControl.textBoxBuyShowAmount.Text, false);
                            takeProfitOrderRequest.MaxShowSize = showAmount.AbsoluteDecimalAmount;
                        }

                        if (takeProfitOrderRequest.MaxShowSize > ParentOrderRequest.OrderAmount)
                        {
                            takeProfitOrderRequest.MaxShowSize = ParentOrderRequest.OrderAmount;
                        }
                    }
                    else
                    {
                        takeProfitOrderRequest.MaxShowSize = ParentOrderRequest.OrderAmount;
                    }
                    takeProfitOrderRequest.ContingencyParamsCollection = new List<ContingencyParams>();
                }

                return takeProfitOrderRequest;
            }

            /// <summary>
            /// Stop-loss leg: a clone of the parent with a new id, the opposite side, stop type, no
            /// show size or range, the trigger price as both price and stop price, and OkToCross,
            /// Range and the trigger strategies. Only an explicit false on either checkbox skips
            /// it.
            /// </summary>
            private OrderRequest GetIfDoneSLOrderRequest(OrderRequest ParentOrderRequest)
            {
                IfDoneOrderConfigurationControl ifDoneControl = this.basicOrderInputEntryControl.ifDoneOrderControl;

                if (ifDoneControl.checkBoxIfDone.IsChecked == false || ifDoneControl.checkBoxSLTrigger.IsChecked == false)
                {
                    return null;
                }

                OrderRequest stopLossOrderRequest = ParentOrderRequest.Clone();
                stopLossOrderRequest.ClientOrderId = this.GetNewClientOrderId();
                stopLossOrderRequest.OrderType = OrderTypes.StopOrder;
                stopLossOrderRequest.BuySell = ParentOrderRequest.BuySell == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;
                stopLossOrderRequest.MaxShowSize = 0;
                stopLossOrderRequest.PureMarketOrder = false;
                stopLossOrderRequest.MarketRange = 0;
                stopLossOrderRequest.Price = stopLossOrderRequest.StopPrice = ifDoneControl.priceControlSLTrigger.GetPrice();
                stopLossOrderRequest.ExecutionStrategies.Clear();
                stopLossOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.OkToCross);
                stopLossOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.Range);

                // Same trigger rule as the basic builder: Bid maps to BidTrigger and anything else
                // to OfferTrigger, followed by StopTrigger.
                if (null != ifDoneControl.comboTriggerTypes)
                {
                    BidOffer triggerType = BidOfferDisplayNameMap.GetValueForDisplayName(ifDoneControl.comboTriggerTypes.Text);
                    if (triggerType == BidOffer.Bid)
                    {
                        stopLossOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.BidTrigger);
                    }
                    else
                    {
                        stopLossOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.OfferTrigger);
                    }
                    stopLossOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.StopTrigger);
                }
                stopLossOrderRequest.ContingencyParamsCollection = new List<ContingencyParams>();
                return stopLossOrderRequest;
            }
        }

        /// <summary>
        /// Builds a TP/SL pair: a limit order at the take-profit price and a stop order at the stop
        /// price. Both are on the requested side and are linked to each other as OCO.
        /// </summary>
        private class TPSLOrderRequestBuilder : BasicOrderRequestBuilder
        {
            protected override OrderTypes GetOrderType()
            {
                return OrderTypes.LimitOrder;
            }

            protected override decimal GetPrice()
            {
                // The limit price comes from the TP/SL control for the requested side, not from
                // the bid or offer price box.
                return this.basicOrderInputEntryControl.TPSLOrderConfigurationControlObj.GetLimitPrice(this.basicOrderInputEntryControl.OrderSideRequested);
            }

            public List<OrderRequest> GetOrderRequests(OrderEntryView OrderEntryViewObj, BasicOrderInputEntryControl BasicOrderInputEntryControlObj)
            {
                List<OrderRequest> orderRequests = new List<OrderRequest>();
                try
                {
                    OrderRequest limitOrderRequest = this.GetOrderRequest(OrderEntryViewObj, BasicOrderInputEntryControlObj);
                    if (null == limitOrderRequest)
                    {
                        return null;
                    }

                    // The limit order's contingencies are reset before the stop leg is cloned from
                    // it.
                    limitOrderRequest.ContingencyParamsCollection = new List<ContingencyParams>();
                    OrderRequest stopLossOrderRequest = this.GetSLOrderRequest(limitOrderRequest);

                    ContingencyParams limitContingency = new ContingencyParams { ContingencyType = OrderContingencyTypes.OCO, LinkedOrderIds = new List<string>() };
                    limitContingency.LinkedOrderIds.Add(stopLossOrderRequest.ClientOrderId);
                    limitOrderRequest.ContingencyParamsCollection.Add(limitContingency);

                    ContingencyParams stopLossContingency = new ContingencyParams { ContingencyType = OrderContingencyTypes.OCO, LinkedOrderIds = new List<string>() };
                    stopLossContingency.LinkedOrderIds.Add(limitOrderRequest.ClientOrderId);
                    stopLossOrderRequest.ContingencyParamsCollection.Add(stopLossContingency);

                    // The limit order comes first in the list, then the stop order.
                    orderRequests.Add(limitOrderRequest);
                    orderRequests.Add(stopLossOrderRequest);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at IfDoneOrderRequestBuilder.GetOrderRequest:", ex);
                    orderRequests = null;
                }
                return orderRequests;
            }

            /// <summary>
            /// The stop leg keeps the limit order's side and amount, drops show size and range, and
            /// uses the TP/SL stop price as both price and stop price.
            /// </summary>
            private OrderRequest GetSLOrderRequest(OrderRequest LimitOrderRequest)
            {
                OrderRequest stopLossOrderRequest = LimitOrderRequest.Clone();
                stopLossOrderRequest.ClientOrderId = this.GetNewClientOrderId();
                stopLossOrderRequest.OrderType = OrderTypes.StopOrder;
                stopLossOrderRequest.MaxShowSize = 0;
                stopLossOrderRequest.PureMarketOrder = false;
                stopLossOrderRequest.MarketRange = 0;
                stopLossOrderRequest.Price = stopLossOrderRequest.StopPrice = this.basicOrderInputEntryControl.TPSLOrderConfigurationControlObj.GetStopPrice(this.basicOrderInputEntryControl.OrderSideRequested);
                stopLossOrderRequest.ExecutionStrategies.Clear();
                stopLossOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.OkToCross);
                stopLossOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.Range);

                if (null != this.basicOrderInputEntryControl.comboTriggerTypes)
                {
                    BidOffer triggerType = BidOfferDisplayNameMap.GetValueForDisplayName(this.basicOrderInputEntryControl.comboTriggerTypes.Text);
                    if (triggerType == BidOffer.Bid)
                    {
                        stopLossOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.BidTrigger);
                    }
                    else
                    {
                        stopLossOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.OfferTrigger);
                    }
                    stopLossOrderRequest.ExecutionStrategies.Add(OrderExecutionStrategies.StopTrigger);
                }
                stopLossOrderRequest.ContingencyParamsCollection = new List<ContingencyParams>();
                return stopLossOrderRequest;
            }
        }

        /// <summary>
        /// Builds fixing orders: a pure market order with no start or end time. The preferred
        /// provider is the venue of the selected fixing source, and the source is also named in the
        /// metadata.
        /// </summary>
        private class OCXFixingOrderRequestBuilder : OrderEntryRequestBuilder
        {
            private FixingRiskNetOrderInputEntryControl ocxFixingOrderInputEntryControl;

            public OrderRequest GetOrderRequest(OrderEntryView OrderEntryViewObj, FixingRiskNetOrderInputEntryControl FixingRiskNetOrderInputEntryControlObj)
            {
                OrderRequest orderRequest = null;
                try
                {
                    this.orderEntryView = OrderEntryViewObj;
                    this.ocxFixingOrderInputEntryControl = FixingRiskNetOrderInputEntryControlObj;
                    this.userOptions = AppData.OptionsObj as Options;

                    if (null == this.orderEntryView || null == this.userOptions || null == this.ocxFixingOrderInputEntryControl)
                    {
                        return null;
                    }

                    this.selectedOrderType = this.orderEntryView.GetSelectedOrderType();
                    orderRequest = this.GetOrderRequest();
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderEntryOrderRequestBuilder.GetOrderRequest:", ex);
                }
                return orderRequest;
            }

            protected override string GetDealtCcy()
            {
                return this.ocxFixingOrderInputEntryControl.orderAmountInputControl.buttonDealtCcy.Content as string;
            }

            protected override string GetEndTime()
            {
                return string.Empty;
            }

            protected override List<OrderExecutionStrategies> GetExecutionStrategies()
            {
                List<OrderExecutionStrategies> executionStrategies = new List<OrderExecutionStrategies>();
                // RiskNet is always sent, preceded by FillUsingTWAP when that radio button is
                // chosen.
                if (this.ocxFixingOrderInputEntryControl.fixingConfigControl.radioBtnFillUsingTWAP.IsChecked ?? false)
                {
                    executionStrategies.Add(OrderExecutionStrategies.FillUsingTWAP);
                }
                executionStrategies.Add(OrderExecutionStrategies.RiskNet);
                return executionStrategies;
            }

            protected override decimal GetExpiryTime()
            {
                OrderExpiryTimeParams expiryTimeParams = this.ocxFixingOrderInputEntryControl.fixingConfigControl.orderTIFControl.ExpiryTimeParams;
                decimal expiryTime = 0;
                if (expiryTimeParams.OrderExpiryType == OrderExpiryTypes.GoodTillTime)
                {
                    expiryTime = (decimal)expiryTimeParams.ExpiryTimeSpan.TotalMilliseconds;
                }
                return expiryTime;
            }

            protected override decimal GetMarketRange()
            {
                return 0;
            }

            protected override decimal GetMaxShowSize()
            {
                return 0;
            }

            protected override decimal GetMinQuantity()
            {
                return 0;
            }

            protected override decimal GetOrderAmount()
            {
                Amount amount = new Amount(this.ocxFixingOrderInputEntryControl.orderAmountInputControl.textBoxAmount.Text);
                return amount.AbsoluteDecimalAmount;
            }

            protected override OrderSides GetOrderSide()
            {
                OrderSides orderSide = OrderSidesDisplayNameMap.GetValueForDisplayName(this.ocxFixingOrderInputEntryControl.orderAmountInputControl.comboBuySell.Text);
                string dealtCcy = this.GetDealtCcy();
                CurrencyPair ccyPair = new CurrencyPair(this.orderEntryView.comboCcyPair.Text);
                if (ccyPair.VariableCurrency == dealtCcy)
                {
                    orderSide = orderSide == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;
                }
                return orderSide;
            }

            protected override OrderTypes GetOrderType()
            {
                // Fixing orders are always market orders with zero prices.
                return OrderTypes.MarketOrder;
            }

            protected override decimal GetPrice()
            {
                return 0;
            }

            protected override decimal GetStopPrice()
            {
                return 0;
            }

            protected override string GetStartTime()
            {
                return string.Empty;
            }

            protected override OrderExpiryTypes GetTimeInForce()
            {
                return OrderExpiryTypesDisplayNameMap.GetServerValueFromDisplayName(this.ocxFixingOrderInputEntryControl.fixingConfigControl.orderTIFControl.comboTimeInForce.Text);
            }

            protected override string GetTradeChannel()
            {
                return "OCX/DT/OE/FIXING";
            }

            protected override int GetTimeInRiskeNet()
            {
                return 0;
            }

            protected override List<string> GetPreferredProviders()
            {
                List<string> preferredProviders = new List<string>();
                FXIRefData refData = AppData.FXIRefDataObj as FXIRefData;
                preferredProviders.Add(refData.RiskNetRefData.FixingRiskNetDataCollection.GetRiskNetReferenceDataByFixingName(this.ocxFixingOrderInputEntryControl.fixingConfigControl.GetSelectedFixingSource()).VenueName);
                return preferredProviders;
            }

            protected override string GetFixingName()
            {
                return this.ocxFixingOrderInputEntryControl.fixingConfigControl.GetSelectedFixingSource();
            }

            protected override bool IsDirectedOrder
            {
                get { return false; }
            }

            protected override bool IsPureMarketOrder
            {
                get { return true; }
            }

            /// <summary>
            /// Example: with a fixing source named S, the metadata is
            /// COT/FixingRiskNet,FixingName/S.
            /// </summary>
            protected override string GetMetaData()
            {
                return "COT/FixingRiskNet,FixingName/" + this.ocxFixingOrderInputEntryControl.fixingConfigControl.GetSelectedFixingSource();
            }
        }

        /// <summary>
        /// Builds a loop: a first limit order, and a second order on the opposite side at the loop
        /// price. Each order names the other in its metadata.
        /// </summary>
        private class LoopOrderRequestBuilder : OrderEntryRequestBuilder
        {
            protected LoopOrderInputEntryControl loopOrderInputEntryControl;
            protected string loopOrderLinkId = string.Empty;
            protected string secondLoopOrderClientOrderId = string.Empty;

            public List<OrderRequest> GetOrderRequest(OrderEntryView OrderEntryViewObj, LoopOrderInputEntryControl LoopOrderInputEntryControlObj)
            {
                List<OrderRequest> orderRequests = new List<OrderRequest>();
                try
                {
                    this.orderEntryView = OrderEntryViewObj;
                    this.loopOrderInputEntryControl = LoopOrderInputEntryControlObj;
                    this.userOptions = AppData.OptionsObj as Options;
                    // Both identifiers are created before the first order is built, so the first
                    // order's metadata can already name the second order's client id.
                    this.loopOrderLinkId = this.GetNewClientOrderId();
                    this.secondLoopOrderClientOrderId = this.GetNewClientOrderId();

                    if (null == this.orderEntryView || null == this.userOptions || null == this.loopOrderInputEntryControl)
                    {
                        return null;
                    }

                    this.selectedOrderType = this.orderEntryView.GetSelectedOrderType();
                    OrderRequest firstLoopOrderRequest = this.GetOrderRequest();
                    orderRequests.Add(firstLoopOrderRequest);
                    // The second order is cloned from the first, so it has to be built second.
                    orderRequests.Add(this.GetOrderRequest(firstLoopOrderRequest));
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderEntryOrderRequestBuilder.GetOrderRequest:", ex);
                    orderRequests = null;
                }
                return orderRequests;
            }

            protected override string GetDealtCcy()
            {
                return this.loopOrderInputEntryControl.buttonDealtCcy.Content as string;
            }

            protected override List<OrderExecutionStrategies> GetExecutionStrategies()
            {
                List<OrderExecutionStrategies> executionStrategies = base.GetExecutionStrategies();
                executionStrategies.Add(OrderExecutionStrategies.AtRate);
                return executionStrategies;
            }

            protected override string GetEndTime()
            {
                OrderExpiryTimeParams expiryTimeParams = this.loopOrderInputEntryControl.orderTIFControl.ExpiryTimeParams;
                if (expiryTimeParams.OrderExpiryType == OrderExpiryTypes.EndAt)
                {
                    return this.GetEndAtTime(expiryTimeParams);
                }
                return string.Empty;
            }

            protected override decimal GetExpiryTime()
            {
                OrderExpiryTimeParams expiryTimeParams = this.loopOrderInputEntryControl.orderTIFControl.ExpiryTimeParams;
                decimal expiryTime = 0;
                if (expiryTimeParams.OrderExpiryType == OrderExpiryTypes.GoodTillTime)
                {
                    expiryTime = (decimal)expiryTimeParams.ExpiryTimeSpan.TotalMilliseconds;
                }
                return expiryTime;
            }

            protected override decimal GetMarketRange()
            {
                return 0;
            }

            /// <summary>
            /// Minimum quantity and show size both equal the full order amount.
            /// </summary>
            protected override decimal GetMinQuantity()
            {
                return this.GetOrderAmount();
            }

            protected override decimal GetMaxShowSize()
            {
                return this.GetOrderAmount();
            }

            protected override decimal GetOrderAmount()
            {
                // Parsed with the user's automatic unit shortcut setting, like the basic builder's
                // amount.
                Amount amount = new Amount(this.loopOrderInputEntryControl.comboAmount.EditableTextBox.Text, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.userOptions, this.GetCcyPair()));
                return amount.AbsoluteDecimalAmount;
            }

            protected override OrderSides GetOrderSide()
            {
                return this.loopOrderInputEntryControl.OrderSide;
            }

            protected override OrderTypes GetOrderType()
            {
                return OrderTypes.LimitOrder;
            }

            protected override decimal GetPrice()
            {
                return this.loopOrderInputEntryControl.priceControl.GetPrice();
            }

            protected override string GetStartTime()
            {
                OrderStartTimeParams startTimeParams = this.loopOrderInputEntryControl.orderStartTimeControl.StartTimeParams;
                return this.GetStartTime(startTimeParams);
            }

            protected override decimal GetStopPrice()
            {
                return 0;
            }

            protected override OrderExpiryTypes GetTimeInForce()
            {
                return OrderExpiryTypesDisplayNameMap.GetServerValueFromDisplayName(this.loopOrderInputEntryControl.orderTIFControl.comboTimeInForce.Text);
            }

            protected override string GetTradeChannel()
            {
                return "OCX/DT/OE/LOOP";
            }

            protected override bool IsPureMarketOrder
            {
                get { return false; }
            }

            protected override bool IsManualOrder
            {
                get { return false; }
            }

            protected override string GetMetaData()
            {
                return "COT/LOOP," + this.GetLoopOrderDetails();
            }

            /// <summary>
            /// Metadata for the first order, describing the second: NLO/&lt;link
            /// id&gt;/&lt;opposite side, upper-cased&gt;/&lt;loop price&gt;/&lt;loop
            /// amount&gt;/&lt;second client id&gt;.
            /// </summary>
            private string GetLoopOrderDetails()
            {
                // The second order is described with the side opposite to the control's side,
                // matching the flip applied to the clone further down.
                OrderSides loopOrderSide = this.loopOrderInputEntryControl.OrderSide == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;
                Amount loopAmount = new Amount(this.loopOrderInputEntryControl.comboLoopAmount.EditableTextBox.Text, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.userOptions, this.GetCcyPair()));

                System.Text.StringBuilder details = new System.Text.StringBuilder();
                details.Append("NLO/");
                details.Append(this.loopOrderLinkId);
                details.Append("/");
                details.Append(Converter.ConvertToUpper(loopOrderSide.ToString()));
                details.Append("/");
                details.Append(Converter.ConvertToString(this.loopOrderInputEntryControl.priceControlLoop.GetPrice()));
                details.Append("/");
                details.Append(Converter.ConvertToString(loopAmount.AbsoluteDecimalAmount));
                details.Append("/");
                details.Append(this.secondLoopOrderClientOrderId);
                return details.ToString();
            }

            /// <summary>
            /// Metadata for the second order, describing the first: the same link id, then the
            /// first order's side and price, the loop amount, and the first order's client id.
            /// </summary>
            private string GetLoopOrderDetails(OrderRequest OrderRequestObj)
            {
                Amount loopAmount = new Amount(this.loopOrderInputEntryControl.comboLoopAmount.EditableTextBox.Text, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(this.userOptions, this.GetCcyPair()));

                System.Text.StringBuilder details = new System.Text.StringBuilder();
                details.Append("NLO/");
                details.Append(this.loopOrderLinkId);
                details.Append("/");
                details.Append(Converter.ConvertToUpper(OrderRequestObj.BuySell.ToString()));
                details.Append("/");
                details.Append(Converter.ConvertToString(OrderRequestObj.Price));
                details.Append("/");
                details.Append(Converter.ConvertToString(loopAmount.AbsoluteDecimalAmount));
                details.Append("/");
                details.Append(OrderRequestObj.ClientOrderId);
                return details.ToString();
            }

            /// <summary>
            /// The second order keeps the first order's amount and other fields, takes the opposite
            /// side and the loop price, and has its contingencies set to null.
            /// </summary>
            private OrderRequest GetOrderRequest(OrderRequest FirstLoopOrderRequest)
            {
                OrderRequest secondLoopOrderRequest = FirstLoopOrderRequest.Clone();
                // Uses the identifier reserved earlier, so it matches the one already written into
                // the first order's metadata.
                secondLoopOrderRequest.ClientOrderId = this.secondLoopOrderClientOrderId;
                secondLoopOrderRequest.BuySell = FirstLoopOrderRequest.BuySell == OrderSides.Buy ? OrderSides.Sell : OrderSides.Buy;
                secondLoopOrderRequest.Price = this.loopOrderInputEntryControl.priceControlLoop.GetPrice();
                secondLoopOrderRequest.ContingencyParamsCollection = null;
                secondLoopOrderRequest.MetaData = "COT/LOOP," + this.GetLoopOrderDetails(FirstLoopOrderRequest);
                return secondLoopOrderRequest;
            }
        }

        #endregion Order Request Builders
    }
}
