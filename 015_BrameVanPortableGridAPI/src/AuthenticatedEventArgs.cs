using System;

namespace BrameVan.Portable.GridAPI
{
  /// <summary>
  /// Event arguments carrying the outcome of the authentication
  /// </summary>
  public class AuthenticatedEventArgs : EventArgs
  {
    /// <summary>
    /// Indicates whether the authentication has succeeded
    /// </summary>
    public bool IsSuccessful { get; set; }
  }
}
