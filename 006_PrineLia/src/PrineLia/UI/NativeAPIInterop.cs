namespace PrineLia.UI
{
    /// <summary>
    /// Win32 constants for the window style and system menu calls of the detached windows.
    /// </summary>
    public static class NativeAPIInterop
    {
        public const int GWL_STYLE = -16;
        public const int WS_MAXIMIZEBOX = 0x00010000;
        public const uint SC_CLOSE = 0xF060;
        public const uint MF_GRAYED = 0x00000001;
    }
}

namespace PrineLia.UILib.NativeStructs
{
    /// <summary>
    /// Win32 window message numbers the views' message hooks compare against.
    /// </summary>
    public static class NativeConstants
    {
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_LBUTTONDOWN = 0x0201;
    }
}
