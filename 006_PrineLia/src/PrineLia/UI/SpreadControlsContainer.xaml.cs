/*
 * Code-behind for a user control whose only logic shows or hides the tobSpreadContainer element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for SpreadControlsContainer.xaml
    /// </summary>
    public partial class SpreadControlsContainer : UserControl
    {
        public SpreadControlsContainer()
        {
            InitializeComponent();
        }

        public void EnableTOBSpreadDisplay(bool Enable)
        {
            // Collapsed rather than Hidden, so the hidden container takes no layout space.
            if (Enable)
                tobSpreadContainer.Visibility = Visibility.Visible;
            else
                tobSpreadContainer.Visibility = Visibility.Collapsed;                
        }
    }
}
