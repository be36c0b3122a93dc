/*
 * Copies the current culture into the UI culture on construction, then at startup splits the first
 * activation data string on commas and stores the text after the colon of any "/p" part as
 * AppData's command-line password, ignoring errors.
 */
using System.Threading;
using BrameVan.Portable.GlobalData;
using System;
using System.Linq;

namespace FXIProDesktopApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        public App()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Done in the constructor so resource lookups follow the current culture before
            // startup runs.
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);

            try
            {
                // Without activation arguments or data, startup returns and the password keeps its
                // existing value.
                if (AppDomain.CurrentDomain.SetupInformation.ActivationArguments == null)
                    return;

                if (AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData == null ||
                    AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData.Length == 0)
                    return;

                string paramString = AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData[0];

                var parts = paramString.Split(',').ToList();
                for (int i = 0; i < parts.Count; i++)
                {
                    var part = parts[i];
                    
                    // Check for password
                    if (part.StartsWith("/p"))
                    {
                        try
                        {
                            // "/p:abc" yields "abc". A part without a colon throws, and the empty
                            // catch swallows it. A later "/p" part overwrites an earlier one.
                            AppData.CommandLinePassword = part.Split(':')[1];
                        }
                        catch { }
                    }
                }
            }
            catch
            { }
        }
    }
}
