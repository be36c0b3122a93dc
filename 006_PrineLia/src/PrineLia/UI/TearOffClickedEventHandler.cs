/*
 * Signature for handlers of a panel's tear-off button, receiving the shared click args.
 */
namespace PrineLia.UI
{
    public delegate void TearOffClickedEventHandler(object sender, PanelButtonClickedEventArgs e);
}
