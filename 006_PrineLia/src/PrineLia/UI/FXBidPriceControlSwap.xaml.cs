/*
 * Shows one bid-side swap quote as a clickable tile. Provider name, mid swap points and swap
 * points go into text blocks, while spot, near/far points and amounts are only stored.
 * ConnectToEvents wires the handlers: mouse enter and leave flip mouseIsOver and call
 * UpdateBackground, which reloads the brushes before choosing highlight or normal. Focus changes
 * only the border thickness, and left clicks raise NotifyOrderRequest according to the user's
 * single-click dealing option. UpdateTheme recolours the text and then reapplies the background
 * for the current hover state.
 */
namespace PrineLia.UI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GlobalData;

    public partial class FXBidPriceControlSwap : FXRFSPriceControlBase
    {
        #region Private Fields

        /// <summary>
        /// Set by OnMouseEnter and cleared by OnMouseLeave; UpdateBackground reads it to choose the
        /// highlight brush over the normal one.
        /// </summary>
        private Boolean mouseIsOver = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes the arguments unchanged to the base class, then builds the XAML elements that the
        /// properties and handlers below use.
        /// </summary>
        public FXBidPriceControlSwap(String UniqueId, Boolean BidControl, Int32 IndexAtBook) : base(UniqueId, BidControl, IndexAtBook)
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

        public override String MidSwapPoints
        {
            get
            {
                return midSwapPointsTextBlock.Text;
            }
            set
            {
                midSwapPointsTextBlock.Text = value;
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
        /// The setter discards the value, so this tile shows no price movement indicator.
        /// </summary>
        public override PriceMovementIndicators PriceMovementIndicator
        {
            set
            {
            }
        }

        /// <summary>
        /// These values are kept only in auto properties; this tile displays none of them.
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
        /// With trading disabled, both brushes are the same ropcBackground resource, so hovering
        /// causes no visible change. Otherwise the bid background and bid highlight brushes differ.
        /// The as cast yields null when a resource is not a SolidColorBrush.
        /// </summary>
        protected override void InitializeGraphicsObjects()
        {
            if (TradingDisabled)
            {
                normalBackgroundColor = highlightBackgroundColor = Application.Current.Resources["ropcBackground"] as SolidColorBrush;
            }
            else
            {
                normalBackgroundColor = Application.Current.Resources["pcRFSBidBackground"] as SolidColorBrush;
                highlightBackgroundColor = Application.Current.Resources["pcRFSBidHighlightColor"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated calls still leave one
        /// subscription per event; removing a handler that was never attached does nothing. The
        /// finally block makes the adds run even if a removal throws.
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
            ControlBorder.Background = (Brush)(Application.Current.Resources["pcRFSBidBackground"] as SolidColorBrush);
            providerRowBackground.Background = (Brush)(Application.Current.Resources["pcRFSBidProviderRowBackground"] as SolidColorBrush);
            providerTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidProviderForeground"] as SolidColorBrush);
            midSwapPointsLabelTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidMidPointsLabelForeground"] as SolidColorBrush);
            midSwapPointsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidMidPointsValueForeground"] as SolidColorBrush);
            swapPointsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidSwapPointsForeground"] as SolidColorBrush);
            // Runs last so the plain bid background set above is replaced by the right brush for
            // the current hover and trading state.
            UpdateBackground();
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the provider text takes no layout space while hidden.
        /// </summary>
        public override void HideProviderName(Boolean Hide)
        {
            if (Hide)
            {
                providerTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                providerTextBlock.Visibility = Visibility.Visible;
            }
        }


        #endregion // Protected Methods

        #region Private Methods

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

        /// <summary>
        /// Focus is shown only through border thickness, using the focussed and normal thickness
        /// values inherited from the base class.
        /// </summary>
        private void OnGotFocus(Object sender, RoutedEventArgs e)
        {
            ControlBorder.BorderThickness = focussedBorderThickness;
        }

        private void OnLostFocus(Object sender, RoutedEventArgs e)
        {
            ControlBorder.BorderThickness = normalBorderThickness;
        }

        /// <summary>
        /// Only one click count sends an order, and SingleClickDealing decides which. With it on, a
        /// double click arrives as ClickCount 1 then 2, and only the first sends an order. With it
        /// off, the first press is ignored and the second sends it. A count of 3 or more sends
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

        private void UpdateBackground()
        {
            // The brushes are reloaded on every call, so a change to TradingDisabled shows at the
            // next mouse enter or leave.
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
