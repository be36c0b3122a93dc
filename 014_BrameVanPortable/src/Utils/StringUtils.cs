/*
 * Wraps string.EndsWith and string.StartsWith with a current-culture comparison, optionally
 * case-insensitive, and turns any exception into two logged messages and a false result.
 */
using System;

namespace BrameVan.Portable.Utils
{
	public class StringUtils
	{
        public static bool EndsWith(string InputValue, string SearchString, bool IgnoreCase)
        {
            bool blnResult = false;
            // A null InputValue or SearchString throws inside the try, so the call logs both
            // values and returns false.
            try
            {
                // Culture-sensitive comparison, so the result follows the calling thread's current
                // culture.
                System.StringComparison StrComp = IgnoreCase ? System.StringComparison.CurrentCultureIgnoreCase : System.StringComparison.CurrentCulture;

                blnResult = InputValue.EndsWith(SearchString, StrComp);
            }
            catch (Exception Exp)
            {
                Utils.MessageLogger.Instance.LogMessage("Exception at StringUtils.EndsWith(string,string,bool): " + Exp.Message + "\r\n" + Exp.StackTrace);
                Utils.MessageLogger.Instance.LogMessage("InputValue: " + InputValue + " | SearchString: " + SearchString + " | IgnoreCase" + IgnoreCase.ToString());
            }

            return blnResult;
        }

        public static bool StartsWith(string InputValue, string SearchString, bool IgnoreCase)
        {
            bool blnResult = false;
            try
            {
                System.StringComparison StrComp = IgnoreCase ? System.StringComparison.CurrentCultureIgnoreCase : System.StringComparison.CurrentCulture;

                blnResult = InputValue.StartsWith(SearchString, StrComp);
            }
            catch (Exception Exp)
            {
                Utils.MessageLogger.Instance.LogMessage("Exception at StringUtils.StartsWith(string,string,bool): " + Exp.Message + "\r\n" + Exp.StackTrace);
                Utils.MessageLogger.Instance.LogMessage("InputValue: " + InputValue + " | SearchString: " + SearchString + " | IgnoreCase" + IgnoreCase.ToString());
            }

            return blnResult;
        }
	}
}
