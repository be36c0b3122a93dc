/*
 * Signature for handlers of a panel's close button, receiving the shared click args.
 */
namespace PrineLia.UI
{
    public delegate void CloseClickedEventHandler(object sender, PanelButtonClickedEventArgs e);
}
