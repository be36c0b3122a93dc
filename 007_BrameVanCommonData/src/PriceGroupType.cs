namespace BrameVan.Common.Data
{
    /// <summary>
    /// States of DataSrcRate.PriceGroup for rows that hold no price. Rows with a price carry the
    /// colour groups 0, 1 and 2 set by the aggregators, so these values sit above them.
    /// </summary>
    public enum PriceGroupType
    {
        Inactive = 3,
        IndicativeBelow = 4
    }
}
