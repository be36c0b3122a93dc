/*
 * Panel link colours; None is zero, so default(PanelLinks) is None.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum PanelLinks
    {
        None,
        Blue,
        Black,
        Green,
        Red,
        Yellow
    }
}
