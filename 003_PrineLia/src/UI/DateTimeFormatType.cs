namespace PrineLia.UI
{
    /// <summary>
    /// Fixed date formats for reading value dates typed into the tickets (RFSUtils.ExtractValueDate).
    /// </summary>
    public static class DateTimeFormatType
    {
        public const string MMMddyyyy = "MMMddyyyy";
    }
}
