/*
 * Formats dates and numbers for display using one NumberFormatInfo shared by the whole class.
 * SetNumberFormatOptions configures that object, and GetNumberFormatInfoObj creates it on demand.
 * The date methods check their arguments and hand parsing and formatting to Converter. They log
 * any failure and return an empty string, while GetFormatString supplies Converter's fallback
 * format by matching input length. numberFormatInfo stays null until one of those two methods
 * runs. Before then, FormatNumber(string) uses the current culture, while FormatDecimalIndicator,
 * FormatDecimal, ReplaceDecimalIndicator and FormatNumber(double) with negative input log a
 * NullReferenceException and return an empty string.
 */
using System;
using System.Globalization;

namespace BrameVan.Portable.Utils
{
    public class Formatter
    {
        /// <summary>
        /// The backslash escapes M so that "GMT" is literal text. Each of these two formats is
        /// therefore one character longer than the text it matches, and GetFormatString and
        /// Converter.ConvertToDateTime allow for that.
        /// </summary>
        public const string ExecutionDateFormat = "yyyy-MM-dd HH:mm:ss G\\MT";
        public const string ExecutionDateFormatWithMs = "yyyy-MM-dd HH:mm:ss:fff G\\MT";
        public const string StandardFormat = "yyyy-MM-dd";

        /// <summary>
        /// Shared and changed in place by SetNumberFormatOptions. It is null until that method or
        /// GetNumberFormatInfoObj creates it.
        /// </summary>
        private static NumberFormatInfo numberFormatInfo = null;


        /// <summary>
        /// Offset that FormatDateTime adds to parsed values, exposed as CurrentTimeSpan. It starts
        /// at zero.
        /// </summary>
        private static TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, 0);

        /// <summary>
        /// Holds the zone label that ParseTimeZoneString strips from its input.
        /// </summary>
        private static string timeZoneString = string.Empty;

        public static string GetFormatString(string InputValue)
        {
            // ExecutionDateFormatWithMs is 28 characters and matches 27-character text.
            // ExecutionDateFormat is 24 characters and matches 23, and StandardFormat matches
            // exactly 10. A null input throws a NullReferenceException.
            if ((ExecutionDateFormatWithMs.Length - 1) == InputValue.Length)
            {
                return ExecutionDateFormatWithMs; 
            }
            else if ((ExecutionDateFormat.Length - 1) == InputValue.Length)
            {
                return ExecutionDateFormat;
            }
            else if (StandardFormat.Length == InputValue.Length)
            {
                return StandardFormat;
            }

            // Any other length yields an empty format, which makes DateTime.ParseExact inside
            // Converter throw a FormatException.
            return String.Empty;
        }

        public static string FormatDate(String SourceDate, String SourceFormat, String TargetFormat)
        {
            if (SourceDate == null || SourceDate.Length == 0)
                return String.Empty;
            if (SourceFormat == null || SourceFormat.Length == 0)
                return String.Empty;
            if (TargetFormat == null || TargetFormat.Length == 0)
                return String.Empty;

            try
            {
                // Converter may replace SourceFormat with a format chosen by the length of
                // SourceDate.
                DateTime targetDateInDT = Converter.ConvertToDateTime(SourceDate, SourceFormat);

                return Converter.ConvertToString(targetDateInDT, TargetFormat);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Formatter.FormatDate: " + e.Message + "\r\n" + e.StackTrace);
                if (SourceDate != null && SourceFormat != null && TargetFormat != null)
                    MessageLogger.Instance.LogMessage("Input: " + SourceDate + ": " + SourceFormat + ": " + TargetFormat);
                // All parse and format failures end here, so callers get an empty string instead
                // of an exception.
                return "";
            }
        }

        public static string FormatDateTime(String SourceDate, String SourceFormat, String TargetFormat)
        {
            if (SourceDate == null || SourceDate.Length == 0)
                return String.Empty;
            if (SourceFormat == null || SourceFormat.Length == 0)
                return String.Empty;
            if (TargetFormat == null || TargetFormat.Length == 0)
                return String.Empty;

            try
            {
                // Replace removes every "zzz" in the format, not only a trailing one, and leaves
                // any space before it. For example, "HH:mm zzz" becomes "HH:mm ".
                if (StringUtils.EndsWith(TargetFormat, "zzz", true))
                {
                    TargetFormat = TargetFormat.Replace("zzz", string.Empty);
                }

                DateTime targetDateTimeInDT;

                targetDateTimeInDT = Converter.ConvertToDateTime(SourceDate, SourceFormat);

                // A result equal to DateTime.MinValue is passed through unshifted.
                if (targetDateTimeInDT != DateTime.MinValue)
                    targetDateTimeInDT = targetDateTimeInDT + timeSpan;

                string formattedDateTime = Converter.ConvertToString(targetDateTimeInDT, TargetFormat);

                return formattedDateTime;
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Formatter.FormatDateTime: " + e.Message + "\r\n" + e.StackTrace);
                if (SourceDate != null && SourceFormat != null && TargetFormat != null)
                    MessageLogger.Instance.LogMessage("Input: " + SourceDate + ": " + SourceFormat + ": " + TargetFormat);
                return String.Empty;
            }
        }

        public static string ParseTimeZoneString(string srcString)
        {
            if (srcString == null)
            {
                return null;
            }

            // Matches "GMT" in any letter case, then a space, an optional sign, digits, a colon
            // and more digits.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("GMT [+-]?[0-9]*[:][0-9]*", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            if (reg.IsMatch(srcString))
            {
                string timeZoneStr = reg.Match(srcString).Value;
                // Example: "[GMT +05:30] Zone A - City" matches "GMT +05:30". Removing the
                // bracketed part leaves "Zone A - City", and the text before the first '-',
                // trimmed, stores "Zone A" in timeZoneString.
                string removal_string = "[" + timeZoneStr + "]";
                srcString = srcString.Replace(removal_string, string.Empty);
                srcString = srcString.Trim();
                string[] splitVal = srcString.Split('-');
                timeZoneString = splitVal[0];
                timeZoneString = timeZoneString.Trim();

                timeZoneStr = timeZoneStr.Replace("GMT", string.Empty);
                timeZoneStr = timeZoneStr.Trim();
                timeZoneStr = timeZoneStr.Replace("+", string.Empty);
                // Only '+' is removed, so "+05:30" comes back as "05:30" and "-03:00" keeps its
                // sign.
                return timeZoneStr;
            }

            // If there is no match, the stored label is cleared and null is returned. A null input
            // returns null earlier and leaves the label unchanged.
            timeZoneString = string.Empty;
            return null;

        }

        public static TimeSpan CurrentTimeSpan
        {
            get { return timeSpan; }
        }

        public static string ApplyPrecision(double Number, int PrecisionDigits)
        {
            // Math.Round rounds half to even and accepts only 0 to 15 digits, throwing an
            // ArgumentOutOfRangeException outside that range. For example, (2.5, 0) gives "2".
            // (2.5, 3) gives "2.5" and then gets two zeros for "2.500", and (7, 2) gets a '.' and
            // becomes "7.00".
            Number = Math.Round(Number, PrecisionDigits);
            String Str = Converter.ConvertToString(Number);
            // Counts the digits after the first '.', or gives 0 when there is none.
            int precision = (Str.IndexOf(".") != -1 ? (Str.Length - (Str.IndexOf(".") + 1)) : 0);
            if (precision < PrecisionDigits)
            {
                if (precision == 0)
                    Str += ".";
                System.Text.StringBuilder sb = new System.Text.StringBuilder(Str);
                for (int i = 0; i < PrecisionDigits - precision; i++)
                {
                    sb.Append("0");
                }
                Str = sb.ToString();
            }
            return Str;

        }

        public static string FormatNumber(string SourceNumber)
        {
            try
            {
                int pos = SourceNumber.IndexOf(".");
                // Precision is the number of digits after '.' in the source text. For example,
                // "1234.50" is formatted with "N2" and gives "1.234,50" under the European
                // settings.
                int precision = (SourceNumber.IndexOf(".") != -1 ? (SourceNumber.Length - (SourceNumber.IndexOf(".") + 1)) : 0);
                double src = Converter.ConvertToDouble(SourceNumber);
                // A null numberFormatInfo makes ToString use the current culture. Parse errors are
                // logged and return an empty string.
                return src.ToString("N" + Converter.ConvertToString(precision), numberFormatInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Formatter.FormatNumber: " + e.Message + "\r\n" + e.StackTrace);
                if (SourceNumber != null)
                    MessageLogger.Instance.LogMessage("Input: " + SourceNumber);
                return String.Empty;
            }
        }

        public static string FormatDecimalIndicator(string SourceNumber)
        {
            try
            {
                if (SourceNumber == null)
                {
                    return String.Empty;
                }
                // Under the European settings, "1.5" becomes "1,5".
                return SourceNumber.Replace(".", numberFormatInfo.NumberDecimalSeparator);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Formatter.FormatDecimalIndicator: " + e.Message + "\r\n" + e.StackTrace);
                if (SourceNumber != null)
                    MessageLogger.Instance.LogMessage("Input: " + SourceNumber);
                return String.Empty;
            }
        }

        public static string FormatDecimal(string SourceNumber)
        {
            try
            {
                // Reverses FormatDecimalIndicator by turning the configured separator back into
                // '.', so "1,5" gives "1.5" under the European settings. A null SourceNumber is
                // caught and gives an empty string.
                return SourceNumber.Replace(numberFormatInfo.NumberDecimalSeparator, ".");
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Formatter.FormatDecimal: " + e.Message + "\r\n" + e.StackTrace);
                if (SourceNumber != null)
                    MessageLogger.Instance.LogMessage("Input: " + SourceNumber);
                return String.Empty;
            }
        }

        public static string FormatNumber(double SourceNumber)
        {
            string ret = String.Empty;
            try
            {
                if (SourceNumber < 0)
                {
                    // The absolute value's text comes from Converter, so trailing zeros are
                    // dropped and no group separators are added. Only the negative pattern is read
                    // from numberFormatInfo.
                    string temp = Converter.ConvertToString(SourceNumber);
                    temp = temp.Replace("-", String.Empty);
                    // Example: -1234.5 gives "(1234.5)" with pattern 0, "– 1234.5" with pattern 2,
                    // and "1234.5 -" with pattern 4.
                    switch (numberFormatInfo.NumberNegativePattern)
                    {
                        case 2://– leading
                            ret = "– " + temp;
                            break;
                        case 0:// (n)
                            ret = "(" + temp + ")";
                            break;
                        case 4: //n –
                            ret = temp + " -";
                            break;
                    }
                }
                else
                {
                    // Non-negative values never read numberFormatInfo, so they format even before
                    // it exists.
                    ret = Converter.ConvertToString(SourceNumber);
                }
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Formatter.FormatNumber: " + e.Message + "\r\n" + e.StackTrace);
                MessageLogger.Instance.LogMessage("Input: " + SourceNumber);
                return String.Empty;
            }
            return ret;
        }


        public static bool SetNumberFormatOptions(string AmountFormat, string GroupAndDecimalSeperator)
        {
            int NumberNegativePattern = 0;
            string GroupSeperator = ",";
            string DecimalSeperator = ".";


            // Matching is exact, including the dash character. An unknown AmountFormat keeps
            // pattern 0, which uses parentheses.
            switch (AmountFormat)
            {
                case "– leading": NumberNegativePattern = 2; break;
                case "()": NumberNegativePattern = 0; break;
                case "– trailing": NumberNegativePattern = 4; break;
            }

            // An unknown option keeps the North American separators.
            switch (GroupAndDecimalSeperator)
            {
                case "North American: e.g. 1,000,000.00":
                    GroupSeperator = ",";
                    DecimalSeperator = ".";
                    break;
                case "European: e.g. 1.000.000,00":
                    GroupSeperator = ".";
                    DecimalSeperator = ",";
                    break;
            }

            // Only patterns 0, 2 and 4 with non-empty separators reach this call, so this overload
            // always returns true.
            return SetNumberFormatOptions(NumberNegativePattern, GroupSeperator, DecimalSeperator);
        }

        public static bool SetNumberFormatOptions(int NumberNegativePattern, string GroupSeperator, string DecimalSeperator)
        {
            // 0 to 4 is the range that NumberFormatInfo.NumberNegativePattern accepts; its setter
            // throws outside that range.
            if (NumberNegativePattern < 0 || NumberNegativePattern > 4)
            {
                return false;
            }

            // Null separators pass this check, but the setters below then throw an
            // ArgumentNullException.
            if (GroupSeperator == "" || DecimalSeperator == "")
            {
                return false;
            }

            // The same instance is updated in place, so any NumberFormatInfo handed out earlier by
            // GetNumberFormatInfoObj sees the new settings.
            if (numberFormatInfo == null)
                numberFormatInfo = new NumberFormatInfo();

            numberFormatInfo.NumberNegativePattern = NumberNegativePattern;
            numberFormatInfo.NumberGroupSeparator = GroupSeperator;
            numberFormatInfo.NumberDecimalSeparator = DecimalSeperator;
            return true;
        }



        public static NumberFormatInfo GetNumberFormatInfoObj()
        {
            // A fresh NumberFormatInfo starts with culture-independent defaults: '.' as the
            // decimal separator, ',' as the group separator and negative pattern 1.
            if (numberFormatInfo == null)
                numberFormatInfo = new NumberFormatInfo();
            return numberFormatInfo;
        }

        public static string ReplaceDecimalIndicator(string SourceNumber)
        {
            string replacedStr = "";
            try
            {

                // In '.' mode, every ',' becomes '.', group separators included, so "1,000" turns
                // into "1.000". Otherwise every '.' becomes ','. A null SourceNumber or an unset
                // numberFormatInfo is logged and gives an empty string.
                if (numberFormatInfo.NumberDecimalSeparator == ".")
                {
                    replacedStr = SourceNumber.Replace(',', '.');
                }
                else
                {
                    replacedStr = SourceNumber.Replace('.', ',');
                }
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at Formatter.ReplaceDecimalIndicator: " + e.Message + "\r\n" + e.StackTrace);
                if (SourceNumber != null)
                    MessageLogger.Instance.LogMessage("Input: " + SourceNumber);
            }

            return replacedStr;

        }

        public static string GetTimestampEscapeCharacter(String DataPropertyName, String DisplayValue)
        {
            string EscapeChar = string.Empty;

            // Property names are compared case-sensitively. A null or empty DisplayValue gives an
            // empty string even for these four names.
            if (DataPropertyName == "ExecutionTime" ||
                DataPropertyName == "TimeStamp" ||
                DataPropertyName == "LastModifiedTime" ||
                DataPropertyName == "DisplayTimeStamp")
            {
                if (DisplayValue != null && DisplayValue != string.Empty)
                {
                    EscapeChar = "=";
                }
            }

            return EscapeChar;
        }
    }
}
