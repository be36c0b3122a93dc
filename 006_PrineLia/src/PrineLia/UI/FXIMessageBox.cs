/*
 * Wraps Telerik RadWindow alerts and confirms behind MessageBox-style Show overloads, using
 * TextBlockDefStyle TextBlocks for the header and the content. Only OK alerts and Yes/No question
 * confirms are supported; any other combination throws NotImplementedException.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using BrameVan.Portable.GlobalData;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PrineLia.UI
{
    public class FXIMessageBox
    {
        public static MessageBoxResult Show(string Content)
        {
            FXIMessageBox.Show(Content, ApplicationInfo.ApplicatiionTitle);
            return MessageBoxResult.OK;
        }

        /// <summary>
        /// The alert is owned by the main window but centred on the screen, and OK is returned
        /// whatever the user does with it.
        /// </summary>
        public static MessageBoxResult Show(string Content, string Title)
        {
            RadWindow.Alert(new DialogParameters
            {
                Header = new TextBlock {Text = Title, Style = Application.Current.Resources["TextBlockDefStyle"] as Style},
                Content = new TextBlock {Text = Content, Style = Application.Current.Resources["TextBlockDefStyle"] as Style},
                Owner = Application.Current.MainWindow,
                DialogStartupLocation = WindowStartupLocation.CenterScreen
            });

            return MessageBoxResult.OK;
        }

        public static MessageBoxResult Show(string Content, string Title, MessageBoxButton MessageBoxButton)
        {
            // Only MessageBoxButton.OK maps to an alert; every other button set throws.
            switch (MessageBoxButton)
            {
                case MessageBoxButton.OK:
                    return FXIMessageBox.Show(Content, Title);
                default:
                    throw new NotImplementedException();
            }
        }

        public static MessageBoxResult Show(string Content, string Title, MessageBoxButton MessageBoxButton, MessageBoxImage MessageBoxImage, MessageBoxResult DefaultResult)
        {
            if (MessageBoxButton != MessageBoxButton.YesNo)
            {
                throw new NotImplementedException();
            }
            if ( MessageBoxImage != MessageBoxImage.Question)
            {
                throw new NotImplementedException();
            }
            // The result is read once the Closed callback has run; a nested dispatcher frame
            // keeps the caller waiting until the dialog is closed.
            MessageBoxResult checkResult = MessageBoxResult.Yes;
            // PushFrame runs a nested message loop, so the UI keeps processing while this call
            // blocks. Clearing frame.Continue in Closed ends that loop and lets checkResult be
            // returned.
            DispatcherFrame frame = new DispatcherFrame();
            RadWindow.Confirm(new DialogParameters
            {
                Header = new TextBlock {Text = Title, Style = Application.Current.Resources["TextBlockDefStyle"] as Style},
                Content = new TextBlock {Text = Content, Style = Application.Current.Resources["TextBlockDefStyle"] as Style},
                OkButtonContent = "Yes",
                CancelButtonContent = "No",
                Owner = Application.Current.MainWindow,
                DialogStartupLocation = WindowStartupLocation.CenterScreen,
                Closed = (object obj, WindowClosedEventArgs args) =>
                {
                    // DialogResult is nullable, and only true maps to Yes; both false and null
                    // give No.
                    checkResult = (args.DialogResult == true) ? MessageBoxResult.Yes : MessageBoxResult.No;
                    frame.Continue = false;
                }
            });
            Dispatcher.PushFrame(frame);
            return checkResult;
        }
    }
}
