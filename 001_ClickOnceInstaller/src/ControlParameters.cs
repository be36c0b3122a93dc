/*
 * Holds the settings parsed from the command line: mode flags, log file path, and proxy host, port
 * and credentials. Empty or false means the switch was not given.
 */
namespace ClickOnceInstaller
{
    public class ControlParameters
    {
        public bool SilentMode = false;
        public bool DisplayHelp = false;
        public string LogFile = string.Empty;
        public string ProxyHost = string.Empty;
        public int ProxyPort = 0;
        public string ProxyUser = string.Empty;
        public string ProxyPwd = string.Empty;
        public bool DisplayDetails = false;
        public bool BasicUI = false;
    }
}
