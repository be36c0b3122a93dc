/*
 * Selects which form the login UI shows, from static password to change-password.
 */
namespace PrineLia.UI
{
    internal enum LoginUIModes
    {
        StaticPasswordLogin,
        OneTimePasswordLogin,
        TwoFactorAuthenticationLogin,
        ChangePassword
    }
}
