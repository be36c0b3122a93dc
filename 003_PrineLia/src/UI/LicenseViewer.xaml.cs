using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using telerik = Telerik.Windows.Controls;
using mshtml;
using FXIPro = BrameVan;
namespace PrineLia.UI
{
    public partial class LicenseViewer : UserControl
    {
        public LicenseViewer()
        {
            InitializeComponent();
            this.Initialize();
        }

        /// <summary>
        /// Initialize method. connect the print buttons event.
        /// </summary>
        private void Initialize()
        {
            this.btnPrint.Click += new RoutedEventHandler(OnPrintButtonClicked);
        }

        /// <summary>
        /// Event handler for the print button. print the webbrowser's document.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPrintButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Document is null until a page has loaded, and the as cast yields null for
                // non-MSHTML documents. Either case throws at execCommand, and the catch logs it.
                IHTMLDocument2 document = this.webBrowserLicenseView.Document as IHTMLDocument2;
                // Passing true shows the print dialog instead of printing straight away.
                document.execCommand("Print", true, null);
            }
            catch (Exception ex)
            {
                BrameVan.Portable.Utils.MessageLogger.Instance.LogException(BrameVan.Portable.Utils.MessageLogTypes.ERROR, "Exception occured while printing license aggrement...", ex);
            }
        }
    }
}
