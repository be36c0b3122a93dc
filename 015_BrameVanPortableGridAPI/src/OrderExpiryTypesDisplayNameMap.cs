/*
 * Translates between OrderExpiryTypes values and the short labels shown to users. The two list
 * methods build the labels offered for selection, two lookups turn a label back into a value, and
 * GetDisplayValue goes the other way. All of them read the same public static label fields, so a
 * round trip works only when the strings match exactly (ordinal, case-sensitive). Unknown labels
 * fall back to GTC, and unlisted values fall back to an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrameVan.Portable.GridAPI
{
    public struct OrderExpiryTypesDisplayNameMap
    {
        /// <summary>
        /// These fields are static but not readonly, so assigning a new label changes what every
        /// method here emits and matches.
        /// </summary>
        public static string GTC_DISPLAY_NAME = "GTC";
        /// <summary>
        /// The GTD value is labelled "GTT": GetDisplayValue(GTD) gives "GTT", and both lookups map
        /// "GTT" back to GTD.
        /// </summary>
        public static string GTD_DISPLAY_NAME = "GTT";
        public static string IOC_DISPLAY_NAME = "IOC";
        public static string DAY_DISPLAY_NAME = "DAY";
        public static string FOK_DISPLAY_NAME = "FOK";
        public static string ENDAT_DISPLAY_NAME = "End At";
        public static string GOOD_TILL_FIXING_FULL_DISPLAY_NAME = "Good Till Fixing";
        public static string GOOD_TILL_FIXING_DISPLAY_NAME = "GTF";

        /// <summary>
        /// Returns a fixed three-label list of GTC, GTT and DAY, in that order; IOC, FOK, End At
        /// and the fixing labels are not offered.
        /// </summary>
        public static List<string> GetDisplayNames()
        {

            List<string> OrderExpiryTypeDisplayNamesList = new List<string>();
            OrderExpiryTypeDisplayNamesList.Add(GTC_DISPLAY_NAME);
            OrderExpiryTypeDisplayNamesList.Add(GTD_DISPLAY_NAME);                                 
            OrderExpiryTypeDisplayNamesList.Add(DAY_DISPLAY_NAME);

            return OrderExpiryTypeDisplayNamesList;

        }

        /// <summary>
        /// A null list excludes nothing and yields GTC, GTT, DAY and End At. Each listed enum value
        /// removes its label, and values other than these four have no effect.
        /// </summary>
        public static List<string> GetDisplayNames(List<OrderExpiryTypes> ExculsionList)
        {

            List<string> OrderExpiryTypeDisplayNamesList = new List<string>();

            if (ExculsionList == null || !ExculsionList.Contains(OrderExpiryTypes.GTC))
            {
                OrderExpiryTypeDisplayNamesList.Add(GTC_DISPLAY_NAME);
            }

            if (ExculsionList == null || !ExculsionList.Contains(OrderExpiryTypes.GTD))
            {
                OrderExpiryTypeDisplayNamesList.Add(GTD_DISPLAY_NAME);
            }

            if (ExculsionList == null || !ExculsionList.Contains(OrderExpiryTypes.DO))
            {
                OrderExpiryTypeDisplayNamesList.Add(DAY_DISPLAY_NAME);
            }

            if (ExculsionList == null || !ExculsionList.Contains(OrderExpiryTypes.ENDAt))
            {
                OrderExpiryTypeDisplayNamesList.Add(ENDAT_DISPLAY_NAME);
            }

            return OrderExpiryTypeDisplayNamesList;

        }

        /// <summary>
        /// This lookup differs from GetValueFromDisplayName only in how it treats End At.
        /// </summary>
        public static OrderExpiryTypes GetServerValueFromDisplayName(string DisplayName)
        {

            OrderExpiryTypes OrderExpiry = OrderExpiryTypes.GTC;


            if (DisplayName == GTC_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.GTC;
            }
            else if (DisplayName == GTD_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.GTD;
            }
            else if (DisplayName == IOC_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.IOC;
            }
            else if (DisplayName == DAY_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.DO;
            }
            else if (DisplayName == FOK_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.FOK;
            }
            else if (DisplayName == ENDAT_DISPLAY_NAME)
            {
                // End At becomes GTD here, while GetValueFromDisplayName gives ENDAt for the same
                // label.
                OrderExpiry = OrderExpiryTypes.GTD;
            }
            else if (DisplayName == GOOD_TILL_FIXING_DISPLAY_NAME || DisplayName == GOOD_TILL_FIXING_FULL_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.GTF;
            }

            // A null, empty or unmatched label leaves the GTC default in place.
            return OrderExpiry;

        }

        public static OrderExpiryTypes GetValueFromDisplayName(string DisplayName)
        {

            OrderExpiryTypes OrderExpiry = OrderExpiryTypes.GTC;


            if (DisplayName == GTC_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.GTC;
            }
            else if (DisplayName == GTD_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.GTD;
            }
            else if (DisplayName == IOC_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.IOC;
            }
            else if (DisplayName == DAY_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.DO;
            }
            else if (DisplayName == FOK_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.FOK;
            }
            else if (DisplayName == ENDAT_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.ENDAt;
            }
            else if(DisplayName == GOOD_TILL_FIXING_DISPLAY_NAME || DisplayName == GOOD_TILL_FIXING_FULL_DISPLAY_NAME)
            {
                OrderExpiry = OrderExpiryTypes.GTF;
            }

            return OrderExpiry;

        }

        /// <summary>
        /// GTF maps to the short "GTF" label, which both lookups accept along with the full "Good
        /// Till Fixing" form.
        /// </summary>
        public static string GetDisplayValue(OrderExpiryTypes OrderExpiryType)
        {

            string OrderExpiryTypeDisplayName = String.Empty;

            switch (OrderExpiryType)
            {
                case OrderExpiryTypes.GTC:
                    OrderExpiryTypeDisplayName = GTC_DISPLAY_NAME;
                    break;
                case OrderExpiryTypes.GTD:
                    OrderExpiryTypeDisplayName = GTD_DISPLAY_NAME;
                    break;
                case OrderExpiryTypes.IOC:
                    OrderExpiryTypeDisplayName = IOC_DISPLAY_NAME;
                    break;
                case OrderExpiryTypes.DO:
                    OrderExpiryTypeDisplayName = DAY_DISPLAY_NAME;
                    break;
                case OrderExpiryTypes.FOK:
                    OrderExpiryTypeDisplayName = FOK_DISPLAY_NAME;
                    break;
                case OrderExpiryTypes.ENDAt:
                    OrderExpiryTypeDisplayName = ENDAT_DISPLAY_NAME;
                    break;
                case OrderExpiryTypes.GTF:
                    OrderExpiryTypeDisplayName = GOOD_TILL_FIXING_DISPLAY_NAME;
                    break;
            }

            // Returns String.Empty for any value the switch does not list.
            return OrderExpiryTypeDisplayName;

        }
    }
}
