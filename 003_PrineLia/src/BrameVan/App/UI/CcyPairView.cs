/*
 * Code-behind whose only logic is building the control's markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace PrineLia.UI
{
    public partial class CcyPairView : UserControl
    {
        public CcyPairView()
        {
            InitializeComponent();
        }
    }
}
