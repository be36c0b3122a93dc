/*
 * Represents a currency pair as a "/"-joined name plus its two currencies, with two sort orders.
 * The name and the parts are stored separately: the string constructor splits the name, while the
 * Name getter builds it from the parts only while it is empty. GetCurrency2 returns the other
 * currency of a pair.
 */
using System;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.Finance
{
    public class CurrencyPair
    {
        /// <summary>
        /// Delimiter for string seperating the currency.
        /// </summary>
        public const string DELIMITER = "/";

        private string name;
        /// <summary>
        /// The first currency in the CcyPair
        /// </summary>
        private string baseCurrency;

        /// <summary>
        /// The second currency
        /// </summary>
        private string variableCurrency;


        private int primarySortOrder;
        private int secondarySortOrder;

        public CurrencyPair()
        {
            this.name = string.Empty;
            this.baseCurrency = string.Empty;
            this.variableCurrency = string.Empty;
        }
        /// <summary>
        /// Parameterised Constructor. 
        /// Parses the ccypairname and sets its in the data memebers.
        /// </summary>
        /// <param name="CcyPairName"></param>
        public CurrencyPair(string CcyPairName)
        {
            name = CcyPairName;
            try
            {
                // Parts after the second are ignored, so "EUR/USD/X" yields EUR and USD. Without a
                // "/", index 1 throws after baseCurrency has been set to the whole name; the
                // exception is logged and variableCurrency stays null. A null name throws at
                // Split, leaving both parts null.
                string[] currency = name.Split(DELIMITER.ToCharArray(), StringSplitOptions.None);
                baseCurrency = currency[0];
                variableCurrency = currency[1];
            }
            catch (Exception Exc)
            {
                MessageLogger.Instance.LogMessage("Exception while creating CurrencyPair for " + CcyPairName + "\t" + Exc.Message + "\t" + Exc.StackTrace);
            }

        }
        /// <summary>
        /// Get/sets the currency pair name.
        /// </summary>
        public string Name
        {
            get
            {
                // Built only when name is empty and both parts are set, then kept. Later changes
                // to either currency do not update a name that is already non-empty.
                if (name == string.Empty && !string.IsNullOrEmpty(this.baseCurrency) && !string.IsNullOrEmpty(this.variableCurrency))
                {
                    name = baseCurrency + DELIMITER + variableCurrency;
                }
                return name;
            }
            set { name = value; }
        }


        /// <summary>
        /// Gets/set the base currency.
        /// </summary>
        public string BaseCurrency
        {
            get { return baseCurrency; }
            set { baseCurrency = value; }
        }


        /// <summary>
        /// Gets/sets the variable currency.
        /// </summary>
        public string VariableCurrency
        {
            get { return variableCurrency; }
            set { variableCurrency = value; }
        }

        public int PrimarySortOrder
        {
            get { return this.primarySortOrder; }
            set { this.primarySortOrder = value; }
        }

        public int SecondarySortOrder
        {
            get { return this.secondarySortOrder; }
            set { this.secondarySortOrder = value; }
        }

        /// <summary>
        /// Returns the side that is not Currency1, using an exact, case-sensitive comparison. Any
        /// value that does not match the base currency, including one matching neither side,
        /// returns the base currency.
        /// </summary>
        public string GetCurrency2(string Currency1)
        {
            if (Currency1 == this.BaseCurrency)
            {
                return this.VariableCurrency;
            }
            else
            {
                return this.BaseCurrency;
            }
        }


        public static string GetCurrency2(string CcyPairName, string Currency1)
        {
            try
            {
                // Same rule as the instance method, applied to a name string. A null name, or one
                // without "/", is logged and gives an empty string.
                string[] currency = CcyPairName.Split(DELIMITER.ToCharArray(), StringSplitOptions.None);
                string BaseCurrency = currency[0];
                string VariableCurrency = currency[1];
                if (Currency1 == BaseCurrency)
                {
                    return VariableCurrency;
                }
                else
                {
                    return BaseCurrency;
                }
            }
            catch (Exception Exc)
            {
                MessageLogger.Instance.LogMessage("Exception at CurrencyPair.GetCurrency2. " + Exc.Message + "\t" + Exc.StackTrace);
                return string.Empty;
            }      
        }





    }
}
