namespace PrineLia.UI
{
    /// <summary>
    /// Chooses the icon shown with an alert message.
    /// </summary>
    public enum AlertImages
    {
        Information,
        Error,
        ForcedLogout,
        HighPriorityAlert
    }
}
