/*
 * Groups small static checks for time spans, date strings and amount strings, together with
 * time-zone helpers. The time checks compare TotalSeconds values. The amount checks delegate to
 * Portable.Finance.Amount and Portable.Utils.Converter. TimeUtils reads
 * FormatterBase.Instance.ApplicationTimeZone to choose between UTC and local clock readings and
 * DateTime kinds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GF = BrameVan.Portable.GlobalData;

using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using BrameVan.Portable;

namespace BrameVan.Common.Utils
{
    public static class ValidationUtils
    {
        public static class TimeValidator
        {
            /// <summary>
            /// Checks whether supplied time span is satisfied the minimum requirements or not
            /// </summary>
            /// <param name="TimeSpanInput"></param>
            /// <returns></returns>
            public static bool IsValidTimeSpan(TimeSpan TimeSpanInput)
            {
                bool IsValid = true;
                // Only exactly zero is rejected, so a negative span such as minus five minutes
                // passes.
                if (TimeSpanInput.TotalSeconds == 0)
                {
                    IsValid = false;
                }
                return IsValid;
            }

            /// <summary>
            /// Checks Whether the supplied time span lesser than or equal to min time span or not
            /// </summary>
            /// <param name="TimeSpanInput"></param>
            /// <param name="MinTimeSpan"></param>
            /// <param name="AllowEqual"></param>
            /// <returns></returns>
            public static bool IsValidTimeSpan(TimeSpan TimeSpanInput, TimeSpan MinTimeSpan, bool AllowEqual = true)
            {
                bool IsValid = true;
                // With a ten-minute minimum, ten minutes passes by default but fails with
                // AllowEqual false, and five minutes always fails.
                if (TimeSpanInput.TotalSeconds <= MinTimeSpan.TotalSeconds)
                {
                    IsValid = false;
                    if (AllowEqual && (TimeSpanInput.TotalSeconds == MinTimeSpan.TotalSeconds))
                    {
                        IsValid = true;
                    }
                }
                return IsValid;
            }

            /// <summary>
            /// Checks whether IsValidTimeSpanRange range is correct or not
            /// </summary>
            /// <param name="StartTimeSpan"></param>
            /// <param name="EndTimeSpan"></param>
            /// <returns></returns>
            public static bool IsValidTimeSpanRange(TimeSpan StartTimeSpan, TimeSpan EndTimeSpan)
            {
                bool IsValid = true;
                // Start must be strictly earlier, so equal spans are invalid.
                if (StartTimeSpan.TotalSeconds >= EndTimeSpan.TotalSeconds)
                {
                    IsValid = false;
                }
                return IsValid;
            }

            /// <summary>
            /// Checks whether indicated time staisty the minumum step iabout current time. (eg: 10 mins after the curretn time)
            /// </summary>
            /// <param name="CurrentTime"></param>
            /// <param name="TimeSpanInput"></param>
            /// <returns></returns>
            public static bool IsValidTimeSpanRange(DateTime CurrentTime, TimeSpan TimeSpanInput)
            {

                // The current time of day is cut to whole seconds, so 14:30:45.9 becomes 14:30:45.
                // An input of 14:30:46 then passes and 14:30:45 fails. The date part is ignored.
                var IsValid = IsValidTimeSpanRange(new TimeSpan(CurrentTime.Hour, CurrentTime.Minute, CurrentTime.Second), TimeSpanInput);
                return IsValid;
            }

            public static bool IsValidateDate(string DateString, string Formatter)
            {
                DateTime dTime = DateTime.MinValue;
                // Needs an exact match of the format under invariant culture. DateTimeStyles.None
                // rejects surrounding whitespace, and a null string returns false.
                bool isSuccess = DateTime.TryParseExact(DateString, Formatter, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dTime);
                return isSuccess;
            }
        }

        public static class AmountValidator
        {
            public static bool ValidateAmount(ref string AmountText, bool AppendUOMSymbol, out string ErrorCode)
            {
                bool IsValid = false;
                ErrorCode = string.Empty;
                // Amount.IsValid sets ErrorCode and can rewrite AmountText through the ref
                // parameter.
                IsValid = Portable.Finance.Amount.IsValid(ref AmountText, AppendUOMSymbol, out ErrorCode);

                return IsValid;
            }

            public static bool IsZeroAmountString(string InputStr)
            {
                // An absent string counts as not zero rather than as zero.
                if (InputStr == null || InputStr == string.Empty)
                    return false;

                string amountString = InputStr;
                // The last character is uppercased and tested as a unit symbol, so "0k" is checked
                // as "0" and returns true.
                string lastChar = InputStr.Substring(InputStr.Length - 1);
                lastChar = Portable.Utils.Converter.ConvertToUpper(lastChar);
                bool IsContainUOM = Portable.Finance.Amount.IsValidAmountSymbol(lastChar);

                if (IsContainUOM)
                {
                    amountString = InputStr.Remove(InputStr.Length - 1, 1);
                }

                // The -1 start means an unparsable string such as "abc" returns false.
                double Amount = -1;

                try
                {
                    Amount = Portable.Utils.Converter.ConvertToDouble(amountString);
                }
                catch{ }

                if (Amount == 0)
                    return true;
                else
                    return false;
            }

        }


    }

    public static class TimeUtils
    {
        /// <summary>
        /// Ref: tc-677
        /// </summary>
        /// <returns></returns>
        public static DateTime GetCurrentAppTimeZoneDateTime()
        {
            if (FormatterBase.Instance == null)
            {
                // With no formatter there is no application time zone to consult.
                return Portable.Utils.CommonUtils.GetCurrentDateTime();
            }
            var LocalTime = Portable.Utils.CommonUtils.GetCurrentDateTime();
            if (FormatterBase.Instance.ApplicationTimeZone == GF.ApplicationTimeZones.UTC)
            {
                // A UTC application zone swaps in the UTC clock reading.
                LocalTime = Portable.Utils.CommonUtils.GetCurrentDateTimeInUtc();
            }
            return LocalTime;
        }

        /// <summary>
        /// Ref: tc-677
        /// For correcting time zone conversions on dates parsed from XML string
        /// </summary>
        /// <param name="DateTimeObj"></param>
        /// <returns></returns>
        public static DateTime GetAdjustedTimeZone(DateTime DateTimeObj)
        {
            // Only relabels Kind and never shifts the clock value, so 10:00 Unspecified becomes
            // 10:00 Utc under a UTC application zone.
            if (FormatterBase.Instance.ApplicationTimeZone == GF.ApplicationTimeZones.UTC)
            {
                if (DateTimeObj.Kind != DateTimeKind.Utc)
                {
                    DateTimeObj = DateTime.SpecifyKind(DateTimeObj, DateTimeKind.Utc);
                }
            }
            else
            {
                if (DateTimeObj.Kind != DateTimeKind.Local)
                {
                    DateTimeObj = DateTime.SpecifyKind(DateTimeObj, DateTimeKind.Local);
                }
            }
            return DateTimeObj;
        }
    }
}
