using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// SDRFSTradeRequestBuilder
    /// </summary>
    abstract class SDRFSTradeRequestBuilder : RFSTradeRequestBuilder
    {
        /// <summary>
        /// These fields are set per call by GetTradeRequest, and the overrides read them during
        /// GetRequest. The overrides assume GetTradeRequest has run first, and one instance cannot
        /// safely build two requests at once.
        /// </summary>
        protected SDRFSPriceAcceptEventArgs priceAcceptEventArgs;
        protected RFSRequest rfsRequest;

        /// <summary>
        /// Returns the RFS Trade Request that is built using the RFS Request and the event args 
        /// </summary>
        /// <param name="RFSRequestObj"></param>
        /// <param name="PriceAcceptEventArgsObj"></param>
        /// <returns></returns>
        public virtual RFSTradeRequest GetTradeRequest(RFSRequest RFSRequestObj, SDRFSPriceAcceptEventArgs PriceAcceptEventArgsObj)
        {
            RFSTradeRequest tradeRequest = null;

            //Set the required input data
            if (PriceAcceptEventArgsObj == null || RFSRequestObj == null)
            {
                // A null argument returns null and leaves the previous fields unchanged.
                return tradeRequest;
            }

            // Both fields must be assigned before GetRequest, because the overrides below
            // dereference them.
            this.rfsRequest = RFSRequestObj;
            this.priceAcceptEventArgs = PriceAcceptEventArgsObj;

            //Build the request
            tradeRequest = GetRequest();

            //Return the request
            return tradeRequest;
        }

        /// <summary>
        /// Gets the accepted price.
        /// </summary>
        /// <returns></returns>
        protected override decimal GetAcceptedPrice()
        {
            // The trade is booked at the price the customer accepted, taken from the event args,
            // not from the rate request.
            return this.priceAcceptEventArgs.CustomerPrice;
        }

        /// <summary>
        /// Gets the CCY pair.
        /// </summary>
        /// <returns></returns>
        protected override string GetCcyPair()
        {
            return this.rfsRequest.RFSPriceRequestObj.CcyPair;
        }

        /// <summary>
        /// Gets the client reference id.
        /// </summary>
        /// <returns></returns>
        protected override string GetClientReferenceId()
        {
            return this.rfsRequest.ClientReferenceId;
        }

        /// <summary>
        /// Gets the dealt CCY.
        /// </summary>
        /// <returns></returns>
        protected override string GetDealtCcy()
        {
            return this.rfsRequest.RFSPriceRequestObj.DealtCcy;
        }

        /// <summary>
        /// Gets the forward spread.
        /// </summary>
        /// <returns></returns>
        protected override decimal? GetForwardSpread()
        {
            return this.priceAcceptEventArgs.ForwardSpread;
        }

        /// <summary>
        /// Gets the RFS quote id.
        /// </summary>
        /// <returns></returns>
        protected override string GetRFSQuoteId()
        {
            return this.priceAcceptEventArgs.QuoteId;
        }

        /// <summary>
        /// Gets the settlement instructions.
        /// </summary>
        /// <returns></returns>
        protected override string GetSettlementInstructions()
        {
            return this.rfsRequest.RFSPriceRequestObj.SettlementInstructions;
        }

        /// <summary>
        /// Gets the spot spread.
        /// </summary>
        /// <returns></returns>
        protected override decimal? GetSpotSpread()
        {
            return this.priceAcceptEventArgs.SpotSpread;
        }

        /// <summary>
        /// Gets the trade side.
        /// </summary>
        /// <returns></returns>
        protected override RFSTradeSides GetTradeSide()
        {
            return this.priceAcceptEventArgs.TradeSide;
        }

        /// <summary>
        /// Gets the provider.
        /// </summary>
        /// <returns></returns>
        protected override string GetProvider()
        {
            return this.priceAcceptEventArgs.Provider;
        }

        protected override bool? GetNPFT()
        {
            // The event args describe these two flags as belonging to the far leg.
            return this.priceAcceptEventArgs.NPFT;
        }

        protected override bool? GetSFT()
        {
            return this.priceAcceptEventArgs.SFT;
        }
    }

    /// <summary>
    /// SDSpotOutrightTradeRequestBuilder
    /// </summary>
    class SDSpotOutrightTradeRequestBuilder : SDRFSTradeRequestBuilder
    {
        /// <summary>
        /// Gets the trade channel.
        /// </summary>
        /// <returns></returns>
        protected override string GetTradeChannel()
        {
            // The channel is taken from the original price request.
            return this.rfsRequest.RFSPriceRequestObj.Channel;
        }

        /// <summary>
        /// Gets the far leg forward spread.
        /// </summary>
        /// <returns></returns>
        protected override decimal? GetFarLegForwardSpread()
        {
            //Always null for an outright trade
            return null;
        }
    }

    /// <summary>
    /// SDSwapTradeRequestBuilder
    /// </summary>
    class SDSwapTradeRequestBuilder : SDRFSTradeRequestBuilder
    {
        /// <summary>
        /// Gets the trade channel.
        /// </summary>
        /// <returns></returns>
        protected override string GetTradeChannel()
        {
            return this.rfsRequest.RFSPriceRequestObj.Channel;
        }

        /// <summary>
        /// Gets the far leg forward spread.
        /// </summary>
        /// <returns></returns>
        protected override decimal? GetFarLegForwardSpread()
        {
            // A swap has two legs, so its far-leg spread is passed through, unlike the outright
            // builder, which returns null.
            return this.priceAcceptEventArgs.FarLegForwardSpread;
        }
    }
}
