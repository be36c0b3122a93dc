namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Various schemes supported for for HTTP connection.
    /// </summary>
    public enum HttpSchems
    {
        /// <summary>HTTPS</summary>
        Https,
        /// <summary>HTTP</summary>
        Http
    }
}
