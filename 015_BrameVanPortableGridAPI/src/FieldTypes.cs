namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Defines whether the given field is simple or grouped
    /// </summary>
    public enum FieldTypes
    {
        /// <summary>
        /// A simple field
        /// </summary>
        Simple,

        /// <summary>
        /// A group field
        /// </summary>
        Grouped
    }
}
