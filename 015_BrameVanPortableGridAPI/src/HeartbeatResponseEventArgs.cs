using System;

namespace BrameVan.Portable.GridAPI
{
  /// <summary>
  /// Event arguments carrying the latency measured for a heartbeat
  /// </summary>
  public class HeartbeatResponseEventArgs : EventArgs
  {
    /// <summary>
    /// Measured latency
    /// </summary>
    public long Latency { get; set; }
  }
}
