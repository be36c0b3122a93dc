/*
 * Contract for a window that hosts detachable view content. It exposes the hosted panel, its row
 * and column indexes, header text, view kind and content height. It also lets callers remove
 * content, switch trading on or off, and reapply the theme.
 */
using System.Windows;

using BrameVan.Portable.GlobalData;

namespace BrameVan
{
    public interface IDetachableWindow
    {
        void RemoveContent();

        void DisableTrading();
        void EnableTrading();

        void ApplyTheme();

        string HeaderText { get; set; }

        BrameVan.Portable.GlobalData.FXIViews FXIView { get; set; }

        int RowIndex { get; set; }
        int ColumnIndex { get; set; }

        UIElement DetachedPanel { get; set; }

        double ContentHeight { get; }
    }
}
