/*
 * User roles; None is zero, so a default value holds no role.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum UserRoles
    {
        None,
        MarketMaker,
        SalesAdministrator,
        SalesDealer,
        MASUser
    }
}
