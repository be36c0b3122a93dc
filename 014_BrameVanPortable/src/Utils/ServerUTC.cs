/*
 * Keeps a static millisecond offset between the server clock and local UTC, so GetCurrentTime
 * returns server time; before SetTime runs the offset is 0.
 */
using System;

namespace BrameVan.Portable.Utils
{
    public class ServerUTC
    {
        private static double timeOffset = 0;
        private static DateTime baseDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        /// <summary>
        /// Used to sync client time with Server time
        /// </summary>
        /// <param name="ServerJavaTime"></param>
        /// <param name="ClientOffsetInMs"></param>
        public static void SetTime(long ServerJavaTime, long ClientOffsetInMs)
        {
            try
            {
                // ServerJavaTime is milliseconds since 1970-01-01 less ClientOffsetInMs; a server
                // clock 1000 ms ahead gives timeOffset of about 1000.
                TimeSpan SrvTime = new TimeSpan(baseDateTime.AddMilliseconds(ServerJavaTime - ClientOffsetInMs).Ticks);
                TimeSpan ClntUtcTime = new TimeSpan(DateTime.UtcNow.Ticks);
                timeOffset = (SrvTime.TotalMilliseconds - ClntUtcTime.TotalMilliseconds);
            }
            catch (Exception Exp)
            {
                throw Exp;
            }
        }

        public static DateTime GetCurrentTime()
        {
            // Every caller shares the one static offset.
            return DateTime.UtcNow.AddMilliseconds(timeOffset);
        }
    }
}
