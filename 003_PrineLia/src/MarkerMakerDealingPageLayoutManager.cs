/*
 * Adapts the dealing-page layout for the market-maker page. The base constructor calls the
 * overridden CreateLayoutControl, so the FixedPage hosts a MarketMakerDealingPageLayoutControl.
 * The overridden fixed-region width lets ComputeLayout give that control nearly the whole viewport
 * width. UpdateLayout takes the view box's actual size as the board column and row size, gives the
 * blotter the rest of the viewport height, and then sets the workspace panel's minimum size from
 * the current layout type. Scroll bars are disabled while this runs and set back to Auto at the
 * end.
 */
using BrameVan.Portable.GlobalData;
using System.Windows.Controls;
using System.Windows;

namespace PrineLia
{
    class MarkerMakerDealingPageLayoutManager : DealingPageLayoutManager
    {
        /// <summary>
        /// This value is returned by the override below, and ComputeLayout subtracts it from the
        /// viewport width. UpdateLayout also subtracts it from the viewport height when it sizes
        /// the blotter.
        /// </summary>
        private const double mmDealingWorkSpaceFixedRegionWidth = 8d ;

        private const double COMPACT_VIEW_MIN_WIDTH = 1380;
        private const double COMPACT_VIEW_MIN_HEIGHT = 822;
        private const double EXTENDED_VIEW_MIN_WIDTH = 1440;
        private const double EXTENDED_VIEW_MIN_HEIGHT = 900;

        public MarkerMakerDealingPageLayoutManager(DealingPageControl DealingPageControlObj)
            : base (DealingPageControlObj)
        {
        }

        /// <summary>
        /// Create dealing page layout control.
        /// </summary>
        protected override void CreateLayoutControl() 
        {
            dealingPageLayoutControl = new MarketMakerDealingPageLayoutControl();
        }

        /// <summary>
        /// Updates layout.
        /// </summary>
        public override void UpdateLayout() 
        {
            dealingPageControl.dealingWindowScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            dealingPageControl.dealingWindowScrollViewer.VerticalScrollBarVisibility   = ScrollBarVisibility.Disabled;

            ComputeLayout();
            dealingPageControl.fxBoardFullBookColumn.Width = new GridLength(dealingPageLayoutControl.ViewBoxBoardFullBook.ActualWidth);
            dealingPageControl.fxBoardRow.Height = new GridLength(dealingPageLayoutControl.ViewBoxBoardFullBook.ActualHeight);
            // Unlike the base class, the board size is not raised to the control's minimum size.
            // Example: a viewport height of 700 and a board height of 500 give 700 - 500 - 8 =
            // 192, which the check below raises to 240.
            double blotterHeight = dealingPageControl.dealingWindowScrollViewer.ViewportHeight - dealingPageLayoutControl.ViewBoxBoardFullBook.ActualHeight - mmDealingWorkSpaceFixedRegionWidth;
            if (blotterHeight < BLOTTER_MIN_HEIGHT)
            {
                blotterHeight = BLOTTER_MIN_HEIGHT;
            }
            dealingPageControl.blotterRow.Height = new GridLength(blotterHeight);

            // Only a CompactOCXLayout gets the compact minimums. Any other layout, including a
            // null CurrentLayout (for which `is` is false), gets the extended ones.
            if (AppData.CurrentLayout is CompactOCXLayout) 
            {
                dealingPageControl.dealingWorkspacePanel.MinWidth = COMPACT_VIEW_MIN_WIDTH;
                dealingPageControl.dealingWorkspacePanel.MinHeight = COMPACT_VIEW_MIN_HEIGHT;
            }
            else 
            {
                dealingPageControl.dealingWorkspacePanel.MinWidth = EXTENDED_VIEW_MIN_WIDTH;
                dealingPageControl.dealingWorkspacePanel.MinHeight = EXTENDED_VIEW_MIN_HEIGHT;
            }
            dealingPageControl.dealingWindowScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            dealingPageControl.dealingWindowScrollViewer.VerticalScrollBarVisibility   = ScrollBarVisibility.Auto;
        }

        /// <summary>
        /// Gets fixed regions width.
        /// </summary>
        protected override double DealingWorkSpaceFixedRegionWidth
        {
            get
            {
                return mmDealingWorkSpaceFixedRegionWidth;
            }
        }
    }
}
