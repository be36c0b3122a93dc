namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Whether one liquidity provider feeds a pair's core price ("ps": {"LP1":"on"}).
    /// </summary>
    public class MarketMakerProviderData
    {
        public MarketMakerProviderData(string Name, MarketMakerProviderStatus Status)
        {
            this.Name = Name;
            this.Status = Status;
        }

        public string Name { get; set; }
        public MarketMakerProviderStatus Status { get; set; }

        public MarketMakerProviderData Clone()
        {
            return (MarketMakerProviderData)this.MemberwiseClone();
        }
    }
}
