using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using Telerik.Windows.Controls;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.Data;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Common.Utils;
using System.Collections.Generic;
using System.Windows.Threading;
using BrameVan.Portable;
using System.Text;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Linq;
using BrameVan;
using static BrameVan.Common.Utils.ValidationUtils;

namespace PrineLia.UI
{
	/// <summary>
	/// Interaction logic for RFSSwapTradeView.xaml
	/// </summary>
	public partial class RFSSwapTradeView : UserControl
	{
		#region Constants

		/// <summary>
		/// Number of book levels including the top of book; CreateBookDepthControls builds
		/// positions 1 to BOOK_DEPTH - 1 (1 to 4) into the full-book grid, and position 0 is shown
		/// by the main bid and offer controls and the details panel.
		/// </summary>
		private const int BOOK_DEPTH = 5;
		/// <summary>
		/// Size in device-independent pixels that the LP configuration panel grows to when shown
		/// and shrinks from when hidden; OnConfigLPClicked treats a container with both dimensions
		/// at 0 as closed.
		/// </summary>
		private const double LPCONFIG_PANEL_WIDTH = 370;
		private const double LPCONFIG_PANEL_HEIGHT = 490;
		/// <summary>
		/// Duration in milliseconds of every show and hide animation, including those of the notes
		/// panel.
		/// </summary>
		private const int LPCONFIG_PANEL_TOGGLE_DELAY = 300;
        /// <summary>
        /// Final height and width of the notes panel at the end of its show animation; the hide
        /// animation starts from these values.
        /// </summary>
        private const double ORDER_NOTES_PANEL_HEIGHT = 200;
        private const double ORDER_NOTES_PANEL_WIDTH = 300;
		#endregion

		#region Localized strings

		/// <summary>
		/// Display texts looked up once in the constructor from their resource keys.
		/// </summary>
		private readonly string VIEW_FULL_BOOK;
		private readonly string VIEW_PRICE_DETAILS;

		#endregion

        #region Event Handlers

        /// <summary>
        /// Raised by RequestForPrice with the request built from the current inputs; the state
        /// still moves to PriceRequested when nobody is subscribed.
        /// </summary>
        public event EventHandler<RFSPriceRequestEventArgs> RFSPriceRequested;
		/// <summary>
		/// Raised with this view's id when the user cancels a request the server has already
		/// acknowledged.
		/// </summary>
		public event CancelRFSPriceEventHandler CancelRFSPriceClick;
		/// <summary>
		/// Raised when any bid or offer control, top of book or depth, signals an order; the args
		/// carry the control and, when the MiFID box is ticked, its NPFT and SFT flags.
		/// </summary>
		public event EventHandler<RFSPriceControlClickEventArgs> RFSPriceAccepted;
		/// <summary>
		/// Raised after a currency pair change has been handled and at the end of RestoreLayout.
		/// </summary>
		public event EventHandler CcyPairChanged;

		#endregion

		#region Bound Variables

		/// <summary>
		/// While true, OnCcyPairChanged ignores notifications coming from the configuration view.
		/// </summary>
		private bool suspendNotifications = false;
		private Options userOptions;
		private Brush borderNormalColor;
		private Brush borderHighlightColor;
		/// <summary>
		/// Backing field of RFSViewState; assign the property instead of this field so that
		/// HandleRFSViewStateChange runs.
		/// </summary>
		private RFSViewStates rfsViewState;
		protected bool amountInvalid = false;
		private FXIComboBox amountControlValidated;
		/// <summary>
		/// Cached delegates handed to Dispatcher.BeginInvoke so price updates and timer ticks that
		/// arrive off the UI thread do their UI work on it.
		/// </summary>
		private Action<MarketDataBook> uiUpdater;
		private Action expiryTimeUpdater;
        /// <summary>
        /// Top-of-book controls created in CreatePriceControls, bid in column 0 and offer in column
        /// 1 of priceControlContainer.
        /// </summary>
        private FXRFSPriceControlBase bidPriceControl;
		private FXRFSPriceControlBase offerPriceControl;
		private Grid priceDetailsGrid;
		private Grid fullBookGrid;
		private FXBidPriceDetailsControlSwap bidPriceDetailsControl;
		private FXOfferPriceDetailsControlSwap offerPriceDetailsControl;
		/// <summary>
		/// Pairs for which trading is disabled, supplied by UpdateTradingState; null means no pair
		/// is disabled.
		/// </summary>
		private List<string> disabledCcyPairs = null;
		/// <summary>
		/// System.Threading timer created on the first CancellableRequestReceived; it fires on a
		/// pool thread, so its tick reaches the UI only through the dispatcher.
		/// </summary>
		private Timer expiryTimer;
		/// <summary>
		/// Local seconds countdown, decremented once per tick and never below 0; serverExpiryCount
		/// holds the latest nonzero expiry sent with a price, and the display shows the smaller of
		/// the two.
		/// </summary>
		private int expiryCount = 0;
		private int serverExpiryCount = 0;
		/// <summary>
		/// Per-pair maximum order size from options; an absolute amount of 0 makes
		/// ValidateMaxNotionalAmount skip the check.
		/// </summary>
		private Amount maxNotionalAmount;
		/// <summary>
		/// The last request sent; UpdateUI reads its tenors, ValidateMaxNotionalAmount its amounts
		/// and currency, and the reset to NotRequested puts its tenors or dates back into the
		/// pickers.
		/// </summary>
		private RFSPriceRequest currentRFSPriceRequest;
		/// <summary>
		/// Set when the user clicks the override button; it stops incoming prices from re-running
		/// the size check until the view returns to NotRequested.
		/// </summary>
		private bool isUserClickOverrideButton = false;
		private string overrideButtonToolTip = string.Empty;
		/// <summary>
		/// Result of the last Get Price validation, kept so the alert's close handler can focus the
		/// first offending control.
		/// </summary>
		private ValidationResult validationResult = null;
        /// <summary>
        /// Parsed amounts of the two legs, updated through SetOrderAmount whenever a combo's value
        /// is loaded or committed.
        /// </summary>
        private Amount nearAmount;
		private Amount farAmount;

		private Brush btnBackColor;
		private Brush selectedBtnBackColor;
		private RFSPriceSortType rfsPriceSortType;

		#endregion

		#region Attributes

		/// <summary>
		/// Whether the view is attached in its host; UpdateOCXLayout only collapses the details
		/// rows when attached in the compact layout.
		/// </summary>
		private bool attached = true;
		private string selectedCcyPair = string.Empty;
		/// <summary>
		/// Unique id created at login; it is the key used to filter price updates, to fetch the
		/// market data book and to cancel requests, so it must be set before
		/// SubscribeToControlEvents.
		/// </summary>
		private string viewId = string.Empty;
		/// <summary>
		/// Storyboards built once in Initialize and started with their container, whose Name is the
		/// animation target.
		/// </summary>
		private Storyboard storyBoardToShowLPConfigCtrl;
		private Storyboard storyBoardToHideLPConfigCtrl;
		private Storyboard storyBoardToShowAdditionalNotesCtrl;
		private Storyboard storyBoardToHideAdditionalNotesCtrl;
		private IRFSSwapConfiguration configView;
		/// <summary>
		/// Provider order and the subset to request prices from; both start empty, are filled at
		/// login and are exchanged with the LP configuration control when its panel opens and
		/// closes.
		/// </summary>
		private IEnumerable<string> sortedProviders = Enumerable.Empty<string>();
		private IEnumerable<string> selectedProviders = Enumerable.Empty<string>();

        #endregion

        #region Constructor

		public RFSSwapTradeView()
		{
			InitializeComponent();

			VIEW_FULL_BOOK = MessageDisplayUtils.Instance.GetDisplayText("VIEW_FULL_BOOK_TEXT_PROPER_CASE");
			VIEW_PRICE_DETAILS = MessageDisplayUtils.Instance.GetDisplayText("VIEW_PRICE_DETAILS_TEXT_PROPER_CASE");

			// Controls are built before ShowTOBDetails, which puts priceDetailsGrid into
			// viewTransition, and fullBookGrid must exist before any method iterates its children.
			CreatePriceControls();
			CreatePriceDetailsControls();
			CreateBookDepthControls();
			ShowTOBDetails();

			// Wires button, focus and animation handlers; the configuration view and user options
			// are only set up later in InitializePostLogin.
			Initialize();
		}

        #endregion 

        #region Public methods
        /// <summary>
        /// Ignored when the user lacks the full-book permission; otherwise records the attachment
        /// and recomputes the row heights.
        /// </summary>
        internal void AdjustCompactViewLayout(bool Attached)
		{
			if(!AppData.UserPermissionsObj.ShowRFSSwapFullBook)
			{
				return;
			}

			attached = Attached;
			UpdateOCXLayout(false);
		}

		/// <summary>
		/// Builds the one-way or two-way configuration view according to permissions, hooks its
		/// amount, date and mismatched-swap events, then loads options, subscribes to price
		/// updates, initialises every price control and applies the current mismatch and view
		/// state. Call it once, before RestoreLayout, ApplySettings and the other methods that read
		/// configView or userOptions.
		/// </summary>
		public void InitializePostLogin(Control OwnerWindow)
		{
			//configuration view
            if(AppData.UserPermissionsObj.EnableGPSOneWayRFS)
            {
                configView = new RFSSwapOneWayConfigurationView();
            }
            else
            {
                configView = new RFSSwapTwoWayConfigurationView();
            }
            
			configView.InitializePostLogin();
			configView.CcyPairChanged += OnCcyPairChanged;

            configView.ComboBoxNearAmount.SelectionChanged += OnOrderAmountChanged;
            configView.ComboBoxNearAmount.TextChanged += OnOrderAmountComboTextChanged;
            configView.ComboBoxNearAmount.ItemNotFoundInList += OnOrderAmountNotFoundInList;
            configView.ComboBoxNearAmount.LostFocus += OnOrderAmountComboLostFocus;

			configView.ComboBoxFarAmount.SelectionChanged += OnOrderAmountChanged;
			configView.ComboBoxFarAmount.TextChanged += OnOrderAmountComboTextChanged;
			configView.ComboBoxFarAmount.ItemNotFoundInList += OnOrderAmountNotFoundInList;
			configView.ComboBoxFarAmount.LostFocus += OnOrderAmountComboLostFocus;

			configView.NearDatePicker.DropDownClosed += OnNearDatePickerDropDownClosed;
			configView.NearDatePicker.LostKeyboardFocus += OnNearTenorDatePickerLostKeyboardFocus;
			configView.FarDatePicker.LostKeyboardFocus += OnTenorDatePickerLostKeyboardFocus;
			configView.NearDatePicker.DropDownOpened += OnDatePickerDropDownOpened;
			configView.FarDatePicker.DropDownOpened += OnDatePickerDropDownOpened;

            configView.ButtonMismatchedSwap.Checked += OnMismatchedSwapButtonCheckChanged;
			configView.ButtonMismatchedSwap.Unchecked += OnMismatchedSwapButtonCheckChanged;

            // Binds validation to each picker's Tag so errors set through UIHelpers show on the
            // picker.
            UIHelpers.SetValidationBinding(configView.NearDatePicker, FrameworkElement.TagProperty);
            UIHelpers.SetValidationBinding(configView.FarDatePicker, FrameworkElement.TagProperty);

			configurationContentControl.Content = configView;
            configView.InitializePostLogin();

			//button color state
			btnBackColor = Application.Current.Resources["FXIButtonBackColor"] as SolidColorBrush;
			selectedBtnBackColor = Application.Current.Resources["FXIButtonSelectedBackground"] as SolidColorBrush;
			HightTOBDetailsBtn();

			//configuration
			userOptions = AppData.OptionsObj as Options;
			// The view id is created here, before SubscribeToControlEvents starts listening for
			// updates that are filtered by it.
			viewId = CommonUtils.CreateUniqueViewIdentifier();
			SubscribeToControlEvents();

			// Both countdowns start at the configured expiry in seconds.
			expiryCount = serverExpiryCount = userOptions.ICCOptionsObj.RFSExpiryTime;

			//price controls
			this.bidPriceControl.Initialize();
			this.offerPriceControl.Initialize();

			// Depth controls are found by type among fullBookGrid's children; the same pattern
			// recurs wherever every book level has to be touched.
			foreach (UIElement element in this.fullBookGrid.Children)
			{
				FXBidPriceControlDepthSwap bidPriceControl = element as FXBidPriceControlDepthSwap;

				if (bidPriceControl != null)
				{
                    bidPriceControl.Initialize();
					continue;
				}

				FXOfferPriceControlDepthSwap offerPriceControl = element as FXOfferPriceControlDepthSwap;

				if (offerPriceControl != null)
				{
                    offerPriceControl.Initialize();
				}
			}

			// Called directly because the RFSViewState setter only reacts to a change; this
			// applies the UI of the initial state and the far-amount enabling.
			this.HandleMismatchSwapButtonClick();
			this.HandleRFSViewStateChange();

			//provider detailtion
			if(AppData.IsBrokerOrganization)
			{
				this.configView.ProviderGrid.Visibility = Visibility.Visible;
			}
			else
			{
				this.configView.ProviderGrid.Visibility = Visibility.Collapsed;
			}

			//client defined MifiD
			if(AppData.UserPermissionsObj.ShowMifid)
			{
				// MiFID needs more room, so the configuration row and its clone row are both set
				// to 144 pixels.
				rowConfiguration.Height = new GridLength(144);
				rowConfigurationClone.Height = new GridLength(144);
				rfsMiFIDControl.Initialize(RFSUtils.GetMifidTakerCapacityList());
				rfsMiFIDControl.Visibility = Visibility.Visible;
				configView.ConfigMiFID (rfsMiFIDControl);
			}

			spContainer.Visibility = AppData.UserPermissionsObj.ShowRFSSwapFullBook ? Visibility.Visible : Visibility.Collapsed;

			//provider configuration
			this.selectedProviders = this.userOptions.FXIOptionsObj.GetRFSEnabledProvidersList();
			this.sortedProviders = this.userOptions.FXIOptionsObj.GetRFSEnabledProvidersList();

			lpConfigControl.InitializePostLogin();

			// Without permission to configure providers the LP button and panel are hidden, so
			// requests go to the list loaded above.
			if(RFSUtils.IsProviderConfigurationAllowed() == false)
			{
				btnConfigLP.Visibility = Visibility.Collapsed;
				contentControlLPConfig.Visibility = Visibility.Collapsed;
				gridLPConfigPanel.Visibility = Visibility.Collapsed;
			}

		}
		
		/// <summary>
		/// Collapses the toggle and details rows when the grid has at least four rows, the view is
		/// attached and the layout is compact; otherwise gives the toggle row 28 pixels and the
		/// details row 0.7 star. Each row has a clone row that is kept at the same height.
		/// </summary>
		public void UpdateOCXLayout(bool AnimationRequired)
		{
			//restrict user to switch to View price details during compact mode of the OCX
			if(this.rfsSwapGrid.RowDefinitions.Count >= 4 && this.attached && AppData.CurrentLayout.OCXLayoutType == OCXLayoutTypes.CompactView)
			{
				this.rowToggleButton.Height = new GridLength(0);
				this.rowToggleButtonClone.Height = new GridLength(0);

				this.rowDetails.Height = new GridLength(0);
				this.rowDetailsClone.Height = new GridLength(0);
			}
			else
			{
				this.rowToggleButton.Height = new GridLength(28);
				this.rowToggleButtonClone.Height = new GridLength(28);

				this.rowDetails.Height = new GridLength(0.7, GridUnitType.Star);
				this.rowDetailsClone.Height = new GridLength(0.7, GridUnitType.Star);
			}
		}

		/// <summary>
		/// Re-reads every brush and style from the application resources so a theme switch takes
		/// effect; the highlighted TOB or full-book button is chosen from the grid viewTransition
		/// currently shows.
		/// </summary>
		public void ApplyTheme()
		{
			borderNormalColor = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
			borderHighlightColor = Application.Current.Resources["pgHeaderHighlightBackground"] as SolidColorBrush;

			rfsSwapBorder.BorderBrush = borderNormalColor;
			rfsSwapGrid.Background = Application.Current.Resources["pgBackground"] as SolidColorBrush;

			this.btnConfigLP.Style = Application.Current.Resources["FXIImageButton"] as Style;

			this.configView.ComboBoxNearAmount.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
			this.configView.ComboBoxNearAmount.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
			this.configView.ComboBoxNearAmount.ItemContainerStyle = Application.Current.Resources["FXComboDealtAmountItemStyle"] as Style;
			this.configView.ComboBoxNearAmount.TextBoxStyle = Application.Current.Resources["Win8ComboTextStyle"] as Style;

			this.configView.ComboBoxFarAmount.Style = Application.Current.Resources["IntelliComboStyle"] as Style;
			this.configView.ComboBoxFarAmount.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
			this.configView.ComboBoxFarAmount.ItemContainerStyle = Application.Current.Resources["FXComboDealtAmountItemStyle"] as Style;
			this.configView.ComboBoxFarAmount.TextBoxStyle = Application.Current.Resources["Win8ComboTextStyle"] as Style;

			this.configView.NearDatePicker.ApplyTheme();
			this.configView.FarDatePicker.ApplyTheme();

			this.configView.NearDatePicker.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);
			this.configView.FarDatePicker.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);

			btnGetPrice.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
			btnCancelPrice.Style = Application.Current.Resources["FXIButtonStyle"] as Style;

			labelExpiresIn.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
			textBlockExpiryTimeRemaining.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
			labelSeconds.Foreground = Application.Current.Resources["oepTextForeColor"] as Brush;
			expiryStatusProgressBar.Style = Application.Current.Resources["FXIProgressBarStyle"] as Style;
			expiryStatusProgressBar.Background = Application.Current.Resources["rfxExpiryProgressBarBackColor"] as Brush;
			expiryStatusProgressBar.Foreground = Application.Current.Resources["rfxExpiryProgressBarFillColor"] as Brush;
			btnAmountOverride.Style = Application.Current.Resources["FXIOverrideButtonStyle"] as Style;

			configView.NearDateTenorTextBlockContainer.Background = Application.Current.Resources["dtpBackColor"] as SolidColorBrush;
			configView.FarDateTenorTextBlockContainer.Background = Application.Current.Resources["dtpBackColor"] as SolidColorBrush;

			configView.NearDateTenorTextBlock.Foreground = Application.Current.Resources["rfsTenorDateForeColor"] as SolidColorBrush;
			configView.FarDateTenorTextBlock.Foreground = Application.Current.Resources["rfsTenorDateForeColor"] as SolidColorBrush;

			//button colors
			btnBackColor = Application.Current.Resources["FXIButtonBackColor"] as SolidColorBrush;
			selectedBtnBackColor = Application.Current.Resources["FXIButtonSelectedBackground"] as SolidColorBrush;
			btnFullBook.Style = Application.Current.Resources["FXIRFSSwapButtonStyle"] as Style;
			btnTOBDetails.Style = Application.Current.Resources["FXIRFSSwapButtonStyle"] as Style;
			if(viewTransition.Content == fullBookGrid)
			{
				HighlightFullBookBtn();
			}
			else
			{
				HightTOBDetailsBtn();
			}

			this.ApplyThemeForPriceControls();

			lpConfigControl.ApplyTheme();
			configView.ApplyTheme();
		}

		/// <summary>
		/// Reloads the amount lists and formats from options. The revert-to-default-size option
		/// only applies while no request is open, so an open request keeps its amounts.
		/// </summary>
		public void ApplySettings()
		{
            this.configView.ComboBoxNearAmount.IsTextSearchEnabled = !this.userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
            this.configView.ComboBoxFarAmount.IsTextSearchEnabled = !this.userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;

			bool revertToDefault = this.userOptions.RevertToDefaultSizeAfterPriceTaking();
			if ( this.RFSViewState != RFSViewStates.NotRequested )
			{
				revertToDefault = false;
			}

			LoadOrderAmountCombo(this.configView.ComboBoxNearAmount, revertToDefault);
			LoadOrderAmountCombo(this.configView.ComboBoxFarAmount, revertToDefault);

			this.configView.NearDatePicker.DateFormat = FormatterBase.Instance.GetDateFormat();
			this.configView.FarDatePicker.DateFormat = FormatterBase.Instance.GetDateFormat();

			this.UpdateMaxNotionalAmount();

			configView.ApplySettings();
		}

		/// <summary>
		/// Reformats typed amounts after a number format change; text that cannot be reformatted is
		/// replaced by the default SPOT deal size for the pair. The far amount copies the near one
		/// unless mismatched swap is on. The last-valid caches are cleared afterwards so they do
		/// not hold text in the old format.
		/// </summary>
		public void HandleNumberFormattingChange()
		{
			if(this.configView.ComboBoxNearAmount.EditableTextBox != null)
			{
				string orderAmount = this.configView.ComboBoxNearAmount.EditableTextBox.Text;

				if(FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref orderAmount, false))
				{
					if(this.configView.ComboBoxNearAmount.EditableTextBox.Text != orderAmount)
					{
						this.configView.ComboBoxNearAmount.EditableTextBox.Text = orderAmount;
					}
				}
				else
				{
					this.configView.ComboBoxNearAmount.EditableTextBox.Text = userOptions.FXIOptionsObj.GetDealSize(this.configView.SelectedCcyPair, RFSSwapTenorTypes.SPOT.ToString(), TradeSide.BuyOrSell, true);
				}
			}

			if(this.configView.ComboBoxFarAmount.EditableTextBox != null)
			{
				if(this.configView.ButtonMismatchedSwap.IsChecked == false)
				{
					this.configView.ComboBoxFarAmount.EditableTextBox.Text = this.configView.ComboBoxNearAmount.EditableTextBox.Text;
				}
				else
				{
					string orderAmount = this.configView.ComboBoxFarAmount.EditableTextBox.Text;

					if(FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref orderAmount, false))
					{
						if(this.configView.ComboBoxFarAmount.EditableTextBox.Text != orderAmount)
						{
							this.configView.ComboBoxFarAmount.EditableTextBox.Text = orderAmount;
						}
					}
					else
					{
						this.configView.ComboBoxFarAmount.EditableTextBox.Text = userOptions.FXIOptionsObj.GetDealSize(this.configView.SelectedCcyPair, RFSSwapTenorTypes.SPOT.ToString(), TradeSide.BuyOrSell, true);
					}
				}
			}

			this.configView.ComboBoxNearAmount.ClearLastValidSelectedText();
			this.configView.ComboBoxFarAmount.ClearLastValidSelectedText();
		}

		/// <summary>
		/// Snapshot for persistence: amounts are stored unformatted, tenors only when they are
		/// valid named tenors (a typed value date is dropped), notes only when "remember" is
		/// ticked, MiFID and legal entity only when the user has those permissions.
		/// </summary>
		public RFSSwapTradeViewLayout GetLayoutDetails()
		{
			RFSSwapTradeViewLayout Layout = new RFSSwapTradeViewLayout();
         
			Layout.CcyPairTenorObj = new CcyPairTenor()
			{
				CcyPairName = selectedCcyPair,
				DealtAmount = FormatterBase.Instance.GetUnFormattedAmount(this.configView.ComboBoxNearAmount.EditableTextBox.Text),
				DealtCcy = this.configView.DealtCcy,
            };

			Layout.MisMatchedSwap = this.configView.ButtonMismatchedSwap.IsChecked.Value;
			Layout.FarDealtAmount = FormatterBase.Instance.GetUnFormattedAmount(this.configView.ComboBoxFarAmount.EditableTextBox.Text);

			string nearTenor = this.configView.NearDatePicker.GetSelectedDateTenor();

			if(!string.IsNullOrEmpty(nearTenor) && RFSUtils.IsValidTenor(nearTenor))
			{
				Layout.NearTenor = nearTenor;
			}

			string farTenor = this.configView.FarDatePicker.GetSelectedDateTenor();

			if(!string.IsNullOrEmpty(farTenor) && RFSUtils.IsValidTenor(farTenor))
			{
				Layout.FarTenor = farTenor;
			}

			Layout.IsFullBookActive = (this.viewTransition.Content == this.fullBookGrid) ? true : false;

			Layout.SetSortedProviders(this.sortedProviders);
			Layout.SetSelectedProviders(this.selectedProviders);
			Layout.RFSPriceSortType = this.rfsPriceSortType;

			if(AppData.UserPermissionsObj.ShowMifid)
			{
				Layout.MifidDetails = this.rfsMiFIDControl.GetLayoutDetails();
			}

			Layout.Notes = string.Empty;

            if (this.NotesControl.checkBoxRember.IsChecked.GetValueOrDefault())
            {
                Layout.Notes = this.NotesControl.textBoxOrderNotes.Text;
            }

			Layout.RFSTradeSide = this.configView.GetTradeSide();
            
			if(AppData.UserPermissionsObj.AllowLegalEntityTrading)
			{
				Layout.LegalEntiry = this.configView.GetSelectedLegalEntity();
			}
            
			return Layout;
		}

		/// <summary>
		/// Order matters: configView restores the pair first so selectedCcyPair and the amount
		/// lists use it, amounts are reformatted and loaded, then tenors, the book view, provider
		/// lists, MiFID, notes and legal entity follow, and listeners hear of the pair last. A null
		/// layout, or one without a pair, is replaced by a default layout.
		/// </summary>
		public void RestoreLayout(RFSSwapTradeViewLayout LayoutObj)
		{
			if(LayoutObj == null || LayoutObj.CcyPairTenorObj == null)
			{
				LayoutObj = new RFSSwapTradeViewLayout();
			}

			configView.RestoreLayout(LayoutObj);

			this.selectedCcyPair = configView.SelectedCcyPair;

			string dealtAmount = string.Empty;
			string farDealtAmount = string.Empty;

			// If reformatting throws, the error is logged and the amount stays empty, so the combo
			// loader falls back to the first configured amount.
			try
			{
				if (!string.IsNullOrEmpty(LayoutObj.CcyPairTenorObj.DealtAmount))
				{
					dealtAmount = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(LayoutObj.CcyPairTenorObj.DealtAmount);
				}

				if (!string.IsNullOrEmpty(LayoutObj.FarDealtAmount))
				{
					farDealtAmount = FormatterBase.Instance.GetFormattedAmountFromCultureInvariant(LayoutObj.FarDealtAmount);
				}

			}
			catch (Exception ex)
			{
				MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RFSSwapTradeView.RestoreLayout ", ex);
			}

			LoadData(dealtAmount, farDealtAmount);

			if(RFSUtils.IsValidTenor(LayoutObj.NearTenor))
			{
				this.configView.NearDatePicker.SetSelectedDateTenor(LayoutObj.NearTenor);
			}

			if(RFSUtils.IsValidTenor(LayoutObj.FarTenor))
			{
				this.configView.FarDatePicker.SetSelectedDateTenor(LayoutObj.FarTenor);
			}

			if(AppData.UserPermissionsObj.ShowRFSSwapFullBook)
			{
				if(LayoutObj.IsFullBookActive)
				{
					this.ShowFullBook();
				}
				else
				{
					this.ShowTOBDetails();
				}
			}
			if(RFSUtils.IsProviderConfigurationAllowed())
			{
				this.sortedProviders = LayoutObj.GetSortedProviders();
				this.selectedProviders = LayoutObj.GetSelectedProviders();
			}
			
			this.rfsPriceSortType = LayoutObj.RFSPriceSortType;

			// An empty saved order falls back to all enabled providers, all of them selected, with
			// the default sort.
			if(this.sortedProviders == null || (this.sortedProviders != null && this.sortedProviders.Count() == 0))
			{
				this.sortedProviders = userOptions.FXIOptionsObj.GetRFSEnabledProvidersList();
				this.selectedProviders = this.sortedProviders;
				this.rfsPriceSortType = RFSPriceSortType.Default;
			}
			else
			{
				// Otherwise both lists are reconciled with the current providers. Entries returned
				// in Item2 are appended to the order and to the selection; e.g. sorted [A, B] with
				// Item1 [A] and Item2 [C] gives sorted [A, C], and C is added to the selected
				// list.
				if ( this.selectedProviders.Count() != 0 )
				{
					this.selectedProviders = RFSUtils.GetSyncronizedRFSSelectedProviders( this.selectedProviders );
				}
				Tuple<IEnumerable<string>, IEnumerable<string>> sortInfo = RFSUtils.GetSyncronizedRFSSortedProviders( this.sortedProviders );

				if(sortInfo.Item2.Count() != 0)
				{
					this.sortedProviders = sortInfo.Item1.Concat(sortInfo.Item2);
					this.selectedProviders = this.selectedProviders.Concat(sortInfo.Item2);
				}
				else
				{
					this.sortedProviders = sortInfo.Item1;
				}
			}

			if(AppData.UserPermissionsObj.ShowMifid)
			{
				rfsMiFIDControl.ResoreLayout(LayoutObj.MifidDetails);
			}

			if (!string.IsNullOrEmpty(LayoutObj.Notes))
            {
                this.NotesControl.textBoxOrderNotes.Text = LayoutObj.Notes.Trim();
                this.NotesControl.checkBoxRember.IsChecked = true;
            }

			if(AppData.UserPermissionsObj.AllowLegalEntityTrading)
			{
				string layoutAccount = LayoutObj.LegalEntiry;

				// An empty saved legal entity falls back to the one selected in options.
				if(string.IsNullOrEmpty(layoutAccount))
				{
					layoutAccount = this.userOptions.ICCOptionsObj.SelectedLegalEntity;
				}

				this.configView.LoadAccounts(layoutAccount);
			}

			this.NotifyCcyPairChange();
		}

		/// <summary>
		/// Returning to NotRequested clears prices and resets the controls; nothing happens when
		/// the view is already idle.
		/// </summary>
		public void ClearPrices()
		{
			if(rfsViewState != RFSViewStates.NotRequested)
			{
				this.RFSViewState = RFSViewStates.NotRequested;
			}
		}

		/// <summary>
		/// Detaches from the static price event; the event otherwise keeps a reference to this view
		/// and keeps calling it.
		/// </summary>
		public void ReleaseResources()
		{
			RFSMarketDataBookCollection.RFSPriceUpdateAvailable -= OnRFSPriceUpdateAvailable;	
		}

		/// <summary>
		/// Maps server request states onto view states: Requested enables cancelling and starts the
		/// countdown, Failure first marks the failing picker, and every other listed state returns
		/// to NotRequested. A null request, or a state not listed, changes nothing.
		/// </summary>
		public void SetRFSViewState(RFSRequest RFSRequestObj)
		{
			if(RFSRequestObj == null)
			{
				return;
			}

			switch(RFSRequestObj.RequestState)
			{
				case RFSRequestStates.Requested:
				{
					this.RFSViewState = RFSViewStates.CancellableRequestReceived;
					break;
				}

				case RFSRequestStates.Expired:
				{
					this.RFSViewState = RFSViewStates.NotRequested;
					break;
				}
				
				case RFSRequestStates.Failure:
				{
					HandleRFSRequestFailed(RFSRequestObj.ErrorCode);
					this.RFSViewState = RFSViewStates.NotRequested;
					break;
				}

				case RFSRequestStates.None:
				case RFSRequestStates.Withdrawn:
				case RFSRequestStates.Rejected:
				case RFSRequestStates.Completed:
				{
					this.RFSViewState = RFSViewStates.NotRequested;
					break;
				}
			}
		}

        /// <summary>
        /// Stores the disabled pairs and reapplies the price-control theme, which flags the
        /// top-of-book controls when the current pair is in the list.
        /// </summary>
        public void UpdateTradingState(List<string> DisabledCcyPairs)
		{
			disabledCcyPairs = DisabledCcyPairs;
			ApplyThemeForPriceControls();
		}
        /// <summary>
        /// Takes the pair and tenors from the swap points view only while no request is open and
        /// only when the pair is not blank and both tenors are valid; the pair is switched before
        /// the tenors are set so the new pair is in place first.
        /// </summary>
        public void SetTenorFromSwapPointsView(SwapPointsLinkEventArgs SwapPointsLinkRequestObj)
		{
			if(rfsViewState != RFSViewStates.NotRequested)
			{
				return;
			}

			if(string.IsNullOrWhiteSpace(SwapPointsLinkRequestObj.CcyPair) ||
				!RFSUtils.IsValidTenor(SwapPointsLinkRequestObj.NearTenor) ||
				!RFSUtils.IsValidTenor(SwapPointsLinkRequestObj.FarTenor))
			{
				return;
			}

			if(this.selectedCcyPair != SwapPointsLinkRequestObj.CcyPair)
			{
				this.configView.SetCcyPair(SwapPointsLinkRequestObj.CcyPair);
			}

			SetTenors(SwapPointsLinkRequestObj.NearTenor, SwapPointsLinkRequestObj.FarTenor);
		}

		#endregion


		#region Eventhandlers

		/// <summary>
		/// Copies the pair from the configuration view and reloads amounts, limit and theme for it,
		/// unless notifications are suspended.
		/// </summary>
		private void OnCcyPairChanged(object sender, EventArgs e)
		{
			if(!this.suspendNotifications)
			{
				selectedCcyPair = this.configView.SelectedCcyPair;
				HandleCcyPairChange();
			}
		}

		/// <summary>
		/// Rejects any provider text not in the list and asks the combo to reset its value.
		/// </summary>
		private void OnProvidersNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
		{
			e = new FXIComboBoxValidateEventArgs();
			e.Cancel = true;
			e.ResetValue = true;
		}

		/// <summary>
		/// Reacts only when an item was actually added; a selection that fails amount validation is
		/// ignored. A near-leg change is mirrored to the far leg before the combo's own amount is
		/// stored.
		/// </summary>
		private void OnOrderAmountChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems == null || e.AddedItems.Count==0)
                return;

			FXIComboBox comboObj = sender as FXIComboBox;

			string value = comboObj.Text;

			// Validate Amount
			if (string.IsNullOrEmpty(value))
				return;

			string error = string.Empty;
			if (!InputValidator.ValidateAmount(ref value, false, selectedCcyPair, out error, null))
				return;

			if(comboObj == this.configView.ComboBoxNearAmount)
			{
				HandleNearLegOrderAmountChanged();
			}

			SetOrderAmount(comboObj, value);
		}

		/// <summary>
		/// Inserts thousand separators while the user types. The handler is detached while the text
		/// is rewritten so the assignment does not re-enter it. A caret at the end moves to
		/// value.Length + 1, otherwise it keeps its index; e.g. four characters with the caret at 4
		/// that format to five characters leave the caret at 6.
		/// </summary>
		private void OnOrderAmountComboTextChanged(object sender, TextChangedEventArgs e)
		{
			FXIComboBox comboObj = sender as FXIComboBox;

			string value = comboObj.EditableTextBox.Text;

			// Validate Amount
			if (string.IsNullOrEmpty(value))
				return;

			string error = string.Empty;

			if (!InputValidator.ValidateAmount(ref value, false,selectedCcyPair, out error, null))
				return;

			if (ESPDealingUtils.ShouldAddThousandSeparator(value))
			{
				value = FormatterBase.Instance.AddThousandSeparator(value);
				if(value != comboObj.EditableTextBox.Text)
				{
					comboObj.TextChanged -= OnOrderAmountComboTextChanged;
					int index = comboObj.EditableTextBox.CaretIndex;
					index = (index == comboObj.EditableTextBox.Text.Length) ? value.Length + 1 : index;
					comboObj.EditableTextBox.Text = value;
					comboObj.EditableTextBox.CaretIndex = index;
					comboObj.TextChanged += OnOrderAmountComboTextChanged;
				}
			}
		}

		/// <summary>
		/// Commits a typed amount when the combo loses focus: valid text is normalised into Text, a
		/// near-leg change is mirrored to the far leg, and the leg's amount is stored. Empty or
		/// invalid text is left as typed.
		/// </summary>
		private void OnOrderAmountComboLostFocus(object sender, RoutedEventArgs e)
		{
			FXIComboBox comboObj = sender as FXIComboBox;
			string value = comboObj.EditableTextBox.Text;

			// Validate Amount
			if (string.IsNullOrEmpty(value))
				return;

			string error = string.Empty;

			if (!InputValidator.ValidateAmount(ref value, false,selectedCcyPair, out error, null))
				return;

			if (value != comboObj.EditableTextBox.Text)
			{
				comboObj.Text = value;
			}

			if(comboObj == this.configView.ComboBoxNearAmount)
			{
				HandleNearLegOrderAmountChanged();
			}

			SetOrderAmount(comboObj, value);
		}

		/// <summary>
		/// Called when the typed text matches no list item. An invalid amount restores the last
		/// valid selection, refocuses and selects it, and cancels the edit; a valid one returns e
		/// with Cancel unset.
		/// </summary>
		private void OnOrderAmountNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
		{
			FXIComboBox comboControl = sender as FXIComboBox;
			string value = comboControl.EditableTextBox.Text;

			e = new FXIComboBoxValidateEventArgs();

			string error = string.Empty;

			// Validate Amount
			if (!InputValidator.ValidateAmount(ref value, true, selectedCcyPair, out error, null))
			{
				if (comboControl.EditableTextBox != null)
				{
					Amount amountObj = new Amount();
					string lastValidSelection = comboControl.GetLastValidSelectedText(out amountObj);
					comboControl.EditableTextBox.Text = lastValidSelection;
					comboControl.EditableTextBox.Focus();
					comboControl.EditableTextBox.SelectAll();
				}
				e.Cancel = true;
			}
		}

		/// <summary>
		/// After an error window closes, restores the last valid amount on the remembered combo,
		/// but only when amountInvalid is set and a combo was recorded.
		/// </summary>
		private void OnValidationErrorMessageWindowClosed(object sender, WindowClosedEventArgs e)
		{
			if (!amountInvalid)
				return;

			if (this.amountControlValidated == null)
				return;

			if (this.amountControlValidated.EditableTextBox != null)
			{
				Amount amountObj = new Amount();
				string lastValidSelection = this.amountControlValidated.GetLastValidSelectedText(out amountObj);
				this.amountControlValidated.EditableTextBox.Text = lastValidSelection;
				this.amountControlValidated.EditableTextBox.Focus();
				this.amountControlValidated.EditableTextBox.SelectAll();
			}
		}

		/// <summary>
		/// Cancel is ignored in PriceRequested, before the server has acknowledged the request;
		/// otherwise listeners get the view id, and the CancelRequestSent state disables the cancel
		/// button.
		/// </summary>
		private void OnCancelPriceButtonClick(object sender, RoutedEventArgs e)
		{
			this.Focus();

			if(rfsViewState == RFSViewStates.PriceRequested)
			{
				return;
			}

			if(this.CancelRFSPriceClick != null)
			{
				this.CancelRFSPriceClick(this, viewId);
			}

			RFSViewState = RFSViewStates.CancelRequestSent;
		}

        /// <summary>
        /// Clears earlier picker errors, validates every input and either shows one alert listing
        /// all errors or sends the request.
        /// </summary>
        private void OnGetPriceButtonClick(object sender, RoutedEventArgs e)
		{
			// Focusing the view takes focus from the inputs, so their lost-focus handlers can
			// normalise the entered text before it is validated.
			this.Focus();
			ClearValidationErrors();

			validationResult = ValidateInputParameters();

            if (validationResult.Errors.Count > 0)
            {
                StringBuilder errorMessage = new StringBuilder();
				errorMessage.AppendLine(MessageDisplayUtils.Instance.GetDisplayText("ID_ERROR_SUMMARY"));

				foreach (string error in validationResult.Errors.Values)
				{
					errorMessage.AppendLine(error);
				}

				ShowValidationAlert(errorMessage.ToString(), OnValidationAlertWindowClosed);
				return;
            }

			RequestForPrice();
		}

		/// <summary>
		/// Focuses the first non-null control among the error keys, in the collection's enumeration
		/// order.
		/// </summary>
		private void OnValidationAlertWindowClosed(object sender, WindowClosedEventArgs e)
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
		/// Runs on whichever thread raises the event. It ignores updates for other views, a missing
		/// book, and anything after a quote was accepted, then posts UpdateUI to the dispatcher.
		/// </summary>
		protected virtual void OnRFSPriceUpdateAvailable(object sender, Dictionary<string, int> UpdatedViewIds)
		{
			if(!UpdatedViewIds.ContainsKey(viewId))
			{
				return;
			}

			MarketDataBook marketDataBook = DataSrcHolder.GetRFSInstance().GetMarketDataBookByViewId(viewId);

			if(marketDataBook == null)
			{
				return;
			}

            // The Accepted check comes after the book lookup but before dispatching, so no UI work
            // is queued once a quote was taken.
            if (rfsViewState == RFSViewStates.Accepted)
            {
                // After the client accepts a quote, no further updates for the same view are allowed.
				// Breaking this rule can cause issues as client starts using the variables after they are nulled
				// during release resource operation.
                return;
            }

			Dispatcher.BeginInvoke(uiUpdater, marketDataBook);
		}

        void OnRFSPriceAccepted(object sender, EventArgs e)
		{
			// The sender is the price control that signalled the order.
			RFSPriceControlClickEventArgs args = new RFSPriceControlClickEventArgs();
			args.FXPriceControlBase = sender as FXPriceControlBase;

			if(AppData.UserPermissionsObj.ShowMifid)
			{
				if(rfsMiFIDControl.CheckBoxMiFID.IsChecked.GetValueOrDefault())
				{
					args.NPFT = rfsMiFIDControl.ButtonNPFT.IsChecked;
					args.SFT = rfsMiFIDControl.ButtonSecFinance.IsChecked;
				}
			}

			if(this.RFSPriceAccepted != null)
			{
				this.RFSPriceAccepted(this, args);
			}
		}

		/// <summary>
		/// Runs on a pool thread: decrements the countdown, never below zero, then refreshes the
		/// display, which marshals itself onto the UI thread.
		/// </summary>
		private void OnExpiryTimerTick(object state)
		{
			if(this.expiryCount > 0)
			{
				this.expiryCount--;
			}
			this.UpdateExpiryTimeControls();
		}

		private void OnMismatchedSwapButtonCheckChanged(object sender, RoutedEventArgs e)
		{
			HandleMismatchSwapButtonClick();
		}

		/// <summary>
		/// Hides the size warning, re-enables all price controls, and keeps the size check from
		/// running again until the view is reset.
		/// </summary>
		private void OnAmountOverrideButtonClick(object sender, RoutedEventArgs e)
		{
			isUserClickOverrideButton = true;
			UpdateMaxAmountButtonState(false, string.Empty);
		}

		private void OnNearDatePickerDropDownClosed(object sender, RoutedEventArgs e)
		{
			HandleNearTenorShortcut();
		}

		/// <summary>
		/// Ignores focus moving between parts of the picker; on a real exit, expands a tenor
		/// shortcut into both legs before the usual validation.
		/// </summary>
		private void OnNearTenorDatePickerLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if(this.configView.NearDatePicker.IsKeyboardFocusWithin)
			{
				return;
			}

			HandleNearTenorShortcut();
			OnTenorDatePickerLostKeyboardFocus(sender, e);
		}

		/// <summary>
		/// Validates a picker's text when focus leaves it. An extracted tenor replaces the text; if
		/// neither a tenor nor a date can be extracted, or the date is before today in UTC, an
		/// alert is shown and focus returns to the picker. A valid entry clears errors on both
		/// pickers, and empty text is not checked here.
		/// </summary>
		private void OnTenorDatePickerLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			FXITenorDatePicker datePicker = sender as FXITenorDatePicker;

			if(datePicker == null)
			{
				return;
			}

			if(datePicker.IsKeyboardFocusWithin)
			{
				return;
			}

			bool isNearPicker = datePicker == this.configView.NearDatePicker;
			string dateTenor = datePicker.GetSelectedDateTenor();

			if(string.IsNullOrEmpty(dateTenor))
			{
				return;
			}
			string extractedTenor = string.Empty;
			DateTime extractedValueDate;
			RFSUtils.ExtractValueDate(dateTenor, datePicker.DateFormat, out extractedTenor, out extractedValueDate);

			if(!string.IsNullOrEmpty(extractedTenor))
			{
				if(dateTenor != extractedTenor)
				{
					datePicker.SetSelectedDateTenor(extractedTenor);
				}
			}

			string errorMessage = string.Empty;

			if(extractedTenor == string.Empty && extractedValueDate == DateTime.MinValue)
			{
				errorMessage = MessageDisplayUtils.Instance.GetDisplayText(isNearPicker ? "ID_NEAR_LEG_INVALID_TENOR_OR_VALUE_DATE" : "ID_FAR_LEG_INVALID_TENOR_OR_VALUE_DATE");
			}
			else if(extractedValueDate != DateTime.MinValue)
			{
				DateTime valueDate = extractedValueDate;
                DateTime currentDateTime = CommonUtils.GetCurrentDateTimeInUtc();
                DateTime currentDay = currentDateTime.Date;

				if(valueDate < currentDay)
				{
					errorMessage = MessageDisplayUtils.Instance.GetDisplayText(isNearPicker ? "ID_NEAR_LEG_VALUE_DATE_EARLIER_THAN_TODAY" : "ID_FAR_LEG_VALUE_DATE_EARLIER_THAN_TODAY");
				}
			}

			if(!string.IsNullOrEmpty(errorMessage))
			{
				ShowValidationAlert(errorMessage, null);
				e.Handled = true;
				datePicker.Focus();
			}
			else
			{
				ClearValidationError(this.configView.NearDatePicker);
                ClearValidationError(this.configView.FarDatePicker);
			}
		}

		/// <summary>
		/// Returns focus to the related picker when its alert closes.
		/// </summary>
		private void OnNearLegTenorValidationErrorWindowClosed(object sender, WindowClosedEventArgs e)
		{
			this.configView.NearDatePicker.Focus();
		}

		private void OnFarLegTenorValidationErrorWindowClosed(object sender, WindowClosedEventArgs e)
		{
			this.configView.FarDatePicker.Focus();
		}

		private void OnDatePickerDropDownOpened(object sender, RoutedEventArgs e)
		{
			FXITenorDatePicker datePicker = sender as FXITenorDatePicker;

			if(datePicker == null)
			{
				return;
			}

			// The earliest selectable date is refreshed to the current application time-zone time
			// each time the drop-down opens.
			datePicker.SelectableDateStart = TimeUtils.GetCurrentAppTimeZoneDateTime();
		}

		/// <summary>
		/// The border highlight follows the view's focus.
		/// </summary>
		private void OnLostFocus(object sender, RoutedEventArgs e)
		{
			rfsSwapBorder.BorderBrush = borderNormalColor;
		}

		private void OnGotFocus(object sender, RoutedEventArgs e)
		{
			rfsSwapBorder.BorderBrush = borderHighlightColor;
		}

		/// <summary>
		/// A click anywhere in the view focuses it, which switches on the border highlight.
		/// </summary>
		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if(!this.IsKeyboardFocusWithin)
			{
				this.Focus();
			}
		}

		private void OnTOBDetailsClicked(object sender, RoutedEventArgs e)
		{
			this.ShowTOBDetails();
		}

		private void OnFullBookClicked(object sender, RoutedEventArgs e)
		{
			this.ShowFullBook();
		}

		/// <summary>
		/// Toggles the LP panel: a fully collapsed container opens, a fully open one closes only if
		/// the LP control validates. A container with one dimension at zero and the other not is
		/// left alone.
		/// </summary>
		private void OnConfigLPClicked(object sender, RoutedEventArgs e)
		{
			if(this.lpConfigControlContainer.Width == 0 && this.lpConfigControlContainer.Height == 0)
			{
				this.storyBoardToShowLPConfigCtrl.Begin(this.lpConfigControlContainer);
			}
			else
			{
				if(this.lpConfigControlContainer.Width != 0 && this.lpConfigControlContainer.Height != 0)
				{
					if(this.lpConfigControl.ValidateControls())
					{
						this.storyBoardToHideLPConfigCtrl.Begin(this.lpConfigControlContainer);
					}
				}
			}
		}

		/// <summary>
		/// Same toggle for the notes panel, without any validation.
		/// </summary>
		private void OnAdditionalNotesClicked(object sender, RoutedEventArgs e)
		{
			if(this.notesControlContainer.Width == 0 && this.notesControlContainer.Height == 0)
			{
				this.storyBoardToShowAdditionalNotesCtrl.Begin(this.notesControlContainer);
			}
			else
			{
				if(this.notesControlContainer.Width != 0 && this.notesControlContainer.Height != 0)
				{
					this.storyBoardToHideAdditionalNotesCtrl.Begin(this.notesControlContainer);
				}
			}
		}

		/// <summary>
		/// Rejects account text not in the list and asks the combo to reset its value.
		/// </summary>
		private void OnAccountsNotFoundInList(object sender, out FXIComboBoxValidateEventArgs e)
		{
			e = new FXIComboBoxValidateEventArgs();
			e.ResetValue = true;
			e.Cancel = true;
		}
		#endregion 


		#region Private methods

		/// <summary>
		/// Makes the view focusable, takes the initial brushes, wires button and focus handlers,
		/// caches the dispatcher delegates and builds both pairs of storyboards.
		/// </summary>
		private void Initialize()
		{
			this.Focusable = true;

			//brush for border
			borderNormalColor = Application.Current.Resources["pgBorderBrush"] as SolidColorBrush;
			borderHighlightColor = Application.Current.Resources["pgHeaderHighlightBackground"] as SolidColorBrush;

			//button colors
			btnBackColor = Application.Current.Resources["FXIButtonBackColor"] as SolidColorBrush;
			selectedBtnBackColor = Application.Current.Resources["FXIButtonSelectedBackground"] as SolidColorBrush;

			//command button click
			this.btnGetPrice.Click += OnGetPriceButtonClick;
			this.btnCancelPrice.Click += OnCancelPriceButtonClick;
			this.btnAmountOverride.Click += OnAmountOverrideButtonClick;

			//control action
			uiUpdater = UpdateUI;
			expiryTimeUpdater = UpdateExpiryTimeControls;

			//focus notification
			this.GotFocus += OnGotFocus;
			this.LostFocus += OnLostFocus;
			this.MouseLeftButtonUp += OnMouseLeftButtonUp;

			//button click detailing
			this.btnFullBook.Click += OnFullBookClicked;
			this.btnTOBDetails.Click += OnTOBDetailsClicked;

			//lp config details and Additional Notes control
			btnConfigLP.Click += OnConfigLPClicked;
			btnNotes.Click += OnAdditionalNotesClicked;

			InitializeLPCtrlAnimation();
			InitializeAdditionalNotesCtrlAnimation();
		}

		/// <summary>
		/// Shows an error alert with only an OK button; the callback, when given, runs when the
		/// alert closes.
		/// </summary>
		private void ShowValidationAlert(string ErrorMessage, EventHandler<WindowClosedEventArgs> Callback)
        {
			FXIAlertWindow validationErrorMessageWindow = new FXIAlertWindow(ApplicationInfo.ApplicatiionTitle, ErrorMessage, AlertImages.Error);

			if (Callback != null)
			{
				validationErrorMessageWindow.Closed += Callback;
			}

			validationErrorMessageWindow.ShowValidationError(null, ValidationErrorWindowButtons.OK, ValidationErrorWindowButtons.OK);
		}

		/// <summary>
		/// Removes then re-adds each handler so repeated calls leave a single subscription; the
		/// adds sit in finally so they happen even if a removal throws.
		/// </summary>
		private void SubscribeToControlEvents()
		{
			try
			{
				//unsubscribing from event to avoid multiple subcription
				RFSMarketDataBookCollection.RFSPriceUpdateAvailable -= OnRFSPriceUpdateAvailable;
				this.bidPriceControl.OrderRequested -= this.OnRFSPriceAccepted;
				this.offerPriceControl.OrderRequested -= this.OnRFSPriceAccepted;

				foreach (UIElement element in this.fullBookGrid.Children)
				{
					FXBidPriceControlDepthSwap bidPriceControl = element as FXBidPriceControlDepthSwap;

					if (bidPriceControl != null)
					{
						bidPriceControl.OrderRequested -= this.OnRFSPriceAccepted;
						continue;
					}

					FXOfferPriceControlDepthSwap offerPriceControl = element as FXOfferPriceControlDepthSwap;

					if (offerPriceControl != null)
					{
						offerPriceControl.OrderRequested -= this.OnRFSPriceAccepted;
					}
				}
			}
			finally
			{
				//subscribing to the events
				RFSMarketDataBookCollection.RFSPriceUpdateAvailable += OnRFSPriceUpdateAvailable;
				this.bidPriceControl.OrderRequested += this.OnRFSPriceAccepted;
				this.offerPriceControl.OrderRequested += this.OnRFSPriceAccepted;

				foreach (UIElement element in this.fullBookGrid.Children)
				{
					FXBidPriceControlDepthSwap bidPriceControl = element as FXBidPriceControlDepthSwap;

					if (bidPriceControl != null)
					{
						bidPriceControl.OrderRequested += this.OnRFSPriceAccepted;
						continue;
					}

					FXOfferPriceControlDepthSwap offerPriceControl = element as FXOfferPriceControlDepthSwap;

					if (offerPriceControl != null)
					{
						offerPriceControl.OrderRequested += this.OnRFSPriceAccepted;
					}
				}
			}
		}
		
		/// <summary>
		/// Top-of-book controls use book index 0, true for the bid and false for the offer, each
		/// with its own unique id.
		/// </summary>
		private void CreatePriceControls()
		{
			this.bidPriceControl = new FXBidPriceControlSwap(CommonUtils.CreateUniqueViewIdentifier(), true, 0);
			this.bidPriceControl.Margin = new Thickness(4);
			Grid.SetRow(this.bidPriceControl, 0);
			Grid.SetColumn(this.bidPriceControl, 0);
			this.priceControlContainer.Children.Add(this.bidPriceControl);

			this.offerPriceControl = new FXOfferPriceControlSwap(CommonUtils.CreateUniqueViewIdentifier(), false, 0);
			this.offerPriceControl.Margin = new Thickness(4);
			Grid.SetRow(this.offerPriceControl, 0);
			Grid.SetColumn(this.offerPriceControl, 1);
			this.priceControlContainer.Children.Add(this.offerPriceControl);
		}

		/// <summary>
		/// Two equal star columns and one star row per depth level; positions 1 to 4 land in rows 0
		/// to 3 (row = position - 1), bid in column 0 and offer in column 1.
		/// </summary>
		private void CreateBookDepthControls()
		{
			this.fullBookGrid = new Grid();

			ColumnDefinition columnDefinition = new ColumnDefinition();
			columnDefinition.Width = new GridLength(1, GridUnitType.Star);
			this.fullBookGrid.ColumnDefinitions.Add(columnDefinition);

			columnDefinition = new ColumnDefinition();
			columnDefinition.Width = new GridLength(1, GridUnitType.Star);
			this.fullBookGrid.ColumnDefinitions.Add(columnDefinition);

			for(int depthPosition = 1; depthPosition < BOOK_DEPTH; depthPosition++)
			{
				RowDefinition rowDefinition = new RowDefinition();
				rowDefinition.Height = new GridLength(1, GridUnitType.Star);
				fullBookGrid.RowDefinitions.Add(rowDefinition);

				//bid depth control
				FXBidPriceControlDepthSwap bidPriceControl = new FXBidPriceControlDepthSwap(CommonUtils.CreateUniqueViewIdentifier(), true, depthPosition);
				bidPriceControl.Margin = new Thickness(4);
				Grid.SetRow(bidPriceControl, depthPosition - 1);
				Grid.SetColumn(bidPriceControl, 0);
				fullBookGrid.Children.Add(bidPriceControl);

				//offer depth control
				FXOfferPriceControlDepthSwap offerPriceControl = new FXOfferPriceControlDepthSwap(CommonUtils.CreateUniqueViewIdentifier(), false, depthPosition);
				offerPriceControl.Margin = new Thickness(4);
				Grid.SetRow(offerPriceControl, depthPosition - 1);
				Grid.SetColumn(offerPriceControl, 1);
				fullBookGrid.Children.Add(offerPriceControl);
			}
		}

		/// <summary>
		/// A single row with bid details in column 0 and offer details in column 1, both for book
		/// index 0.
		/// </summary>
		private void CreatePriceDetailsControls()
		{
			this.priceDetailsGrid = new Grid();

			ColumnDefinition columnDefinition = new ColumnDefinition();
			columnDefinition.Width = new GridLength(1, GridUnitType.Star);
			this.priceDetailsGrid.ColumnDefinitions.Add(columnDefinition);

			columnDefinition = new ColumnDefinition();
			columnDefinition.Width = new GridLength(1, GridUnitType.Star);
			this.priceDetailsGrid.ColumnDefinitions.Add(columnDefinition);

			this.bidPriceDetailsControl = new FXBidPriceDetailsControlSwap(CommonUtils.CreateUniqueViewIdentifier(), true, 0);
			this.bidPriceDetailsControl.Margin = new Thickness(4);
			Grid.SetRow(this.bidPriceDetailsControl, 0);
			Grid.SetColumn(this.bidPriceDetailsControl, 0);
			this.priceDetailsGrid.Children.Add(this.bidPriceDetailsControl);

			this.offerPriceDetailsControl = new FXOfferPriceDetailsControlSwap(CommonUtils.CreateUniqueViewIdentifier(), false, 0);
			this.offerPriceDetailsControl.Margin = new Thickness(4);
			Grid.SetRow(this.offerPriceDetailsControl, 0);
			Grid.SetColumn(this.offerPriceDetailsControl, 1);
			this.priceDetailsGrid.Children.Add(this.offerPriceDetailsControl);
		}
		
		/// <summary>
		/// Sends only from NotRequested; after the first call the state is PriceRequested, so a
		/// second click sends nothing. The request is kept for the price updates that follow.
		/// </summary>
		private void RequestForPrice()
		{
			if(rfsViewState == RFSViewStates.NotRequested)
			{
				if(RFSPriceRequested != null)
				{
					this.currentRFSPriceRequest = GetRFSPriceRequest();
					
					RFSPriceRequestEventArgs requestEventArgs = new RFSPriceRequestEventArgs()
                    {
                        RFSPriceRequestObj = currentRFSPriceRequest
                    };

					this.RFSPriceRequested(this, requestEventArgs);
				}

				RFSViewState = RFSViewStates.PriceRequested;
			}
		}

		/// <summary>
		/// SPOT is shown as SP; any other tenor passes unchanged.
		/// </summary>
		private string GetDisplayTenor(string DisplayTenor)
		{
			if (DisplayTenor == RFSSwapTenorTypes.SPOT.ToString())
				return RFSSwapTenorTypes.SP.ToString();

			return DisplayTenor;
		}
        
		/// <summary>
		/// Applies one book update on the UI thread: takes a nonzero server expiry, shows each
		/// resolved tenor with its value date (a SPOT request shows "SP " plus the date), fills top
		/// of book and details, then depth, then checks the size limit unless overridden.
		/// Exceptions are logged rather than thrown into the dispatcher.
		/// </summary>
		private void UpdateUI(MarketDataBook MarketDataBookObj)
		{
			try
			{
				if(MarketDataBookObj.Expiry != 0)
				{
					this.serverExpiryCount = MarketDataBookObj.Expiry;
				}

				//date tenor
				if (!string.IsNullOrEmpty(MarketDataBookObj.DisplayValueDate) && !string.IsNullOrEmpty(this.currentRFSPriceRequest.Tenor))
				{
					string displayTenor = GetDisplayTenor(this.currentRFSPriceRequest.Tenor) + " " + MarketDataBookObj.DisplayValueDate;
					this.configView.NearDatePicker.ShowSelectedDateTenor(displayTenor);
					this.configView.NearDateTenorTextBlock.Text = displayTenor;
					this.configView.NearDateTenorTextBlockContainer.Visibility = Visibility.Visible;
				}
				if(!string.IsNullOrEmpty(MarketDataBookObj.DisplayFarValueDate) && !string.IsNullOrEmpty(this.currentRFSPriceRequest.FarTenor))
				{
					string displayTenor = GetDisplayTenor(this.currentRFSPriceRequest.FarTenor) + " " + MarketDataBookObj.DisplayFarValueDate;
					this.configView.FarDatePicker.ShowSelectedDateTenor(displayTenor);
					this.configView.FarDateTenorTextBlock.Text = displayTenor;
					this.configView.FarDateTenorTextBlockContainer.Visibility = Visibility.Visible;
				}

				//tob detail
				if(MarketDataBookObj.BidRates != null)
				{
					// Book bid rates feed the offer-side controls and offer rates the bid-side
					// ones, the same pairing GetMarketData uses for depth. An empty list passes
					// null, which shows placeholders.
					this.UpdateUI(MarketDataBookObj.BidRates.Count > 0 ? MarketDataBookObj.BidRates[0] : null, this.offerPriceControl);
					this.UpdatePriceDetails(MarketDataBookObj.BidRates.Count > 0 ? MarketDataBookObj.BidRates[0] : null, this.offerPriceDetailsControl);
				}

				if(MarketDataBookObj.OfferRates != null)
				{
					this.UpdateUI(MarketDataBookObj.OfferRates.Count > 0 ? MarketDataBookObj.OfferRates[0] : null, this.bidPriceControl);
					this.UpdatePriceDetails(MarketDataBookObj.OfferRates.Count > 0 ? MarketDataBookObj.OfferRates[0] : null, this.bidPriceDetailsControl);
				}

				//Full Book
				this.UpdateRFSBookDepthUI(MarketDataBookObj);

				// Max notional amount
				if(!this.isUserClickOverrideButton)
				{
					decimal midRate = RFSUtils.GetMidRateForMaxNotionalAmountValidation(MarketDataBookObj);
					this.ValidateMaxNotionalAmount(midRate);
				}
			}
			catch(Exception ex)
			{
				MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RFSSwapTradeView.UpdateUI.", ex);
			}
		}

		/// <summary>
		/// Depth controls with no rate at their index are cleared; others are filled from the rate.
		/// </summary>
		private void UpdateRFSBookDepthUI(MarketDataBook MarkerDataBookObj)
		{
			foreach(UIElement element in this.fullBookGrid.Children)
			{
				FXRFSPriceControlBase priceControlBase = element as FXRFSPriceControlBase;

				if(priceControlBase == null)
				{
					continue;
				}
				DataSrcRate marketData = this.GetMarketData(MarkerDataBookObj, priceControlBase);

				if(marketData == null)
				{
					priceControlBase.ClearPrice();
					continue;
				}

				this.UpdateUI(marketData, priceControlBase);
			}
		}

		/// <summary>
		/// Returns the rate at the control's book index from the opposite side's list, or null when
		/// that list is missing or too short; e.g. a bid control at index 3 needs at least four
		/// offer rates.
		/// </summary>
		private DataSrcRate GetMarketData(MarketDataBook MarketDataBookObj, FXRFSPriceControlBase PriceControl)
		{
			DataSrcRate marketData = null;

			if(PriceControl.IsBidControl == false)
			{
				if(MarketDataBookObj.BidRates != null && MarketDataBookObj.BidRates.Count > PriceControl.BookIndex)
				{
					marketData = MarketDataBookObj.BidRates[PriceControl.BookIndex];
				}
			}
			else
			{
				if(MarketDataBookObj.OfferRates != null && MarketDataBookObj.OfferRates.Count > PriceControl.BookIndex)
				{
					marketData = MarketDataBookObj.OfferRates[PriceControl.BookIndex];
				}
			}

			return marketData;
		}

		/// <summary>
		/// Fills a price control, using "--" placeholders when there is no rate. The movement
		/// indicator follows the sign of PriceMovementIndicator: positive is Up, negative Down,
		/// zero NotAvailable.
		/// </summary>
		private void UpdateUI(DataSrcRate DataSrcRateObj, FXRFSPriceControlBase PriceControlObj)
		{
			if(PriceControlObj == null)
			{
				return;
			}

			string strBank = "--";
			string strPts = "--";
			string strRate = "--";
			string strRemainingPts = "--";
			string strQuoteID = string.Empty;
			PriceMovementIndicators movementIndicator = PriceMovementIndicators.NotAvailable;
			decimal fltPointsValue = 0.0M;

			if (DataSrcRateObj != null)
			{
				strBank = DataSrcRateObj.ProviderName;
				strPts = DataSrcRateObj.DisplayMidSwapPoints;
				strRemainingPts = DataSrcRateObj.DisplayScaledSwapPoints;
				strRate = DataSrcRateObj.DisplaySpotRate;

				if (DataSrcRateObj.PriceMovementIndicator > 0)
				{
					movementIndicator = PriceMovementIndicators.Up;
				}
				else if (DataSrcRateObj.PriceMovementIndicator < 0)
				{
					movementIndicator = PriceMovementIndicators.Down;
				}

				if (DataSrcRateObj.FXQuoteObj != null)
				{
					strQuoteID = DataSrcRateObj.FXQuoteObj.QuoteReferenceId;
				}

				fltPointsValue = DataSrcRateObj.SwapPoints;
			}

			// The expiry panel appears the first time a control goes from the placeholder provider
			// to a real rate.
			if ((PriceControlObj.Provider == "--") && (strRate != "--"))
			{
				this.ShowExpiryTimePanel();
			}

			PriceControlObj.Provider = strBank;
			PriceControlObj.MidSwapPoints = strPts;
			PriceControlObj.SwapPoints = strRemainingPts;
			PriceControlObj.SpotRate = strRate;
			PriceControlObj.QuoteId = strQuoteID;
			PriceControlObj.PriceMovementIndicator = movementIndicator;
			PriceControlObj.Price = fltPointsValue;
		}

		/// <summary>
		/// Details panel: the bid control shows base and term amounts as given, the offer control
		/// with base and term swapped. QuoteId is left empty and the movement indicator
		/// NotAvailable here.
		/// </summary>
		private void UpdatePriceDetails(DataSrcRate DataSrcRateObj, FXRFSPriceControlBase PriceControlObj)
		{
			if(PriceControlObj == null)
			{
				return;
			}

			string strRate = "--";
			string strNearLeg = "--";
			string strFarLeg = "--";
			string strBaseAmount = "--";
			string strTermAmount = "--";
			string farTermAmount = "--";
			string farBaseAmount = "--";

			string strQuoteID = string.Empty;
			PriceMovementIndicators movementIndicator = PriceMovementIndicators.NotAvailable;
			decimal fltPointsValue = 0.0M;

			if (DataSrcRateObj != null)
			{
				strRate = DataSrcRateObj.DisplaySpotRate;
				strNearLeg = DataSrcRateObj.DisplayNearLegForwardPoints;
				strFarLeg = DataSrcRateObj.DisplayFarLegForwardPoints;
				fltPointsValue = DataSrcRateObj.SwapPoints;
				
				if (PriceControlObj.IsBidControl)
				{
					strBaseAmount = DataSrcRateObj.DisplayBaseAmount;
					strTermAmount = DataSrcRateObj.DisplayTermAmount;
					farTermAmount = DataSrcRateObj.DisplayFarTermAmount;
					farBaseAmount = DataSrcRateObj.DisplayFarBaseAmount;
				}
				else
				{
					strBaseAmount = DataSrcRateObj.DisplayTermAmount;
					strTermAmount = DataSrcRateObj.DisplayBaseAmount;
					farTermAmount = DataSrcRateObj.DisplayFarBaseAmount;
					farBaseAmount = DataSrcRateObj.DisplayFarTermAmount;
				}
			}

			PriceControlObj.SpotRate = strRate;
			PriceControlObj.NearPoints = strNearLeg;
			PriceControlObj.FarPoints = strFarLeg; 
			PriceControlObj.QuoteId = strQuoteID;
			PriceControlObj.PriceMovementIndicator = movementIndicator;
			PriceControlObj.Price = fltPointsValue;
			PriceControlObj.BuyAmount = strBaseAmount;
			PriceControlObj.SellAmount = strTermAmount;
			PriceControlObj.FarBuyAmount = farTermAmount;
			PriceControlObj.FarSellAmount = farBaseAmount;
		}

		/// <summary>
		/// With mismatched swap off, the far amount text and farAmount follow the near amount.
		/// </summary>
		private void HandleNearLegOrderAmountChanged()
		{
			if(this.configView.ButtonMismatchedSwap.IsChecked == false)
			{
				this.configView.ComboBoxFarAmount.EditableTextBox.Text = this.configView.ComboBoxNearAmount.EditableTextBox.Text;
				this.farAmount =  this.GetAmountObj(this.configView.ComboBoxFarAmount.EditableTextBox.Text);
			}
		}

		/// <summary>
		/// The far combo is enabled only for a mismatched swap; switching it off copies the near
		/// amount into the far leg at once. IsChecked.Value needs a non-null check state.
		/// </summary>
		private void HandleMismatchSwapButtonClick()
		{
			this.configView.ComboBoxFarAmount.IsEnabled = this.configView.ButtonMismatchedSwap.IsChecked.Value;

			if(!this.configView.ComboBoxFarAmount.IsEnabled)
			{
				this.HandleNearLegOrderAmountChanged();
			}
		}

		/// <summary>
		/// Resets both amounts to the first configured amount for the new pair, then refreshes the
		/// limit, the disabled-pair theme and listeners, and clears picker errors.
		/// </summary>
		private void HandleCcyPairChange()
		{
			LoadOrderAmountCombo(this.configView.ComboBoxNearAmount, true);
			LoadOrderAmountCombo(this.configView.ComboBoxFarAmount, true);
			this.UpdateMaxNotionalAmount();

			this.ApplyThemeForPriceControls();
			this.NotifyCcyPairChange();
			this.ClearValidationErrors();
		}

		private void NotifyCcyPairChange()
		{
			if(this.CcyPairChanged != null)
			{
				this.CcyPairChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Empty text gives an amount of 0; other text is parsed, with automatic unit shortcuts
		/// applied as options and pair allow.
		/// </summary>
		private Amount GetAmountObj(string AmountText)
		{
			if(string.IsNullOrEmpty(AmountText))
			{
				return new Amount(0M);
			}

			Amount amountObj = new Amount(AmountText, ESPDealingUtils.ShouldAppendAutomaticUOMShortcut(userOptions, selectedCcyPair));
			return amountObj;
		}

		/// <summary>
		/// Stores the parsed amount in the leg whose combo is passed, compared by reference; any
		/// other combo is ignored.
		/// </summary>
		private void SetOrderAmount(FXIComboBox ComboBox, string AmountText)
		{
			Amount amountObj = this.GetAmountObj(AmountText);

			if(ComboBox == this.configView.ComboBoxNearAmount)
			{
				nearAmount = amountObj;
				return;
			}

			if(ComboBox == this.configView.ComboBoxFarAmount)
			{
				farAmount = amountObj;
			}
		}   

		/// <summary>
		/// Needs options and an applied template with an EditableTextBox, else does nothing; with
		/// no configured amounts the combo is left as is. Otherwise the list is reloaded and the
		/// current text kept unless it is empty or Reset is true, in which case the first item is
		/// used.
		/// </summary>
		private void LoadOrderAmountCombo(FXIComboBox ComboBox, bool Reset)
		{
			if(this.userOptions == null || ComboBox.EditableTextBox == null)
			{
				return;
			}

			List<string> orderAmount = userOptions.GetConfiguredOrderAmounts(configView.SelectedCcyPair);

			if(orderAmount.Count > 0)
			{
				string value = ComboBox.EditableTextBox.Text;

				OptionsHelper.LoadDropDownList(ComboBox, orderAmount);

				if (string.IsNullOrEmpty(value) || Reset == true)
				{
					value = ComboBox.Items[0].ToString();
				}

				ComboBox.EditableTextBox.Text = value;
				SetOrderAmount(ComboBox, value);
			}
		}

		/// <summary>
		/// Tenor lists and date formats are loaded before the amounts and before RestoreLayout sets
		/// the saved tenors.
		/// </summary>
		private void LoadData(string DealtAmount, string FarDealtAmount)
        {
			configView.NearDatePicker.LoadTenors(RFSUtils.GetSwapNearTenors());
			configView.NearDatePicker.DateFormat = userOptions.ICCOptionsObj.DateFormat;
			configView.FarDatePicker.LoadTenors(RFSUtils.GetSwapFarTenors());
			configView.FarDatePicker.DateFormat = userOptions.ICCOptionsObj.DateFormat;

            this.LoadOrderAmountCombo(this.configView.ComboBoxNearAmount, DealtAmount);
			this.LoadOrderAmountCombo(this.configView.ComboBoxFarAmount, FarDealtAmount);
			this.UpdateMaxNotionalAmount();

			this.configView.ComboBoxNearAmount.IsTextSearchEnabled = !this.userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
			this.configView.ComboBoxFarAmount.IsTextSearchEnabled = !this.userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
        }

		/// <summary>
		/// Rebuilds the list from the configured amounts; a valid saved amount is shown
		/// (abbreviated amounts get their decimal indicator converted), otherwise the first item is
		/// selected. Either way the value becomes the leg's amount.
		/// </summary>
		private void LoadOrderAmountCombo(FXIComboBox FXIComboBoxObj, string DealtAmount)
        {
			FXIComboBoxObj.Items.Clear();

			List<string> orderAmount = userOptions.GetConfiguredOrderAmounts(selectedCcyPair);

            foreach(string amount in orderAmount)
            {
				FXIComboBoxObj.Items.Add(amount);
            }
            
			string errorMessage = string.Empty;
			string displayValue = string.Empty;

			if (!string.IsNullOrEmpty(DealtAmount) && Amount.IsValid(ref DealtAmount, false, out errorMessage))
			{
                if (Validator.IsAbbreviatedAmout(DealtAmount))
                {
					DealtAmount = FormatterBase.Instance.ReplaceDecimalIndicator(DealtAmount);
				}

				if (FXIComboBoxObj.EditableTextBox != null)
				{
					FXIComboBoxObj.EditableTextBox.Text = DealtAmount;
				}
				
				FXIComboBoxObj.Text = DealtAmount;
				displayValue = DealtAmount;
			}
			else
			{
				FXIComboBoxObj.SelectedIndex = 0;
				displayValue = FXIComboBoxObj.Items[0].ToString();
			}

			SetOrderAmount(FXIComboBoxObj, displayValue);
		}

		/// <summary>
		/// Locks or unlocks every input while a request is open.
		/// </summary>
		private void UpdateRFSInputControlsState(bool Enable)
		{
			this.configurationContentControl.IsEnabled = Enable;
			this.btnConfigLP.IsEnabled = Enable;
			this.rfsMiFIDControl.IsEnabled = Enable;
            this.btnNotes.IsEnabled = Enable;
		}

		/// <summary>
		/// On reset, puts the last request back into the pickers, preferring a tenor over an
		/// explicit value date, and hides the resolved text blocks that UpdateUI showed.
		/// </summary>
		private void SetUserSelectedValueDate()
		{
			if(this.currentRFSPriceRequest == null)
			{
				return;
			}

			if(!string.IsNullOrEmpty(this.currentRFSPriceRequest.Tenor))
			{
				this.configView.NearDatePicker.SetSelectedDateTenor(this.currentRFSPriceRequest.Tenor);
			}
			else if(this.currentRFSPriceRequest.ValueDate != DateTime.MinValue)
			{
				this.configView.NearDatePicker.SetSelectedDateTenor(FormatterBase.Instance.GetFormattedDate(this.currentRFSPriceRequest.ValueDate));
			}

			if(!string.IsNullOrEmpty(this.currentRFSPriceRequest.FarTenor))
			{
				this.configView.FarDatePicker.SetSelectedDateTenor(this.currentRFSPriceRequest.FarTenor);
			}
			else if(this.currentRFSPriceRequest.FarValueDate != DateTime.MinValue)
			{
				this.configView.FarDatePicker.SetSelectedDateTenor(FormatterBase.Instance.GetFormattedDate(this.currentRFSPriceRequest.FarValueDate));
			}

            this.configView.NearDateTenorTextBlock.Text = string.Empty;
			this.configView.NearDateTenorTextBlockContainer.Visibility = Visibility.Collapsed;
			this.configView.FarDateTenorTextBlock.Text = string.Empty;
			this.configView.FarDateTenorTextBlockContainer.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Applies the UI of the current state; called by the setter on each change and once at
		/// login.
		/// </summary>
		private void HandleRFSViewStateChange()
		{
			switch(rfsViewState)
			{
				case RFSViewStates.NotRequested:
				{
					// NotRequested: clear prices, show Get Price, hide cancel and the countdown,
					// unlock inputs, stop the timer, reset counters and override, restore the
					// pickers and drop notes not marked to be remembered.
					this.ClearPrice();

					// Reset UI
					this.btnGetPrice.Visibility = Visibility.Visible;
					this.btnGetPrice.IsEnabled = true;
					this.btnCancelPrice.Visibility = Visibility.Collapsed;
					this.btnCancelPrice.IsEnabled = true;
					this.progressBarPanel.Visibility = Visibility.Collapsed;
					this.UpdateRFSInputControlsState(true);

					//resetting the timer
					if(this.expiryTimer != null)
					{
						// Change(-1, -1) stops the timer without disposing it, so it can restart
						// for the next request.
						this.expiryTimer.Change(-1, -1);
					}

					// Only the local count is reset; serverExpiryCount keeps its last value until
					// a book arrives with a nonzero expiry.
					this.expiryCount = userOptions.ICCOptionsObj.RFSExpiryTime;
					this.expiryStatusProgressBar.Value = this.expiryStatusProgressBar.Maximum;
					this.textBlockExpiryTimeRemaining.Text = Converter.ConvertToString(userOptions.ICCOptionsObj.RFSExpiryTime);
					this.isUserClickOverrideButton = false;
					// Hiding the override button re-enables all price controls, which also undoes
					// the disabling done in Accepted.
					UpdateMaxAmountButtonState(false, string.Empty);
					SetUserSelectedValueDate();

                    if (NotesControl.checkBoxRember.IsChecked == false)
                    {
                        this.NotesControl.textBoxOrderNotes.Text = string.Empty;
                    }

					break;
				}

				// The server acknowledged the request: the timer is created on first use and ticks
				// every second.
				case RFSViewStates.CancellableRequestReceived:
				{
					this.btnGetPrice.IsEnabled = true;

					if(this.expiryTimer == null)
					{
						this.expiryTimer = new Timer(OnExpiryTimerTick);
					}

					this.expiryTimer.Change(1000, 1000);
					break;
				}

				case RFSViewStates.CancelRequestSent:
				{
					// A cancel has been sent, so the button is disabled to avoid sending it twice.
					this.btnCancelPrice.IsEnabled = false;
					break;
				}

				case RFSViewStates.PriceRequested:
				{
					// Request sent: cancel replaces Get Price and the inputs are locked, though
					// cancelling only works once the server acknowledges.
					this.btnCancelPrice.Visibility = Visibility.Visible;
					this.btnGetPrice.Visibility = Visibility.Collapsed;
					this.textBlockExpiryTimeRemaining.Text = Converter.ConvertToString(userOptions.ICCOptionsObj.RFSExpiryTime);
					this.UpdateRFSInputControlsState(false);
					break;
				}

				case RFSViewStates.Accepted:
				{
					// After acceptance the cancel button and top-of-book controls are disabled
					// until the next reset.
					this.btnCancelPrice.IsEnabled = false;
					this.bidPriceControl.IsEnabled = false;
					this.offerPriceControl.IsEnabled = false;
					break;
				}
			}
		}

		/// <summary>
		/// Marshals itself onto the UI thread when called from the timer. Shows the lower of the
		/// local and server counts; e.g. expiry option 30, local 20, server 25 shows 20 and sets
		/// the bar to 20 / 30 * 100 = 66.7, clamped to the bar's range. A negative count hides the
		/// panel.
		/// </summary>
		private void UpdateExpiryTimeControls()
		{
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.BeginInvoke(this.expiryTimeUpdater);
				return;
			}

			int expiryCountToDisplay = this.serverExpiryCount < this.expiryCount ? this.serverExpiryCount : this.expiryCount;

			if(expiryCountToDisplay < 0)
			{
				this.progressBarPanel.Visibility = Visibility.Collapsed;
				return;
			}

			double percentCompleted = expiryCountToDisplay / (double)userOptions.ICCOptionsObj.RFSExpiryTime * 100;

			if(percentCompleted < this.expiryStatusProgressBar.Minimum)
			{
				percentCompleted = this.expiryStatusProgressBar.Minimum;
			}
			else if(percentCompleted > this.expiryStatusProgressBar.Maximum)
			{
				percentCompleted = this.expiryStatusProgressBar.Maximum;
			}

			this.textBlockExpiryTimeRemaining.Text = Converter.ConvertToString(expiryCountToDisplay);
			this.expiryStatusProgressBar.Value = percentCompleted;
		}

		private void ShowExpiryTimePanel()
		{
			if(this.progressBarPanel.Visibility != Visibility.Visible)
			{
				this.progressBarPanel.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Clears every top-of-book, details and depth control.
		/// </summary>
		private void ClearPrice()
		{
			this.offerPriceControl.ClearPrice();
			this.bidPriceControl.ClearPrice();
			this.bidPriceDetailsControl.ClearPrice();
			this.offerPriceDetailsControl.ClearPrice();

			foreach(UIElement element in this.fullBookGrid.Children)
			{
				FXBidPriceControlDepthSwap bidDepthElement = element as FXBidPriceControlDepthSwap;

				if(bidDepthElement != null)
				{
					bidDepthElement.ClearPrice();
					continue;
				}

				FXOfferPriceControlDepthSwap offerDepthElement = element as FXOfferPriceControlDepthSwap;

				if(offerDepthElement != null)
				{
					offerDepthElement.ClearPrice();
				}
			}
		}

		private void ClearValidationErrors()
		{
			ClearValidationError(this.configView.NearDatePicker);
			ClearValidationError(this.configView.FarDatePicker);
		}

		/// <summary>
		/// Starts from the configuration view's errors and adds: each leg's amount, each picker's
		/// parseability, then, only when both parse, the first failing date rule and a check that
		/// at least one provider is selected; MiFID errors only when MiFID is visible and MTF
		/// allowed.
		/// </summary>
		private ValidationResult ValidateInputParameters()
		{
			ValidationResult validationResult = this.configView.ValidateInputParameters();

			string error = string.Empty;
			string errorResource = string.Empty;

			//(1) validating the deal sizes
			string dealtAmountToValidate = this.configView.ComboBoxNearAmount.EditableTextBox.Text;
			bool valid = AmountValidator.ValidateAmount(ref dealtAmountToValidate, false, out errorResource);
			if(valid == false && !string.IsNullOrEmpty(errorResource))
			{
				error = MessageDisplayUtils.Instance.GetDisplayText(errorResource);
				validationResult.Errors.Add(this.configView.ComboBoxNearAmount, error);
			}

			string farDealtAmountToValidate = this.configView.ComboBoxFarAmount.EditableTextBox.Text;
			valid = AmountValidator.ValidateAmount(ref farDealtAmountToValidate, false, out errorResource);
			if(valid == false && !string.IsNullOrEmpty(errorResource))
			{
				error = MessageDisplayUtils.Instance.GetDisplayText(errorResource);
				validationResult.Errors.Add(this.configView.ComboBoxFarAmount, error);
			}

			//(2) validating the tenors
			string nearTenor = this.configView.NearDatePicker.GetSelectedDateTenor();

			string extractedNearTenor;
			DateTime extractedNearValueDate;

			RFSUtils.ExtractValueDate(nearTenor, this.configView.NearDatePicker.DateFormat, out extractedNearTenor, out extractedNearValueDate);

			// A leg parses when either a tenor or a date could be extracted from its text.
			bool nearPeriodValid = extractedNearTenor == string.Empty && extractedNearValueDate == DateTime.MinValue ? false : true;
			if(!nearPeriodValid)
			{
				validationResult.Errors.Add(this.configView.NearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_NEAR_LEG_INVALID_TENOR_OR_VALUE_DATE"));
			}

			string farTenor = this.configView.FarDatePicker.GetSelectedDateTenor();
			string extractedFarTenor;
			DateTime extractedFarValueDate;

			RFSUtils.ExtractValueDate(farTenor, this.configView.FarDatePicker.DateFormat, out extractedFarTenor, out extractedFarValueDate);

			bool farPeriodValid = extractedFarTenor == string.Empty && extractedFarValueDate == DateTime.MinValue ? false : true;
			if(!farPeriodValid)
			{
				validationResult.Errors.Add(this.configView.FarDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_FAR_LEG_INVALID_TENOR_OR_VALUE_DATE"));
			}

			//(3) comparing the tenors (only when they are valid) for chronological order and non-overlapping condition
			if(nearPeriodValid && farPeriodValid)
			{
				DateTime currentDate = CommonUtils.GetCurrentDateTimeInUtc().Date;

				// This chain stops at the first failing rule: identical text, near date in the
				// past, far date in the past, far date not after near, then named tenors compared
				// by count.
				if(nearTenor == farTenor)
				{
					validationResult.Errors.Add(this.configView.NearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_NEAR_LEG_NEAR_TENOR_SAME_AS_FAR_TENOR"));
				}
				else if(extractedNearValueDate != DateTime.MinValue && extractedNearValueDate < currentDate)
				{
					validationResult.Errors.Add(this.configView.NearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_NEAR_LEG_VALUE_DATE_EARLIER_THAN_TODAY"));
				}
				else if(extractedFarValueDate != DateTime.MinValue && extractedFarValueDate < currentDate)
				{
					validationResult.Errors.Add(this.configView.NearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_FAR_LEG_VALUE_DATE_EARLIER_THAN_TODAY"));
				}
				else if(extractedNearValueDate != DateTime.MinValue && extractedFarValueDate != DateTime.MinValue && extractedFarValueDate <= extractedNearValueDate)
				{
					validationResult.Errors.Add(this.configView.NearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_FAR_VALUE_DATE_EARLIER_THAN_NEAR_VALUE_DATE"));
				}
				else if(!string.IsNullOrEmpty(extractedNearTenor) && !string.IsNullOrEmpty(extractedFarTenor))
				{
					// Validate the whole number of the named tenor.
					string extractedLeftHandSideNearTenor;
					int? extractedRightHandSideNearTenor;

					string extractedLeftHandSideFarTenor;
					int? extractedRightHandSideFarTenor;

					RFSUtils.ExtractTenorComponents(extractedNearTenor, out extractedLeftHandSideNearTenor, out extractedRightHandSideNearTenor);
					RFSUtils.ExtractTenorComponents(extractedFarTenor, out extractedLeftHandSideFarTenor, out extractedRightHandSideFarTenor);

					// Counts are compared only when both tenors split into the same text part with
					// numbers; e.g. counts 3 and 2 with equal text parts report the near leg as
					// later than the far one.
					if(!string.IsNullOrEmpty(extractedLeftHandSideNearTenor) && !string.IsNullOrEmpty(extractedLeftHandSideFarTenor) 
						&& (extractedRightHandSideNearTenor.HasValue && extractedRightHandSideFarTenor.HasValue) 
						&& extractedLeftHandSideNearTenor == extractedLeftHandSideFarTenor)
					{
						int? nearTenorValue = extractedRightHandSideNearTenor;
						int? farTenorValue = extractedRightHandSideFarTenor;
                        if (nearTenorValue > farTenorValue && nearTenorValue.HasValue && farTenorValue.HasValue)
						{
							validationResult.Errors.Add(this.configView.NearDatePicker, MessageDisplayUtils.Instance.GetDisplayText("ID_FAR_VALUE_DATE_EARLIER_THAN_NEAR_VALUE_DATE"));
						}
					}
				}

				// The provider check only runs when both dates parse.
				if(this.selectedProviders.Count() == 0)
				{
					validationResult.Errors.Add(this.btnConfigLP, MessageDisplayUtils.Instance.GetDisplayText("ID_RFS_SWAP_LP_CONFIG_PROVIDE_ERROR"));
				}
			}

			//(4) client defined MiFiD validation when the configuration is active
			if(AppData.UserPermissionsObj.ShowMifid && AppData.UserPermissionsObj.AllowMTF && rfsMiFIDControl.Visibility == Visibility.Visible)
			{
				Dictionary<Control, string> mifidValidationErrors = rfsMiFIDControl.ValidateInputParameters();

				foreach(KeyValuePair<Control, string> controlError in mifidValidationErrors)
				{
					validationResult.Errors.Add(controlError.Key, controlError.Value);
				}
			}

			return validationResult;
		}
	
		/// <summary>
		/// Builds the request from the inputs: absolute amounts, the expiry option, full book, SWAP
		/// type, a tenor or parsed date per leg, view id, selected providers and sort type. MiFID
		/// choices of "None" are left unset, and non-empty notes are trimmed into the settlement
		/// instructions.
		/// </summary>
		private RFSPriceRequest GetRFSPriceRequest()
		{
			Amount orderAmount = new Amount(this.configView.ComboBoxNearAmount.EditableTextBox.Text, false);
			Amount farOrderAmount = new Amount(this.configView.ComboBoxFarAmount.Text, false);

			RFSPriceRequest rfsPriceRequestObj = new RFSPriceRequest();

			rfsPriceRequestObj.CcyPair = selectedCcyPair;
			rfsPriceRequestObj.FarDealtAmount = farOrderAmount.AbsoluteDecimalAmount;
			rfsPriceRequestObj.DealtAmount = orderAmount.AbsoluteDecimalAmount;
			rfsPriceRequestObj.DealtCcy = this.configView.DealtCcy;
			rfsPriceRequestObj.Expiry = this.userOptions.ICCOptionsObj.RFSExpiryTime;
			rfsPriceRequestObj.FullBookRequired = true;

			rfsPriceRequestObj.Organization = UserInfo.OrganizationName;
			rfsPriceRequestObj.PriceType = TradeTypes.SWAP;

			rfsPriceRequestObj.TradeSide = this.configView.GetTradeSide();

			string nearTenor = this.configView.NearDatePicker.GetSelectedDateTenor();

			if(RFSUtils.IsValidTenor(nearTenor))
			{
				rfsPriceRequestObj.Tenor = nearTenor;
			}
			else
			{
                rfsPriceRequestObj.ValueDate = Converter.ConvertToDateTime(nearTenor, this.configView.NearDatePicker.DateFormat);
			}

			string farTenor = this.configView.FarDatePicker.GetSelectedDateTenor();

			if(RFSUtils.IsValidTenor(farTenor))
			{
				// A named far tenor is trimmed and upper-cased; a near tenor is sent as entered.
				rfsPriceRequestObj.FarTenor = Converter.ConvertToUpper(farTenor.Trim());
			}
			else
			{
                rfsPriceRequestObj.FarValueDate = Converter.ConvertToDateTime(farTenor, this.configView.FarDatePicker.DateFormat);
			}

			rfsPriceRequestObj.Channel = "OCX/DT/RFS/SWAP";
			rfsPriceRequestObj.ViewId = viewId;

			if(AppData.UserPermissionsObj.AllowLegalEntityTrading)
			{
				rfsPriceRequestObj.Account = this.configView.GetSelectedLegalEntity();
			}

            rfsPriceRequestObj.Providers.AddRange(this.selectedProviders);
			// Default sort asks for 5 levels, any other sort one level per selected provider; e.g.
			// three providers with another sort give depth 3.
			rfsPriceRequestObj.BookDepth = (this.rfsPriceSortType == RFSPriceSortType.Default) ? 5 : rfsPriceRequestObj.Providers.Count;
			rfsPriceRequestObj.SortType = this.rfsPriceSortType;

			if(AppData.UserPermissionsObj.ShowMifid)
			{
				if(this.rfsMiFIDControl.CheckBoxMiFID.IsChecked.GetValueOrDefault())
				{
					if(AppData.UserPermissionsObj.AllowMTF)
					{
						rfsPriceRequestObj.MTF = this.rfsMiFIDControl.CheckBoxMTF.IsChecked;
					}
					var inv = this.rfsMiFIDControl.ComboBoxInvDecisionMaker.SelectedItem as RadComboBoxItemEx;
					string investmentDecisionMaker = inv.Tag;
					if(investmentDecisionMaker != "None")
					{
						rfsPriceRequestObj.InvestmentDecisionMaker = investmentDecisionMaker;
					}

					string tradingCapacity = this.rfsMiFIDControl.ComboBoxTradingCapacity.SelectedItem.ToString();
					if(tradingCapacity != "None")
					{
						rfsPriceRequestObj.TradingCapacity = tradingCapacity;
					}
				}
			}

            string settlementInstructions = this.NotesControl.textBoxOrderNotes.Text;

			if(!string.IsNullOrEmpty(settlementInstructions))
			{
				rfsPriceRequestObj.SettlementInstructions = settlementInstructions.Trim();
			}

			return rfsPriceRequestObj;
		}
		
		/// <summary>
		/// Top-of-book controls are flagged trading-disabled while the size warning is visible or
		/// the pair is in the disabled list; the theme is then reapplied to every price control.
		/// </summary>
		private void ApplyThemeForPriceControls()
		{
			bool isTradingDisabled = false;

			if (this.btnAmountOverride.Visibility == Visibility.Visible)
			{
				isTradingDisabled = true;
			}
			else
			{
				string ccyPairToCheck = this.selectedCcyPair;
				if (disabledCcyPairs != null && disabledCcyPairs.Contains(ccyPairToCheck))
				{
					isTradingDisabled = true;
				}
			}

			this.bidPriceControl.TradingDisabled = isTradingDisabled;
			this.offerPriceControl.TradingDisabled = isTradingDisabled;

			this.bidPriceControl.ApplyTheme();
			this.offerPriceControl.ApplyTheme();
			this.bidPriceDetailsControl.ApplyTheme();
			this.offerPriceDetailsControl.ApplyTheme();

			foreach(UIElement element in this.fullBookGrid.Children)
			{
				FXBidPriceControlDepthSwap bidPriceControl = element as FXBidPriceControlDepthSwap;

				if(bidPriceControl != null)
				{
					bidPriceControl.ApplyTheme();
					continue;
				}

				FXOfferPriceControlDepthSwap offerPriceControl = element as FXOfferPriceControlDepthSwap;

				if(offerPriceControl != null)
				{
					offerPriceControl.ApplyTheme();
				}
			}
		}

		/// <summary>
		/// Needs a pair and options; an empty configured maximum gives a default Amount. The
		/// warning tooltip text is built from the abbreviated maximum.
		/// </summary>
		private void UpdateMaxNotionalAmount()
		{
			if(string.IsNullOrEmpty(this.selectedCcyPair))
			{
				return;
			}

			if(this.userOptions == null)
			{
				return;
			}

			string maxOrderSize = this.userOptions.FXIOptionsObj.GetMaxOrderSize(this.selectedCcyPair);

			if(string.IsNullOrEmpty(maxOrderSize))
			{
				this.maxNotionalAmount = new Amount();
			}
			else
			{
				this.maxNotionalAmount = new Amount(maxOrderSize);
			}

			this.overrideButtonToolTip = MessageDisplayUtils.Instance.GetDisplayText("ID_PRICE_GRID_DEALING_SIZE_OVER_LIMIT_MESSAGE", this.maxNotionalAmount.AbbreviatedAmount);
		}

		/// <summary>
		/// Compares the larger of the near and far dealt amounts with the maximum, dividing by the
		/// mid rate when dealt in the variable currency; e.g. near 2,000,000 and far 3,000,000 in
		/// that currency at mid 1.5 give 2,000,000 against a maximum of 2,500,000, so the warning
		/// stays hidden. Skips when there is no rate, request or limit, or after an override.
		/// </summary>
		private void ValidateMaxNotionalAmount(decimal MidRate)
		{
			// Update the UI and exit when there are no rates available.
			if(MidRate == 0)
			{
				this.UpdateMaxAmountButtonState(false, string.Empty);
				return;
			}

			if(currentRFSPriceRequest == null
				|| maxNotionalAmount.AbsoluteDecimalAmount == 0
                || MidRate == 0
				|| this.isUserClickOverrideButton)
			{
				if(this.btnAmountOverride.Visibility == Visibility.Visible)
				{
					this.UpdateMaxAmountButtonState(false, string.Empty);
				}

				return;
			}
			CurrencyPair ccyPair = new CurrencyPair(currentRFSPriceRequest.CcyPair);
            decimal selectedAmount = Math.Max(currentRFSPriceRequest.DealtAmount, currentRFSPriceRequest.FarDealtAmount);
			if(ccyPair.VariableCurrency == currentRFSPriceRequest.DealtCcy)
			{
				selectedAmount = selectedAmount / MidRate;
			}

			if(selectedAmount > maxNotionalAmount.AbsoluteDecimalAmount)
			{
				this.UpdateMaxAmountButtonState(true, this.overrideButtonToolTip);
			}
			else
			{
				this.UpdateMaxAmountButtonState(false, string.Empty);
			}
		}

		/// <summary>
		/// Showing the warning disables every price control so no quote can be taken; hiding it
		/// re-enables them all.
		/// </summary>
		private void UpdateMaxAmountButtonState(bool IsVisible, string ToolTip)
		{
            if (IsVisible)
            {
                this.btnAmountOverride.Visibility = Visibility.Visible;
                this.toolTipButtonAmountOverride.Content = ToolTip;
                this.bidPriceControl.IsEnabled = false;
                this.offerPriceControl.IsEnabled = false;

                foreach (UIElement element in this.fullBookGrid.Children)
                {
                    FXBidPriceControlDepthSwap bidDepthElement = element as FXBidPriceControlDepthSwap;

                    if (bidDepthElement != null)
                    {
                        bidDepthElement.IsEnabled = false;
                        continue;
                    }

                    FXOfferPriceControlDepthSwap offerDepthElement = element as FXOfferPriceControlDepthSwap;

                    if (offerDepthElement != null)
                    {
                        offerDepthElement.IsEnabled = false;
                    }
                }
            }
            else if (!IsVisible)
            {
                this.btnAmountOverride.Visibility = Visibility.Collapsed;
                this.toolTipButtonAmountOverride.Content = string.Empty;
                this.bidPriceControl.IsEnabled = true;
                this.offerPriceControl.IsEnabled = true;

                foreach (UIElement element in this.fullBookGrid.Children)
                {
                    FXBidPriceControlDepthSwap bidDepthElement = element as FXBidPriceControlDepthSwap;

                    if (bidDepthElement != null)
                    {
                        bidDepthElement.IsEnabled = true;
                        continue;
                    }

                    FXOfferPriceControlDepthSwap offerDepthElement = element as FXOfferPriceControlDepthSwap;

                    if (offerDepthElement != null)
                    {
                        offerDepthElement.IsEnabled = true;
                    }
                }
            }
		}

		/// <summary>
		/// If the near text is a tenor shortcut, both pickers are set from its expansion; any other
		/// text is left for normal validation.
		/// </summary>
		private void HandleNearTenorShortcut()
		{
			string nearTenor = this.configView.NearDatePicker.GetSelectedDateTenor();

			if(string.IsNullOrEmpty(nearTenor))
			{
				return;
			}

			if(RFSUtils.IsValidTenorShortcut(nearTenor))
			{
                string nearTenorToSet = string.Empty;
				string farTenorToSet = string.Empty;
                RFSUtils.GetNearAndFarTenorForTenorShortCut(nearTenor, out nearTenorToSet, out farTenorToSet);
				SetTenors(nearTenorToSet, farTenorToSet);
			}
		}

		/// <summary>
		/// Maps the error code to a message and marks the near or far picker; other error types,
		/// and an empty message, mark nothing.
		/// </summary>
		private void HandleRFSRequestFailed(string ErrorCode)
		{
			RFSErrorDetails errorDetails = RFSUtils.GetErrorMessage(ErrorCode);

			if(string.IsNullOrEmpty(errorDetails.ErrorMessage))
			{
				return;
			}

			if(errorDetails.ErrorType == RFSErrorTypes.NearLegTenor)
			{
				UIHelpers.SetValidationError(errorDetails.ErrorMessage, this.configView.NearDatePicker);
			}
			else if(errorDetails.ErrorType == RFSErrorTypes.FarLegTenor)
			{
				UIHelpers.SetValidationError(errorDetails.ErrorMessage, this.configView.FarDatePicker);
			}
		}

		private void ClearValidationError(Control ControlObj)
		{
			UIHelpers.ClearValidationError(ControlObj);
		}

		/// <summary>
		/// Sets both tenors, then clears both pickers' errors.
		/// </summary>
		private void SetTenors(string NearTenor, string FarTenor)
		{
			this.configView.NearDatePicker.SetSelectedDateTenor(NearTenor);
			this.configView.FarDatePicker.SetSelectedDateTenor(FarTenor);

			ClearValidationError(this.configView.NearDatePicker);
			ClearValidationError(this.configView.FarDatePicker);
		}
		/// <summary>
		/// Full book slides in right to left, the details panel left to right.
		/// </summary>
		private void ShowFullBook()
		{
			this.slideAndZoomTransition.SlideDirection = System.Windows.FlowDirection.RightToLeft;
			this.HighlightFullBookBtn();
			this.viewTransition.Content = this.fullBookGrid;
		}

		private void ShowTOBDetails()
		{
			this.HightTOBDetailsBtn();
			this.slideAndZoomTransition.SlideDirection = System.Windows.FlowDirection.LeftToRight;
			this.viewTransition.Content = this.priceDetailsGrid;
		}
		
		/// <summary>
		/// While a side panel is open, disables the trading area and stretches each lock pane to
		/// half the view's width to cover it; EnableTrading shrinks them to zero and re-anchors
		/// them left and right.
		/// </summary>
		private void DisableTrading()
		{
			this.viewContainer.IsEnabled = false;
			this.leftLockPane.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.rightLockPane.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.leftLockPane.Width = this.rightLockPane.Width = this.ActualWidth / 2;
		}

		private void EnableTrading()
		{
			this.viewContainer.IsEnabled = true;
			this.leftLockPane.Width = this.rightLockPane.Width = 0;
			this.leftLockPane.HorizontalAlignment = HorizontalAlignment.Left;
			this.rightLockPane.HorizontalAlignment = HorizontalAlignment.Right;
		}

		private void HighlightFullBookBtn()
		{
			this.btnTOBDetails.Background = btnBackColor;
			this.btnFullBook.Background = selectedBtnBackColor;
		}

		private void HightTOBDetailsBtn()
		{
			this.btnFullBook.Background = btnBackColor;
			this.btnTOBDetails.Background = selectedBtnBackColor;
		}

		/// <summary>
		/// The notes panel grows from 0 to 300 by 200 over 300 ms and shrinks back the same way.
		/// </summary>
		private void InitializeAdditionalNotesCtrlAnimation()
		{
			//Additional Notes control show animation
			storyBoardToShowAdditionalNotesCtrl = new Storyboard();

			DoubleAnimation showCtrlWidthAnim = new DoubleAnimation();
			showCtrlWidthAnim.From = 0;
			showCtrlWidthAnim.To = ORDER_NOTES_PANEL_WIDTH;
			showCtrlWidthAnim.Duration = new Duration(new TimeSpan(0, 0, 0, 0, LPCONFIG_PANEL_TOGGLE_DELAY));

			DoubleAnimation showCtrlHeightAnim = new DoubleAnimation();
			showCtrlHeightAnim.From = 0;
			showCtrlHeightAnim.To = ORDER_NOTES_PANEL_HEIGHT;
			showCtrlHeightAnim.Duration = showCtrlWidthAnim.Duration;

			storyBoardToShowAdditionalNotesCtrl.Children.Add(showCtrlWidthAnim);
			Storyboard.SetTargetName(showCtrlWidthAnim, notesControlContainer.Name);
			Storyboard.SetTargetProperty(showCtrlWidthAnim, new PropertyPath(FrameworkElement.WidthProperty));

			storyBoardToShowAdditionalNotesCtrl.Children.Add(showCtrlHeightAnim);
			Storyboard.SetTargetName(showCtrlHeightAnim, notesControlContainer.Name);
			Storyboard.SetTargetProperty(showCtrlHeightAnim, new PropertyPath(FrameworkElement.HeightProperty));

            // Once shown, the LP panel grid's z-index is set to 99, trading is covered and the LP
            // button disabled; the hide completion sets 120 and reverses the rest.
            storyBoardToShowAdditionalNotesCtrl.Completed += delegate(object obj, EventArgs args)
            {
                Panel.SetZIndex(gridLPConfigPanel, 99);
                DisableTrading();
                btnConfigLP.IsEnabled = false;
            };

			//Additional Notes control hide animation
			storyBoardToHideAdditionalNotesCtrl = new Storyboard();

			DoubleAnimation hideCtrlWidthAnim = new DoubleAnimation();
			hideCtrlWidthAnim.From = ORDER_NOTES_PANEL_WIDTH;
			hideCtrlWidthAnim.To = 0;
			hideCtrlWidthAnim.Duration = new Duration(new TimeSpan(0, 0, 0, 0, LPCONFIG_PANEL_TOGGLE_DELAY));

			DoubleAnimation hideCtrlHeightAnim = new DoubleAnimation();
			hideCtrlHeightAnim.From = ORDER_NOTES_PANEL_HEIGHT;
			hideCtrlHeightAnim.To = 0;
			hideCtrlHeightAnim.Duration = hideCtrlWidthAnim.Duration;

			storyBoardToHideAdditionalNotesCtrl.Children.Add(hideCtrlWidthAnim);
			Storyboard.SetTargetName(hideCtrlWidthAnim, notesControlContainer.Name);
			Storyboard.SetTargetProperty(hideCtrlWidthAnim, new PropertyPath(FrameworkElement.WidthProperty));

			storyBoardToHideAdditionalNotesCtrl.Children.Add(hideCtrlHeightAnim);
			Storyboard.SetTargetName(hideCtrlHeightAnim, notesControlContainer.Name);
			Storyboard.SetTargetProperty(hideCtrlHeightAnim, new PropertyPath(FrameworkElement.HeightProperty));

            storyBoardToHideAdditionalNotesCtrl.Completed += delegate(object obj, EventArgs args)
            {
                Panel.SetZIndex(gridLPConfigPanel, 120);
                EnableTrading();
                btnConfigLP.IsEnabled = true;
            };
		}

		/// <summary>
		/// Initialize animations for lp config
		/// </summary>
		private void InitializeLPCtrlAnimation()
		{
			//LP config control show animation
			storyBoardToShowLPConfigCtrl = new Storyboard();

			// The LP panel grows from 0 to 370 by 490 over 300 ms and shrinks back the same way.
			DoubleAnimation showCtrlWidthAnim = new DoubleAnimation();
			showCtrlWidthAnim.From = 0;
			showCtrlWidthAnim.To = LPCONFIG_PANEL_WIDTH;
			showCtrlWidthAnim.Duration = new Duration(new TimeSpan(0, 0, 0, 0, LPCONFIG_PANEL_TOGGLE_DELAY));

			DoubleAnimation showCtrlHeightAnim = new DoubleAnimation();
			showCtrlHeightAnim.From = 0;
			showCtrlHeightAnim.To = LPCONFIG_PANEL_HEIGHT;
			showCtrlHeightAnim.Duration = showCtrlWidthAnim.Duration;

			storyBoardToShowLPConfigCtrl.Children.Add(showCtrlWidthAnim);
			Storyboard.SetTargetName(showCtrlWidthAnim, lpConfigControlContainer.Name);
			Storyboard.SetTargetProperty(showCtrlWidthAnim, new PropertyPath(FrameworkElement.WidthProperty));

			storyBoardToShowLPConfigCtrl.Children.Add(showCtrlHeightAnim);
			Storyboard.SetTargetName(showCtrlHeightAnim, lpConfigControlContainer.Name);
			Storyboard.SetTargetProperty(showCtrlHeightAnim, new PropertyPath(FrameworkElement.HeightProperty));

			// The LP control is loaded from the current provider fields only after the panel is
			// fully open.
			storyBoardToShowLPConfigCtrl.Completed += delegate(object obj, EventArgs args)
			{
				Panel.SetZIndex(gridNotesConfigPanel, 99);
				DisableTrading();

				LiquidityProviderConfigDetails liquidityProviderConfigDetails = new LiquidityProviderConfigDetails(this.sortedProviders, this.selectedProviders, this.rfsPriceSortType);
				lpConfigControl.LoadLPConfiguration(liquidityProviderConfigDetails);
			};

			//LP config control hide animation
			storyBoardToHideLPConfigCtrl = new Storyboard();

			DoubleAnimation hideCtrlWidthAnim = new DoubleAnimation();
			hideCtrlWidthAnim.From = LPCONFIG_PANEL_WIDTH;
			hideCtrlWidthAnim.To = 0;
			hideCtrlWidthAnim.Duration = new Duration(new TimeSpan(0, 0, 0, 0, LPCONFIG_PANEL_TOGGLE_DELAY));

			DoubleAnimation hideCtrlHeightAnim = new DoubleAnimation();
			hideCtrlHeightAnim.From = LPCONFIG_PANEL_HEIGHT;
			hideCtrlHeightAnim.To = 0;
			hideCtrlHeightAnim.Duration = showCtrlWidthAnim.Duration;

			storyBoardToHideLPConfigCtrl.Children.Add(hideCtrlWidthAnim);
			Storyboard.SetTargetName(hideCtrlWidthAnim, lpConfigControlContainer.Name);
			Storyboard.SetTargetProperty(hideCtrlWidthAnim, new PropertyPath(FrameworkElement.WidthProperty));

			storyBoardToHideLPConfigCtrl.Children.Add(hideCtrlHeightAnim);
			Storyboard.SetTargetName(hideCtrlHeightAnim, lpConfigControlContainer.Name);
			Storyboard.SetTargetProperty(hideCtrlHeightAnim, new PropertyPath(FrameworkElement.HeightProperty));

			// Edits take effect only when the hide animation ends: the LP control's order,
			// selection and sort type replace the fields used by the next request and by
			// GetLayoutDetails.
			storyBoardToHideLPConfigCtrl.Completed += delegate(object obj, EventArgs args)
			{
				LiquidityProviderConfigDetails liquidityProviderConfigDetails = lpConfigControl.GetLPConfiguration();

				this.sortedProviders = liquidityProviderConfigDetails.SortedProviders;
				this.selectedProviders = liquidityProviderConfigDetails.SelectedProviders;
				this.rfsPriceSortType = liquidityProviderConfigDetails.RFSPriceSortType; 

				Panel.SetZIndex(gridNotesConfigPanel, 110);
				EnableTrading();
			};
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the current RFS view state.
		/// </summary>
		public RFSViewStates RFSViewState
		{
			// Assigning the current state again is ignored, so the UI is only reapplied on an
			// actual change.
			set
			{
				if(this.rfsViewState != value)
				{
					this.rfsViewState = value;
					this.HandleRFSViewStateChange();
				}		
			}
			get
			{
				return rfsViewState;
			}
		}

		/// <summary>
		/// Returns the id used to tag requests and filter updates; it is empty until
		/// InitializePostLogin runs.
		/// </summary>
		public string ViewId
		{
			get
			{
				return viewId;
			}
		}

		#endregion

	}
}
