namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// None is zero, so an unset indicator reads as no movement.
    /// </summary>
    public enum PriceMovementIndicators
    {
        None,
        Up,
        Down,
        // Members the upper parts use, then other names they use for members above.
        Ask,
        Bid,
        Upwards = Up,
        Downwards = Down,
        NotAvailable = None,
        NoChange = None,
        Same = None
    }
}
