/*
 * Holds the server name as a static setting, which AppFileInfoHelper reads when it builds file
 * names.
 */
namespace BrameVan.Portable.GlobalData
{
    public class ServerInfo
    {
        public static string ServerName { get; set; }
    }
}
