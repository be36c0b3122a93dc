using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// The bars returned for one quote history query, with the pair and period asked for.
    /// </summary>
    public class HistoricalDataCollection : List<HistoricalData>
    {
        public HistoricalDataCollection(HistoricalDataRequest RequestData)
        {
            this.CcyPair = RequestData.CcyPair;
            this.Period = RequestData.Period;
        }

        public string CcyPair { get; private set; }
        public HistoricalDataPeriod Period { get; private set; }
    }
}
