namespace PrineLia.UI
{
    /// <summary>
    /// Normal is first, so it is the default state.
    /// </summary>
    public enum PriceGridControlStates
    {
        Normal,
        Maximized,
        // Named after the button shown: zoom in while normal, zoom out (min view) while maximized.
        ZoomIn = Normal,
        ZoomOut = Maximized,
        ZoomedOut = Maximized,
        MIN_VIEW = Maximized
    }
}
