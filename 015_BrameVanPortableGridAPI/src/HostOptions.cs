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
    CUSTOM,

    /// <summary>
    /// Other names the connection settings (003, 006) use for the hosts above; the settings
    /// window's Staging and Demo point at the London and Tokyo hosts.
    /// </summary>
    Live = LIVE, HOST_LIVE_NY = LIVE,
    LiveLDN = LIVE_LDN, HOST_LIVE_LDN = LIVE_LDN, Staging = LIVE_LDN,
    HOST_LIVE_TYO = LIVE_TYO, Demo = LIVE_TYO,
    HOST_UAT = UAT, Pilot = UAT,
    HOST_DEMO = DEMO, BusinessDemo = DEMO,
    HOST_CUSTOM = CUSTOM, Other = CUSTOM, CUSTOMURL = CUSTOM
  }
}
