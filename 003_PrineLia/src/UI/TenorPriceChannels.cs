namespace PrineLia.UI
{
    /// <summary>
    /// The price channels of an FX price grid by tenor; the value is the key
    /// of the channel's view id in FXPriceGrid.GetViewIds() (TODAY_NEXT is the grid's main view, key 0).
    /// </summary>
    public enum TenorPriceChannels
    {
        TODAY_NEXT
    }
}
