/*
 * Event data that wraps one LoginResponse for a login result.
 */
using System;

namespace BrameVan.Portable.GridAPI
{
    public class LoginResponseEventArgs : EventArgs
    {
        public LoginResponse LoginResponseObj { get; set; }        
    }
}
