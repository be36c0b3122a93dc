/*
 * Holds one currency pair's reference data read from a JSON object. The constructor pulls each
 * value from a fixed key, parses the eight precision and pips values as decimals, sets both
 * currency factors to 1, and then fills the provider list through ExtractProviders. All later
 * reads go through get-only properties that return the stored fields unchanged. Because this is a
 * struct, a default instance has null strings, zero decimals and factors, and a null provider list
 * rather than an empty one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BrameVan.Portable.Utils;


using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    public struct CcyPairRefData
    {
        /// <summary>
        /// Unlike the other key names this one is internal, so code elsewhere in the assembly can
        /// use the same key.
        /// </summary>
        internal const string INSTRUMENT = "instrument";

        private const string INSTRUMENT_TYPE = "instrumentType";

        private const string SPOT_PRECISION = "spotPrecision";

        private const string SPOT_POINTS_PRECISION = "spotPointsPrecision";

        private const string FWD_POINTS_PRECISION = "forwardPointsPrecision";

        private const string PIPS_FACTOR = "pipsFactor";

        private const string INVERSE_SPOT_PRECISION = "inverseSpotPrecision";

        private const string INVERSE_SPOT_POINTS_PRECISION = "inverseSpotPointsPrecision";

        private const string INVERSE_FWD_POINTS_PRECISION = "inverseForwardPointsPrecision";

        private const string INVERSE_PIPS_FACTOR = "inversePipsFactor";

        private const string NON_DELIVERABLE = "nonDeliverable";

        private const string SPOT_VALUE_DATE = "spotValueDate";

        private const string SUPPORTED_PROVIDERS = "aggregationProviders";

        private string instrument;

        private string instrumentType;

        private decimal spotPrecision;

        private decimal spotPointsPrecision;

        private decimal forwardPointsPrecision;

        private decimal pipsFactor;

        private decimal inverseSpotPrecision;

        private decimal inverseSpotPointsPrecision;

        private decimal inverseForwardPointsPrecision;

        private decimal inversePipsFactor;

        private int baseCurrencyFactor;

        private int variableCurrencyFactor;

        private bool nonDeliverable;

        private string spotValueDate;

        /// <summary>
        /// Holds provider names in the JSON array's order, and is non-null once the constructor has
        /// run.
        /// </summary>
        private List<string> supportedProviders;

        public CcyPairRefData(JObject CcyPairRefDataDescription)
        {
            // A missing key yields null here rather than an exception, because the JObject indexer
            // returns null and a string cast of a null token is null.
            instrument = (string)(CcyPairRefDataDescription[INSTRUMENT]);

            instrumentType = (string)(CcyPairRefDataDescription[INSTRUMENT_TYPE]);

            // The JValue is formatted to text and parsed back under the same culture from
            // Converter.GetDefaultCultureInfo, so the separators match. NumberStyles.Any also
            // allows exponents, so a value formatted as 1E-05 parses to 0.00001. The key must
            // exist: a missing one gives a null JValue, the ToString call throws, and the whole
            // constructor fails.
            spotPrecision = decimal.Parse(((JValue)CcyPairRefDataDescription[SPOT_PRECISION]).ToString(Converter.GetDefaultCultureInfo()),
                                                                NumberStyles.Any,
                                                                Converter.GetDefaultCultureInfo());

            // This line and the six that follow use the same parse pattern and the same
            // required-key rule as the spot precision above.
            spotPointsPrecision = decimal.Parse(((JValue)CcyPairRefDataDescription[SPOT_POINTS_PRECISION]).ToString(Converter.GetDefaultCultureInfo()),
                                                                NumberStyles.Any,
                                                                Converter.GetDefaultCultureInfo());

            forwardPointsPrecision = decimal.Parse(((JValue)CcyPairRefDataDescription[FWD_POINTS_PRECISION]).ToString(Converter.GetDefaultCultureInfo()),
                                                                NumberStyles.Any,
                                                                Converter.GetDefaultCultureInfo());

            pipsFactor = decimal.Parse(((JValue)CcyPairRefDataDescription[PIPS_FACTOR]).ToString(Converter.GetDefaultCultureInfo()),
                                                                NumberStyles.Any,
                                                                Converter.GetDefaultCultureInfo());

            inverseSpotPrecision = decimal.Parse(((JValue)CcyPairRefDataDescription[INVERSE_SPOT_PRECISION]).ToString(Converter.GetDefaultCultureInfo()),
                                                                NumberStyles.Any,
                                                                Converter.GetDefaultCultureInfo());

            inverseSpotPointsPrecision = decimal.Parse(((JValue)CcyPairRefDataDescription[INVERSE_SPOT_POINTS_PRECISION]).ToString(Converter.GetDefaultCultureInfo()),
                                                                NumberStyles.Any,
                                                                Converter.GetDefaultCultureInfo());

            inverseForwardPointsPrecision = decimal.Parse(((JValue)CcyPairRefDataDescription[INVERSE_FWD_POINTS_PRECISION]).ToString(Converter.GetDefaultCultureInfo()),
                                                                NumberStyles.Any,
                                                                Converter.GetDefaultCultureInfo());

            inversePipsFactor = decimal.Parse(((JValue)CcyPairRefDataDescription[INVERSE_PIPS_FACTOR]).ToString(Converter.GetDefaultCultureInfo()),
                                                                NumberStyles.Any,
                                                                Converter.GetDefaultCultureInfo());

            baseCurrencyFactor = 1; // Not supported now - always 1

            variableCurrencyFactor = 1; // Not supported now - always 1

            // The bool cast throws if nonDeliverable is missing or null, so this key is also
            // required.
            nonDeliverable = (bool)(CcyPairRefDataDescription[NON_DELIVERABLE]);

            // Kept as the raw JSON string with no date parsing; a missing key leaves it null.
            spotValueDate = (string)(CcyPairRefDataDescription[SPOT_VALUE_DATE]);
            
            supportedProviders = new List<string>();

            ExtractProviders(CcyPairRefDataDescription);
        }

        /// <summary>
        /// Rebuilds the provider list from the aggregationProviders array. A missing key or a value
        /// that is not an array leaves the list empty. Otherwise each element is string-cast and
        /// appended in order, so an array of two names gives a two-item list in the same order.
        /// </summary>
        private void ExtractProviders(JObject CcyPairRefDataDescription)
        {
            supportedProviders = new List<string>();

            // The as-cast turns both a missing key and a non-array value into null instead of
            // throwing.
            JArray supportedProvidersJO_FXI3 = CcyPairRefDataDescription[SUPPORTED_PROVIDERS] as JArray;

            if (supportedProvidersJO_FXI3 == null)
            {
                return;
            }

            for (int indexCount = 0; indexCount < supportedProvidersJO_FXI3.Count; indexCount++)
            {
                // A JSON null element becomes a null entry and a numeric element becomes its
                // string form; a nested object or array element makes the cast throw.
                supportedProviders.Add((string)(supportedProvidersJO_FXI3[indexCount]));
            }
        }

        public string Instrument
        {
            get
            {
                return instrument;
            }
        }

        public string InstrumentType
        {
            get
            {
                return instrumentType;
            }
        }

        public decimal SpotPrecision
        {
            get
            {
                return spotPrecision;
            }
        }

        public decimal SpotPointsPrecision
        {
            get
            {
                return spotPointsPrecision;
            }
        }

        public decimal ForwardPointsPrecision
        {
            get
            {
                return forwardPointsPrecision;
            }
        }

        public decimal PipsFactor
        {
            get
            {
                return pipsFactor;
            }
        }

        public decimal InverseSpotPrecision
        {
            get
            {
                return inverseSpotPrecision;
            }
        }

        public decimal InverseSpotPointsPrecision
        {
            get
            {
                return inverseSpotPointsPrecision;
            }
        }

        public decimal InverseForwardPointsPrecision
        {
            get
            {
                return inverseForwardPointsPrecision;
            }
        }

        public decimal InversePipsFactor
        {
            get
            {
                return inversePipsFactor;
            }
        }

        public int BaseCurrencyFactor
        {
            get
            {
                return baseCurrencyFactor;
            }
        }

        public int VariableCurrencyFactor
        {
            get
            {
                return variableCurrencyFactor;
            }
        }

        public bool NonDeliverable
        {
            get
            {
                return nonDeliverable;
            }
        }

        public string SpotValueDate
        {
            get
            {
                return spotValueDate;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes a caller makes through it are seen by every
        /// struct copy that shares the list.
        /// </summary>
        public List<string> SupportedProviders
        {
            get
            {
                return supportedProviders;
            }
        }
    }
}
