/*
 * Shows a Telerik RadWindow as a dialog that is centred on the screen, owned by the main window
 * and top-most. When the dialog is modal for the whole application, detached windows without an
 * owner get the main window as their owner before ShowDialog. After ShowDialog returns, their
 * owner is cleared again. Only windows changed here are reset, so windows that already had an
 * owner keep it.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using System.Windows;
using System.Linq;
using PrineLia.UI;

namespace PrineLia.UI
{
    /// <summary>
    /// Window Extention class.
    /// </summary>
    public static class WindowExtentions
    {
        /// <summary>
        /// Overriten ShowDialog method to achieve attached dialog functionality.
        /// </summary>
        /// <param name="RadWindow">Telerik window</param>
        /// <param name="IsModalForApp">Is modal for application</param>
        public static void ShowDialog(this RadWindow RadWindow, bool IsModalForApp)
        {

            List<Window> detachedWindowList = null;
            if (IsModalForApp)
            {
                // OfType<Window> skips list entries that are not WPF windows. Ownerless entries
                // include top-most rebuilt windows and windows released while the main window is
                // minimized.
                detachedWindowList = TearOffHelper.DetachedWindows.OfType<Window>().Where(i => i.Owner == null).ToList();
                if (detachedWindowList != null && detachedWindowList.Count() > 0)
                {
                    foreach (Window individualWindowObj in detachedWindowList)
                    {
                        individualWindowObj.Owner = System.Windows.Application.Current.MainWindow;
                    }
                }
            }

            RadWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            RadWindow.Owner = System.Windows.Application.Current.MainWindow;
            RadWindow.IsTopmost = true;
            RadWindow.ShowDialog();

            if (detachedWindowList != null && detachedWindowList.Count > 0)
            {
                foreach (Window individualWindowObj in detachedWindowList)
                {
                    individualWindowObj.Owner = null;
                }
            }
        }
    }
}
