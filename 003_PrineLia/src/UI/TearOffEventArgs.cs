/*
 * Event data for tearing a panel off into a detachable window. It holds position, size, window
 * state, size limits, resize mode, view, header, grid row and column, the parent control, and the
 * window and panel involved, which handlers read and set.
 */
using System;
using System.Windows;
using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    public class TearOffEventArgs : EventArgs
    {
        public TearOffEventArgs()
        {
            // New instances default to a resizable window that can't be maximised; every other
            // property keeps its type default until set.
            this.ResizeModeType = ResizeMode.CanResize;
            this.AllowWindowMaximizable = false;
        }

        public Point Location { get; set; }
        public Size WindowSize { get; set; }

        public WindowState DetachWindowState { get; set; }

        public Boolean TearOffState { get; set; }

        public FrameworkElement ParentControl { get; set; }

        public UIElement DetachPanel { get; set; }

        public Double MinWidth { get; set; }

        public Double MinHeight { get; set; }

        public Double MaxWidth { get; set; }

        public Double MaxHeight { get; set; }

        public ResizeMode ResizeModeType { get; set; }

        public FXIViews FXIView { get; set; }

        public String Header { get; set; }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public FXIDetachableWindow Window { get; set; }

        public Boolean AllowWindowMaximizable { get; set; }

        public FXIPanel FXIPanelObj { get; set; }
    }
}
