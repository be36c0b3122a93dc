using System;
using System.IO;

namespace ClickOnceInstaller
{
    static class AppShortcutUtils
    {
        /// <summary>
        /// Runs after a successful install. Removes the shortcuts of the replaced application
        /// ShortcutToDelete (Desktop and Start menu folder Company), and copies the Start menu
        /// shortcut Company\AppName of the new install to the Desktop when none is there, since
        /// the interactive installer starts the application from the Desktop one.
        /// </summary>
        public static void UpdateAppShortcuts(string AppName, string ShortcutToDelete, string Company)
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string programs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), Company);

            // An empty name, or the new application's own name, is not deleted.
            if ((ShortcutToDelete != null) && (ShortcutToDelete != string.Empty) && (ShortcutToDelete != AppName))
            {
                foreach (string folder in new string[] { desktop, programs })
                {
                    string oldShortcut = Path.Combine(folder, ShortcutToDelete + ".appref-ms");
                    if (File.Exists(oldShortcut))
                        File.Delete(oldShortcut);
                }
            }

            string startShortcut = Path.Combine(programs, AppName + ".appref-ms");
            string desktopShortcut = Path.Combine(desktop, AppName + ".appref-ms");
            if (!File.Exists(desktopShortcut) && File.Exists(startShortcut))
                File.Copy(startShortcut, desktopShortcut);
        }
    }
}
