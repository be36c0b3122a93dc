/*
 * Signature for handlers of a panel's dock button, receiving the shared click args.
 */
namespace PrineLia.UI
{
    public delegate void DockClickedEventHandler(object sender, PanelButtonClickedEventArgs e);
}
