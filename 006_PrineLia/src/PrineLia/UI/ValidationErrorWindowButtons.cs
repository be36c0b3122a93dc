/*
 * Button sets for the validation error window. Okay, Close and OkOnly equal OK, while OkCancel
 * equals YesNo.
 */
namespace PrineLia.UI
{
    public enum ValidationErrorWindowButtons
    {
        OK,
        OverrideCancel,
        Override,
        Cancel,
        YesNo,
        Yes,
        No,
        None,
        Okay = OK,
        Close = OK,
        OkCancel = YesNo,
        OkOnly = OK
    }
}
