/*
 * Loads the application's visual theme into WPF application-wide resources. Theme entries come
 * from ApplicationInfo.BrandingConfig: GetThemeNames lists those whose file exists, and ApplyTheme
 * finds one by display name, loads its XAML through LoadResources and records it as active. The
 * private LoadResources then rebuilds Application.Current.Resources.MergedDictionaries from
 * scratch in a fixed order: fonts and images from the Resources folder beside the executable, base
 * control styles, the theme dictionary and the remaining UILib style dictionaries. It then raises
 * ThemeChanged. All state is static and the rebuild needs Application.Current, so calls run on the
 * UI thread.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils; 
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PrineLia
{
    public class ThemeHelper
    {
        /// <summary>
        /// Null until the first successful ApplyTheme; ActiveThemeName reports DEFAULT_THEME in
        /// that case.
        /// </summary>
        private static string activeThemeName;
        public const string DEFAULT_THEME = "Default";

        /// <summary>
        /// Returns the display names of the themes ApplyTheme can find, keeping config order. It
        /// returns an empty list when there is no branding config or theme list.
        /// </summary>
        public static List<string> GetThemeNames()
        {
            List<string> themeNames = new List<string>();
            if(ApplicationInfo.BrandingConfig == null || ApplicationInfo.BrandingConfig.Themes == null)
            { return themeNames; }
            foreach (Theme theme in ApplicationInfo.BrandingConfig.Themes)
            {
                // Entries with an empty name or path are skipped, and so are those whose file is
                // missing under the base directory. Duplicate display names are not filtered.
                if (!string.IsNullOrEmpty(theme.DisplayName) && !string.IsNullOrEmpty(theme.Path))
                {
                    string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, theme.Path);
                    if (File.Exists(filePath))
                    {
                        themeNames.Add(theme.DisplayName);
                    }
                }
            }
            return themeNames;
        }

        /// <summary>
        /// The lookup uses an exact, case-sensitive match on DisplayName and takes the first match.
        /// A null or empty name, a missing config or an unknown name leaves the current theme and
        /// resources unchanged; only the unknown name is logged.
        /// </summary>
        public static void ApplyTheme(string ThemeName)
        {
            if(string.IsNullOrEmpty (ThemeName))
            { return;}
            if (ApplicationInfo.BrandingConfig == null || ApplicationInfo.BrandingConfig.Themes == null)
            { return; }
            List<Theme> Themes = ApplicationInfo.BrandingConfig.Themes;
            Theme themeObj = Themes.FirstOrDefault(t => t.DisplayName == ThemeName);
            if(themeObj == null)
            {
                MessageLogger.Instance.LogMessage("Theme not found, Name:" + ThemeName);
                return;
            }
           
            LoadResources(themeObj);
            // This is set once LoadResources returns, even if it fell back to the default theme or
            // loaded nothing.
            activeThemeName = ThemeName;
        }

        /// <summary>
        /// This method picks the XAML file to load. A null theme, or a theme whose file does not
        /// exist, falls back to Resources\DefaultTheme.xaml. For example, a theme with path
        /// "Themes\Dark.xaml" that is missing loads the default file instead.
        /// </summary>
        public static void LoadResources(Theme ThemeObj)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "Resources\\DefaultTheme.xaml";

            if (ThemeObj != null)
            {
                // The path is joined by plain concatenation, unlike the Path.Combine in
                // GetThemeNames.
                string themeuri = AppDomain.CurrentDomain.BaseDirectory + ThemeObj.Path;
                if(File.Exists(themeuri))
                {
                    path = themeuri;
                }
            }
            ResourceDictionary BradedResourceDictionary = new ResourceDictionary();
            try
            {
                // Setting Source reads and parses the file here. A missing file or invalid XAML
                // throws, which sets the dictionary to null.
                BradedResourceDictionary.Source = new Uri("file://" + path);
            }catch
            {
                BradedResourceDictionary = null;
            }
            
            // When loading failed, the existing merged dictionaries are kept rather than cleared,
            // and ThemeChanged is not raised.
            if (BradedResourceDictionary != null)
                LoadResources(BradedResourceDictionary);
        }

        /// <summary>
        /// Reports "Default" until a theme has been applied by name. It is not changed by calling
        /// LoadResources directly.
        /// </summary>
        public static string ActiveThemeName
        {
            get
            {
                if (string.IsNullOrEmpty(activeThemeName))
                { return DEFAULT_THEME; }
                return activeThemeName; 
            }
        }

        #region Load Resources
        /// <summary>
        /// The merge order sets which definition wins, because WPF searches merged dictionaries
        /// from the last added to the first. The theme dictionary comes after the fonts, images and
        /// ControlStyles, so it can override their keys. The dictionaries merged afterwards can
        /// override the theme's keys.
        /// </summary>
        private static void LoadResources(ResourceDictionary BradedResourceDictionary)
        {
            // Clearing first stops repeated theme switches from piling up dictionaries. It also
            // drops any dictionaries merged elsewhere.
            Application.Current.Resources.MergedDictionaries.Clear();
            LoadFontsAndImages();
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/ControlStyles.xaml"); 
            if (BradedResourceDictionary != null)
                Application.Current.Resources.MergedDictionaries.Add(BradedResourceDictionary);
            MergeResourceDictionaries();
            if (ThemeChanged != null)
                ThemeChanged(null, new EventArgs()); 
        }

        /// <summary>
        /// This event is raised only after a full rebuild of the merged dictionaries.
        /// </summary>
        public static event EventHandler ThemeChanged;

        /// <summary>
        /// One dictionary, resDic, collects every font and image key. It is merged each time a font
        /// entry succeeds, so image keys added later still show up through that same instance. If
        /// all three font entries fail, the logos and background are never merged. Each step
        /// swallows its own failure, so a missing asset only drops that one key.
        /// </summary>
        private static void LoadFontsAndImages()
        {
            ResourceDictionary resDic = new ResourceDictionary();
            try
            {
                // The "#Open Sans" suffix names a font family to look for in the Resources folder.
                // The part before it is the folder location.
                string fontUri = "file://" + AppDomain.CurrentDomain.BaseDirectory + "Resources/" + "#Open Sans";
                FontFamily fontFamily = new FontFamily(fontUri);
                resDic.Add("FXIFontName", fontFamily);
                Application.Current.Resources.MergedDictionaries.Add(resDic);
            }catch
            {
                
            }
            try
            {
                string fontUri = "file://" + AppDomain.CurrentDomain.BaseDirectory + "Resources/" + "#Wingdings 3";
                FontFamily fontFamily = new FontFamily(fontUri);
                resDic.Add("FXIShapesFontName", fontFamily);
                Application.Current.Resources.MergedDictionaries.Add(resDic);
            }
            catch
            {

            }
            try
            {
                string fontUri = "file://" + AppDomain.CurrentDomain.BaseDirectory + "Resources/" + "#Webdings";
                FontFamily fontFamily = new FontFamily(fontUri);
                resDic.Add("FXIShapesFontName1", fontFamily);
                Application.Current.Resources.MergedDictionaries.Add(resDic);
            }
            catch
            {

            }
            try
            {
                // The app logo and company logo are not checked for existence first. Any exception
                // from them is caught and ignored.
                BitmapImage bitmap2 = new BitmapImage();
                bitmap2.BeginInit();
                string appLogoUri = "file://" + AppDomain.CurrentDomain.BaseDirectory + "Resources/" + "AppLogo.png";
                bitmap2.UriSource = new Uri(appLogoUri, UriKind.RelativeOrAbsolute);
                bitmap2.EndInit();
                resDic.Add("AppLogoImage", bitmap2);
            }
            catch
            {

            }
            try
            {
                BitmapImage bitmap3 = new BitmapImage();
                bitmap3.BeginInit();
                string CompanyLogoUri = "file://" + AppDomain.CurrentDomain.BaseDirectory + "Resources/" + "CompanyLogo.png";
                bitmap3.UriSource = new Uri(CompanyLogoUri, UriKind.RelativeOrAbsolute);
                bitmap3.EndInit();
                resDic.Add("CompanyLogoImage", bitmap3);
            }
            catch
            {

            }
            try
            {
                string backgroundUri = AppDomain.CurrentDomain.BaseDirectory + "Resources/" + "LoginBackground.png";
                // Unlike the logos, the background image is added only when the file exists. Views
                // that use LoginBackgroundImage must cope with the key being absent.
                if (System.IO.File.Exists(backgroundUri))
                {
                    BitmapImage bitmap4 = new BitmapImage();
                    bitmap4.BeginInit();
                   
                    bitmap4.UriSource = new Uri("file://" + backgroundUri, UriKind.RelativeOrAbsolute);
                    bitmap4.EndInit();
                    resDic.Add("LoginBackgroundImage", bitmap4);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// These dictionaries are merged after the theme dictionary, in the order listed. For
        /// duplicate keys, a later entry overrides an earlier one.
        /// </summary>
        private static void MergeResourceDictionaries()
        {
            //Common styles Must merge first since used in other Styles.

            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/WindowStyles.xaml");

            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/ButtonStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/ComboBoxStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/ContextMenuStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/TextBlockStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/TextBoxStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/ScrollView.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/FXIComboBoxStyle.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/ListBoxStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/DataGridStyles.xaml");
         

            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/RadioButtonStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/Telerik.Windows.Controls.GridView.xaml");
            
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/ValidationTemplates.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/FXChartResources.xaml");

            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/CheckBoxStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/SliderStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/ProgressBarStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/ExpanderStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/PanelStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/TabControlStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/Telerik.Windows.Controls.GridView.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/GroupBoxStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/DateTimePickerStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/ToolbarStyles.xaml");
            AddResourceDictionary("pack://application:,,,/PrineLia.UILib;component/Resources/AutoCompleteBoxStyles.xaml");
        }

        /// <summary>
        /// A dictionary that fails to load is logged with its URI and skipped, so the remaining
        /// dictionaries still merge. The parameter shadows the System.Uri type name, and only the
        /// type is used on the next line.
        /// </summary>
        private static void AddResourceDictionary(string Uri)
        {
            try
            {
                ResourceDictionary dictionary =new ResourceDictionary();
                Uri style = new Uri(Uri, UriKind.RelativeOrAbsolute);
                dictionary.Source = style;
                Application.Current.Resources.MergedDictionaries.Add(dictionary);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Exception,"Exception at AddResourceDictionary while adding " + Uri,ex);
            }
        }
        #endregion
    }
}
