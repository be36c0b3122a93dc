/*
 * Shows one liquidity provider's row: a logo or shortened name, bid and offer prices with the mid
 * spread, and a toggle whose off state is drawn with a mask. The owning page feeds it provider
 * status through UpdateUI(MarketMakerProviderData) and prices through
 * UpdateUI(LiquidityProviderMarketPrice). A user click on the toggle refreshes the mask and raises
 * LiquidityButtonStatusChanged, so the owner can send the new status on. Setting Provider to a
 * different value drives the logo lookup and the name text. Initialize runs from the constructor
 * and caches the two price controls that theming and rate updates work through.
 */
namespace PrineLia.MarketMaker.UI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using PrineLia.UI;
    using BrameVan.Common.Data.MarketMaker;
    using BrameVan.Common.RefData;
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using System.Windows.Controls.Primitives;
    using GlobalData = BrameVan.Portable.GlobalData;

    public partial class LiquidityManagerControl : UserControl
    {
        #region Event Declarations

        /// <summary>
        /// Raised after a user click on the toggle, when IsChecked already holds the new state;
        /// assigning IsChecked in code does not raise it.
        /// </summary>
        public event EventHandler LiquidityButtonStatusChanged;

        #endregion Event Declarations

        #region Data Members

        Options userOptions;
        /// <summary>
        /// Provider name as last set; Clear sets it to "--", which the page treats as an unassigned
        /// row.
        /// </summary>
        string provider;

        #region Buffering variables

        /// <summary>
        /// Taken from the XAML price controls in Initialize; ApplyTheme and UpdateRate skip them
        /// when null.
        /// </summary>
        FXPriceControlBasicBase bidControl;
        FXPriceControlBasicBase offerControl;

        #endregion // Buffering variables

        #endregion Data Members

        #region Constructors

        public LiquidityManagerControl()
        {
            InitializeComponent();
            Initialize();
        }

        #endregion Constructors

        #region Public Fields

        public string Provider
        {
            get { return provider; }
            set
            {
                // Only a changed value reaches UpdateProvider, so assigning the same name again
                // does not repeat the logo lookup.
                if (provider != value)
                {
                    provider = value;
                    UpdateProvider();
                }
            }
        }

        #endregion Public Fields

        #region Public Methods

        public void InitializePostLogin()
        {
            // Read from global application data after login; a value that is not an Options leaves
            // the field null.
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
        }

        public void ApplyTheme()
        {
            gridLMC.Background = Application.Current.Resources["mmPanelBackground"] as SolidColorBrush;
            providerBorder.Background = Application.Current.Resources["pclmProviderBackground"] as SolidColorBrush;
            providerTextBorder.Background = Application.Current.Resources["pclmProviderBackground"] as SolidColorBrush;
            providerStatusBorder.Background = Application.Current.Resources["pclmProviderStatusBackground"] as SolidColorBrush;
            textBlockProvider.Foreground = Application.Current.Resources["pclmProviderForeground"] as SolidColorBrush;
            buttonLiquidityToggle.Style = Application.Current.Resources["FXIToggleButtonStyle"] as Style;

            // The price controls are themed only when both are cached, since Initialize assigns
            // them together.
            if (bidControl != null && offerControl != null)
            {
                bidControl.ApplyTheme();
                offerControl.ApplyTheme();
            }
        }

        /// <summary>
        /// Looks the logo up by resource key. When found, it is shown at native size (Stretch.None)
        /// and true is returned; otherwise the logo border is emptied and collapsed so only the
        /// name text remains. Any exception is swallowed and gives false.
        /// </summary>
        public bool SetProviderLogo(string ResourceName)
        {
            bool Result = false;
            try
            {
                Image img = new Image();
                BitmapImage retrievedImage = Application.Current.Resources[ResourceName] as BitmapImage;

                if (retrievedImage != null)
                {
                    img.Source = Application.Current.Resources[ResourceName] as BitmapImage;
                    img.Stretch = Stretch.None;
                    providerBorder.Visibility = Visibility.Visible;
                    providerBorder.Child = img;
                    Result = true;
                }
                else
                {
                    providerBorder.Child = null;
                    providerBorder.Visibility = Visibility.Collapsed;
                }
            }
            catch { }

            return Result;
        }

        internal void UpdateUI(LiquidityProviderMarketPrice marketPrice)
        {
            // A null price clears both sides and the spread rather than leaving old rates on
            // screen.
            if (marketPrice == null)
            { 
                ClearPrice();
                return;
            }

            UpdateRate(bidControl, marketPrice.BidMarketRate);
            UpdateRate(offerControl, marketPrice.OfferMarketRate);
            textBlockMidSpread.Text = marketPrice.DisplayPriceSpread;
        }

        internal void Clear()
        {
            // Placing "--" changes the Provider value, so the next real name assigned counts as a
            // change and runs the logo lookup again.
            Provider = "--";
            ClearPrice();
        }

        internal void ClearPrice()
        {
            bidPriceControl.ClearPrice();
            offerControl.ClearPrice();
            textBlockMidSpread.Text = "--";
        }

        public void UpdateLiquidityButtonState(bool IsChecked)
        {
            // Sets the toggle and mask without raising LiquidityButtonStatusChanged, because
            // assigning IsChecked does not raise Click.
            buttonLiquidityToggle.IsChecked = IsChecked;
            if (buttonLiquidityToggle.IsChecked == true)
                offMask.Visibility = Visibility.Collapsed;
            else
                offMask.Visibility = Visibility.Visible;
        }

        public void  UpdateUI(MarketMakerProviderData MarketMakerProviderDataObj)
        {
            Provider = MarketMakerProviderDataObj.Name;

            // Only Provided counts as on; any other status shows the row masked. Assigning
            // IsChecked here does not raise Click, so a status read from the configuration is not
            // sent back as an update.
            if (MarketMakerProviderDataObj.Status == MarketMakerProviderStatus.Provided)
                buttonLiquidityToggle.IsChecked = true;
            else
                buttonLiquidityToggle.IsChecked = false;

            UpdateOffMaskState();
        }

        #endregion Public Methods    

        #region Event Handlers

        private void OnLiquidityToggleButtonClicked(object sender, RoutedEventArgs e)
        {
            // ToggleButton flips IsChecked before it raises Click, so the mask and the listeners
            // both see the new state.
            UpdateOffMaskState();
            if (this.LiquidityButtonStatusChanged != null)
            {
                LiquidityButtonStatusChanged(this, new EventArgs());
            }
        }

        #endregion Event Handlers

        #region Non-Public Methods
        string GetDisplayOrgName()
        {
            string OrgDisplayName = provider;

            // Shortens to the session's display length. For example, with length 10,
            // "ABCDEFGHIJKL" becomes "ABCDEFGHIJ"; null, empty or shorter names pass through
            // unchanged.
            if (!string.IsNullOrEmpty(provider) && provider.Length > GlobalData.SessionControlParameters.ProviderNameDisplayLength)
                OrgDisplayName = provider.Substring(0, GlobalData.SessionControlParameters.ProviderNameDisplayLength);

            return OrgDisplayName;
        }

        void Initialize()
        {
            bidControl = bidPriceControl;
            offerControl = offerPriceControl;
            if (bidControl != null && offerControl != null)
            {
                bidControl.SetTheme(FXPriceControlBasicThemes.Big4XLarge);
                offerControl.SetTheme(FXPriceControlBasicThemes.Big4XLarge);
            }
            buttonLiquidityToggle.Click += new RoutedEventHandler(OnLiquidityToggleButtonClicked);
        }

        void UpdateRate(FXPriceControlBasicBase FXPriceControlBasicBaseObj, MarketMakerDataSrcRate DataSrcRate)
        {
            if (FXPriceControlBasicBaseObj == null)
                return;

            // A missing rate on one side clears only that side's control.
            if (DataSrcRate == null)
            {
                FXPriceControlBasicBaseObj.ClearPrice();
                return;
            }

            FXPriceControlBasicBaseObj.BigFigure = DataSrcRate.DisplayBigFigure;
            FXPriceControlBasicBaseObj.Pips = DataSrcRate.DisplayPips;
            FXPriceControlBasicBaseObj.FractionalPips = DataSrcRate.DisplayFractionalPips;
        }

        void UpdateOffMaskState()
        {
            if (buttonLiquidityToggle.IsChecked == true)
                offMask.Visibility = Visibility.Collapsed;
            else
                offMask.Visibility = Visibility.Visible;
        }

        void UpdateProvider()
        {
            // A null or empty name leaves the previous logo and text in place.
            if (string.IsNullOrEmpty(provider))
                return;

            // The logo resource key is the provider name in upper case.
            this.SetProviderLogo(provider.ToUpper());
            this.textBlockProvider.Text = GetDisplayOrgName();
        }

        #endregion // Non-Public Methods
    }
}
