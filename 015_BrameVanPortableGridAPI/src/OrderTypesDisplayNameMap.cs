/*
 * Converts between OrderTypes values and their on-screen labels, and decides which order types the
 * current user may pick. GetSupportedOrderTypes reads permission flags from
 * AppData.UserPermissionsObj, and GetSupportedDisplayNames runs that list through GetDisplayName
 * to build the label list. GetValueFromDisplayName reverses the mapping. The labels are
 * compile-time constants, which lets the reverse lookup switch on them directly.
 */
using System;
using System.Collections.Generic;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public struct OrderTypesDisplayNameMap
    {
        /// <summary>
        /// Labels must stay distinct, because two equal constants would give duplicate case labels
        /// in GetValueFromDisplayName, which does not compile.
        /// </summary>
        public const string ORDER_TYPE_LIMIT_DISPLAY_NAME          = "Limit";
        public const string ORDER_TYPE_MARKET_DISPLAY_NAME         = "Market";
        public const string ORDER_TYPE_STOP_DISPLAY_NAME           = "STOP";
        public const string ORDER_TYPE_STOP_LIMIT_DISPLAY_NAME     = "STOP LMT";
        public const string ORDER_TYPE_OCO_DISPLAY_NAME            = "OCO";
        public const string ORDER_TYPE_NON_FIXING_RISKNET_DISPLAY_NAME = "OCX RiskNet";
        public const string ORDER_TYPE_FIXING_RISKNET_DISPLAY_NAME = "OCX Fixing";
        public const string ORDER_TYPE_TWAP_DISPLAY_NAME           = "TWAP";
        public const string ORDER_TYPE_PEG_DISPLAY_NAME            = "Peg";
        public const string ORDER_TYPE_TPSL_DISPLAY_NAME           = "TP/SL";
        public const string ORDER_TYPE_LIT_SWITCH_ALGO_DISPLAY_NAME   = "Lit Switch";
        public const string ORDER_TYPE_DARK_SWITCH_ALGO_DISAPLY_NAME  = "Dark Switch";
        public const string ORDER_TYPE_LOOP_DISPLAY_NAME           = "LOOP";

        /// <summary>
        /// Offers at most Limit, Market and STOP, in that order; a null list excludes nothing, and
        /// other enum values in the list have no effect. This set is narrower than the one from
        /// GetSupportedDisplayNames.
        /// </summary>
        public static List<string> GetDisplayNames(List<OrderTypes> ExculdeTypes)
        {
            List<string> OrderTypeDisplayNamesList = new List<string>();

            if (ExculdeTypes == null || !ExculdeTypes.Contains(OrderTypes.Limit))
            {
                OrderTypeDisplayNamesList.Add(ORDER_TYPE_LIMIT_DISPLAY_NAME);
            }

            if (ExculdeTypes == null || !ExculdeTypes.Contains(OrderTypes.Market))
            {
                OrderTypeDisplayNamesList.Add(ORDER_TYPE_MARKET_DISPLAY_NAME);
            }

            if (ExculdeTypes == null || !ExculdeTypes.Contains(OrderTypes.Stop))
            {
                OrderTypeDisplayNamesList.Add(ORDER_TYPE_STOP_DISPLAY_NAME);
            }

            return OrderTypeDisplayNamesList;
        }

        /// <summary>
        /// Every value handled by the reverse lookup has a case here, so those labels round-trip; a
        /// value outside the switch yields String.Empty.
        /// </summary>
        public static string GetDisplayName(OrderTypes OrderType)
        {
            string OrderTypeStr = String.Empty;
            switch (OrderType)
            {
                case OrderTypes.Limit:
                    OrderTypeStr = ORDER_TYPE_LIMIT_DISPLAY_NAME;
                    break;

                case OrderTypes.Market:
                    OrderTypeStr = ORDER_TYPE_MARKET_DISPLAY_NAME;
                    break;

                case OrderTypes.Stop:
                    OrderTypeStr = ORDER_TYPE_STOP_DISPLAY_NAME;
                    break;

                case OrderTypes.StopLimit:
                    OrderTypeStr = ORDER_TYPE_STOP_LIMIT_DISPLAY_NAME;
                    break;

                case OrderTypes.OCO:
                    OrderTypeStr = ORDER_TYPE_OCO_DISPLAY_NAME;
                    break;

                case OrderTypes.NonFixingRiskNet:
                    OrderTypeStr = ORDER_TYPE_NON_FIXING_RISKNET_DISPLAY_NAME;
                    break;

                case OrderTypes.FixingRiskNet:
                    OrderTypeStr = ORDER_TYPE_FIXING_RISKNET_DISPLAY_NAME;
                    break;

                case OrderTypes.TWAP:
                    OrderTypeStr = ORDER_TYPE_TWAP_DISPLAY_NAME;
                    break;

                case OrderTypes.PEG:
                    OrderTypeStr = ORDER_TYPE_PEG_DISPLAY_NAME;
                    break;

                case OrderTypes.TPSL:
                    OrderTypeStr = ORDER_TYPE_TPSL_DISPLAY_NAME;
                    break;

                case OrderTypes.LitSwitch:
                    OrderTypeStr = ORDER_TYPE_LIT_SWITCH_ALGO_DISPLAY_NAME;
                    break;

                case OrderTypes.DarkSwitch:
                    OrderTypeStr = ORDER_TYPE_DARK_SWITCH_ALGO_DISAPLY_NAME;
                    break;

                case OrderTypes.Loop:
                    OrderTypeStr = ORDER_TYPE_LOOP_DISPLAY_NAME;
                    break;
            }

            return OrderTypeStr;
        }

        /// <summary>
        /// Unknown names give Limit.
        /// </summary>
        public static OrderTypes GetValueFromDisplayName(string DisplayName)
        {
            OrderTypes OrderType = OrderTypes.Limit;
            // A null DisplayName matches no case and so also yields Limit.
            switch(DisplayName)
            {
                case ORDER_TYPE_LIMIT_DISPLAY_NAME:
                    OrderType = OrderTypes.Limit;
                    break;

                case ORDER_TYPE_MARKET_DISPLAY_NAME:
                    OrderType = OrderTypes.Market;
                    break;

                case ORDER_TYPE_STOP_DISPLAY_NAME:
                    OrderType = OrderTypes.Stop;
                    break;

                case ORDER_TYPE_STOP_LIMIT_DISPLAY_NAME:
                    OrderType = OrderTypes.StopLimit;
                    break;

                case ORDER_TYPE_OCO_DISPLAY_NAME:
                    OrderType = OrderTypes.OCO;
                    break;

                case ORDER_TYPE_NON_FIXING_RISKNET_DISPLAY_NAME:
                    OrderType = OrderTypes.NonFixingRiskNet;
                    break;

                case ORDER_TYPE_FIXING_RISKNET_DISPLAY_NAME:
                    OrderType = OrderTypes.FixingRiskNet;
                    break;

                case ORDER_TYPE_TWAP_DISPLAY_NAME:
                    OrderType = OrderTypes.TWAP;
                    break;

                case ORDER_TYPE_PEG_DISPLAY_NAME:
                    OrderType = OrderTypes.PEG;
                    break;

                case ORDER_TYPE_TPSL_DISPLAY_NAME:
                    OrderType = OrderTypes.TPSL;
                    break;

                case ORDER_TYPE_LIT_SWITCH_ALGO_DISPLAY_NAME:
                    OrderType = OrderTypes.LitSwitch;
                    break;

                case ORDER_TYPE_DARK_SWITCH_ALGO_DISAPLY_NAME:
                    OrderType = OrderTypes.DarkSwitch;
                    break;

                case ORDER_TYPE_LOOP_DISPLAY_NAME:
                    OrderType = OrderTypes.Loop;
                    break;

            }

            return OrderType;
        }

        /// <summary>
        /// Limit, Market, Stop, StopLimit, NonFixingRiskNet, TPSL and FixingRiskNet are always
        /// included, giving seven to ten entries; OCO, PEG and Loop are never returned.
        /// </summary>
        public static List<OrderTypes> GetSupportedOrderTypes()
        {
            List<OrderTypes> SupportedOrderTypes = new List<OrderTypes>();

            SupportedOrderTypes.Add(OrderTypes.Limit);

            SupportedOrderTypes.Add(OrderTypes.Market);

            SupportedOrderTypes.Add(OrderTypes.Stop);

            SupportedOrderTypes.Add(OrderTypes.StopLimit);

            SupportedOrderTypes.Add(OrderTypes.NonFixingRiskNet);

            // Each permission flag is read at call time, so the list reflects the user's
            // permissions at the moment of the call.
            if (AppData.UserPermissionsObj.AllowTWAPOrders)
            {
                SupportedOrderTypes.Add(OrderTypes.TWAP);
            }


            // The insertion sequence fixes the order: TWAP, when allowed, comes before TPSL and
            // FixingRiskNet, and the two switch algos come last.
            SupportedOrderTypes.Add(OrderTypes.TPSL);

            SupportedOrderTypes.Add(OrderTypes.FixingRiskNet);

            if (AppData.UserPermissionsObj.AllowLitSwitchAlgoOrders)
            {
                SupportedOrderTypes.Add(OrderTypes.LitSwitch);
            }

            if (AppData.UserPermissionsObj.AllowDarkSwitchAlgoOrders)
            {
                SupportedOrderTypes.Add(OrderTypes.DarkSwitch);
            }

            return SupportedOrderTypes;
        }

        /// <summary>
        /// Keeps the order of GetSupportedOrderTypes. With all permissions the result is Limit,
        /// Market, STOP, STOP LMT, OCX RiskNet, TWAP, TP/SL, OCX Fixing, Lit Switch, Dark Switch.
        /// </summary>
        public static List<string> GetSupportedDisplayNames()
        {
            string OrderTypeStr = String.Empty;
            List<string> OrderTypesStr = new List<string>();

            List<OrderTypes> OrderTypes = OrderTypesDisplayNameMap.GetSupportedOrderTypes();

            foreach (OrderTypes OrderType in OrderTypes)
            {
                OrderTypeStr = OrderTypesDisplayNameMap.GetDisplayName(OrderType);

                // Skips labels already added, so an empty label from an unmapped type, or any
                // repeated label, appears at most once.
                if (!OrderTypesStr.Contains(OrderTypeStr))
                {
                    OrderTypesStr.Add(OrderTypeStr);
                }
            }

            return OrderTypesStr;
        }
    }
}
