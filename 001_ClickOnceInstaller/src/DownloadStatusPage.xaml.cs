using System;
using System.Windows;
using System.Windows.Controls;

namespace ClickOnceInstaller
{
    /// <summary>
    /// The progress page MainForm puts in place of its buttons: header, message, progress bar, a
    /// Details button (enabled once a ClickOnce log exists) and a Cancel/Close button.
    /// </summary>
    public partial class DownloadStatusPage : UserControl
    {
        public event EventHandler CloseInstaller;
        public event EventHandler ShowDetails;

        public DownloadStatusPage()
        {
            InitializeComponent();
        }

        public void UpdateCancelBtnText(string Text)
        {
            BtnCancel.Content = Text;
        }

        public void UpdateHeader(string Text)
        {
            Header.Text = Text;
        }

        public void UpdateMessage(string Text)
        {
            StatusMsg.Text = Text;
        }

        public void UpdateProgress(int Value)
        {
            Progress.Value = Value;
        }

        public void EnableDetails()
        {
            BtnDetails.IsEnabled = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseInstaller != null)
                CloseInstaller(this, EventArgs.Empty);
        }

        private void BtnDetails_Click(object sender, RoutedEventArgs e)
        {
            if (ShowDetails != null)
                ShowDetails(this, EventArgs.Empty);
        }
    }
}
