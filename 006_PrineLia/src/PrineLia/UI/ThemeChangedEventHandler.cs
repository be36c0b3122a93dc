/*
 * Signature for handlers told the theme changed, receiving a ThemeChangeEventArgs.
 */
namespace PrineLia.UI
{
    public delegate void ThemeChangedEventHandler(object sender, ThemeChangeEventArgs ThemeChangedEventArgs);
}
