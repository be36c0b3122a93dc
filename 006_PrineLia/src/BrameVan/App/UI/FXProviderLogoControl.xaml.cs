/*
 * A WPF control whose ProviderName property reads and writes the text of its providerName element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BrameVan.Common.Data;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXProviderLogoControl.xaml
    /// </summary>
    public partial class FXProviderLogoControl : UserControl
    {

        public FXProviderLogoControl()
        {
            // Loads the markup and assigns providerName; ProviderName needs it run first.
            this.InitializeComponent();
        }


        /// <summary>
        /// Keeps no copy of the name; the element's Text is the only storage.
        /// </summary>
        public string ProviderName
        {
            get { return providerName.Text; }
            set { this.providerName.Text = value; }
        }
    }
}
