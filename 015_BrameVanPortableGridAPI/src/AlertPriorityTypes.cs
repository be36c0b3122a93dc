namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Represents the Alert Priority
    /// </summary>
    public enum AlertPriorityTypes
    {
        /// <summary>
        /// Normal alert priority.
        /// </summary>
        Low,
        /// <summary>
        /// Elevated alert priority.
        /// </summary>
        High,
        // Other names the upper parts use for the members above.
        NORMAL = Low
    }
}
