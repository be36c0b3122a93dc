/*
 * WPF user control that loads its XAML layout and exposes its OK button to outside code.
 */
using System.Windows.Controls;

namespace PrineLia.UI
{
    public partial class OrderDetailsControl : UserControl
    {
        public OrderDetailsControl()
        {
            InitializeComponent();
        }

        public Button OKButton
        {
            get
            {
                // buttonOK is the XAML-named field that InitializeComponent sets in the
                // constructor.
                return buttonOK;
            }
        }
    }
}
