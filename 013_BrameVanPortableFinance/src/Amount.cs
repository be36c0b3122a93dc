/*
 * Holds a money amount in two forms: an exact decimal absolute value, and abbreviated text made of
 * a number followed by a B, M or K unit symbol. The constructors convert between the two forms.
 * Numeric input gets its text from CalculateAbbreviatedAmount. Text input goes through IsValid and
 * SeperateAmountAndUOMSymbol, and the number is then multiplied by the unit's conversion factor.
 * The static validators share InternalValidate, which splits off the symbol, parses the number and
 * requires it to be above zero, and reports failures as error-code strings. The getters divide the
 * absolute value by a unit's factor and truncate to a fixed number of decimals.
 */
using System;
using System.Globalization;
using System.Linq;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.Finance
{
    /// <summary>
    /// Amount class encapsulates an amount value.
    /// </summary>
    public class Amount
    {
        /// <summary>
        /// The absolute amount that is stored
        /// </summary>
        private Decimal absoluteAmount;
        /// <summary>
        /// The amount that will be displayed.
        /// </summary>
        private string abbreviatedAmount;
        /// <summary>
        /// The UOM symbol corresponding to the display amount.
        /// </summary>
        private string uomSymbol;
        /// <summary>
        /// The default UOM
        /// </summary>
        private static AmountUOMSymbols defaultUomSymbol = AmountUOMSymbols.M;
        /// <summary>
        /// The UOM used if rounded off amount becomes Thousand
        /// </summary>

        private static AmountUOMSymbols thousandUomSymbol = AmountUOMSymbols.K;

        /// <summary>
        /// Decimal places kept by GetDecimalAmount when the absolute amount is below 1000. The
        /// additional-precision getters and AbsoluteDecimalAmount use this value for every amount.
        /// </summary>
        private const int SMALL_AMOUNT_ROUNDING_PRECISION = 6;

        /// <summary>
        /// Decimal places kept by GetDecimalAmount once the absolute amount is 1000 or more.
        /// </summary>
        private const int LARGE_AMOUNT_ROUNDING_PRECISION = 4;

        /// <summary>
        /// Amount cut off for the small amount.
        /// </summary>
        private static readonly decimal SMALL_ABSOLUTE_AMOUNT = new Decimal(1000);

        /// <summary>
        /// Gets the billion UOM.
        /// </summary>
        public static UOM UOMBillion = UnitOfMeasurements.GetUOM(AmountUOMSymbols.B);
        /// <summary>
        /// Gets the Million UOM.
        /// </summary>
        public static UOM UOMMillion = UnitOfMeasurements.GetUOM(AmountUOMSymbols.M);
        /// <summary>
        /// Gets the thousand UOM
        /// </summary>
        public static UOM UOMThousand = UnitOfMeasurements.GetUOM(AmountUOMSymbols.K);

        /// <summary>
        /// Creates a zero amount. CalculateAbbreviatedAmount returns "0" for zero without touching
        /// uomSymbol, so the symbol stays null.
        /// </summary>
        public Amount()
        {
            this.absoluteAmount = new Decimal(0);
            this.abbreviatedAmount = CalculateAbbreviatedAmount(new Decimal(0));
        }

        /// <summary>
        /// Stores the value as given and derives the text from it. No range check is made, so zero
        /// and negative values are accepted here, while the text constructors reject them.
        /// </summary>
        public Amount(decimal AbsoluteAmountValue)
        {
            this.absoluteAmount = AbsoluteAmountValue;
            this.abbreviatedAmount = CalculateAbbreviatedAmount(AbsoluteAmountValue);
        }

        public Amount(double AbsoluteAmountValue)
        {
            // The double-to-decimal cast throws OverflowException for NaN, infinity or values
            // outside decimal's range, before any field is set.
            this.absoluteAmount = (decimal)AbsoluteAmountValue;
            this.abbreviatedAmount = CalculateAbbreviatedAmount(this.absoluteAmount);
        }

        /// <summary>
        /// Builds an amount from text. IsValid normalizes the text and, when AppendUOM is true and
        /// no symbol is present, adds M below 100 or K below 10000. Text that does not parse, or is
        /// not above zero, throws. With a recognized unit, the absolute amount is the number times
        /// that unit's factor and the normalized text is kept. Without a unit, the number itself is
        /// the absolute amount and the text is recomputed.
        /// </summary>
        public Amount(string AbbreviatedAmountValue, bool AppendUOM)
        {
            string ErrorCode = string.Empty;
            string amount = string.Empty;
            string symbol = string.Empty;
            try
            {
                if (IsValid(ref AbbreviatedAmountValue, AppendUOM, out ErrorCode) == true)
                {
                    SeperateAmountAndUOMSymbol(AbbreviatedAmountValue, ref amount, ref symbol);
                    this.abbreviatedAmount = AbbreviatedAmountValue;
                    this.uomSymbol = symbol;
                    Decimal absValue = Validator.ParseDecimal(amount);
                    UOM uom = null;
                    // The lookup is skipped for an empty symbol. Unsuffixed text with AppendUOM
                    // false, or any unsuffixed value of 10000 or more, therefore takes the
                    // unitless branch.
                    if (!string.IsNullOrEmpty(this.uomSymbol))
                    {
                        uom = UnitOfMeasurements.GetUOMFromSymbol(symbol);
                    }
                    if (uom == null)
                    {
                        // Replaces the text stored above with the computed form, and
                        // CalculateAbbreviatedAmount also sets uomSymbol.
                        abbreviatedAmount = CalculateAbbreviatedAmount(absValue);
                        this.absoluteAmount = absValue;
                    }
                    else
                    {
                        // Example: "2.5m" is normalized to "2.5M". If the M unit's
                        // ConversionFactor is 1000000, the absolute amount becomes 2500000.
                        this.absoluteAmount = Decimal.Multiply(absValue, (Decimal)uom.ConversionFactor);
                    }
                }
                else
                {
                    // Reached when validation fails; the error code from IsValid is not carried
                    // into the exception.
                    throw new Exception(@"Invalid short amount");
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
                
        }

        /// <summary>
        /// Sets the abbraviated and full amount
        /// </summary>
        /// <param name="AbbreviatedAmountValue"></param>
        public Amount(string AbbreviatedAmountValue)
        {
            string ErrorCode = string.Empty;
            string amount = string.Empty;
            string symbol = string.Empty;
            try
            {
                // Always asks IsValid to append a symbol, so any unsuffixed number under 10000
                // gets M or K and is scaled by that unit. Only larger unsuffixed numbers reach the
                // lookup below with an empty symbol.
                if (IsValid(ref AbbreviatedAmountValue, true, out ErrorCode) == true)
                {
                    SeperateAmountAndUOMSymbol(AbbreviatedAmountValue, ref amount, ref symbol);
                    this.abbreviatedAmount = AbbreviatedAmountValue;
                    this.uomSymbol = symbol;
                    Decimal absValue = Validator.ParseDecimal(amount);
                    // Unlike the two-argument constructor, the lookup is made even for an empty
                    // symbol. The number is used unscaled only if the lookup returns null.
                    UOM uom = UnitOfMeasurements.GetUOMFromSymbol(symbol);
                    if (uom == null)
                    {
                        abbreviatedAmount = CalculateAbbreviatedAmount(absValue);
                        this.absoluteAmount = absValue;
                    }
                    else
                    {
                        this.absoluteAmount = Decimal.Multiply(absValue, (Decimal)uom.ConversionFactor);
                    }
                }
                else
                {
                    throw new Exception(@"Invalid short amount");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Sets the abbraviated and full amount for the given UOM.
        /// </summary>
        /// <param name="Amount"></param>
        /// <param name="UOMSymbol"></param>
        public Amount(string Amount, AmountUOMSymbols UOMSymbol)
        {
            Decimal absValue = 0;
            try
            {
                absValue = Validator.ParseDecimal(Amount);
                // Zero passes this check, whereas IsValid needs a value above zero. Text that does
                // not parse fails inside Validator.ParseDecimal, and that exception is rethrown.
                if (absValue < 0)
                {
                    throw new Exception(@"Invalid short amount");
                }
                this.uomSymbol = UOMSymbol.ToString();
                // The stored text is the caller's text as given plus the symbol name, without the
                // upper-casing and trimming that IsValid applies.
                this.abbreviatedAmount = Amount + this.uomSymbol;
                UOM uom = UnitOfMeasurements.GetUOMFromSymbol(this.uomSymbol);
                // Scales by the chosen unit; for example, 3 with K becomes 3 times the K factor.
                this.absoluteAmount = Decimal.Multiply(absValue, (Decimal)uom.ConversionFactor);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Returns the Default UOM Symbol
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultUOMSymbol()
        {
            // Returns the enum member name of the default unit, which is M.
            return defaultUomSymbol.ToString();
        }

        /// <summary>
        /// Checks if the amount is valid and without UOM.
        /// </summary>
        /// <param name="AmountValue"></param>
        /// <param name="ErrorCode"></param>
        /// <returns></returns>
        public static bool IsValidInteger(string AmountValue, out string ErrorCode)
        {
            string amount = "";
            string symbol = "";
            ErrorCode = string.Empty;
            // Passing false makes InternalValidate parse the text as an int. The normalized text
            // goes only to the local copy, so the caller receives just the result and the error
            // code.
            return InternalValidate(ref AmountValue, out ErrorCode, false, ref amount, ref symbol,
                NumberStyles.Any);
        }

        /// <summary>
        /// Checks if the amount is valid. If appendUOM is true, appends UOM.
        /// </summary>
        /// <param name="AmountValue"></param>
        /// <param name="AppendUOM"></param>
        /// <param name="ErrorCode"></param>
        /// <returns></returns>
        public static bool IsValidInteger(ref string AmountValue, bool AppendUOM, out string ErrorCode)
        {
            // Validation runs on a copy, so the caller's string changes only when validation
            // succeeds.
            string value = AmountValue;
            string amount = "";
            string symbol = "";
            ErrorCode = string.Empty;
            if (InternalValidate(ref value, out ErrorCode, false, ref amount, ref symbol,
                NumberStyles.Any) == false)
            {
                return false;
            }
            // Copies the normalized text back; for example, "10k" becomes "10K".
            if (AmountValue != value)
            {
                AmountValue = value;
            }
            // symbol is empty when the text had no B, M or K suffix. AppendUOMSymbol then adds M
            // below 100, K below 10000, and nothing from 10000 up.
            if (AppendUOM && symbol == "")
            {
                AppendUOMSymbol(ref AmountValue);
            }
            return true;
        }

        /// <summary>
        /// Checks if the amount is valid and without UOM.
        /// </summary>
        /// <param name="AmountValue"></param>
        /// <param name="ErrorCode"></param>
        /// <returns></returns>
        public static bool IsValidInteger64(ref string AmountValue,  bool AppendUOM, out string ErrorCode)
        {
            string value = AmountValue;
            string amount = "";
            string symbol = "";
            ErrorCode = string.Empty;
            // Parses as a 64-bit integer, so whole numbers beyond int's range can pass.
            if (InternalValidateInt64(ref value, out ErrorCode, false, ref amount, ref symbol,
                NumberStyles.Any) == false)
            {
                return false;
            }

            // The normalized text in value is not copied back, so any suffix is appended to the
            // caller's original string.
            if (AppendUOM && symbol == "")
            {
                AppendUOMSymbol(ref AmountValue);
            }
            
            return true;
        }

        /// <summary>
        /// Checks if the amount is valid and without UOM.
        /// </summary>
        /// <param name="AmountValue"></param>
        /// <param name="ErrorCode"></param>
        /// <returns></returns>
        public static bool IsValid(string AmountValue, out string ErrorCode)
        {
            string amount = "";
            string symbol = "";
            ErrorCode = string.Empty;
            // Parses as decimal, so fractions above zero pass. The normalized text is discarded.
            return InternalValidate(ref AmountValue, out ErrorCode, true, ref amount, ref symbol,
                NumberStyles.Any);
        }

        /// <summary>
        /// Checks if the amount is valid. If appendUOM is true, appends UOM.
        /// </summary>
        /// <param name="AmountValue"></param>
        /// <param name="AppendUOM"></param>
        /// <param name="ErrorCode"></param>
        /// <returns></returns>
        public static bool IsValid(ref string AmountValue, bool AppendUOM, out string ErrorCode)
        {
            string value = AmountValue;
            string amount = "";
            string symbol = "";
            ErrorCode = string.Empty;
            if (InternalValidate(ref value, out ErrorCode, true, ref amount, ref symbol,
                NumberStyles.Any) == false)
            {
                return false;
            }
            // Copies the normalized text back before any suffix is added, so the suffix follows
            // the cleaned number.
            if (value != AmountValue)
            {
                AmountValue = value;
            }
            if (AppendUOM && symbol == "")
            {
                AppendUOMSymbol(ref AmountValue);
            }
            return true;
        }


        /// <summary>
        /// Checks if the amount is valid. If appendUOM is true, appends  UOMSymbol corresponding to amount e.g if the amount is 45.2, would append "M"
        /// </summary>
        /// <param name="AmountValue"></param>
        /// <param name="AppendUOM"></param>
        /// <param name="ErrorCode"></param>
        /// <returns></returns>
        public static bool IsValid(ref string AmountValue, bool AppendUOM, string SupportedUOMSymbol, out string ErrorCode)
        {
            string value = AmountValue;
            string amount = "";
            string symbol = "";
            ErrorCode = string.Empty;
            if (InternalValidate(ref value, out ErrorCode, true, ref amount, ref symbol,
                NumberStyles.Any) == false)
            {
                return false;
            }
            if (AmountValue != value)
            {
                AmountValue = value;
            }
            // Chooses a symbol rather than appending one: M under 100, K under 10000, and an empty
            // string from 10000 up. For example, "45" gets M and "500" gets K.
            if (AppendUOM && symbol == "")
            {                
                symbol=GetUOMSymbolToAppend(AmountValue);
            }

            // The check applies to a symbol typed by the user or chosen above, and upper-casing
            // makes the comparison case-insensitive. An empty symbol or an empty
            // SupportedUOMSymbol skips the check, so "20000" passes whatever unit is supported.
            if (!String.IsNullOrEmpty(symbol) && !String.IsNullOrEmpty(SupportedUOMSymbol) &&
                    Converter.ConvertToUpper(symbol) != Converter.ConvertToUpper(SupportedUOMSymbol))
            {
                ErrorCode = "ID_INVALID_AMOUNT_ERR";
                return false;
            }

            // Rebuilds the text from the split number and symbol, which are already upper-cased
            // and trimmed; for example, "45" with AppendUOM becomes "45M".
            AmountValue = amount + symbol;

            return true;
        }

        /// <summary>
        /// Validates Amount. If IsNumber is true, the amount is parsed as a decimal, otherwise as an integer; it must be greater than 0.
        /// </summary>
        /// <param name="AmountValue"></param>
        /// <param name="ErrorCode"></param>
        /// <param name="IsNumber"></param>
        /// <param name="Amount"></param>
        /// <param name="UOMSymbol"></param>
        /// <param name="numStyle"></param>
        /// <returns></returns>
        private static bool InternalValidate(ref string AmountValue, out string ErrorCode,
            bool IsNumber, ref string Amount, ref string UOMSymbol, NumberStyles numStyle)
        {
            ErrorCode = string.Empty;            
            // Fills Amount and UOMSymbol. If the text fails the split's alphanumeric check,
            // UOMSymbol is empty and Amount keeps whatever the caller passed in.
            SeperateAmountAndUOMSymbol(AmountValue, ref Amount, ref UOMSymbol);
            try
            {
                if (IsNumber)
                {
                    // Any exception from parsing lands in the catch below and yields the generic
                    // error code.
                    Decimal result = Validator.ParseDecimal(Amount);
                    if (result > 0)
                    {
                        // Normalizes the caller's text; for example, "1.5m" becomes "1.5M", and
                        // with "." as the decimal separator "12.k" becomes "12K".
                        if ((Amount + UOMSymbol) != AmountValue)
                        {
                            AmountValue = Amount + UOMSymbol;
                        }
                        return true;
                    }
                    else
                    {
                        // Zero or negative values get a separator-specific code when the original
                        // text contains the current group separator, and the generic code
                        // otherwise.
                        ErrorCode = ContainsGroupSeperator(AmountValue) ? "ID_PRICE_TAKING_SEPERATOR_VALIDATION" :
                            "ID_PRICE_TAKING_VALIDATION";
                        return false;
                    }
                }
                else
                {
                    // Integer path, taken when the IsValidInteger overloads pass false.
                    int result = Validator.ParseInt(Amount);
                    if (result > 0)
                    {
                        if ((Amount + UOMSymbol) != AmountValue)
                        {
                            AmountValue = Amount + UOMSymbol;
                        }
                        return true;
                    }
                    else
                    {
                        ErrorCode = ContainsGroupSeperator(AmountValue) ? "ID_PRICE_TAKING_SEPERATOR_VALIDATION" :
                            "ID_PRICE_TAKING_VALIDATION";
                        return false;
                    }
                }
            }
            catch
            {
                // Parse failures are reported through the error code rather than thrown.
                ErrorCode = "ID_PRICE_TAKING_VALIDATION";
                return false;
            }
        }

        /// <summary>
        /// Validates Amount. If IsNumber is true, the amount is parsed as a double, otherwise as a 64-bit integer; it must be greater than 0.
        /// </summary>
        /// <param name="AmountValue"></param>
        /// <param name="ErrorCode"></param>
        /// <param name="IsNumber"></param>
        /// <param name="Amount"></param>
        /// <param name="UOMSymbol"></param>
        /// <param name="numStyle"></param>
        /// <returns></returns>
        private static bool InternalValidateInt64(ref string AmountValue, out string ErrorCode,
            bool IsNumber, ref string Amount, ref string UOMSymbol, NumberStyles numStyle)
        {
            ErrorCode = string.Empty;
            // Same split and checks as InternalValidate, but the caller's text is never rewritten
            // here.
            SeperateAmountAndUOMSymbol(AmountValue, ref Amount, ref UOMSymbol);
            try
            {
                if (IsNumber)
                {
                    // IsValidInteger64 passes false, so it uses the Int64 branch below.
                    double result = Validator.ParseDouble(Amount);
                    if (result > 0)
                    {
                        return true;
                    }
                    else
                    {
                        ErrorCode = ContainsGroupSeperator(AmountValue) ? "ID_PRICE_TAKING_SEPERATOR_VALIDATION" :
                            "ID_PRICE_TAKING_VALIDATION";
                        return false;
                    }
                }
                else
                {
                    long result = Validator.ParseInt64(Amount);
                    if (result > 0)
                    {
                        return true;
                    }
                    else
                    {
                        ErrorCode = ContainsGroupSeperator(AmountValue) ? "ID_PRICE_TAKING_SEPERATOR_VALIDATION" :
                            "ID_PRICE_TAKING_VALIDATION";
                        return false;
                    }
                }
            }
            catch
            {
                ErrorCode = "ID_PRICE_TAKING_VALIDATION";
                return false;
            }
        }

        /// <summary>
        /// Returns the appropriate UOMSymbol corresponding to AmountValue e.g if AmountValue is 45, returns "M".
        /// </summary>
        /// <param name="AmountValue"></param>
        private static string GetUOMSymbolToAppend(string AmountValue)
        {
            string amountSymbol = string.Empty;
            // Thresholds apply to the raw number: 99.9 gives M, 100 gives K, and 10000 or more
            // gives an empty string. Negative numbers also give M.
            double result = Validator.ParseDouble(AmountValue);
            if (result < 100)
            {
                amountSymbol=defaultUomSymbol.ToString();
            }
            else if (result < 10000)
            {
                amountSymbol = thousandUomSymbol.ToString();
            }
            return amountSymbol;
        }

        /// <summary>
        /// Appends Appropriate UOMSymbol corresponding to AmountValue e.g if AmountValue is 45, would append "M".
        /// </summary>
        /// <param name="AmountValue"></param>
        private static void AppendUOMSymbol(ref string AmountValue)
        {
            // Same thresholds as GetUOMSymbolToAppend, but the suffix is written onto the text
            // itself. From 10000 up, the text is left unchanged.
            double result = Validator.ParseDouble(AmountValue);
            if (result < 100)
            {
                AmountValue = AmountValue + defaultUomSymbol.ToString();
            }
            else if (result < 10000)
            {
                AmountValue = AmountValue + thousandUomSymbol.ToString();
            }
        }

        /// <summary>
        /// Splits the Amount string into the numeric amount and the trailing UOMSymbol (B, M or K), if any.
        /// UOMSymbol is empty when no symbol is found.
        /// </summary>
        /// <param name="AmountValue"></param>
        /// <param name="Amount"></param>
        /// <param name="UOMSymbol"></param>

        private static void SeperateAmountAndUOMSymbol(string AmountValue, ref string Amount, ref string UOMSymbol)
        {
            // Cleared first so a stale symbol never survives. Amount is assigned only inside the
            // alphanumeric branch.
            UOMSymbol = string.Empty;
            // Upper-casing treats "2.5m" and "2.5M" alike, and also makes the returned Amount
            // upper case.
            AmountValue = Converter.ConvertToUpper(AmountValue);
            if (Validator.IsAlphaNumeric(AmountValue, true))
            {
                // Suffixes are checked in the order B, M, K, and the first match wins.
                if (StringUtils.EndsWith(AmountValue, AmountUOMSymbols.B.ToString(), true))
                {
                    UOMSymbol = AmountUOMSymbols.B.ToString();
                }
                else if (StringUtils.EndsWith(AmountValue, AmountUOMSymbols.M.ToString(), true))
                {
                    UOMSymbol = AmountUOMSymbols.M.ToString();
                }
                else if (StringUtils.EndsWith(AmountValue, AmountUOMSymbols.K.ToString(), true))
                {
                    UOMSymbol = AmountUOMSymbols.K.ToString();
                }
                if (UOMSymbol != string.Empty)
                {
                    Amount = AmountValue;
                    // Validator.RemoveUOM strips the found symbol, leaving the number text.
                    Amount = Validator.RemoveUOM(Amount, UOMSymbol);
                }
                else
                {

                    Amount = AmountValue;
                }
                // Trims trailing decimal separators of the current number format, so "12." becomes
                // "12". Without a formatter instance, no trimming is done.
                if (FormatterBase.Instance != null)
                    Amount = Amount.TrimEnd(FormatterBase.Instance.NumberFormatInfoObj.NumberDecimalSeparator.ToCharArray());
            }
        }

        private static bool ContainsGroupSeperator(string AmountValue)
        {
            // The group separator comes from the formatter's number format, so the answer depends
            // on the active format settings.
            System.Globalization.NumberFormatInfo numberFormat = Formatter.GetNumberFormatInfoObj();
            if (!string.IsNullOrEmpty(AmountValue) && AmountValue.Contains(numberFormat.NumberGroupSeparator))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts only the exact upper-case names B, M and K, so "m" is rejected. A null argument
        /// throws inside the try, is logged, and yields false.
        /// </summary>
        public static bool IsValidAmountSymbol(string AmountSymbol)
        {
            bool validity = false;
            try
            {
                if (AmountSymbol.Equals(AmountUOMSymbols.B.ToString())
                    || AmountSymbol.Equals(AmountUOMSymbols.M.ToString())
                    || AmountSymbol.Equals(AmountUOMSymbols.K.ToString()))
                {
                    validity = true;
                }
                else
                {
                    validity = false;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at Amount.IsValidAmountSymbol: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return validity;
        }
      
        /// <summary>
        /// Gets the Amount for the given UOM Symbol
        /// </summary>
        /// <param name="UOMSymbol"></param>
        /// <param name="AppendUomToResult"></param>
        /// <returns></returns>
        public string GetAmount(AmountUOMSymbols UOMSymbol, bool AppendUomToResult)
        {
            // Formats the truncated value from GetDecimalAmount, optionally followed by the unit's
            // enum name. An unknown unit or any failure gives 0.
            string amount = "";
            double value = GetAmount(UOMSymbol);
            if (AppendUomToResult)
            {
                amount = Converter.ConvertToString(value) + UOMSymbol.ToString();
            }
            else
            {
                amount = Converter.ConvertToString(value);
            }
            return amount;
        }

        /// <summary>
        /// Returns the converted decimal amount to the given UOM
        /// </summary>
        /// <param name="UOMSymbol"></param>
        /// <returns></returns>
        public decimal GetDecimalAmount(AmountUOMSymbols UOMSymbol)
        {
            try
            {
                // A null unit falls through to return 0 without logging.
                UOM uomObj = UnitOfMeasurements.GetUOM(UOMSymbol);
                if (uomObj != null)
                {
                    // A zero factor throws DivideByZeroException, which is logged and gives 0.
                    Decimal value = this.absoluteAmount / (Decimal)uomObj.ConversionFactor;

                    Decimal resultValue = value;

                    // Below 1000, six decimals are kept; otherwise four are kept.
                    if (this.absoluteAmount < 1000)
                    {
                        Decimal indexPower = (decimal)Math.Pow(10, SMALL_AMOUNT_ROUNDING_PRECISION);
                        // Multiplying, flooring and dividing truncates rather than rounds.
                        // Example: absolute 1234567 with a factor of 1000000 gives 1.234567; times
                        // 10000 that is 12345.67, floored to 12345, so the result is 1.2345. Floor
                        // moves negative values down, so -1.23456 at four places gives -1.2346.
                        Decimal temporaryValue = Decimal.Floor(Decimal.Multiply(value, indexPower));
                        Decimal newValue = temporaryValue;
                        resultValue = Decimal.Divide(newValue, indexPower);
                    }
                    else
                    {
                        Decimal indexPower = System.Convert.ToDecimal(Math.Pow(10, LARGE_AMOUNT_ROUNDING_PRECISION));
                        Decimal temporaryValue = Decimal.Floor(Decimal.Multiply(value, indexPower));
                        Decimal newValue = temporaryValue;
                        resultValue = Decimal.Divide(newValue, indexPower);
                    }

                    return resultValue;
                }
            }
            catch (Exception Exc)
            {
                MessageLogger.Instance.LogMessage("Exception at Amount.GetAmount. " + Exc.Message + "\t" + Exc.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// Returns the amount converted to the given UOM as a numeric value.
        /// </summary>
        /// <param name="UOMSymbol"></param>
        /// <returns></returns>
        public double GetAmount(AmountUOMSymbols UOMSymbol)
        {
            // Goes through the decimal path, so truncation happens before the conversion to
            // double.
            return Decimal.ToDouble(GetDecimalAmount(UOMSymbol));
        }

        /// <summary>
        /// Returns the converted decimal amount to the given UOM
        /// </summary>
        /// <param name="UOMSymbol"></param>
        /// <returns></returns>
        public decimal GetDecimalAmountWithAdditionalPrecision(AmountUOMSymbols UOMSymbol)
        {
            try
            {
                UOM uomObj = UnitOfMeasurements.GetUOM(UOMSymbol);
                if (uomObj != null)
                {
                    Decimal value = this.absoluteAmount / (Decimal)uomObj.ConversionFactor;

                    Decimal resultValue = value;

                    // Both branches keep six decimals, so the truncation is the same for any size.
                    // For example, 1234567 with a factor of 1000000 gives 1.234567.
                    if (this.absoluteAmount < 1000)
                    {
                        Decimal indexPower = Convert.ToDecimal(Math.Pow(10, SMALL_AMOUNT_ROUNDING_PRECISION));
                        Decimal temporaryValue = Decimal.Floor(Decimal.Multiply(value, indexPower));
                        Decimal newValue = temporaryValue;
                        resultValue = Decimal.Divide(newValue, indexPower);
                    }
                    else
                    {
                        Decimal indexPower = System.Convert.ToDecimal(Math.Pow(10, SMALL_AMOUNT_ROUNDING_PRECISION));
                        Decimal temporaryValue = Decimal.Floor(Decimal.Multiply(value, indexPower));
                        Decimal newValue = temporaryValue;
                        resultValue = Decimal.Divide(newValue, indexPower);
                    }

                    return resultValue;
                }
            }
            catch (Exception Exc)
            {
                MessageLogger.Instance.LogMessage("Exception at Amount.GetAmountWithAdditionalPrecision. " + Exc.Message + "\t" + Exc.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// Returns the amount converted to the given UOM as a numeric value, with additional precision.
        /// </summary>
        /// <param name="UOMSymbol"></param>
        /// <returns></returns>
        public double GetAmountWithAdditionalPrecision(AmountUOMSymbols UOMSymbol)
        {
            return Decimal.ToDouble(GetDecimalAmountWithAdditionalPrecision(UOMSymbol));
        }


        /// <summary>
        /// Returns the Amount corresponding to the UOM. e.g. 1.2 M.
        /// </summary>
        /// <returns></returns>
        public string AbbreviatedDisplayAmount()
        {
            // Returns the stored text after Formatter.ReplaceDecimalIndicator; nothing is
            // recomputed from the absolute value.
            return Formatter.ReplaceDecimalIndicator(this.abbreviatedAmount);
        }

        /// <summary>
        /// Calculates the abbreviated amount for the absolute amount e.g. if amount is 600, then the abbreviated amount is 0.6K.
        /// </summary>
        /// <param name="AbsoluteAmountValue"></param>
        private string CalculateAbbreviatedAmount(decimal AbsoluteAmountValue)
        {
            // Besides returning the text, this sets uomSymbol to the chosen unit for every
            // non-zero value.
            try
            {
                // Zero returns "0" with no symbol and leaves uomSymbol as it was.
                if (AbsoluteAmountValue == 0)
                {
                    return "0";
                }
                UOM localUOMObj = UOMBillion;
                // Units are tried largest first, so the first factor the value reaches wins.
                if (localUOMObj != null && AbsoluteAmountValue >= (decimal)localUOMObj.ConversionFactor)
                {
                    this.uomSymbol = localUOMObj.Symbol;
                    return (Converter.ConvertToString((AbsoluteAmountValue / (decimal)localUOMObj.ConversionFactor)) + uomSymbol);
                }

                localUOMObj = UOMMillion;
                if (localUOMObj != null && AbsoluteAmountValue >= (decimal)localUOMObj.ConversionFactor)
                {
                    this.uomSymbol = localUOMObj.Symbol;
                    return (Converter.ConvertToString((AbsoluteAmountValue / (decimal)localUOMObj.ConversionFactor)) + uomSymbol);
                }
                localUOMObj = UOMThousand;
                // Everything below the M factor is expressed in K, including values under the K
                // factor and negatives. With a K factor of 1000, 600 becomes 0.6K and -5000
                // becomes -5K.
                if (localUOMObj != null)
                {
                    this.uomSymbol = localUOMObj.Symbol;
                    return (Converter.ConvertToString((AbsoluteAmountValue / (decimal)localUOMObj.ConversionFactor)) + uomSymbol);
                }
                // Reached only if all three static units are null.
                return "0";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets/sets the absolute amount value
        /// </summary>
        public decimal AbsoluteDecimalAmount
        {
            get
            {
                try
                {
                    // Every read truncates the stored value to six decimals and writes it back, so
                    // reading changes the field; for example, 1.23456789 becomes 1.234567.
                    Decimal indexPower = Convert.ToDecimal(Math.Pow(10, SMALL_AMOUNT_ROUNDING_PRECISION));
                    Decimal temporaryValue = Decimal.Floor(Decimal.Multiply(this.absoluteAmount, indexPower));
                    Decimal newValue = temporaryValue;
                    this.absoluteAmount = Decimal.Divide(newValue, indexPower);
                }
                catch
                {
                }
                // If the multiply by 1000000 overflowed decimal (magnitudes above about 7.9e22),
                // the exception was swallowed and the value is returned untruncated.
                return this.absoluteAmount;
            }
            set
            {
                // Does not recompute abbreviatedAmount or uomSymbol, so the text and the value may
                // no longer match.
                this.absoluteAmount = value;
            }
        }

        /// <summary>
        /// Absolute amount value
        /// </summary>
        public double AbsoluteAmount
        {
            get
            {
                // Reads through AbsoluteDecimalAmount, so this read also truncates the stored
                // field.
                return Decimal.ToDouble(AbsoluteDecimalAmount);
            }
            set
            {
                // The cast throws OverflowException for NaN, infinity or out-of-range values, and
                // the text form is not updated.
                this.absoluteAmount = (Decimal)value;
            }
        }

        /// <summary>
        /// Gets/sets abbreviated Amount
        /// </summary>
        public string AbbreviatedAmount
        {
            get
            {
                return this.abbreviatedAmount;
            }
            set
            {
                // Sets the text only; the absolute amount is not reparsed.
                this.abbreviatedAmount = value;
            }
        }
    }
}
