namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// One currency pair of a RiskNet venue ("instrument", "matchInterval", "matchtype").
    /// </summary>
    public class RiskNetCcyPairData
    {
        public RiskNetCcyPairData(string Name)
        {
            this.Name = Name;
        }

        public string Name { get; private set; }
        public decimal MatchFrequency { get; set; }
        public RiskNetMatchTypes MatchType { get; set; }
    }
}
