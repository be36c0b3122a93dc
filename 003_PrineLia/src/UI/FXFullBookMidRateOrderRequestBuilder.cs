/*
 * Supplies the trade channel string for mid-rate orders by overriding the board builder's version,
 * picking one of three fixed strings from the user's mid-order type setting.
 */
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.GridAPI;

namespace PrineLia.UI
{
    /// <summary>
    /// Builds order requests for mid rate orders
    /// </summary>
    class FXFullBookMidRateOrderRequestBuilder : FXBoardView.FXBoardMidRateOrderRequestBuilder
    {
        #region Constructor
        public FXFullBookMidRateOrderRequestBuilder()
        {
        } 
        #endregion

        protected override string GetTradeChannel()
        {
            string tcs = "OCX/DT/FB/LMT/MID"; // default to limit mid

            // Only PegToMidLimit and RiskNet change the channel; any other order type keeps the
            // limit default set above.
            if (userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.PegToMidLimit)
            {
                tcs = "OCX/DT/FB/PEG/MID";
            }
            else if (userOptions.FXIOptionsObj.MidOrderOptionsObj.OrderType == OrderTypes.RiskNet)
            {
                tcs = "OCX/DT/FB/RISKNET/MID";
            }

            return tcs;
        }
    }
}
