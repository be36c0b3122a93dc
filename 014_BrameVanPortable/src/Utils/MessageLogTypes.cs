namespace BrameVan.Portable.Utils
{
    /// <summary>
    /// GENERAL is zero, so default(MessageLogTypes) is GENERAL.
    /// </summary>
    public enum MessageLogTypes
    {
        GENERAL,
        Dealing,
        GridAPIClient,
        AddIn,
        Throughput
    }
}
