/*
 * Gives the proper-case display text for an RFS trade side from MessageDisplayUtils. Buy, Sell and
 * TwoWay each have their own text key, and any other side yields an empty string.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    #region RFSTradeSidesDisplayNameMap
    public struct RFSTradeSidesDisplayNameMap
    {
        public static string GetDisplayName(RFSTradeSides RFSTradeSide)
        {
            // The texts are looked up on every call rather than cached, unlike the order state
            // maps.
            string displayName = string.Empty;
            if (RFSTradeSide == RFSTradeSides.Buy)
            {
                displayName = MessageDisplayUtils.Instance.GetDisplayText("BUY_TEXT_PROPER_CASE");
            }
            else if (RFSTradeSide == RFSTradeSides.Sell)
            {
                displayName = MessageDisplayUtils.Instance.GetDisplayText("SELL_TEXT_PROPER_CASE");
            }
            else if (RFSTradeSide == RFSTradeSides.TwoWay)
            {
                displayName = MessageDisplayUtils.Instance.GetDisplayText("TWO_WAY_TEXT_PROPER_CASE");
            }
            return displayName;
        }
    }
    #endregion
}
