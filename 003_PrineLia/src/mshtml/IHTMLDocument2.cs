// Interop declaration of mshtml; built in the IE interop stand-in (stubs/IEInterop), which declares
// IHTMLDocument. [TypeIdentifier] is dropped: a referenced assembly's TypeIdentifier types are hidden from C#.
using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// COM interop type; the GUID must match the COM interface for the cast to succeed.
    /// </summary>
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        /// <summary>
        /// DispId must match the COM method; runs editing commands on the document.
        /// </summary>
        [DispId(1065)]
        bool execCommand([In] [MarshalAs(UnmanagedType.BStr)] string cmdID, [In] [DefaultParameterValue(false), Optional] bool showUI, [In] [MarshalAs(UnmanagedType.Struct), Optional] object value);
    }
}
