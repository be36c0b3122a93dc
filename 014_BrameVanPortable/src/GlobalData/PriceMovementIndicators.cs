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
        // Other names the upper parts use for the members above; the sales-dealer indicator shows a
        // rising price as Ask and a falling one as Bid.
        Ask = Up,
        Bid = Down,
        Upwards = Up,
        Downwards = Down,
        NotAvailable = None,
        NoChange = None,
        Same = None
    }
}
