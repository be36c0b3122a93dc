/*
 * A WPF control that shows one swap price: the spot rate, near and far points, and buy and sell
 * amounts for the near and far legs. The constructor hands its arguments to FXRFSPriceControlBase
 * and then builds the XAML. Each text property reads and writes a named TextBlock directly, so the
 * control holds no copy of these values. UpdateTheme recolours the captions, values and the
 * near/far separator from application-wide resource brushes.
 */
using BrameVan.Portable.GlobalData;
using System.Windows.Controls;
using System.Windows.Media;
using Application = System.Windows.Application;


namespace PrineLia.UI
{
    public partial class FXOfferPriceDetailsControlSwap : FXRFSPriceControlBase
    {
        public FXOfferPriceDetailsControlSwap(string UniqueId, bool BidControl, int IndexAtBook)
            : base(UniqueId, BidControl, IndexAtBook)
        {
            // Creates the named TextBlocks from the XAML. Every property below dereferences them,
            // so none can be read or set before this call returns.
            InitializeComponent();
        }

        #region FXRFSPriceControlBase Members

        /// <summary>
        /// Kept only in the auto-property's backing field; nothing in this control displays it.
        /// </summary>
        public override string Provider { get; set; }
        public override PriceMovementIndicators PriceMovementIndicator
        {
            set { }
        }
        /// <summary>
        /// The getter returns whatever the TextBlock currently shows, so a get right after a set
        /// returns the same string.
        /// </summary>
        public override string SpotRate
        {
            get { return spotRateTextBlock.Text; }
            set { spotRateTextBlock.Text = value; }
        }
        public override string NearPoints
        {
            get { return nearPointsTextBlock.Text; }
            set { nearPointsTextBlock.Text = value; }
        }
        public override string FarPoints
        {
            get { return farPointsTextBlock.Text; }
            set { farPointsTextBlock.Text = value; }
        }
        /// <summary>
        /// The unprefixed BuyAmount and SellAmount write to the near-leg blocks; the far leg has
        /// its own FarBuyAmount and FarSellAmount.
        /// </summary>
        public override string BuyAmount
        {
            get { return nearBuyAmountTextBlock.Text; }
            set { nearBuyAmountTextBlock.Text = value; }
        }
        public override string SellAmount
        {
            get { return nearSellAmountTextBlock.Text; }
            set { nearSellAmountTextBlock.Text = value; }
        }
        public override string FarBuyAmount
        {
            get { return farBuyAmountTextBlock.Text; }
            set { farBuyAmountTextBlock.Text = value; }
        }
        public override string FarSellAmount
        {
            get { return farSellAmountTextBlock.Text; }
            set { farSellAmountTextBlock.Text = value; }
        }

        /// <summary>
        /// Every caption gets the label brush and every value gets the value brush. If a key is
        /// missing or holds a different brush type, the `as` cast yields null instead of throwing.
        /// </summary>
        protected override void UpdateTheme()
        {
            spotRateLabelTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;
            nearPointsLabelTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;
            farPointsLabelTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;

            spotRateTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;
            nearPointsTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;
            farPointsTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;

            nearBuyAmountLabelTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;
            nearBuyAmountTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;

            nearSellAmountLabelTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;
            nearSellAmountTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;

            farSellAmountLabelTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;
            farSellAmountTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;

            farBuyAmountLabelTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataLabelForeground"] as SolidColorBrush;
            farBuyAmountTextBlock.Foreground =
                Application.Current.Resources["pcRFSOfferAdditionalDataValueForeground"] as SolidColorBrush;

            // The separator uses its own resource key and sets Fill rather than Foreground.
            rfsNearFarDataSeparator.Fill = Application.Current.Resources["rfsNearFarDataSeparatorColor"] as SolidColorBrush;
        }

        #endregion
    }
}
