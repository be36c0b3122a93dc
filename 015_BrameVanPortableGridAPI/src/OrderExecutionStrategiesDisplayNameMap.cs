/*
 * Gives display text for an order execution strategy. Only PegToVWAP has a text, read into the
 * public VWAP field on first use, and every other strategy yields an empty string.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public struct OrderExecutionStrategiesDisplayNameMap
    {
        public static string VWAP = string.Empty;


        private static void Initialize()
        {
            VWAP = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_EXECUTION_STRATEGY_VWAP");
        }

        public static string GetDisplayValue(OrderExecutionStrategies OrderExecutionStrategy)
        {
            // While the looked-up text is empty, this reloads it on every call.
            if (string.IsNullOrEmpty(VWAP))
            {
                Initialize();
            }

            string displayValue = string.Empty;
            switch (OrderExecutionStrategy)
            {
                case OrderExecutionStrategies.PegToVWAP:
                    displayValue = VWAP;
                    break;
            }

            return displayValue;
        }
    }
}
