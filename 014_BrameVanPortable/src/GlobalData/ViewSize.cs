namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Width and height of a saved view, in pixels.
    /// </summary>
    public class ViewSize
    {
        public ViewSize()
        {
        }

        public ViewSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// Screen position of a saved view, in pixels.
    /// </summary>
    public class ViewLocation
    {
        public ViewLocation()
        {
        }

        public ViewLocation(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }
}
