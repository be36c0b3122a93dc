namespace BrameVan
{
    /// <summary>
    /// Members carry implicit values from zero in declaration order, so inserting or reordering
    /// changes any stored or compared numbers.
    /// </summary>
    public enum DealingViewConfigProperties
    {
        ViewLoad,
        ViewToggle,
        CcyPair,
        Tenor ,
        DealtAmount,
        Providers ,
        DealtCcy,
        ViewClose
    }
}
