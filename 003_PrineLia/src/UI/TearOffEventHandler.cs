/*
 * Declares a sender-plus-arguments delegate that takes TearOffEventArgs.
 */
namespace PrineLia.UI
{
    public delegate void TearOffEventHandler( object sender, TearOffEventArgs e );
}
