/*
 * Shows one tier of market-maker core prices: bid and offer rates, the tier size, bid and offer
 * spreads, and a bar whose width shows the spread as a percentage of a reference width. Data comes
 * in through the two UpdateUI overloads. Edits made in the bid and offer spread sub-controls are
 * passed on as SpreadUpdated and SpreadValidated events, stamped with this control's Tier and a
 * Bid or Offer type. The bar is sized against spreadIndicatorSurrogate. If that element has no
 * width yet, the percentage is kept in indicatorWidth and applied when the control raises Loaded.
 */
using PrineLia.UI;
using BrameVan.Common.Data.MarketMaker;
using BrameVan.Common.RefData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrameVan;

namespace PrineLia.MarketMaker.UI {
    /// <summary>
    /// Interaction logic for CorePricesWeightedAverageView.xaml
    /// </summary>
    public partial class CorePricesWeightedAverageView : UserControl, ICorePriceTierControl {
        public event EventHandler<MarketMakerCorePriceTierSpreadEventArgs> SpreadUpdated;
        public event SpreadValidationEventHandler SpreadValidated;

        public int Tier { get; set; }
        /// <summary>
        /// Forwards to the spread control's Increment. The setter writes only when the value
        /// differs, so setting the same value again leaves the child untouched.
        /// </summary>
        public decimal IncrementOffset {
            get { return priceSpreadControl.Increment; }
            set {
                if (priceSpreadControl.Increment != value) priceSpreadControl.Increment = value;
            }
        }

        private Options userOptions;
        /// <summary>
        /// Percentage held back by UpdateUI while the surrogate has no width; OnControlLoaded
        /// applies it.
        /// </summary>
        private int indicatorWidth;

        #region constructors

        public CorePricesWeightedAverageView() {
            InitializeComponent();
            Initialize();
        }

        #endregion constructors

        #region public methods

        public void InitializePostLogin() { }

        /// <summary>
        /// Unlike ClearPrices, this also zeroes both spreads and collapses the indicator bar.
        /// </summary>
        public void Clear() {
            ClearPrices();
            priceSpreadControl.BidSpread = 0;
            priceSpreadControl.OfferSpread = 0;
            spreadIndicator.Width = 0;
        }

        public void ClearPrices() {
            bidPriceControl.ClearPrice();
            offerPriceControl.ClearPrice();
        }

        public void UpdateUI(CorePricesTierData CorePricesTierDataObj) {
            if (CorePricesTierDataObj == null)
                return;

            UpdateRate(bidPriceControl, CorePricesTierDataObj.BidRate);
            UpdateRate(offerPriceControl, CorePricesTierDataObj.OfferRate);

            // ActualWidth is 0 before layout, so scaling now would give a zero-width bar; the
            // percentage is deferred instead.
            if (spreadIndicatorSurrogate.ActualWidth == 0) {
                indicatorWidth = CorePricesTierDataObj.SpreadInPercentile;
            }
            else {
                UpdatePriceIndicatorWidth(CorePricesTierDataObj.SpreadInPercentile);
            }
            priceSpreadControl.Spread = CorePricesTierDataObj.DisplaySpread;
        }

        public void ApplyTheme() {
            cpGrid.Background = Application.Current.Resources["mmPanelBackground"] as Brush;

            textBlockSize.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;

            bidPriceControl.ApplyTheme();
            offerPriceControl.ApplyTheme();
            priceSpreadControl.ApplyTheme();
        }

        /// <summary>
        /// Config overload: sets the abbreviated size text and both spreads, while rates come from
        /// the other overload.
        /// </summary>
        public void UpdateUI(MarketMakerTieredPricesConfig TieredPricesConfigObj) {
            if (TieredPricesConfigObj == null)
                return;
            textBlockSize.Text = FormatterBase.Instance.GetFormattedAbbreviatedAmount(TieredPricesConfigObj.Size);
            priceSpreadControl.BidSpread = TieredPricesConfigObj.BidSpread;
            priceSpreadControl.OfferSpread = TieredPricesConfigObj.OfferSpread;
        }

        public void ApplySettings() {
            priceSpreadControl.BidSpreadControl.ApplySettings();
            priceSpreadControl.OfferSpreadControl.ApplySettings();
        }

        #endregion public methods

        #region Private Methods

        /// <summary>
        /// The tier and side are written into the args before raising, so listeners can tell which
        /// spread they are checking. Because the args travel by ref, changes made by listeners
        /// reach the spread control that raised the event. With no subscribers, the args are left
        /// unchanged.
        /// </summary>
        private void OnBidSpreadValidated(object sender, ref SpreadValidateEventArgs EventArgs) {
            if (SpreadValidated != null) {
                EventArgs.Tier = Tier;
                EventArgs.SpreadType = MarketMakerSpreadTypes.Bid;
                SpreadValidated(this, ref EventArgs);
            }
        }

        /// <summary>
        /// The spread value is read back from BidSpreadControl, not from sender or e.
        /// </summary>
        private void OnBidSpreadUpdated(object sender, EventArgs e) {
            if (SpreadUpdated != null) {
                SpreadUpdated(this, new MarketMakerCorePriceTierSpreadEventArgs {
                    Spread = priceSpreadControl.BidSpreadControl.Spread,
                    Tier = Tier,
                    SpreadType = MarketMakerSpreadTypes.Bid
                });
            }
        }

        private void OnOfferSpreadValidated(object sender, ref SpreadValidateEventArgs EventArgs) {
            if (SpreadValidated != null) {
                EventArgs.Tier = Tier;
                EventArgs.SpreadType = MarketMakerSpreadTypes.Offer;
                SpreadValidated(this, ref EventArgs);
            }
        }

        private void OnOfferSpreadUpdated(object sender, EventArgs e) {
            if (SpreadUpdated != null) {
                SpreadUpdated(this, new MarketMakerCorePriceTierSpreadEventArgs {
                    Spread = priceSpreadControl.OfferSpreadControl.Spread,
                    Tier = Tier,
                    SpreadType = MarketMakerSpreadTypes.Offer
                });
            }
        }

        /// <summary>
        /// Applies the percentage deferred in UpdateUI, now that layout has given the surrogate a
        /// width.
        /// </summary>
        private void OnControlLoaded(object sender, RoutedEventArgs e) {
            UpdatePriceIndicatorWidth(indicatorWidth);
        }

        /// <summary>
        /// A null control is ignored, and a null rate blanks the price instead of leaving stale
        /// digits.
        /// </summary>
        private void UpdateRate(FXPriceControlBasicBase FXPriceControlBasicBaseObj, MarketMakerDataSrcRate DataSrcRate) {
            if (FXPriceControlBasicBaseObj == null) return;

            if (DataSrcRate == null) {
                FXPriceControlBasicBaseObj.ClearPrice();
                return;
            }

            FXPriceControlBasicBaseObj.BigFigure = DataSrcRate.DisplayBigFigure;
            FXPriceControlBasicBaseObj.Pips = DataSrcRate.DisplayPips;
            FXPriceControlBasicBaseObj.FractionalPips = DataSrcRate.DisplayFractionalPips;
        }

        private void Initialize() {
            priceSpreadControl.BidSpreadControl.SpreadUpdated += OnBidSpreadUpdated;
            priceSpreadControl.BidSpreadControl.SpreadValidated += OnBidSpreadValidated;
            priceSpreadControl.OfferSpreadControl.SpreadUpdated += OnOfferSpreadUpdated;
            priceSpreadControl.OfferSpreadControl.SpreadValidated += OnOfferSpreadValidated;
            // Negative spreads are permitted in this view.
            priceSpreadControl.DoNotAllowNegativeSpread = false;
            Loaded += OnControlLoaded;
        }

        private void UpdatePriceIndicatorWidth(int IndicatorWidth) {
            // The cast to double comes before the division, so 25 / 100 does not truncate to 0.
            // Example: 25 with a surrogate width of 200 gives 0.25 * 200 = 50.
            var width = ((double)IndicatorWidth) / 100 * spreadIndicatorSurrogate.ActualWidth;
            spreadIndicator.Width = width;
        }
        #endregion Private Methods
    }
}
