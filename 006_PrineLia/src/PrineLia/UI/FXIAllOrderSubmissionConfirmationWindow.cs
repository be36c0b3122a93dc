/*
 * Confirmation window that shows a caller-supplied message and exposes the base window's Yes and
 * No buttons as public fields, so the caller can attach its own click handlers. It is topmost,
 * owned by and centred on the main window, and styled from application resources.
 */
using BrameVan.Portable.GridAPI;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    public class FXIAllOrderSubmissionConfirmationWindow : FXIOrderSubmissionConfirmationWindow
    {
        public RadButton Yes;
        public RadButton No;
        public FXIAllOrderSubmissionConfirmationWindow(string Message, OrderTypes OrderType)
        {
            this.textBlockMessage.Text = Message;
            this.IsTopmost = true;

            Yes = btnYes;
            No = btnNo;

            this.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            this.Style = Application.Current.Resources["AlertWindowStyle"] as Style;
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // One-click and mid orders keep the base window's fixed size. For every other order
            // type, Height and Width are cleared to NaN so the window sizes itself to its message.
            bool IsOneClickOrder = OrderType == OrderTypes.OneClickOrder || OrderType == OrderTypes.MidOrder;
            if (!IsOneClickOrder)
            {
                this.Height = double.NaN;
                this.Width = double.NaN;
                this.SizeToContent = true;
            }

            this.btnYes.Focus();
        }

        /// <summary>
        /// Lets the caller replace the text after construction, for example while the window is
        /// already shown.
        /// </summary>
        public void UpdateMessage(string Message)
        {
            this.textBlockMessage.Text = Message;
        }
    }
}
