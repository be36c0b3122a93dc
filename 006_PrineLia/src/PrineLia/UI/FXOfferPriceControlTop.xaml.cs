/*
 * Code-behind for the top-of-book offer price cell. It shows the offer as big figure, pips and
 * fractional pips, together with provider, size, total size, value date, a buy label, up/down
 * movement arrows and an optional second price area, and it turns left clicks into order requests.
 * The cell has two palettes: normal offer styling and, while UserOrder is true, order styling that
 * collapses total size and turns off hover backgrounds. UpdateTheme is the central restyling path;
 * ApplyTheme, the UserOrder setter and the visibility flags feed into it. It ends in
 * UpdateBackground, which reloads brushes through InitializeGraphicsObjects. Whether one click or
 * two places an order depends on the single-click dealing user option.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    public partial class FXOfferPriceControlTop : FXPriceControlBase
    {
        /// <summary>
        /// True while the cell shows order styling; UpdateTheme, UpdateBackground,
        /// InitializeGraphicsObjects and UpdateProviderVisibility all branch on it.
        /// </summary>
        private bool userOrder;
        /// <summary>
        /// The caller's last HideTotalSize choice. It is kept separately because order mode
        /// collapses the total size, and ShowTotalSize must know whether to restore it afterwards.
        /// </summary>
        private bool displayTotalSize = true;
        /// <summary>
        /// The caller's last HideProviderName choice, applied through UpdateProviderVisibility.
        /// </summary>
        private bool displayProvider = true;
        private bool displayedOrder;
        /// <summary>
        /// Pointer-over state used by UpdateBackground to pick the highlight brush.
        /// </summary>
        private bool mouseIsOver;

        public FXOfferPriceControlTop(string UniqueId, bool BidControl, int IndexAtBook)
            : base(UniqueId, BidControl, IndexAtBook)
        {
            InitializeComponent();

            this.GotFocus += OnGotFocus;
            this.LostFocus += OnLostFocus;
        }

        /// <summary>
        /// Detaches before attaching so that repeated calls leave exactly one handler per event.
        /// Removing a handler that isn't attached does nothing, and a new delegate for the same
        /// method and instance matches the attached one. The finally block makes the reattach run
        /// even if a removal throws.
        /// </summary>
        protected override void ConnectToEvents()
        {
            try
            {
                tobPriceContainer.MouseLeftButtonDown -= new MouseButtonEventHandler(OnTOBMouseLeftButtonDown);
                ControlBorder.MouseLeftButtonDown -= new MouseButtonEventHandler(OnMouseLeftButtonDown);
            }
            finally
            {
                tobPriceContainer.MouseLeftButtonDown += new MouseButtonEventHandler(OnTOBMouseLeftButtonDown);
                ControlBorder.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            }
        }

        public override string BuySellText
        {
            get
            {
                return buyTextBlock.Text;
            }

            set
            {
                buyTextBlock.Text = value;
            }
        }

        public override string BigFigure
        {
            get
            {
                return bigFigureTextBlock.Text;
            }

            set
            {
                bigFigureTextBlock.Text = value;
            }
        }

        public override string Pips
        {
            get
            {
                return pipsTextBlock.Text;
            }

            set
            {
                pipsTextBlock.Text = value;
            }
        }

        public override string FractionalPips
        {
            get
            {
                return fractionalPipsTextBlock.Text;
            }

            set
            {
                fractionalPipsTextBlock.Text = value;
            }
        }

        public override string Provider
        {
            get
            {
                return providerTextBlock.Text;
            }

            set
            {
                providerTextBlock.Text = value;
            }
        }

        public override string Size
        {
            get
            {
                return sizeTextBlock.Text;
            }

            set
            {
                sizeTextBlock.Text = value;
            }
        }

        public override string TotalSize
        {
            get
            {
                return totalSizeTextBlock.Text;
            }

            set
            {
                totalSizeTextBlock.Text = value;
            }
        }

        public override string ValueDate
        {
            get
            {
                return valueDateTextBlock.Text;
            }

            set
            {
                valueDateTextBlock.Text = value;
            }
        }

        /// <summary>
        /// Setter-only. None hides both arrows, Up shows only the up arrow and Down shows only the
        /// down arrow; any other value leaves both arrows as they were.
        /// </summary>
        public override PriceMovementIndicators PriceMovementIndicator
        {
            set
            {
                switch (value)
                {
                    case PriceMovementIndicators.None:
                        {
                            priceUpIndicator.Visibility = System.Windows.Visibility.Collapsed;
                            priceDownIndicator.Visibility = System.Windows.Visibility.Collapsed;
                            break;
                        }
                    case PriceMovementIndicators.Up:
                        {
                            priceUpIndicator.Visibility = System.Windows.Visibility.Visible;
                            priceDownIndicator.Visibility = System.Windows.Visibility.Collapsed;
                            break;
                        }
                    case PriceMovementIndicators.Down:
                        {
                            priceUpIndicator.Visibility = System.Windows.Visibility.Collapsed;
                            priceDownIndicator.Visibility = System.Windows.Visibility.Visible;
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Text for the pips in the second price area, which EnableAdditionalPriceDisplay shows or
        /// collapses.
        /// </summary>
        public override string AdditionalPips
        {
            get
            {
                return tobPipsTextBlock.Text;
            }

            set
            {
                tobPipsTextBlock.Text = value;
            }
        }

        public override string AdditionalFractionalPips
        {
            get
            {
                return tobFractionalPipsTextBlock.Text;
            }

            set
            {
                tobFractionalPipsTextBlock.Text = value;
            }
        }

        public override double ControlHeight
        {
            get
            {
                return ControlBorder.ActualHeight;
            }
        }

        /// <summary>
        /// The setter restyles only when the value actually changes, so assigning the current value
        /// does nothing; a change runs UpdateTheme to switch between the offer and order palettes.
        /// </summary>
        public override bool UserOrder
        {
            get
            {
                return userOrder;
            }

            set
            {
                if (value != userOrder)
                {
                    userOrder = value;
                    UpdateTheme();
                }
            }
        }

        /// <summary>
        /// Shows or collapses the second price area and moves the size text to suit. The size is
        /// moved only while total size is hidden, because its slot is then free. When enabled, size
        /// goes to column 1, centred, with no margin; when disabled, it returns to column 0, left
        /// aligned with a 4-unit left margin. Call HideTotalSize first, because displayTotalSize is
        /// read at the time of this call.
        /// </summary>
        public override void EnableAdditionalPriceDisplay(bool Enable, bool DisplaySpread)
        {
            if (Enable == true)
            {
                tobPriceContainer.Visibility = System.Windows.Visibility.Visible;
                borderTOBPrice.Visibility = System.Windows.Visibility.Visible;

                // Without a spread, the second price is centred; with DisplaySpread true, its
                // alignment is left as it was.
                if (DisplaySpread == false)
                {
                    tobPriceViewBox.HorizontalAlignment = HorizontalAlignment.Center;
                    tobPriceTextBlock.TextAlignment = TextAlignment.Center;
                }

                if (displayTotalSize == false)
                {
                    Grid.SetColumn(sizeTextViewBox, 1);
                    sizeTextViewBox.HorizontalAlignment = HorizontalAlignment.Center;
                    sizeTextBlock.TextAlignment = TextAlignment.Center;
                    sizeTextBlock.Margin = new Thickness(0, 0, 0, 0);
                }
            }
            else
            {
                tobPriceContainer.Visibility = System.Windows.Visibility.Collapsed;
                borderTOBPrice.Visibility = System.Windows.Visibility.Collapsed;
                if (displayTotalSize == false)
                {
                    Grid.SetColumn(sizeTextViewBox, 0);
                    sizeTextViewBox.HorizontalAlignment = HorizontalAlignment.Left;
                    sizeTextBlock.TextAlignment = TextAlignment.Left;
                    sizeTextBlock.Margin = new Thickness(4, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Picks the normal and highlight brushes from resources. Order mode uses pcOrderBackground
        /// for both, and disabled trading uses the read-only brush for both, so hovering shows no
        /// change in either case. Otherwise ESP and RFS each get their own normal brush, while any
        /// other mode keeps the previous normal brush. In every enabled, non-order case the
        /// highlight is the offer highlight brush.
        /// </summary>
        protected override void InitializeGraphicsObjects()
        {
            if (userOrder == false)
            {
                if (TradingDisabled == true)
                {
                    normalBackgroundColor = highlightBackgroundColor = (Application.Current.Resources["ropcBackground"] as System.Windows.Media.SolidColorBrush);
                }
                else
                {
                    switch (PriceDisplayMode)
                    {
                        case PriceDisplayModes.ESP:
                            {
                                normalBackgroundColor = Application.Current.Resources["pcOfferBackground"] as System.Windows.Media.SolidColorBrush;
                                break;
                            }
                        case PriceDisplayModes.RFS:
                            {
                                normalBackgroundColor = Application.Current.Resources["pcFAOfferBackground"] as System.Windows.Media.SolidColorBrush;
                                break;
                            }
                        default:
                            break;
                    }
                    highlightBackgroundColor = Application.Current.Resources["pcOfferHighlightColor"] as System.Windows.Media.SolidColorBrush;
                }
            }
            else
            {
                normalBackgroundColor = highlightBackgroundColor = (Application.Current.Resources["pcOrderBackground"] as System.Windows.Media.SolidColorBrush);
            }
        }

        /// <summary>
        /// No-op for this cell: the requested height change is ignored.
        /// </summary>
        public override void UpdateAspectRatio(bool IncreaseHeight)
        {
        }

        public override void DisplayBuySellLabels(bool Display)
        {
            // Collapsed rather than hidden, so the buy label gives up its layout space.
            buyTextBlock.Visibility = Display ? Visibility.Visible : Visibility.Collapsed;  
        }

        public override void HideSize(bool Hide)
        {
            if (Hide == true)
            {
                sizeTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                sizeTextBlock.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Records the choice before applying it, so ShowTotalSize can honour it after order mode
        /// ends. Visibility is set immediately even in order mode; the next UpdateTheme in order
        /// mode collapses the total size again.
        /// </summary>
        public override void HideTotalSize(bool Hide)
        {
            displayTotalSize = !Hide;

            if (Hide == true)
            {
                totalSizeTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                totalSizeTextBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Sets the second-price and buy-label brushes shared by both palettes, then defers to
        /// UpdateTheme for the colours that depend on userOrder.
        /// </summary>
        public override void ApplyTheme()
        {
            borderTOBPrice.Background = Application.Current.Resources["pgTOBPriceBackground"] as System.Windows.Media.Brush;
            tobPriceContainer.Background = Application.Current.Resources["pgTOBPriceBackground"] as System.Windows.Media.Brush;

            tobPipsTextBlock.Foreground = Application.Current.Resources["pgTOBBidPipsForeground"] as System.Windows.Media.Brush;
            tobFractionalPipsTextBlock.Foreground = Application.Current.Resources["pgTOBFractionalPipsForeground"] as System.Windows.Media.Brush;
            buyTextBlock.Foreground = Application.Current.Resources["pcBuyTextForeground"] as System.Windows.Media.Brush;

            UpdateTheme();
        }

        /// <summary>
        /// Stores the flag and lets UpdateProviderVisibility decide, because order mode also
        /// affects whether the provider may be shown.
        /// </summary>
        public override void HideProviderName(bool Hide)
        {
            displayProvider = !Hide;
            UpdateProviderVisibility();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            mouseIsOver = true;
            UpdateBackground();
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            mouseIsOver = false;
            UpdateBackground();
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            ControlBorder.BorderThickness = focussedBorderThickness;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            ControlBorder.BorderThickness = normalBorderThickness;
        }

        /// <summary>
        /// Returns true for clicks to ignore, meaning any point above the bottom of the header row.
        /// Example: with a 20-unit header row, a click at Y = 12 is filtered out and one at Y = 25
        /// goes on to dealing.
        /// </summary>
        protected override bool FilterClick(System.Windows.Point Pt)
        {
            if (Pt.Y < headerRow.ActualHeight)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The position is taken relative to the element that raised the event, which is the frame
        /// FilterClick compares against the header height.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point clickPoint = e.GetPosition(sender as UIElement);

            if (FilterClick(clickPoint) == true)
            {
                return;
            }

            // With single-click dealing off, only the second click of a double click requests an
            // order; with it on, only a first click does. Example: a double click with the option
            // on deals on its first press (ClickCount 1) and ignores the second (ClickCount 2), so
            // one request is made. Counts above 2 never deal.
            if (e.ClickCount == 2)
            {
                if (UserOptions.FXIOptionsObj.SingleClickDealing == false)
                {
                    NotifyOrderRequest();
                }
            }
            else if (e.ClickCount == 1)
            {
                if (UserOptions.FXIOptionsObj.SingleClickDealing == true)
                {
                    NotifyOrderRequest();
                }
            }
        }

        /// <summary>
        /// Collapses the total size unconditionally, unlike the public overload, and leaves
        /// displayTotalSize untouched so the caller's choice survives order mode.
        /// </summary>
        private void HideTotalSize()
        {
            totalSizeTextBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Restores total size only if the caller hasn't asked for it to be hidden.
        /// </summary>
        private void ShowTotalSize()
        {
            if (displayTotalSize == true)
            {
                totalSizeTextBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Three outcomes: flag off collapses the provider; flag on in offer mode shows it; flag on
        /// in order mode leaves the current visibility untouched, so a provider that was hidden
        /// stays hidden and one that was shown stays shown.
        /// </summary>
        private void UpdateProviderVisibility()
        {
            if (displayProvider == true)
            {
                if (userOrder == false)
                {
                    providerTextBlock.Visibility = Visibility.Visible;
                }
            }
            else
            {
                providerTextBlock.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Applies the offer or order palette, adjusts total size and provider visibility, then
        /// calls UpdateBackground. In offer mode, UpdateBackground replaces the background set here
        /// with the hover-aware brush; in order mode it returns early, so the order background
        /// stays. The order palette leaves the total size and value date foregrounds unchanged. Any
        /// exception thrown here is swallowed, so styling may stop part way without an error
        /// reaching the caller.
        /// </summary>
        private void UpdateTheme()
        {
            try
            {
                if (userOrder == false)
                {
                    ControlBorder.BorderBrush = Application.Current.Resources["pcOfferFocussedBorder"] as System.Windows.Media.Brush;
                    ControlBorder.Background = Application.Current.Resources["pcOfferBackground"] as System.Windows.Media.SolidColorBrush;

                    providerRowBackground.Background = Application.Current.Resources["pcOfferProviderRowBackground"] as System.Windows.Media.SolidColorBrush;

                    totalSizeTextBlock.Foreground = Application.Current.Resources["pcOfferTotalSizeForeground"] as System.Windows.Media.SolidColorBrush;
                    sizeTextBlock.Foreground = Application.Current.Resources["pcOfferSizeForeground"] as System.Windows.Media.SolidColorBrush;
                    providerTextBlock.Foreground = Application.Current.Resources["pcOfferProviderForeground"] as System.Windows.Media.SolidColorBrush;
                    valueDateTextBlock.Foreground = Application.Current.Resources["pcOfferValueDateForeground"] as System.Windows.Media.SolidColorBrush;

                    bigFigureTextBlock.Foreground = Application.Current.Resources["pcOfferBigFigureForeground"] as System.Windows.Media.SolidColorBrush;
                    pipsTextBlock.Foreground = Application.Current.Resources["pcOfferPipsForeground"] as System.Windows.Media.SolidColorBrush;
                    fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcOfferFractionalPipsForeground"] as System.Windows.Media.SolidColorBrush;

                    ShowTotalSize();
                    UpdateProviderVisibility();
                }
                else
                {
                    ControlBorder.BorderBrush = Application.Current.Resources["pcOrderBackground"] as System.Windows.Media.Brush;
                    ControlBorder.Background = Application.Current.Resources["pcOrderBackground"] as System.Windows.Media.SolidColorBrush;

                    providerRowBackground.Background = Application.Current.Resources["pcOrderProviderRowBackground"] as System.Windows.Media.SolidColorBrush;

                    sizeTextBlock.Foreground = Application.Current.Resources["pcOrderSizeForeground"] as System.Windows.Media.SolidColorBrush;
                    providerTextBlock.Foreground = Application.Current.Resources["pcOrderProviderForeground"] as System.Windows.Media.SolidColorBrush;

                    bigFigureTextBlock.Foreground = Application.Current.Resources["pcOrderBigFigureForeground"] as System.Windows.Media.SolidColorBrush;
                    pipsTextBlock.Foreground = Application.Current.Resources["pcOrderPipsForeground"] as System.Windows.Media.SolidColorBrush;
                    fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcOrderFractionalPipsForeground"] as System.Windows.Media.SolidColorBrush;

                    HideTotalSize();
                    UpdateProviderVisibility();
                }

                UpdateBackground();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Skipped in order mode so that hovering never replaces the order background. Otherwise it
        /// reloads the brushes first, so theme or trading changes take effect on the next hover.
        /// </summary>
        private void UpdateBackground()
        {
            if (userOrder == true)
            {
                return;
            }

            InitializeGraphicsObjects();

            if (mouseIsOver == true)
            {
                ControlBorder.Background = highlightBackgroundColor;
            }
            else
            {
                ControlBorder.Background = normalBackgroundColor;
            }
        }

        /// <summary>
        /// Marking the press handled stops the routed event here, so handlers on enclosing elements
        /// that skip handled events don't run for clicks on the second price area.
        /// </summary>
        private void OnTOBMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
