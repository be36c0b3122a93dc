/*
 * Builds a lookup from the OrderAtDays values T0 through T5 to display texts from
 * MessageDisplayUtils, and answers lookups in both directions from it. Both public methods fill
 * the shared static dictionary on first use, while it is still null, and reuse it afterwards. If
 * any text lookup throws, the dictionary is cleared but left non-null. It is then never refilled,
 * so later calls see no names at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    #region OrderAtDaysDisplayNameMap
    public struct OrderAtDaysDisplayNameMap
    {
        private static Dictionary<OrderAtDays, string> displayNameMap;

        private static void Initialize()
        {
            displayNameMap = new Dictionary<OrderAtDays, string>();
            try
            {
                displayNameMap.Add(OrderAtDays.T0, MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_ATDAYS_0"));
                displayNameMap.Add(OrderAtDays.T1, MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_ATDAYS_1"));
                displayNameMap.Add(OrderAtDays.T2, MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_ATDAYS_2"));
                displayNameMap.Add(OrderAtDays.T3, MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_ATDAYS_3"));
                displayNameMap.Add(OrderAtDays.T4, MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_ATDAYS_4"));
                displayNameMap.Add(OrderAtDays.T5, MessageDisplayUtils.Instance.GetDisplayText("ID_ORDER_ATDAYS_5"));
            }
            catch (Exception)
            {
                displayNameMap.Clear();
            }
        }

        public static List<string> GetDisplayNames()
        {
            if (displayNameMap == null)
            {
                Initialize();
            }
            return displayNameMap.Values.ToList();
        }

        public static OrderAtDays GetValueFromDisplayName(string DisplayName)
        {
            if (displayNameMap == null)
            {
                Initialize();
            }
            // First throws InvalidOperationException when no text matches exactly, which includes
            // the case where the map was left empty. If two values share a text, whichever entry
            // is enumerated first wins.
            return displayNameMap.First(item => item.Value.Equals(DisplayName)).Key;
        }
    }
    #endregion
}
