/*
 * Gives the dealing page a fixed size and minimum size chosen by layout type: 1380 by 622 when
 * AppData.CurrentLayout is a CompactOCXLayout, and 1440 by 660 for any other layout. The base
 * constructor calls both overrides, so they run before this class's own construction finishes;
 * they read only constants and AppData, so that order is harmless.
 */
using System.Windows;
using BrameVan.Portable.GlobalData;

namespace PrineLia
{
    public class MarketMakerDealingPageLayoutControl : DealingPageLayoutControl
    {
        private const double COMPACT_VIEW_ASPECT_RATIO_WIDTH = 1380;
        private const double COMPACT_VIEW_ASPECT_RATIO_HEIGHT = 622;

        private const double EXTENDED_VIEW_ASPECT_RATIO_WIDTH = 1440;
        private const double EXTENDED_VIEW_ASPECT_RATIO_HEIGHT = 660;

        /// <summary>
        /// Returning a non-zero size makes the base constructor replace its 1170 by 680 default
        /// with this size.
        /// </summary>
        protected override Size GetAspectRatioSize()
        {
            //motif compact
            if (AppData.CurrentLayout is CompactOCXLayout)
            {
                return new Size(COMPACT_VIEW_ASPECT_RATIO_WIDTH, COMPACT_VIEW_ASPECT_RATIO_HEIGHT);
            }

            //motif extended
            return new Size(EXTENDED_VIEW_ASPECT_RATIO_WIDTH, EXTENDED_VIEW_ASPECT_RATIO_HEIGHT);
        }

        /// <summary>
        /// Replaces the base behaviour, which reads minimums from the layout object. Here the
        /// minimum equals the fixed size, so ViewBoxBorder cannot shrink below it.
        /// </summary>
        public override void UpdateMinSize()
        {
            if (AppData.CurrentLayout is CompactOCXLayout)
            {
                minSize = new Size(COMPACT_VIEW_ASPECT_RATIO_WIDTH, COMPACT_VIEW_ASPECT_RATIO_HEIGHT);

                ViewBoxBorder.MinWidth = minSize.Width;
                ViewBoxBorder.MinHeight = minSize.Height;
                return;
            }

            minSize = new Size(EXTENDED_VIEW_ASPECT_RATIO_WIDTH, EXTENDED_VIEW_ASPECT_RATIO_HEIGHT);

            ViewBoxBorder.MinWidth = minSize.Width;
            ViewBoxBorder.MinHeight = minSize.Height;
        }
    }
}
