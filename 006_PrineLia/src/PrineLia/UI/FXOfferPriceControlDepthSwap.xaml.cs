/*
 * Shows one offer-side swap quote as a clickable tile. The provider name and swap points go into
 * text blocks, while spot, near/far points and amounts are only stored. ConnectToEvents wires the
 * handlers: hover flips mouseIsOver and redraws the background through UpdateBackground, and focus
 * changes the border thickness. Left clicks raise NotifyOrderRequest under the user's single-click
 * dealing option. UpdateTheme sets the offer colours without calling UpdateBackground, so the
 * plain offer background stays until the next mouse enter or leave.
 */
namespace PrineLia.UI
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GlobalData;

    public partial class FXOfferPriceControlDepthSwap : FXRFSPriceControlBase
    {
        #region Private Fields

        /// <summary>
        /// Read by UpdateBackground to choose between the highlight brush and the normal brush.
        /// </summary>
        private Boolean mouseIsOver = false;

        #endregion

        #region Constructors

        /// <summary>
        /// The arguments go unchanged to the base class before the XAML elements are built.
        /// </summary>
        public FXOfferPriceControlDepthSwap(String UniqueId, Boolean BidControl, Int32 IndexAtBook) : base(UniqueId, BidControl, IndexAtBook)
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        public override String Provider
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

        public override String SwapPoints
        {
            get
            {
                return swapPointsTextBlock.Text;
            }
            set
            {
                swapPointsTextBlock.Text = value;
            }
        }

        /// <summary>
        /// The setter discards the value, so no movement indicator is shown.
        /// </summary>
        public override PriceMovementIndicators PriceMovementIndicator
        {
            set
            {
            }
        }

        /// <summary>
        /// Kept only in auto properties; this tile displays none of these values.
        /// </summary>
        public override String SpotRate { get; set; }

        public override String NearPoints { get; set; }

        public override String FarPoints { get; set; }

        public override String BuyAmount { get; set; }

        public override String SellAmount { get; set; }

        public override String FarBuyAmount { get; set; }

        public override String FarSellAmount { get; set; }

        #endregion // Public Properties

        #region Protected Methods

        /// <summary>
        /// When trading is disabled, both brushes are the same ropcBackground resource, so hover
        /// has no visible effect. Otherwise the offer background and offer highlight brushes are
        /// used. The as cast yields null for a resource that is not a SolidColorBrush.
        /// </summary>
        protected override void InitializeGraphicsObjects()
        {
            if (TradingDisabled)
            {
                normalBackgroundColor = highlightBackgroundColor = Application.Current.Resources["ropcBackground"] as SolidColorBrush;
            }
            else
            {
                normalBackgroundColor = Application.Current.Resources["pcRFSOfferBackground"] as SolidColorBrush;
                highlightBackgroundColor = Application.Current.Resources["pcRFSOfferHighlightColor"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// Removing each handler before adding it keeps one subscription per event however often
        /// this runs. The finally block makes the adds happen even if a removal throws.
        /// </summary>
        protected override void ConnectToEvents()
        {
            try
            {
                ControlBorder.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                GotFocus -= OnGotFocus;
                LostFocus -= OnLostFocus;
                MouseEnter -= OnMouseEnter;
                MouseLeave -= OnMouseLeave;
            }
            finally
            {
                ControlBorder.MouseLeftButtonDown += OnMouseLeftButtonDown;
                GotFocus += OnGotFocus;
                LostFocus += OnLostFocus;
                MouseEnter += OnMouseEnter;
                MouseLeave += OnMouseLeave;
            }
        }

        protected override void UpdateTheme()
        {
            // This sets the plain offer background whatever the hover or trading state is.
            ControlBorder.Background = (Brush)(Application.Current.Resources["pcRFSOfferBackground"] as SolidColorBrush);
            providerTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSOfferProviderForeground"] as SolidColorBrush);
            swapPointsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSOfferSwapPointsForeground"] as SolidColorBrush);
        }

        #endregion // Protected Methods

        #region Event Handlers

        private void OnMouseEnter(Object sender, MouseEventArgs e)
        {
            mouseIsOver = true;
            UpdateBackground();
        }

        private void OnMouseLeave(Object sender, MouseEventArgs e)
        {
            mouseIsOver = false;
            UpdateBackground();
        }

        private void OnGotFocus(Object sender, RoutedEventArgs e)
        {
            // Focus is shown only through border thickness, using values inherited from the base
            // class.
            ControlBorder.BorderThickness = focussedBorderThickness;
        }

        private void OnLostFocus(Object sender, RoutedEventArgs e)
        {
            ControlBorder.BorderThickness = normalBorderThickness;
        }

        /// <summary>
        /// With SingleClickDealing on, a double click arrives as ClickCount 1 then 2, and only the
        /// first sends an order. With it off, only the second does. A count of 3 or more sends
        /// nothing.
        /// </summary>
        private void OnMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (!UserOptions.FXIOptionsObj.SingleClickDealing)
                {
                    NotifyOrderRequest();
                }
            }
            else if (e.ClickCount == 1 && UserOptions.FXIOptionsObj.SingleClickDealing)
            {
                NotifyOrderRequest();
            }
        }

        #endregion // Events Handlers

        #region Private Methods

        private void UpdateBackground()
        {
            // The brushes are reloaded on each call, so a change to TradingDisabled shows at the
            // next hover change.
            InitializeGraphicsObjects();
            if (mouseIsOver)
            {
                ControlBorder.Background = highlightBackgroundColor;
            }
            else
            {
                ControlBorder.Background = normalBackgroundColor;
            }
        }

        #endregion // Private Methods
    }
}
