using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using PrineLia.GlobalData;
using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    /// <summary>
    /// Class which represents the spot FX price control derived from <see cref="FXPriceControlBase"/>
    /// </summary>
    public partial class FXPriceControlDirect : FXPriceControlBase
    {
        /// <summary>
        /// Initializes a new instance of FXPriceControlDirect class
        /// </summary>
        public FXPriceControlDirect(string UniqueId, bool BidControl, int IndexAtBook)
            : base(UniqueId, BidControl, IndexAtBook)
        {
            // InitializeComponent must run before any property below is used, because every
            // accessor reads or writes a named element that it creates.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the Buy/Sell text to display on the control.
        /// </summary>
        /// <value>
        /// The string value of the Buy/Sell text to display.
        /// </value>
        public override string BuySellText
        {
            set
            {
                buySellTextBlock.Text = value;
            }
            get
            {
                return buySellTextBlock.Text;
            }
        }

        /// <summary>
        /// Gets or sets the Big Figure to display on the control.
        /// </summary>
        /// <value>
        /// The string value of Big Figure to display. If set with null or empty string, big figure will not be visible.
        /// </value>
        public override string BigFigure
        {
            set
            {
                // The three Runs share one TextBlock, so big figure, pips and fractional pips
                // render as one line in that order, with no separator added here.
                bigFigureTextBlock.Text = value;
            }
            get
            {
                return bigFigureTextBlock.Text;
            }
        }

        /// <summary>
        /// Gets or sets the Pips to display on the control.
        /// </summary>
        /// <value>
        /// The string value of Pips to display. If set with null or empty string, Pips will not be visible.
        /// </value>
        public override string Pips
        {
            set
            {
                pipsTextBlock.Text = value;
            }
            get
            {
                return pipsTextBlock.Text;
            }
        }

        /// <summary>
        /// Gets or sets the FractionalPips to display on the control.
        /// </summary>
        /// <value>
        /// The string value of FractionalPips to display. If set with null or empty string, FractionalPips will not be visible.
        /// </value>
        public override string FractionalPips
        {
            set
            {
                fractionalPipsTextBlock.Text = value;
            }
            get
            {
                return fractionalPipsTextBlock.Text;
            }
        }

        /// <summary>
        /// This is not used
        /// </summary>
        public override string Provider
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
        /// This is not used
        /// </summary>
        public override string Size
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
        /// This is not used
        /// </summary>
        public override string TotalSize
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
        /// Gets or sets the Value Date to display on the control.
        /// </summary>
        /// <value>
        /// The string value of Value Date to display. If set with null or empty string, Value Date will not be visible.
        /// </value>
        public override string ValueDate
        {
            set
            {
                // Row 1 has Auto height, so collapsing the border removes the value-date row
                // entirely and the price row takes its space. Null and empty both hide it.
                textBlockValueDate.Text = value;
                if (string.IsNullOrEmpty(value))
                {
                    borderValueDate.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    borderValueDate.Visibility = System.Windows.Visibility.Visible;
                }
            }
            get
            {
                return textBlockValueDate.Text;
            }
        }

        /// <summary>
        /// Not being used
        /// </summary>
        public override PriceMovementIndicators PriceMovementIndicator
        {
            set
            {
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The brush is looked up on every hover. If the key is missing or is not a
            // SolidColorBrush, "as" yields null and the border is left with no background.
            this.ControlBorder.Background = Application.Current.Resources["pcHighlightBorder"] as SolidColorBrush;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving restores pcNormalBorder rather than clearing the brush, so that resource
            // defines the resting look.
            this.ControlBorder.Background = Application.Current.Resources["pcNormalBorder"] as SolidColorBrush;
        }
    }
}
