/*
 * Shows one swap price quote as a WPF control. Only the provider, mid swap points and swap points
 * are written to text blocks; the spot rate, points and amounts are kept as plain auto-properties.
 * Hover, focus, click dealing and theming work the same way as in the outright control.
 * UpdateTheme ends in UpdateBackground, which uses the hover flag and TradingDisabled to choose
 * the background brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXOfferPriceControlSwap.xaml
    /// </summary>
    public partial class FXOfferPriceControlSwap : FXRFSPriceControlBase
    {
        /// <summary>
        /// Hover state that UpdateBackground reads, whether it is called from the mouse handlers or
        /// from UpdateTheme.
        /// </summary>
        bool mouseIsOver;

        public FXOfferPriceControlSwap(string UniqueId, bool BidControl, int IndexAtBook)
            : base(UniqueId, BidControl, IndexAtBook)
        {
            // Creates the text blocks that the Provider and points properties read and write.
            this.InitializeComponent();
        }

        #region Properties

        public override string Provider
        {
            get { return providerTextBlock.Text; }
            set { providerTextBlock.Text = value; }
        }

        public override string MidSwapPoints
        {
            get { return midSwapPointsTextBlock.Text; }
            set { midSwapPointsTextBlock.Text = value; }
        }

        public override string SwapPoints
        {
            get { return swapPointsTextBlock.Text; }
            set { swapPointsTextBlock.Text = value; }
        }

        public override BrameVan.Portable.GlobalData.PriceMovementIndicators PriceMovementIndicator
        {
            set
            {
                
            }
        }

        /// <summary>
        /// These overrides only store and return their values; setting one changes nothing on
        /// screen.
        /// </summary>
        public override string SpotRate
        {
            get;
            set;
        }

        public override string NearPoints
        {
            get;
            set;
        }

        public override string FarPoints
        {
            get;
            set;
        }

        public override string BuyAmount
        {
            get;
            set;
        }

        public override string SellAmount
        {
            get;
            set;
        }

        public override string FarBuyAmount
        {
            get;
            set;
        }

        public override string FarSellAmount
        {
            get;
            set;
        }
        #endregion

        #region Protcted Methods

        /// <summary>
        /// A disabled control gets one brush for both states, so hovering has no visible effect.
        /// </summary>
        protected override void InitializeGraphicsObjects()
        {
            if (TradingDisabled)
                normalBackgroundColor = highlightBackgroundColor = Application.Current.Resources["ropcBackground"] as SolidColorBrush;

            else
            {
                normalBackgroundColor = Application.Current.Resources["pcRFSOfferBackground"] as SolidColorBrush;
                highlightBackgroundColor = Application.Current.Resources["pcRFSOfferHighlightColor"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// Removing each handler before adding it keeps a repeated call from attaching a handler
        /// twice; the finally block re-attaches them even if a removal throws.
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
                ControlBorder.MouseLeftButtonDown += OnMouseLeftButtonDown;
                this.GotFocus += OnGotFocus;
                this.LostFocus += OnLostFocus;
                this.MouseEnter += OnMouseEnter;
                this.MouseLeave += OnMouseLeave;
            }
        }

        #endregion

        /// <summary>
        /// Collapsed also releases the row space taken by the provider name.
        /// </summary>
        public override void HideProviderName(bool Hide)
        {
            if (Hide)
                providerTextBlock.Visibility = Visibility.Collapsed;

            else
                providerTextBlock.Visibility = Visibility.Visible;
        }


        #region Private Methods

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
            ControlBorder.BorderThickness = focussedBorderThickness;
        }

        void OnLostFocus(object sender, RoutedEventArgs e)
        {
            ControlBorder.BorderThickness = normalBorderThickness;
        }


        /// <summary>
        /// ClickCount 1 deals only with single-click dealing enabled, and ClickCount 2 only with it
        /// disabled; a third rapid press matches neither branch.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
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

        /// <summary>
        /// Only the provider and points elements are themed here; the final call replaces the plain
        /// background with the hover-dependent brush.
        /// </summary>
        protected override void UpdateTheme()
        {
            ControlBorder.Background = Application.Current.Resources["pcRFSOfferBackground"] as SolidColorBrush;
            providerRowBackground.Background = Application.Current.Resources["pcRFSOfferProviderRowBackground"] as SolidColorBrush;
            providerTextBlock.Foreground = Application.Current.Resources["pcRFSOfferProviderForeground"] as SolidColorBrush;
            midSwapPointsLabelTextBlock.Foreground = Application.Current.Resources["pcRFSOfferMidPointsLabelForeground"] as SolidColorBrush;
            midSwapPointsTextBlock.Foreground = Application.Current.Resources["pcRFSOfferMidPointsValueForeground"] as SolidColorBrush;
            swapPointsTextBlock.Foreground = Application.Current.Resources["pcRFSOfferSwapPointsForeground"] as SolidColorBrush;
            UpdateBackground();
        }

        void UpdateBackground()
        {
            // Reads the resources again on every call, so theme or TradingDisabled changes take
            // effect at the next hover change.
            InitializeGraphicsObjects();
            if (mouseIsOver == true)
                ControlBorder.Background = highlightBackgroundColor;

            else
                ControlBorder.Background = normalBackgroundColor;
        }
        #endregion
    }
}
