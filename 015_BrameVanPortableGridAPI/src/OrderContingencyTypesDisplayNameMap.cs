/*
 * Gives the display text for an order contingency type. OTO gets its own text, while
 * OUO_PROPORTIONAL, OUO_ABSOLUTE and OCO all share the OCO text.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    #region OrderContingencyTypesDisplayNameMap
    public struct OrderContingencyTypesDisplayNameMap
    {
        public static string GetDisplayName(OrderContingencyTypes OrderContingencyType)
        {
            // Stays empty for any other contingency type, so callers get an empty string rather
            // than an error.
            string displayName = string.Empty;
            if (OrderContingencyType == OrderContingencyTypes.OTO)
            {
                displayName = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_OTO");
            }
            else if (OrderContingencyType == OrderContingencyTypes.OUO_PROPORTIONAL || OrderContingencyType == OrderContingencyTypes.OUO_ABSOLUTE || OrderContingencyType == OrderContingencyTypes.OCO)
            {
                displayName = MessageDisplayUtils.Instance.GetDisplayText("ID_DISPLAY_OCO");
            }
            return displayName;
        }
    }
    #endregion
}
