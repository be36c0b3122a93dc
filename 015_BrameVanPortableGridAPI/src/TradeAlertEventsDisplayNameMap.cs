/*
 * Maps trade alert events to fixed English labels and back. GetDisplayName switches directly on
 * the constants, while GetDisplayNames and GetValueFromDisplayName go through a static dictionary
 * built on first use. Both paths use the same three constants, so the two directions stay
 * consistent as long as each label stays distinct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    public struct TradeAlertEventsDisplayNameMap
    {
        public const string TRADE_VERIFIED = "A trade is verified";

        public const string ORDER_EXPIRED = "An order has expired";

        public const string ORDER_CANCELLED = "An order is cancelled";

        static Dictionary<TradeAlertEvents, string> displayNameMap;

        public static List<string> GetDisplayNames()
        {
            if (displayNameMap == null)
            {
                Initialize();
            }
            return displayNameMap.Values.ToList();
        }

        public static TradeAlertEvents GetValueFromDisplayName(string DisplayName)
        {
            if (displayNameMap == null)
            {
                Initialize();
            }
            // Matching is exact and case-sensitive. A label that is not in the map, or a null
            // label, makes First throw InvalidOperationException.
            return displayNameMap.First(item => item.Value.Equals(DisplayName)).Key;
        }

        public static string GetDisplayName(TradeAlertEvents TradeAlertEvent)
        {
            string displayName = string.Empty;
            switch (TradeAlertEvent)
            {
                case TradeAlertEvents.TradeIsVerified:
                    displayName = TRADE_VERIFIED;
                    break;
                case TradeAlertEvents.OrderHasExpired:
                    displayName = ORDER_EXPIRED;
                    break;
                case TradeAlertEvents.OrderIsCancelled:
                    displayName = ORDER_CANCELLED;
                    break;
            }
            return displayName;
        }

        private static void Initialize()
        {
            displayNameMap = new Dictionary<TradeAlertEvents, string>();
            // Add throws here only on a duplicate key. In that case the map is cleared, which
            // leaves it empty rather than null, so it is not rebuilt.
            try
            {
                displayNameMap.Add(TradeAlertEvents.TradeIsVerified, TRADE_VERIFIED);
                displayNameMap.Add(TradeAlertEvents.OrderHasExpired, ORDER_EXPIRED);
                displayNameMap.Add(TradeAlertEvents.OrderIsCancelled, ORDER_CANCELLED);
            }
            catch (Exception)
            {
                displayNameMap.Clear();
            }
        }
    }
}
