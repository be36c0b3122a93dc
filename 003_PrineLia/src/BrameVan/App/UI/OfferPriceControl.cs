/*
 * Drives a clickable offer price tile, mirroring the bid tile except that its enabled state reads
 * the pcOffer resource keys. Setting BuySellText, BigFigure, Pips or FractionalPips writes
 * directly to a text block. ApplyTheme colours the border and price blocks from the application
 * resources. InitializeGraphicsObjects prepares the normal and highlight background brushes that
 * UpdateBackground chooses between using mouseIsOver. Focus events swap the border thickness, and
 * once ConnectToEvents has run, a left-button press on the border passes its click count to
 * NotifyOrderRequest.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace PrineLia.UI
{
    public partial class OfferPriceControl
    {
        /// <summary>
        /// No value is stored here: the getter returns the text block's current Text, so whatever
        /// was last written to the block is what comes back.
        /// </summary>
        public override string BuySellText
        {
            get
            {
                return buySellTextBlock.Text;
            }
            set
            {
                buySellTextBlock.Text = value;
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

        /// <summary>
        /// The named text blocks and ControlBorder exist only after InitializeComponent, so every
        /// other member depends on this call having completed.
        /// </summary>
        public OfferPriceControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Used to apply any theme changes to this price control instance.
        /// </summary>
        public override void ApplyTheme()
        {
            // TradingDisabled selects the ropc keys, which the bid control also uses, so disabled
            // tiles share one look; a key that is absent or not a SolidColorBrush gives null
            // through the `as` cast.
            if (this.TradingDisabled)
            {
                this.ControlBorder.Background = System.Windows.Application.Current.Resources["ropcBackground"] as System.Windows.Media.SolidColorBrush;
                this.bigFigureTextBlock.Foreground = System.Windows.Application.Current.Resources["ropcBigFigureForeground"] as System.Windows.Media.SolidColorBrush;
                this.pipsTextBlock.Foreground = System.Windows.Application.Current.Resources["ropcPipsForeground"] as System.Windows.Media.SolidColorBrush;
                this.fractionalPipsTextBlock.Foreground = System.Windows.Application.Current.Resources["ropcFractionalPipsForeground"] as System.Windows.Media.SolidColorBrush;
            }
            else
            {
                // Offer-specific keys give an enabled tile its own palette; buySellTextBlock is
                // left out and keeps its existing foreground.
                this.ControlBorder.Background = System.Windows.Application.Current.Resources["pcOfferBackground"] as System.Windows.Media.SolidColorBrush;
                this.bigFigureTextBlock.Foreground = System.Windows.Application.Current.Resources["pcOfferBigFigureForeground"] as System.Windows.Media.SolidColorBrush;
                this.pipsTextBlock.Foreground = System.Windows.Application.Current.Resources["pcOfferPipsForeground"] as System.Windows.Media.SolidColorBrush;
                this.fractionalPipsTextBlock.Foreground = System.Windows.Application.Current.Resources["pcOfferFractionalPipsForeground"] as System.Windows.Media.SolidColorBrush;
            }
        }

        /// <summary>
        /// Connect to any user events raised by this instance
        /// </summary>
        protected override void ConnectToEvents()
        {
            try
            {
                // Removing a handler that is not attached is a no-op, so this order leaves exactly
                // one subscription however many times the method is called; finally makes sure the
                // add runs.
                this.ControlBorder.MouseLeftButtonDown -= this.OnMouseLeftButtonDown;
            }
            finally
            {
                this.ControlBorder.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Load the graphics objects (mouse over and mouse out).
        /// </summary>
        protected override void InitializeGraphicsObjects()
        {
            if (this.TradingDisabled)
            {
                System.Windows.Media.SolidColorBrush background = System.Windows.Application.Current.Resources["ropcBackground"] as System.Windows.Media.SolidColorBrush;

                // The chained assignment gives both fields the same brush, so moving the mouse
                // over a disabled tile changes nothing.
                this.normalBackgroundColor = this.highlightBackgroundColor = background;
            }
            else
            {
                this.normalBackgroundColor = System.Windows.Application.Current.Resources["pcOfferBackground"] as System.Windows.Media.SolidColorBrush;
                this.highlightBackgroundColor = System.Windows.Application.Current.Resources["pcOfferHighlightColor"] as System.Windows.Media.SolidColorBrush;
            }
        }

        /// <summary>
        /// Update the background of the top border. Call when the mouse moves in or out of the instance boundary.
        /// </summary>
        protected override void UpdateBackground()
        {
            // Brushes are reloaded on each call, so a TradingDisabled change takes effect the next
            // time the mouse enters or leaves.
            InitializeGraphicsObjects();
            if (this.mouseIsOver)
                this.ControlBorder.Background = highlightBackgroundColor;
            else
                this.ControlBorder.Background = normalBackgroundColor;
        }

        protected override void OnGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only thickness changes on focus; background colour is handled separately by the
            // hover and theme methods.
            this.ControlBorder.BorderThickness = this.focussedBorderThickness;
        }

        protected override void OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ControlBorder.BorderThickness = this.normalBorderThickness;
        }

        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double click raises this twice, with ClickCount 1 then 2, so the receiver sees
            // both presses and can act on the count.
            this.NotifyOrderRequest(e.ClickCount);
        }
    }
}
