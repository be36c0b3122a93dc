namespace PrineLia.UI
{
    /// <summary>
    /// Normal is first, so it is the default state.
    /// </summary>
    public enum PriceGridControlStates
    {
        Normal,
        Maximized
    }
}
