/*
 * Code-behind for an offer price cell in a ladder. It shows the big figure, pips, fractional pips,
 * provider, size and total size in text blocks, while the buy/sell text, value date and movement
 * indicator members do nothing. Colours come from application resources looked up by key.
 * ApplyTheme sets the text and border colours and then calls UpdateBackground, which reloads the
 * background brushes through InitializeGraphicsObjects on every call. Mouse enter and leave toggle
 * mouseIsOver to swap between the normal and highlight backgrounds, and focus changes only the
 * border thickness.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace PrineLia.UI
{
    public partial class FXOfferPriceControlLadder : FXPriceControlBase
    {
        /// <summary>
        /// Set by the mouse enter/leave handlers and read by UpdateBackground to choose between the
        /// highlight brush and the normal brush.
        /// </summary>
        private bool mouseIsOver;
        
        public FXOfferPriceControlLadder(string UniqueId, bool BidControl, int IndexAtBook)
            : base(UniqueId, BidControl, IndexAtBook)
        {
            InitializeComponent();

            // Focus changes only the border thickness; the background follows hover state instead.
            this.GotFocus += OnGotFocus;
            this.LostFocus += OnLostFocus;
        }
                    
        
        /// <summary>
        /// This ladder cell has no buy/sell label: the getter always returns an empty string and
        /// assigned values are discarded.
        /// </summary>
        public override string BuySellText
        {
            get
            {
                return string.Empty;
            }
            set
            {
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

        /// <summary>
        /// No value date is shown here; reads give an empty string and writes are dropped, as with
        /// BuySellText.
        /// </summary>
        public override string ValueDate
        {
            get
            {
                return string.Empty;
            }

            set
            {
            }
        }

        /// <summary>
        /// Setter-only and empty, so a movement indicator assigned by callers has no visible effect
        /// on this cell.
        /// </summary>
        public override BrameVan.Portable.GlobalData.PriceMovementIndicators PriceMovementIndicator
        {
            set
            {
            }
        }

        /// <summary>
        /// Reports the rendered height of the border, which is 0 until the control has been through
        /// a layout pass.
        /// </summary>
        public override double ControlHeight
        {
            get
            {
                return ControlBorder.ActualHeight;
            }
        }

        /// <summary>
        /// Refreshes both background brushes from the current application resources. With trading
        /// disabled, both get the same read-only brush, so hovering shows no change; otherwise they
        /// come from the offer background and offer highlight keys. A resource that isn't a
        /// SolidColorBrush yields null through the as cast.
        /// </summary>
        protected override void InitializeGraphicsObjects()
        {
            if (TradingDisabled)
            {
                normalBackgroundColor = highlightBackgroundColor = (Application.Current.Resources["ropcBackground"] as System.Windows.Media.SolidColorBrush);
            }
            else
            {
                normalBackgroundColor = Application.Current.Resources["pcOfferBackground"] as System.Windows.Media.SolidColorBrush;
                highlightBackgroundColor = Application.Current.Resources["pcOfferHighlightColor"] as System.Windows.Media.SolidColorBrush;
            }
        }

        /// <summary>
        /// Collapsed removes the size text from layout, so it takes no space rather than leaving a
        /// blank gap.
        /// </summary>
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

        public override void HideTotalSize(bool Hide)
        {
            if (Hide == true)
            {
                totalSizeTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                totalSizeTextBlock.Visibility = Visibility.Visible;
            }

        }

        public override void HideProviderName(bool Hide)
        {
            if (Hide == true)
            {
                providerTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                providerTextBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Re-reads the border and text colours, then calls UpdateBackground so the background
        /// matches the current hover state under the new resources; call again after the resource
        /// dictionary changes.
        /// </summary>
        public override void ApplyTheme()
        {
            ControlBorder.BorderBrush = Application.Current.Resources["pcOfferFocussedBorder"] as System.Windows.Media.Brush;
            totalSizeTextBlock.Foreground = Application.Current.Resources["pcOfferTotalSizeForeground"] as System.Windows.Media.Brush;
            sizeTextBlock.Foreground = Application.Current.Resources["pcOfferSizeForeground"] as System.Windows.Media.Brush;
            providerTextBlock.Foreground = Application.Current.Resources["pcOfferProviderForeground"] as System.Windows.Media.Brush;

            bigFigureTextBlock.Foreground = Application.Current.Resources["pcOfferBigFigureForeground"] as System.Windows.Media.Brush;
            pipsTextBlock.Foreground = Application.Current.Resources["pcOfferPipsForeground"] as System.Windows.Media.Brush;
            fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcOfferFractionalPipsForeground"] as System.Windows.Media.Brush;

            UpdateBackground();
        }


        /// <summary>
        /// Records the pointer state and recolours at once; OnMouseLeave below is the mirror image.
        /// </summary>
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
        /// Reloads the brushes before choosing, so a change to TradingDisabled or to the resources
        /// appears on the next hover or theme call. Example: with trading disabled and the pointer
        /// over the cell, both brushes are ropcBackground and the background stays the same.
        /// </summary>
        private void UpdateBackground()
        {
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
    }
}
