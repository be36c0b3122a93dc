/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace PrineLia
{
    public partial class ReconnectStatusControl : UserControl
    {
        public ReconnectStatusControl()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
