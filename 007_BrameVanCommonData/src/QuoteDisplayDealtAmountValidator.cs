/*
 * Converts amounts into the numbers shown as dealt or display sizes, cutting off extra decimals
 * instead of rounding them. Small amounts keep six decimals in the M unit or three in the K unit.
 * Larger amounts go through GetMillionDisplayAmount, which keeps one decimal or none depending on
 * the session's UseFullAvailableAmountForDisplay setting.
 */
using System;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;

namespace BrameVan.Common.Data
{
    public class QuoteDisplayDealtAmountValidator
    {
        #region Contants

        const double MIN_DISPLAY_DEALT_AMOUNT = 0.0;
        const int PRECISION_TOBE_APPLIED = 6;
        const int MILLION_PRECISION_TOBE_APPLIED = 1;
        const AmountUOMSymbols DISPLAY_SIZE_UOM = AmountUOMSymbols.M;
        const double MAX_AMOUNT_TO_USE_PRECISION = 1000000.0;
        const decimal MAX_DISPLAY_AMOUNT_TO_USE_PRECISION = 1.0m;

        const int THOUSAND_PRECISION_TOBE_APPLIED = 3;
        const AmountUOMSymbols THOUSAND_DISPLAY_SIZE_UOM = AmountUOMSymbols.K;

        const double THOUSAND_MAX_AMOUNT_TO_USE_PRECISION = 1000.0;

        #endregion 

        #region Public methods

        /// <summary>
        /// Returns 0 for a null amount or a negative AbsoluteAmount. Example: if GetAmount(M) gives
        /// 0.1234567 for a nonzero amount under 1,000,000, that becomes 123456.7, truncates to
        /// 123456 and returns 0.123456.
        /// </summary>
        public static decimal GetValidatedDealtAmount(Amount AmtObj)
        {
            decimal DealtAmountToReturn = new decimal(0.0);

            if (AmtObj == null)
                return DealtAmountToReturn;

            if (AmtObj.AbsoluteAmount < 0)
                return DealtAmountToReturn;

            DealtAmountToReturn = (decimal)AmtObj.GetAmount(DISPLAY_SIZE_UOM);

            // The test uses the raw AbsoluteAmount while the cutting applies to the converted
            // value; a zero amount takes the else path.
            if (AmtObj.AbsoluteAmount > 0 && AmtObj.AbsoluteAmount < MAX_AMOUNT_TO_USE_PRECISION)
            {
                //Decimal Precision is defined as the 10 raised to PRECISION_TOBE_APPLIED
                decimal decimalPrecision = (decimal)(Math.Pow(10.0, PRECISION_TOBE_APPLIED));
                decimal finalValue = DealtAmountToReturn * decimalPrecision;
                // decimal.ToInt64 drops the fraction toward zero and throws OverflowException when
                // the value is outside the long range.
                long tempResult = decimal.ToInt64(finalValue);
                decimal longVariable = (decimal)(tempResult);
                DealtAmountToReturn = longVariable / decimalPrecision;
            }
            else
            {
                DealtAmountToReturn = GetMillionDisplayAmount(DealtAmountToReturn);
            }

            return DealtAmountToReturn;
        }

        /// <summary>
        /// Follows the same steps as GetValidatedDealtAmount with the K unit, a 1000 threshold and
        /// three decimals: 0.12345 becomes 123.45, then 123, then 0.123. Amounts of 1000 or more
        /// still use the one-decimal or whole-number rule.
        /// </summary>
        public static decimal GetValidatedDealtAmountInThousand(Amount AmtObj)
        {
            decimal DealtAmountToReturn = new decimal(0.0);

            if (AmtObj == null)
                return DealtAmountToReturn;

            if (AmtObj.AbsoluteAmount < 0)
                return DealtAmountToReturn;

            DealtAmountToReturn = (decimal)AmtObj.GetAmount(AmountUOMSymbols.K);

            if (AmtObj.AbsoluteAmount > 0 && AmtObj.AbsoluteAmount < THOUSAND_MAX_AMOUNT_TO_USE_PRECISION)
            {
                decimal tempValue = DealtAmountToReturn;
                decimal decimalPrecision = (decimal)(Math.Pow(10.0, THOUSAND_PRECISION_TOBE_APPLIED));
                decimal finalValue = tempValue * decimalPrecision;
                long tempResult = decimal.ToInt64(finalValue);
                decimal longVariable = (decimal)(tempResult);
                DealtAmountToReturn = longVariable / decimalPrecision;
            }
            else
            {
                DealtAmountToReturn = GetMillionDisplayAmount(DealtAmountToReturn);
            }

            return DealtAmountToReturn;
        }

        /// <summary>
        /// Works on a value already in display units. Nonzero values below 1.0, negatives included,
        /// keep six decimals, and zero or values of 1.0 and above go to the million rule.
        /// </summary>
        public static decimal GetValidatedDisplayAmount(decimal DisplayAmount)
        {
            decimal DisplayAmountToReturn = DisplayAmount;

            if (DisplayAmountToReturn != new decimal(0.00) && DisplayAmountToReturn < MAX_DISPLAY_AMOUNT_TO_USE_PRECISION)
            {
                //Decimal Precision for 0.25M is defined as the 10 raised to PRECISION_TOBE_APPLIED
                decimal decimalPrecision = (decimal)(Math.Pow(10.0, PRECISION_TOBE_APPLIED));
                decimal finalValue = DisplayAmountToReturn * decimalPrecision;
                long tempResult = decimal.ToInt64(finalValue);
                decimal longVariable = (decimal)(tempResult);
                DisplayAmountToReturn = longVariable / decimalPrecision;
            }
            else
            {
                DisplayAmountToReturn = GetMillionDisplayAmount(DisplayAmountToReturn);
            }

            return DisplayAmountToReturn;
        }
        #endregion

        #region private methods

        private static decimal GetMillionDisplayAmount(decimal DisplayAmount)
        {
            decimal DisplayAmountToReturn = DisplayAmount;
            // With the setting on, one decimal is kept: 2.37 becomes 23.7, then 23, then 2.3. With
            // it off, or for zero, the value is cut to a whole number, so 2.37 becomes 2, and a
            // value outside the int range throws OverflowException.
            if (DisplayAmountToReturn != new decimal(0.00) && SessionControlParameters.UseFullAvailableAmountForDisplay)
            {
                //Decimal Precision is defined as the 10 raised to PRECISION_TOBE_APPLIED
                decimal decimalPrecision = (decimal)(Math.Pow(10.0, MILLION_PRECISION_TOBE_APPLIED));
                decimal finalValue = DisplayAmountToReturn * decimalPrecision;
                long tempResult = decimal.ToInt64(finalValue);
                decimal longVariable = (decimal)(tempResult);
                DisplayAmountToReturn = longVariable / decimalPrecision;
            }
            else
            {
                DisplayAmountToReturn = (decimal)(int)DisplayAmountToReturn;
            }

            return DisplayAmountToReturn;
        }

        #endregion
    }
}
