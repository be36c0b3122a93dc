namespace PrineLia.UI
{
    /// <summary>
    /// Algo kind the TWAP control is configured for.
    /// </summary>
    public enum TWAPControlMode
    {
        TWAP,
        LitSwitchAlgo,
        DarkSwitchAlgo,
        // The TWAP control calls the plain TWAP mode Normal.
        Normal = TWAP
    }
}
