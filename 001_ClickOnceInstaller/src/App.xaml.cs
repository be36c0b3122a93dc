/*
 * Starts the installer by parsing command-line switches into a ControlParameters object, then
 * choosing one of four paths: show usage text, show installer details, run silently, or open the
 * interactive window. ReadArguments must run first because OnStartup branches on the flags it
 * sets. In silent mode the parameters go to SilentInstaller, whose InstallationComplete event
 * closes the Logger and shuts the application down. Otherwise they are handed to MainForm through
 * its static ControlParams setter before normal startup continues.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;


namespace ClickOnceInstaller
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        // Fields
        ControlParameters controlParameters = null;

        // Methods
        protected override void OnStartup(StartupEventArgs e)
        {
            ReadArguments(e.Args);
            // Help takes priority: if parsing failed or /help was given, details and install are
            // skipped even when /details or /q were also passed.
            if (controlParameters.DisplayHelp)
            {
                DisplayHelp();
                // MessageBox.Show blocks until the user dismisses it, so the application ends only
                // after the message has been read.
                Application.Current.Shutdown();
            }
            else if (controlParameters.DisplayDetails)
            {
                DisplayDetails();
                Application.Current.Shutdown();
            }
            else
            {
                // MainForm keeps these in a static field, so they must be set before any MainForm
                // is created or its Install runs.
                MainForm.ControlParams = controlParameters;
                if (controlParameters.SilentMode)
                {
                    // MainForm's constructor reads HideWindow, so it must be set before the window
                    // is built for the window to start hidden.
                    MainForm.HideWindow = true;
                    // The silent install starts before base.OnStartup, and
                    // OnSilentInstallationComplete shuts the application down when it finishes.
                    RunInSilentMode();
                }
                base.OnStartup(e);
            }
        }

        /// <summary>
        /// Joins all arguments into one string and splits it again on '/', so each switch and its
        /// value become one token. Arguments that do not start with '/' get a '|' prefix, which
        /// marks them as the value of the switch before them. Example: {"/log", "setup.log", "/Q"}
        /// becomes "/log|setup.log/Q". That splits into "", "log|setup.log" and "Q", giving LogFile
        /// = setup.log and SilentMode = true.
        /// </summary>
        private void ReadArguments(string[] Args)
        {
            controlParameters = new ControlParameters();
            // With no arguments every setting keeps its default, so DisplayHelp stays false and
            // the interactive window opens.
            if (((Args != null) && (Args.Length != 0)))
            {
                // Set on any parse problem and copied into DisplayHelp at the end, so bad input
                // shows the usage text instead of installing.
                bool flag = false;
                // The allowed switch names; names are compared after ToUpper, so switches are
                // case-insensitive.
                string[] strArray = new string[] { "HELP", "Q", "LOG", "PROXY", "PROXYUSER", "PROXYPWD", "DETAILS", "B" };
                string str = string.Empty;
                for (int i = 0; i < Args.Length; i++)
                {
                    string str2 = Args[i];
                    if (!str2.StartsWith("/"))
                    {
                        str2 = "|" + str2;
                    }
                    str = str + str2;
                }
                try
                {
                    string[] strArray2 = str.Split(new char[] { '/' });
                    foreach (string str3 in strArray2)
                    {
                        // Skips the empty token that the leading '/' produces before the first
                        // switch.
                        if ((str3 != null) && (str3 != string.Empty))
                        {
                            string[] strArray3 = str3.Split(new char[] { '|' });
                            string str4 = strArray3[0].ToUpper();
                            // An unknown name stops parsing at once. A first argument without '/'
                            // also lands here: "foo" becomes "|foo", whose name part is empty.
                            if (!Enumerable.Contains<string>(strArray, str4))
                            {
                                flag = true;
                                break;
                            }
                            switch (str4)
                            {
                                case "HELP":
                                    {
                                        flag = true;
                                        break;
                                    }
                                case "Q":
                                    {
                                        controlParameters.SilentMode = true;
                                        break;
                                    }
                                case "LOG":
                                    {
                                        // When the switch has no value, strArray3[1] throws
                                        // IndexOutOfRangeException; the catch turns that into a
                                        // help request.
                                        try
                                        {
                                            controlParameters.LogFile = strArray3[1];
                                        }
                                        catch
                                        {
                                            flag = true;
                                        }
                                        break;
                                    }
                                case "PROXY":
                                    {
                                        try
                                        {
                                            string str5 = strArray3[1];
                                            // Expects host:port, so "proxyserver:808" gives
                                            // ProxyHost proxyserver and ProxyPort 808. A missing
                                            // colon or a non-numeric port throws and shows help.
                                            string[] strArray4 = str5.Split(new char[] { ':' });
                                            controlParameters.ProxyHost = strArray4[0];
                                            controlParameters.ProxyPort = int.Parse(strArray4[1]);
                                        }
                                        catch
                                        {
                                            flag = true;
                                        }
                                        break;
                                    }
                                case "PROXYUSER":
                                    {
                                        try
                                        {
                                            controlParameters.ProxyUser = strArray3[1];
                                        }
                                        catch
                                        {
                                            flag = true;
                                        }
                                        break;
                                    }
                                case "PROXYPWD":
                                    {
                                        try
                                        {
                                            controlParameters.ProxyPwd = strArray3[1];
                                        }
                                        catch
                                        {
                                            flag = true;
                                        }
                                        break;
                                    }
                                case "DETAILS":
                                    {
                                        controlParameters.DisplayDetails = true;
                                        break;
                                    }
                                case "B":
                                    {
                                        // /b also implies silent mode, and it sets BasicUI.
                                        // SilentInstaller then shows a splash screen and launches
                                        // an existing install instead of downloading again.
                                        controlParameters.SilentMode = true;
                                        controlParameters.BasicUI = true;
                                        break;
                                    }
                            }

                            // Stops at the first switch that asked for help or failed to parse, so
                            // later switches are not read.
                            if (flag)
                            {
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    // Any other exception while parsing also falls back to showing help.
                    flag = true;
                }
                controlParameters.DisplayHelp = flag;
            }
        }

        /// <summary>
        /// Subscribes before calling Install because SilentInstaller can raise the event
        /// synchronously, for example when starting the install throws or BasicUI finds the app
        /// already installed.
        /// </summary>
        private void RunInSilentMode()
        {
            SilentInstaller.InstallationComplete += new EventHandler(OnSilentInstallationComplete);
            SilentInstaller.Install(controlParameters);
        }

        /// <summary>
        /// Runs when SilentInstaller reports completion, whether the install succeeded or failed.
        /// It closes the Logger first, then ends the application.
        /// </summary>
        private void OnSilentInstallationComplete(object sender, EventArgs e)
        {
            Logger.Close();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Builds the usage text for the switches and shows it in a blocking message box; it runs
        /// when parsing set DisplayHelp.
        /// </summary>
        private void DisplayHelp()
        {
            string msg;
            msg = "/help    - Help information\r\n\r\n";
            msg += "/q     - Quiet mode, no user interaction\r\n\r\n";
            msg += "/log <log file>    - Creates log file <log file>\r\n\r\n";
            msg += "/proxy\t<proxy server & port> - Proxy host with port e.g. proxyserver:808\r\n\r\n";
            msg += "/proxyUser <user>  - User name for proxy server, if proxy requires credentials\r\n\r\n";
            msg += "/proxyPwd <password>   - Password for proxy server, if proxy requires credentials\r\n\r\n";
            msg += "/details   - Displays the installer details";
            MessageBox.Show(msg, "ClickOnce Installer", MessageBoxButton.OK);
        }

        private void DisplayDetails()
        {
            AppDetails appDetails = AppDetails.Get();
            string msg = "Company: " + appDetails.Company + "\r\n";
            msg += "Application: " + appDetails.Name + "\r\n";
            msg += "Deployment URL: " + appDetails.DepURL + "\r\n";

            // The installer version is read from the installer's own assembly file on disk,
            // located through its running assembly.
            string installerFile = Assembly.GetAssembly(this.GetType()).Location;
            AssemblyName installerInfo = AssemblyName.GetAssemblyName(installerFile);
            msg += "\r\nInstaller Version: " + installerInfo.Version.ToString();;
            MessageBox.Show(msg, "ClickOnce Installer", MessageBoxButton.OK);
        }
    }

}
