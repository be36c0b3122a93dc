namespace PrineLia.UI
{
    using System.Windows.Controls;

    /// <summary>
    /// Expandable password guidelines shown on the change-password forms.
    /// </summary>
    public partial class PwdGuidelines : UserControl
    {
        public PwdGuidelines()
        {
            InitializeComponent();
        }

        public void Expand()
        {
            expanderQuickStartCard.IsExpanded = true;
        }
    }
}
