/*
 * Shows one tier of core market-maker prices. Bid and offer rates go into two price controls, the
 * configured size and spread go into a text box and a spread control, and a bar's width is set
 * from the spread percentile scaled against a surrogate element's width. Spread changes and
 * validations from the embedded spread control are raised again with this control's tier and the
 * common spread type, so listeners can tell tiers apart. A percentile that arrives before layout
 * is stored and applied when the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PrineLia.UI;
using BrameVan.Common.Data;
using BrameVan.Common.Data.MarketMaker;
using BrameVan.Common.RefData;
using BrameVan.Portable;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan;

namespace PrineLia.MarketMaker.UI
{
    public partial class CorePricesControl : UserControl, ICorePriceTierControl
    {
        private Options userOptions;
        /// <summary>
        /// Spread percentile waiting to be applied: UpdateUI stores it while the surrogate is still
        /// unmeasured, and OnCorePricesControlLoaded scales it into the bar width.
        /// </summary>
        private int indicatorWidth;
        private string lastValidTierAmount = string.Empty;

        public CorePricesControl()
        {
            this.InitializeComponent();
            // Initialize must run after InitializeComponent because it subscribes to the spread
            // control that InitializeComponent creates.
            this.Initialize();
        }

        public void InitializePostLogin()
        {
            this.userOptions = AppData.OptionsObj as Options;
        }

        public void Clear()
        {
            // Unlike ClearPrices, this also zeroes the spread and collapses the indicator bar.
            this.ClearPrices();
            
            this.priceSpreadControl.Spread = 0;
            this.spreadIndicator.Width = 0;
        }

        public void ClearPrices()
        {
            this.bidPriceControl.ClearPrice();
            this.offerPriceControl.ClearPrice();
        }

        public void UpdateUI(CorePricesTierData CorePricesTierDataObj)
        {
            if (CorePricesTierDataObj == null)
                return;

            this.UpdateRate(this.bidPriceControl, CorePricesTierDataObj.BidRate);
            this.UpdateRate(this.offerPriceControl, CorePricesTierDataObj.OfferRate);

            // An unmeasured surrogate has an ActualWidth of 0, so scaling now would always give a
            // width of 0. The percentile is kept for the Loaded handler instead.
            if (this.spreadIndicatorSurrogate.ActualWidth == 0)
            {
                this.indicatorWidth = CorePricesTierDataObj.SpreadInPercentile;
                return;
            }

            this.UpdatePriceIndicatorWidth(CorePricesTierDataObj.SpreadInPercentile);
        }

        public void ApplyTheme()
        {
            this.cpGrid.Background = Application.Current.Resources["mmPanelBackground"] as System.Windows.Media.Brush;

            this.textBoxSize.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
            this.bidPriceControl.ApplyTheme();
            this.offerPriceControl.ApplyTheme();

            this.priceSpreadControl.ApplyTheme();
        }

        public void UpdateUI(MarketMakerTieredPricesConfig TieredPricesConfigObj)
        {
            if (TieredPricesConfigObj == null)
                return;

            // The size is shown in abbreviated form by the shared formatter.
            this.textBoxSize.Text =  FormatterBase.Instance.GetFormattedAbbreviatedAmount(TieredPricesConfigObj.Size);
            this.priceSpreadControl.Spread = TieredPricesConfigObj.Spread;
        }

        public void ApplySettings()
        {
            this.priceSpreadControl.ApplySettings();
        }

        private void OnSpreadUpdated(object sender, EventArgs e)
        {
            // Nothing is raised when no one has subscribed. Otherwise the event carries the
            // current spread, this tier and the COMMON type.
            if (this.SpreadUpdated != null)
                this.SpreadUpdated(this, new MarketMakerCorePriceTierSpreadEventArgs()
                                                         {
                                                             Spread = this.priceSpreadControl.Spread,
                                                             Tier = this.Tier,
                                                             SpreadType = MarketMakerSpreadTypes.COMMON
                                                         });
        }

        private void OnCorePricesControlLoaded(object sender, RoutedEventArgs e)
        {
            this.UpdatePriceIndicatorWidth(this.indicatorWidth);
        }

        /// <summary>
        /// The args are passed by ref, so whatever SpreadValidated handlers write into them reaches
        /// the spread control that raised the validation. Tier and type are stamped on only when
        /// there is a subscriber.
        /// </summary>
        private void OnSpreadValidated(object sender, ref SpreadValidateEventArgs EventArgs)
        {
            if (this.SpreadValidated != null)
            {
                EventArgs.Tier = this.Tier;
                EventArgs.SpreadType = MarketMakerSpreadTypes.COMMON;
                this.SpreadValidated(this, ref EventArgs);
            }
        }

        private void Initialize()
        {
            this.priceSpreadControl.SpreadUpdated += new EventHandler(OnSpreadUpdated);
            this.priceSpreadControl.SpreadValidated += new SpreadValidationEventHandler(OnSpreadValidated);
            // Core price tiers reject negative spreads.
            this.priceSpreadControl.DoNotAllowNegativeSpread = true;

            this.Loaded += new RoutedEventHandler(OnCorePricesControlLoaded);
        }

        private void UpdatePriceIndicatorWidth(int IndicatorWidth)
        {
            // The cast to double avoids integer division, which would turn every percentile below
            // 100 into 0. For example, 25 with a surrogate 200 wide gives 0.25 * 200 = 50.
            double WidthOfIndicator =
                ((double)IndicatorWidth/100)*this.spreadIndicatorSurrogate.ActualWidth;

            this.spreadIndicator.Width = WidthOfIndicator;
        }

        private void UpdateRate(FXPriceControlBasicBase FXPriceControlBasicBaseObj, MarketMakerDataSrcRate DataSrcRate)
        {
            if (FXPriceControlBasicBaseObj == null)
                return;

            // A missing rate clears that side, so a stale price is not left on screen.
            if (DataSrcRate == null)
            {
                FXPriceControlBasicBaseObj.ClearPrice();
                return;
            }

            FXPriceControlBasicBaseObj.BigFigure = DataSrcRate.DisplayBigFigure;
            FXPriceControlBasicBaseObj.Pips = DataSrcRate.DisplayPips;
            FXPriceControlBasicBaseObj.FractionalPips = DataSrcRate.DisplayFractionalPips;
        }

        #region Events
        public event EventHandler<MarketMakerCorePriceTierSpreadEventArgs> SpreadUpdated;
        public event SpreadValidationEventHandler SpreadValidated;
        #endregion

        #region Properties
        public int Tier { get; set; }

        public decimal IncrementOffset
        {
            get
            {
                return this.priceSpreadControl.Increment;
            }
            set
            {
                // The increment is only assigned when the value differs, so setting the same value
                // leaves the spread control untouched.
                if (this.priceSpreadControl.Increment != value)
                    this.priceSpreadControl.Increment = value;
            }
        }
        #endregion
    }
}
