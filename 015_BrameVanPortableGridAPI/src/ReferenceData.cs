/*
 * Builds reference data from JSON objects. CcyRefData reads its fields directly by fixed keys, and
 * numbers are parsed with the culture from Converter.GetDefaultCultureInfo. ProviderInfo starts
 * from the provider name and then fills in the index, long name and RFS flag from JSON.
 * ReferenceDataCollection holds the resulting dictionaries of currency pairs and providers. Both
 * structs expose fields only through getters, so their values are fixed once constructed.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Globalization;


namespace BrameVan.Portable.GridAPI
{
    public struct CcyRefData
    {
        internal const string SHORT_NAME = "shortName";
        const string CLASSIFICATION = "instrumentType";
        const string SORT_ORDER = "sortOrder";
        const string ROUNDING_TYPE = "roundingType";
        const string TICK_VALUE = "tickValue";

        /// <summary>
        /// A missing key leaves a string field null. A missing sortOrder or tickValue fails on
        /// ToString, and a non-numeric one fails in Parse, so the constructor throws instead of
        /// defaulting.
        /// </summary>
        public CcyRefData(JObject CcyRefDataDescription)
        {
            shortName = (string)CcyRefDataDescription[SHORT_NAME];
            classification = (string)CcyRefDataDescription[CLASSIFICATION];
            sortOrder = int.Parse(CcyRefDataDescription[SORT_ORDER].ToString(), NumberStyles.Any, Converter.GetDefaultCultureInfo());
            roundingType= (string)CcyRefDataDescription[ROUNDING_TYPE];
            // The token is formatted and reparsed with the same culture, so the decimal separator
            // matches in both directions.
            tickValue= decimal.Parse(((JValue)CcyRefDataDescription[TICK_VALUE]).ToString(Converter.GetDefaultCultureInfo()), NumberStyles.Any, Converter.GetDefaultCultureInfo());
        }

        string shortName;
        public string ShortName { get { return shortName; } }
        string classification;
        public string Classification { get { return classification; } }
        int sortOrder;
        public int SortOrder { get { return sortOrder; } }
        string roundingType;
        public string RoundingType { get { return roundingType; } }
        decimal tickValue;
        public decimal TickValue { get { return tickValue; } }
    }

    public struct ProviderInfo
    {
        const string ORG_INDEX_KEY = "orgIdx";
        const string ORG_LONG_NAME_KEY = "longName";
        const string RFS_ENABLED_KEY = "rfsSupported";

        public ProviderInfo(string ProviderName, JObject ProviderData)
        {
            // A struct constructor must assign every field before calling an instance method, so
            // defaults are set first. The name also serves as the long name if longName cannot be
            // read.
            name = longName = ProviderName;
            index = 0;
            supportsRFS = false;
            UpdateData(ProviderData);
        }

        string name;
        public string Name { get { return name; } }
        int index;
        public int Index { get { return index; } }
        string longName;
        public string LongName { get { return longName; } }
        bool supportsRFS;
        public bool SupportsRFS { get { return supportsRFS; } }

        /// <summary>
        /// Fields are assigned in order, and an exception is logged rather than thrown. Earlier
        /// assignments stay: a bad orgIdx leaves index 0, longName equal to the name, and
        /// supportsRFS false.
        /// </summary>
        private void UpdateData(JObject ProviderData)
        {
            try
            {
                index = int.Parse(ProviderData[ORG_INDEX_KEY].ToString(), NumberStyles.Any);
                longName = ProviderData[ORG_LONG_NAME_KEY].ToString();

                // Only a value that equals "true" after Converter.ConvertToLower enables RFS. Any
                // other value leaves it false.
                string isRFSEnabled = Converter.ConvertToLower(ProviderData[RFS_ENABLED_KEY].ToString());
                if (isRFSEnabled == "true")
                {
                    supportsRFS = true;
                }

            }
            catch (System.Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "FX Grid Client API: Exception while extracting data for provider " + name, ex);
            }
        }
    }

    public class ReferenceDataCollection
    {
        Dictionary<string, CcyPairRefData> ccyPairData;
        Dictionary<string, ProviderInfo> providerData;

        /// <summary>
        /// The dictionaries are stored as passed, not copied, so later changes by the caller show
        /// through the properties.
        /// </summary>
        public ReferenceDataCollection(Dictionary<string, CcyPairRefData> CcyPairData, 
                                       Dictionary<string, ProviderInfo> ProviderInfoList)
        {
            ccyPairData = CcyPairData;
            providerData = ProviderInfoList;
        }
        
        public Dictionary<string, CcyPairRefData> CcyPairData { get { return ccyPairData; } }
        public Dictionary<string, ProviderInfo> ProviderData { get { return providerData; } }
    }
}
