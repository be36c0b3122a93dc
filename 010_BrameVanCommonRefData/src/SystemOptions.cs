using BrameVan.Common.RefData;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Holds all options that relate to system
    /// i.e. user entitlements and history queries.
    /// </summary>
    public class SystemOptions
    {
        TradeHistoryQueryOptions tradeHistoryQueryOptions;
        UserPermissions userPermissions;

        /// <summary>
        /// Holds common logic to be executed for constructors.
        /// </summary>
        public SystemOptions()
        {
            tradeHistoryQueryOptions = new TradeHistoryQueryOptions();
            userPermissions = new UserPermissions();
        }

        /// <summary>
        /// Store trade history query variables.
        /// </summary>
        public TradeHistoryQueryOptions TradeHistoryQueryOptionsObj
        {
            get { return tradeHistoryQueryOptions; }
            set { tradeHistoryQueryOptions = value; }
        }

        /// <summary>
        /// Stores user permission variables
        /// </summary>
        public UserPermissions UserPermissions
        {
            get { return userPermissions; }
            set { userPermissions = value; }
        }
    }
}
