/*
 * Sizes the ViewBoxBorder element inside this control. The constructor sets a fixed width and
 * height, which is 1170 by 680 unless a subclass's GetAspectRatioSize returns a size with both
 * sides non-zero. It then applies a minimum width and height taken from the current layout in
 * AppData.
 */
using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.GlobalData;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for DealingPageLayoutControl.xaml
    /// </summary>
    public partial class DealingPageLayoutControl : UserControl
    {
        /// <summary>
        /// Default fixed size for ViewBoxBorder. It is replaced in the constructor only when
        /// GetAspectRatioSize returns non-zero width and height.
        /// </summary>
        protected Size size = new Size(1170, 680);
        protected Size minSize = new Size(585, 340);

        public DealingPageLayoutControl()
        {
            InitializeComponent();

            Size aspectRatioSize = GetAspectRatioSize();

            if(aspectRatioSize.Width != 0 && aspectRatioSize.Height != 0)
            {
                size = aspectRatioSize;
            }

            UpdateSize();
            UpdateMinSize();
        }

        /// <summary>
        /// Stores NewSize and then calls the virtual parameterless overload, which assigns minSize
        /// again before applying it to ViewBoxBorder.
        /// </summary>
        public void UpdateMinSize(Size NewSize)
        {
            minSize = NewSize;
            UpdateMinSize();
        }

        public virtual void UpdateMinSize()
        {
            minSize = new Size(
                                    AppData.CurrentLayout.DealingPageLayoutControlMinWidth,
                                    AppData.CurrentLayout.DealingPageLayoutControlMinHeight);


            ViewBoxBorder.MinWidth = minSize.Width;
            ViewBoxBorder.MinHeight = minSize.Height;
        }

        public Size GetMinSize()
        {
            return minSize;
        }

        private void UpdateSize()
        {
            ViewBoxBorder.Width = size.Width;
            ViewBoxBorder.Height = size.Height;
        }

        /// <summary>
        /// Returning 0 by 0 tells the constructor to keep the default size. Subclasses override
        /// this to supply their own size.
        /// </summary>
        protected virtual Size GetAspectRatioSize()
        {
            return new Size(0, 0);
        }
    }
}
