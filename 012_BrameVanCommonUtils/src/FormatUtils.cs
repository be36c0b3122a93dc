/*
 * Supplies application-specific formatting settings to the FormatterBase it extends, taking them
 * from the global reference data and options objects. UpdateFXIRefData keeps the reference data
 * for precision lookups and indexes organizations by short name. UpdateFormattingInfo turns the
 * user's amount-format and decimal-indicator choices into a NumberFormatInfo and NumberStyles
 * pair, then derives a second pair from the previous choices. The date and precision methods read
 * the state these update methods store, and several fall back to defaults (precision 2, empty
 * format) until the updates have run.
 */
using System;
using System.Globalization;
using GF = BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;



namespace BrameVan.Common.Utils
{
    public class FormatUtils : FormatterBase
    {
        /// <summary>
        /// Assigned by UpdateFXIRefData. While it is null, the currency and pair precision lookups
        /// return 2.
        /// </summary>
        Common.RefData.FXIRefData fxiRefData = null;
        /// <summary>
        /// Assigned only when UpdateFormattingInfo finds options. Until then GetDateFormat and
        /// GetDateTimeFormat return empty strings.
        /// </summary>
        Common.RefData.Options options = null;

        public FormatUtils()
        {
            //    Is used to calculate and store offset.
            TimeSpan utcOffSet = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            // Computed once, at construction. An offset of +05:30 gives " (UTC 05:30)" with no
            // plus sign, and -05:00 gives " (UTC -05:00)".
            string hourMin = string.Format("{0:D2}:{1:D2}", utcOffSet.Hours, utcOffSet.Minutes);
            utcOffset = " (UTC " + hourMin + ")";
        }

        public override void UpdateFXIRefData()
        {
            fxiRefData = GF.AppData.FXIRefDataObj as Common.RefData.FXIRefData;
            // Cleared first so the map reflects only the latest reference data.
            dealingProviders.Clear();
            foreach (GF.Organization org in fxiRefData.Organizations)
            {
                // Null organizations and those without a short name are skipped. A repeated short
                // name keeps the last organization seen.
                if (org != null && string.IsNullOrEmpty(org.ShortName) == false)
                {
                    dealingProviders[org.ShortName] = org;
                }
            }
        }

        public override void UpdateFormattingInfo()
        {
            Common.RefData.Options options = GF.AppData.OptionsObj as Common.RefData.Options;
            if (options == null)
            {
                // Without options, all previously stored formatting state is left as it was.
                return;
            }
            this.options = options;
            this.applicationTimeZone = options.FXIOptionsObj.ApplicationTimeZone;

            // Cloned so the edits below stay off the culture's own NumberFormat, which can be
            // read-only.
            numberFormatInfo = cultureInfo.NumberFormat.Clone() as System.Globalization.NumberFormatInfo;
            numberStyle = NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands;

            #region amount format
            // "– leading" formats -1234 as "- 1,234.00", "()" as "(1,234.00)" and "– trailing" as
            // "1,234.00 -", and each adds the matching parse flags. The keys contain an en dash,
            // so a value with a plain hyphen falls to default. The default keeps the culture's
            // pattern and allows no sign when parsing.
            switch (options.ICCOptionsObj.AmountFormat)
            {
                case "– leading":
                    numberFormatInfo.NumberNegativePattern = 2;
                    numberStyle |= NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite;
                    break;
                case "()":
                    numberFormatInfo.NumberNegativePattern = 0;
                    numberStyle |= NumberStyles.AllowParentheses;
                    break;
                case "– trailing":
                    numberStyle |= NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite;
                    numberFormatInfo.NumberNegativePattern = 4;
                    break;
                default:
                    break;
            }
            #endregion

            #region Decimal indication
            // "European" formats 1000000 as "1.000.000,00". Any other value keeps the culture's
            // separators.
            switch (options.ICCOptionsObj.DecimalIndicator)
            {
                case "North American: e.g. 1,000,000.00":
                    numberFormatInfo.NumberGroupSeparator = ",";
                    numberFormatInfo.NumberDecimalSeparator = ".";
                    break;
                case "European: e.g. 1.000.000,00":
                    numberFormatInfo.NumberGroupSeparator = ".";
                    numberFormatInfo.NumberDecimalSeparator = ",";
                    break;
                default:
                    break;
            }
            #endregion
            // The raw option strings are also handed to the portable Formatter so it applies the
            // same choices.
            Portable.Utils.Formatter.SetNumberFormatOptions(options.ICCOptionsObj.AmountFormat, options.ICCOptionsObj.DecimalIndicator);

            // The previous pair is rebuilt whenever the current one is.
            UpdatePreviousFormattingInfo();
        }

        /// <summary>
        /// Mirrors UpdateFormattingInfo but reads PreviousAmountFormat and
        /// PreviousDecimalIndicator, filling previousNumberFormatInfo and previousNumberStyle.
        /// </summary>
        private void UpdatePreviousFormattingInfo()
        {
            Common.RefData.Options options = GF.AppData.OptionsObj as Common.RefData.Options;
            if (options == null)
            {
                return;
            }
            previousNumberFormatInfo = cultureInfo.NumberFormat.Clone() as System.Globalization.NumberFormatInfo;
            previousNumberStyle = NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands;

            #region amount format
            switch (options.ICCOptionsObj.PreviousAmountFormat)
            {
                case "– leading":
                    previousNumberFormatInfo.NumberNegativePattern = 2;
                    previousNumberStyle |= NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite;
                    break;
                case "()":
                    previousNumberFormatInfo.NumberNegativePattern = 0;
                    previousNumberStyle |= NumberStyles.AllowParentheses;
                    break;
                case "– trailing":
                    previousNumberStyle |= NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite;
                    previousNumberFormatInfo.NumberNegativePattern = 4;
                    break;
                default:
                    break;
            }
            #endregion

            #region Decimal indication
            switch (options.ICCOptionsObj.PreviousDecimalIndicator)
            {
                case "North American: e.g. 1,000,000.00":
                    previousNumberFormatInfo.NumberGroupSeparator = ",";
                    previousNumberFormatInfo.NumberDecimalSeparator = ".";
                    break;
                case "European: e.g. 1.000.000,00":
                    previousNumberFormatInfo.NumberGroupSeparator = ".";
                    previousNumberFormatInfo.NumberDecimalSeparator = ",";
                    break;
                default:
                    break;
            }
            #endregion
        }

        public override string GetFormattedDateTimeFromUTC(DateTime DateTimeInput)
        {
            DateTime dt = DateTimeInput;
            // Only a non-UTC application zone converts. An Unspecified value is treated as UTC
            // first, so 12:00 becomes 14:00 on a UTC+2 machine; a Local value stays unchanged.
            if (applicationTimeZone != GF.ApplicationTimeZones.UTC)
            {
                dt = TimeZoneInfo.ConvertTime(DateTimeInput.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(DateTimeInput, DateTimeKind.Utc) : DateTimeInput, TimeZoneInfo.Local);
            }
            return base.GetFormattedDateTime(dt);
        }

        public override void UpdateUseThousandSeparatorFlag()
        {
            Common.RefData.Options options = GF.AppData.OptionsObj as Common.RefData.Options;
            if (options == null)
            {
                return;
            }
            // Thousand separators are used only when both flags are set.
            useThousandSeparator = options.ICCOptionsObj.DisableAutomaticUnitShortcuts && options.ICCOptionsObj.UseThousandGroupSeparator;
        }

        protected override int GetCcyPairPrecision(string CcyPair, bool SpotPrecision)
        {
            if (string.IsNullOrEmpty(CcyPair) || fxiRefData == null)
            {
                // Two decimals is the fallback when there is no pair or no reference data yet.
                return 2;
            }
            Portable.Finance.FXRateBasis rate = (Portable.Finance.FXRateBasis)fxiRefData.GetQuoteConvention(CcyPair);
            int num = rate.SpotPrecision;
            // Forward quotes take their precision from the rate basis instead of the spot
            // precision.
            if (!SpotPrecision)
            {
                num = rate.GetForwardRatePrecision();
            }

            return num;
        }

        protected override int GetCurrencyPrecision(string CCy)
        {
            if (string.IsNullOrEmpty(CCy) || fxiRefData == null)
            {
                return 2;
            }
            return fxiRefData.GetCurrencyPrecision(CCy);
        }

        public override string GetDateFormat()
        {
            if (options == null || options.ICCOptionsObj == null)
            {
                return string.Empty;
            }
            return options.ICCOptionsObj.DateFormat;
        }

        protected override string GetDateTimeFormat()
        {
            if (options == null || options.ICCOptionsObj == null)
            {
                return string.Empty;
            }
            return options.ICCOptionsObj.DateFormat + " " + options.ICCOptionsObj.TimeFormat;
        }

        public override object GetFXRateBasis(string CcyPair)
        {
            if (string.IsNullOrEmpty(CcyPair) || fxiRefData == null)
            {
                return null;
            }
            return fxiRefData.GetQuoteConvention(CcyPair);
        }

        public override decimal GetSpreadInPips(decimal Spread, string CcyPair)
        {

            if (string.IsNullOrEmpty(CcyPair))
            {
                // An empty pair returns the spread unchanged.
                return Spread;
            }

            var fxRate = (Portable.Finance.FXRateBasis)fxiRefData.GetQuoteConvention(CcyPair);

            // Goes through double, so digits past double's roughly 15 significant digits can be
            // lost.
            return (decimal)Portable.Finance.Utils.GetSpreadInPips(fxRate, (double)Spread);
        }

        public override int GetSpotPointsPrecision(string CcyPair)
        {
            var fxRate = (Portable.Finance.FXRateBasis)fxiRefData.GetQuoteConvention(CcyPair);
            // A pair with no quote convention gives 0.
            if( fxRate == null )
            {
                return 0;
            }
            return fxRate.SpotPointsPrecision;
        }
    }
}
