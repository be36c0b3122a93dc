/*
 * Shows one bid-side outright price cell as a WPF control: provider name, the rate split into big
 * figure, pips and fractional pips, up and down movement arrows, a mid value, and optional spot
 * rate, outright points and buy and sell amount rows. Most properties read and write their text
 * blocks directly, while MidRate is kept in a field and split into two text blocks by
 * UpdateMidRatePips. UpdateLayout shows or hides the extra rows by grid row height. Hovering
 * switches the border between normal and highlight brushes, both re-read from the application
 * resources on each change. A double click, or a single click when single-click dealing is on,
 * raises NotifyOrderRequest.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXBidPriceControlOutright.xaml
    /// </summary>
    public partial class FXBidPriceControlOutright : FXRFSPriceControlBase
    {
        #region private data
        /// <summary>
        /// The raw mid value as last set; the split form shown on screen is built from it.
        /// </summary>
        private string midRateText;
        /// <summary>
        /// Set by OnMouseEnter and OnMouseLeave and read by UpdateBackground to choose the
        /// highlight or normal brush.
        /// </summary>
        private bool mouseIsOver = false;
        #endregion //private data

        #region constructor
        public FXBidPriceControlOutright(string UniqueId, bool BidControl, int IndexAtBook)
            : base(UniqueId, BidControl, IndexAtBook)
        {
            // Loads the XAML-named elements, so the text blocks, grid rows and indicators exist
            // only after this call.
            this.InitializeComponent();
        }
        #endregion //constructor

        #region public properties

        /// <summary>
        /// These properties keep no fields; the text blocks hold the values, so each getter returns
        /// what is on screen.
        /// </summary>
        public override string Provider
        {
            get { return providerTextBlock.Text; }
            set { providerTextBlock.Text = value; }
        }

        public override string SpotRate
        {
            get { return spotRateTextBlock.Text; }
            set { spotRateTextBlock.Text = value; }
        }

        public override string MidRate
        {
            get { return midRateText; }
            // The field is set before the display refresh, because UpdateMidRatePips reads
            // midRateText.
            set { midRateText = value; UpdateMidRatePips(); }
        }

        public override string OutrightPoints
        {
            get { return outrightPointsTextBlock.Text; }
            set { outrightPointsTextBlock.Text = value; }
        }

        public override string BigFigure
        {
            get { return bigFigureTextBlock.Text; }
            set { bigFigureTextBlock.Text = value; }
        }

        public override string Pips
        {
            get { return pipsTextBlock.Text; }
            set { pipsTextBlock.Text = value; }
        }

        public override string FractionalPips
        {
            get { return fractionalPipsTextBlock.Text; }
            set { fractionalPipsTextBlock.Text = value; }
        }

        /// <summary>
        /// Only one arrow is visible at a time, and NoChange collapses both. A value that matches
        /// none of the cases leaves both arrows as they were.
        /// </summary>
        public override PriceMovementIndicators PriceMovementIndicator
        {
            set
            {
                switch (value)
                {
                    case PriceMovementIndicators.NoChange:
                        priceUpIndicator.Visibility = Visibility.Collapsed;
                        priceDownIndicator.Visibility = Visibility.Collapsed;
                        break;
                    case PriceMovementIndicators.Up:
                        priceUpIndicator.Visibility = Visibility.Visible;
                        priceDownIndicator.Visibility = Visibility.Collapsed;
                        break;
                    case PriceMovementIndicators.Down:
                        priceUpIndicator.Visibility = Visibility.Collapsed;
                        priceDownIndicator.Visibility = Visibility.Visible;
                        break;
                }
            }
        }
        #endregion //public properties

        #region public methods
        #region base class overrides
        /// <summary>
        /// These amounts fill the buy and sell rows of the additional data area.
        /// </summary>
        public override string BuyAmount
        {
            get { return buyAmountTextBlock.Text; }
            set { buyAmountTextBlock.Text = value; }
        }
        public override string SellAmount
        {
            get { return sellAmountTextBlock.Text; }
            set { sellAmountTextBlock.Text = value; }
        }
        #endregion //base class overrides
        #endregion //public methods
   
        #region private methods

        #region base class overrides
        /// <summary>
        /// initialize all brushes and other drawing objects from the current
        /// theme
        /// </summary>
        protected override void InitializeGraphicsObjects()
        {
            // With trading disabled both brushes are the same resource, so hovering causes no
            // visible change.
            if (TradingDisabled)
            {
                normalBackgroundColor = highlightBackgroundColor = Application.Current.Resources["ropcBackground"] as System.Windows.Media.SolidColorBrush;
            }
            else
            {
                normalBackgroundColor = Application.Current.Resources["pcRFSBidBackground"] as System.Windows.Media.SolidColorBrush;
                highlightBackgroundColor = Application.Current.Resources["pcRFSBidHighlightColor"] as System.Windows.Media.SolidColorBrush;
            }
        }
        /// <summary>
        /// This method gets called from the constructor to install event
        /// handlers.
        /// </summary>
        protected override void ConnectToEvents()
        {
            try
            {
                // Removing each handler first means a repeated call leaves one subscription rather
                // than two; removing a handler that is not attached does nothing.
                ControlBorder.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                this.GotFocus -= OnGotFocus;
                this.LostFocus -= OnLostFocus;

                this.MouseEnter -= OnMouseEnter;
                this.MouseLeave -= OnMouseLeave;
            }
            finally
            {
                ControlBorder.MouseLeftButtonDown += OnMouseLeftButtonDown;
                this.GotFocus += OnGotFocus;
                this.LostFocus += OnLostFocus;

                this.MouseEnter += OnMouseEnter;
                this.MouseLeave += OnMouseLeave;
            }
        }

        /// <summary>
        /// called when a new theme is installed, so that all brushes and fonts can be refreshed
        /// directly in the control elements.
        /// </summary>
        protected override void UpdateTheme()
        {
            // background
            ControlBorder.Background = Application.Current.Resources["pcRFSBidBackground"] as System.Windows.Media.SolidColorBrush;

            // provider
            providerRowBackground.Background = Application.Current.Resources["pcRFSBidProviderRowBackground"] as System.Windows.Media.SolidColorBrush;
            // Each foreground brush is cast with as, so a resource of another type yields null.
            providerTextBlock.Foreground = Application.Current.Resources["pcRFSBidProviderForeground"] as System.Windows.Media.SolidColorBrush;

            // mid rate
            midRateLabelTextBlock.Foreground = Application.Current.Resources["pcRFSBidMidPointsLabelForeground"] as System.Windows.Media.SolidColorBrush;
            midRatePipsTextBlock.Foreground = Application.Current.Resources["pcRFSBidMidPointsValueForeground"] as System.Windows.Media.SolidColorBrush;
            midRateFractionalPipsTextBlock.Foreground = Application.Current.Resources["pcRFSBidMidPointsValueForeground"] as System.Windows.Media.SolidColorBrush;

            // outright points
            outrightPointsTextBlock.Foreground = Application.Current.Resources["pcRFSBidOutrightPointsForeground"] as System.Windows.Media.SolidColorBrush;

            // big figures
            bigFigureTextBlock.Foreground = Application.Current.Resources["pcRFSBidBigFigureForeground"] as System.Windows.Media.SolidColorBrush;
            pipsTextBlock.Foreground = Application.Current.Resources["pcRFSBidPipsForeground"] as System.Windows.Media.SolidColorBrush;
            fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcRFSBidFractionalPipsForeground"] as System.Windows.Media.SolidColorBrush;

            // spot rate
            spotRateLabelTextBlock.Foreground = Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as System.Windows.Media.SolidColorBrush;
            spotRateTextBlock.Foreground = Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as System.Windows.Media.SolidColorBrush;

            // outright points
            outrightPointsLabelTextBlock.Foreground = Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as System.Windows.Media.SolidColorBrush;
            // This second assignment to outrightPointsTextBlock.Foreground is the one that remains
            // after the method runs.
            outrightPointsTextBlock.Foreground = Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as System.Windows.Media.SolidColorBrush;

            // buy amount points
            buyAmountLabelTextBlock.Foreground = Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as System.Windows.Media.SolidColorBrush;
            buyAmountTextBlock.Foreground = Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as System.Windows.Media.SolidColorBrush;

            // sell amount points
            sellAmountLabelTextBlock.Foreground = Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as System.Windows.Media.SolidColorBrush;
            sellAmountTextBlock.Foreground = Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as System.Windows.Media.SolidColorBrush;

            rfsDataSeparator.Fill = Application.Current.Resources["rfsDataSeparatorColor"] as System.Windows.Media.SolidColorBrush;

            // Re-reads the brushes and reapplies the hover or normal background, replacing the
            // brush set on ControlBorder at the top of this method.
            UpdateBackground();
        }
        #endregion //base class overrides

        public override void HideProviderName(bool Hide)
        {
            // Collapsed also frees the text block's layout space, which Hidden would keep.
            providerTextBlock.Visibility = Hide ? Visibility.Collapsed : Visibility.Visible;
        }

        public override void UpdateLayout(TradeTypes TradeType)
        {
            // hideOutrightPoints comes from the base class; when it is set, the extra rows are
            // hidden even for non-spot trades.
            if (TradeType == TradeTypes.SPOT || hideOutrightPoints)
            {
                // Hiding "Spot Reference" and "Swap Points" rows.
                rowSpotRate.Height = new GridLength(0);
                rowOutrightPoints.Height = new GridLength(0);

                // Showing the padding rows.
                rowPadding1.Height = new GridLength(0.25, GridUnitType.Star);
                // In both branches the four rows add up to 0.5 star (two rows at 0.25 each), so
                // the other rows keep the same share of the height.
                rowPadding2.Height = new GridLength(0.25, GridUnitType.Star);
            }
            else
            {
                // Showing "Spot Reference" and "Swap Points" rows.
                rowSpotRate.Height = new GridLength(0.25, GridUnitType.Star);
                // Non-spot trades show these two rows in place of the padding rows.
                rowOutrightPoints.Height = new GridLength(0.25, GridUnitType.Star);

                // Hiding the padding rows.
                rowPadding1.Height = new GridLength(0); ;
                rowPadding2.Height = new GridLength(0); ;
            }
        }
        #region control events

        /// <summary>
        /// Each hover change also re-reads the brushes through UpdateBackground.
        /// </summary>
        private void OnMouseEnter(object sender, RoutedEventArgs e)
        {
            mouseIsOver = true;
            UpdateBackground();
        }

        private void OnMouseLeave(object sender, RoutedEventArgs e)
        {
            mouseIsOver = false;
            UpdateBackground();
        }

        /// <summary>
        /// The border thickness marks focus; the thickness values come from the base class.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            ControlBorder.BorderThickness = focussedBorderThickness;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            ControlBorder.BorderThickness = normalBorderThickness;
        }
        
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With SingleClickDealing on, a double click arrives as ClickCount 1 and then 2; the
            // first raises the order and the second is ignored. With it off, only the ClickCount 2
            // event raises it. Any other count does nothing.
            if (e.ClickCount == 2)
            {
                if (!UserOptions.FXIOptionsObj.SingleClickDealing)
                    NotifyOrderRequest();
            }
            else if (e.ClickCount == 1 && UserOptions.FXIOptionsObj.SingleClickDealing)
            {
                NotifyOrderRequest();
            }
        }
        #endregion //control events

        private void UpdateBackground()
        {
            // The brushes are reloaded on every call, so a change to TradingDisabled or to the
            // theme resources takes effect on the next hover or theme update.
            InitializeGraphicsObjects();

            if (mouseIsOver)
                ControlBorder.Background = highlightBackgroundColor;
            else
                ControlBorder.Background = normalBackgroundColor;
        }

        private void UpdateMidRatePips()
        {
            // A null or empty value also clears the label, so nothing of the mid row is shown.
            if (String.IsNullOrEmpty(midRateText))
            {
                midRateLabelTextBlock.Text = String.Empty;
                midRatePipsTextBlock.Text = String.Empty;
                midRateFractionalPipsTextBlock.Text = String.Empty;
            }
            else
            {
                string pips = midRateText;
                string fractionalPips = string.Empty;

                // The first two characters go to the pips block and the rest to the fractional
                // block: "1234" gives "12" and "34". A value of two characters or fewer is shown
                // whole as pips with no fractional part, so "5" gives "5" and "".
                if (midRateText.Length > 2)
                {
                    pips = midRateText.Substring(0, 2);
                    fractionalPips = midRateText.Substring(2, midRateText.Length - 2);
                }

                // The label appears only when there is a value, and UpdateMidRatePips clears it
                // again for an empty one.
                midRateLabelTextBlock.Text = "Mid";
                midRatePipsTextBlock.Text = pips;
                midRateFractionalPipsTextBlock.Text = fractionalPips;
            }
        }
        #endregion //private methods  
    }
}
