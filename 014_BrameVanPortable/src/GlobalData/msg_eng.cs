/*
 * Declares an internal class with no members, fields or behaviour.
 */
namespace BrameVan.Portable.GlobalData
{
    internal class msg_eng
    {
    }
}
