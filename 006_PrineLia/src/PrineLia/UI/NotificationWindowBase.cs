/*
 * Cascades notification windows that have no owner: each new one is placed just right of and below
 * the last open notification, and moves back to the first one's Top when it would run past the
 * work area.
 */
using System;
using System.Linq;
using System.Windows;
using BrameVan.Portable.GlobalData;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    /// <summary>
    /// All windows that need dynamic positioning should inherit from this class.
    /// </summary>
    public class NotificationWindowBase: RadWindow
    {
        const double LEFT_SPACE = 10d;
        const double TOP_SPACE = 23d;

        public NotificationWindowBase()
            : base()
        {
            Owner = null;
        }

        /// <summary>
        /// Because new hides RadWindow.Show, the cascade applies only when Show is called through a
        /// NotificationWindowBase reference. For example, with the last window at Top 700, a Height
        /// of 200 and a work area of 880, 723 + 200 exceeds 880, so Top becomes the first window's
        /// Top while Left keeps the offset.
        /// </summary>
        public new void Show()
        {
            var windows = from Window i in Application.Current.Windows
                          where i.Content is NotificationWindowBase
                          select i;
            if (windows.Count() > 0)
            {
                Window topWindow = windows.LastOrDefault();
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                this.Left = topWindow.Left + LEFT_SPACE;
                this.Top = topWindow.Top + TOP_SPACE;
                if (this.Top + this.Height > SystemParameters.WorkArea.Height)
                {
                    Window firstWindow = windows.FirstOrDefault();
                    this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                    this.Top = firstWindow.Top;
                }
            }
            base.Show();
        }
    }
}
