using System;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Provides methods for String based operations
    /// </summary>
    public class StringUtils
    {
        /// <summary>
        /// Calls the String.EndsWith(string value, StringComparison comparisonType) method
        /// </summary>
        /// <param name="InputValue">Value for which the search should be performed</param>
        /// <param name="SearchString">String for search</param>
        /// <param name="IgnoreCase">Whether the case should be ignored</param>
        /// <returns>True if the string is found</returns>
        public static bool EndsWith(string InputValue, string SearchString, bool IgnoreCase)
        {
            // Stays false when the comparison throws, so a null input or search string reads as
            // "not found" rather than an error.
            bool lvRetVal = false;

            try
            {
                // Uses the current culture, so results can differ between machines with different
                // culture settings; pass IgnoreCase to fold case as that culture does.
                StringComparison lvCompareType = (IgnoreCase == true) ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
                // A null InputValue or SearchString throws here and is caught below; the caller
                // only sees false.
                lvRetVal = InputValue.EndsWith(SearchString, lvCompareType);
            }
            catch (Exception lvEx)
            {
                // Logs the failure instead of rethrowing, so callers cannot tell an exception
                // apart from a plain mismatch.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at StringUtils.EndsWith(string,string,bool):", lvEx);
                // Logs the raw inputs next to the exception so the failing pair can be traced.
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFO, "InputValue: " + InputValue + " | SearchString: " + SearchString + " | IgnoreCase" + IgnoreCase.ToString());
            }

            return lvRetVal;
        }

        /// <summary>
        /// Calls the String.StartsWith(string value, StringComparison comparisonType) method
        /// </summary>
        /// <param name="InputValue">Value for which the search should be performed</param>
        /// <param name="SearchString">String for search</param>
        /// <param name="IgnoreCase">Whether the case should be ignored</param>
        /// <returns>True if the string is found</returns>
        public static bool StartsWith(string InputValue, string SearchString, bool IgnoreCase)
        {
            // Stays false when the comparison throws, so null input reads as "does not start
            // with".
            bool lvRetVal = false;

            try
            {
                // Current-culture comparison, as in EndsWith, so results depend on the thread
                // culture.
                StringComparison lvCompareType = (IgnoreCase == true) ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
                lvRetVal = InputValue.StartsWith(SearchString, lvCompareType);
            }
            catch (Exception lvEx)
            {
                // Swallows the exception after logging; the method returns false.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at StringUtils.StartsWith(string,string,bool):", lvEx);
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFO, "InputValue: " + InputValue + " | SearchString: " + SearchString + " | IgnoreCase" + IgnoreCase.ToString());
            }

            return lvRetVal;
        }
    }
}
