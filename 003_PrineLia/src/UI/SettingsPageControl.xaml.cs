using System;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;

namespace PrineLia.UI
{
    /// <summary>
    /// The settings panel of the dealing page (field settingsPageControl): one tab for each of the
    /// six settings controls. DealingPageControl fills it when the settings button opens the panel
    /// (PopulateOptions) and applies it on the next click (ApplyChanges); the options are saved
    /// when the panel closes.
    /// </summary>
    public partial class SettingsPageControl : UserControl
    {
        private Options userOptions;
        private CcyPairOptionsHelper ccyPairOptionsHelper;

        public event ThemeChangedEventHandler ThemeChanged;
        public event EventHandler NumberFormatChanged;
        public event EventHandler SettingsApplied;
        public event EventHandler SettingsCancelled;

        public SettingsPageControl()
        {
            InitializeComponent();
            generalSettings.ThemeChanged += OnThemeChanged;
            generalSettings.NumberFormatChanged += OnNumberFormatChanged;
        }

        public void InitializePostLogin()
        {
            userOptions = AppData.OptionsObj as Options;
            ccyPairOptionsHelper = new CcyPairOptionsHelper(userOptions.FXIOptionsObj);
            ccyPairOptionsHelper.Initialize();

            generalSettings.InitializePostLogin();
            tradingSettings.InitializePostLogin(ccyPairOptionsHelper);
            orderSettings.InitializePostLogin(ccyPairOptionsHelper);
            notificationSettings.InitializePostLogin();
            currencyPairSettings.InitializePostLogin();

            // The market-making tab belongs to the market-maker product, the same test the
            // dealing page uses to pick its layout.
            if (ApplicationInfo.ProductCode == ProductCodes.MD)
            {
                mktMakingSettings.InitializePostLogin();
                tabMktMaking.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Fills every tab from the current options; earlier unsaved edits are dropped.
        /// </summary>
        public void PopulateOptions()
        {
            userOptions = AppData.OptionsObj as Options;
            ccyPairOptionsHelper.Initialize();

            generalSettings.PopulateOptions(userOptions);
            tradingSettings.PopulateOptions(userOptions);
            orderSettings.PopulateOptions(userOptions);
            notificationSettings.PopulateOptions(userOptions);
            currencyPairSettings.PopulateOptions(userOptions);
            if (tabMktMaking.Visibility == Visibility.Visible)
            {
                mktMakingSettings.PopulateOptions(userOptions);
            }
        }

        /// <summary>
        /// Applies each tab in turn; the first tab that fails its validation is shown and false
        /// is returned, so the panel stays open.
        /// </summary>
        public bool ApplyChanges()
        {
            if (!Apply(generalSettings.ApplyChanges(), 0)
                || !Apply(tradingSettings.ApplyChanges(), 1)
                || !Apply(orderSettings.ApplyChanges(), 2)
                || !Apply(notificationSettings.ApplyChanges(), 3)
                || !Apply(currencyPairSettings.ApplyChanges(), 4)
                || (tabMktMaking.Visibility == Visibility.Visible && !Apply(mktMakingSettings.ApplyChanges(), 5)))
            {
                return false;
            }

            // The pair settings edited on the trading and order tabs are written back to the
            // options only once every tab has been applied.
            ccyPairOptionsHelper.PersistChanges();
            if (SettingsApplied != null)
            {
                SettingsApplied(this, EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// Drops the session's options at logout; the next login builds them again.
        /// </summary>
        public void ReleaseResources()
        {
            userOptions = null;
            ccyPairOptionsHelper = null;
        }

        public void ApplyTheme()
        {
            generalSettings.ApplyTheme();
            tradingSettings.ApplyTheme();
            orderSettings.ApplyTheme();
            notificationSettings.ApplyTheme();
            currencyPairSettings.ApplyTheme();
            mktMakingSettings.ApplyTheme();
        }

        private bool Apply(bool Applied, int TabIndex)
        {
            if (!Applied)
            {
                tabSettings.SelectedIndex = TabIndex;
            }
            return Applied;
        }

        private void OnThemeChanged(object sender, ThemeChangeEventArgs e)
        {
            if (ThemeChanged != null)
            {
                ThemeChanged(this, e);
            }
        }

        private void OnNumberFormatChanged(object sender, EventArgs e)
        {
            ccyPairOptionsHelper.HandleNumberFormatChange();
            tradingSettings.HandleNumberFormatChange();
            orderSettings.HandleNumberFormatChange();
            mktMakingSettings.HandleNumberFormatChange();
            if (NumberFormatChanged != null)
            {
                NumberFormatChanged(this, e);
            }
        }

        /// <summary>
        /// Each tab cancels with its own Cancel button (the General tab's also undoes the theme and
        /// thousand-separator changes that apply at once); the page reports it once the tab has.
        /// </summary>
        private void OnTabButtonClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement button = e.OriginalSource as FrameworkElement;
            if (button != null && button.Name == "btnCancel" && SettingsCancelled != null)
            {
                SettingsCancelled(this, EventArgs.Empty);
            }
        }
    }
}
