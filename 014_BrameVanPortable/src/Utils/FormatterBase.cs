/*
 * Provides shared number, price, amount and date formatting through the static Instance.
 * Culture-dependent lookups are left to subclasses: currency and pair precision, date formats and
 * reference data refresh. The base holds a writable copy of the invariant culture's number format,
 * plus a previous format and style that GetFormattedAmountOnNumberFormatChange uses to re-read
 * text written under the old settings. Amount strings may carry a B, M or K unit suffix; GetUOM
 * detects it, and the parse/format helpers strip it, convert the number and append it again.
 * Several methods format through Instance rather than this object, so Instance must be assigned
 * before they run.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.MathUtils;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BrameVan.Portable.Utils
{
    public abstract class FormatterBase
    {
        /// <summary>
        /// The first two are fallbacks used when the subclass returns an empty format string.
        /// </summary>
        public const string DEFAULT_DATE_TIME_FORMAT = "MM/dd/yyyy HH:mm:ss.fff";
        public const string DEFAULT_DATE_FORMAT = "MM/dd/yyyy";
        public const string DEFAULT_TIME_FORMAT = "HH:mm:ss";

        private static Object lockObj = new Object();

        protected NumberFormatInfo numberFormatInfo;
        protected NumberStyles numberStyle;

        /// <summary>
        /// Settings in effect before the latest format change; only
        /// GetFormattedAmountOnNumberFormatChange reads them.
        /// </summary>
        protected NumberFormatInfo previousNumberFormatInfo;
        protected NumberStyles previousNumberStyle;
        
        /// <summary>
        /// Maps provider short names to organizations for GetProviderLongName; starts empty.
        /// </summary>
        protected Dictionary<string, Organization> dealingProviders = new Dictionary<string, Organization>();
        protected CultureInfo cultureInfo;
        /// <summary>
        /// Returned unchanged by GetFormattedUTCOffset; empty until a subclass sets it.
        /// </summary>
        protected string utcOffset = string.Empty;
        protected ApplicationTimeZones applicationTimeZone;
        protected bool useThousandSeparator;

        public FormatterBase()
        {
            // new CultureInfo("") is the invariant culture, whose NumberFormatInfo is read-only.
            // The clone is writable, so subclasses can change separators without touching the
            // shared culture.
            cultureInfo = new CultureInfo("");
            numberFormatInfo = cultureInfo.NumberFormat.Clone() as NumberFormatInfo;
            // Parsing accepts a decimal point, a leading sign, leading whitespace and group
            // separators, but not exponents or currency symbols.
            numberStyle = NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowThousands;
        }
#region Static Methods
        /// <summary>
        /// Global formatter; several methods below call through it, so it must be set before they
        /// are used.
        /// </summary>
        public static FormatterBase Instance { get; set; }
#endregion

#region Public Methods
        /// <summary>
        /// Returns amout as per CCys precision settings and no thousand seperator. 
        /// </summary>
        /// <param name="Amt"></param>
        /// <param name="CCy"></param>
        /// <returns></returns>
        public string GetFormattedAmount(decimal Amt, string CCy)
        {
            string formattedAmount = string.Empty;

            try
            {
                // Precision comes from the subclass, and 'N' plus that count rounds to that many
                // decimals: with precision 2 and the default invariant format, 1234.567 becomes
                // '1,234.57'. Any exception, including one from the precision lookup, is logged
                // and the plain ToString result returned instead.
                int precision = GetCurrencyPrecision(CCy);
                formattedAmount = Amt.ToString("N" + precision, numberFormatInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.GENERAL, "Exception at FormatUtils.GetFormattedAmount, Input : " + Amt + ", " + CCy, e);
                formattedAmount = Amt.ToString();
            }
            return formattedAmount;
        }
#endregion

        #region public Members
        public abstract string GetFormattedDateTimeFromUTC(DateTime DateTimeInput);
        #endregion

        public NumberFormatInfo NumberFormatInfoObj { get { return numberFormatInfo; } }

        public NumberStyles NumberStyle { get { return numberStyle; } }

        public NumberFormatInfo PreviousNumberFormatInfoObj { get { return previousNumberFormatInfo; } }

        public NumberStyles PreviousNumberStyle { get { return previousNumberStyle; } }
           
        public ApplicationTimeZones ApplicationTimeZone { get { return applicationTimeZone; } }

        public bool UseThousandSeparator { get { return useThousandSeparator; } }

        public abstract void UpdateFXIRefData();

        public abstract void UpdateFormattingInfo();

        public abstract void UpdateUseThousandSeparatorFlag();

        protected abstract int GetCurrencyPrecision(string CCy);

        protected abstract int GetCcyPairPrecision(string CcyPair, bool SpotPrecision);

        protected abstract string GetDateTimeFormat();

        public abstract string GetDateFormat();

        /// <summary>
        /// Amount formatting used by Rate tile to format order amount, position amout and SummaryAmountsInfoWindow.
        /// </summary>
        /// <param name="Amt"></param>
        /// <param name="IgnoreThousandSeperator"></param>
        /// <returns></returns>
        public string GetFormattedAmount(decimal Amt, bool IgnoreThousandSeperator = false)
        {
            string formattedAmount = string.Empty;
            decimal AmtValue = Amt;

            // Whole amounts are cast to Int64 and formatted without decimals, so 5000 gives
            // '5,000' with separators and '5000' otherwise. A whole value beyond the Int64 range
            // makes the cast throw.
            if (AmtValue % 1 == 0)
            {
                Int64 longValue = (Int64)AmtValue;
                if (IgnoreThousandSeperator == false)
                {
                    if (UseThousandSeparator)
                    {
                        formattedAmount = longValue.ToString("N0", Instance.NumberFormatInfoObj);
                    }
                    else
                    {
                        formattedAmount = longValue.ToString("G", Instance.NumberFormatInfoObj);
                    }
                }
                else
                {
                    formattedAmount = longValue.ToString("G", Instance.NumberFormatInfoObj);
                }
            }
            else
            {
                // For fractional amounts, the digit count after the '.' in the converted string
                // sets the 'N' precision, so no existing decimal is rounded away. If the string is
                // '1234.50', numDigits is 2, 'N2' gives '1,234.50', and the trims below leave
                // '1,234.5'.
                String strAmt = Converter.ConvertToString(AmtValue);
                int numDigits = strAmt.Substring(strAmt.IndexOf('.') + 1).Length;
                if (IgnoreThousandSeperator == false)
                {
                    if (UseThousandSeparator)
                    {
                        formattedAmount = AmtValue.ToString("N" + numDigits, Instance.NumberFormatInfoObj);
                    }
                    else
                    {
                        formattedAmount = AmtValue.ToString("G", Instance.NumberFormatInfoObj);
                    }
                }
                else
                {
                    formattedAmount = AmtValue.ToString("G", Instance.NumberFormatInfoObj);
                }
                // Only non-whole values reach this point, so the zeros trimmed are decimal ones:
                // '10.50' ends as '10.5'.
                formattedAmount = formattedAmount.TrimEnd(new char[] { '0' });
                formattedAmount = formattedAmount.TrimEnd(new char[] { numberFormatInfo.NumberDecimalSeparator[0] });
            }
            
            return formattedAmount;
        }

        /// <summary>
        /// Parses the text with the current style and format, then reformats it through
        /// GetFormattedAmount, keeping any unit suffix. Text that fails to parse becomes 0, so
        /// 'abc' yields '0'.
        /// </summary>
        public string AddThousandSeparator(string Amt)
        {
            string formattedAmount = Amt;

            if(Validator.IsAbbreviatedAmout(Amt))
            {
                // GetUOM is reached only after IsAbbreviatedAmout accepts the text, because a null
                // result would make the Symbol read throw.
                var uom = GetUOM(Amt);
                var symbol = uom.Symbol;
                var amount = Validator.RemoveUOM(Amt, symbol);
                decimal amountValue = 0.0M;
                decimal.TryParse(amount, NumberStyle, NumberFormatInfoObj, out amountValue);
                string formattedAmountValue = GetFormattedAmount(amountValue, false);
                formattedAmount = formattedAmountValue + symbol;
            }
            else
            {
                decimal amountValue = 0.0M;
                decimal.TryParse(Amt, NumberStyle, NumberFormatInfoObj, out amountValue);
                formattedAmount = GetFormattedAmount(amountValue, false);
            }

            return formattedAmount;
        }

        /// <summary>
        /// Replaces decimal indicator as per numbers format for the amount that is read from caching layer
        /// </summary>
        /// <param name="Amt"></param>
        /// <returns></returns>
        public string GetFormattedAmountFromCultureInvariant(string Amt)
        {
            string formattedAmount = Amt;

            // Abbreviated values only have their separator replaced by ReplaceDecimalIndicator;
            // with a comma as decimal separator, '1.5M' becomes '1,5M'. Plain values are converted
            // and re-formatted through Instance.
            if (Validator.IsAbbreviatedAmout(Amt))
            {
                formattedAmount = ReplaceDecimalIndicator(Amt);
            }
            else
            {
                decimal amountValue = Converter.ConvertToDecimal(Amt);
                formattedAmount = Instance.GetFormattedAmount(amountValue, false);
            }
            return formattedAmount;
        }

        /// <summary>
        /// Returns true if the amount was in UI compliant format, set IgnoreThousandSeperator to true if thousand seperator needs to be removed
        /// </summary>
        /// <param name="AmountStr"></param>
        /// <returns></returns>
        public bool GetFormattedAmountOnNumberFormatChange(ref string AmountStr, bool IgnoreThousandSeperator = false)
        {
            bool isConverted = true;

            string amountValue = string.Empty;
            string uom = string.Empty;

            // The text was written under the old settings, so it is parsed with
            // PreviousNumberStyle and PreviousNumberFormatInfoObj and then formatted under the
            // current ones. The unit suffix is split off first and put back afterwards.
            if (Validator.IsAbbreviatedAmout(AmountStr))
            {
                uom = GetUOM(AmountStr).Symbol;
                amountValue = Validator.RemoveUOM(AmountStr, uom); // Amt without UOM
            }
            else
            {
                amountValue = AmountStr;
            }

            decimal val = 0;
            isConverted = Converter.ConvertToDecimal(amountValue, PreviousNumberStyle, PreviousNumberFormatInfoObj, out val);
            // On a failed parse, AmountStr is left unchanged and false is returned.
            if (isConverted)
            {
                String formatedAmountValue = Instance.GetFormattedAmount(val, IgnoreThousandSeperator);

                if (!string.IsNullOrEmpty(uom))
                {
                    AmountStr = formatedAmountValue + uom;
                }
                else
                {
                    AmountStr = formatedAmountValue;
                }

            }
            return isConverted;          
        }

        public string GetUnFormattedAmount(string Amt)
        {
            // Converts display text to invariant 'G' text: with the default format, '1,234.5'
            // becomes '1234.5', and a unit suffix is kept. Unparseable text becomes '0'.
            string formattedAmount = Amt;

            if (Validator.IsAbbreviatedAmout(Amt))
            {
                var uom = GetUOM(Amt);
                var symbol = uom.Symbol;
                var amount = Validator.RemoveUOM(Amt, symbol);
                decimal amountValue = 0.0M;
                decimal.TryParse(amount, NumberStyle, NumberFormatInfoObj, out amountValue);
                string formattedAmountValue = amountValue.ToString("G", System.Globalization.CultureInfo.InvariantCulture);
                formattedAmount = formattedAmountValue + symbol;
            }
            else
            {
                decimal amountValue = 0.0M;
                decimal.TryParse(Amt, NumberStyle, NumberFormatInfoObj, out amountValue);
                formattedAmount = amountValue.ToString("G", System.Globalization.CultureInfo.InvariantCulture);
            }

            return formattedAmount;
        }
        /// <summary>
        /// Returns amout as per CCyPairs precision settings and no thousand seperator. 
        /// </summary>
        /// <param name="Price"></param>
        /// <param name="CcyPair"></param>
        /// <param name="SpotPrice"></param>
        /// <returns></returns>

        public string GetFormattedPrice(decimal Price, string CcyPair, bool SpotPrice)
        {
            return GetFormattedPrice(Price, CcyPair, SpotPrice, 0);
        }

        /// <summary>
        /// Returns amout as per CCyPairs precision settings and additional precision value. 
        /// No thousand seperator. 
        /// </summary>
        /// <param name="Price"></param>
        /// <param name="CcyPair"></param>
        /// <param name="SpotPrice"></param>
        /// <returns></returns>

        public string GetFormattedPrice(decimal Price, string CcyPair, bool SpotPrice, int AdditionalPrecision)
        {
            string formattedPrice = string.Empty;

            try
            {
                // The pair's precision plus AdditionalPrecision sets the decimals, so 4 plus 1
                // formats 1.234567 as '1.23457'. Errors are logged and the raw ToString result
                // returned.
                int precision = GetCcyPairPrecision(CcyPair, SpotPrice);
                precision = precision + AdditionalPrecision;

                formattedPrice = GetFormattedValue(Price, precision);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.GENERAL, "Exception at FormatUtils.GetFormattedPrice, Input : " + Price + "|" + CcyPair + "|" + SpotPrice + "|" + AdditionalPrecision, e);
                formattedPrice = Price.ToString();
            }

            return formattedPrice;
        }

        public string GetFormattedValue(decimal Price, int Precision)
        {
            string formattedPrice = string.Empty;

            try
            {
                formattedPrice = Price.ToString("N" + Precision, numberFormatInfo);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.GENERAL, "Exception at FormatUtils.GetFormattedValue, Input : " + Price + "|" + Precision, e);
                formattedPrice = Price.ToString();
            }

            return formattedPrice;
        }

        /// <summary>
        //Removes trailing zeroes. Also removes decimal key at trailing zeroes positions.
        //Gets the full value, not with any precision settings.
        /// </summary>
        /// <param name="Price"></param>
        /// <returns></returns>
        public string GetFormattedValue(decimal Price)
        {
            // Zero returns '0' directly. Other values are formatted with eight decimals and then
            // trimmed: 1.25 goes from '1.25000000' to '1.25', and 100 goes from '100.00000000' to
            // '100.' and then '100'.
            if (Price == 0) return "0";

            string formattedPrice = Price.ToString("N8", numberFormatInfo);
            if (Price > 0)
            {
                formattedPrice = formattedPrice.TrimEnd(new char[] { '0' });
                formattedPrice = formattedPrice.TrimEnd(new char[] { numberFormatInfo.NumberDecimalSeparator[0] });
            }
            else if (numberFormatInfo.NumberNegativePattern == 0)
            {
                formattedPrice = formattedPrice.Substring(0, formattedPrice.IndexOf(")")).TrimEnd(new char[] { '0' });
                formattedPrice = formattedPrice.TrimEnd(new char[] { numberFormatInfo.NumberDecimalSeparator[0] });
                formattedPrice += ")";
            }
            else if (numberFormatInfo.NumberNegativePattern == 4)
            {
                formattedPrice = formattedPrice.Substring(0, formattedPrice.IndexOf("-") - 1).TrimEnd(new char[] { '0' });
                formattedPrice = formattedPrice.TrimEnd(new char[] { numberFormatInfo.NumberDecimalSeparator[0] });
                formattedPrice += " -";
            }
            else
            {
                formattedPrice = formattedPrice.TrimEnd(new char[] { '0' });
                formattedPrice = formattedPrice.TrimEnd(new char[] { numberFormatInfo.NumberDecimalSeparator[0] });
            }
            return formattedPrice;
        }

        /// <summary>
        /// Returns date at display format as per settings (Example: mm/dd/yyyy hh:mm). Accepts .net date time format
        /// </summary>
        /// <param name="DateTimeInput"></param>
        /// <returns></returns>
        public string GetFormattedDateTime(DateTime DateTimeInput)
        {
            // MinValue means no date and gives an empty string. The subclass format is used when
            // it is non-empty, otherwise DEFAULT_DATE_TIME_FORMAT, applied with this object's
            // culture.
            if (DateTimeInput == DateTime.MinValue) return string.Empty;

            string format = GetDateTimeFormat();
            if (string.IsNullOrEmpty(format)) format = DEFAULT_DATE_TIME_FORMAT;
            return DateTimeInput.ToString(format, cultureInfo);
        }

        /// <summary>
        /// Accepts .net date time format.
        /// </summary>
        /// <param name="DateInput"></param>
        /// <returns></returns>
        public string GetFormattedDate(DateTime DateInput)
        {
            if (DateInput == DateTime.MinValue) return string.Empty;

            string format = GetDateFormat();
            if (string.IsNullOrEmpty(format)) format = DEFAULT_DATE_FORMAT;
            return DateInput.ToString(format, cultureInfo);
        }

        public abstract object GetFXRateBasis(string Ccypair);
        public abstract decimal GetSpreadInPips(decimal Spread, string CcyPair);

        /// <summary>
        /// Accepts .net date time format.
        /// </summary>
        /// <param name="DateInput"></param>
        /// <returns></returns>
        public string GetFormattedDate(DateTime DateInput, string DateFormat)
        {
            if (DateInput == DateTime.MinValue) return string.Empty;

            // An empty DateFormat falls back to the configured date format, then to
            // DEFAULT_DATE_FORMAT.
            if (string.IsNullOrEmpty(DateFormat))
            {
                return GetFormattedDate(DateInput);
            }

            return DateInput.ToString(DateFormat, cultureInfo);
        }

        public string ReplaceDecimalIndicator(string SourceNumber)
        {
            string destNumber = "";

            try
            {
                // With '.' as the current separator every comma becomes a dot; otherwise every dot
                // becomes a comma, so '1.5K' becomes '1,5K'.
                if (numberFormatInfo.NumberDecimalSeparator == ".")
                {
                    destNumber = SourceNumber.Replace(',', '.');
                }
                else
                {
                    destNumber = SourceNumber.Replace('.', ',');
                }
            }
            catch (Exception e)
            {
                // A null SourceNumber throws inside the try; the exception is logged and an empty
                // string returned.
                MessageLogger.Instance.LogMessage("Exception at Formatter.ReplaceDecimalIndicator: " + e.Message + "\r\n" + e.StackTrace);
                if (SourceNumber != null)
                {
                    MessageLogger.Instance.LogMessage("Input: " + SourceNumber);
                }
            }
            return destNumber;
        }

        public string GetProviderLongName(string ProviderShortName)
        {
            if (string.IsNullOrEmpty(ProviderShortName))
                return string.Empty;

            // Falls back to the short name when the map is empty, lacks the key or holds a null
            // entry. Null or empty input gives an empty string.
            if (dealingProviders == null || dealingProviders.Count == 0 || !dealingProviders.ContainsKey(ProviderShortName))
                return ProviderShortName;

            var dealingProvider = dealingProviders[ProviderShortName];
            if (dealingProvider == null)
                return ProviderShortName;

            return dealingProvider.LongName;
        }

        public abstract int GetSpotPointsPrecision(string CcyPair);

        public string GetFormattedAbbreviatedAmount(decimal AbsoluteAmount)
        {
            // Uses the format's default decimal count and rounds down.
            return GetFormattedAbbreviatedAmount(AbsoluteAmount, false, 0, true);
        }

        public string GetFormattedAbbreviatedAmount(decimal AbsoluteAmount, int Precision)
        {
            // Uses exactly Precision decimals and rounds down.
            return GetFormattedAbbreviatedAmount(AbsoluteAmount, true, Precision, true);
        }

        /// <summary>
        /// Returns formatted string as return value and MUO's used as reference by output parameter.
        /// PrecisonRequired - indicates whether no of digits after decimal (FractionDigits) is same as CurrentCultureInfo.NumberFormat.NumberDecimalDigits or not
        /// Precision - specified no.of digits after decimal (FractionDigits) key if the above parameter is true.
        /// RoundDown - indicates whether to roundup or rounddown the amount (normally rounddown must be used for primary and round up used for risk calculation purpose)
        /// </summary>
        public string GetFormattedAbbreviatedAmount(decimal AbsoluteAmountValue, bool PrecisonRequired, int Precision = 0, bool RoundDown = true)
        {
            try
            {
                // Zero returns '0' early, so every later step sees a non-zero value, and the else
                // branches after the positive case handle negatives only.
                if (AbsoluteAmountValue == 0) return "0"; // to make it consistent with GetFormattedAmount function

                string formattedAmount = string.Empty;
                UOM uom = null;

                UOM B = UnitOfMeasurements.GetUOM(AmountUOMSymbols.B);
                UOM M = UnitOfMeasurements.GetUOM(AmountUOMSymbols.M);
                UOM K = UnitOfMeasurements.GetUOM(AmountUOMSymbols.K);

                // The absolute value picks the largest unit whose ConversionFactor it reaches,
                // testing B, then M, then K. Below K's factor, uom stays null and the amount is
                // not scaled.
                decimal absAmountValue = Math.Abs(AbsoluteAmountValue);

                if (absAmountValue >= (decimal)B.ConversionFactor)
                {
                    uom = B;
                }
                else if (absAmountValue >= (decimal)M.ConversionFactor)
                {
                    uom = M;
                }
                else if (absAmountValue >= (decimal)K.ConversionFactor)
                {
                    uom = K;
                }
                decimal RoundedAbsoluteAmount = AbsoluteAmountValue;
                if (uom != null)
                {
                    // The signed value is divided, so a negative amount keeps its sign through
                    // rounding and formatting.
                    RoundedAbsoluteAmount = AbsoluteAmountValue / (decimal)uom.ConversionFactor;
                }
                // Rounding uses Precision when PrecisonRequired is set, otherwise
                // NumberDecimalDigits. The down path calls MathUtil.round with mode 1; the other
                // path uses Math.Round, which rounds halfway values to the nearest even digit.
                if(RoundDown)
                    RoundedAbsoluteAmount = MathUtil.round(RoundedAbsoluteAmount, PrecisonRequired ? Precision : numberFormatInfo.NumberDecimalDigits, 1);
                else
                {
                    RoundedAbsoluteAmount = Math.Round(RoundedAbsoluteAmount, PrecisonRequired ? Precision : numberFormatInfo.NumberDecimalDigits);
                    // Rounding can reach exactly 1000 of a unit. The value is then divided by 1000
                    // and moved to the next larger symbol, K to M or M to B, so the output shows 1
                    // of the larger unit instead of 1000 of the smaller.
                    if (RoundedAbsoluteAmount == 1000 && uom != null)
                    {
                        // uom was assigned from one of these locals, so reference equality
                        // identifies which one it is.
                        if ((object)uom == (object)K)
                        {
                            RoundedAbsoluteAmount = RoundedAbsoluteAmount / 1000;
                            uom = M;
                        }
                        else if ((object)uom == (object)M)
                        {
                            RoundedAbsoluteAmount = RoundedAbsoluteAmount / 1000;
                            uom = B;
                        }
                    }
                }

                // 'N' with no digits uses NumberDecimalDigits. With PrecisonRequired the exact
                // Precision is used, and the steps below do no trimming.
                formattedAmount = RoundedAbsoluteAmount.ToString("N" + (PrecisonRequired? Precision.ToString() : string.Empty), numberFormatInfo);
                if (AbsoluteAmountValue > 0)
                {
                    // Without a required precision, trailing zeros and a bare separator are
                    // dropped before the symbol is appended, so a scaled value formatted as '1.50'
                    // becomes '1.5' followed by the unit symbol.
                    if (!PrecisonRequired)    
                    {
                        formattedAmount = formattedAmount.TrimEnd(new char[] { '0' });
                        formattedAmount = formattedAmount.TrimEnd(new char[] { numberFormatInfo.NumberDecimalSeparator[0] });
                    }
                    if (uom != null)
                        formattedAmount += uom.Symbol;
                }
                else if (numberFormatInfo.NumberNegativePattern == 0)
                {
                    if (!PrecisonRequired)
                    {
                        // For pattern 0, text like '(2.50)' is cut at the bracket and trimmed,
                        // then closed again with the symbol inside: '(2.5', symbol, ')'.
                        formattedAmount = formattedAmount.Substring(0, formattedAmount.IndexOf(")")).TrimEnd(new char[] { '0' });
                        formattedAmount = formattedAmount.TrimEnd(new char[] { numberFormatInfo.NumberDecimalSeparator[0] });
                        formattedAmount = formattedAmount + (uom != null ? uom.Symbol : string.Empty) + ")";
                    }
                    else if (uom != null)
                    {
                        // With a fixed precision, the symbol is inserted just before the closing
                        // bracket.
                        formattedAmount = formattedAmount.Insert(formattedAmount.IndexOf(")"), uom.Symbol);
                    }
                }

                else if (numberFormatInfo.NumberNegativePattern == 4)
                {
                    if (!PrecisonRequired)
                    {
                        // For pattern 4, as in '2.50 -', the cut drops the space and sign; the
                        // symbol is then placed before the re-added ' -'.
                        formattedAmount = formattedAmount.Substring(0, formattedAmount.IndexOf("-") - 1).TrimEnd(new char[] { '0' });
                        formattedAmount = formattedAmount.TrimEnd(new char[] { numberFormatInfo.NumberDecimalSeparator[0] });
                        formattedAmount = formattedAmount + (uom != null ? uom.Symbol : string.Empty) + " -";
                    }
                    else if (uom != null)
                    {
                        // Inserts the symbol before the space that precedes the trailing sign.
                        formattedAmount = formattedAmount.Insert(formattedAmount.IndexOf("-") - 1, uom.Symbol);
                    }
                }
                else
                {
                    // Other negative patterns are trimmed and suffixed the same way as positive
                    // values.
                    if (!PrecisonRequired)
                    {
                        formattedAmount = formattedAmount.TrimEnd(new char[] { '0' });
                        formattedAmount = formattedAmount.TrimEnd(new char[] { numberFormatInfo.NumberDecimalSeparator[0] });
                    }
                    if (uom != null)
                        formattedAmount += uom.Symbol;
                }

                return formattedAmount;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

       public string GetFormattedUTCOffset()
        {
            return utcOffset;
        }

        #region Private Methods
        private UOM GetUOM(string Amt)
        {
            // Picks the unit by the text's final symbol, checking B before M before K, and returns
            // null when none matches.
            UOM uom = null;

            if (StringUtils.EndsWith(Amt, AmountUOMSymbols.B.ToString(),true))
            {
                uom = UnitOfMeasurements.GetUOM(AmountUOMSymbols.B);
            }
            else if (StringUtils.EndsWith(Amt, AmountUOMSymbols.M.ToString(),true))
            {
                uom = UnitOfMeasurements.GetUOM(AmountUOMSymbols.M);
            }
            else if (StringUtils.EndsWith(Amt, AmountUOMSymbols.K.ToString(),true))
            {
                uom = UnitOfMeasurements.GetUOM(AmountUOMSymbols.K);
            }

            return uom;
        }

        #endregion
    }
}
