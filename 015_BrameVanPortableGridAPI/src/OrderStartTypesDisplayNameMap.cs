/*
 * Converts order start types to and from fixed English labels used for order entry. The labels
 * also serve as switch cases, so the two directions agree only while the constants stay distinct.
 * Lists come out in the order Now, In, At, which differs from the order the constants are declared
 * in.
 */
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
#region OrderStartTypesDisplayNameMap
    public struct OrderStartTypesDisplayNameMap
    {
        public const string START_IN = "Start In";
        public const string START_NOW = "Start Now";
        public const string START_AT = "Start At";
        public static List<string> GetDisplayNamesForOrderEntry()
        {
            List<string> displayNameList = new List<string>();

            displayNameList.Add(START_NOW);
            displayNameList.Add(START_IN);
            displayNameList.Add(START_AT);

            return displayNameList;
        }
        /// <summary>
        /// Keeps the same Now, In, At order as the parameterless overload and leaves out each type
        /// the list contains. A null list leaves out nothing, and excluding all three types yields
        /// an empty list.
        /// </summary>
        public static List<string> GetDisplayNamesForOrderEntry(List<OrderStartTypes> ExculsionList)
        {
            List<string> displayNameList = new List<string>();

            if (ExculsionList == null || !ExculsionList.Contains(OrderStartTypes.StartNow))
            {
                displayNameList.Add(START_NOW);
            }
            if (ExculsionList == null || !ExculsionList.Contains(OrderStartTypes.StartIn))
            {
                displayNameList.Add(START_IN);
            }
            if (ExculsionList == null || !ExculsionList.Contains(OrderStartTypes.StartAt))
            {
                displayNameList.Add(START_AT);
            }

            return displayNameList;
        }
        public static OrderStartTypes GetValueForDisplayName(string DisplayName)
        {
            // Any text other than exactly "Start In" or "Start At" maps to StartNow. That includes
            // null, "Start Now" and a label with different casing.
            OrderStartTypes OrderStartType = OrderStartTypes.StartNow;
            switch (DisplayName)
            {
                case START_IN:
                    OrderStartType = OrderStartTypes.StartIn;
                    break;
                case START_AT:
                    OrderStartType = OrderStartTypes.StartAt;
                    break;
            }

            return OrderStartType;
        }
        public static string GetDisplayNameForValue(OrderStartTypes OrderStartType)
        {
            // A start type outside the three handled cases yields an empty string, which
            // GetValueForDisplayName would turn back into StartNow.
            string displayName = string.Empty;
            switch (OrderStartType)
            {
                case OrderStartTypes.StartAt:
                    displayName = START_AT;
                    break;
                case OrderStartTypes.StartIn:
                    displayName = START_IN;
                    break;
                case OrderStartTypes.StartNow:
                    displayName = START_NOW;
                    break;
            }

            return displayName;
        }
    }
    #endregion
}
