/*
 * Shades an area the size of the main window, positioned so it lines up with the window, over the
 * adorned element, and widens the layout clip so the shading is not cut to the element's own
 * bounds. OnRender and GetLayoutClip both take that area from WindowRect, which maps the window's
 * origin into the element's coordinates.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PrineLia.UI
{
    public class LockScreenAdorner :
        Adorner
    {
        private UIElement control;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Control"></param>
        public LockScreenAdorner(UIElement Control)
            : base(Control)
        {
            control = Control;
        }

        /// <summary>
        /// Render
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // If the resource is missing, the brush is null, and a rectangle with neither brush
            // nor pen draws nothing.
            SolidColorBrush brush = Application.Current.Resources["mpLockPaneBackground"] as SolidColorBrush;
            drawingContext.DrawRectangle(brush, null, WindowRect());

            base.OnRender(drawingContext);
        }

        /// <summary>
        /// GetLayoutClip
        /// </summary>
        /// <param name="layoutSlotSize"></param>
        /// <returns></returns>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // The clip is the union of the window area and the element's own slot, and the Nonzero
            // rule fills both.
            return new GeometryGroup()
            {
                FillRule = FillRule.Nonzero,
                // main window
                Children =
                {
                    new RectangleGeometry(WindowRect()),
                    new RectangleGeometry(new Rect(layoutSlotSize))
                }
            };
        }

        /// <summary>
        /// WindowRect
        /// </summary>
        /// <returns></returns>
        private Rect WindowRect()
        {
            if (control == null)
                throw new ArgumentException("Cannot adorn a null control");

            Window window = Application.Current.MainWindow;
            if (window == null)
                throw new ArgumentException("Can't get main window");

            // Make the window rect based on teh control's transform to window
            Point topLeft;
            // TransformToAncestor throws when the main window is not an ancestor of the element.
            GeneralTransform transform = control.TransformToAncestor(window);
            if (transform == null || transform.Inverse == null)
                throw new ArgumentException("no transform to window");

            // Example: an element at (100,50) in the window gives a top-left of (-100,-50), so a
            // rectangle of the window's size drawn from there covers the whole window.
            topLeft = transform.Inverse.Transform(new Point(0, 0));

            Point bottomRight = topLeft;
            bottomRight.Offset(window.ActualWidth, window.ActualHeight);
            return new Rect(topLeft, bottomRight);
        }
    }
}
