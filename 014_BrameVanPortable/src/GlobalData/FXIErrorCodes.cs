/*
 * String constants for order-error and price-taking validation identifiers. Each value is spelled
 * exactly like its constant name, so text holding one of these codes matches the name it is
 * declared under.
 */
namespace BrameVan.Portable.GlobalData
{
    public class FXIErrorCodes
    {
        public const string ORDER_ERR_INVALID_CCY_PAIR = "ORDER_ERR_INVALID_CCY_PAIR";
        public const string ORDER_ERR_INVALID_DEALT_CCY = "ORDER_ERR_INVALID_DEALT_CCY";
        public const string ORDER_ERR_INVALID_BROADCAST_ORDER_TYPE = "ORDER_ERR_INVALID_BROADCAST_ORDER_TYPE";
        public const string ORDER_ERR_INVALID_SIZE = "ORDER_ERR_INVALID_SIZE";
        public const string ORDER_ERR_INVALID_MARKET_RANGE = "ORDER_ERR_INVALID_MARKET_RANGE";
        public const string ORDER_ERR_MKT_PRICE_UNAVAILABLE = "ORDER_ERR_MKT_PRICE_UNAVAILABLE";
        public const string ORDER_ERR_INVALID_LIMIT_PRICE = "ORDER_ERR_INVALID_LIMIT_PRICE";

        public const string ORDER_ERR_CONNECTION_UNAVAILABLE = "ORDER_ERR_CONNECTION_UNAVAILABLE";

        public const string ORDER_ERR_BO_SERVICE_UNAVAILABLE = "ORDER_ERR_BO_SERVICE_UNAVAILABLE";
        public const string ORDER_ERR_SUBMISSION_FAILED = "ORDER_ERR_SUBMISSION_FAILED";

        /// <summary>
        /// SEPERATOR is spelled this way in both the name and the value, so any text compared with
        /// it must use the same spelling.
        /// </summary>
        public const string ID_PRICE_TAKING_SEPERATOR_VALIDATION = "ID_PRICE_TAKING_SEPERATOR_VALIDATION";
        public const string ID_PRICE_TAKING_VALIDATION = "ID_PRICE_TAKING_VALIDATION";


    }
}
