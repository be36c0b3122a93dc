namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Quote history query: pair, bar period and number of bars.
    /// </summary>
    public class HistoricalDataRequest
    {
        public HistoricalDataRequest(string CcyPair, HistoricalDataPeriod Period, int NumberOfDataPoints)
        {
            this.CcyPair = CcyPair;
            this.Period = Period;
            this.NumberOfDataPoints = NumberOfDataPoints;
        }

        public string CcyPair { get; private set; }
        public HistoricalDataPeriod Period { get; private set; }
        public int NumberOfDataPoints { get; private set; }
    }
}
