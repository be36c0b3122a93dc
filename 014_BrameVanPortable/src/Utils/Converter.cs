/*
 * Parses and formats numbers, dates, enums and letter case through one shared CultureInfo rather
 * than the thread's current culture. On failure, most methods wrap one framework call, log the
 * message, stack trace and often the input through MessageLogger, and then rethrow.
 * ConvertToUpper, ConvertToLower and the TryParse-based ConvertToDecimal overload return a value
 * instead of throwing. ConvertToString(double) goes through ConvertToString(decimal), which drops
 * trailing zeros after the separator. Millisecond counts from the epoch in baseDateTime become
 * local or UTC DateTime values. When the input length does not fit the given format,
 * ConvertToDateTime asks Formatter.GetFormatString for another one.
 */
using System;
using System.Globalization;

namespace BrameVan.Portable.Utils
{
    public class Converter
    {
        /// <summary>
        /// Number of decimal places that numberCultureInfo gives the "N" format. A tiny decimal
        /// that rounds to zero at ten places therefore ends up as "0" in ConvertToString(decimal).
        /// </summary>
        public const int NUMBER_PRECISON = 10;
        public const string EN_US = "";

        /// <summary>
        /// Shared by every parse and format call here and returned by GetDefaultCultureInfo. The
        /// instance is writable, so any change made through that getter affects all of these
        /// methods.
        /// </summary>
        static private CultureInfo cultureInfo = null;

        /// <summary>
        /// Built from the same culture name as cultureInfo, but with NumberDecimalDigits set to
        /// NUMBER_PRECISON. Only the "N" branch of ConvertToString(decimal) uses it.
        /// </summary>
        static private CultureInfo numberCultureInfo = null;

        /// <summary>
        /// Runs after all static field initializers, including baseDateTime at the end of the
        /// class, and before any static member is first used.
        /// </summary>
        static Converter()
        {
            cultureInfo = new CultureInfo(EN_US);
            numberCultureInfo = new CultureInfo(EN_US);
            numberCultureInfo.NumberFormat.NumberDecimalDigits = NUMBER_PRECISON;
        }

        public static int ConvertToInt32(string InputValue)
        {
            try
            {
                // Int32.Parse with only a provider uses NumberStyles.Integer, so white space and a
                // sign are allowed but "1,000" and "12.0" raise FormatException.
                return Int32.Parse(InputValue, cultureInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToInt32: " + e.Message + "\r\n" + e.StackTrace);

                //printing input string to log if any, no other use
                if (!String.IsNullOrEmpty(InputValue))
                {
                    MessageLogger.Instance.LogMessage("Converter.ConvertToInt32 input: " + InputValue);
                }
                // The caller still receives the original exception type. For example, "abc" gives
                // a FormatException and a value beyond the Int32 range gives an OverflowException.
                throw e;
            }
        }

        public static long ConvertToInt64(string InputValue)
        {
            try
            {
                // Also uses NumberStyles.Integer. A value beyond the Int64 range raises an
                // OverflowException, which is logged and rethrown.
                return Int64.Parse(InputValue, cultureInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToInt64: " + e.Message + "\r\n" + e.StackTrace);

                //printing input string to log if any, no other use
                if (InputValue != null)
                {
                    MessageLogger.Instance.LogMessage("Converter.ConvertToInt32 input: " + InputValue);
                }                               

                throw e;
            }
        }

        public static long ConvertHexToInt64(string InputValue)
        {
            try
            {
                // HexNumber accepts hex digits with surrounding white space but no sign or "0x"
                // prefix. "FF" gives 255, while "0xFF" throws a FormatException. A sixteen-digit
                // value with the top bit set, such as "FFFFFFFFFFFFFFFF", parses as -1.
                return Int64.Parse(InputValue, System.Globalization.NumberStyles.HexNumber, cultureInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertHexToInt64: " + e.Message + "\r\n" + e.StackTrace);

                if (InputValue != null)
                    MessageLogger.Instance.LogMessage("Input: " + InputValue);

                throw e;
            }
        }

        public static double ConvertToDouble(string InputValue)
        {
            // Null and empty input are rejected before parsing with a plain Exception. Callers
            // therefore see that type, not ArgumentNullException or FormatException.
            if(String.IsNullOrEmpty(InputValue))
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GENERAL, LogLevels.DEBUG, "Null/Empty input received at Converter.ConvertToDouble");

                throw new Exception("Invalid String");
            }

            try
            {
                // Double.Parse with only a provider allows an exponent and group separators, so
                // "1e3" gives 1000.
                return Double.Parse(InputValue, cultureInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToDouble. Input :" + InputValue + "\t" + e.Message + "\r\n" + e.StackTrace);
                throw e;
            }
        }

        public static decimal ConvertToDecimal(string InputValue)
        {
            if (String.IsNullOrEmpty(InputValue))
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.GENERAL, LogLevels.DEBUG, "Null/Empty input received at Converter.ConvertToDecimal");

                throw new Exception("Invalid String");
            }

            try
            {
                // NumberStyles.Any also accepts parentheses, currency symbols and exponents. "(5)"
                // gives -5 and "1e3" gives 1000.
                return Decimal.Parse(InputValue, NumberStyles.Any, cultureInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToDecimal. Input :" + InputValue + "\t" + e.Message + "\r\n" + e.StackTrace);
                throw e;
            }
        }

        public static String FormatString(String Format, Object arg0)
        {
            // Wrapping arg0 in a one-element array means a null arg0 fills {0} with an empty
            // string. It is not taken as a null argument array.
            object[] args = new object[1];
            args[0] = arg0;
            return FormatString(Format, args);
        }

        public static String FormatString(String Format, params Object[] args)
        {
            try
            {

                // A placeholder without a matching argument, such as "{1}" with one argument,
                // raises a FormatException, which is logged and rethrown.
                return String.Format(cultureInfo, Format, args);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.FormatString: " + e.Message + "\r\n" + e.StackTrace);
                throw e;
            }
 
        }

        public static String ConvertToString(int InputValue)
        {
            try
            {
                return InputValue.ToString(cultureInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToString(int): " + e.Message + "\r\n" + e.StackTrace);
                MessageLogger.Instance.LogMessage("Input: " + InputValue);
                throw e;
            }
        }

        public static String ConvertToString(double InputValue)
        {
            try
            {
                // The cast keeps at most 15 significant digits. It throws an OverflowException for
                // NaN, infinities and magnitudes beyond the decimal range, and the catch logs and
                // rethrows that exception. Values smaller than decimal's smallest step become 0
                // and print as "0".
                return ConvertToString((decimal)InputValue); // not using .ToString("G") to avoid showing numbers as scientific notations
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToString(double): " + e.Message + "\r\n" + e.StackTrace);
                MessageLogger.Instance.LogMessage("Input: " + InputValue);
                throw e;
            }
        }

        public static String ConvertToUnFormattedString(decimal InputValue)
        {
            try
            {
                String returnValue = string.Empty;
                // decimal.ToString keeps the value's scale, so 1.2500m gives "1.2500". The trim
                // below turns that into "1.25" and turns 3.0m into "3". Unlike
                // ConvertToString(decimal), tiny values take no "N" path here.
                returnValue = InputValue.ToString(cultureInfo);

                // Trimming only happens when a separator is present, so whole numbers such as 100
                // keep their zeros.
                if (returnValue.Contains(cultureInfo.NumberFormat.NumberDecimalSeparator))
                {
                    char[] charToRemove = new char[1] { '0' };
                    returnValue = returnValue.TrimEnd(charToRemove);
                    returnValue = returnValue.TrimEnd('.');
                }
                return returnValue;
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToUnFormattedString(decimal): " + e.Message + "\r\n" + e.StackTrace);
                MessageLogger.Instance.LogMessage("Input: " + InputValue);
                throw e;
            }
        }

        public static String ConvertToString(decimal InputValue)
        {
            try
            {
                String returnValue = string.Empty;
        
                // Values of magnitude below 0.0001 use "N" with 10 digits to avoid
                // exponent notation. For example 0.00005 gives "0.0000500000", which is trimmed to
                // "0.00005".
                if (Math.Abs(InputValue) >= 0.0001m || InputValue == 0)
                {
                    // Zero takes this branch as well. For example, 0.000m prints as "0.000" and is
                    // trimmed to "0".
                    returnValue = InputValue.ToString(cultureInfo);
                }
                else
                {
                    // Rounds to NUMBER_PRECISON places. For example, 0.00000000001m gives
                    // "0.0000000000", and the trim below reduces that to "0".
                    returnValue = InputValue.ToString("N", numberCultureInfo);
                }

                //we need to remove the '0' and '.' as the original string may contain trailing "0.0" for INR pairs 

                if (returnValue.Contains(cultureInfo.NumberFormat.NumberDecimalSeparator))
                {
                    char[] charToRemove = new char[1] { '0' };
                    returnValue = returnValue.TrimEnd(charToRemove);
                    returnValue = returnValue.TrimEnd('.');
                }
                return returnValue;
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToString(decimal): " + e.Message + "\r\n" + e.StackTrace);
                MessageLogger.Instance.LogMessage("Input: " + InputValue);
                throw e;
            }
        }

        public static String ConvertToString(long InputValue)
        {
            try
            {
                return InputValue.ToString(cultureInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToString(long): " + e.Message + "\r\n" + e.StackTrace);
                MessageLogger.Instance.LogMessage("Input: " + InputValue);
                throw e;
            }
        }

        /// <summary>
        /// The first declared name of an enum value. Members declared later with the same value are
        /// other names for it, and Enum.ToString may return any of them; this one is what is sent,
        /// stored and shown.
        /// </summary>
        public static String ConvertToString(Enum InputValue)
        {
            // An enum's members are its public static fields. GetValue(null) returns each member
            // as a boxed value of the enum type, so Equals matches on both type and value. A null
            // InputValue throws here and is not logged.
            foreach (System.Reflection.FieldInfo field in InputValue.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if (InputValue.Equals(field.GetValue(null)))
                {
                    return field.Name;
                }
            }
            // Reached when no single member has the value, such as a combined flags value or an
            // undefined number. In that case ToString gives a comma list or the digits.
            return InputValue.ToString();
        }

        public static String ConvertToString(DateTime InputValue, String Format)
        {
            try
            {
                // An invalid Format raises a FormatException, which is logged and rethrown.
                return InputValue.ToString(Format, cultureInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToString(DateTime,string): " + e.Message + "\r\n" + e.StackTrace);
                throw e;
            }
        }

        public static String ConvertToUpper(String InputValue)
        {
            var outputValue = InputValue;
            try
            {
                // A null InputValue throws here. The catch logs it, and the method then returns
                // the input unchanged (null) instead of throwing.
                outputValue = InputValue.ToUpperInvariant();
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToUpper(string): " + e.Message + "\r\n" + e.StackTrace);
                MessageLogger.Instance.LogMessage("InputValue: " + InputValue);
            }
            return outputValue;
        }

        public static String ConvertToLower(String InputValue)
        {
            var outputValue = InputValue;
            try
            {
                // Handles null the same way as ConvertToUpper: the error is logged and the input
                // is returned unchanged.
                outputValue = InputValue.ToLowerInvariant();
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToLower(string): " + e.Message + "\r\n" + e.StackTrace);
                MessageLogger.Instance.LogMessage("InputValue: " + InputValue);
            }
            return outputValue;
        }

        public static DateTime ConvertToDateTime(String InputValue, String Format)
        {
            // With NoCurrentDateDefault, a time-only input gets the date part of DateTime.MinValue
            // instead of today's date.
            return ConvertToDateTime(InputValue, Format, DateTimeStyles.NoCurrentDateDefault);
        }

        public static DateTime ConvertToDateTime(String InputValue, String Format, DateTimeStyles DateTimeStyle)
        {
            try
            {
                // Formats with an escaped \M, such as Formatter.ExecutionDateFormat, are one
                // character longer than the text they match, so an input of Format.Length - 1 is
                // also accepted. Any other length swaps in the format that GetFormatString chooses
                // by length. For example, a 10-character input is parsed with StandardFormat
                // whatever Format was passed.
                if (InputValue.Length != Format.Length - 1 && InputValue.Length != Format.Length)
                {
                    Format = Formatter.GetFormatString(InputValue);
                }

                // When GetFormatString finds no match, it returns an empty format and ParseExact
                // throws a FormatException. A null InputValue throws a NullReferenceException at
                // the length check. Both are logged and rethrown.
                return DateTime.ParseExact(InputValue, Format, cultureInfo, DateTimeStyle);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Converter.ConvertToDateTime(3 parameters): " + e.Message + "\r\n" + e.StackTrace);
                if (InputValue != null && Format != null)
                    MessageLogger.Instance.LogMessage("Input: " + InputValue + " :" + Format);
                throw e;
            }
        }
        /// <summary>
        /// Converts the given amount string with the given NumberFormatInfo 
        /// </summary>
        /// <param name="DecimalValue">an output decimal variable</param>
        public static bool ConvertToDecimal(string InputValue, NumberStyles numberStyle, NumberFormatInfo NumberFormatInfoObj, out decimal DecimalValue)
        {
            // On failure, TryParse leaves DecimalValue at 0 and returns false instead of throwing.
            // A null NumberFormatInfoObj makes it use the current culture.
            DecimalValue = new decimal();

            return decimal.TryParse(InputValue, numberStyle, NumberFormatInfoObj, out DecimalValue);
        }


        public static DateTime ConvertJavaTimeToLocalTime(long JavaTimeInMs)
        {
            // baseDateTime has Kind Unspecified, which ToLocalTime treats as UTC. The milliseconds
            // are therefore read as UTC time since the epoch and then shifted to the local zone.
            // AddMilliseconds throws an ArgumentOutOfRangeException if the result falls outside
            // the DateTime range.
            return baseDateTime.AddMilliseconds((double)JavaTimeInMs).ToLocalTime();
        }

        public static DateTime ConvertJavaTimeToUTC(long JavaTimeInMs)
        {
            // Converting to local time and back gives the epoch plus the milliseconds with Kind
            // Utc. For example, 60000 gives one minute past the epoch.
            DateTime utcTime = baseDateTime.AddMilliseconds((double)JavaTimeInMs).ToLocalTime();
            return utcTime.ToUniversalTime();
        }

        public static CultureInfo GetDefaultCultureInfo()
        {
            // Returns the shared instance itself, not a copy.
            return cultureInfo;
        }


        public static DateTime JavaBaseTime
        {
            // DateTime is a struct, so callers receive a copy and cannot change the shared epoch.
            get { return baseDateTime; }
        }

        /// <summary>
        /// Although it is declared last, this field is set before the static constructor body runs,
        /// because field initializers run first in textual order.
        /// </summary>
        private static DateTime baseDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    }
}
