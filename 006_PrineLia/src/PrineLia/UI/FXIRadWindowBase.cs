using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows;

namespace PrineLia.UI
{
	/// <summary>
	/// All application windows should derive from this class to get application level window base settings.
	/// </summary>
    public class FXIRadWindowBase:RadWindow
    {
        public FXIRadWindowBase()
            : base()
        {
            // Every derived window is owned by the main window, so it is minimized and closed with
            // it and stays in front of it.
            this.Owner = Application.Current.MainWindow;
        }
    }
}
