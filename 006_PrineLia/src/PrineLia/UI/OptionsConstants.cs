using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    public class OptionsConstants
    {
        /// <summary>
        /// Minimum value for TimeOutAfter UI field. 
        /// </summary>
        public const long LOCKTIME_MINIMUM_RANGE = 1;

        /// <summary>
        /// Maximum value for TimeOutAfter UI field. 
        /// </summary>
        public const long LOCKTIME_MAXIMUM_RANGE = 480;

        /// <summary>
        /// Three characters are enough to hold the largest lock time of 480.
        /// </summary>
        public const int LOCKTIME_MAX_LENGTH = 3;

        /// <summary>
        /// Allowed range for the time before finished orders are cleared automatically, from 1 to
        /// 9999.
        /// </summary>
        public const long TIME_TO_AUTO_CLEAR_DONE_ORDERS_MIN = 1;
        public const long TIME_TO_AUTO_CLEAR_DONE_ORDERS_MAX = 9999;
    }
}
