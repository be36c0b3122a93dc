/*
 * Presents a Telerik alert window styled from application-wide resources. Its header and message
 * text are looked up by key through the message display utility, each filled in with the
 * application title. Pressing OK sets DialogResult to true and closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    public partial class FXIUpgradeAlertWindow : RadWindow
    {
        #region Construtor

        public FXIUpgradeAlertWindow()
        {
            this.Initialize();
        }

        #endregion Construtor

        #region Private Methods

        private void OnOKButtonClick(Object sender, RoutedEventArgs e)
        {
            // DialogResult is set before Close so that a caller waiting on the dialog reads true.
            this.DialogResult = true;
            this.Close();
        }

        private void Initialize()
        {
            this.InitializeComponent();
            this.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.Style = Application.Current.Resources["AlertWindowStyle"] as Style;
            // One argument array feeds both text lookups, so the header and the body get the same
            // application title.
            Object[] paramArray = new Object[1];
            paramArray[0] = BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle;

            this.Header = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_VERSION_UNSUPPORTED_WINDOW_TITLE", paramArray);
            this.textBlockUnSupported.Text = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_VERSION_UNSUPPORTED_APP", paramArray);
            this.buttonOK.Click += new RoutedEventHandler(OnOKButtonClick);
        }

        #endregion Private Methods
    }
}
