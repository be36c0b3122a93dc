/*
 * Picks the icon an alert shows. From Warning on, members are aliases: Warning, WARNING, ALERT and
 * ALERT_WARNING equal HighPriorityAlert, and AuthorizationError equals ForcedLogout.
 */
namespace PrineLia.UI
{
    public enum AlertImages
    {
        Information,
        Error,
        ForcedLogout,
        HighPriorityAlert,
        Question,
        NONE,
        Warning = HighPriorityAlert,
        AuthorizationError = ForcedLogout,
        WARNING = Warning,
        ALERT_WARNING = Warning,
        INFO = Information,
        ALERT_INFO = Information,
        ALERT = HighPriorityAlert,
        Info = Information,
        INFORMATION = Information
    }
}
