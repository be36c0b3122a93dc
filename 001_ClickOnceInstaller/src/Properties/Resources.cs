using System.IO;

namespace ClickOnceInstaller.Properties
{
    /// <summary>
    /// Texts embedded in the installer. Settings is Properties/Settings.txt, the Key|Value lines
    /// AppDetails reads.
    /// </summary>
    static class Resources
    {
        internal static string Settings
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("ClickOnceInstaller.Properties.Settings.txt"))
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
