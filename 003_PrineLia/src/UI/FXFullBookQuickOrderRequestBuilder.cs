/*
 * Fixes the quick order trade channel to one constant string, overriding the board builder's
 * choice without reading any user option.
 */
namespace PrineLia.UI
{
    internal class FXFullBookQuickOrderRequestBuilder : FXBoardView.FXBoardQuickOrderRequestBuilder
    {
        #region Constructor
        public FXFullBookQuickOrderRequestBuilder()
        {
        } 
        #endregion

        protected override string GetTradeChannel()
        {
            string tcs = "OCX/DT/FB/LMT/QO"; // default to limit

            return tcs;
        }

    }
}
