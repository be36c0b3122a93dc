/*
 * Shows one bid-side price cell of a swap depth view as a WPF control, with the provider name and
 * swap points in text blocks and the other price properties kept as plain values. ConnectToEvents
 * wires mouse and focus handlers. Hovering swaps the border background between a normal brush and
 * a highlight brush, and both brushes are re-read from the application resources on each change. A
 * double click, or a single click when single-click dealing is on, raises NotifyOrderRequest.
 */
using System.Windows;
using System.Windows.Input;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXBidPriceControlDepthSwap.xaml
    /// </summary>
    public partial class FXBidPriceControlDepthSwap : FXRFSPriceControlBase
    {
        #region private data
        /// <summary>
        /// Set by OnMouseEnter and OnMouseLeave and read by UpdateBackground to choose the
        /// highlight or normal brush.
        /// </summary>
        private bool mouseIsOver = false;
        #endregion //private data

        #region constructor
        public FXBidPriceControlDepthSwap(string UniqueId, bool BidControl, int IndexAtBook)
            : base(UniqueId, BidControl, IndexAtBook)
        {
            // Loads the XAML-named elements, so providerTextBlock, swapPointsTextBlock and
            // ControlBorder exist only after this call.
            this.InitializeComponent();
        }
        #endregion //constructor

        #region public properties
        /// <summary>
        /// The text block itself holds the value, so the getter returns exactly what is on screen.
        /// </summary>
        public override string Provider
        {
            get { return providerTextBlock.Text; }
            set { providerTextBlock.Text = value; }
        }

        public override string SwapPoints
        {
            get { return swapPointsTextBlock.Text; }
            set { swapPointsTextBlock.Text = value; }
        }

        /// <summary>
        /// This control has no movement indicators, so any value set here is discarded.
        /// </summary>
        public override PriceMovementIndicators PriceMovementIndicator
        {
            set { }
        }

        /// <summary>
        /// These values sit in backing fields and this class never writes them to any text block.
        /// </summary>
        public override string SpotRate { get; set; }
        public override string NearPoints { get; set; }
        public override string FarPoints { get; set; }
        public override string BuyAmount { get; set; }
        public override string SellAmount { get; set; }
        public override string FarBuyAmount { get; set; }
        public override string FarSellAmount { get; set; }
        #endregion //public properties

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
            // This sets the normal bid brush straight away and does not consult mouseIsOver or
            // TradingDisabled.
            ControlBorder.Background = Application.Current.Resources["pcRFSBidBackground"] as System.Windows.Media.SolidColorBrush;

            providerTextBlock.Foreground = Application.Current.Resources["pcRFSBidProviderForeground"] as System.Windows.Media.SolidColorBrush;
            swapPointsTextBlock.Foreground = Application.Current.Resources["pcRFSBidSwapPointsForeground"] as System.Windows.Media.SolidColorBrush;
        }
        #endregion //base class overrides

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

        /// <summary>
        /// With SingleClickDealing on, a double click arrives as ClickCount 1 and then 2; the first
        /// raises the order and the second is ignored. With it off, only the ClickCount 2 event
        /// raises it. Any other count does nothing.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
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
            // theme resources takes effect on the next hover change.
            InitializeGraphicsObjects();

            if (mouseIsOver)
                ControlBorder.Background = highlightBackgroundColor;
            else
                ControlBorder.Background = normalBackgroundColor;
        }

        #endregion //private methods
    }
}
