using System;
using System.Linq;
using BrameVan.Portable.Utils;
using BrameVan.Portable.MathUtils;

namespace BrameVan.Portable.Finance
{
    /// <summary>
    /// Utility Classes
    /// </summary>
    public class Utils
    {

        /// <summary>
        /// Gets the spread value from the points specified
        /// </summary>
        /// <param name="FXRateBasisObj">The FXRateBasis for gives the points multiplier for converting points to spreads</param>
        /// <param name="SpreadPoints">Spread points</param>
        /// <returns>Spread (as a decimal, not a percentage)</returns>
        public static double GetSpreadFromPoints(FXRateBasis FXRateBasisObj, int SpreadPoints)
        {
            double spread = 0;
            // Zero points or a missing basis give a zero spread without any calculation.
            if (SpreadPoints == 0 || FXRateBasisObj == null)
                return spread;

            try
            {
                // Divides by 10^(spot precision - points precision + 2); with precision 5, points
                // 2 and 150 points, that is 150/100000 = 0.0015.
                spread = SpreadPoints / Math.Pow(10, (FXRateBasisObj.SpotPrecision - FXRateBasisObj.SpotPointsPrecision + 2));
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Zenvito.Finance.Utils.GetSpreadFromPoints(): " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return spread;
        }

        /// <summary>
        /// Gets the spread value from the points specified
        /// </summary>
        /// <param name="FXRateBasisObj">The FXRateBasis for gives the points multiplier for converting points to spreads</param>
        /// <param name="SpreadPoints">Spread points</param>
        /// <returns>Spread (as a decimal, not a percentage)</returns>
        public static double GetSpreadFromPoints(FXRateBasis FXRateBasisObj, double SpreadPoints)
        {
            double spread = 0;
            if (SpreadPoints == 0 || FXRateBasisObj == null)
                return spread;

            try
            {
                // Same formula as the int overload; fractional points carry straight into the
                // spread.
                spread = SpreadPoints / Math.Pow(10, (FXRateBasisObj.SpotPrecision - FXRateBasisObj.SpotPointsPrecision + 2));
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Zenvito.Finance.Utils.GetSpreadFromPoints(): " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return spread;
        }

        /// <summary>
        /// Gets a formatted rate depending on the basis and term currency (which tells which currency is taken as variable)
        /// </summary>
        /// <param name="Rate">Decimal Rate</param>
        /// <param name="FXRateBasisObj">FXRateBasis which contains the formatting information</param>
        /// <param name="TermCurrency">Term Currency -> This is taken as variable currency in FIX. This is to decide whether rate has been inverted or not</param>
        /// <param name="IsSpotRate">Tells whether it is a spot rate or not so that the corresponding precision can be used</param>
        /// <param name="RequiredRounding">Flag to perform rounding</param>
        /// <param name="BidOffer">Tells whether its a bid or offer rate. Used to apply rounding</param>
        /// <returns>Formatted rate</returns>
        public static string GetFormattedRate(double Rate, FXRateBasis FXRateBasisObj, string TermCurrency, bool IsSpotRate, bool RequiredRounding, TradeSide BidOffer)
        {
            string formattedRate = string.Empty;
            if (FXRateBasisObj == null)
                return formattedRate;

            // Precision depends on inversion and on spot versus forward; see GetPrecision.
            int precision = GetPrecision(FXRateBasisObj, TermCurrency, IsSpotRate);

            if (RequiredRounding)
            {
                // Bids and offers round with different MathUtil modes; MID and BOTH are left
                // unrounded.
                switch (BidOffer)
                {
                    case TradeSide.BID:
                        Rate = MathUtil.round(Rate, precision, 3);
                        break;
                    case TradeSide.OFFER:
                        Rate = MathUtil.round(Rate, precision, 2);
                        break;
                }
            }
            

            try
            {
                formattedRate = Converter.ConvertToString(Rate);
                // Only adds a separator when decimals are needed, so a precision of 0 keeps the
                // integer text.
                if (formattedRate.IndexOf(".") == -1 && precision > 0)
                    formattedRate += ".";

                // This splits on '.', so it depends on Converter producing a dot as the separator.
                string[] ArrDecPoint = formattedRate.Split('.');                

                // Too few decimals are padded with zeros; too many are truncated, not rounded.
                int paddedZeros = precision - ArrDecPoint[1].Length;
                
                if (paddedZeros > 0)
                {
                    paddedZeros = formattedRate.Length + paddedZeros;
                    formattedRate = formattedRate.PadRight(paddedZeros, '0');
                }
                if (paddedZeros < 0)
                {
                    // Truncation cuts off digits: 1.234567 at precision 5 gives 1.23456.
                    string PostDec = ArrDecPoint[1].Substring(0, precision);
                    formattedRate = ArrDecPoint[0] + "." + PostDec;
                }
            }
            catch (Exception)
            {
            }
            return formattedRate;
        }

        /// <summary>
        /// Gets a formatted rate depending on the basis and term currency (which tells which currency is taken as variable)
        /// </summary>
        /// <param name="Rate">Decimal Rate</param>
        /// <param name="FXRateBasisObj">FXRateBasis which contains the formatting information</param>
        /// <param name="TermCurrency">Term Currency -> This is taken as variable currency in FIX. This is to decide whether rate has been inverted or not</param>
        /// <param name="IsSpotRate">Tells whether it is a spot rate or not so that the corresponding precision can be used</param>
        /// <returns>Formatted rate</returns>
        public static string GetFormattedRate(double Rate, FXRateBasis FXRateBasisObj, string TermCurrency, bool IsSpotRate)
        {
            string formattedRate = string.Empty;
            try
            {
                formattedRate = Converter.ConvertToString(Rate);
            }
            catch
            {
            }
            // Without a basis, the unpadded conversion is returned.
            if (FXRateBasisObj == null)
                return formattedRate;
            int precision = GetPrecision(FXRateBasisObj, TermCurrency, IsSpotRate);
            if (formattedRate.IndexOf(".") == -1 && precision > 0)
                formattedRate += ".";
            try
            {
                string[] ArrDecPoint = formattedRate.Split('.');
                int paddedZeros = precision - ArrDecPoint[1].Length;
                if (paddedZeros > 0)
                {
                    paddedZeros = formattedRate.Length + paddedZeros;
                    formattedRate = formattedRate.PadRight(paddedZeros, '0');
                }
                if (paddedZeros < 0)
                {
                    string PostDec = ArrDecPoint[1].Substring(0, precision);
                    formattedRate = ArrDecPoint[0] + "." + PostDec;
                }
            }
            catch
            {
            }
            return formattedRate;
        }

        /// <summary>
        /// Gets a formatted rate depending on the basis and term currency (which tells which currency is taken as variable)
        /// </summary>
        /// <param name="Rate">Decimal Rate</param>
        /// <param name="PrecisionRequired">Number of decimal places to be displayed</param>
        /// <returns>Formatted rate</returns>
        public static string GetFormattedRate(double Rate, int PrecisionRequired)
        {
            string formattedRate = string.Empty;
            try
            {
                formattedRate = Converter.ConvertToString(Rate);
            }
            catch
            {
            }

            // Same pad-or-truncate rule as the other overloads, using the caller's precision.
            int precision = PrecisionRequired;
            if (formattedRate.IndexOf(".") == -1 && precision > 0)
                formattedRate += ".";
            try
            {
                string[] ArrDecPoint = formattedRate.Split('.');
                int paddedZeros = precision - ArrDecPoint[1].Length;
                if (paddedZeros > 0)
                {
                    paddedZeros = formattedRate.Length + paddedZeros;
                    formattedRate = formattedRate.PadRight(paddedZeros, '0');
                }
                if (paddedZeros < 0)
                {
                    string PostDec = ArrDecPoint[1].Substring(0, precision);
                    formattedRate = ArrDecPoint[0] + "." + PostDec;
                }
            }
            catch
            {
            }
            return formattedRate;
        }

        /// <summary>
        /// Returns rounded pips for a spread
        /// </summary>
        /// <param name="FXRateBasisObj"></param>
        /// <param name="Spread"></param>
        /// <returns></returns>
        public static double GetSpreadInPips(FXRateBasis FXRateBasisObj, double Spread)
        {
            double spreadInPips = 0;
            if (Spread == 0 || FXRateBasisObj == null)
                return spreadInPips;

            try
            {
                
                // Rounds pips to two fewer places than the points precision, falling back to the
                // full precision when that would go negative.
                int precision = FXRateBasisObj.SpotPointsPrecision - 2;
                if (precision < 0) 
                    precision = FXRateBasisObj.SpotPointsPrecision;
                // Inverse of GetSpreadFromPoints: a spread of 0.0015 with precision 5 and points 2
                // gives 150.
                spreadInPips = Math.Round(Spread * Math.Pow(10, (FXRateBasisObj.SpotPrecision - FXRateBasisObj.SpotPointsPrecision + 2)),precision);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Zenvito.Finance.Utils.GetPointsFromSpread(): " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return spreadInPips;
        }

        /// <summary>
        /// Splits a given rate to its components - the Big Figure and Pips
        /// </summary>
        /// <param name="Rate">The rate without the Big Figure</param>
        /// <param name="FXRateBasisObj">The Rate Basis which gives the Big Figure</param>
        /// <returns>The Rate components</returns>
        public static RateComponents GetRateComponents(string Rate, FXRateBasis FXRateBasisObj)
        {
            // Placeholder dashes are shown when there is no basis or parsing fails.
            RateComponents stRateComponents = default(RateComponents);
            stRateComponents.FormattedRate = "--";
            stRateComponents.Pips = "--";
            stRateComponents.FractionalPips = string.Empty;

            if (FXRateBasisObj == null)
                return stRateComponents;

            try
            {
                int precision = FXRateBasisObj.SpotPrecision;
                int pipsPrecision = FXRateBasisObj.SpotPointsPrecision;
                string bigFigure = string.Empty, pips = string.Empty, fractionalPips = string.Empty;

                string strRateWithOutFrac = Rate;

                decimal dP;
                // Splitting only happens when the text parses in the formatter's culture;
                // otherwise the components stay empty.
                if (decimal.TryParse(Rate, FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out dP))
                {
                    string ndSeparator = FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator;
                    string[] arrRate = strRateWithOutFrac.Split(new string[] { ndSeparator }, StringSplitOptions.None);
                    string preSeparatorStr = string.Empty, postSeparatorStr = string.Empty;

                    preSeparatorStr = arrRate[0];

                    if (arrRate.Length > 1)
                    {
                        postSeparatorStr = arrRate[1];
                        bigFigure = preSeparatorStr + ndSeparator;
                    }
                    else
                        bigFigure = preSeparatorStr;

                    if (!string.IsNullOrEmpty(postSeparatorStr))
                    {
                        int remainingLenth;
                        // The big figure takes the decimals in front of the pip digits: at
                        // precision 5 and points 2, that is 3 digits.
                        remainingLenth = precision - pipsPrecision;

                        if (postSeparatorStr.Length >= remainingLenth)
                            bigFigure += postSeparatorStr.Substring(0, remainingLenth);
                        else
                            bigFigure += postSeparatorStr.Substring(0);

                        if (postSeparatorStr.Length > remainingLenth)
                        {
                            pips = postSeparatorStr.Substring(remainingLenth);
                            // Only the first two pip digits count as pips; anything after them is
                            // fractional pips, so "567" becomes "56" and "7".
                            if (pips.Length > 2)
                            {
                                fractionalPips = pips.Substring(2);
                                pips = pips.Substring(0, 2);
                            }
                        }
                    }

                }

                // FormattedRate keeps the input text exactly as given.
                stRateComponents.FormattedRate = strRateWithOutFrac;
                stRateComponents.BigFigure = bigFigure;
                stRateComponents.Pips = pips;
                stRateComponents.FractionalPips = fractionalPips;
                
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at Finance.Utils.GetRateComponents: ", ex);
            }

            return stRateComponents;            
        }

        /// <summary>
        /// Splits a given rate to its components - the Big Figure and Pips
        /// </summary>
        /// <param name="Rate">The rate without the Big Figure</param>
        /// <param name="FXRateBasisObj">The Rate Basis which gives the Big Figure</param>
        /// <returns>The Rate components</returns>
        public static RateComponents GetFormattedSpotRateComponents(decimal Rate, FXRateBasis FXRateBasisObj, bool ExtractFractionalPips, int AdditionalPrecision = 0)
        {
            RateComponents stRateComponents = default(RateComponents);
            stRateComponents.FormattedRate = "--";
            stRateComponents.Pips = "--";
            stRateComponents.FractionalPips = string.Empty;

            if (FXRateBasisObj == null)
                return stRateComponents;

            try
            {
                // AdditionalPrecision widens the overall precision and the pips precision by the
                // same amount, so the big figure keeps its length.
                int Precision = FXRateBasisObj.SpotPrecision + AdditionalPrecision;
                int PipsPrecision = FXRateBasisObj.SpotPointsPrecision + AdditionalPrecision;

                string formattedRateStr = FormatterBase.Instance.GetFormattedValue(Rate, Precision);
                decimal fromattedRate;
                try
                {
                    if (decimal.TryParse(formattedRateStr, FormatterBase.Instance.NumberStyle, FormatterBase.Instance.NumberFormatInfoObj, out fromattedRate))
                    {
                        stRateComponents.Rate = fromattedRate;
                    }
                }
                catch
                {
                }

                string ndSeparator = FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator;
                // Assumes the formatted text has at least PipsPrecision characters; if it does
                // not, Substring throws and the placeholders stay in place.
                string bigFigure = formattedRateStr.Substring(0, formattedRateStr.Length - PipsPrecision);
                string pips = formattedRateStr.Substring(bigFigure.Length, PipsPrecision);
                string fractionalPips = string.Empty;
                // Fractional pips are split out only when the caller asks for them.
                if (ExtractFractionalPips && pips.Length > 2)
                {
                    fractionalPips = pips.Substring(2, pips.Length - 2);
                    pips = pips.Substring(0, 2);
                }

                stRateComponents.FormattedRate = formattedRateStr;
                stRateComponents.BigFigure = bigFigure;
                stRateComponents.Pips = pips;
                stRateComponents.FractionalPips = fractionalPips;

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at Finance.Utils.GetFormattedSpotRateComponents: ", ex);
            }

            return stRateComponents;
        }

        /// <summary>
        /// Gets a formatted rate depending on Basis
        /// </summary>
        /// <param name="Rate">Decimal Rate</param>
        /// <param name="FXRateBasisObj">FXRateBasis which contains the formatting information</param>
        /// <returns>Formatted rate with sepcific decmal indicator</returns>
        public static string GetFormattedDisplaySpotRate(decimal Rate, FXRateBasis FXRateBasisObj)
        {
            string formattedRate = string.Empty;
            try
            {
                formattedRate = Converter.ConvertToString(Rate);
            }
            catch
            {
            }

            if (FXRateBasisObj == null)
            {
                formattedRate = FormatDecimalIndicator(formattedRate);
                return formattedRate;
            }

            int precision = FXRateBasisObj.SpotPrecision;
            // Padding uses '.', and the culture's separator is swapped in only at the end, via
            // FormatDecimalIndicator.
            if (formattedRate.IndexOf(".") == -1 && precision > 0)
                formattedRate += ".";

            try
            {
                string[] ArrDecPoint = formattedRate.Split('.');
                int paddedZeros = precision - ArrDecPoint[1].Length;
                if (paddedZeros > 0)
                {
                    paddedZeros = formattedRate.Length + paddedZeros;
                    formattedRate = formattedRate.PadRight(paddedZeros, '0');
                }
                if (paddedZeros < 0)
                {
                    string PostDec = ArrDecPoint[1].Substring(0, precision);
                    formattedRate = ArrDecPoint[0] + "." + PostDec;
                }

                formattedRate = FormatDecimalIndicator(formattedRate);
            }
            catch
            {
            }
            return formattedRate;
        }

        private static string FormatDecimalIndicator(string NumberStr)
        {
            string formattedNumberString = NumberStr;
            System.Globalization.NumberFormatInfo nfi = Formatter.GetNumberFormatInfoObj();

            // If no format info is available, the dot stays as it is.
            if (nfi != null)
                formattedNumberString = formattedNumberString.Replace(".", nfi.NumberDecimalSeparator);
            
            return formattedNumberString;
        }
        
        /// <summary>
        /// Determines the precision to be used
        /// </summary>
        /// <param name="FXRateBasisObj">FXRateBasis object</param>
        /// <param name="TermCurrency">Termcurrency of the rate</param>
        /// <param name="IsSpotRate">Flag to decide if it is a spot rate</param>
        /// <returns>Precision to be used</returns>
        static int GetPrecision(FXRateBasis FXRateBasisObj, string TermCurrency, bool IsSpotRate)
        {
            if (FXRateBasisObj == null)
                return 0;

            int precision = FXRateBasisObj.SpotPrecision;
            if (!IsSpotRate)
                precision = FXRateBasisObj.GetForwardRatePrecision();

            // A term currency that differs from the basis's variable currency means the rate is
            // inverted, so the inverse precisions apply.
            if (FXRateBasisObj.VariableCurrency != TermCurrency)//the rate has been inverted, so use inversed precision information
            {
                precision = FXRateBasisObj.InverseSpotPrecision;
                if (!IsSpotRate)
                    precision = FXRateBasisObj.GetInverseForwardRatePrecision();
            }
            return precision;
        }

        /// <summary>
        /// Calculates rounded pips for a given points
        /// </summary>
        /// <param name="Points"></param>
        /// <param name="FXRateBasisObj"></param>
        /// <returns></returns>
        public static decimal GetForwardPointsInPips(decimal Points, FXRateBasis FXRateBasisObj)
        {
            if (FXRateBasisObj == null)
                return 0;

            int displayPrecision = FXRateBasisObj.GetDisplayPointsPrecision();

            // Scales the points by the basis PipsFactor, then rounds them to the display
            // precision.
            decimal points = Points * (decimal)FXRateBasisObj.PipsFactor;
            points = Math.Round(points, displayPrecision);

            return points;
        }

        /// <summary>
        /// Converts negative pips to positive pips
        /// </summary>
        /// <param name="Pips"></param>
        /// <param name="CcyPair"></param>
        /// <returns></returns>
        public static decimal GetAbsolutePips(decimal Pips, string CcyPair)
        {
            if(Pips == 0 || string.IsNullOrEmpty(CcyPair))
                return Pips;

            FXRateBasis fXRateBasisObj = FormatterBase.Instance.GetFXRateBasis(CcyPair) as FXRateBasis;
            if (fXRateBasisObj == null)
                return Pips;

            // Divides by PipsFactor, the reverse of the scaling in GetForwardPointsInPips; zero
            // pips or a missing pair return the input unchanged.
            decimal pips = Pips * (decimal)(1d / fXRateBasisObj.PipsFactor);

            return pips;
        }

    }

    /// <summary>
    /// Structure for RateComponents
    /// </summary>
    public struct RateComponents
    {
        public string FormattedRate;    //Formatted rate
        public string BigFigure;        //Big figure for the given rate
        public string Pips;             //Pips for the given rate
        public string FractionalPips;   //Fractional Pips if available
        public decimal Rate;            //Decimal Value of the rate
    }

    /// <summary>
    /// Enumeration of possible rounding types
    /// </summary>
    public enum TradeSide
    {
        /// <summary>
        /// BID must stay 0, because default(TradeSide) then means bid.
        /// </summary>
        BID = 0,
        OFFER,
        MID,
        BOTH,
        // Members the upper parts use, then other names they use for members above.
        None,
        Buy = BID,
        BUY = BID,
        buy = BID,
        Sell = OFFER,
        SELL = OFFER,
        sell = OFFER,
        BuyOrSell = BOTH,
        Bid = BID,
        Offer = OFFER,
        BothSides = BOTH,
        Deal = BOTH,
        NONE = None
    }
}
