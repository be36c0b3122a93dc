/*
 * A WPF user control that edits general user options: date and time formats, time zone, number
 * formatting, trading-panel locking, unit shortcuts, price display, theme and automatic
 * deal-ticket printing. The constructor sets up the idle-time validation and the printer list.
 * InitializePostLogin must run once the global options exist; it fills the drop-downs, shows or
 * hides the theme and time-zone rows by permission, and then attaches the change handlers.
 * PopulateOptions copies an Options object into the controls and records the starting theme and
 * decimal indicator. ApplyChanges validates and writes the controls back into that same object.
 * Theme and separator selections write through at once and raise ThemeChanged or
 * NumberFormatChanged, and IsUserCancelling and suspendNotifications mute handlers while the code
 * itself sets the controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using GlobalData = BrameVan.Portable.GlobalData;
using RefData = BrameVan.Common.RefData;
namespace PrineLia.UI {
    /// <summary>
    /// Interaction logic for GeneralSettingsControl.xaml
    /// </summary>
    public partial class GeneralSettingsControl : UserControl {
        #region Members

        /// <summary>
        /// Row heights in device-independent pixels, which FilterControls applies when the theme
        /// row or the two time-zone rows are shown. A hidden row gets a height of 0 instead.
        /// </summary>
        private const double ROW_THEME_HEIGHT = 40;
        private const double ROW_TIMEZONE_HEIGHT = 30;
        /// <summary>
        /// Substituted for an empty stored theme, both by SetSelectedTheme and when PopulateOptions
        /// records initialTheme.
        /// </summary>
        private const string DEFAULT_THEME = "Default";

        /// <summary>
        /// Backing delegates for the public events below. Each stays null until something
        /// subscribes, which is why the raising code checks it first.
        /// </summary>
        private event ThemeChangedEventHandler ThemeChangedEvent;
        private event EventHandler NumberFormatChangedEvent;

        /// <summary>
        /// Set by PopulateOptions and written by ApplyChanges and the selection handlers. Options
        /// is a reference type (it is the target of an `as` cast), so these writes land in the
        /// caller's object and not in a copy.
        /// </summary>
        private BrameVan.Common.RefData.Options userOptions;
        /// <summary>
        /// True only around SetSelectedTheme in PopulateOptions. While it is set,
        /// OnThemesComboSelectionChanged ignores the selection the code makes, so that selection
        /// neither writes the theme nor raises ThemeChanged.
        /// </summary>
        private bool suspendNotifications = false;

        /// <summary>
        /// Result flag exposed through DecimalIndicatorUpdated. It is cleared once validation
        /// passes in ApplyChanges and set when the stored indicator differs from the combo's value.
        /// </summary>
        private bool decimalIndicatorUpdated = false;
        /// <summary>
        /// Value that OnCancelClicked puts back into the thousand-separator combo.
        /// </summary>
        private string initialDecimalIndicator;

        private string initialTheme = null;

        #endregion Members


        #region Events
        /// <summary>
        /// Explicit accessors that forward subscriptions to the private delegate, so only this
        /// class can raise the event.
        /// </summary>
        public event ThemeChangedEventHandler ThemeChanged
        {
            add
            {
                ThemeChangedEvent += value;
            }
            remove
            {
                ThemeChangedEvent -= value;
            }
        }

        public event EventHandler NumberFormatChanged
        {
            add
            {
                NumberFormatChangedEvent += value;
            }
            remove {
                NumberFormatChangedEvent -= value;
            }
        }

        #endregion Events

        #region Public Methods

        /// <summary>
        /// InitializeComponent has to run first, because Initialize uses the named XAML elements.
        /// No change handlers are attached here; that happens in InitializePostLogin.
        /// </summary>
        public GeneralSettingsControl() {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// If the global options are missing, it logs and returns without filling the lists or
        /// attaching handlers, and the control stays inert. Each call adds the handlers again with
        /// +=, so a second call would run every handler twice per event. It has to run before
        /// PopulateOptions, which selects only values already present in the lists.
        /// </summary>
        public void InitializePostLogin() {
            BrameVan.Common.RefData.Options optionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as BrameVan.Common.RefData.Options;
            if (optionsObj == null) {
                MessageLogger.Instance.LogMessage("Options Object is null. GeneralSettingsControl.InitializePostLogin failed");
                return;
            }

            OptionsHelper.LoadDropDownList(comboBoxDateFormat, optionsObj.ICCOptionsObj.DateFormatList);
            OptionsHelper.LoadDropDownList(comboBoxTimeFormat, optionsObj.ICCOptionsObj.TimeFormatList);
            OptionsHelper.LoadDropDownList(comboBoxNegIndicator, optionsObj.ICCOptionsObj.AmountFormatList);
            OptionsHelper.LoadDropDownList(comboBoxThousandSeparator, optionsObj.ICCOptionsObj.DecimalIndicatorList);
            // FilterControls fills the theme list, so the theme list exists before PopulateOptions
            // calls SetSelectedTheme.
            FilterControls();

            // Handlers are attached after the lists are filled, so any selection change made while
            // filling them reaches no handler of this class. Handlers such as
            // OnThousandSeparatorSelectionChanged read userOptions, which is still null at this
            // point.
            SubscribeToControlEvents();
        }

        /// <summary>
        /// Clears IsUserCancelling even when OptionsObj is null. A null object returns early and
        /// leaves every control as it was. For each combo, a stored value that is not in its list
        /// clears the selection instead of keeping an earlier one.
        /// </summary>
        public void PopulateOptions(BrameVan.Common.RefData.Options OptionsObj) {
            //User Options
            IsUserCancelling = false;
            userOptions = OptionsObj;
            if (userOptions == null) {
                return;
            }

            if (comboBoxDateFormat.Items.Contains(userOptions.ICCOptionsObj.DateFormat)) {
                comboBoxDateFormat.SelectedItem = userOptions.ICCOptionsObj.DateFormat;
            }
            else
            {
                comboBoxDateFormat.SelectedIndex = -1;
            }

            if (comboBoxTimeFormat.Items.Contains(userOptions.ICCOptionsObj.TimeFormat))
            {
                comboBoxTimeFormat.SelectedItem = userOptions.ICCOptionsObj.TimeFormat;
            }
            else
            {
                comboBoxTimeFormat.SelectedIndex = -1;
            }

            // If the stored zone is neither UTC nor Local, both radio buttons keep their current
            // state.
            if (userOptions.FXIOptionsObj.ApplicationTimeZone == ApplicationTimeZones.UTC) {
                radioBtnUTC.IsChecked = true;
                radioBtnLocal.IsChecked = false;
            } else if (userOptions.FXIOptionsObj.ApplicationTimeZone == ApplicationTimeZones.Local) {
                radioBtnUTC.IsChecked = false;
                radioBtnLocal.IsChecked = true;
            }

            // Handlers are attached by now, so this selection raises
            // OnThousandSeparatorSelectionChanged. When the stored indicator is selected, the
            // handler finds it equal to userOptions' value and neither writes nor raises anything.
            if (comboBoxThousandSeparator.Items.Contains(userOptions.ICCOptionsObj.DecimalIndicator))
            {
                comboBoxThousandSeparator.SelectedItem = userOptions.ICCOptionsObj.DecimalIndicator;
            }
            else
            {
                comboBoxThousandSeparator.SelectedIndex = -1;
            }
            // Taken after the selection above, so it records what the combo actually shows rather
            // than the stored option. If the stored indicator is not in the list the selection is
            // cleared and SelectedItem is null, so null is recorded.
            initialDecimalIndicator = comboBoxThousandSeparator.SelectedItem != null ? comboBoxThousandSeparator.SelectedItem.ToString() : null;

            if (comboBoxNegIndicator.Items.Contains(userOptions.ICCOptionsObj.AmountFormat))
            {
                comboBoxNegIndicator.SelectedItem = userOptions.ICCOptionsObj.AmountFormat;
            }
            else
            {
                comboBoxNegIndicator.SelectedIndex = -1;
            }

            textBoxLockModulesIdleTime.Text = Converter.ConvertToString(userOptions.ICCOptionsObj.DefaultLockingTime);
            // The programmatic uncheck here fires OnDisableAutomaticUnitShortcutsUnchecked, which
            // unchecks the group-separator box. The next line then sets that box from the stored
            // value, so the stored value wins.
            checkBoxDisableUnitShortcut.IsChecked = userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
            checkBoxUseThousandGroupSeparator.IsChecked = userOptions.ICCOptionsObj.UseThousandGroupSeparator;
            checkBoxLockModules.IsChecked = userOptions.ICCOptionsObj.LockTradingPanels;
            checkBoxRevertSize.IsChecked = userOptions.ICCOptionsObj.PriceTakingOptionsObj.RevertToDefaultSize;
            checkBoxShowPricesForMaxSizeAvailable.IsChecked = userOptions.FXIOptionsObj.ShowPricesForMaxSizeAvailable;

            //Set the selected theme
            this.suspendNotifications = true;
            // SetSelectedTheme reads the theme from AppData.OptionsObj, not from the OptionsObj
            // passed in.
            SetSelectedTheme();
            this.suspendNotifications = false;
            // The stored value is recorded, not the combo's selection, so Cancel compares against
            // what was saved even when that theme is no longer in the list. An empty value is
            // recorded as the default theme, as SetSelectedTheme shows it.
            initialTheme = String.IsNullOrEmpty(userOptions.ICCOptionsObj.SelectedTheme) ? DEFAULT_THEME : userOptions.ICCOptionsObj.SelectedTheme;

            cbTOBOnBoard.IsChecked = userOptions.FXIOptionsObj.ShowTopOfBookPriceOnBoard;

            checkBoxAutoPrintTradeTickets.IsChecked = userOptions.ICCOptionsObj.AutoPrintDealTicket;
            // IsChecked is bool?, so the printer radio takes the negation. True gives false, false
            // gives true, and null stays null.
            radioButtonDefaultPrinter.IsChecked = userOptions.ICCOptionsObj.UseDefaultPrinterForAutoPrint;
            radioButtonPrinter.IsChecked = !radioButtonDefaultPrinter.IsChecked;
            // A blank stored printer leaves the current selection, which is the first installed
            // printer from Initialize or an earlier choice.
            if (!string.IsNullOrWhiteSpace(userOptions.ICCOptionsObj.SelectedPrinter)) {
                comboBoxPrinters.SelectedItem = userOptions.ICCOptionsObj.SelectedPrinter;
            }
        }

        /// <summary>
        /// Returns false and changes nothing when validation fails. An exception is logged and
        /// gives false, but any fields assigned before the throw stay changed in userOptions.
        /// </summary>
        public Boolean ApplyChanges() {
            try {
                if (!ValidateControls()) {
                    return false;
                }
                // Cleared only after validation passes, so a failed validation leaves
                // DecimalIndicatorUpdated reporting the previous apply.
                decimalIndicatorUpdated = false;

                //Save the user info
                userOptions.ICCOptionsObj.DateFormat = comboBoxDateFormat.SelectedItem.ToString();
                userOptions.ICCOptionsObj.TimeFormat = comboBoxTimeFormat.SelectedItem.ToString();

                //Time Zone Selection
                if (radioBtnUTC.IsChecked.Value) {
                    userOptions.FXIOptionsObj.ApplicationTimeZone = ApplicationTimeZones.UTC;
                } else if (radioBtnLocal.IsChecked.Value) {
                    userOptions.FXIOptionsObj.ApplicationTimeZone = ApplicationTimeZones.Local;
                }

                // The comparison happens before the overwrite. For example, a stored "," with "."
                // selected sets the flag, and then the stored value becomes ".".
                string thousandSepVal = comboBoxThousandSeparator.SelectedItem.ToString();
                if (userOptions.ICCOptionsObj.DecimalIndicator != thousandSepVal) {
                    decimalIndicatorUpdated = true;
                }
                userOptions.ICCOptionsObj.DecimalIndicator = thousandSepVal;

                userOptions.ICCOptionsObj.AmountFormat = comboBoxNegIndicator.SelectedItem.ToString();

                // A null (indeterminate) checkbox state counts as false. The same pattern, and ??
                // false, applies to the flags below.
                bool isLocked = checkBoxLockModules.IsChecked.HasValue ? checkBoxLockModules.IsChecked.Value : false;
                userOptions.ICCOptionsObj.LockTradingPanels = isLocked;

                // Empty or whitespace-only text keeps the previous DefaultLockingTime. Non-numeric
                // text makes Int32.Parse throw, and the catch below turns that into false.
                // ValidateLockTime checks the text only while the lock box is checked.
                if (!string.IsNullOrEmpty(textBoxLockModulesIdleTime.Text.Trim())) {
                    userOptions.ICCOptionsObj.DefaultLockingTime = Int32.Parse(textBoxLockModulesIdleTime.Text.Trim());
                }

                userOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts = checkBoxDisableUnitShortcut.IsChecked.HasValue ? checkBoxDisableUnitShortcut.IsChecked.Value : false;
                userOptions.ICCOptionsObj.UseThousandGroupSeparator = checkBoxUseThousandGroupSeparator.IsChecked.HasValue ? checkBoxUseThousandGroupSeparator.IsChecked.Value : false;

                userOptions.FXIOptionsObj.ShowPricesForMaxSizeAvailable = checkBoxShowPricesForMaxSizeAvailable.IsChecked.HasValue ? checkBoxShowPricesForMaxSizeAvailable.IsChecked.Value : false;
                // DisplayZeroSizes has no control of its own; it always mirrors
                // ShowPricesForMaxSizeAvailable.
                userOptions.FXIOptionsObj.DisplayZeroSizes = userOptions.FXIOptionsObj.ShowPricesForMaxSizeAvailable;

                userOptions.ICCOptionsObj.PriceTakingOptionsObj.RevertToDefaultSize = checkBoxRevertSize.IsChecked.HasValue ? checkBoxRevertSize.IsChecked.Value : false;

                userOptions.FXIOptionsObj.ShowTopOfBookPriceOnBoard = cbTOBOnBoard.IsChecked ?? false;

                userOptions.ICCOptionsObj.AutoPrintDealTicket = checkBoxAutoPrintTradeTickets.IsChecked ?? false;
                userOptions.ICCOptionsObj.UseDefaultPrinterForAutoPrint = radioButtonDefaultPrinter.IsChecked ?? false;
                // With no printer selected, for instance when none is installed, the stored
                // printer is kept.
                if (comboBoxPrinters.SelectedItem != null) {
                    userOptions.ICCOptionsObj.SelectedPrinter = comboBoxPrinters.SelectedItem.ToString();
                }
            } catch (Exception ex) {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at GeneralSettingsControl.ApplyChanges: ", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the combos' Text rather than SelectedItem and stops at the first failure. Only
        /// the lock-time failure moves focus and shows a validation error; the other failures just
        /// return false.
        /// </summary>
        public Boolean ValidateControls() {
            //date and time are non empty checked
            if (String.IsNullOrEmpty(comboBoxDateFormat.Text)) {
                return false;
            }

            if (String.IsNullOrEmpty(comboBoxTimeFormat.Text)) {
                return false;
            }

            //One of them has a value
            if (!radioBtnUTC.IsChecked.HasValue && !radioBtnLocal.IsChecked.HasValue) {
                return false;
            }

            //Thousand sep is non empty
            if (String.IsNullOrEmpty(comboBoxThousandSeparator.Text)) {
                return false;
            }

            //NEg Indicator is non empty
            if (String.IsNullOrEmpty(comboBoxNegIndicator.Text)) {
                return false;
            }

            //Lock Trading Modules unchecked is fine. Textbox need not be checked
            // If checked Textbox non empty, should be a +ve non zero integer
            // textbox value in between 1 to 480 min
            if (!ValidateLockTime()) {
                // Focus moves to the idle-time box, where ValidateLockTime has just attached the
                // error message.
                textBoxLockModulesIdleTime.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// A disabled idle-time box keeps any error it already shows.
        /// </summary>
        public void ClearErrors() {
            if (textBoxLockModulesIdleTime.IsEnabled) {
                UIHelpers.ClearValidationError(textBoxLockModulesIdleTime);
            }
        }

        /// <summary>
        /// Set true by OnCancelClicked while it resets the controls, so the lock-time handlers skip
        /// validation. PopulateOptions resets it to false.
        /// </summary>
        public bool IsUserCancelling {
            set;
            get;
        }

        /// <summary>
        /// Looks up each resource by key in Application.Current.Resources. A missing key or a value
        /// of the wrong type gives null through `as`, and that null is assigned. An exception is
        /// logged, and every assignment after it is skipped.
        /// </summary>
        public void ApplyTheme()
        {
            try
            {
                gridGeneralSettings.Background = Application.Current.Resources["spFormBackground"] as Brush;
                textBlockDisplay.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
                textBlockDisplay.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                separator1.Background = Application.Current.Resources["spGroupSeparatorBackground"] as Brush;

                textBlockDateFormat.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
                textBlockDateFormat.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboBoxDateFormat.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboBoxDateFormat.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
                comboBoxDateFormat.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

                textBlockTimeFormat.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
                textBlockTimeFormat.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboBoxTimeFormat.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboBoxTimeFormat.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
                comboBoxTimeFormat.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

                textBlockTimeZone.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
                textBlockTimeZone.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                radioBtnLocal.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
                radioBtnUTC.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;

                textBlockAmountFormat.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
                textBlockAmountFormat.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

                textBlockNegativeIndicator.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
                textBlockNegativeIndicator.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboBoxNegIndicator.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboBoxNegIndicator.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
                comboBoxNegIndicator.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

                textBlockThousandSeparator.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
                textBlockThousandSeparator.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboBoxThousandSeparator.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboBoxThousandSeparator.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
                comboBoxThousandSeparator.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

                separator2.Background = Application.Current.Resources["spGroupSeparatorBackground"] as Brush;
                checkBoxLockModules.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;

                textBoxLockModulesIdleTime.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                textBoxLockModulesIdleTime.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
                // Set through SetValue without a cast, so the resource object is passed as it is.
                textBoxLockModulesIdleTime.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);

                checkBoxAutoPrintTradeTickets.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;
                radioButtonDefaultPrinter.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
                radioButtonPrinter.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;
                comboBoxPrinters.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboBoxPrinters.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
                comboBoxPrinters.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

                textBlockIdelTime.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
                textBlockIdelTime.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                checkBoxRevertSize.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;
                checkBoxDisableUnitShortcut.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;
                checkBoxUseThousandGroupSeparator.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;
                checkBoxShowPricesForMaxSizeAvailable.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;
                cbTOBOnBoard.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;

                textBlockTheme.Foreground = Application.Current.Resources["spLabelForeground"] as Brush;
                textBlockTheme.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboThemes.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
                comboThemes.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
                comboThemes.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

                btnCancel.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at GeneralSettingsControl.ApplyTheme", ex);
            }
        }

        #endregion Public Methods

        #region Events Handlers

        /// <summary>
        /// While the box is unchecked, ValidateLockTime only clears any error on the idle-time box
        /// and returns true.
        /// </summary>
        private void OnLockModulesUnchecked(object sender, RoutedEventArgs e) {
            if (IsUserCancelling) {
                return;
            }
            ValidateLockTime();
        }

        /// <summary>
        /// Checking the box validates the idle time already typed, so an empty or out-of-range
        /// value is flagged at once.
        /// </summary>
        private void OnLockModulesChecked(object sender, RoutedEventArgs e) {
            if (IsUserCancelling) {
                return;
            }
            ValidateLockTime();
        }

        /// <summary>
        /// Validates when the user leaves the idle-time box, except during a cancel.
        /// </summary>
        private void OnLockModulesIdleTimeLostFocus(object sender, RoutedEventArgs e) {
            if (IsUserCancelling) {
                return;
            }

            ValidateLockTime();
        }

        /// <summary>
        /// The new theme is written into userOptions straight away, before ApplyChanges, and
        /// ThemeChanged is raised. This happens only when the themes permission is on and something
        /// is selected. Selections made by PopulateOptions are ignored through
        /// suspendNotifications.
        /// </summary>
        private void OnThemesComboSelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (suspendNotifications) {
                return;
            }

            if (comboThemes.SelectedItem != null) {
                string newTheme = comboThemes.SelectedItem.ToString();
                if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.EnableApplicationThemes) {
                    this.userOptions.ICCOptionsObj.SelectedTheme = newTheme;
                    if (ThemeChangedEvent != null) {
                        this.ThemeChangedEvent(this, new ThemeChangeEventArgs(newTheme));
                    }
                }
            }
        }

        /// <summary>
        /// Unchecking "disable unit shortcuts" also unchecks the thousand group separator. Checking
        /// it leaves the separator box alone.
        /// </summary>
        private void OnDisableAutomaticUnitShortcutsUnchecked(object sender, RoutedEventArgs e) {
            checkBoxUseThousandGroupSeparator.IsChecked = false;
        }

        /// <summary>
        /// Disables the button and sets IsUserCancelling for the whole reset. Putting the initial
        /// separator back raises OnThousandSeparatorSelectionChanged, which writes it into
        /// userOptions and raises NumberFormatChanged. Putting the initial theme back runs with
        /// notifications on, so it writes the theme and raises ThemeChanged. PopulateOptions then
        /// reloads every control.
        /// </summary>
        private void OnCancelClicked(object sender, RoutedEventArgs e) {
            btnCancel.IsEnabled = false;
            IsUserCancelling = true;
            if (comboBoxThousandSeparator.SelectedItem.ToString() != initialDecimalIndicator) {
                comboBoxThousandSeparator.SelectedItem = initialDecimalIndicator;
            }
            // Reverted only when a theme is selected and it differs from the recorded one.
            if (comboThemes.SelectedItem != null && comboThemes.SelectedItem.ToString() != initialTheme) {
                comboThemes.SelectedItem = initialTheme;
            }
            // The reload reads the global options object, not userOptions.
            BrameVan.Common.RefData.Options optionsObj = BrameVan.Portable.GlobalData.AppData.OptionsObj as BrameVan.Common.RefData.Options;
            this.PopulateOptions(optionsObj);
            IsUserCancelling = false;
            btnCancel.IsEnabled = true;
        }

        #endregion Event Handlers

        #region Other Event Handlers

        void Initialize() {
            // The idle-time error is bound through the box's Tag property by UIHelpers. A limit of
            // 3 characters covers the whole allowed range of 1 to 480.
            UIHelpers.SetValidationBinding(textBoxLockModulesIdleTime, TextBox.TagProperty);
            textBoxLockModulesIdleTime.MaxLength = 3;

            //populate printers
            foreach (var printer in PrinterSettings.InstalledPrinters) {
                // InstalledPrinters yields printer names as strings. The items are therefore
                // strings, like the SelectedPrinter option they are compared with and stored into.
                comboBoxPrinters.Items.Add(printer);
            }
            // Defaults to the first installed printer. With none installed, nothing is selected
            // and ApplyChanges keeps the stored printer.
            if (comboBoxPrinters.Items.Count > 0) {
                comboBoxPrinters.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Wires the handlers that write through or validate. It is called only from
        /// InitializePostLogin, after the lists are loaded.
        /// </summary>
        private void SubscribeToControlEvents() {
            textBoxLockModulesIdleTime.LostFocus += new RoutedEventHandler(this.OnLockModulesIdleTimeLostFocus);
            checkBoxLockModules.Checked += new RoutedEventHandler(this.OnLockModulesChecked);
            checkBoxLockModules.Unchecked += new RoutedEventHandler(this.OnLockModulesUnchecked);
            comboThemes.SelectionChanged += new SelectionChangedEventHandler(this.OnThemesComboSelectionChanged);
            checkBoxDisableUnitShortcut.Unchecked += new RoutedEventHandler(this.OnDisableAutomaticUnitShortcutsUnchecked);
            comboBoxThousandSeparator.SelectionChanged += new SelectionChangedEventHandler(OnThousandSeparatorSelectionChanged);
            btnCancel.Click += new RoutedEventHandler(OnCancelClicked);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Copies the negative indicator into userOptions when it differs. Unlike the
        /// thousand-separator handler, it raises no event.
        /// </summary>
        private void OnNegIndicatorSelectionChanged(object sender, SelectionChangedEventArgs e) {
            string currentVal = comboBoxNegIndicator.SelectedItem.ToString();
            if (currentVal != userOptions.ICCOptionsObj.AmountFormat) {
                userOptions.ICCOptionsObj.AmountFormat = comboBoxNegIndicator.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Writes straight into userOptions and raises NumberFormatChanged only on a real change.
        /// For example, with "," stored, choosing "." stores "." and raises the event; choosing ","
        /// again raises it once more.
        /// </summary>
        private void OnThousandSeparatorSelectionChanged(object sender, SelectionChangedEventArgs e) {
            string currentVal = comboBoxThousandSeparator.SelectedItem.ToString();
            if (currentVal != userOptions.ICCOptionsObj.DecimalIndicator) {
                userOptions.ICCOptionsObj.DecimalIndicator = comboBoxThousandSeparator.SelectedItem.ToString();
                HandleNumberFormatChange();
            }
        }

        /// <summary>
        /// Sends plain EventArgs; listeners have to read the new format from the options
        /// themselves.
        /// </summary>
        private void HandleNumberFormatChange() {
            if (this.NumberFormatChangedEvent != null) {
                this.NumberFormatChangedEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// With the lock box unchecked, it clears the error and returns true. With the box checked,
        /// three checks run in order: not empty, a non-zero positive number, then within 1 to 480.
        /// The first failure attaches its own message and returns false. For example, "0" fails the
        /// second check, "500" fails the third, and "30" passes and clears the error.
        /// </summary>
        private Boolean ValidateLockTime() {
            Boolean returnval = true;
            String errorString = String.Empty;

            Boolean isChecked = checkBoxLockModules.IsChecked.Value;

            if (isChecked) {
                var time = textBoxLockModulesIdleTime.Text;
                if (String.IsNullOrEmpty(time)) {
                    errorString = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_NUMBER");
                    UIHelpers.SetValidationError(errorString, textBoxLockModulesIdleTime);
                    return false;
                } else if (!Validator.IsNonZeroPositiveNumber(time)) {
                    errorString = MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_NUMBER_ERR");
                    UIHelpers.SetValidationError(errorString, textBoxLockModulesIdleTime);
                    return false;
                } else if (!Validator.IsNumberInRange(time, 1, 480)) {
                    errorString = MessageDisplayUtils.Instance.GetDisplayText("ID_MAXLOCKTIME_INVALID_RANGE_ERR");
                    UIHelpers.SetValidationError(errorString, textBoxLockModulesIdleTime);
                    return false;
                }
            }

            UIHelpers.ClearValidationError(textBoxLockModulesIdleTime);
            return returnval;
        }

        /// <summary>
        /// A configured theme is listed only when both its display name and path are non-empty and
        /// the file exists under the application base directory; an absolute Path is used as it is
        /// by Path.Combine. The result is empty, never null, when there is no branding
        /// configuration or no themes.
        /// </summary>
        private List<string> GetThemeNames() {
            List<string> themeNames = new List<string>();
            if (BrameVan.Portable.GlobalData.ApplicationInfo.BrandingConfig == null || BrameVan.Portable.GlobalData.ApplicationInfo.BrandingConfig.Themes == null) {
                return themeNames;
            }

            foreach (BrameVan.Portable.GlobalData.Theme theme in BrameVan.Portable.GlobalData.ApplicationInfo.BrandingConfig.Themes) {
                if (!String.IsNullOrEmpty(theme.DisplayName) && !String.IsNullOrEmpty(theme.Path)) {
                    string themePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, theme.Path);
                    if (File.Exists(themePath)) {
                        themeNames.Add(theme.DisplayName);
                    }
                }
            }

            return themeNames;
        }

        /// <summary>
        /// Selects the stored theme only when themes are enabled and the name is in the list;
        /// otherwise the selection is left alone. Missing global options make the property access
        /// throw, and that exception is logged here.
        /// </summary>
        private void SetSelectedTheme() {
            try {
                bool enableThemes = BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.EnableApplicationThemes;
                string selectedTheme = (BrameVan.Portable.GlobalData.AppData.OptionsObj as BrameVan.Common.RefData.Options).ICCOptionsObj.SelectedTheme;
                if (String.IsNullOrEmpty(selectedTheme)) {
                    selectedTheme = DEFAULT_THEME;
                }
                if (enableThemes && comboThemes.Items.Contains(selectedTheme)) {
                    comboThemes.SelectedItem = selectedTheme;
                }
            } catch (Exception ex) {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at GeneralSettingsControl.SetSelectedTheme()", ex);
            }
        }

        /// <summary>
        /// Shows the theme row only when three things hold: the themes permission is on, the
        /// product code is Ralvinor, and at least one theme file was found. Otherwise the row gets
        /// height 0 and its controls are collapsed. The two time-zone rows follow
        /// AllowLocalSystemTime in the same way.
        /// </summary>
        private void FilterControls() {
            bool showThemeOption = BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.EnableApplicationThemes
                                   && BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == ProductCodes.Ralvinor;
            //show or hide Themes dropdown and options
            if (showThemeOption) {
                bool bShowThemes = false;
                List<string> themes = GetThemeNames();
                if (themes != null && themes.Count > 0) {
                    OptionsHelper.LoadDropDownList(comboThemes, themes);
                    bShowThemes = true;
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, " GeneralSettingsControl.SetSelectedTheme : No themes available.");
                }

                if (bShowThemes) {
                    rowTheme.Height = new GridLength(ROW_THEME_HEIGHT);
                    textBlockTheme.Visibility = System.Windows.Visibility.Visible;
                    comboThemes.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    rowTheme.Height = new GridLength(0);
                    textBlockTheme.Visibility = System.Windows.Visibility.Collapsed;
                    comboThemes.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                //hide themes
                rowTheme.Height = new GridLength(0);
                textBlockTheme.Visibility = System.Windows.Visibility.Collapsed;
                comboThemes.Visibility = System.Windows.Visibility.Collapsed;
            }

            bool canSelectTimeZone = BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowLocalSystemTime;

            if (canSelectTimeZone) {
                rowTimeZoneLabel.Height = new GridLength(ROW_TIMEZONE_HEIGHT);
                rowTimeZoneValue.Height = new GridLength(ROW_TIMEZONE_HEIGHT);
                textBlockTimeZone.Visibility = System.Windows.Visibility.Visible;
                stackPanelTimeZone.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                rowTimeZoneLabel.Height = new GridLength(0);
                rowTimeZoneValue.Height = new GridLength(0);
                textBlockTimeZone.Visibility = System.Windows.Visibility.Collapsed;
                stackPanelTimeZone.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Meaningful after ApplyChanges returns true: it reports whether that apply changed the
        /// stored decimal indicator.
        /// </summary>
        public bool DecimalIndicatorUpdated {
            get { return decimalIndicatorUpdated; }
        }
        #endregion Other Event Handlers
    }
}
