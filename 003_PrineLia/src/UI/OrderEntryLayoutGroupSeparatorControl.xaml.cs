/*
 * Lets the separator between order-entry layout groups follow the application theme.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PrineLia.UI
{
	/// <summary>
	/// Interaction logic for OrderEntryLayoutGroupSeparatorControl.xaml
	/// </summary>
    public partial class OrderEntryLayoutGroupSeparatorControl : UserControl
    {
        public OrderEntryLayoutGroupSeparatorControl()
        {
            InitializeComponent();
        }

        public void ApplyTheme()
        {
            // The brush comes from application resources and is null when that resource is not a
            // Brush.
            this.rectangleSeparator.Fill = Application.Current.Resources["oepSectionSeparatorForeColor"] as Brush;
        }
    }
}
