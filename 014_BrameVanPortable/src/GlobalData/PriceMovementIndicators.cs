namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// None is zero, so an unset indicator reads as no movement.
    /// </summary>
    public enum PriceMovementIndicators
    {
        None,
        Up,
        Down
    }
}
