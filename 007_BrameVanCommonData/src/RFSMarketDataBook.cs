/*
 * Provides the market data book for a request-for-stream pair subscription, storing every member
 * the base declares instead of returning fixed values. These are the size, mid rate, expiry, far
 * value date and the sales-dealer rates with their display strings. Display strings start as "--",
 * and the far date's text as empty, until a value is set. Only FarValueDate derives anything,
 * keeping its display text in step with the date.
 */
using BrameVan.Portable.Utils;
using System;

namespace BrameVan.Common.Data
{
    public class RFSMarketDataBook : MarketDataBook
    {
        decimal size;
        decimal midRate;
        int expiry;

        /// <summary>
        /// Null means no far leg date; DisplayFarValueDate then reports an empty string once
        /// FarValueDate has been set to null.
        /// </summary>
        DateTime? farValueDate;
        private decimal salesDealerRateSpread;
        private decimal salesDealerMidRate;
        private decimal salesDealerSwapPointsSpread;

        private string displayFarValueDate = string.Empty;
        private string displaySDRateSpread = "--";
        private string displaySDMidRateBigFigure = "--";
        private string displaySDMidRatePips = "--";
        private string displaySDSwapPointsSpread = "--";
        private string displaySDMidSwapPoints = "--";

        public RFSMarketDataBook(string SubscId, string CcyPairName)
            : base(SubscId, CcyPairName)
        { }

        public override decimal ForSize
        {
            get { return size; }
            set { size = value; }
        }

        public override decimal MidRate
        {
            get { return midRate; }
            set { midRate = value; }
        }

        public override int Expiry
        {
            get { return expiry; }
            set { expiry = value; }
        }

        public override string DisplayFarValueDate
        {
            get { return displayFarValueDate; }
            set { displayFarValueDate = value; }
        }

        public override System.Nullable<System.DateTime> FarValueDate
        {
            get
            {
                return farValueDate;
            }
            set
            {
                // Setting a date also formats its display text, and setting null clears both, so
                // date and text agree after this setter runs. Writing DisplayFarValueDate directly
                // is not checked against the date.
                if (value.HasValue)
                {
                    farValueDate = value;
                    displayFarValueDate = FormatterBase.Instance.GetFormattedDate(farValueDate.Value);
                }
                else
                {
                    farValueDate = null;
                    displayFarValueDate = string.Empty;
                }
            }
        }

        public override decimal SalesDealerRateSpread
        {
            get { return salesDealerRateSpread; }
            set { salesDealerRateSpread = value; }
        }

        /// <summary>
        /// Numeric and display sales-dealer members are separate fields with plain setters. Whoever
        /// sets a number must also set its text, or the text keeps its previous value or the "--"
        /// default.
        /// </summary>
        public override string DisplaySDRateSpread
        {
            get { return displaySDRateSpread; }
            set { displaySDRateSpread = value; }
        }

        public override decimal SalesDealerMidRate
        {
            get { return salesDealerMidRate; }
            set { salesDealerMidRate = value; }
        }

        public override string DisplaySDMidRateBigFigure
        {
            get { return displaySDMidRateBigFigure; }
            set { displaySDMidRateBigFigure = value; }
        }
        public override string DisplaySDMidRatePips
        {
            get { return displaySDMidRatePips; }
            set { displaySDMidRatePips = value; }
        }

        public override decimal SalesDealerSwapPointsSpread
        {
            get { return salesDealerSwapPointsSpread; }
            set { salesDealerSwapPointsSpread = value; }
        }

        public override string DisplaySDSwapPointsSpread
        {
            get { return displaySDSwapPointsSpread; }
            set { displaySDSwapPointsSpread = value; }
        }

        public override string DisplaySDMidSwapPoints
        {
            get { return displaySDMidSwapPoints; }
            set { displaySDMidSwapPoints = value; }
        }
    }
}
