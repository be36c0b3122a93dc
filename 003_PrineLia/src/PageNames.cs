/*
 * Names five application pages with explicit values 0 to 4.
 */
namespace PrineLia
{
    public enum PageNames
    {
        ESP = 0,
        RFS = 1,
        SEF = 2,
        Settings = 3,
        AppStore = 4
    }
}
