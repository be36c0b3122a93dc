/*
 * Autocomplete box that, after its template is applied, forces its inner input text box to upper
 * case, at most seven characters and an application-wide watermark style.
 */
namespace PrineLia.UI
{
    using Telerik.Windows.Controls;

    public class FXIAutoCompleteBox : RadAutoCompleteBox
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Template parts exist only after base.OnApplyTemplate; a missing or empty part leaves
            // everything unchanged.
            var boxesPart = this.Template.FindName("PART_Boxes", this) as AutoCompleteBoxesItemsControl;
            if (boxesPart != null && boxesPart.Items.Count > 0)
            {
                // Only the first item of PART_Boxes is changed, and only if it is a watermark text
                // box.
                var inputTextBox = boxesPart.Items[0] as RadWatermarkTextBox;
                if (inputTextBox != null)
                {
                    inputTextBox.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
                    inputTextBox.MaxLength = 7;
                    inputTextBox.Style = System.Windows.Application.Current.Resources["AutoCompleteBoxWatermarkContentStyle"] as System.Windows.Style;
                }
            }
        }
    }
}
