/*
 * Shows one price quote as a WPF control whose text blocks are filled through string properties
 * that override the base class. Theme brushes come from application resources. UpdateTheme applies
 * them and ends in UpdateBackground, which the mouse enter and leave handlers also call, so the
 * hover flag and TradingDisabled together pick the border background. A left click raises an order
 * request through NotifyOrderRequest, depending on the single-click dealing option. UpdateLayout
 * shows or collapses the spot rate and outright points rows according to the trade type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXOfferPriceControlOutright.xaml
    /// </summary>
    public partial class FXOfferPriceControlOutright : FXRFSPriceControlBase
    {
        /// <summary>
        /// Hover state kept between events, so that UpdateBackground can choose a brush when it
        /// runs from UpdateTheme and not only from the mouse handlers.
        /// </summary>
        bool mouseIsOver;

        public FXOfferPriceControlOutright(string UniqueId, bool BidControl, int IndexAtBook)
            : base(UniqueId, BidControl, IndexAtBook)
        {
            // Builds the XAML elements; every property below reads or writes those elements, so
            // they must exist before any value is assigned.
            this.InitializeComponent();
        }

        #region Properties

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

        /// <summary>
        /// The raw mid value is kept here rather than in a text block because UpdateMidRatePips
        /// splits it across two blocks for display.
        /// </summary>
        string midRateText;
        public override string MidRate
        {
            get { return midRateText; }
            set
            {
                midRateText = value;
                UpdateMidRatePips();
            }
        }

        public override string OutrightPoints
        {
            get { return outrightPointsTextBlock.Text; }
            set { outrightPointsTextBlock.Text = value; }
        }

        public override string BigFigure
        {
            get { return this.bigFigureTextBlock.Text; }
            set { bigFigureTextBlock.Text = value; }
        }

        public override string Pips
        {
            get { return this.pipsTextBlock.Text; }
            set { pipsTextBlock.Text = value; }
        }

        public override string FractionalPips
        {
            get { return this.fractionalPipsTextBlock.Text; }
            set { fractionalPipsTextBlock.Text = value; }
        }

        /// <summary>
        /// Write-only, and shown only through the two arrow visibilities; any enum value not listed
        /// leaves both arrows as they were.
        /// </summary>
        public override BrameVan.Portable.GlobalData.PriceMovementIndicators PriceMovementIndicator
        {
            set
            {
                switch(value)
                {
                    case BrameVan.Portable.GlobalData.PriceMovementIndicators.None:
                        priceUpIndicator.Visibility = Visibility.Collapsed;
                        priceDownIndicator.Visibility = Visibility.Collapsed;
                        break;

                    case BrameVan.Portable.GlobalData.PriceMovementIndicators.Up:
                        priceUpIndicator.Visibility = Visibility.Visible;
                        priceDownIndicator.Visibility = Visibility.Collapsed;
                        break;

                    case BrameVan.Portable.GlobalData.PriceMovementIndicators.Down:
                        priceUpIndicator.Visibility = Visibility.Collapsed;
                        priceDownIndicator.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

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

        #endregion

        #region Protcted Methods

        protected override void InitializeGraphicsObjects()
        {
            // With trading disabled, both brushes are the same resource, so hovering causes no
            // visible change.
            if (TradingDisabled)
                normalBackgroundColor = highlightBackgroundColor = Application.Current.Resources["ropcBackground"] as SolidColorBrush;

            else
            {
                // The `as` cast yields null if the resource is not a SolidColorBrush, which would
                // leave the background empty.
                normalBackgroundColor = Application.Current.Resources["pcRFSOfferBackground"] as SolidColorBrush;
                highlightBackgroundColor = Application.Current.Resources["pcRFSOfferHighlightColor"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// Handlers are removed before being added, so a repeated call leaves each handler attached
        /// once; removing a handler that was never attached does nothing.
        /// </summary>
        protected override void ConnectToEvents()
        {
            try
            {
                ControlBorder.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                this.GotFocus -= OnGotFocus;
                this.LostFocus -= OnLostFocus;
                this.MouseEnter -= OnMouseEnter;
                this.MouseLeave -= OnMouseLeave;
            }

            finally
            {
                // Placed in finally so that the handlers are attached again even if a removal
                // throws.
                ControlBorder.MouseLeftButtonDown += OnMouseLeftButtonDown;
                this.GotFocus += OnGotFocus;
                this.LostFocus += OnLostFocus;
                this.MouseEnter += OnMouseEnter;
                this.MouseLeave += OnMouseLeave;
            }
        }

        protected override void UpdateTheme()
        {
            ControlBorder.Background = Application.Current.Resources["pcRFSOfferBackground"] as SolidColorBrush;
            providerRowBackground.Background = Application.Current.Resources["pcRFSOfferProviderRowBackground"] as SolidColorBrush;
            providerTextBlock.Foreground = Application.Current.Resources["pcRFSOfferProviderForeground"] as SolidColorBrush;
            midRateLabelTextBlock.Foreground = Application.Current.Resources["pcRFSOfferMidPointsLabelForeground"] as SolidColorBrush;
            midRatePipsTextBlock.Foreground = Application.Current.Resources["pcRFSOfferMidPointsValueForeground"] as SolidColorBrush;
            midRateFractionalPipsTextBlock.Foreground = Application.Current.Resources["pcRFSOfferMidPointsValueForeground"] as SolidColorBrush;
            outrightPointsTextBlock.Foreground = Application.Current.Resources["pcRFSOfferOutrightPointsForeground"] as SolidColorBrush;
            bigFigureTextBlock.Foreground = Application.Current.Resources["pcRFSOfferBigFigureForeground"] as SolidColorBrush;
            pipsTextBlock.Foreground = Application.Current.Resources["pcRFSOfferPipsForeground"] as SolidColorBrush;
            fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcRFSOfferFractionalPipsForeground"] as SolidColorBrush;
            spotRateLabelTextBlock.Foreground = Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;
            spotRateTextBlock.Foreground = Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;
            outrightPointsLabelTextBlock.Foreground = Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;
            outrightPointsTextBlock.Foreground = Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;
            buyAmountLabelTextBlock.Foreground = Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;
            buyAmountTextBlock.Foreground = Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;
            sellAmountLabelTextBlock.Foreground = Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;
            sellAmountTextBlock.Foreground = Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;
            rfsDataSeparator.Fill = Application.Current.Resources["rfsDataSeparatorColor"] as SolidColorBrush;
            // Runs last, so the hover-dependent brush replaces the plain background set at the top
            // of this method.
            UpdateBackground();
        }

        /// <summary>
        /// Collapsed also gives up the layout space, rather than just hiding the text.
        /// </summary>
        public override void HideProviderName(bool Hide)
        {
            if (Hide)
                providerTextBlock.Visibility = Visibility.Collapsed;

            else
                providerTextBlock.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hide/Show Additional Data
        /// </summary>
        /// <param name="TradeType"></param>
        public override void UpdateLayout(BrameVan.Portable.GridAPI.TradeTypes TradeType)
        {
            // Each branch gives the four rows 0.5 star in total, either 0.25 star to each padding
            // row or 0.25 star to each data row, so the remaining rows keep their share of the
            // height.
            if (TradeType == BrameVan.Portable.GridAPI.TradeTypes.SPT || hideOutrightPoints)
            {
                rowSpotRate.Height = new GridLength(0, GridUnitType.Pixel);
                rowOutrightPoints.Height = new GridLength(0, GridUnitType.Pixel);
                rowPadding1.Height = new GridLength(0.25, GridUnitType.Star);
                rowPadding2.Height = new GridLength(0.25, GridUnitType.Star);
            }

            else
            {
                rowSpotRate.Height = new GridLength(0.25, GridUnitType.Star);
                rowOutrightPoints.Height = new GridLength(0.25, GridUnitType.Star);
                rowPadding1.Height = new GridLength(0, GridUnitType.Pixel);
                rowPadding2.Height = new GridLength(0, GridUnitType.Pixel);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Enter and leave both only flip the flag and repaint; the brush choice itself is made in
        /// UpdateBackground.
        /// </summary>
        void OnMouseEnter(object sender, MouseEventArgs e)
        {
            mouseIsOver = true;
            UpdateBackground();
        }

        void OnMouseLeave(object sender, MouseEventArgs e)
        {
            mouseIsOver = false;
            UpdateBackground();
        }

        void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Both thickness values come from the base class; focus changes only the border width,
            // never its colour.
            ControlBorder.BorderThickness = focussedBorderThickness;
        }

        void OnLostFocus(object sender, RoutedEventArgs e)
        {
            ControlBorder.BorderThickness = normalBorderThickness;
        }


        /// <summary>
        /// ClickCount is 1 on the first press and 2 on the second. With single-click dealing only
        /// the first press sends an order; without it only the second does. A third rapid press
        /// sends nothing.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ClickCount == 2)
            {
                if (!UserOptions.FXIOptionsObj.SingleClickDealing)
                    NotifyOrderRequest();
            }

            else if (e.ClickCount == 1)
            {
                if (UserOptions.FXIOptionsObj.SingleClickDealing)
                    NotifyOrderRequest();
            }
        }

        void UpdateBackground()
        {
            // Reads the brushes again on every repaint, so a change to TradingDisabled or to the
            // theme resources shows up at the next hover change.
            InitializeGraphicsObjects();
            if (mouseIsOver == true)
                ControlBorder.Background = highlightBackgroundColor;

            else
                ControlBorder.Background = normalBackgroundColor;
        }

        /// <summary>
        /// Splits the mid value after its second character. For example, "12.5" has length 4, so
        /// "12" goes to the pips block and ".5" to the fractional block. "45" or "7" goes wholly
        /// into the pips block with an empty fraction.
        /// </summary>
        void UpdateMidRatePips()
        {
            // A null or empty value also clears the "Mid" label, so the label appears only when
            // there is a value.
            if (string.IsNullOrEmpty(midRateText) == true)
            {
                midRateLabelTextBlock.Text = string.Empty;
                midRatePipsTextBlock.Text = string.Empty;
                midRateFractionalPipsTextBlock.Text = string.Empty;
            }

            else
            {
                string majorPips = midRateText;
                string fractionalPips = string.Empty;
                if (midRateText.Length > 2)
                {
                    majorPips = midRateText.Substring(0, 2);
                    fractionalPips = midRateText.Substring(2, midRateText.Length - 2);
                }
                midRateLabelTextBlock.Text = "Mid";
                midRatePipsTextBlock.Text = majorPips;
                midRateFractionalPipsTextBlock.Text = fractionalPips;
            }
        }
        #endregion
    }
}
