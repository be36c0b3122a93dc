/*
 * Abstract base for a book of bid and offer rates for one subscription and currency pair. It keeps
 * the shared fields, such as value date, spread and the size flag, and leaves the other priced and
 * display values to subclasses through abstract properties. UpdateFormatting applies the pair's
 * quote convention from the reference data to every rate, and the ValueDate setter keeps the
 * display date in step with the stored date.
 */
using System;
using BrameVan.Portable.Finance;
using BrameVan.Common.RefData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using GlobalData = BrameVan.Portable.GlobalData;

namespace BrameVan.Common.Data
{
    /// <summary>
    /// Holds a set of buy and sell ESP rates along with other needed info
    /// </summary>
    public abstract class MarketDataBook
    {
        protected DataSrcRates bidRates;
        protected DataSrcRates offerRates;

        protected string referenceId;
        protected string ccyPair;
        protected DateTime timeStamp;
        protected DateTime valueDate;
        protected string displayValueDate;
        protected decimal priceSpread;
        protected string displayPriceSpread;
        protected bool isLessThanRequestedSize;

        public abstract decimal ForSize { get; set; }
        public abstract decimal MidRate { get; set; }        
        public abstract int Expiry { get; set; }
        public abstract decimal SalesDealerRateSpread { get; set; }
        public abstract string DisplaySDRateSpread { get; set; }
        public abstract decimal SalesDealerMidRate { get; set; }
        public abstract string DisplaySDMidRateBigFigure { get; set; }
        public abstract string DisplaySDMidRatePips { get; set; }
        public abstract decimal SalesDealerSwapPointsSpread { get; set; }
        public abstract string DisplaySDSwapPointsSpread { get; set; }
        public abstract string DisplaySDMidSwapPoints { get; set; }
        public abstract DateTime? FarValueDate { get; set; }
        public abstract string DisplayFarValueDate { get; set; }

        public MarketDataBook(string SubscId, string CcyPairName)
        {
            referenceId = SubscId;
            ccyPair = CcyPairName;
            // Both rate collections start empty, so BidRates and OfferRates are not null after
            // construction unless a subclass replaces the protected fields.
            bidRates = new DataSrcRates();
            offerRates = new DataSrcRates();
        }

        /// <summary>
        /// Format for display
        /// </summary>
        public virtual void UpdateFormatting()
        {
            // Does nothing when the book has no currency pair or when the reference data is
            // missing or is not FXIRefData; the rates are then left as they were.
            if (string.IsNullOrEmpty(ccyPair))
                return;

            FXIRefData fxiRefData = GlobalData.AppData.FXIRefDataObj as FXIRefData;
            if (fxiRefData == null)
                return;

            // One quote convention is looked up per call and used for both sides; null entries in
            // either collection are skipped.
            FXRateBasis fxRateBasis = fxiRefData.GetQuoteConvention(ccyPair);
            foreach(var DataSrcObj in this.bidRates)
            {
                if (DataSrcObj != null)
                {
                    DataSrcObj.UpdateFormatting(fxRateBasis);
                }
            }
            foreach (var DataSrcObj in this.offerRates)
            {
                if (DataSrcObj != null)
                {
                    DataSrcObj.UpdateFormatting(fxRateBasis);
                }
            }
        }

        public string ReferenceId
        {
            get { return referenceId; }
        }

        public string CcyPair
        {
            get { return ccyPair; }
        }

        public DataSrcRates BidRates
        {
            get { return bidRates; }
        }

        public DataSrcRates OfferRates
        {
            get { return offerRates; }
        }

        public DateTime TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        public DateTime ValueDate
        {
            get { return valueDate; }
            set
            {
                valueDate = value;
                // DateTime.MinValue means no value date and shows as an empty string; any other
                // date is formatted by the shared formatter, so setting MinValue after a real date
                // clears the display text.
                if (valueDate != DateTime.MinValue)
                {
                    displayValueDate = BrameVan.Portable.Utils.FormatterBase.Instance.GetFormattedDate(valueDate);
                }
                else
                {
                    displayValueDate = string.Empty;
                }
            }
        }

        public decimal PriceSpread
        {
            get { return priceSpread; }
            set { priceSpread = value; }
        }

        /// <summary>
        /// Not derived from PriceSpread; callers set the two separately.
        /// </summary>
        public String DisplayPriceSpread
        {
            get { return displayPriceSpread; }
            set { displayPriceSpread = value; }
        }

        public Boolean IsLessThanRequestedSize
        {
            get { return isLessThanRequestedSize; }
            set { isLessThanRequestedSize = value; }
        }

        /// <summary>
        /// Setting this directly overrides the text set by ValueDate until ValueDate is set again.
        /// </summary>
        public string DisplayValueDate
        {
            get { return displayValueDate; }
            set { displayValueDate = value; }
        }

    }
}
