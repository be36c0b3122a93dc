/*
 * String constants for automation event names, a success or failure status, and three order types.
 * Most values repeat their constant names; ORDER_TYPE_MARKET holds "MARKET RANGE", with a space,
 * and the acknowledgement event holds "ORDER_ACK".
 */
namespace BrameVan.Portable.GlobalData
{
    public class AutomationConstants
    {
        public const string EVENT_ORDER_SUBMISSION = "ORDER_SUBMISSION";
        public const string EVENT_MID_ORDER_SUBMISSION = "MID_ORDER_SUBMISSION";
        public const string EVENT_FULL_AMOUNT_TRADE_SUBMISSION = "FULL_AMOUNT_TRADE_SUBMISSION";

        public const string EVENT_ORDER_SUBMISSION_ACKNOWLEDGEMENT = "ORDER_ACK";

        public const string EVENT_TRADE_UPDATE = "TRADE_UPDATE";

        public const string EVENT_ORDER_UPDATE = "ORDER_UPDATE";

        public const string SUCCESS = "SUCCESS";
        public const string FAILED = "FAILED";

        public const string ORDER_TYPE_MARKET = "MARKET RANGE";
        public const string ORDER_TYPE_PEG = "PEG";
        /// <summary>
        /// AutomationConstants.ORDER_TYPE_RISKNET holds the same text as
        /// FXIUserPermissions.ALLOW_DIRECTED_ORDERS.
        /// </summary>
        public const string ORDER_TYPE_RISKNET = "RISKNET";



    }
}
