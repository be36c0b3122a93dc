/*
 * Turns an order execution state into display text. ACTIVE and DELAYED are public static fields
 * filled from MessageDisplayUtils on the first call, and an empty ACTIVE is what triggers the
 * fill. STOPPED shows the DELAYED text, INACTIVE falls back to Converter's string form of the
 * enum, and any other state yields an empty string.
 */
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public struct OrderExecutionStatesDisplayNameMap
    {
        public static string ACTIVE = string.Empty;

        public static string DELAYED = string.Empty;


        private static void Initialize()
        {
            ACTIVE = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_ACTIVE_NONE");

            DELAYED = MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_STATE_DELAYED");

        }

        public static string GetDisplayValue(OrderExecutionStates OrderExecutionState)
        {
            // If the looked-up ACTIVE text is itself empty, every call reloads both texts.
            if (string.IsNullOrEmpty(ACTIVE))
            {
                Initialize();
            }

            string displayValue = string.Empty;
            switch (OrderExecutionState)
            {
                case OrderExecutionStates.ACTIVE:
                    displayValue = ACTIVE;
                    break;
                case OrderExecutionStates.STOPPED:
                    displayValue = DELAYED;
                    break;
                case OrderExecutionStates.INACTIVE:
                    displayValue = Converter.ConvertToString(OrderExecutionState);
                    break;
            }

            return displayValue;
        }
    }
}
