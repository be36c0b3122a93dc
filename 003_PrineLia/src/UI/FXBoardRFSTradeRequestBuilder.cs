/*
 * Builds RFS trade requests for the FX board: it returns null when either input is missing or the
 * control's price is zero, and otherwise supplies a fixed trade channel and null flags to the base
 * builder.
 */
using BrameVan.Portable.GridAPI;


namespace PrineLia.UI
{
    public class FXBoardRFSTradeRequestBuilder : RFSGenericTradeRequestBuilder
    {
        public FXBoardRFSTradeRequestBuilder() { }

        public override RFSTradeRequest GetTradeRequest(FXPriceControlBase PriceControlObj, RFSRequest RFSRequestObj)
        {
            if (RFSRequestObj == null || PriceControlObj == null) { return null; }
            // A zero price returns null before the base builder stores any state.
            if (PriceControlObj.Price == 0) { return null; }

            return base.GetTradeRequest(PriceControlObj, RFSRequestObj);
        }

        protected override string GetTradeChannel()
        {
            return "OCX/DT/BD/FA";
        }

        protected override bool? GetNPFT()
        {
            return null;
        }

        protected override bool? GetSFT()
        {
            return null;
        }
    }
}
