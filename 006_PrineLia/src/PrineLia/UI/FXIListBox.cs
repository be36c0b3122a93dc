namespace PrineLia.UI
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// List box whose template may carry a header row ("PART_HeaderRow") that its users size to
    /// the row height of the view around it.
    /// </summary>
    public class FXIListBox : ListBox
    {
        private FrameworkElement headerRow = new Border();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            FrameworkElement templateHeader = GetTemplateChild("PART_HeaderRow") as FrameworkElement;
            if (templateHeader != null)
            {
                templateHeader.Height = headerRow.Height;
                headerRow = templateHeader;
            }
        }

        public FrameworkElement HeaderRow
        {
            get { return headerRow; }
        }
    }
}
