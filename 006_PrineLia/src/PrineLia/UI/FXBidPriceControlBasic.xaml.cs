/*
 * Shows the bid side of an FX price as three text blocks, one each for big figure, pips and
 * fractional pips, which the overridden string properties read and write directly. ApplyTheme
 * colours the three blocks with application resources picked by the current priceControlTheme,
 * using keys with Bid in them.
 */
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXBidPriceControlBasic.xaml
    /// </summary>
    public partial class FXBidPriceControlBasic : FXPriceControlBasicBase
    {
        public FXBidPriceControlBasic()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the text blocks created from the XAML, which
            // the properties and ApplyTheme use, already exist.
            Initialize();
        }

        public override void ApplyTheme()
        {
            // Each theme has its own resource key prefix. A theme outside these three cases leaves
            // the foregrounds as they were.
            switch (priceControlTheme)
            {
                case FXPriceControlBasicThemes.Default:
                    bigFigureTextBlock.Foreground = Application.Current.Resources["pcBidBigFigureForeground"] as SolidColorBrush;
                    pipsTextBlock.Foreground = Application.Current.Resources["pcBidPipsForeground"] as SolidColorBrush;
                    fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcBidFractionalPipsForeground"] as SolidColorBrush;
                    break;

                case FXPriceControlBasicThemes.LiquidityManager:
                    bigFigureTextBlock.Foreground = Application.Current.Resources["pclmBidBigFigureForeground"] as SolidColorBrush;
                    pipsTextBlock.Foreground = Application.Current.Resources["pclmBidPipsForeground"] as SolidColorBrush;
                    fractionalPipsTextBlock.Foreground = Application.Current.Resources["pclmBidFractionalPipsForeground"] as SolidColorBrush;
                    break;

                case FXPriceControlBasicThemes.PriceSkewing:
                    bigFigureTextBlock.Foreground = Application.Current.Resources["pcpsBidBigFigureForeground"] as SolidColorBrush;
                    pipsTextBlock.Foreground = Application.Current.Resources["pcpsBidPipsForeground"] as SolidColorBrush;
                    fractionalPipsTextBlock.Foreground = Application.Current.Resources["pcpsBidFractionalPipsForeground"] as SolidColorBrush;
                    break;

            }
        }

        /// <summary>
        /// Passes straight through to the text block with no formatting or parsing, so the getter
        /// returns exactly the last text set.
        /// </summary>
        public override string BigFigure
        {
            get { return bigFigureTextBlock.Text; }
            set { bigFigureTextBlock.Text = value; }
        }

        public override string Pips
        {
            get { return pipsTextBlock.Text; }
            set { pipsTextBlock.Text = value; }
        }

        public override string FractionalPips
        {
            get { return fractionalPipsTextBlock.Text; }
            set { fractionalPipsTextBlock.Text = value; }
        }
    }
}
