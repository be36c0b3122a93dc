namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// Represents the OCX layout types
    /// </summary>
    public enum OCXLayoutTypes
    {
        Extended,
        Compact,
        // Other names the upper parts use for the members above.
        VERTICAL = Extended,
        CompactView = Compact,
        StandardView = Extended,
        Full = Extended
    }

    /// <summary>
    /// Factory class and collection class for OCX layout types. 
    /// This will return the OCX layout of the requested type.
    /// </summary>
    public class OCXLayouts
    {
        /// <summary>
        /// Cached instances, created lazily and shared by every caller.
        /// </summary>
        static private OCXLayout extendedLayout;

        static private OCXLayout compactLayout;

        /// <summary>
        /// Gets the required component layout
        /// </summary>
        /// <param name="LayoutType">Required layout type</param>
        /// <returns>OCXLayout object of the requested type</returns>
        static public OCXLayout GetLayout(OCXLayoutTypes LayoutType)
        {
            // Values outside the two enum members fall through and return null.
            OCXLayout requiredLayout = null;
            switch (LayoutType)
            {
                case OCXLayoutTypes.Extended:
                    // Lazy creation with no locking: two threads calling at the same time may each
                    // build an instance, but either one holds the same values.
                    if (extendedLayout == null)
                    {
                        extendedLayout = new ExtendedOCXLayout();
                    }
                    requiredLayout = extendedLayout;
                    break;
                case OCXLayoutTypes.Compact:
                    if (compactLayout == null)
                    {
                        compactLayout = new CompactOCXLayout();
                    }
                    requiredLayout = compactLayout;
                    break;
            }
            return requiredLayout;
        }
    }

    /// <summary>
    /// Abstract class to hold the layout settings
    /// </summary>
    /// <remarks>
    /// This class has common variables and getter properties
    /// And each layout type extendes this abstract class and sets the predefined values
    /// </remarks>
    public abstract class OCXLayout
    {
        #region Constants
        /// <summary>Constant for defining the minimum width required to display all the OCX components</summary>
        public const int MIN_WIDTH_FOR_EXTENDED_LAYOUT = 1500;
        /// <summary>Constant for defining the minimum height required to display all the OCX components</summary>
        public const int MIN_HEIGHT_FOR_EXTENDED_LAYOUT = 1000;
        #endregion Constants

        #region Layout Types

        /// <summary>
        /// Only the compact layout overrides this to true.
        /// </summary>
        public virtual bool OrderEntryPanelMaxHeightRestricted
        {
            get { return false; }
        }

        /// <summary>
        /// Infinity means no limit; the compact layout sets 444.
        /// </summary>
        public double OrderEntryPanelDefaultMaxHeight
        {
            get { return ORDER_ENTRY_DEFAULT_MAX_HEIGHT; }
        }

        public OCXLayoutTypes OCXLayoutType
        {
            get { return layoutType; }
        }
        #endregion Layout Types

        #region Get Properties
        public int MainWindowMinWidth
        {
            get { return MAIN_WINDOW_MIN_WIDTH; }
        }
        public int MainWindowMinHeight
        {
            get { return MAIN_WINDOW_MIN_HEIGHT; }
        }
        public int MainWindowMinWidthWhenPanelsDetachable
        {
            get { return MAIN_WINDOW_MIN_WIDTH_WHEN_PANELS_DETACHABLE; }
        }
        public int MainWindowMinHeightWhenPanelsDetachable
        {
            get { return MAIN_WINDOW_MIN_HEIGHT_WHEN_PANELS_DETACHABLE; }
        }

        public int DealingPageControlMinWidth
        {
            get { return DEALING_PAGE_CONTROL_MIN_WIDTH; }
        }
        public int DealingPageControlMinHeight
        {
            get { return DEALING_PAGE_CONTROL_MIN_HEIGHT; }
        }

        public int DealingPageLayoutControlMinWidth
        {
            get { return DEALING_PAGE_LAYOUT_CONTROL_MIN_WIDTH; }
        }
        public int DealingPageLayoutControlMinHeight
        {
            get { return DEALING_PAGE_LAYOUT_CONTROL_MIN_HEIGHT; }
        }

        public int TradingWindowRowCount
        {
            get { return TRADING_WINDOW_ROW_COUNT; }
        }

        public int TradingWindowColumnCount
        {
            get { return TRADING_WINDOW_COLUMN_COUNT; }
        }
        #endregion Get Properties

        #region Protected Member Variables
        /// <summary>Variable to store the minimum width for the main window when Extended layout is selected</summary>
        protected int MAIN_WINDOW_MIN_WIDTH;
        /// <summary>Variable to store the minimum height for the main window when Extended layout is selected</summary>
        protected int MAIN_WINDOW_MIN_HEIGHT;
        /// <summary>Variable to store the minimum width for the main window when Compact layout is selected and panels are open</summary>
        protected int MAIN_WINDOW_MIN_WIDTH_WHEN_PANELS_DETACHABLE;
        /// <summary>Variable to store the minimum height for the main window when Compact layout is selected and panels are open</summary>
        protected int MAIN_WINDOW_MIN_HEIGHT_WHEN_PANELS_DETACHABLE;

        /// <summary>Variable to store the minimum width for the dealing page control when Extended layout is selected</summary>
        protected int DEALING_PAGE_CONTROL_MIN_WIDTH;
        /// <summary>Variable to store the minimum height for the dealing page control when Extended layout is selected</summary>
        protected int DEALING_PAGE_CONTROL_MIN_HEIGHT;

        /// <summary>Variable to store the minimum width for the dealing page layout control when Extended layout is selected</summary>
        protected int DEALING_PAGE_LAYOUT_CONTROL_MIN_WIDTH;
        /// <summary>Variable to store the minimum height for the dealing page layout control when Extended layout is selected</summary>
        protected int DEALING_PAGE_LAYOUT_CONTROL_MIN_HEIGHT;

        /// <summary>Variable to store the trading window row count for the default trading window when Extended layout is selected</summary>
        protected int TRADING_WINDOW_ROW_COUNT;
        /// <summary>Variable to store the trading window column count for the default trading window when Extended layout is selected</summary>
        protected int TRADING_WINDOW_COLUMN_COUNT;

        /// <summary>Variable to store the Ocx layout type</summary>
        protected OCXLayoutTypes layoutType;

        /// <summary>Variable to store the default maximum height of the order entry panel</summary>
        protected double ORDER_ENTRY_DEFAULT_MAX_HEIGHT = double.PositiveInfinity;
        #endregion Protected Member Variables
    }

    /// <summary>
    /// Extended Ocx Layout Settings
    /// </summary>
    public class ExtendedOCXLayout : OCXLayout
    {
        /// <summary>
        /// Constructor for Ocx Layout Settings
        /// </summary>
        public ExtendedOCXLayout()
        {
            // Extended sizes: the dealing page needs 1260x796, and the trading area holds a 2x2
            // grid of windows.
            MAIN_WINDOW_MIN_WIDTH = 570;
            MAIN_WINDOW_MIN_HEIGHT = 460;
            MAIN_WINDOW_MIN_WIDTH_WHEN_PANELS_DETACHABLE = 570;
            MAIN_WINDOW_MIN_HEIGHT_WHEN_PANELS_DETACHABLE = 460;

            DEALING_PAGE_CONTROL_MIN_WIDTH = 1260;
            DEALING_PAGE_CONTROL_MIN_HEIGHT = 796;

            DEALING_PAGE_LAYOUT_CONTROL_MIN_WIDTH = 1040;
            DEALING_PAGE_LAYOUT_CONTROL_MIN_HEIGHT = 642;

            TRADING_WINDOW_ROW_COUNT = 2;
            TRADING_WINDOW_COLUMN_COUNT = 2;

            layoutType = OCXLayoutTypes.Extended;
        }
    }

    /// <summary>
    /// Compact Ocx Layout Settings
    /// </summary>
    public class CompactOCXLayout : OCXLayout
    {
        /// <summary>
        /// Constructor for Compact Ocx Layout Settings
        /// </summary>
        public CompactOCXLayout()
        {
            // Compact sizes: the dealing page needs 700x500, and the trading area holds a single
            // window.
            MAIN_WINDOW_MIN_WIDTH = 560;
            MAIN_WINDOW_MIN_HEIGHT = 450;
            MAIN_WINDOW_MIN_WIDTH_WHEN_PANELS_DETACHABLE = 560;
            MAIN_WINDOW_MIN_HEIGHT_WHEN_PANELS_DETACHABLE = 450;

            DEALING_PAGE_CONTROL_MIN_WIDTH = 700;
            DEALING_PAGE_CONTROL_MIN_HEIGHT = 500;

            DEALING_PAGE_LAYOUT_CONTROL_MIN_WIDTH = 570;
            DEALING_PAGE_LAYOUT_CONTROL_MIN_HEIGHT = 348;

            TRADING_WINDOW_ROW_COUNT = 1;
            TRADING_WINDOW_COLUMN_COUNT = 1;

            // Caps the order entry panel at 444 in the compact layout;
            // OrderEntryPanelMaxHeightRestricted tells callers that the cap applies.
            ORDER_ENTRY_DEFAULT_MAX_HEIGHT = 444;

            layoutType = OCXLayoutTypes.Compact;
        }

        public override bool OrderEntryPanelMaxHeightRestricted
        {
            get
            {
                return true;
            }
        }
    }
}
