/*
 * Keeps, for each currency pair, separate bid and offer lists of orders held as FX leg prices, and
 * turns them into an ESPQuoteBook of quotes. Orders are added, removed or have their dealt amount
 * updated by pair name and order id. GetOrderBook reads the lists into bid and offer quotes.
 * Methods marked Synchronized lock on the FXIQuotes instance, so these updates and reads do not
 * interleave. QuoteCcyPairs finds a pair by name, and QuoteCcyPair holds its currencies and two
 * leg price lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Finance;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.Utils;
using GlobalData = BrameVan.Portable.GlobalData;

namespace BrameVan.Common.OrderManagement
{
    #region FXIQuotes Class

    public class FXIQuotes
    {
        #region Variables
        public const string QUOTE_CLSFN = "TRADEABLE";

        /// <summary>
        /// Holds one entry per currency pair, created on first AddLegPrice for that pair.
        /// </summary>
        QuoteCcyPairs ccyPairs;
        #endregion

        #region Constructor
        public FXIQuotes()
        {
            this.ccyPairs = new QuoteCcyPairs();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds the order to the bid or offer side of its pair and returns false when the leg price
        /// list throws; the error is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool AddLegPrice(Order OrderObj, bool IsBid)
        {
            bool retVal = false;
            string ccyPair = OrderObj.CcyPair;
            // An unknown pair gets a new entry, and its base and variable currencies are derived
            // from the name.
            QuoteCcyPair ccyPairObj = this.ccyPairs[ccyPair];
            if (ccyPairObj == null)
            {
                ccyPairObj = new QuoteCcyPair(ccyPair);
                ccyPairs.Add(ccyPairObj);
            }
            if (IsBid)
            {
                try
                {
                    ccyPairObj.BidLegPricesObj.AddLegPrice(OrderObj, ccyPairObj.BaseCcy, ccyPairObj.VarCcy);
                    retVal = true;
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXIQuotes, while adding Order to BidLegPrices.  ", ex);
                }
            }
            else
            {
                try
                {
                    ccyPairObj.OfferLegPricesObj.AddLegPrice(OrderObj, ccyPairObj.BaseCcy, ccyPairObj.VarCcy);
                    retVal = true;
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXIQuotes, while adding Order to OfferLegPrices. ", ex);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Only the order id is known here, so it is removed from both sides; an unknown pair is
        /// ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveLegPrice(string CcyPairName, string OrderID)
        {
            try
            {
                QuoteCcyPair c = this.ccyPairs[CcyPairName];
                if (c == null)
                    return;
                c.BidLegPricesObj.RemoveLegPrice(OrderID);
                c.OfferLegPricesObj.RemoveLegPrice(OrderID);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXIQuotes.RemoveLegPrice. ", ex);
            }
        }

        /// <summary>
        /// Updates the dealt amount of the order's leg on the given side only, using the pair's
        /// base and variable currencies.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void UpdateDealtAmount(string CcyPairName, bool IsBid, double Rate, double SpotRate, double Amount, string DealtCcy, string OrderID)
        {
            try
            {
                QuoteCcyPair c = this.ccyPairs[CcyPairName];
                if (c == null)
                    return;
                if (IsBid)
                {
                    c.BidLegPricesObj.UpdateDealtAmount(c.BaseCcy, c.VarCcy, Rate, SpotRate, Amount, DealtCcy, OrderID);
                }
                else
                {
                    c.OfferLegPricesObj.UpdateDealtAmount(c.BaseCcy, c.VarCcy, Rate, SpotRate, Amount, DealtCcy, OrderID);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a new snapshot each call. An unknown pair or two empty sides return an empty book
        /// with only CcyPair, the name and the user-order-book flag set.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public ESPQuoteBook GetOrderBook(string CcyPairName)
        {
            ESPQuoteBook quoteBookObj = new ESPQuoteBook("FXI");
            quoteBookObj.CcyPair = CcyPairName;
            quoteBookObj.IsFromUserOrderBook = true;

            QuoteCcyPair ccyPairObj = this.ccyPairs[CcyPairName];
            if (ccyPairObj == null)
            {
                return quoteBookObj;
            }

            int BidLegPriceCount = ccyPairObj.BidLegPricesObj.Count;
            int OfferLegPriceCount = ccyPairObj.OfferLegPricesObj.Count;
            if (BidLegPriceCount == 0 && OfferLegPriceCount == 0)
            {
                return quoteBookObj;
            }

            //Get Bid Prices
            for (int i = 0; i < BidLegPriceCount; i++)
            {
                ESPQuote qObj = new ESPQuote();
                qObj.CcyPair = CcyPairName;
                qObj.IsBid = true;
                FXLegPrice lpObj = ccyPairObj.BidLegPricesObj[i];
                // Size is taken in the order's dealt currency, while base and term amounts are
                // given separately; all double values are cast to decimal.
                qObj.Size = (decimal)lpObj.GetDealtAmount(lpObj.OrderDealtCurrency);
                qObj.BaseAmount = (decimal)lpObj.BaseCcyDealtAmount;
                qObj.TermAmount = (decimal)lpObj.TermCcyDealtAmount;
                qObj.Provider = FXIConstants.FXI_ECN;
                qObj.Rate = (decimal)lpObj.FXPriceElementObj.FXPriceObj.BidFXRate.Rate;                
                // Every quote defaults to Aggregate, and only a Fill_or_Kill order keeps
                // Fill_or_Kill.
                qObj.SourceOrderHandlingType = (int)GlobalData.OrderHandlingTypes.Aggregate;
                if (lpObj.OrderHandlingType == GlobalData.OrderHandlingTypes.Fill_or_Kill)
                {
                    qObj.SourceOrderHandlingType = (int)GlobalData.OrderHandlingTypes.Fill_or_Kill;
                }
                
                qObj.SourceOrderType = lpObj.OrderTypeDisplayText;
                
                quoteBookObj.BidQuotes.Add(qObj);
            }
            //Get Offer Prices
            for (int i = 0; i < OfferLegPriceCount; i++)
            {
                ESPQuote qObj = new ESPQuote();
                qObj.CcyPair = CcyPairName;
                qObj.IsBid = false;
                FXLegPrice lpObj = ccyPairObj.OfferLegPricesObj[i];
                qObj.Size = (decimal)lpObj.GetDealtAmount(lpObj.OrderDealtCurrency);
                qObj.BaseAmount = (decimal)lpObj.BaseCcyDealtAmount;
                qObj.TermAmount = (decimal)lpObj.TermCcyDealtAmount;
                qObj.Provider = FXIConstants.FXI_ECN;
                qObj.Rate = (decimal)lpObj.FXPriceElementObj.FXPriceObj.OfferFXRate.Rate;         

                qObj.SourceOrderHandlingType = (int)GlobalData.OrderHandlingTypes.Aggregate;
                if (lpObj.OrderHandlingType == GlobalData.OrderHandlingTypes.Fill_or_Kill)
                {
                    qObj.SourceOrderHandlingType = (int)GlobalData.OrderHandlingTypes.Fill_or_Kill;
                }
                qObj.SourceOrderType = lpObj.OrderTypeDisplayText;
                
                quoteBookObj.OfferQuotes.Add(qObj);
            }

            return quoteBookObj;
        }

        /// <summary>
        /// Drops every pair together with its bid and offer leg prices.
        /// </summary>
        public void Clear()
        {
            this.ccyPairs.Clear();
        }
        #endregion
    }

    #endregion

    #region QuoteCcyPairs Class

    /// <summary>
    /// List of pairs with lookup by pair name.
    /// </summary>
    public class QuoteCcyPairs : List<QuoteCcyPair>
    {
        #region constructor
        public QuoteCcyPairs()
        {
        }
        #endregion

        /// <summary>
        /// Linear search that returns the first entry whose Name matches exactly, or null when none
        /// does; the Synchronized getter locks on the list instance.
        /// </summary>
        public QuoteCcyPair this[string CcyPairName]
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                int lstCount = Count;
                for (int i = 0; i < lstCount; i++)
                {
                    QuoteCcyPair ccyPairObj = base[i];
                    if (ccyPairObj.Name == CcyPairName)
                        return base[i];
                }
                return null;
            }
        }
    }
    #endregion

    #region QuoteCcyPair Class
    /// <summary>
    /// Holds one currency pair's name, its currencies, and its bid and offer leg price lists.
    /// </summary>
    public class QuoteCcyPair
    {
        #region Variables
        private string name;
        private string baseCcy;
        private string varCcy;

        private FXLegPrices bidLegPrices;
        private FXLegPrices offerLegPrices;
        #endregion

        #region Constructor
        public QuoteCcyPair(string CcyPairName)
        {
            this.name = CcyPairName;
            // CurrencyPair splits the pair name into base and variable currencies.
            CurrencyPair ccyPairObj = new CurrencyPair(CcyPairName);
            this.baseCcy = ccyPairObj.BaseCurrency;
            this.varCcy = ccyPairObj.VariableCurrency;
            // Both fields are typed as FXLegPrices but hold the bid and offer subtypes
            // respectively.
            this.bidLegPrices = new BidLegPrices();
            this.offerLegPrices = new OfferLegPrices();
        }

        #endregion

        #region Properties
        public string Name
        {
            get { return this.name; }
        }

        public string BaseCcy
        {
            get { return this.baseCcy; }
        }

        public string VarCcy
        {
            get { return this.varCcy; }
        }

        public FXLegPrices BidLegPricesObj
        {
            get { return this.bidLegPrices; }
        }

        public FXLegPrices OfferLegPricesObj
        {
            get { return this.offerLegPrices; }
        }

        #endregion

    }
    #endregion
}
