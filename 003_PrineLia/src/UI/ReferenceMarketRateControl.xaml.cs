using BrameVan.Common;
using BrameVan.Common.Data;
using BrameVan.Portable.GlobalData;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PrineLia.UI
{
    /// <summary>
    /// Is a user control that shows the best bid and offer reference rates.
    /// </summary>
    public partial class RefernceMarketRateControl : UserControl
    {
        /// <summary>
        /// Stores the ui updater delegate.
        /// </summary>
        private UpdateUIEventHandler uiUpdater;

        /// <summary>
        /// Initializes a new instance of the <see cref="RefernceMarketRateControl" /> class.
        /// </summary>
        public RefernceMarketRateControl()
        {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Methods updates the UI.
        /// </summary>
        /// <param name="MarketDataBookObj">
        /// The market data book.
        /// </param>
        public void UpdateUI(MarketDataBook MarketDataBookObj)
        {
            // Off the UI thread the call is re-posted through the cached delegate, which targets
            // this same overload, so the second pass runs on the dispatcher and falls through to
            // the update.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(uiUpdater, MarketDataBookObj); // invoke in UI thread
                return;
            }

            // Checked only after the thread hop, so a null book is still posted to the dispatcher
            // and then dropped there.
            if (MarketDataBookObj == null)
            {
                return;
            }

            UpdateUI(MarketDataBookObj, bidPriceControl);
            UpdateUI(MarketDataBookObj, offerPriceControl);
        }

        /// <summary>
        /// Clears the prices.
        /// </summary>
        public void ClearPrices()
        {
            bidPriceControl.ClearPrice();
            offerPriceControl.ClearPrice();
        }

        /// <summary>
        /// Applies the theme.
        /// </summary>
        public void ApplyTheme()
        {
            bidPriceControl.ApplyTheme();
            offerPriceControl.ApplyTheme();

            textBlockValueDateLabel.Foreground = Application.Current.Resources["oepTextForeColor"] as SolidColorBrush;
            textBlockValueDateLabel.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            textBlockValueDateValue.Foreground = Application.Current.Resources["oepTextForeColor"] as SolidColorBrush;
            textBlockValueDateValue.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            rbOMSAuto.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
            rbOMSManual.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Caches one delegate instance for every cross-thread post. It must be set before
            // UpdateUI is called off the UI thread, or BeginInvoke receives a null method.
            uiUpdater = UpdateUI;
        }

        /// <summary>
        /// Methods updates the UI.
        /// </summary>
        /// <param name="MarketDataBookObj">
        /// The market data book.
        /// </param>
        /// <param name="PriceControlObj">
        /// The price control.
        /// </param>
        private void UpdateUI(MarketDataBook MarketDataBookObj, ReadOnlyFXPriceControl PriceControlObj)
        {
            if (MarketDataBookObj == null || PriceControlObj == null)
            {
                return;
            }

            // The pips string is split after its first two characters. For example, "456" gives
            // "45" and "6". A value of two characters or fewer goes whole into the first part, and
            // the second part stays empty.
            int skippinggCount = 2;
            DataSrcRate rate = null;
            // The control's IsBid flag chooses which side of the book it shows. Entry 0 of that
            // side is taken as the best rate.
            if (PriceControlObj.IsBid && MarketDataBookObj.BidRates != null && MarketDataBookObj.BidRates.Count > 0)
            {
                rate = MarketDataBookObj.BidRates[0];
            }
            else if (!PriceControlObj.IsBid && MarketDataBookObj.OfferRates != null && MarketDataBookObj.OfferRates.Count > 0)
            {
                rate = MarketDataBookObj.OfferRates[0];
            }

            if (rate != null)
            {
                string pips = string.Empty;
                string tempPips = rate.PipsWithSpread;
                if (tempPips.Length > skippinggCount)
                {
                    pips = tempPips.Substring(skippinggCount, tempPips.Length - skippinggCount);
                    tempPips = tempPips.Substring(0, skippinggCount);
                }
                PriceControlObj.SetPrice(rate.BigFigureWithSpread, tempPips, pips, rate.PriceMovementIndicator);
            }
            else
            {
                // An empty or missing side blanks the control, so a stale price is not left
                // showing.
                PriceControlObj.ClearPrice();
            }
        }
    }
}
