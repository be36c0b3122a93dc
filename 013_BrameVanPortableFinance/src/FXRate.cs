using System;
using System.Linq;
using BrameVan.Portable.Utils;
using BrameVan.Portable.MathUtils;
namespace BrameVan.Portable.Finance
{
    /// <summary>
    /// Class that represents an FXRate in the database
    /// </summary>
    public class FXRate
    {
        #region Member variables

        string baseCurrency;//Base currency of the rate
        string variableCurrency;//Variable Currency of the rate

        double rate;
        double spotRate;
        double forwardPoints;
        double midRate;//(Offer To Bid)/2 for this rate
        double marketRate;//Original Rate received for this rate
        double marketSpotRate;
        double marketForwardPoints;
        int tradableSize; //Size in units of base currency.

        FXRateBasis fxRateBasis;//FXRateBasis object that gives the number format and pip info for this fx rate
        string fxRateConvention;//Depicts whether it is an inversed or normal convention

        #endregion

        #region constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public FXRate()
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the decimal precision for the pips part of the spot rate
        /// </summary>
        /// <returns></returns>
        public double GetScaledSpotPoints()
        {
            // With no basis there is no precision data, so zero points are reported.
            FXRateBasis fxRateBasisObj = this.fxRateBasis;
            if (fxRateBasisObj == null)
                return 0;

            double spot;
            // Inverted rates use the inverse precisions; which branch runs decides both the scale
            // and the modulus.
            if (IsRateInverted())
            {
                // Worked case: spot 1.23456, precision 5, points precision 2 gives 123456.0, and
                // the remainder by 100 gives 56.
                spot = GetScaledSpotRate() * Math.Pow(10, fxRateBasisObj.InverseSpotPrecision);
                // Rounding to one decimal absorbs floating error such as 123455.99999 before the
                // remainder is taken.
                spot = Math.Round(spot, 1); //get rid of small rounding errors
                return MathUtil.Remainder(spot, Math.Pow(10, fxRateBasisObj.InverseSpotPointsPrecision));
            }
            else
            {
                spot = GetScaledSpotRate() * Math.Pow(10, fxRateBasisObj.SpotPrecision);
                spot = Math.Round(spot, 1);
                return MathUtil.Remainder(spot, Math.Pow(10, fxRateBasisObj.SpotPointsPrecision));
            }
        }

        /// <summary>
        /// Gets the decimal precision for the forward part of the forward rate
        /// </summary>
        /// <returns></returns>
        public double GetScaledForwardPoints()
        {
            FXRateBasis fxRateBasisObj = this.fxRateBasis;
            if (fxRateBasisObj == null)
                return 0;

            double points;
            if (IsRateInverted())
            {
                // Uses Rate rather than SpotRate, so the points come from the full forward rate.
                points = rate * Math.Pow(10, fxRateBasisObj.GetInverseForwardRatePrecision());
                points = Math.Round(points, 1);//get rid of small rounding errors
                // The modulus covers both the spot pip digits and the forward digits, so both stay
                // in the result.
                return MathUtil.Remainder(points, Math.Pow(10, fxRateBasisObj.InverseSpotPointsPrecision + fxRateBasisObj.InverseForwardPointsPrecision));
            }
            else
            {
                points = rate * Math.Pow(10, fxRateBasisObj.GetForwardRatePrecision());
                points = Math.Round(points, 1);
                return MathUtil.Remainder(points, Math.Pow(10, fxRateBasisObj.SpotPointsPrecision + fxRateBasisObj.ForwardPointsPrecision));
            }
        }

        /// <summary>
        /// Gets the scaled spot decimal rate. The scaling factor is either Base Currency Pips or Variable Currency Pips. Accordingly this function multiplies this.spotRate by either the BaseCurrencyFactor or VariableCurrencyFactor
        /// </summary>
        /// <returns></returns>
        public double GetScaledSpotRate()
        {
            // Without a basis, the raw Rate is returned instead of SpotRate.
            FXRateBasis fxRateBasisObj = this.fxRateBasis;
            if (fxRateBasisObj == null)
                return rate;

            // Inverted pairs apply the factors the other way round, Base over Variable, instead of
            // Variable over Base.
            if (IsRateInverted())
                return spotRate * fxRateBasisObj.BaseCurrencyFactor / fxRateBasisObj.VariableCurrencyFactor;
            else
                return spotRate * fxRateBasisObj.VariableCurrencyFactor / fxRateBasisObj.BaseCurrencyFactor;
        }

        /// <summary>
        /// Find out if rate is inverted
        /// </summary>
        /// <returns>True if rate is inverted</returns>
        public bool IsRateInverted()
        {
            FXRateBasis fxRateBasisObj = this.FXRateBasisObj;
            if (fxRateBasisObj == null)
                return false;
            // The rate counts as inverted when its variable currency differs from the basis's; a
            // null basis always means not inverted.
            return fxRateBasisObj.VariableCurrency != this.VariableCurrency;
        }

        /// <summary>
        /// Gets the big figure part of the rate before the decimal point
        /// </summary>
        /// <returns></returns>
        public string GetSpotBigFigure()
        {
            FXRateBasis fxRateBasisObj = this.fxRateBasis;
            if (fxRateBasisObj == null)
                return "";

            int precision = fxRateBasisObj.SpotPrecision;
            int pipsPrecision = fxRateBasisObj.SpotPointsPrecision;
            if (IsRateInverted())
            {
                precision = fxRateBasisObj.InverseSpotPrecision;
                pipsPrecision = fxRateBasisObj.InverseSpotPointsPrecision;
            }

            int noOfDecimalDigits = 10;
            double noRequired_szPower1 = Math.Pow(noOfDecimalDigits, precision - pipsPrecision);
            // Multiplying and then dividing by the same power leaves the value unchanged apart
            // from floating error.
            double szValue = this.spotRate * noRequired_szPower1 * (1 / noRequired_szPower1);
            double exctVal = szValue * Math.Pow(10, precision) / Math.Pow(10, precision);

            string strSpotRate = Converter.ConvertToString(exctVal);
            // Appending a point to a whole number lets the split below always find the separator.
            if (strSpotRate.IndexOf(".") == -1)
                strSpotRate = strSpotRate + ".";
            string str_decimals = strSpotRate.Substring(strSpotRate.IndexOf(".") + 1);
            string str_preDecimals = strSpotRate.Substring(0, strSpotRate.IndexOf("."));
            // Pads or cuts the decimals to exactly the precision, so 1.2 at precision 5 becomes
            // 1.20000.
            str_decimals = str_decimals.PadRight(precision, '0');
            str_decimals = str_decimals.Substring(0, precision);
            strSpotRate = str_preDecimals + "." + str_decimals;

            // Drops the trailing pip digits: 1.23456 with points precision 2 gives "1.234".
            strSpotRate = strSpotRate.Substring(0, strSpotRate.Length - pipsPrecision);
            return strSpotRate;
        }

        /// <summary>
        /// Formats the rate depending on the pip information. Increase precision to suite that of the pips specified
        /// </summary>
        /// <returns></returns>
        public string GetFormattedRate()
        {
            string rate = string.Empty;

            FXRateBasis fxRateBasisObj = this.fxRateBasis;

            // Conversion failures leave the rate empty instead of throwing.
            try
            {
                rate = Converter.ConvertToString(this.Rate);
            }
            catch
            {
            }

            if (fxRateBasisObj == null)
                return rate;

            int precision = fxRateBasisObj.SpotPrecision;
            if (this.IsRateInverted())
                precision = fxRateBasisObj.InverseSpotPrecision;//case Cross rate deals

            try
            {
                // A whole-number rate has no second element, so the exception is swallowed and the
                // text comes back unpadded.
                string[] ArrDecPoint = rate.Split('.');
                int paddedZeros = precision - ArrDecPoint[1].Length;
                if (paddedZeros > 0)
                {
                    paddedZeros = rate.Length + paddedZeros;
                    rate = rate.PadRight(paddedZeros, '0');
                }
            }
            catch
            {
            }

            return rate;
        }

        /// <summary>
        /// Calculates Pips from Spot Rate without decimal point 
        /// 
        /// </summary>
        /// <returns>Pips from Spot Rate with preceding 0 if its less than pips precision </returns>
        public string GetFormattedPipsFromSpotRate()
        {
            double points = GetScaledSpotPoints();
           
            // Points are rounded to whole pips, so fractional pips are lost here.
            int displayedPips = (int)Math.Round(points, 0);

            FXRateBasis fxRateBasisObj = this.fxRateBasis;

            if (fxRateBasisObj == null)
                return "";

            int precision = fxRateBasisObj.SpotPointsPrecision;

            if (IsRateInverted())
                precision = fxRateBasisObj.InverseSpotPointsPrecision;//case Cross rate deals

            int pipValLength = Converter.ConvertToString(displayedPips).Length;

            // Adds leading zeros up to the pips precision, so 5 at precision 2 becomes "05".
            int paddedZeros = precision - pipValLength;

            string padZeros = "";

            if (paddedZeros > 0)
            {
                for (int i = 0; i < paddedZeros; i++)
                {
                    padZeros += "0";
                }
            }

            string szPips = padZeros + Converter.ConvertToString(displayedPips);
             
            return szPips;

        }

        #endregion

        #region Privates and Setters and Getters
        /// <summary>
        /// Gets and sets the Base Currency
        /// </summary>
        public string BaseCurrency
        {
            get { return baseCurrency; }
            set { baseCurrency = value; }
        }

        /// <summary>
        /// Gets and sets the Variable Currency
        /// </summary>
        public string VariableCurrency
        {
            get { return variableCurrency; }
            set { variableCurrency = value; }
        }

        /// <summary>
        /// Gets and sets the decimal rate
        /// </summary>
        public double Rate
        {
            get { return rate; }
            set { rate = value; }
        }

        /// <summary>
        /// Gets and sets the spot decimal rate
        /// </summary>
        public double SpotRate
        {
            get { return spotRate; }
            set { spotRate = value; }
        }

        /// <summary>
        /// Gets and sets the original rate received for this fx rate.
        /// </summary>
        public double MarketRate
        {
            get { return marketRate; }
            set { marketRate = value; }
        }

        /// <summary>
        /// Gets and sets the original spot rate received for this fx rate.
        /// </summary>
        public double MarketSpotRate
        {
            get { return marketSpotRate; }
            set { marketSpotRate = value; }
        }

        /// <summary>
        /// Gets and sets the forward points that signify the difference between the forward rate and spot rate
        /// </summary>
        public double ForwardPoints
        {
            get { return forwardPoints; }
            set { forwardPoints = value; }
        }

        /// <summary>
        /// Gets and sets the original forward points received for this fx rate
        /// </summary>
        public double MarketForwardPoints
        {
            get { return marketForwardPoints; }
            set { marketForwardPoints = value; }
        }

        /// <summary>
        /// Gets and sets the tradable size in units of the Base Currency
        /// </summary>
        public int TradableSize
        {
            get { return tradableSize; }
            set { tradableSize = value; }
        }

        /// <summary>
        /// Gets and sets the FXRateBasis associated with the fx rate. This is a one to one mapping as there can be one Basis per pair
        /// </summary>
        public FXRateBasis FXRateBasisObj
        {
            get { return fxRateBasis; }
            set { fxRateBasis = value; }
        }

        /// <summary>
        /// Gets or sets the fxRateConvention i.e Whether normal or invert
        /// </summary>
        public string FXRateConvention
        {
            get { return fxRateConvention; }
            set { fxRateConvention = value; }
        }

        /// <summary>
        /// Gets or sets the Midrate for this rate
        /// </summary>
        public double MidRate
        {
            get { return midRate; }
            set { midRate = value; }
        }

        #endregion

        /// <summary>
        /// Rounds SpotRate and Rate to the spot precision for the pair's orientation; with no
        /// basis, nothing changes.
        /// </summary>
        void ValidateRate()
        {
            FXRateBasis fxRateBasisObj = this.fxRateBasis;
            if (fxRateBasisObj == null)
                return;

            double roundedTime;//rounded rate
            if (IsRateInverted())
            {
                roundedTime = Math.Round(this.SpotRate, fxRateBasisObj.InverseSpotPrecision);
                SpotRate = roundedTime;

                roundedTime = Math.Round(Rate, fxRateBasisObj.InverseSpotPrecision);
                Rate = roundedTime;
            }
            else
            {
                roundedTime = Math.Round(this.SpotRate, fxRateBasisObj.SpotPrecision);
                SpotRate = roundedTime;

                roundedTime = Math.Round(Rate, fxRateBasisObj.SpotPrecision);
                Rate = roundedTime;
                
            }
            
        }
    }

    
}
