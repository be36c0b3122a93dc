/*
 * Sets up a confirmation dialog that is styled from application resources, takes the application
 * title as its header, is owned by the main window and centred on it, and opens with the No button
 * focused.
 */
using System.Windows;
using Telerik.Windows.Controls;
using PrineLia.GlobalData;
using BrameVan.Portable.GlobalData;
using System.Windows.Controls;

namespace PrineLia.UI
{
    public partial class FXICopyToAllCcyPairsConfirmationWindow : FXIRadWindowBase
    {
        public FXICopyToAllCcyPairsConfirmationWindow()
        {
            InitializeComponent();
            // Initialize has to run after InitializeComponent, because it reads btnNo, which only
            // exists once the XAML has loaded.
            Initialize();
        }

        protected void Initialize()
        {
            this.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            this.Style = Application.Current.Resources["AlertWindowStyle"] as Style;
            Header = ApplicationInfo.ApplicatiionTitle;
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            btnNo.Focus();
        }
    }
}
