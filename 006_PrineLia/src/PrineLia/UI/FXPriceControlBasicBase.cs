namespace PrineLia.UI
{
    using System.Windows.Controls;

    /// <summary>
    /// Base of the small bid/mid/offer price tiles (big figure, pips, fractional pips) used by the
    /// market maker pages. Derived tiles supply the text parts and the theme brushes.
    /// </summary>
    public abstract class FXPriceControlBasicBase : UserControl
    {
        /// <summary>
        /// Text shown for each part while no price is available.
        /// </summary>
        private const string NO_PRICE_TEXT = "--";

        protected FXPriceControlBasicThemes priceControlTheme = FXPriceControlBasicThemes.Default;

        /// <summary>
        /// Called by the derived tiles after InitializeComponent: shows the empty price and the
        /// current theme.
        /// </summary>
        public virtual void Initialize()
        {
            ClearPrice();
            ApplyTheme();
        }

        public virtual void ClearPrice()
        {
            BigFigure = NO_PRICE_TEXT;
            Pips = NO_PRICE_TEXT;
            FractionalPips = string.Empty;
        }

        public void SetTheme(FXPriceControlBasicThemes Theme)
        {
            priceControlTheme = Theme;
            ApplyTheme();
        }

        public virtual void ApplyTheme()
        {
        }

        public abstract string BigFigure { get; set; }

        public abstract string Pips { get; set; }

        public abstract string FractionalPips { get; set; }
    }
}
