/*
 * Shows a single-character marker whose glyph and colour depend on whether the latest price
 * movement was on the ask side or the bid side, and hides the control when there is none. The
 * constructor loads the BlinkAnimation storyboard from the control's resources and limits it to
 * three repeats. Each Ask or Bid call to SetPriceMovementIndicator restarts that storyboard on the
 * text element. IndicatorHorizontalAlignment moves the marker's box and keeps the text alignment
 * in step with it.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;
using BrameVan.Portable.GlobalData;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for SDPriceMovementIndicatorControl.xaml
    /// </summary>
    public partial class SDPriceMovementIndicatorControl : UserControl
    {
        private Storyboard blinkAnimation;
        public SDPriceMovementIndicatorControl()
        {
            InitializeComponent();
            // The XAML must define this resource, because the next line uses the storyboard
            // without a null check; one instance serves every blink.
            blinkAnimation = this.Resources["BlinkAnimation"] as Storyboard;
            // A count of 3 runs the storyboard three times per trigger and then stops, so the
            // marker does not blink forever.
            blinkAnimation.RepeatBehavior = new RepeatBehavior(3);
            priceMovementIndicator.VerticalAlignment = VerticalAlignment.Bottom;
            // The control stays hidden until the first Ask or Bid indicator arrives.
            this.Visibility = Visibility.Hidden;
        }

        public void SetPriceMovementIndicator(PriceMovementIndicators PriceMovementIndicator)
        {
            switch (PriceMovementIndicator)
            {
                case PriceMovementIndicators.None:
                    this.Visibility = Visibility.Hidden;
                    break;
                case PriceMovementIndicators.Ask:
                    this.Visibility = Visibility.Visible;
                    priceMovementIndicator.Text = "p";
                    // The brush comes from application resources; if the key is missing, the cast
                    // yields null and the text loses its foreground brush.
                    priceMovementIndicator.Foreground = Application.Current.Resources["buyForeColor"] as SolidColorBrush;
                    // Calling this again restarts the blink, even when the same side repeats.
                    priceMovementIndicator.BeginStoryboard(blinkAnimation);
                    break;

                case PriceMovementIndicators.Bid:
                    this.Visibility = Visibility.Visible;
                    priceMovementIndicator.Text = "q";
                    priceMovementIndicator.Foreground = Application.Current.Resources["sellForeColor"] as SolidColorBrush;
                    priceMovementIndicator.BeginStoryboard(blinkAnimation);
                    break;
            }

        }

        public HorizontalAlignment IndicatorHorizontalAlignment
        {
            set
            {
                vbPriceMovementIndicator.HorizontalAlignment = value;
                // Center and Stretch change only the box and leave TextAlignment at its previous
                // value.
                if(value == HorizontalAlignment.Left)
                {
                    priceMovementIndicator.TextAlignment = TextAlignment.Left;
                }
                else if(value == HorizontalAlignment.Right)
                {
                    priceMovementIndicator.TextAlignment = TextAlignment.Right;
                }
            }
            get
            {
                return vbPriceMovementIndicator.HorizontalAlignment;
            }
        }
    }
}
