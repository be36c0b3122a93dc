/*
 * Provides a market data book for a streaming currency-pair subscription that stores only a size
 * and a mid rate of its own. It passes the subscription id and pair name to the MarketDataBook
 * base. Every forward and sales-dealer member is overridden to report a fixed empty value and to
 * discard writes, so callers can treat this book and the forward-capable book the same way without
 * branching.
 */
namespace BrameVan.Common.Data
{
    public class ESPMarkeDataBook : MarketDataBook
    {
        decimal size;
        decimal midRate;

        public ESPMarkeDataBook(string SubscId, string CcyPairName)
            : base(SubscId, CcyPairName)
        {
            // Starts the inherited spread at zero, with the "--" placeholder text that the display
            // members below also use for having no value.
            this.priceSpread = 0;
            this.displayPriceSpread = "--";
        }

        public override decimal ForSize
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        public override decimal MidRate
        {
            get
            {
                return midRate;
            }
            set
            {
                midRate = value;
            }
        }

        #region Forward (Not allowed)

        /// <summary>
        /// Each member in this region ignores its setter, so assigning an expiry, far date or
        /// sales-dealer figure has no effect. Reading it back gives 0, "--", an empty string or
        /// null.
        /// </summary>
        public override int Expiry
        {
            get
            {
                return 0;
            }
            set { }
        }

        public override string DisplayFarValueDate
        {
            get
            {
                return string.Empty;
            }
            set { }
        }

        public override System.Nullable<System.DateTime> FarValueDate
        {
            get { return null; }
            set { }
        }

        public override decimal SalesDealerRateSpread
        {
            get { return 0; }
            set { }
        }

        public override string DisplaySDRateSpread
        {
            get { return "--"; }
            set { }
        }

        public override decimal SalesDealerMidRate
        {
            get { return 0; }
            set { }
        }

        public override string DisplaySDMidRateBigFigure
        {
            get { return "--"; }
            set { }
        }

        public override string DisplaySDMidRatePips
        {
            get { return "--"; }
            set { }
        }

        public override decimal SalesDealerSwapPointsSpread
        {
            get { return 0; }
            set { }
        }

        public override string DisplaySDSwapPointsSpread
        {
            get { return "--"; }
            set { }
        }

        public override string DisplaySDMidSwapPoints
        {
            get { return "--"; }
            set { }
        }

        #endregion
    }
}
