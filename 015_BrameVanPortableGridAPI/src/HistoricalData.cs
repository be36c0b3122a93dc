using System;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// One bar of a quote history record "open,high,low,close,time,count": rates, then the bar
    /// time in UTC milliseconds since 1970. The sixth field is not used by the client.
    /// </summary>
    public class HistoricalData
    {
        public HistoricalData(string OpenText, string HighText, string LowText, string CloseText, string TimeText, string CountText)
        {
            Open = Converter.ConvertToDecimal(OpenText);
            High = Converter.ConvertToDecimal(HighText);
            Low = Converter.ConvertToDecimal(LowText);
            Close = Converter.ConvertToDecimal(CloseText);
            Time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(TimeText.Trim())).ToLocalTime();
        }

        public decimal Open { get; private set; }
        public decimal High { get; private set; }
        public decimal Low { get; private set; }
        public decimal Close { get; private set; }
        public DateTime Time { get; private set; }
    }
}
