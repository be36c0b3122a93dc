 /*
  * Quote data types for request-for-stream pricing. RFSQuoteBook extends QuoteBook with a trade
  * type, near and far value dates, an expiry and a pool of unattached far-leg quotes. For
  * forward-forward and swap books, ProcessFarLegQuotes moves matching far legs from that pool onto
  * the bid and offer near-leg quotes. FXQuote is the abstract quote shape. RFSQuote implements it
  * with plain backing fields and adds the customer spread values that ProviderSpreadConfig writes.
  */
 using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;


namespace BrameVan.Portable.GridAPI
{
    public class RFSQuoteBook : QuoteBook<RFSQuote>
    {
        public RFSQuoteBook() :base()
        {
            // Defaults to spot, with both value dates at DateTime.MinValue, which the request
            // validator treats as "no date", and an empty far-leg pool.
            TradeType = TradeTypes.Spot;
            ValueDate = FarValueDate = DateTime.MinValue;
            FarLegQuotes = new List<RFSQuote>();
        }

        public RFSQuoteBook(string Id) : base(Id)
        {
            TradeType = TradeTypes.Spot;
            ValueDate = FarValueDate = DateTime.MinValue;
            FarLegQuotes = new List<RFSQuote>();
        }

        /// <summary>
        /// Copy constructor copies trade type, dates and expiry, and gives the copy its own list
        /// of the source's far-leg quotes.
        /// </summary>
        public RFSQuoteBook(RFSQuoteBook RFSQuoteBookObj) : base(RFSQuoteBookObj)
        {
            TradeType = RFSQuoteBookObj.TradeType;
            ValueDate = RFSQuoteBookObj.ValueDate;
            FarValueDate = RFSQuoteBookObj.FarValueDate;
            Expiry = RFSQuoteBookObj.Expiry;
            // The copy gets a new list holding the same RFSQuote objects, so removing from one
            // book's pool does not affect the other's.
            FarLegQuotes = RFSQuoteBookObj.FarLegQuotes != null ? new List<RFSQuote>(RFSQuoteBookObj.FarLegQuotes) : new List<RFSQuote>();
        }

        public void ProcessFarLegQuotes()
        {
            // For other trade types the pool is left untouched and no near leg gets a far leg.
            if (TradeType == TradeTypes.FwdFwd || TradeType == TradeTypes.Swap)
            {
                RFSQuote farLegQuote;
                foreach (RFSQuote quote in BidQuotes)
                {
                    // A bid near leg takes the non-bid far leg with the same reference id; the
                    // offer loop below does the reverse.
                    farLegQuote = GetFarLegQuote(quote.QuoteReferenceId, false);
                    if (farLegQuote != null)
                    {
                        // Taking the far leg out of the pool means it attaches to one near leg
                        // only. A later near leg with the same id and side finds nothing and keeps
                        // its previous FarLegQuote. Unmatched far legs stay in the pool.
                        FarLegQuotes.Remove(farLegQuote);
                        quote.FarLegQuote = farLegQuote;
                    }
                }

                foreach (RFSQuote quote in OfferQuotes)
                {
                    farLegQuote = GetFarLegQuote(quote.QuoteReferenceId, true);
                    if (farLegQuote != null)
                    {
                        FarLegQuotes.Remove(farLegQuote);
                        quote.FarLegQuote = farLegQuote;
                    }
                }

            }
        }

        /// <summary>
        /// Linear scan that returns the first match on both reference id and side, or null.
        /// </summary>
        private RFSQuote GetFarLegQuote(string QuoteReferenceId, bool IsBid)
        {
            RFSQuote farlegQuote = null;
            foreach (RFSQuote quote in FarLegQuotes)
            {
                if (quote.QuoteReferenceId == QuoteReferenceId && quote.IsBid == IsBid) 
                {
                    farlegQuote = quote;
                    break;
                }
            }

            return farlegQuote;
        }

        public List<RFSQuote> FarLegQuotes;        
        public TradeTypes TradeType;
        public DateTime ValueDate;
        public DateTime FarValueDate;
        public int Expiry;
    }

    public abstract class FXQuote
    {
        protected FXQuote()
        {
        }

        public abstract decimal DealtAmount { get; set; }
        public abstract decimal SettledAmount { get; set; }
        public abstract decimal SpotRate { get; set; }
        public abstract decimal ForwardPoints { get; set; }
        public abstract decimal MidRate { get; set; }
        public abstract FXQuote FarLegQuote { get; set; }
        public string CcyPair;
        public string Provider;
        public bool IsBid;
        public int Tier;
        public decimal Rate;
        public string QuoteReferenceId;
        public int SourceOrderHandlingType;
        public string SourceOrderType; 
        public decimal BaseAmount;
        public decimal TermAmount;
        public bool NearLeg;    
        protected decimal size;
        public TradeTypes TradeType;

        public decimal Size
        {
            get
            {
                return size;
            }

            set
            {
                // Zero and negative sizes are stored as 0, so for example −5 becomes 0.
                if (value <= 0)
                {
                    size = 0;
                    return;
                }

                size = value;                
            }
        }
    }

    public class RFSQuote : FXQuote
    {
        public RFSQuote()
        {
        }

        public override decimal DealtAmount
        {
            get { return dealtAmount; }
            set { dealtAmount = value; }

        }
        public override decimal SettledAmount
        {
            get { return settledAmount; }
            set { settledAmount = value; }

        }
        public override decimal SpotRate
        {
            get { return spotRate; }
            set { spotRate = value; }

        }
        public override decimal ForwardPoints
        {
            get { return forwardPoints; }
            set { forwardPoints = value; }

        }
        public override decimal MidRate
        {
            get { return midRate; }
            set { midRate = value; }

        }
        public override FXQuote FarLegQuote
        {
            get { return farLegRFSQuote; }
            // The cast throws InvalidCastException for an FXQuote that is not an RFSQuote; null is
            // accepted.
            set { farLegRFSQuote = (RFSQuote)value; }
        }

        public int ProviderSortIndex { get; set; }
        /// <summary>
        /// Written by ProviderSpreadConfig.UpdateSpread; the forward-points spread is set only for
        /// non-spot trades.
        /// </summary>
        public decimal CustomerFwdPointsSpread { get; set; }
        public decimal CustomerSpotSpread { get; set; }
        public bool IsBidOfferRateFlipped { get; set; }

        private decimal dealtAmount;
        private decimal settledAmount;
        private decimal spotRate;
        private decimal forwardPoints;
        private decimal midRate;
        private RFSQuote farLegRFSQuote;
    }
}
