using System;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.Finance
{
    /// <summary>
    /// Represents the quoting basis for a fxrate
    /// </summary>
    public class FXRateBasis
    {
        #region properties

        //The first currency in a currency pair
        private string baseCurrency;

        //The second currency in a currency pair
        private string variableCurrency;

        //The currency pair name e.g. GBP/USD
        private string ccyPair;

        private int inverseSpotPointsPrecision;

        private int inverseSpotPrecision;

        private double pipsFactor;

        private int spotPointsPrecision;

        private int spotPrecision;

        //The luquidating factor for the base currency
        private double baseCurrencyFactor;

        //The liquidating factor for the variable currency
        private double variableCurrencyFactor;

        //tells if user can trade inverse of the basis
        private bool allowInverse;

        private int forwardPointsPrecision;
        private int inverseForwardPointsPrecision;
        private double inversePipsFactor;
        private string roundingType;
        private string crossCurrency;
        private bool nonDeliverable;
        #endregion properties
        #region methods

        #region constructors
        /// <summary>
        /// Constructor to construct a fxratebasis.
        /// </summary>
        public FXRateBasis()
        {
            ccyPair = string.Empty;
        }
        /// <summary>
        /// Defaults to 5 spot places, 3 spot point places, 2 forward point places and a pips factor
        /// of 10000, with the same values for the inverse.
        /// </summary>
        public FXRateBasis(string CcyPairName)
        {
            ccyPair = CcyPairName;
            CurrencyPair currency = new CurrencyPair(ccyPair);
            this.BaseCurrency = currency.BaseCurrency;
            this.VariableCurrency = currency.VariableCurrency;
            // The cross currency defaults to the variable currency.
            this.CrossCurrency = this.VariableCurrency;
            this.BaseCurrencyFactor = 1;
            this.VariableCurrencyFactor = 1;
            this.SpotPrecision = 5;
            this.SpotPointsPrecision = 3;
            this.ForwardPointsPrecision = 2;
            this.InverseSpotPrecision = 5;
            this.InverseSpotPointsPrecision = 3;
            this.InverseForwardPointsPrecision = 2;
            this.PipsFactor = 10000;
            this.InversePipsFactor = 10000;
            this.AllowInverse = false;
        }
        #endregion constructors



        #region get methods
        /// <summary>
        /// With the defaults, 5 + 2 gives 7.
        /// </summary>
        public int GetForwardRatePrecision()
        {
            // total precision for base rate is the sum of primary rate and points
            return this.spotPrecision + this.forwardPointsPrecision;
        }

        public int GetDisplayPointsPrecision()
        {
            // The base-10 logarithm of the pips factor's magnitude is truncated to an int. With the defaults,
            // 7 - 4 gives 3. The result is never less than forwardPointsPrecision.
            int precisionDiff = this.GetForwardRatePrecision() - (int)Math.Log10(Math.Abs(this.PipsFactor));
            if (precisionDiff < this.forwardPointsPrecision)
            {
                precisionDiff = this.forwardPointsPrecision;
            }
             
            return precisionDiff;
        }

        public int GetInverseForwardRatePrecision()
        {
            // total precision for base rate is the sum of primary rate and points
            return this.inverseSpotPrecision + this.inverseForwardPointsPrecision;
        }

        /// <summary>
        /// With the defaults, this gives 8.
        /// </summary>
        public int GetMidForwardRatePrecision()
        {
            // mid precision for base rate is the forward rate precision plus 1
            return this.spotPrecision + this.forwardPointsPrecision + 1;
        }

        /// <summary>
        /// With the defaults, this gives 8.
        /// </summary>
        public int GetMidInverseForwardRatePrecision()
        {
            // mid precision for inverse base rate is the inverse forward rate precision plus 1
            return this.inverseSpotPrecision + this.inverseForwardPointsPrecision + 1;
        }

        #endregion get methods
        #endregion methods
        #region Properties

        /// <summary>
        /// The currency pair string e.g. GBP/USD.
        /// </summary>
        public string CcyPairString
        {
            get
            {
                // Built only when empty, from the two currencies joined by the delimiter.
                if (ccyPair == string.Empty && !string.IsNullOrEmpty(this.baseCurrency) && !string.IsNullOrEmpty(this.variableCurrency))
                {
                    ccyPair = baseCurrency + CurrencyPair.DELIMITER + variableCurrency;
                }
                return ccyPair;
            }
        }

        /// <summary>
        /// The first currency in the ccypair
        /// </summary>
        public string BaseCurrency
        {
            get { return baseCurrency; }
            set { baseCurrency = value; }
        }

        /// <summary>
        /// The second currency in the ccypair
        /// </summary>
        public string VariableCurrency
        {
            get { return variableCurrency; }
            set { variableCurrency = value; }
        }

        
     

        /// <summary>
        /// Gets/sets the number of points after decimal to be shawdowed in driveby method for inverse spot rate
        /// </summary>
        public int InverseSpotPointsPrecision
        {
            get { return inverseSpotPointsPrecision; }
            set { inverseSpotPointsPrecision = value; }
        }

        public int InverseSpotPrecision
        {
            get { return inverseSpotPrecision; }
            set { inverseSpotPrecision = value; }
        }

        /// <summary>
        /// Gets/sets the factor to convert spot points to pips ie 10000 for most rates 100 incase of JPY, -100 for SGD 3 decimal place rates.
        /// </summary>
        public double PipsFactor
        {
            get { return pipsFactor; }
            set { pipsFactor = value; }
        }

        /// <summary>
        /// Gets/sets the number of points after decimal to be shadowed in driveby method of CurrencyPair class
        /// </summary>        
        public int SpotPointsPrecision
        {
            get { return spotPointsPrecision; }
            set { spotPointsPrecision = value; }
        }

        public int SpotPrecision
        {
            get { return spotPrecision; }
            set { spotPrecision = value; }
        }


        /// <summary>
        /// Gets/sets the luquidating factor for the base Currency
        /// </summary>
        public double BaseCurrencyFactor
        {
            get { return baseCurrencyFactor; }
            set { baseCurrencyFactor = value; }
        }

        /// <summary>
        /// Gets/sets the liquidating factor for the variable Currency
        /// </summary>
        public double VariableCurrencyFactor
        {
            get { return variableCurrencyFactor; }
            set { variableCurrencyFactor = value; }
        }

        /// <summary>
        /// Gets/sets if user can trade inverse of the basis, used to determine if reverse ccypair needs inverse rate shown.
        /// </summary>
        public bool AllowInverse
        {
            get { return allowInverse; }
            set { allowInverse = value; }
        }


        public int ForwardPointsPrecision
        {
            get { return this.forwardPointsPrecision; }
            set { this.forwardPointsPrecision = value; }
        }

        public int InverseForwardPointsPrecision
        {
            get { return this.inverseForwardPointsPrecision; }
            set { this.inverseForwardPointsPrecision = value; }
        }

        public double InversePipsFactor
        {
            get { return this.inversePipsFactor; }
            set { this.inversePipsFactor = value; }
        }

        public string RoundingType
        {
            get { return this.roundingType; }
            set { this.roundingType = value; }
        }

        public string CrossCurrency
        {
            get { return this.crossCurrency; }
            set { this.crossCurrency = value; }
        }

        public bool NonDeliverable
        {
            get { return nonDeliverable; }
            set { nonDeliverable = value; }
        }

        #endregion Properties
    }
}
