/*
 * Turns an order state into display text, with a flag that switches some states to texts for OMS
 * orders. Sixteen public static fields hold texts read from MessageDisplayUtils. GetDisplayValue
 * loads them all on first use, which it detects by ACTIVE_NONE still being empty. Several states
 * share one text.
 */
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public struct OrderStatesDisplayNameMap
    {
        /// <summary>
        /// These fields are public and writable, so other code can replace the texts. They start
        /// empty, and that empty value is what marks them as not yet loaded.
        /// </summary>
        public static string ACTIVE_NONE = string.Empty;

        public static string ACTIVE_PARTIAL = string.Empty;

        public static string CANCELING_NONE = string.Empty;

        public static string CANCELING_PARTIAL = string.Empty;

        public static string CANCELLED_NONE = string.Empty;

        public static string CANCELLED_PARTIAL = string.Empty;

        public static string EXPIRED_NONE = string.Empty;

        public static string EXPIRED_PARTIAL = string.Empty;

        public static string COMPLETED_FILLED = string.Empty;

        public static string SUSPENDED = string.Empty;

        public static string PENDING = string.Empty;

        public static string REJECTED = string.Empty;

        public static string PRE_RATE_ACTIVE_PARTIAL = string.Empty;

        public static string PRE_RATE_CANCELLED = string.Empty;

        public static string PRE_RATE_EXPIRED = string.Empty;

        public static string PRE_RATE_FILLED = string.Empty;

        /// <summary>
        /// Overwrites all sixteen fields, so any value assigned to them from outside is replaced
        /// when this runs. It runs again on any later call while ACTIVE_NONE is empty, for example
        /// when its own text lookup returns an empty string.
        /// </summary>
        private static void Initialize()
        {
            ACTIVE_NONE = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_ACTIVE_NONE");

            ACTIVE_PARTIAL = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_ACTIVE_PARTIAL");

            CANCELING_NONE = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_CANCELING_NONE");

            CANCELING_PARTIAL = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_CANCELING_PARTIAL");

            CANCELLED_NONE = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_CANCELLED_NONE");

            CANCELLED_PARTIAL = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_CANCELLED_PARTIAL");

            EXPIRED_NONE = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_EXPIRED_NONE");

            EXPIRED_PARTIAL = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_EXPIRED_PARTIAL");

            COMPLETED_FILLED = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_COMPLETED_FILLED");

            SUSPENDED = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_SUSPENDED");

            PENDING = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_PENDING");

            REJECTED = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_REJECTED");

            PRE_RATE_ACTIVE_PARTIAL = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_PRE_RATE_ACTIVE_PARTIAL");

            PRE_RATE_EXPIRED = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_PRE_RATE_EXPIRED");

            PRE_RATE_FILLED = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_PRE_RATE_FILLED");

            PRE_RATE_CANCELLED = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_PRE_RATE_CANCELLED");
        }

        public static string GetDisplayValue(OrderStates OrderState, bool IsOMSOrder = false)
        {
            // Only ACTIVE_NONE is checked, on the assumption that the other fields were loaded
            // together with it.
            if (string.IsNullOrEmpty(ACTIVE_NONE))
            {
                Initialize();
            }

            // A state not listed in the switch leaves this empty string as the result.
            string displayValue = string.Empty;
            switch (OrderState)
            {
                // These five states show ACTIVE_NONE, but for an OMS order they show PENDING
                // instead. For example, Accepted with IsOMSOrder true gives the PENDING text.
                case OrderStates.Pending:
                case OrderStates.Activated:
                case OrderStates.Accepted:
                case OrderStates.Resumed:
                case OrderStates.Amended:
                    displayValue = ACTIVE_NONE;
                    if (IsOMSOrder)
                    {
                        displayValue = PENDING;
                    }
                    break;
                // Partial shows the same ACTIVE_NONE text and ignores IsOMSOrder, so for a non-OMS
                // order it reads the same as Pending and the other four states.
                case OrderStates.Partial:
                    displayValue = ACTIVE_NONE;
                    break;
                case OrderStates.Expired:
                    displayValue = EXPIRED_NONE;
                    break;
                case OrderStates.Cancelled:
                    displayValue = CANCELLED_NONE;
                    // IsOMSOrder changes only Cancelled and the five states above, and every other
                    // state ignores it.
                    if (IsOMSOrder)
                    {
                        displayValue = REJECTED;
                    }
                    break;
                case OrderStates.Filled:
                    displayValue = COMPLETED_FILLED;
                    break;
                case OrderStates.Cancelling:
                    displayValue = CANCELING_NONE;
                    break;
                case OrderStates.Suspended:
                    displayValue = SUSPENDED;
                    break;
                // Each of the four pre-rate states has its own text and ignores IsOMSOrder.
                case OrderStates.PreRatePartial:
                    displayValue = PRE_RATE_ACTIVE_PARTIAL;
                    break;
                case OrderStates.PreRateFilled:
                    displayValue = PRE_RATE_FILLED;
                    break;
                case OrderStates.PreRateExpired:
                    displayValue = PRE_RATE_EXPIRED;
                    break;
                case OrderStates.PreRateCancelled:
                    displayValue = PRE_RATE_CANCELLED;
                    break;
            }

            return displayValue;
        }
    }
}
