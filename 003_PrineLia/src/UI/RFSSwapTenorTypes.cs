namespace PrineLia.UI
{
    /// <summary>
    /// Tenor names of the RFS swap ticket: SPOT as the options store the spot deal size, SP as the
    /// ticket displays the spot tenor.
    /// </summary>
    public enum RFSSwapTenorTypes
    {
        SPOT,
        SP
    }
}
