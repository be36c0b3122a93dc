// Stand-in for the SHDocVw types (Interop.SHDocVw, "Microsoft Internet Controls") that 016 and 003 use
// and that 003's fragment src/SHDocVw/SHDocVw.cs.cs does not declare. Only the members the code calls.
namespace SHDocVw
{
    /// <summary>Ready state of the browser; PrintPage waits for READYSTATE_COMPLETE.</summary>
    public enum tagREADYSTATE
    {
        READYSTATE_UNINITIALIZED = 0,
        READYSTATE_LOADING = 1,
        READYSTATE_COMPLETE = 4
    }

    /// <summary>Command passed to ExecWB.</summary>
    public enum OLECMDID
    {
        OLECMDID_PRINT = 6
    }

    /// <summary>How ExecWB runs the command.</summary>
    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DONTPROMPTUSER = 2
    }

    /// <summary>The native browser held by 003's browser windows; Application is handed back as a new
    /// window's target, and the windows listen to its new-window and closing requests.</summary>
    public interface WebBrowser
    {
        object Application { get; }
        event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2;
        event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;
        event DWebBrowserEvents2_WindowClosingEventHandler WindowClosing;
    }

    /// <summary>New-window request without the URL (003 OnNewWindowPopup(ref object, ref bool)).</summary>
    public delegate void DWebBrowserEvents2_NewWindow2EventHandler(ref object ppDisp, ref bool Cancel);

    /// <summary>New-window request with flags and URLs (003 OnNewWindowPopup with five parameters).</summary>
    public delegate void DWebBrowserEvents2_NewWindow3EventHandler(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl);
}
