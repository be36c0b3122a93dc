/*
 * Builds the installer's application settings by parsing an embedded Settings text resource of
 * name|value lines into a fresh instance. Each recognised key overrides the matching built-in
 * field default, and keys absent from the resource keep their defaults. The read-only properties
 * expose the result.
 */
using System;
using System.Deployment.Application;
using System.Security.Cryptography;
using ClickOnceInstaller.Properties;

namespace ClickOnceInstaller
{
    class AppDetails
    {
        /// <summary>
        /// These defaults stay in effect whenever the settings resource lacks the matching key.
        /// </summary>
        string name = "FX Inside Professional";
        string company = "Example Software Ltd.";
        string shortcutToDelete = "FX Inside";
        string depURL = "http://downloads.example/files/exe/clickonce/fxipro/FX Inside Pro.application";

        /// <summary>
        /// Each call re-parses the resource and returns a new instance, and nothing is cached.
        /// </summary>
        public static AppDetails Get()
        {
            AppDetails settings = ReadSettingsFile();
            return settings;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string Company
        {
            get
            {
                return company;
            }
        }

        public string ShortcutToDelete
        {
            get
            {
                return shortcutToDelete;
            }
        }

        public string DepURL
        {
            get
            {
                return depURL;
            }
        }

        private static AppDetails ReadSettingsFile()
        {
            AppDetails settings = new AppDetails();

            String contents = ClickOnceInstaller.Properties.Resources.Settings;
            // Splitting on each newline character separately turns a CRLF break into an extra
            // empty entry, which the blank-line check below discards.
            String[] lines = contents.Split(Environment.NewLine.ToCharArray());

            for (int i = 0; i < lines.Length; i++)
            {

                String line = lines[i];
                if (line == null)
                {
                    continue;
                }

                // An empty trim array makes TrimStart and TrimEnd remove white space.
                line = line.TrimStart(new Char[] { });
                line = line.TrimEnd(new Char[] { });

                // Blank lines and lines starting with # count as comments.
                if (line == string.Empty || line.StartsWith("#"))
                {
                    continue;
                }

                // Lines without a | are skipped, and only the first two fields count, so a value
                // cannot contain |; for example "Company | A | B" yields value "A".
                String[] pair = line.Split(new char[] { '|' });
                if (pair.Length < 2)
                {
                    continue;
                }

                String name = pair[0];
                name = name.TrimStart(new Char[] { });
                name = name.TrimEnd(new Char[] { });
                // Upper-casing makes keys case-insensitive. For a repeated key the last line wins,
                // and unknown keys are ignored.
                name = name.ToUpper();

                String value = pair[1];
                value = value.TrimStart(new Char[] { });
                value = value.TrimEnd(new Char[] { });

                switch (name)
                {
                    case "APPLICATION":
                        settings.name = value;
                        break;
                    case "COMPANY":
                        settings.company = value;
                        break;
                    case "SHORTCUTTODELETE":
                        settings.shortcutToDelete = value;
                        break;
                    case "DEPURL":
                        settings.depURL = value;
                        break;
                    default:
                        break;
                }

            }

            return settings;
        }

    }
}
