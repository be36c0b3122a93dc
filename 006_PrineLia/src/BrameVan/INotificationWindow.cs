/*
 * Contract for notification windows that can reapply the current theme and settings.
 */
namespace BrameVan
{
    public interface INotificationWindow
    {
        void ApplyTheme();
        void ApplySettings();
    }
}
