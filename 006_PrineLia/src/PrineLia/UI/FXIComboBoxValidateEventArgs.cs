/*
 * Validation result for the combo box. Because the handler takes it as an out parameter, the
 * handler must assign it before returning.
 */
namespace PrineLia.UI
{
    public struct FXIComboBoxValidateEventArgs
    {
        public bool Cancel;
        public bool ResetValue;
    }

    public delegate void FXIComboBoxValidateEventHandler(object sender, out FXIComboBoxValidateEventArgs e);
}
