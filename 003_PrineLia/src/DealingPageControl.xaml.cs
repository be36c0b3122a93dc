using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.Navigation;
using Telerik.Windows.Data;
using PrineLia.UI;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Common.Subscriptions;
using BrameVan.Common.Utils;
using BrameVan.Common.Data;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using PrineLia.UILib;
using Portable = BrameVan.Portable;

namespace PrineLia
{
    /// <summary>
    /// Main page of the application.
    /// </summary>
    public partial class DealingPageControl : UserControl
    {
        #region Constants

        /// <summary>
        /// The minimum width of the main window
        /// </summary>
        private const int MAIN_WINDOW_MINIMUM_WIDTH = 1500;

        /// <summary>
        /// The minimum height of the main window.
        /// </summary>
        private const int MAIN_WINDOW_MINIMUM_HEIGHT = 880;

        /// <summary>
        /// Time interval (in milli-seconds) in which the layout restoration will be animated.
        /// </summary>
        private const int LAYOUT_RESTORE_ANIMATION_DELAY = 500;

        /// <summary>
        /// Broadcast alert window minimum height
        /// </summary>
        private const double BROADCAST_ALERT_WINDOW_MIN_HEIGHT = 150;

        /// <summary>
        /// Broadcast alert window minimum width
        /// </summary>
        private const double BROADCAST_ALERT_WINDOW_MIN_WIDTH = 300;

        /// <summary>
        /// Enabled state of Trading.
        /// </summary>
        private const string TRADING_ON = "TRADING_ON";
        /// <summary>
        /// Disabled state of Trading.
        /// </summary>
        private const string TRADING_OFF = "TRADING_OFF";

        /// <summary>
        /// Unique Identifier for Dealing main tab.
        /// </summary>
        private const string DEALING_WORKSPACE_TAB_ID = "TAB_TRADING";

        /// <summary>
        /// Unique Identifier for Market Maker main tab.
        /// </summary>
        private const string MARKET_MAKER_WORKSPACE_TAB_ID = "TAB_MM";

        /// <summary>
        /// Unique Identifier for Admin main tab.
        /// </summary>
        private const string ADMIN_WORKSPACE_TAB_ID = "TAB_ADMIN";

        /// <summary>
        /// Waiting time(milliseconds) before toggling the trading state.
        /// </summary>
        private const int TRADING_STATE_TOGGLE_DELAY = 50;

        /// <summary>
        /// Width of the Settings Panel
        /// </summary>
        private const double SETTINGS_PANEL_WIDTH = 500;

        /// <summary>
        /// Additional time to wait before toggling the visibilty of Settings Panel. This is required to get the opening animation.
        /// </summary>
        private const int SETTINGS_PANEL_TOGGLE_DELAY = 300;

        /// <summary>
        /// Default Dealing Tab Name. Will be always at first position.
        /// </summary>
        private const string DEFAULT_DEALING_TAB_NAME = "Main";

        /// <summary>
        /// Identifier of New Tab.
        /// </summary>
        private const string NEW_TAB_TAG = "NEW_TAB";

        /// <summary>
        /// Default max dealing tab count
        /// </summary>
        private const int DEALING_PAGE_MAX_TAB_COUNT = 6;

        /// <summary>
        /// Upgrade timer interval in milli-seconds
        /// </summary>
        private const int UPGRADE_TIMER_INTERVAL = 60000;
       
        #endregion

        #region Public Events

        /// <summary>
        /// Raised when the initialization of the dealing page has completed.
        /// </summary>
        public event EventHandler<InitializeEventArgs> InitializationCompleted;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handler for layout loaded notifications.
        /// </summary>
        private LayoutLoadEventHandler layoutLoadEventHandler;
		/// <summary>
        /// This will refresh alert count in main window whenever there is a change in Alert count
        /// </summary>
		private EventHandler refreshAlertsCountHandler;
		
        /// <summary>
        /// Updates the status of the net alert button indicator.
        /// </summary>
        private EventHandler netAlertCountChangedHandler;

        /// <summary>
        /// Will check if there are any pending broadcast notifcations or there is any new notification received.
        /// </summary>
        private Action<object, bool> checkUnreadBroadcastNotificationsHandler;

        /// <summary>
        /// Will simulate Log out button click. This will be used when the time ot log out is configured in Organisation details.
        /// </summary>
        private EventHandler autoLogOutRaised;

        /// <summary>
        /// Manages the Open and OM order count.
        /// </summary>
        private OpenOrdersCountChangeEventHandler openOrdersCountChangEventHandler;

        /// <summary>
        /// Manages grid api session disconnections.
        /// </summary>
        private SessionDisconnectionEventHandler sessionDisconnectionEventHandler;

        /// <summary>
        /// Used to remotely trigger the OffAllOrggegation.
        /// </summary>
        private Action updateOffAllOrgButtonAction;

        /// <summary>
        /// Used to remotely trigger the OffAllOrg aggregation's enablity and count check.
        /// </summary>
        private Action<bool> updateOffAllOrgButtonEnableStateAction;

        #endregion

        #region Fields

        /// <summary>
        /// Track whether the dealing page has been initilized.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Instance of GridAPIClient.
        /// </summary>
        private GridAPIClient gridAPI;

        /// <summary>
        /// Instance of Dealing page component controller.
        /// </summary>
        private DealingViewsController dealingViewsController;

        /// <summary>
        /// Instance of OrderBookManagerController
        /// </summary>
        private OrderBookManagerController orderBookManager;

        /// <summary>
        /// Track whether the layout data query response has been received.
        /// </summary>
        private bool layoutQueryComplete;

        /// <summary>
        /// Track whether the page load (dealing) is complete.
        /// </summary>
        private bool pageLoadComplete;

        /// <summary>
        /// Track whether the layout was restored.
        /// </summary>
        private bool layoutRestored;

        /// <summary>
        /// Reference to the LayoutManger.
        /// </summary>
        private DealingPageLayoutManager dealingPageLayoutManager;

        /// <summary>
        /// Timer used to trigger periodic tasks.
        /// </summary>
        private System.Threading.Timer appTimer;

        /// <summary>
        /// Track whether the logout button was clicked.
        /// </summary>
        private bool logOutClicked;

        /// <summary>
        /// Layout resizing (redrawing) is delayed, this ref will hold the dispatcher timer to handler the delayed resizing.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer resizeTimer = new System.Windows.Threading.DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 200) };

        #region autoResetEventSaveLayout
        /// <summary>
        /// An Auto Reset Event to handle multiple calls to OnSaveSettingsClicked();
        /// in a specific time interval.
        /// </summary>
        private AutoResetEvent autoResetEventSaveLayout;
        #endregion

        private RadTabControl mainWorkspaceTab;
        private RadTabItem dealingWorkspaceTab;
        private RadTabItem marketMakerWorkspaceTab;
        private RadTabItem adminWorkspaceTab;

        private MarketMakerControl marketMakerControl;

        private FXTradingWindowContainer tradingWindowContainer;

        private TabControl dealingPageTab;
        private int dealingPageNameSuffix;
        private TabItem addNewTabItem;

        private object saveSettingsInProgressLockObj = new object();

        private List<FXTradingWindowContainer> tradingWindowContainerCollection;

        private bool supressLegalEntitySelectionChange;
        private AccountDetails accountDetails;

        private bool saveSettingsInProgress;
        private System.Timers.Timer upgradeTimer;
        private DateTime timeLastCheckedForUpgrade;

        private FXIHelpWindow fxiHelpWindow;

        /// <summary>
        /// Common list of rfsPanelLinkColorQueue
        /// </summary>
        private static Queue<SolidColorBrush> rfsPanelLinkColorQueue;
        #endregion

        #region Properties

        /// <summary>
        /// User options
        /// </summary>
        private Options userOptions;

        /// <summary>
        /// ManualRFQManager instance
        /// </summary>
        private ManualRFQManager mrfqManager;

        #endregion

        #region KeyBinding
        private KeyBinding logoutKeyBinding;
        private KeyBinding offAllKeyBinding;
        private KeyBinding clearAllKeyBinding;
        private KeyBinding toolsKeyBinding;
        #endregion

        #region Constructor and Loaded Handler
        /// <summary>
        /// Initialize a new instance of <see cref="DealingPageControl"/>
        /// </summary>
        public DealingPageControl()
        {
            InitializeComponent();
            // This handler is subscribed before Initialize can run, so both the success and
            // failure notifications raised from InitializeEx reach it.
            InitializationCompleted += OnDealingPageInitialized;
            this.Loaded += OnDealingPageControlLoaded;
        }

        /// <summary>
        /// Called when the connectivity to the Grid API is initialized.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDealingPageInitialized(object sender, InitializeEventArgs e)
        {
            // If the initialization failed, we cannot start
            if (!e.Sucessfull)
            {
                // A failed start-up leaves no usable grid client or configuration, so the whole
                // application is shut down rather than showing a half-initialised page.
                Application.Current.Shutdown();
                return;
            }
        }

        /// <summary>
        /// Executed when main window loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDealingPageControlLoaded(object sender, RoutedEventArgs e)
        {
            // Choose the layout manager based on the product code
            if (BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == BrameVan.Portable.GlobalData.ProductCodes.MD)
            {
                // The layout manager must be chosen before the size limits below are read, since
                // UpdateWindowSizeLimits reads the board and blotter minimum sizes from it.
                dealingPageLayoutManager = new MarkerMakerDealingPageLayoutManager(this);
            }
            else
            {
                dealingPageLayoutManager = new DealingPageLayoutManager(this);
            }

            // Set the compact view by default
            OnCompactViewClicked(this.buttonToggleCompactView, new RoutedEventArgs());

            // Limits are applied before the window is resized so the resize respects the current
            // layout's minimums.
            UpdateWindowSizeLimits();
            ResizeMainWindow();            
        }

        /// <summary>
        /// Update the size limits of the various elements of the dealing page based on the current layout
        /// </summary>
        private void UpdateWindowSizeLimits()
        {
            //// Update minimum window size of the root element
            this.dealingWorkspacePanel.MinWidth = AppData.CurrentLayout.DealingPageControlMinWidth;
            this.dealingWorkspacePanel.MinHeight = AppData.CurrentLayout.DealingPageControlMinHeight;

            //// Update min size of FXBoard & FXBoard Full book coluimn
            this.fxBoardRow.MinHeight = dealingPageLayoutManager.FXBoardFullBookMinSize.Height;
            this.fxBoardFullBookColumn.MinWidth = dealingPageLayoutManager.FXBoardFullBookMinSize.Width;

            //// Updaet min size fo blotter
            this.blotterRow.MinHeight = dealingPageLayoutManager.BlotterMinHeight;

            UpdateOrderEntryPanelSize();
        }

        /// <summary>
        /// Sets the appropriate maxheight to the order entry panel.
        /// </summary>
        private void UpdateOrderEntryPanelSize()
        {
            Action action = () =>
            {
                if (!AppData.CurrentLayout.OrderEntryPanelMaxHeightRestricted)
                {
                    // When the layout does not restrict the panel, any earlier cap is lifted by
                    // setting an unbounded maximum.
                    orderEntryScrollViewer.MaxHeight = double.PositiveInfinity;
                }
                else
                {
                    // The cap is the combined height of the FX board and blotter rows, less the
                    // panel's top margin and a fixed 170 reserved below it. For example, rows of
                    // 600 and 300 with a top margin of 30 give 600 + 300 - 30 - 170 = 700.
                    double maxHeight = fxBoardRow.ActualHeight + blotterRow.ActualHeight - orderEntryScrollViewer.Margin.Top - 170;
                    // The layout's default maximum acts as a floor, so small or not-yet-measured
                    // rows never shrink the panel below it. With rows of 0 and 0 the raw value is
                    // negative and the default is used instead.
                    if (maxHeight < AppData.CurrentLayout.OrderEntryPanelDefaultMaxHeight)
                    {
                        maxHeight = AppData.CurrentLayout.OrderEntryPanelDefaultMaxHeight;
                    }
                    orderEntryScrollViewer.MaxHeight = maxHeight;
                }

                // This is to trigger the row setting changes
                dealingPageLayoutManager.UpdateLayout();
            };

            // The 250 ms wait lets the grid rows finish their layout pass so ActualHeight reflects
            // the sizes just set; reading them at once can yield stale or zero heights and a wrong
            // cap.
            Task task = new Task(() =>
            {
                Thread.Sleep(250);
                // The resize work touches WPF elements, so it is marshalled back to the UI thread;
                // running it on the task's pool thread would throw a cross-thread access
                // exception.
                this.Dispatcher.BeginInvoke(action);
            });
            task.Start();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Initialize the dealing page.
        /// </summary>
        public void Initialize()
        {
            updateOffAllOrgButtonAction = new Action(UpdateOffAllOrgButton);
            updateOffAllOrgButtonEnableStateAction = new Action<bool>(UpdateOffAllOrgButtonEnableState);

            // Set the trade date;
            this.textBlockTradeDate.Text = DateTime.UtcNow.ToString("dd/MM/yyyy");
            UpdateTime();

            // The shared service singletons are assigned before anything below uses them:
            // configuration deserialisation goes through SerializationUtils, and the grid client
            // is built from loaded connection properties.
            MD5CryptoService.Instance = new BrameVan.Common.GridAPI.CommonMD5CryptoService();

            Portable.Serialization.SerializationUtils.Instance = new PrineLia.Serialization.AppSerializationUtils();

            Portable.Utils.StorageUtils.Instance = new PrineLia.Utils.AppStorageUtils();

            ConnectionPropertiesLoader.Instance = new PrineLia.GridAPI.AppConnectionPropertiesLoader();

            FormatterBase.Instance = new BrameVan.Common.Utils.FormatUtils();

            // The loggers are created only when absent, so an instance already installed elsewhere
            // is kept rather than replaced.
            if (MessageLogger.Instance == null)
            {
                MessageLogger.Instance = new PrineLia.Utils.AppMessageLogger();
            }

            if (AutomationLogger.Instance == null)
            {
                AutomationLogger.Instance = new PrineLia.Utils.AppAutiomationLogger();
            }

            // Set application title
            ApplicationInfo.ApplicatiionTitle = MessageDisplayUtils.Instance.GetDisplayText("ID_PRODUCT_TITLE");

            // Set application version
            ApplicationInfo.ApplicatiionVersion = MessageDisplayUtils.Instance.GetDisplayText("ID_APPLICATION_VERSION");

            // Set application build timestamp
            ApplicationInfo.ApplicationBuildTimeStamp = MessageDisplayUtils.Instance.GetDisplayText("ID_APPLICATION_BUILD_TIMESTAMP");

            // Set application copyright text
            ApplicationInfo.CopyrightText = MessageDisplayUtils.Instance.GetDisplayText("ID_COPYRIGHT_TEXT");

            // Set display version
            ApplicationInfo.DisplayVersion = MessageDisplayUtils.Instance.GetDisplayText("ID_APPLICATION_BRAND_VERSION");

            // Set display build timestamp
            ApplicationInfo.DisplayBuildTimeStamp = MessageDisplayUtils.Instance.GetDisplayText("ID_APPLICATION_BRAND_BUILD_TIMESTAMP");

            // Load branding configuration and initialize the storage locations
            try
            {
                // Load the branding configurations
                if (ApplicationInfo.BrandingConfig == null)
                {
                    // Branding is deserialised only once; a configuration already present is
                    // reused. If loading fails, the user is told, but start-up continues, and
                    // InitializeEx will then fail when it reads the branding values.
                    ApplicationInfo.BrandingConfig = Portable.Serialization.SerializationUtils.Instance.DeserializeXML(AppData.BrandingConfigFilePath, typeof(BrandingConfiguration)) as BrandingConfiguration;
                }
            }
            catch (Exception)
            {
                string caption = MessageDisplayUtils.Instance.GetDisplayText("ID_APP_RESOURCE_LOAD_ERR");

                FXIMessageBox.Show(caption, ApplicationInfo.ApplicatiionTitle, MessageBoxButton.OK);
            }
            finally
            {
                // Storage locations are initialised whether or not branding loaded, because the
                // steps that follow depend on them.
                AppData.InitializeStorageLocation();
            }

            // This runs after the storage locations exist, since the data folders are then updated
            // with the operator's id and slot.
            AppHelper.Initialize();
            // Update storage locations with operators id and slot
            AppHelper.UpdateStorageLocationDataFolders();

            DefaultFXIExecutionRangeHelper.Load();

            try
            {
                // Load the App configuration file
                if (ApplicationInfo.AppConfig == null)
                {
                    // A missing or unreadable application config is not fatal: the error is logged
                    // and shown, and the finally block falls back to defaults.
                    ApplicationInfo.AppConfig = Portable.Serialization.SerializationUtils.Instance.DeserializeXML(AppData.AppConfigFilePath, typeof(ApplicationConfig)) as ApplicationConfig;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.APPLICATION, "Error while reading AppConfig. Default AppConfig values are used.", ex);

                string caption = MessageDisplayUtils.Instance.GetDisplayText("ID_APP_RESOURCE_LOAD_ERR");

                FXIMessageBox.Show(caption, ApplicationInfo.ApplicatiionTitle, MessageBoxButton.OK);
            }
            finally
            {
                // This guarantees AppConfig is never null after this point, whether
                // deserialisation threw or returned something that was not an ApplicationConfig.
                if (ApplicationInfo.AppConfig == null)
                {
                    ApplicationInfo.AppConfig = new ApplicationConfig();
                }
            }

            //Load Common rfsPanelLinkColorQueue
            rfsPanelLinkColorQueue = new Queue<SolidColorBrush>();
            // Five link colours are queued in a fixed order from application resources. A missing
            // resource key enqueues a null brush rather than failing.
            rfsPanelLinkColorQueue.Enqueue(Application.Current.Resources["FXIRFSPanelLinkColor2"] as SolidColorBrush);
            rfsPanelLinkColorQueue.Enqueue(Application.Current.Resources["FXIRFSPanelLinkColor3"] as SolidColorBrush);
            rfsPanelLinkColorQueue.Enqueue(Application.Current.Resources["FXIRFSPanelLinkColor4"] as SolidColorBrush);
            rfsPanelLinkColorQueue.Enqueue(Application.Current.Resources["FXIRFSPanelLinkColor5"] as SolidColorBrush);
            rfsPanelLinkColorQueue.Enqueue(Application.Current.Resources["FXIRFSPanelLinkColor6"] as SolidColorBrush);
           
            InitializeEx();
        }

        /// <summary>
        /// Execute initialization logic.
        /// </summary>
        private void InitializeEx()
        {
            try
            {
                // Update configurations with properties
                ApplicationInfo.ApplicatiionTitle = ApplicationInfo.BrandingConfig.ApplicationName;

                // Only the codes "OCX" and "IMM" change the product code; any other value leaves
                // the existing ProductCode unchanged. "IMM" maps to MD, which is the value the
                // loaded handler checks to select the market-maker layout.
                switch (ApplicationInfo.BrandingConfig.ProductCode)
                {
                    case "OCX":
                        ApplicationInfo.ProductCode = ProductCodes.OCX;
                        break;
                    case "IMM":
                        ApplicationInfo.ProductCode = ProductCodes.MD;
                        break;
                }


                // Brand values override the display version and timestamp only when they are
                // non-empty; otherwise the resource texts set in Initialize remain.
                if ((string.IsNullOrEmpty(ApplicationInfo.BrandingConfig.BrandVersion) == false))
                {
                    ApplicationInfo.DisplayVersion = ApplicationInfo.BrandingConfig.BrandVersion;
                }

                if ((string.IsNullOrEmpty(ApplicationInfo.BrandingConfig.BrandBuildTimeStamp) == false))
                {
                    ApplicationInfo.DisplayBuildTimeStamp = ApplicationInfo.BrandingConfig.BrandBuildTimeStamp;
                }

                // Connection properties are loaded from file only when none exist yet, so an
                // instance set up earlier is kept.
                if (ConnectionProperties.Instance == null)
                {
                    ConnectionProperties.Load(AppData.ConnectionsFilePath);
                }
                else
                {
                    var mainWindow = Application.Current.MainWindow;
                }

                // If the connection properties are still null, something really wrong here
                if (ConnectionProperties.Instance == null)
                {
                    // A bare exception is thrown here so that a missing connection setup takes the
                    // same error path as any other failure in this block: show the message, report
                    // failure, and stop.
                    throw new Exception();
                }

                // API client Initialization
                GridAPIClient.Initialize(ConnectionProperties.Instance);
                gridAPI = GridAPIClient.Instance;
            }
            catch (Exception)
            {
                string caption = MessageDisplayUtils.Instance.GetDisplayText("ID_APP_RESOURCE_LOAD_ERR");
                FXIMessageBox.Show(caption, ApplicationInfo.ApplicatiionTitle, MessageBoxButton.OK);
                // The handler is null-checked because raising an event with no subscribers would
                // throw. The failure result leads to shutdown through OnDealingPageInitialized.
                if (InitializationCompleted != null)
                {
                    InitializationCompleted(this, new InitializeEventArgs() { Sucessfull = false });
                }
                // The early return skips loading options, reference data and the timer, so none of
                // them run without a grid client.
                return;
            }

            // Options and reference data load only after the grid client is initialised.
            Options.Load(true);

            tradingWindowContainerCollection = new List<FXTradingWindowContainer>();

            TimerCallback timerCallback = new TimerCallback(OnAppTimerTicked);
            // The app timer first fires after 1 s and then every 1 s. Its callback runs on a
            // thread-pool thread, not on the UI thread.
            this.appTimer = new System.Threading.Timer(timerCallback, null, 1000, 1000);

            FXIRefData.Load(true);

            // The flag is set only on the success path, just before success is reported.
            this.initialized = true;
            if (InitializationCompleted != null)
            {
                InitializationCompleted(this, new InitializeEventArgs() { Sucessfull = true });
            }
        }


        #endregion
    }
}
