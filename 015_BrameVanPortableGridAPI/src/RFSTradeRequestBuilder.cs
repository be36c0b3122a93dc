/*
 * Template for building an RFSTradeRequest: GetRequest fills every field from an abstract getter,
 * so a subclass only supplies the values. The nullable spread and flag getters let a subclass
 * leave those fields null.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public abstract class RFSTradeRequestBuilder
    {
        public RFSTradeRequestBuilder()
        {
        }

        /// <summary>
        /// Getters run in the order of the initializer below. Because the method is virtual, it can
        /// be overridden to adjust the built request.
        /// </summary>
        protected virtual RFSTradeRequest GetRequest()
        {
            RFSTradeRequest requestObj = new RFSTradeRequest()
            {
                CcyPair = GetCcyPair(),
                ClientReferenceId = GetClientReferenceId(),
                DealtCcy = GetDealtCcy(),
                RFSQuoteId = GetRFSQuoteId(),
                SettlementInstructions = GetSettlementInstructions(),
                TradeChannel = GetTradeChannel(),
                TradeSide = GetTradeSide(),
                AcceptedPrice = GetAcceptedPrice(),
                Provider = GetProvider(),
                SpotSpread = GetSpotSpread(),
                ForwardSpread = GetForwardSpread(),
                FarLegForwardSpread = GetFarLegForwardSpread(),
                NPFT = GetNPFT(),
                SFT = GetSFT()
            };
            
            return requestObj;
        }

        protected abstract string GetCcyPair();
        protected abstract string GetProvider();
        protected abstract string GetClientReferenceId();
        protected abstract string GetDealtCcy();
        protected abstract string GetRFSQuoteId();
        protected abstract string GetSettlementInstructions();
        protected abstract string GetTradeChannel();
        protected abstract decimal GetAcceptedPrice();
        protected abstract RFSTradeSides GetTradeSide();
        /// <summary>
        /// Returning null leaves the spread field unset on the request rather than zero.
        /// </summary>
        protected abstract decimal? GetSpotSpread();
        protected abstract decimal? GetForwardSpread();
        protected abstract decimal? GetFarLegForwardSpread();
        protected abstract bool? GetNPFT();
        protected abstract bool? GetSFT();
    }
}
