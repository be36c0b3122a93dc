using System;

namespace BrameVan.Common.Utils
{
    /// <summary>
    /// This helper class is for miscellaneous methods which are used throughout FXI applications.
    /// These cannot be categorized in other helper modules
    /// </summary>
    public class GeneralUtils
    {
        /// <summary>
        /// Get current time in milliSeconds
        /// </summary>
        /// <returns></returns>
        public static double GetCurrentTimeInMs()
        {
            // The result counts milliseconds from year 1 in local time. It is only useful for
            // differences between two calls.
            TimeSpan ts = TimeSpan.FromTicks(DateTime.Now.Ticks);
            return ts.TotalMilliseconds;
        }

        /// <summary>
        /// Returns trimmed text
        /// Example: 99.521M to 99.52M
        /// </summary>
        /// <param name="AbbrivatedAmount"></param>
        /// <returns></returns>
        public static string GetTrimedDisplayAmount(string AbbrivatedAmount)
        {
            if(string.IsNullOrEmpty(AbbrivatedAmount) == true)
            {
                return string.Empty;
            }
            // Strings of five characters or fewer are never trimmed.
            if (AbbrivatedAmount.Length <= 5)
            {
                return AbbrivatedAmount;
            }
            string symbol = string.Empty;
            string returnString = AbbrivatedAmount;
            int index = AbbrivatedAmount.IndexOf(".");
            // Needs more than two digits after the point. "99.521M" has its point at index 2, and
            // 2 + 3 < 7, so the string is cut to "99.52" and the "M" is put back.
            if (index != -1 && index + 3 < AbbrivatedAmount.Length)
            {
                if (AbbrivatedAmount.EndsWith(Portable.Finance.Amount.UOMBillion.Symbol)
                    || AbbrivatedAmount.EndsWith(Portable.Finance.Amount.UOMMillion.Symbol)
                    || AbbrivatedAmount.EndsWith(Portable.Finance.Amount.UOMThousand.Symbol))
                {
                    // This takes the last single character as the unit, so it relies on each unit
                    // symbol being one character.
                    symbol = returnString.Substring(returnString.Length - 1);
                    returnString = returnString.Substring(0, returnString.Length - 1);
                    returnString = returnString.Substring(0, (AbbrivatedAmount.IndexOf(".") + 3)) + symbol;
                }
            }
            return returnString;
        }
    }
}
