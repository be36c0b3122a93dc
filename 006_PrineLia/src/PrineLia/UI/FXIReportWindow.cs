namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using BrameVan;

    /// <summary>
    /// Window that shows a report (a trade ticket) as its content, with the keypad shortcuts of its
    /// owner (print) and a place for status messages.
    /// </summary>
    public class FXIReportWindow : FXIRadWindowBase
    {
        /// <summary>
        /// Activation counter shared by all report windows: the window activated last has the
        /// highest value.
        /// </summary>
        private static long activationCounter;

        private long zIndex;
        private readonly List<InputBinding> keyPadBindings = new List<InputBinding>();

        public FXIReportWindow()
        {
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Activated += (s, e) => { zIndex = ++activationCounter; };
            this.Closed += (s, e) => UnsubscribeFromKeyPadEvents();
            ApplyTheme();
        }

        /// <summary>
        /// Position of the window in the order of activation (higher is more recent).
        /// </summary>
        public long GetZIndex()
        {
            return zIndex;
        }

        /// <summary>
        /// Print (Ctrl+P) in this window runs the given keypad command with KeypadCommands.Print.
        /// </summary>
        public void SubscribeToKeyPadEvents(KeyPadCommand Command)
        {
            if (Command == null)
            {
                return;
            }
            KeyBinding printKeyBinding = new KeyBinding(Command, new KeyGesture(Key.P, ModifierKeys.Control));
            printKeyBinding.CommandParameter = BrameVan.Portable.GlobalData.KeypadCommands.Print;
            keyPadBindings.Add(printKeyBinding);
            this.InputBindings.Add(printKeyBinding);
        }

        public void UnsubscribeFromKeyPadEvents()
        {
            foreach (InputBinding binding in keyPadBindings)
            {
                UIHelpers.RemoveBinding(this.InputBindings, binding);
            }
            keyPadBindings.Clear();
        }

        public void DisplayStaticMessage(string MessageText, MesssageDisplayTypes MessageDisplayType)
        {
            MessageBoxImage image = MessageDisplayType == MesssageDisplayTypes.Error ? MessageBoxImage.Error : MessageBoxImage.Information;
            MessageBox.Show(this, MessageText, Convert.ToString(this.Header), MessageBoxButton.OK, image);
        }

        public void ApplyTheme()
        {
            if (Application.Current == null)
            {
                return;
            }
            Style style = Application.Current.Resources["FXIReportWindowStyle"] as Style;
            if (style != null)
            {
                this.Style = style;
            }
            this.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily ?? this.FontFamily;
        }
    }
}
