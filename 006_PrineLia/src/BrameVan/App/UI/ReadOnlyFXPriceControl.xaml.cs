/*
 * Shows one price as three separate text parts (big figure, pips and fractional pips) in a WPF
 * user control. SetPrice fills them, ClearPrice puts "--" in each, and HasValidPrice reads the
 * texts back to decide whether a price is present. ApplyTheme restyles the parts from application
 * resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for ReadOnlyFXPriceControl.xaml
    /// </summary>
    public partial class ReadOnlyFXPriceControl : UserControl
    {
        private SolidColorBrush bidPipsColor;
        private SolidColorBrush offerPipsColor;

        public ReadOnlyFXPriceControl()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Copies the three strings as given, without parsing or checks; for example "1.23", "45"
        /// and "6" show as those three parts.
        /// </summary>
        public void SetPrice(string BigFigure, string Pips, string FractionalPips, int PriceChangeIndicator)
        {
            bigFigureTextBlock.Text = BigFigure;
            pipsTextBlock.Text = Pips;
            fractionalPipsTextBlock.Text = FractionalPips;
        }

        public void ClearPrice()
        {
            bigFigureTextBlock.Text = "--";
            pipsTextBlock.Text = "--";
            fractionalPipsTextBlock.Text = "--";
        }

        /// <summary>
        /// Only the big figure and pips count, so a price with empty fractional pips is still
        /// valid.
        /// </summary>
        public bool HasValidPrice()
        { 
            if (string.IsNullOrEmpty(bigFigureTextBlock.Text) || string.IsNullOrEmpty(pipsTextBlock.Text))
            {
                return false;
            }

            // Matches the placeholder ClearPrice writes, so a cleared control reports no price.
            if (bigFigureTextBlock.Text == "--" || pipsTextBlock.Text == "--")
            {
                return false;
            }

            return true;
        }

        public bool IsBid { get; set; }

        public void ApplyTheme()
        {
            // Each lookup uses "as", so a missing key or a resource of another type sets null
            // instead of throwing.
            priceControlBorder.Background = Application.Current.Resources["ropcBackground"] as SolidColorBrush;
            priceTextBlock.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            bigFigureTextBlock.Foreground = Application.Current.Resources["ropcBigFigureForeground"] as SolidColorBrush;
            pipsTextBlock.Foreground = Application.Current.Resources["ropcPipsForeground"] as SolidColorBrush;
            fractionalPipsTextBlock.Foreground = Application.Current.Resources["ropcFractionalPipsForeground"] as SolidColorBrush;
        }

        private void Initialize()
        { 
            // An alpha of 192 out of 255 makes both brushes about three-quarters opaque.
            bidPipsColor = new SolidColorBrush(Color.FromArgb(192, 0, 208, 208));
            offerPipsColor = new SolidColorBrush(Color.FromArgb(192, 0, 160, 255));
        }
    }
}
