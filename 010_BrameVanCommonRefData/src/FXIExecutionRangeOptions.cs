/*
 * Holds execution-range settings: a dealt size, market range and fill-at-market range values, a
 * flag for using the market range, and an expiry. The constructor sets defaults for all of them
 * except expiry, which stays 0. Clone returns a copy whose dealt size is built anew.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using System;


namespace BrameVan.Common.RefData
{
    public class FXIExecutionRangeOptions
    {
        private Amount dealtSize;
        private double marketRange;
        private double fillAtMarketRange;
        private bool useMarketRange;
        private Int32 expiry;

        public FXIExecutionRangeOptions()
        {
            dealtSize = new Amount("1M");
            marketRange = 0.8;
            fillAtMarketRange = 1.6;
            useMarketRange = true;
        }

        public FXIExecutionRangeOptions Clone()
        {
            // MemberwiseClone copies every field. dealtSize is then replaced with a new Amount
            // built from AbsoluteDecimalAmount, instead of reusing the copied reference.
            FXIExecutionRangeOptions newOptionsObj = (FXIExecutionRangeOptions)this.MemberwiseClone();
            newOptionsObj.dealtSize = new Amount(dealtSize.AbsoluteDecimalAmount);
            return newOptionsObj;
        }

        public Amount DealtSize
        {
            get { return dealtSize; }
            set { dealtSize = value; }
        }

        public double MarketRange
        {
            get { return marketRange; }
            set { marketRange = value; }
        }

        public double FillAtMarketRange
        {
            get { return fillAtMarketRange; }
            set { fillAtMarketRange = value; }
        }

        public bool UseMarketRange
        {
            get { return useMarketRange; }
            set { useMarketRange = value; }
        }

        public Int32 Expiry
        {
            get { return expiry; }
            set { expiry = value; }
        }
    }
}
