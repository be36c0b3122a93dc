/*
 * A data carrier naming an RFS request and the bid and offer quote ids it concerns. It holds
 * optional spot, forward and far-leg forward spreads for each side, where null means no spread was
 * given.
 */
namespace BrameVan.Portable.GridAPI
{
    public class RFSNothingDoneRequest
    {
        public string ReferenceId { get; set; }

        public string BidQuoteId { get; set; }

        public string OfferQuoteId { get; set; }

        public decimal? BidSpotSpread { get; set; }

        public decimal? BidForwardSpread { get; set; }

        public decimal? BidFarLegForwardSpread { get; set; }

        public decimal? OfferSpotSpread { get; set; }

        public decimal? OfferForwardSpread { get; set; }

        public decimal? OfferFarLegForwardSpread { get; set; }
    }
}
