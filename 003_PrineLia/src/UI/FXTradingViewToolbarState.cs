/*
 * Enumerates three toolbar states for the FX trading view, with FullView as the default.
 */
namespace PrineLia.UI
{
    public enum FXTradingViewToolbarState
    {
        FullView,
        OnlyPanelLink,
        WithoutFXBoard
    }
}
