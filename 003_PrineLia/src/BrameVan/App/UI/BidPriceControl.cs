/*
 * Drives a clickable bid price tile whose four price strings are written straight into text
 * blocks. Its theme and hover methods fetch brushes by key from the application resources, using
 * the ropc keys when TradingDisabled is true and the bid keys otherwise. InitializeGraphicsObjects
 * fills the normal and highlight background fields, and UpdateBackground then applies one of them
 * according to mouseIsOver. A left-button press on the border forwards its click count to
 * NotifyOrderRequest once ConnectToEvents has run.
 */
using System.Windows.Media;



namespace PrineLia.UI
{
    public partial class BidPriceControl
    {
        /// <summary>
        /// Each price part lives only in its text block's Text, so reading a property back returns
        /// what is on screen, not a separate copy.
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
        /// InitializeComponent must run before any property or theme method, because they all
        /// dereference the named elements it creates.
        /// </summary>
        public BidPriceControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Used to apply any theme changes to this price control instance.
        /// </summary>
        public override void ApplyTheme()
        {
            // A disabled tile uses the same ropc keys as the offer control, so it looks alike on
            // either side; each `as` cast yields null if a key is absent or holds another type.
            if (this.TradingDisabled)
            {
                this.ControlBorder.Background = System.Windows.Application.Current.Resources["ropcBackground"] as System.Windows.Media.SolidColorBrush;
                this.bigFigureTextBlock.Foreground = System.Windows.Application.Current.Resources["ropcBigFigureForeground"] as System.Windows.Media.SolidColorBrush;
                this.pipsTextBlock.Foreground = System.Windows.Application.Current.Resources["ropcPipsForeground"] as System.Windows.Media.SolidColorBrush;
                this.fractionalPipsTextBlock.Foreground = System.Windows.Application.Current.Resources["ropcFractionalPipsForeground"] as System.Windows.Media.SolidColorBrush;
            }
            else
            {
                // Only the background and the three price blocks are themed; buySellTextBlock
                // keeps whatever foreground it already has.
                this.ControlBorder.Background = System.Windows.Application.Current.Resources["pcBidBackground"] as System.Windows.Media.SolidColorBrush;
                this.bigFigureTextBlock.Foreground = System.Windows.Application.Current.Resources["pcBidBigFigureForeground"] as System.Windows.Media.SolidColorBrush;
                this.pipsTextBlock.Foreground = System.Windows.Application.Current.Resources["pcBidPipsForeground"] as System.Windows.Media.SolidColorBrush;
                this.fractionalPipsTextBlock.Foreground = System.Windows.Application.Current.Resources["pcBidFractionalPipsForeground"] as System.Windows.Media.SolidColorBrush;
            }
        }

        /// <summary>
        /// Connect to any user events raised by this instance
        /// </summary>
        protected override void ConnectToEvents()
        {
            try
            {
                // Removing a handler that is not attached does nothing, so removing first keeps
                // repeated calls from subscribing twice, and finally makes sure the add still
                // runs.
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

                // Both fields get one brush, so hovering a disabled tile leaves its background
                // unchanged.
                this.normalBackgroundColor = this.highlightBackgroundColor = background;
            }
            else
            {
                this.normalBackgroundColor = System.Windows.Application.Current.Resources["pcBidBackground"] as System.Windows.Media.SolidColorBrush;
                this.highlightBackgroundColor = System.Windows.Application.Current.Resources["pcBidHighlightColor"] as System.Windows.Media.SolidColorBrush;
            }
        }

        /// <summary>
        /// Update the background of the top border. Call when the mouse moves in or out of the instance boundary.
        /// </summary>
        protected override void UpdateBackground()
        {
            // Brushes are fetched again on every hover change, so a change to TradingDisabled or
            // to the resources shows at the next mouse in or out.
            InitializeGraphicsObjects();
            if (this.mouseIsOver)
                this.ControlBorder.Background = highlightBackgroundColor;
            else
                this.ControlBorder.Background = normalBackgroundColor;
        }

        protected override void OnGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Focus changes only the border thickness; colours stay with the hover and theme
            // methods.
            this.ControlBorder.BorderThickness = this.focussedBorderThickness;
        }

        protected override void OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ControlBorder.BorderThickness = this.normalBorderThickness;
        }

        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // ClickCount is 1 for a single press and 2 on the second press of a double click,
            // letting the receiver tell them apart.
            this.NotifyOrderRequest(e.ClickCount);
        }
    }
}
