namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Default value is FIFO_OnSamePrice, the zero member; reordering changes stored values.
    /// </summary>
    public enum TimePrioritySortOptions
    {
        FIFO_OnSamePrice,
        LIFO_OnSamePrice,
        FIFO_OnPriceChange,
        LIFO_OnPriceChange,
        // The options' default: no time priority beyond arrival order at one price.
        DISABLED = FIFO_OnSamePrice
    }
}
