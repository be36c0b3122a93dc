using System;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// The server ended the session (forced logout, FL push); Reason is its stated reason.
    /// </summary>
    public class SessionDisconnectionEventArgs : EventArgs
    {
        public SessionDisconnectionEventArgs(string Reason)
        {
            this.Reason = Reason;
        }

        public string Reason { get; private set; }
    }
}
