/*
 * Says where password guidelines appear: on the login page or the toolbar.
 */
namespace PrineLia.UI
{
    public enum PasswordGuidelinesContext
    {
        LoginPage,
        Toolbar
    }
}
