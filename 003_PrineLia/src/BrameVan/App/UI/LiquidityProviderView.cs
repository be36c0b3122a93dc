/*
 * Code-behind whose constructor only builds the control's markup-defined element tree.
 */
using System.Windows;
using System.Windows.Controls;


namespace PrineLia.UI
{
    public partial class LiquidityProviderView : UserControl
    {
        public LiquidityProviderView()
        {
            InitializeComponent();
        }
    }
}
