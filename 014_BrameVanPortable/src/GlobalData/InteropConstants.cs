/*
 * Win32 window-message, window-style, system-menu and command values, kept as plain integers under
 * their Win32 header names. MF_BYCOMMAND and MF_ENABLED are both zero, so adding either one to a
 * flag mask leaves the mask unchanged.
 */
using System;

namespace BrameVan.Portable.GlobalData
{
    public class InteropConstants
    {
        public const int WM_EXITSIZEMOVE = 0x0232;

        public const int WS_MAXIMIZEBOX = 0x10000;
        public const int WS_MINIMIZEBOX = 0x20000;

        public const Int32 WM_NCLBUTTONDBLCLK = 0xA3;
        public const Int32 GWL_STYLE = -16;
        public const int WS_SYSMENU = 0x80000;

        public const uint MF_BYCOMMAND = 0x00000000;
        public const uint MF_GRAYED = 0x00000001;
        public const uint MF_ENABLED = 0x00000000;

        public const uint SC_CLOSE = 0xF060;

        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_NCLBUTTONDOWN = 0xa1;

        public const int WM_KEYUP = 0x0101;
        
    }
}
