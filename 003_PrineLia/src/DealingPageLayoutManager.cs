using System.Windows.Documents;
using System.Windows;

namespace PrineLia
{
    /// <summary>
    /// Manages the layout of the dealing page.
    /// </summary>
    class DealingPageLayoutManager
    {
        //Spacings and paddings in fx.ignite Rates and Orders browser view
        private const double dealingWorkSpaceFixedRegionWidth = 424d; //two borders of 11, two margins of 5 and 5, compact view quote panel size, spacing for OrderView(General part plus padding)
        /// <summary>
        /// Height of the fixed parts subtracted from the viewport before the layout control is
        /// sized.
        /// </summary>
        private const double dealingWorkSpaceFixedRegionHeight = 250d; //two borders, 0 margins and compact view height + 8 (same as fxboard row height)

        //Restrict the FXBoard or Blotter height minimum to min row height
        protected const double BLOTTER_MIN_HEIGHT = 240;

        /// <summary>
        /// Fixed page class.
        /// </summary>
        protected FixedPage delaingPageLayout;

        /// <summary>
        /// Dealing page control.
        /// </summary>
        protected DealingPageControl dealingPageControl;

        /// <summary>
        /// Dealing page layout control.
        /// </summary>
        protected DealingPageLayoutControl dealingPageLayoutControl ;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="DealingPageControlObj">Dealing page control.</param>
        public DealingPageLayoutManager(DealingPageControl DealingPageControlObj)
        {
            dealingPageControl = DealingPageControlObj;
            CreateLayoutControl();
            //Add the dealing layout control in the FixedPage, which inturn is embedded in a DocumentViewer in the Dealing Page.
            delaingPageLayout = new FixedPage();
            delaingPageLayout.Children.Add(dealingPageLayoutControl);        
        }
        
        /// <summary>
        /// Gets minimum size required for fxboard and fullbook.
        /// </summary>
        public Size FXBoardFullBookMinSize 
        { 
            get 
            {
                return dealingPageLayoutControl.GetMinSize(); 
            } 
        }

        /// <summary>
        /// Gets Blotter min height.
        /// </summary>
        public double BlotterMinHeight
        {
            get 
            {
                return BLOTTER_MIN_HEIGHT;
            }
        }

        /// <summary>
        /// Updates layout.
        /// </summary>
        public virtual void UpdateLayout()
        {
            //Reduce the document viewer dimensions to page width and height by the factor such that the whole page is viewable in the visual.
            ComputeLayout();

            // Each dimension uses the larger of the minimum size and the rendered view box, so the
            // board is never sized below its minimum.
            var fxboardFullBookWidth = FXBoardFullBookMinSize.Width;
            if (dealingPageLayoutControl.ViewBoxBoardFullBook.ActualWidth > fxboardFullBookWidth)
            {
                fxboardFullBookWidth = dealingPageLayoutControl.ViewBoxBoardFullBook.ActualWidth;
            }

            var fxboardFullBookHeight = FXBoardFullBookMinSize.Height;
            if (dealingPageLayoutControl.ViewBoxBoardFullBook.ActualHeight > fxboardFullBookHeight)
            {
                fxboardFullBookHeight = dealingPageLayoutControl.ViewBoxBoardFullBook.ActualHeight;
            }

            dealingPageControl.fxBoardFullBookColumn.Width = new GridLength(fxboardFullBookWidth);
            dealingPageControl.fxBoardRow.Height = new GridLength(fxboardFullBookHeight);

            // The blotter gets what remains of the viewport below the board. For example, 900 -
            // 400 - 10 - 10 = 480. It is clamped to 240 so the blotter stays usable on small
            // viewports.
            var blotterHeight = dealingPageControl.dealingWindowScrollViewer.ViewportHeight - fxboardFullBookHeight - 
                dealingPageControl.ContentArea.Margin.Top - dealingPageControl.ContentArea.Margin.Bottom;
            if(blotterHeight < BLOTTER_MIN_HEIGHT)
            {
                blotterHeight = BLOTTER_MIN_HEIGHT;
            }

            dealingPageControl.blotterRow.Height = new GridLength(blotterHeight);
        }

        /// <summary>
        /// Updates window min size.
        /// </summary>
        public void UpdateWindowMinSize()
        {
            dealingPageLayoutControl.UpdateMinSize();
            UpdateLayout();
        }

        /// <summary>
        /// Sizes the layout control to the viewport minus the fixed regions. For example, a 1600
        /// wide viewport leaves 1600 - 424 = 1176.
        /// </summary>
        protected void ComputeLayout()
        {
            //Reduce the page width and height by the factor, such that only vertical or only horizontal scroll will happen.
            //Page width and height are min size.
            delaingPageLayout.Width = dealingPageControl.DealingWorkSpaceWidth;
            delaingPageLayout.Height = dealingPageControl.DealingWorkSpaceHeight;

            double availableWidh = dealingPageControl.dealingWindowScrollViewer.ViewportWidth - DealingWorkSpaceFixedRegionWidth;
            double availableHeight = dealingPageControl.dealingWindowScrollViewer.ViewportHeight - dealingWorkSpaceFixedRegionHeight;
            // When the viewport is smaller than the fixed regions, the earlier control size is
            // kept, so no zero or negative size is ever set.
            if (availableWidh <= 0 || availableHeight <= 0)
            {
                return;
            }
            dealingPageLayoutControl.Width = availableWidh;
            dealingPageLayoutControl.Height = availableHeight;

            //Measure and arrange for every update
            var docSize = new Size(delaingPageLayout.Width, delaingPageLayout.Height);
            // Measure and Arrange run explicitly because the FixedPage is not hosted where the
            // normal layout pass would reach it.
            delaingPageLayout.Measure(docSize);
            delaingPageLayout.Arrange(new Rect(new Point(), docSize));

            //Update layout is must for proper rendering in adobe reader
            delaingPageLayout.UpdateLayout();
        }

        /// <summary>
        /// Create dealing page layout control.
        /// </summary>
        protected virtual void CreateLayoutControl() 
        {
            dealingPageLayoutControl = new DealingPageLayoutControl();
        }

        /// <summary>
        /// Gets fixed regions width.
        /// </summary>
        protected virtual double DealingWorkSpaceFixedRegionWidth
        {
            get
            {
                return dealingWorkSpaceFixedRegionWidth;
            }
        }
    }
}
