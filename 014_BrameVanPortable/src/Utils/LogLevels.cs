namespace BrameVan.Portable.Utils
{
    /// <summary>
    /// WARN is zero, so default(LogLevels) is WARN.
    /// </summary>
    public enum LogLevels
    {
        WARN,
        DEBUG
    }
}
