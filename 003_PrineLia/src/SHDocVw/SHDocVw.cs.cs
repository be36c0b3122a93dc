// Interop declaration of SHDocVw; built in the IE interop stand-in (stubs/IEInterop), which
// declares the rest. [TypeIdentifier] is dropped: a referenced assembly's TypeIdentifier types are hidden from C#.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// Setting Cancel to true stops the browser window from closing.
    /// </summary>
    public delegate void DWebBrowserEvents2_WindowClosingEventHandler([In] bool IsChildWindow, [In, Out] ref bool Cancel);
}
