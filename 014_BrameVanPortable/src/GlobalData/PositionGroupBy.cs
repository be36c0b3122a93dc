namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Summary is zero, so an unset grouping falls back to Summary.
    /// </summary>
    public enum PositionGroupBy
    {
        Summary,
        Account,
        Trader,
        Organization
    }
}
