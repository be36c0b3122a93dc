namespace BrameVan.Portable.GridAPI
{
  /// <summary>
  /// Enumeration to specify the platform (Live/Test) being connected to
  /// </summary>
  public enum HostOptions
  {
    /// <summary>
    /// Points to the NY location LIVE host
    /// </summary>
    LIVE,

    /// <summary>
    /// Points to the LON location LIVE host
    /// </summary>
    LIVE_LDN,

    /// <summary>
    /// Points to the TYO location LIVE host
    /// </summary>
    LIVE_TYO,

    /// <summary>
    /// Points to the UAT host
    /// </summary>
    UAT,

    /// <summary>
    /// Points to the UAT demo host
    /// </summary>
    DEMO,

    /// <summary>
    /// Points to the CUSTOM host
    /// </summary>
    CUSTOM
  }
}
