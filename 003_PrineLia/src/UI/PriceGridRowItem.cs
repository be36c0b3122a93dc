/*
 * Holds one price grid row: provider, currency pair, bid, offer and a spread in pips. The row is
 * refreshed through UpdatePrice, which raises change notification only for the derived
 * DisplaySpread text.
 */
using System;
using Telerik.Windows.Controls;

#pragma warning disable 1591

namespace PrineLia.UI
{
    public class PriceGridRowItem : ViewModelBase
    {
        private string displayProvider;
        private string displaySpread;
        private string ccyPair;

        public PriceGridRowItem()
        {
        }

        /// <summary>
        /// The parameters hide the properties of the same names, so the spread uses the unrounded
        /// arguments. For example, bid 1.23456 and offer 1.23478 give 0.00022 × 10000 = 2.2 pips.
        /// </summary>
        public void UpdatePrice(double BidPrice, double OfferPrice)
        {
            // Calculate spread to display
            this.BidPrice = Math.Round(BidPrice, 5);
            this.OfferPrice = Math.Round(OfferPrice, 5);

            double tempSpread = (OfferPrice - BidPrice);
            // Make it pips
            Spread = Math.Round((tempSpread * 10000), 2);

            //PRaise property changed
            RaisePropertyChanged("DisplaySpread");
        }

        #region Public Properties

        public string DisplayProvider
        {
            get { return displayProvider; }
            set { displayProvider = value; RaisePropertyChanged("DisplayProvider"); }
        }

        public string DisplaySpread
        {
            // This is read-only and computed from Spread on every get, so it changes only when
            // UpdatePrice raises its notification.
            get { return Spread.ToString(); }
        }

        public string CcyPair
        {
            get { return ccyPair; } 
            set { ccyPair = value; RaisePropertyChanged("CcyPair"); }
        }

        public double BidPrice
        { get; set; }

        public double OfferPrice
        { get; set; }

        public double Spread
        { get; set; }

        public BidPriceControl BidPriceControl { get; set; }
        public OfferPriceControl OfferPriceControl { get; set; }
        #endregion
 
}
}
#pragma warning restore 1591
