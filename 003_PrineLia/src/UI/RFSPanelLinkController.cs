/*
 * Decides whether a link indicator is shown, from the views that toolbars report and the RFS tab
 * states that trading windows report. Each report is keyed by an integer hash code and overwrites
 * that key's earlier entry. Every report then recomputes visibility, which raises a property
 * change so bound UI updates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BrameVan.Portable.GlobalData;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    public class RFSPanelLinkController : ViewModelBase
    {
        private Visibility isVisible;

        /// <summary>
        /// Keyed by toolbar hash code. Entries are only added or overwritten, never removed.
        /// </summary>
        private Dictionary<int, FXIViews> toolBarViewMap;
        private Dictionary<int, bool> twRFSTabStateMap;
        public RFSPanelLinkController()
        {
            isVisible = Visibility.Collapsed;
            toolBarViewMap = new Dictionary<int, FXIViews>(2);
            twRFSTabStateMap = new Dictionary<int, bool>(2);
        }

        public void SetActiveView(int ToolbarHashCode, FXIViews View)
        {
            toolBarViewMap[ToolbarHashCode] = View;
            SetVisibility();
        }

        public void SetActiveTab(int FXTradingWindowHashCode, bool IsRFSTabActive)
        {
            twRFSTabStateMap[FXTradingWindowHashCode] = IsRFSTabActive;
            SetVisibility();
        }

        private void SetVisibility()
        {
            var vtoolbarViews = toolBarViewMap.Values.ToArray();

            var numofRFSactivetabs = twRFSTabStateMap.Values.Where(i => i).Count();

            // Visible only when exactly two windows report an active RFS tab and the toolbar views
            // include both RFS_SPOT and RFS_FORWARD. For example, three active tabs collapse the
            // indicator.
            bool isIf = numofRFSactivetabs == 2;
            if (isIf
                && vtoolbarViews.Contains(FXIViews.RFS_SPOT)
                && vtoolbarViews.Contains(FXIViews.RFS_FORWARD))
            {
                IsVisible = Visibility.Visible;
            }
            else
            {
                IsVisible = Visibility.Collapsed;
            }
        }

        public Visibility IsVisible
        {
            get { return isVisible; }
            // Raises the change notification on every set, even when the value is unchanged.
            private set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public SolidColorBrush LinkColor { get; set; }
    }
}
