/*
 * Carries the page the user chose as a PageNames value, fixed at construction and exposed
 * read-only.
 */
using System;

namespace PrineLia
{
    public class PageSelectionEventArgs : EventArgs
    {
        private PageNames pageNameSelected;

        public PageSelectionEventArgs(PageNames SelectedPageName)
        {
            pageNameSelected = SelectedPageName;
        }

        public PageNames SelectedPage
        {
            get { return pageNameSelected; }
        }
    }
}
