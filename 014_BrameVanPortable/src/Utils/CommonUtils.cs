using System;
using System.Globalization;
using System.Threading;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.Utils
{
    /// <summary>
    /// A storage abstraction so that the simulator can provide a mock implementation for testing
    /// </summary>
    public abstract class StorageUtils
    {
        /// <summary>
        /// Get the current instance being used by the rest of the system
        /// </summary>
        public static StorageUtils Instance { get; set; }

        /// <summary>
        /// Get information about the available storage space
        /// </summary>
        /// <returns></returns>
        public abstract StorageInfo GetStorageInfo();
    }

    public class CommonUtils
    {
        /// <summary>
        /// This counter is not synchronized and is never reset, so ids grow for the life of the
        /// process.
        /// </summary>
        private static int sequenceId = 0;
        private static CultureInfo cultureInfo = null;
        private static DateTime baseDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public const string EN_US = "";

        static CommonUtils()
        {
            // This culture is stamped onto the calling thread by both clock getters below, so
            // calling them changes how that thread formats numbers and dates.
            cultureInfo = new CultureInfo(EN_US);
        }

        public static string CreateUniqueIdentifier()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The id is a sequence number followed by minutes, seconds and milliseconds. For example,
        /// call 12 at 05:07.089 gives "12" + "0507089" = "120507089". The sequence number, not the
        /// time, keeps ids apart; without a separator, "1" + "20507089" reads the same as the
        /// example.
        /// </summary>
        public static string CreateUniqueViewIdentifier()
        {
            string strUniqViewId = string.Empty;
            DateTime dt = GetCurrentDateTime();
            string dtStr = dt.ToString("mm:ss fff");
            dtStr = dtStr.Replace(":", "");
            dtStr = dtStr.Replace(" ", "");
            strUniqViewId += GetNextSequenceId() + dtStr;
            return strUniqViewId;
        }

        private static string GetNextSequenceId()
        {
            sequenceId = sequenceId + 1;
            return sequenceId.ToString();
        }

        public static DateTime GetCurrentDateTimeInUtc()
        {
            // set the current thread culture
            Thread.CurrentThread.CurrentCulture = cultureInfo;

            // Return the GMT time(UTC)
            return ServerUTC.GetCurrentTime();
        }

        public static DateTime GetCurrentDateTime()
        {
            // set the current thread culture
            Thread.CurrentThread.CurrentCulture = cultureInfo;

            // Return the local time 
            return ServerUTC.GetCurrentTime().ToLocalTime();
        }

        /// <summary>
        /// Gets the Time Left in Seconds until the end of day(Tim Zone:New York,Time:5PM)
        /// </summary>
        /// <returns></returns>
        public static int GetTimeLeftUntilEOD()
        {
            // The DST bounds are fixed dates (8 March and 1 November at 02:00, Kind unspecified),
            // not the real changeover Sundays, so the result can be an hour out near a changeover.
            DateTime UtcLimitTime = DateTime.UtcNow;
            DateTime UtcDayLightSavingStartTime, UtcDayLightSavingEndTime;
            int leftSeconds;
            UtcDayLightSavingStartTime = new DateTime(UtcLimitTime.Year, 3, 8, 2, 0, 0);
            UtcDayLightSavingEndTime = new DateTime(DateTime.UtcNow.Year, 11, 1, 2, 0, 0);
            // Return the GMT time(UTC)
            DateTime dtServerTime = GetCurrentDateTimeInUtc();
            // The day ends at 21:00 UTC inside the fixed DST window and 22:00 UTC outside it. For
            // example, at 20:30 UTC in July, 1800 seconds are left.
            DateTime dtpreLimitTime = new DateTime(dtServerTime.Year, dtServerTime.Month, dtServerTime.Day, 21, 0, 0);

            if (dtServerTime < UtcDayLightSavingStartTime || dtServerTime > UtcDayLightSavingEndTime)
                dtpreLimitTime = new DateTime(dtServerTime.Year, dtServerTime.Month, dtServerTime.Day, 22, 0, 0);

            // At or after the cutoff the count runs to the next day's cutoff. For example, 21:30
            // UTC in July gives 23.5 h = 84600.
            if (dtServerTime >= dtpreLimitTime)
                dtpreLimitTime = dtpreLimitTime.AddDays(+1);

            leftSeconds = (int)(dtpreLimitTime - dtServerTime).TotalSeconds;
            return leftSeconds;
        }

        /// <summary>
        /// Returns current UTC time in milli second
        /// </summary>
        /// <returns></returns>
        public static long GetCurrentUTCTimeInMs()
        {
            // Gives milliseconds since 1970 on the server-adjusted clock, the inverse of
            // GetUTCTimeFromMs.
            return (long)(ServerUTC.GetCurrentTime() - baseDateTime).TotalMilliseconds;
        }

        /// <summary>
        /// Returns UTC time from server provided milli second offset.
        /// </summary>
        /// <param name="Offset">Time in milli second sent from Adaptor</param>
        /// <returns></returns>
        public static DateTime GetUTCTimeFromMs(long Offset)
        {
            return baseDateTime.AddMilliseconds(Offset);
        }
    }
}
