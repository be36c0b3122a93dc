/*
 * Code-behind for a WPF control that shows one currency pair's skewed core mid price and lets the
 * user edit its pricing and skewing settings. InitializePostLogin subscribes to configuration and
 * skewed-price events, and SetCcyPair picks the pair and reloads everything through
 * HandleCcyPairChange. Price pushes reach the screen through OnPricesUpdated and UpdateUI. User
 * actions (override toggle, skew mode, skew value, manual mid) go back through the mmConfiguration
 * update calls, and a confirmed update triggers a full reload. The override button's Tag ("0"
 * means manual pricing) is state shared by several methods, and handlers that may run off the UI
 * thread re-post themselves through the Dispatcher.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PrineLia.UI;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using BrameVan.Common.Utils;
using BrameVan.Common.Subscriptions;
using BrameVan.Common.Data;
using BrameVan.Common.Data.MarketMaker;

namespace PrineLia.MarketMaker.UI
{
    public partial class PriceSkewingPage : UserControl
    {
        /// <summary>
        /// Pair whose settings and prices this page shows; every event handler drops updates for
        /// other pairs by comparing against it.
        /// </summary>
        private string selectedCcypair;

        /// <summary>
        /// Localized error text loaded in Initialize and shown by OnCorePriceSettingsUpdateFailed.
        /// </summary>
        private string updateFailedErrorMsg = string.Empty;

        /// <summary>
        /// Tooltip texts are read once in the constructor and chosen by UpdatePriceControlStates
        /// according to the override button's Tag.
        /// </summary>
        private readonly string OVERRIDE_CORE_MID_ON_TOOLTIP;
        private readonly string OVERRIDE_CORE_MID_OFF_TOOLTIP;

        private FXIRefData fxiRefData;
        private BrameVan.Common.RefData.MarketMakerConfiguration mmConfiguration;

        /// <summary>
        /// Configuration of the selected pair cached by HandleCcyPairChange;
        /// HandleCorePricesTopTierSpreadChange reads its tiered settings, and a null value means
        /// the pair has no configuration.
        /// </summary>
        private MarketMakerCcyPairConfigDetails ccypairConfigDetails;

        private decimal currentCoreMidPrice;

        private Storyboard priceMovementUpStoryBoard;
        private DoubleAnimation priceMovementUpAnimation;

        private Storyboard priceMovementDownStoryBoard;
        private DoubleAnimation priceMovementDownAnimation;

        /// <summary>
        /// Set while a fade storyboard runs; a direction requested meanwhile is kept in
        /// pendingPriceMovementDsiplay, and only the latest request is kept, to be replayed by the
        /// storyboard Completed handlers.
        /// </summary>
        private bool priceMovementDisplayAnimationInProgress;
        private PriceMovementIndicators pendingPriceMovementDsiplay;

        private FXIPanel owner;

        /// <summary>
        /// Risk mode the user chose and whether to trust it; when userUpdatingRiskMode is false,
        /// UpdateSkewModeControlOnRiskModeChange uses the risk warehouse snapshot instead.
        /// </summary>
        private RiskModes riskMode;
        private bool userUpdatingRiskMode;

        public PriceSkewingPage()
        {
            this.InitializeComponent();

            // The tooltip fields are readonly, so they can only be assigned here in the
            // constructor, before Initialize wires the controls.
            this.OVERRIDE_CORE_MID_OFF_TOOLTIP = MessageDisplayUtils.Instance.GetDisplayText("OVERRIDE_CORE_MID_OFF_TOOLTIP");
            this.OVERRIDE_CORE_MID_ON_TOOLTIP = MessageDisplayUtils.Instance.GetDisplayText("OVERRIDE_CORE_MID_ON_TOOLTIP");

            this.Initialize();
        }

        #region Public

        /// <summary>
        /// Must run before ReleaseResources or any handler that reads mmConfiguration or
        /// fxiRefData, because both fields are only assigned here.
        /// </summary>
        public void InitializePostLogin(FXIPanel Owner)
        {
            this.owner = Owner;
            // Gives the manual entry box the application's number format, so typed prices parse
            // with the configured decimal separator.
            this.manualMidPriceEntryControl.InitializeDecimalSeparator((NumberFormatInfo)FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);

            this.mmConfiguration = AppData.MarketMakerConfigurationObj as MarketMakerConfiguration;
           
            // Each handler is removed before it is added, so calling this again does not attach a
            // handler twice. Removing a handler that was never attached has no effect. The
            // additions sit in finally, so they still happen if a removal throws and the empty
            // catch swallows the exception.
            try
            {
                this.mmConfiguration.CorePriceSettingsUpdated -= new EventHandler<MarketMakerConfigUpdateEventArgs>(this.OnCorePriceSettingsUpdated);
                this.mmConfiguration.CorePriceSettingsUpdateFailed -= new EventHandler(this.OnCorePriceSettingsUpdateFailed);
                
                SkewedPricesDataStore.GetInstance().PricesUpdated -= new EventHandler<BrameVan.Common.Data.DataUpdateEventArgs>(this.OnPricesUpdated);
                this.mmConfiguration.TieredConfigUpdated -= new EventHandler<MarketMakerConfigUpdateEventArgs>(this.OnTieredConfigUpdated);
            }
            catch { }
            finally
            {
                this.mmConfiguration.CorePriceSettingsUpdated += new EventHandler<MarketMakerConfigUpdateEventArgs>(this.OnCorePriceSettingsUpdated);
                SkewedPricesDataStore.GetInstance().PricesUpdated += OnPricesUpdated;
                this.mmConfiguration.TieredConfigUpdated += new EventHandler<MarketMakerConfigUpdateEventArgs>(this.OnTieredConfigUpdated);
                this.mmConfiguration.CorePriceSettingsUpdateFailed += new EventHandler(this.OnCorePriceSettingsUpdateFailed);
            }
   
            this.fxiRefData = AppData.FXIRefDataObj as FXIRefData;            
        }

        /// <summary>
        /// Switching pairs drops any user-chosen risk mode, so the pair's risk warehouse snapshot
        /// decides the skew mode until HandleRiskModeChange is called again.
        /// </summary>
        public void SetCcyPair(string CcyPair)
        {
            this.selectedCcypair = CcyPair;
            this.riskMode = RiskModes.MarginalCost;
            this.userUpdatingRiskMode = false;
            this.HandleCcyPairChange();
        }

        /// <summary>
        /// Reapplies brushes and styles from the current application resources after a theme
        /// switch, and lets each child control restyle itself.
        /// </summary>
        public void ApplyTheme()
        {
            this.gridpriceSkewingPage.Background = Application.Current.Resources["mmMainPanelsBackground"] as Brush;
            this.borderBestPrice.Background = Application.Current.Resources["mmPanelBackground"] as Brush;
            this.borderManualPrice.Background = Application.Current.Resources["mmPanelBackground"] as Brush;

            this.manualMidPriceEntryControl.ApplyTheme();
            this.bidPriceControl.ApplyTheme();
            this.offerPriceControl.ApplyTheme();
            this.midPriceControl.ApplyTheme();
            this.skewControl.ApplyTheme();

            this.buttonOverrideCoreMid.Style = Application.Current.Resources["FXIImageButton"] as Style;

            this.bigFigureTextBlock.Foreground = Application.Current.Resources["pcBidBigFigureForeground"] as Brush;
            this.pipsTextBlock.Foreground = Application.Current.Resources["pcBidPipsForeground"] as Brush;
            this.fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcBidFractionalPipsForeground"] as Brush;

            this.radioButtonAutoSkew.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
            this.radioButtonManualSkew.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;

            this.autoSkewLabelTextBlock.Foreground = Application.Current.Resources["mmpsTextForeground"] as Brush;
            this.radioButtonAutoSkew.Foreground = Application.Current.Resources["mmpsTextForeground"] as Brush;
            this.radioButtonManualSkew.Foreground = Application.Current.Resources["mmpsTextForeground"] as Brush;            
        }

        /// <summary>
        /// Reinitialises the decimal separator so a changed number format reaches the manual entry
        /// box, then lets the skew control reapply its own settings.
        /// </summary>
        public void ApplySettings()
        {
            this.manualMidPriceEntryControl.InitializeDecimalSeparator((NumberFormatInfo)FormatterBase.Instance.NumberFormatInfoObj, FormatterBase.Instance.NumberStyle);
            this.skewControl.ApplySettings();
        }

        /// <summary>
        /// Undoes the subscriptions made in InitializePostLogin; mmConfiguration must already be
        /// set, so this has to be called after that method.
        /// </summary>
        public void ReleaseResources()
        {
            SkewedPricesDataStore.GetInstance().PricesUpdated -= new EventHandler<BrameVan.Common.Data.DataUpdateEventArgs>(this.OnPricesUpdated);
            this.mmConfiguration.TieredConfigUpdated -= new EventHandler<MarketMakerConfigUpdateEventArgs>(this.OnTieredConfigUpdated);
            this.mmConfiguration.CorePriceSettingsUpdated -= new EventHandler<MarketMakerConfigUpdateEventArgs>(this.OnCorePriceSettingsUpdated);     
            this.mmConfiguration.CorePriceSettingsUpdateFailed -= new EventHandler(this.OnCorePriceSettingsUpdateFailed);
        }

        /// <summary>
        /// Returns to snapshot-driven behaviour: userUpdatingRiskMode is false, so the skew mode
        /// follows the pair's risk warehouse data.
        /// </summary>
        public void HandleRiskModeChanged()
        {
            this.riskMode = RiskModes.MarginalCost;
            this.userUpdatingRiskMode = false;
            this.UpdateSkewModeControlOnRiskModeChange();
        }

        /// <summary>
        /// Applies a risk mode the user just picked. This takes precedence over the warehouse
        /// snapshot, which may not yet reflect the change.
        /// </summary>
        public void HandleRiskModeChange(RiskModes RiskMode)
        {
            this.riskMode = RiskMode;
            this.userUpdatingRiskMode = true;
            this.UpdateSkewModeControlOnRiskModeChange();
        }

        #endregion

        #region Events

        /// <summary>
        /// Tag "0" means the core mid is overridden by a manual price and "1" means it is
        /// calculated. The click flips the Tag, redraws the controls for the new state, and sends
        /// the matching pricing mode for the selected pair.
        /// </summary>
        private void OnOverrideCoreMidButtonClicked(object sender, RoutedEventArgs e)
        {
            this.buttonOverrideCoreMid.Tag = (this.buttonOverrideCoreMid.Tag.ToString() == "0") ? "1" : "0";
            this.UpdatePriceControlStates();

            MarketMakerPricingModes pricingMode = (this.buttonOverrideCoreMid.Tag.ToString() == "0") ? MarketMakerPricingModes.Manual : MarketMakerPricingModes.Calculated;
            this.mmConfiguration.UpdateCorePriceSettings(this.selectedCcypair, pricingMode);

            // When entering manual mode, the entry box starts from the skewed mid currently shown,
            // rebuilt by joining its three display parts (for example "1.23" + "45" + "6" gives
            // "1.23456"). A placeholder "--" in any part puts "--" in the box instead. The price
            // is then submitted straight away, and HandleManuallySkewedPriceChange skips it if it
            // reads as zero.
            if (pricingMode == MarketMakerPricingModes.Manual)
            {
                string displayText = this.bigFigureTextBlock.Text + this.pipsTextBlock.Text + this.fractionalPipsTextBlock.Text;
                if (displayText.Contains("--"))
                {
                    this.manualMidPriceEntryControl.UpdatePrice("--");
                }
                else
                {
                    this.manualMidPriceEntryControl.UpdatePrice(displayText);
                }
                this.HandleManuallySkewedPriceChange();
            }

            return;
        }

        /// <summary>
        /// The skew control becomes editable only in manual mode. The chosen mode is persisted, and
        /// in manual mode the skew currently in the control is sent at once through OnSkewUpdated,
        /// so the server has a value for the new mode.
        /// </summary>
        private void OnRadioButtonSkewModeClicked(object sender, RoutedEventArgs e)
        {
            this.UpdateSkewControlState();
            MarketMakerSkewingModes skewingMode = (this.radioButtonManualSkew.IsChecked.Value == true) ? MarketMakerSkewingModes.Manual : MarketMakerSkewingModes.Auto;
            this.mmConfiguration.UpdateCorePriceSettings(this.selectedCcypair, skewingMode);

            if (skewingMode == MarketMakerSkewingModes.Manual)
            {                
                this.OnSkewUpdated(this.skewControl, new EventArgs());
            }
        }

        /// <summary>
        /// Null, empty or unrelated update lists are ignored. The event only says which pairs
        /// changed, so the latest details are fetched from the store before the screen is
        /// refreshed.
        /// </summary>
        private void OnPricesUpdated(object sender, BrameVan.Common.Data.DataUpdateEventArgs e)
        {
            if (e == null || e.UpdatedCcyPairs == null || e.UpdatedCcyPairs.Count == 0)
            {
                return;
            }

            if (!e.UpdatedCcyPairs.Contains(this.selectedCcypair))
            {
                return;
            }

            SkewPriceDetails skewPriceDetailsObj = SkewedPricesDataStore.GetInstance().GetSkewDetails(this.selectedCcypair);
            this.UpdateUI(skewPriceDetailsObj);
        }

        /// <summary>
        /// In auto mode the skew value comes from the price feed in UpdateUI, so user changes are
        /// only sent when manual skew is selected.
        /// </summary>
        private void OnSkewUpdated(object sender, EventArgs e)
        {
            if (this.radioButtonAutoSkew.IsChecked == true)
            {
                return;
            }

            this.mmConfiguration.UpdateCorePriceSettings(this.selectedCcypair, this.skewControl.Skew);
        }

        /// <summary>
        /// Losing focus and pressing Enter both commit the typed manual mid price.
        /// </summary>
        private void OnManualMidPriceEntryControlLostFocus(object sender, RoutedEventArgs e)
        {
            this.HandleManuallySkewedPriceChange();
        }

        private void OnManualMidPriceEntryControlEnterKeyPressed(object sender, EventArgs e)
        {
            this.HandleManuallySkewedPriceChange();
            // Enter also moves focus off the entry box to the override button.
            this.buttonOverrideCoreMid.Focus();
        }

        /// <summary>
        /// A tier configuration change for the selected pair refreshes the spread shown by the skew
        /// indicator.
        /// </summary>
        private void OnTieredConfigUpdated(object sender, MarketMakerConfigUpdateEventArgs e)
        {
            if (e == null || e.CcyPairs == null || e.CcyPairs.Count == 0)
            {
                return;
            }

            if (!e.CcyPairs.Contains(this.selectedCcypair))
            {
                return;
            }

            this.HandleCorePricesTopTierSpreadChange();
        }

        /// <summary>
        /// The fade uses FillBehavior.Stop, so opacity snaps back to 1 when it ends. Hiding the
        /// indicator here keeps it from reappearing. Clearing the busy flag and replaying any
        /// direction that was queued while the fade ran then shows the newest movement.
        /// </summary>
        private void OnPriceMovementUpStoryBoardCompleted(object sender, EventArgs e)
        {
            this.priceMovementUpIndicator.Visibility = Visibility.Hidden;
            this.priceMovementDisplayAnimationInProgress = false;
            if (this.pendingPriceMovementDsiplay != PriceMovementIndicators.None)
            {
                this.TurnPriceMovementIndicatorOn(this.pendingPriceMovementDsiplay);
            }
        }

        private void OnPriceMovementDownStoryBoardCompleted(object sender, EventArgs e)
        {
            this.priceMovementDownIndicator.Visibility = Visibility.Hidden;
            this.priceMovementDisplayAnimationInProgress = false;
            if (this.pendingPriceMovementDsiplay != PriceMovementIndicators.None)
            {
                this.TurnPriceMovementIndicatorOn(this.pendingPriceMovementDsiplay);
            }
        }

        /// <summary>
        /// A confirmed settings update for the selected pair reloads the whole page, so the
        /// controls reflect what the configuration now holds.
        /// </summary>
        private void OnCorePriceSettingsUpdated(object sender, MarketMakerConfigUpdateEventArgs e)
        {
            if (e == null || e.CcyPairs == null || e.CcyPairs.Count == 0)
            {
                return;
            }

            if (!e.CcyPairs.Contains(this.selectedCcypair))
            {
                return;
            }

            this.HandleCcyPairChange();
        }

        /// <summary>
        /// The failure event can arrive on a background thread, so the handler re-posts itself with
        /// the same arguments to the UI thread before showing the error through the owner panel.
        /// </summary>
        private void OnCorePriceSettingsUpdateFailed(object sender, EventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<object,EventArgs>(this.OnCorePriceSettingsUpdateFailed),sender,e);
                return;
            }
            this.owner.DisplayMessage(this.updateFailedErrorMsg, MesssageDisplayTypes.Error);
        }
        
        #endregion

        #region Utility

        /// <summary>
        /// Prepares the child controls and wires their events in code. The manual entry box starts
        /// with the "--" placeholder until a pair is loaded.
        /// </summary>
        private void Initialize()
        {
            this.manualMidPriceEntryControl.HideUpDownControls();
            this.manualMidPriceEntryControl.ApplyTheme();
            this.manualMidPriceEntryControl.UpdatePrice("--");

            this.bidPriceControl.SetTheme(FXPriceControlBasicThemes.ThemePriceSkewing);
            this.midPriceControl.SetTheme(FXPriceControlBasicThemes.ThemePriceSkewing);
            this.offerPriceControl.SetTheme(FXPriceControlBasicThemes.ThemePriceSkewing);

            this.UpdateSkewControlState();
            this.UpdatePriceControlStates();

            this.buttonOverrideCoreMid.Click += new RoutedEventHandler(this.OnOverrideCoreMidButtonClicked);
            this.radioButtonAutoSkew.Click += new RoutedEventHandler(this.OnRadioButtonSkewModeClicked);
            this.radioButtonManualSkew.Click += new RoutedEventHandler(this.OnRadioButtonSkewModeClicked);
            this.skewControl.SkewUpdated += new EventHandler(this.OnSkewUpdated);
            this.manualMidPriceEntryControl.EnterKeyPressed += new EventHandler(this.OnManualMidPriceEntryControlEnterKeyPressed);
            this.manualMidPriceEntryControl.LostFocus += new RoutedEventHandler(this.OnManualMidPriceEntryControlLostFocus);

            this.updateFailedErrorMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_CORE_PRICE_UPDATE_FAILED");
        }

        /// <summary>
        /// Tag "0" (manual override) hides the skewed price and shows the entry box. It also
        /// disables both skew radio buttons and the skew controls, and shows offMask over them.
        /// </summary>
        private void UpdatePriceControlStates()
        {
            if (this.buttonOverrideCoreMid.Tag.ToString() == "0")
            {
                this.buttonOverrideCoreMid.Content = Application.Current.Resources["imageOverrideCoreMidON"] as BitmapImage;
                ToolTipService.SetToolTip(this.buttonOverrideCoreMid, this.OVERRIDE_CORE_MID_ON_TOOLTIP);
                
                this.skewedPriceViewBox.Visibility = Visibility.Hidden;
                this.manualMidPriceEntryControl.Visibility = Visibility.Visible;
                this.manualMidPriceEntryControl.UpdateLayout();
                this.manualMidPriceEntryControl.SetFocus();

                this.buttonOverrideCoreMid.Focus();
                this.manualMidPriceEntryControl.SetFocus();
              
                this.radioButtonAutoSkew.IsEnabled = false;
                this.radioButtonManualSkew.IsEnabled = false;
                this.skewControl.IsEnabled = false;
                this.skewIndicatorControl.IsEnabled = false;

                this.offMask.Visibility = Visibility.Visible;
            }
            else
            {
                this.buttonOverrideCoreMid.Content = Application.Current.Resources["imageOverrideCoreMidOFF"] as BitmapImage;
                ToolTipService.SetToolTip(this.buttonOverrideCoreMid, this.OVERRIDE_CORE_MID_OFF_TOOLTIP);

                this.manualMidPriceEntryControl.Visibility = Visibility.Hidden;
                this.skewedPriceViewBox.Visibility = Visibility.Visible;

                this.radioButtonAutoSkew.IsEnabled = true;
                this.radioButtonManualSkew.IsEnabled = true;
                if (this.selectedCcypair != null)
                {
                    this.UpdateSkewModeControlOnRiskModeChange();
                }
                this.skewControl.IsEnabled = true;
                this.skewIndicatorControl.IsEnabled = true;                

                SkewPriceDetails skewPriceDetailsObj = SkewedPricesDataStore.GetInstance().GetSkewDetails(this.selectedCcypair);
                this.UpdateUI(skewPriceDetailsObj);

                this.offMask.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Maps the configuration's manual-pricing flag onto the Tag convention: true becomes "0"
        /// (override on) and false becomes "1". The controls are then redrawn to match.
        /// </summary>
        private void SetOverrideCodeMidButtonState(bool UserOverride)
        {
            if (UserOverride == true)
            {
                this.buttonOverrideCoreMid.Tag = "0";

            }
            else
            {
                this.buttonOverrideCoreMid.Tag = "1";
            }

            this.UpdatePriceControlStates();
        }
        
        /// <summary>
        /// Read-only in auto mode, because the skew value is then taken from the price feed rather
        /// than typed.
        /// </summary>
        private void UpdateSkewControlState()
        {
            if (this.radioButtonAutoSkew.IsChecked.Value == true)
            {
                this.skewControl.IsReadOnly = true;
            }
            else
            {
                this.skewControl.IsReadOnly = false;
            }
        }

        /// <summary>
        /// Rebuilds the page from the configuration and the price store. It can be reached from
        /// background events, so it re-posts itself to the UI thread when needed.
        /// </summary>
        private void HandleCcyPairChange()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(this.HandleCcyPairChange));
                return;
            }
            
            this.ccypairConfigDetails = this.mmConfiguration.GetCcyPairConfigurationDetails(this.selectedCcypair);         

            SkewPriceDetails skewPriceDetailsObj = SkewedPricesDataStore.GetInstance().GetSkewDetails(this.selectedCcypair);
            // With no pair configuration, the panel only shows placeholders.
            if (this.ccypairConfigDetails == null)
            {
                this.Clear();
                return;
            }
                  
            // Placeholders go in first, so a field the steps below do not fill never shows the
            // previous pair's values.
            this.Clear();

            FXRateBasis quoteConventionObj = this.fxiRefData.GetQuoteConvention(this.selectedCcypair);
            // The entry box's precision and pips factor follow the pair's quote convention, so the
            // manual price is parsed and shown at the pair's precision.
            this.manualMidPriceEntryControl.InitializeQuoteConvention(quoteConventionObj.SpotPrecision, quoteConventionObj.SpotPointsPrecision, quoteConventionObj.PipsFactor);

            // In manual mode the skew control is loaded with the stored manual skew; in auto mode
            // UpdateUI later fills it from the feed.
            if (this.ccypairConfigDetails.CorePriceSettings.SkewingMode == MarketMakerSkewingModes.Auto)
            {
                this.radioButtonAutoSkew.IsChecked = true;
            }
            else
            {
                this.radioButtonManualSkew.IsChecked = true;
                if (skewPriceDetailsObj != null)
                {
                    this.skewControl.Skew = skewPriceDetailsObj.SkewManual;
                }
            }

            // Setting IsChecked in code does not raise Click, so the read-only state has to be
            // refreshed here explicitly.
            this.UpdateSkewControlState();

            // Setting the override state redraws the controls before the configured manual price
            // is formatted into the entry box.
            this.SetOverrideCodeMidButtonState(this.ccypairConfigDetails.CorePriceSettings.PricingMode == MarketMakerPricingModes.Manual);
            if (this.ccypairConfigDetails.CorePriceSettings.PricingMode == MarketMakerPricingModes.Manual)
            {
                this.manualMidPriceEntryControl.UpdatePrice(FormatterBase.Instance.GetFormattedPrice(this.ccypairConfigDetails.CorePriceSettings.ManualPrice,this.selectedCcypair, true));
            }
            this.UpdateUI(skewPriceDetailsObj);

            // The tier-1 spread and the risk-mode check come last, after the skew mode has been
            // set, because the risk check may switch the page to auto skew.
            this.HandleCorePricesTopTierSpreadChange();
            this.UpdateSkewModeControlOnRiskModeChange();
        }

        /// <summary>
        /// Refreshes the skewed mid, the bid/mid/offer controls and the skew controls from one set
        /// of skew details. It runs on the UI thread and re-posts itself from other threads.
        /// </summary>
        private void UpdateUI(SkewPriceDetails SkewPriceDetailsObj)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<SkewPriceDetails>(this.UpdateUI), SkewPriceDetailsObj);
                return; 
            }

            // With no details for the pair, every price shows its placeholder and the skew step
            // falls back to 0.1.
            if (SkewPriceDetailsObj == null)
            {
                this.Clear();
                skewControl.Increment = 0.1M;
                return;
            }            

            // In auto mode both the skew control and the indicator follow the feed's auto skew. In
            // manual mode only the indicator shows the manual skew, so the user's typed value is
            // not overwritten.
            if (this.radioButtonAutoSkew.IsChecked == true)
            {
                this.skewControl.Skew = SkewPriceDetailsObj.SkewAuto;
                this.skewIndicatorControl.Skew = SkewPriceDetailsObj.SkewAuto;
            }
            else
            {
                this.skewIndicatorControl.Skew = SkewPriceDetailsObj.SkewManual;
            }

            // Defaults cover a missing computed mid: "--" for the big figure and pips, and blank
            // fractional pips.
            string displayBigFigure = "--";
            string displayPips = "--";
            string displayfractionalPips = string.Empty;
            
            if (SkewPriceDetailsObj.DisplayComputedSkewedMidRate != null)
            {
                displayBigFigure = SkewPriceDetailsObj.DisplayComputedSkewedMidRate.DisplayBigFigure;
                displayPips = SkewPriceDetailsObj.DisplayComputedSkewedMidRate.DisplayPips;
                displayfractionalPips = SkewPriceDetailsObj.DisplayComputedSkewedMidRate.DisplayFractionalPips;
            }
           
            this.bigFigureTextBlock.Text = displayBigFigure;
            this.pipsTextBlock.Text = displayPips;
            this.fractionalPipsTextBlock.Text = displayfractionalPips;

            this.currentCoreMidPrice = SkewPriceDetailsObj.ComputedSkewedMidRate;

            this.UpdateUI(this.bidPriceControl, SkewPriceDetailsObj.DisplayBidRate);
            this.UpdateUI(this.midPriceControl, SkewPriceDetailsObj.DisplayMidRate);
            this.UpdateUI(this.offerPriceControl, SkewPriceDetailsObj.DisplayOfferRate);
            // The skew step grows with the best price spread: a spread of 12 gives a step of 1,
            // while a spread of exactly 10 gives 0.1, because the test is strictly greater than.
            skewControl.Increment = SkewPriceDetailsObj.AbsoluteBestPriceSpread > 10M ? 1M : 0.1M;
        }

        /// <summary>
        /// Copies one rate's three display parts into a price control. A missing rate clears the
        /// control, and a missing control is skipped.
        /// </summary>
        private void UpdateUI(FXPriceControlBasicBase FXPriceControlObj, MarketMakerDataSrcRate DataSrcRateObj)
        {
            if (FXPriceControlObj == null)
            {
                return;
            }

            if (DataSrcRateObj == null)
            {
                FXPriceControlObj.ClearPrice();
                return;
            }

            FXPriceControlObj.BigFigure = DataSrcRateObj.DisplayBigFigure;
            FXPriceControlObj.Pips = DataSrcRateObj.DisplayPips;
            FXPriceControlObj.FractionalPips = DataSrcRateObj.DisplayFractionalPips;          
        }

        /// <summary>
        /// Puts "--" placeholders in all price displays and the manual entry box.
        /// </summary>
        public void Clear()
        {
            this.bidPriceControl.ClearPrice();
            this.midPriceControl.ClearPrice();
            this.offerPriceControl.ClearPrice();

            this.bigFigureTextBlock.Text = "--";
            this.pipsTextBlock.Text = "--";
            this.fractionalPipsTextBlock.Text = string.Empty;

            this.manualMidPriceEntryControl.UpdatePrice("--");
        }

        /// <summary>
        /// Shows the tier-1 spread from the cached pair configuration on the skew indicator. The
        /// method returns quietly when any level of the settings is missing, and it uses the first
        /// entry if several are tier 1.
        /// </summary>
        private void HandleCorePricesTopTierSpreadChange()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(this.HandleCorePricesTopTierSpreadChange));
                return;
            }

            if (this.ccypairConfigDetails == null || this.ccypairConfigDetails.CoreTieredPricesSettings == null || this.ccypairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList == null)
            {
                return;
            }
            
            MarketMakerTieredPricesConfig tieredPricesConfigObj = this.ccypairConfigDetails.CoreTieredPricesSettings.TieredPricesConfigList.FirstOrDefault(x => x.Tier == 1);
            if (tieredPricesConfigObj == null)
            {
                return;
            }

            // The spread is assigned only when it differs, which avoids redundant property sets on
            // the indicator.
            if (this.skewIndicatorControl.Spread != tieredPricesConfigObj.Spread)
            {
                this.skewIndicatorControl.Spread = tieredPricesConfigObj.Spread;
            }      
        }

        /// <summary>
        /// A price of zero, which is what the entry box returns for the placeholder or an empty
        /// entry here, is not sent, so only a real number overrides the core mid.
        /// </summary>
        private void HandleManuallySkewedPriceChange()
        {
            decimal price = this.manualMidPriceEntryControl.GetPrice();
            if (price == 0)
            {
                return;
            }
            this.mmConfiguration.UpdateCorePriceSettingsOverridenPrice(this.selectedCcypair, price);
        }

        /// <summary>
        /// Builds two storyboards, created on first use, that fade the up and down indicators from
        /// their current opacity to 0 over 300 ms. Targets are found by name within this control
        /// when Begin is called with it.
        /// </summary>
        private void InitializeStoryboard()
        {            
            this.priceMovementUpStoryBoard = new Storyboard();
            this.priceMovementUpAnimation = new DoubleAnimation();
            this.priceMovementUpAnimation.To = 0;
            this.priceMovementUpAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
            this.priceMovementUpAnimation.FillBehavior = FillBehavior.Stop;
            this.priceMovementUpStoryBoard.Completed += new EventHandler(this.OnPriceMovementUpStoryBoardCompleted);
            Storyboard.SetTargetName(this.priceMovementUpAnimation, "priceMovementUpIndicator");
            Storyboard.SetTargetProperty(this.priceMovementUpAnimation, new PropertyPath(OpacityProperty));
            this.priceMovementUpStoryBoard.Children.Add(this.priceMovementUpAnimation);

            this.priceMovementDownStoryBoard = new Storyboard();
            this.priceMovementDownAnimation = new DoubleAnimation();
            this.priceMovementDownAnimation.To = 0;
            this.priceMovementDownAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
            this.priceMovementDownAnimation.FillBehavior = FillBehavior.Stop;
            this.priceMovementDownStoryBoard.Completed += new EventHandler(this.OnPriceMovementDownStoryBoardCompleted);
            Storyboard.SetTargetName(this.priceMovementDownAnimation, "priceMovementDownIndicator");
            Storyboard.SetTargetProperty(this.priceMovementDownAnimation, new PropertyPath(OpacityProperty));
            this.priceMovementDownStoryBoard.Children.Add(this.priceMovementDownAnimation);
        }
        
        /// <summary>
        /// Shows the up or down arrow at full opacity, hiding the other one, and starts its fade
        /// after a delay. If a fade is already running, the direction is queued instead, and a
        /// later request replaces an earlier one.
        /// </summary>
        private void TurnPriceMovementIndicatorOn(PriceMovementIndicators MovementDirection)
        {
            if(MovementDirection == PriceMovementIndicators.None)
            {
                return;
            }

            if (this.priceMovementDisplayAnimationInProgress == true)
            {
                this.pendingPriceMovementDsiplay = MovementDirection;
                return;
            }

            this.pendingPriceMovementDsiplay = PriceMovementIndicators.None;

            try
            {
                if (this.priceMovementUpStoryBoard == null || this.priceMovementDownStoryBoard == null)
                {
                    this.InitializeStoryboard();
                }

                // The storyboard must start on the UI thread, so this action is dispatched there
                // after the delay. It marks the animation as in progress and begins the fade
                // matching the direction.
                Action animationAction = () => 
                {
                    this.priceMovementDisplayAnimationInProgress = true;

                    switch (MovementDirection)
                    {
                        case PriceMovementIndicators.Upwards:
                            this.priceMovementUpStoryBoard.Begin(this, true);
                            break;

                        case PriceMovementIndicators.Downwards:
                            this.priceMovementDownStoryBoard.Begin(this, true);
                            break;
                    }
                };

                switch (MovementDirection)
                {
                    case PriceMovementIndicators.Upwards:
                        this.priceMovementDownIndicator.Visibility = Visibility.Hidden;
                        this.priceMovementUpIndicator.Opacity = 1;
                        this.priceMovementUpIndicator.Visibility = Visibility.Visible;
                        break;

                    case PriceMovementIndicators.Downwards:
                        this.priceMovementUpIndicator.Visibility = Visibility.Hidden;
                        this.priceMovementDownIndicator.Opacity = 1;
                        this.priceMovementDownIndicator.Visibility = Visibility.Visible;
                        break;
                }

                // A background task waits 400 ms, which holds the arrow at full opacity for that
                // long before the 300 ms fade starts.
                Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(400);
                    this.Dispatcher.BeginInvoke(animationAction);
                });
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at PriceSkewingPage.TurnPriceMovementIndicatorOn ", ex);
            }
        }

        /// <summary>
        /// Decides whether the pair is in discretionary risk mode, using the user's choice when one
        /// is being applied and otherwise the warehouse snapshot. A missing snapshot counts as not
        /// discretionary.
        /// </summary>
        private void UpdateSkewModeControlOnRiskModeChange()
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(new Action(this.UpdateSkewModeControlOnRiskModeChange));
                return; 
            }

            RiskWarehouseData riskData = RiskWarehouseDataStore.GetInstance().GetRiskWarehouseData(this.selectedCcypair);
           
            bool disctretionaryMode = false;
            if (this.userUpdatingRiskMode == true)
            {
                if (this.riskMode == RiskModes.Discretionary)
                {
                    disctretionaryMode = true;
                }
            }
            else
            {
                if (riskData != null && riskData.CcyPairSnapShot != null && riskData.CcyPairSnapShot.RiskMode == RiskModes.Discretionary)
                {
                    disctretionaryMode = true;
                }
            }
            
            // Discretionary mode forces auto skew. Calling the click handler directly persists the
            // Auto mode, because setting IsChecked in code does not raise Click.
            if (disctretionaryMode == true)
            {
                if (this.radioButtonAutoSkew.IsChecked == false)
                {
                    this.radioButtonAutoSkew.IsChecked = true;
                    this.OnRadioButtonSkewModeClicked(this.radioButtonAutoSkew, new RoutedEventArgs());
                }
            }

            // The skew radio buttons stay usable only when the mode is not discretionary and the
            // core mid is not manually overridden (Tag not "0").
            this.radioButtonAutoSkew.IsEnabled = !disctretionaryMode && this.buttonOverrideCoreMid.Tag.ToString() != "0";
            this.radioButtonManualSkew.IsEnabled = !disctretionaryMode && this.buttonOverrideCoreMid.Tag.ToString() != "0";
        }

        #endregion
    }
}
