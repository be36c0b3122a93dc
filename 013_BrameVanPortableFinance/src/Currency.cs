/*
 * Holds settings for one currency: names, classification, a rounding mode stored as an integer
 * code, tick value, sort order and conversion rate. Setting the tick value recomputes the
 * read-only precision from the number of digits after the tick's decimal point.
 */
using System;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.Finance
{
    public class Currency
    {
        private string referenceId;
        private string namespaceString;
        private string shortName;
        private string longName;
        private string description;
        private string classification;
        private int roundingType;
        private double tickValue;
        private int sortOrder;
        private double conversionRate;
        private int precision;



        public Currency()
        {
            // Defaults are precision 0, rounding code 6 (the code SetRoundingType gives
            // ROUND_HALF_EVEN), and classification "CURRENCY".
            precision = 0;
            roundingType = 6;
            classification = "CURRENCY";
        }


        /// <summary>
        /// Maps rounding names to codes 0 to 7 in the order UP, DOWN, CEILING, FLOOR, HALF_UP,
        /// HALF_DOWN, HALF_EVEN, UNNECESSARY. Matching is exact and case-sensitive, and an unknown
        /// or null name leaves the current code unchanged.
        /// </summary>
        public void SetRoundingType(string RoundingTypeValue)
        {
            if (RoundingTypeValue == "ROUND_UP")
            {
                roundingType = 0;
            }
            if (RoundingTypeValue == "ROUND_DOWN")
            {
                roundingType = 1;
            }
            if (RoundingTypeValue == "ROUND_CEILING")
            {
                roundingType = 2;
            }
            if (RoundingTypeValue == "ROUND_FLOOR")
            {
                roundingType = 3;
            }
            if (RoundingTypeValue == "ROUND_HALF_UP")
            {
                roundingType = 4;
            }
            if (RoundingTypeValue == "ROUND_HALF_DOWN")
            {
                roundingType = 5;
            }
            if (RoundingTypeValue == "ROUND_HALF_EVEN")
            {
                roundingType = 6;
            }
            if (RoundingTypeValue == "ROUND_UNNECESSARY")
            {
                roundingType = 7;
            }
        }

        /// <summary>
        /// Reference ID of the Currency
        /// </summary>
        public string ReferenceId
        {
            get
            {
                return referenceId;
            }

            set
            {
                referenceId = value;
            }
        }

        /// <summary>
        /// Currency namespace
        /// </summary>
        public string NamespaceString
        {
            get
            {
                return namespaceString;
            }

            set
            {
                namespaceString = value;
            }
        }

        /// <summary>
        /// Currency short name
        /// </summary>
        public string ShortName
        {
            get
            {
                return shortName;
            }

            set
            {
                shortName = value;
            }
        }

        /// <summary>
        /// Currency Long name
        /// </summary>
        public string LongName
        {
            get
            {
                return longName;
            }

            set
            {
                longName = value;
            }
        }

        /// <summary>
        /// Currency Description
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
            }
        }

        /// <summary>
        /// Currency Classification
        /// </summary>
        public string Classification
        {
            get
            {
                return classification;
            }

            set
            {
                classification = value;
            }
        }

        /// <summary>
        /// Currency RoundingType, as set by SetRoundingType.
        /// </summary>
        public int RoundingType
        {
            get
            {
                return roundingType;
            }

            set
            {
                roundingType = value;
            }
        }

        /// <summary>
        /// Currency tick value, set to basic unit price of currency
        /// </summary>
        public double TickValue
        {
            get
            {
                return tickValue;
            }

            set
            {
                tickValue = value;
                // Precision is derived on every set, so it follows the latest tick value.
                SetPrecision();
            }
        }

        /// <summary>
        /// Calculate and sets currency precision from the tick value
        /// </summary>
        private void SetPrecision()
        {
            // Reset first, so a whole-number tick or a failed conversion leaves precision at 0.
            precision = 0;
            try
            {
                string tickValueString = Converter.ConvertToString(tickValue);
                // Splits on a literal "." regardless of format. If the formatted tick uses another
                // decimal separator, no split occurs and precision stays 0. Example: a tick
                // rendered as "0.0001" gives 4.
                string[] splitedTickvalueString = tickValueString.Split(".".ToCharArray());
                if (splitedTickvalueString.Length > 1)
                {
                    precision = splitedTickvalueString[1].Length;
                }
            }
            catch (Exception Exc)
            {
                MessageLogger.Instance.LogMessage("Exception at Currency.SetPrecision. " + Exc.Message + "\t" + Exc.StackTrace);
            }
        }

        /// <summary>
        /// Currency precision calculated from the tick value
        /// </summary>
        public int Precision
        {
            // Read-only; it changes only through the TickValue setter.
            get { return precision; }
        }
        public int SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }

        /// <summary>
        /// Conversion rate with respect to base currency
        /// </summary>
        public double ConversionRate
        {
            get { return conversionRate; }
            set { conversionRate = value; }
        }
    }
}
