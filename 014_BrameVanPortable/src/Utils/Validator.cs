using System;
using System.Text.RegularExpressions;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.Utils
{
    public class Validator
    {
        public enum IsNegQuantity
        {
            /// <summary>
            /// check if quantity is positive
            /// </summary>
            FALSE,
            /// <summary>
            /// check if quantity is negative
            /// </summary>
            TRUE,
            /// <summary>
            /// allow both -ve and +ve numbers
            /// </summary>
            IGNORE
        }


        #region IsPositiveNumber
        /// <summary>
        /// Returns true if a string is positive number else returns false
        /// </summary>
        /// <returns></returns>
        public static bool IsPositiveNumber(string StrNumber)
        {
            if (StrNumber == null || StrNumber == "")
            {
                return false;
            }
            // With the empty check above, this accepts digits only: no sign, separator or decimal
            // point. Leading zeros such as "007" also pass.
            Regex regEx = new Regex(@"^[0-9]*$", RegexOptions.IgnoreCase);
            return regEx.IsMatch(StrNumber);
        }
        #endregion

        #region IsNonZeroPositiveNumber
        /// <summary>
        /// Returns true if a string is positive number not equal to zero else returns false
        /// </summary>
        /// <returns></returns>
        public static bool IsNonZeroPositiveNumber(string StrNumber)
        {
            try
            {
                if (IsPositiveNumber(StrNumber))
                {
                    // A value too large for Int32 is expected to throw and lands in the catch as
                    // false. So "0000" and "99999999999" both fail.
                    int IntNumber = Converter.ConvertToInt32(StrNumber);
                    if (IntNumber != 0)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        #endregion

        #region IsNegativeNumber
        /// <summary>
        /// Returns true if a string is negative number else returns false
        /// </summary>
        /// <returns></returns>
        public static bool IsNegativeNumber(string StrNumber)
        {
            if (StrNumber == null || StrNumber == "")
            {
                return false;
            }
            // Rejects "-0" and leading zeros after the sign, unlike IsPositiveNumber.
            Regex regEx = new Regex(@"^[-][1-9][0-9]*$", RegexOptions.IgnoreCase);
            return regEx.IsMatch(StrNumber);
        }
        #endregion

        #region IsAlphaNumeric
        /// <summary>
        /// Returns true if input is alphanumeric else it would return false
        /// </summary>
        /// <param name="InpStr"></param>
        /// <returns></returns>
        public static bool IsAlphaNumeric(string InpStr)
        {
            return IsAlphaNumeric(InpStr, false);
        }

        /// <summary>
        /// Only checks the last letter for B, K or M in any case. "abcM" and a bare "m" both pass.
        /// </summary>
        public static bool IsAbbreviatedAmout(string InpStr)
        {
            bool blnResult = false;

            if (!string.IsNullOrWhiteSpace(InpStr))
            {
                if (StringUtils.EndsWith(InpStr, AmountUOMSymbols.B.ToString(), true)
                   || StringUtils.EndsWith(InpStr, AmountUOMSymbols.K.ToString(), true)
                   || StringUtils.EndsWith(InpStr, AmountUOMSymbols.M.ToString(), true))
                {
                    blnResult = true;
                }
            }

            return blnResult;
        }
        #endregion

        #region IsAlphaNumeric
        /// <summary>
        /// Returns true if input is alphanumeric else it would return false
        /// </summary>
        /// <returns></returns>
        public static bool IsAlphaNumeric(string InpStr, bool allowDecimal)
        {
            if (InpStr == null || InpStr == "")
            {
                return false;
            }

            string strReg = "[^a-z0-9]";
            System.Globalization.NumberFormatInfo NumberFormatInfoObj = Formatter.GetNumberFormatInfoObj();

            if (allowDecimal)
            {
                // The decimal separator goes into a character class unescaped. The allowed
                // separator depends on the formatter's culture.
                strReg = "[^a-z0-9" + NumberFormatInfoObj.NumberDecimalSeparator + "]";

            }
            if (InpStr.Contains(NumberFormatInfoObj.NumberGroupSeparator))
            {
                // Group separators are dropped before matching, so "1,000" counts as alphanumeric.
                InpStr = InpStr.Replace(NumberFormatInfoObj.NumberGroupSeparator, string.Empty);
            }

            // The pattern finds a disallowed character. IgnoreCase lets upper-case letters pass,
            // and a match means invalid, hence the negation.
            Regex regEx = new Regex(strReg, RegexOptions.IgnoreCase);
            bool bMatch = regEx.IsMatch(InpStr);
            return !bMatch;
        }
        #endregion

        #region IsNumberInRange
        /// <summary>
        /// Returns true if string is a positive number in specified range and inclusive of Min and Max values else
        /// </summary>
        /// <returns></returns>
        public static bool IsNumberInRange(string StrNumber, long MinValue, long MaxValue)
        {

            // Both bounds are inclusive here, so for 1..10, "1" and "10" pass and "0" and "11"
            // fail.
            return IsNumberInRange(StrNumber, MinValue, MaxValue, true, true);
        }
        /// <summary>
        /// Returns true if string is a positive number in specified range else
        /// </summary>
        /// <returns></returns>
        public static bool IsNumberInRange(string StrNumber, long MinValue, long MaxValue, bool IsMinInclusive, bool IsMaxInclusive)
        {
            if (StrNumber == null || StrNumber == "")
            {
                return false;
            }
            if (!IsPositiveNumber(StrNumber))
            {
                return false;
            }
            // The value is parsed as Int64 to match the long bounds; a value beyond the Int64
            // range lies outside any bounds.
            long IntNumber;
            if (!Int64.TryParse(StrNumber, out IntNumber))
            {
                return false;
            }

            if (IsMinInclusive)
            {
                if (IsMaxInclusive)
                {
                    if (MinValue > IntNumber || IntNumber > MaxValue)
                        return false;
                }
                else
                {
                    if (MinValue > IntNumber || IntNumber >= MaxValue)
                        return false;
                }
            }
            else
            {
                if (IsMaxInclusive)
                {
                    if (MinValue >= IntNumber || IntNumber > MaxValue)
                        return false;
                }
                else
                {
                    if (MinValue >= IntNumber || IntNumber >= MaxValue)
                        return false;
                }
            }
            return true;
        }
        #endregion

        #region IsValidDenomination
        /// <summary>
        /// Returns true if the given quantity is a valid denomination i.e. if it has specified UOM 
        /// at the end else this method returns false. Number before the UOM must be positive 
        /// number. It may also return true if no UOM is specified at the end.
        /// </summary>
        /// <param name="InpStr"></param>
        /// <param name="UOM"></param>
        /// <returns></returns>
        public static bool IsValidDenomination(string InpStr, string UOM)
        {

            return IsValidDenomination(InpStr, UOM, false, IsNegQuantity.FALSE);
        }

        /// <summary>
        /// Returns true if the given quantity is a valid denomination i.e. if it has specified UOM 
        /// at the end else this method returns false. Number before the UOM must be positive 
        /// number. It may also return true if no UOM is specified at the end.
        /// </summary>
        /// <param name="InpStr"></param>
        /// <param name="UOM"></param>
        /// <param name="IsUOMPrefix"></param>
        /// <param name="NegIndicator"></param>
        /// <returns></returns>
        public static bool IsValidDenomination(string InpStr, string UOM, bool IsUOMPrefix, IsNegQuantity NegIndicator)
        {
            if (InpStr == null || InpStr == "" || UOM == null)
            {
                return false;
            }
            string strReg;
            if (IsUOMPrefix == false)
            {
                // If the unit is not present at the end, it is dropped and a plain number is
                // validated instead, so "100" passes for any unit.
                if (StringUtils.EndsWith(InpStr, UOM, true) == false)
                {
                    UOM = "";
                }

                if (NegIndicator == IsNegQuantity.TRUE)
                {
                    // UOM is inserted into the pattern unescaped, so unit strings holding regex
                    // metacharacters change what matches.
                    strReg = "^[-][0-9][0-9]*" + UOM + "$";
                }
                else if (NegIndicator == IsNegQuantity.FALSE)
                {
                    strReg = "^[0-9][0-9]*" + UOM + "$";
                }
                else
                {
                    strReg = "^[-][0-9][0-9]*" + UOM + "$|^[0-9][0-9]*" + UOM + "$";
                }

                Regex regEx = new Regex(strReg, RegexOptions.IgnoreCase);
                return regEx.IsMatch(InpStr);
            }
            else
            {
                // The prefix forms accept both "M100" and "-M100" as carrying the unit.
                if (StringUtils.StartsWith(InpStr, UOM, true) == false && StringUtils.StartsWith(InpStr, "-" + UOM, true) == false)
                {
                    UOM = "";
                }
                if (NegIndicator == IsNegQuantity.TRUE)
                {
                    strReg = "^[-]" + UOM + "[0-9]*$";
                }
                else if (NegIndicator == IsNegQuantity.FALSE)
                {
                    // `[0-9]*` allows no digits, so a bare unit such as "M" passes in prefix mode.
                    strReg = "^" + UOM + "[0-9]*$";
                }
                else
                {
                    strReg = "^[-]" + UOM + "[0-9]*$|^" + UOM + "[0-9]*$";
                }

                Regex regEx = new Regex(strReg, RegexOptions.IgnoreCase);
                return regEx.IsMatch(InpStr);
            }
        }

        /// <summary>
        /// Returns a string removing the UOM
        /// </summary>
        /// <param name="InpStr"></param>
        /// <param name="UOM"></param>
        /// <returns></returns>
        public static string RemoveUOM(string InpStr, string UOM)
        {
            if (InpStr == null || InpStr == "")
            {
                return InpStr;
            }
            if (UOM == null || UOM.Length == 0)
            {
                return InpStr;
            }
            // The capturing group makes Split return each matched unit as a token, which the loop
            // below counts. This count is case-sensitive, unlike the later check.
            Regex regEx = new Regex(@"(" + UOM + ")");
            string[] tokens = regEx.Split(InpStr);
            int matchingUOMCount = 0;
            foreach (string token in tokens)
            {
                if (token == UOM)
                {
                    matchingUOMCount++;
                }
            }
            // If the unit appears more than once, the input is returned unchanged and not
            // upper-cased.
            if (matchingUOMCount > 1)
            {
                return InpStr;
            }
            else
            {
                // Otherwise the result is upper-cased, even when no unit is removed. For example,
                // ("10m", "M") gives "10".
                InpStr = Converter.ConvertToUpper(InpStr);
                UOM = Converter.ConvertToUpper(UOM);
                // Removes the first occurrence, which after the case-sensitive count is normally
                // the trailing one.
                int Index = InpStr.IndexOf(UOM);
                if (Index != -1 && StringUtils.EndsWith(InpStr, UOM, true))
                {
                    return InpStr.Remove(Index, UOM.Length);
                }
                else
                {
                    return InpStr;
                }
            }
        }
        #endregion

        #region UtilityMethods
        /// <summary>
        /// Converts string to Double
        /// </summary>
        /// <param name="StrNumber"></param>
        /// <returns></returns>
        public static double ParseDouble(string StrNumber)
        {
            // All four parsers use the formatter's culture and throw on bad input, null or
            // overflow. Callers must validate or catch.
            System.Globalization.NumberFormatInfo NumberFormatInfoObj = FormatterBase.Instance.NumberFormatInfoObj;
            double DblValue = Double.Parse(StrNumber, NumberFormatInfoObj);
            return DblValue;
        }

        /// <summary>
        /// Converts string to decimal
        /// </summary>
        /// <param name="StrNumber"></param>
        /// <returns></returns>
        public static decimal ParseDecimal(string StrNumber)
        {
            System.Globalization.NumberFormatInfo NumberFormatInfoObj = FormatterBase.Instance.NumberFormatInfoObj;
            decimal DcmlValue = Decimal.Parse(StrNumber, NumberFormatInfoObj);
            return DcmlValue;
        }

        /// <summary>
        /// Converts string to Containing Numbers To Number
        /// </summary>
        /// <param name="StrNumber"></param>
        /// <returns></returns>
        public static int ParseInt(string StrNumber)
        {
            System.Globalization.NumberFormatInfo NumberFormatInfoObj = FormatterBase.Instance.NumberFormatInfoObj;
            int ValueInt = Int32.Parse(StrNumber, NumberFormatInfoObj);
            return ValueInt;
        }

        /// <summary>
        /// Converts string to Containing Numbers To Number
        /// </summary>
        /// <param name="StrNumber"></param>
        /// <returns></returns>
        public static long ParseInt64(string StrNumber)
        {
            System.Globalization.NumberFormatInfo NumberFormatInfoObj = FormatterBase.Instance.NumberFormatInfoObj;
            long ValueInt = Int64.Parse(StrNumber, NumberFormatInfoObj);
            return ValueInt;
        }
        #endregion

        /// <summary>
        /// Check for Valid IP Address
        /// </summary>
        /// <param name="IPAddress"></param>
        /// <returns></returns>
        public static bool IsValidIPAddress(string IPAddress)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(IPAddress, @"^[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}$");
        }

    }
}
