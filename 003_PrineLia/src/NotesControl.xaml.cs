using System.Windows;
using System.Windows.Controls;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for NotesControl.xaml
    /// </summary>
    public partial class NotesControl : UserControl
    {
        /// <summary>
        /// Notes panel; has no logic of its own beyond its layout.
        /// </summary>
        public NotesControl()
        {
            InitializeComponent();
        }
    }
}
