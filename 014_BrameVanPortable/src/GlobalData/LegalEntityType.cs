/*
 * Lists legal-entity kinds; None is zero, so it is the default.
 */
namespace BrameVan.Portable.GlobalData
{
    public enum LegalEntityType
    {
        None,
        SEFMEMBER,
        PERMISSIVESEFMEMBER,
        CFTCEXEMPT
    }
}
