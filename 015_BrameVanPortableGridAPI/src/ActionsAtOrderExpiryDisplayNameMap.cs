/*
 * Maps an order-expiry action to a string code: FillBalanceAtMarket gives "1", and every other
 * action, including any value added later, gives "2".
 */
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    #region ActionsAtOrderExpiryDisplayNameMap
    public struct ActionsAtOrderExpiryDisplayNameMap
    {
        public static string GetRemoteNameFromType(ActionsAtOrderExpiry ActionAtOrderExpiry)
        {
            string remoteName = "2";
            if (ActionAtOrderExpiry == ActionsAtOrderExpiry.FillBalanceAtMarket)
            {
                remoteName = "1";
            }
            return remoteName;
        }
    }
    #endregion
}
