/*
 * Base for RFS trade request builders that take trade details from a request and a price control.
 * GetTradeRequest stores both inputs in fields and then calls GetRequest. The protected getters
 * read those fields: currency pair, dealt currency, settlement instructions and client reference
 * come from the request, and quote id, provider, price and side come from the control.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public abstract class RFSGenericTradeRequestBuilder : RFSTradeRequestBuilder
    {
        /// <summary>
        /// Null until GetTradeRequest has stored it, and the getters dereference it without a
        /// check.
        /// </summary>
        protected RFSRequest rfsRequest;

        protected FXPriceControlBase priceControl;

        public virtual RFSTradeRequest GetTradeRequest(FXPriceControlBase PriceControlObj, RFSRequest RFSRequestObj)
        {
            RFSTradeRequest request = null;
            if (RFSRequestObj == null || PriceControlObj == null) { return request; }

            this.priceControl = PriceControlObj;
            this.rfsRequest = RFSRequestObj;

            request = GetRequest();

            return request;
        }

        protected override string GetCcyPair()
        {
            return rfsRequest.RFSPriceRequestObj.CcyPair;
        }

        protected override string GetClientReferenceId()
        {
            return rfsRequest.ClientReferenceId;
        }

        protected override string GetDealtCcy()
        {
            return rfsRequest.RFSPriceRequestObj.DealtCcy;
        }

        protected override string GetRFSQuoteId()
        {
            return priceControl.QuoteId;
        }

        protected override string GetSettlementInstructions()
        {
            return rfsRequest.RFSPriceRequestObj.SettlementInstructions;
        }

        protected override RFSTradeSides GetTradeSide()
        {
            // A bid control maps to a sell, and any other value, including false, maps to a buy.
            return priceControl.IsBidControl == true ? RFSTradeSides.RFS_SELL : RFSTradeSides.RFS_BUY;
        }

        protected override string GetProvider()
        {
            return priceControl.Provider;
        }

        protected override decimal GetAcceptedPrice()
        {
            return priceControl.Price;
        }

        protected override decimal? GetForwardSpread()
        {
            return null;
        }

        protected override decimal? GetFarLegForwardSpread()
        {
            return null;
        }

        protected override decimal? GetSpotSpread()
        {
            return null;
        }
    }
}
