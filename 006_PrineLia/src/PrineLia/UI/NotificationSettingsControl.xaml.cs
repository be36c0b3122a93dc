using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;

using BrameVan.Common.RefData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for NotificationSettingsControl.xaml
    /// </summary>
    public partial class NotificationSettingsControl : UserControl
    {
        private Options userOptions = null;
        private NotificationOptionsHelper notificationOptionsHelper = null;
        private DealAlert selectedNotificationAlert = null;
        private bool updateOptions = false;

        public NotificationSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run once, after login, before PopulateOptions, because it builds the helper, fills
        /// the trigger list and subscribes every handler. A second call would attach each handler
        /// again, so each change would be applied twice.
        /// </summary>
        public void InitializePostLogin()
        {
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            notificationOptionsHelper = new NotificationOptionsHelper(userOptions);

            // Clear first so that a repeated call does not duplicate trigger names.
            listNotifyTrigger.Items.Clear();
            if (notificationOptionsHelper != null)
            {
                List<string> displayNames = notificationOptionsHelper.GetDisplayNames();
                foreach (string item in displayNames)
                {
                    listNotifyTrigger.Items.Add(item);
                }
            }

            // Enable Alert For Organization option only for Chief dealers
            tradesPanel.IsEnabled = BrameVan.Portable.GlobalData.AppData.IsChiefDealerUser;

            //Enable alertForOrganization option for Non-CD in broker Organizations 
            if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideBlotterOrganizationView && BrameVan.Portable.GlobalData.AppData.IsBrokerOrganization)
            {
                tradesPanel.IsEnabled = false;
            }

            // Show Customer trades option for Broker Organization users only
            if (BrameVan.Portable.GlobalData.AppData.IsBrokerOrganization)
            {
                cbCustomerTrades.Visibility = Visibility.Visible;
            }
            else
            {
                cbCustomerTrades.Visibility = Visibility.Collapsed;
            }
            
            // Subscribe to all control events
            SubscribeToControlEvents();
        }

        /// <summary>
        /// Rebuilds the sound list and the controls from the helper's state. Any exception is
        /// logged and not thrown, so a failure leaves the panel partly filled rather than closing
        /// the dialog.
        /// </summary>
        public void PopulateOptions(Options OptionsObj)
        {
            try
            {
                if (notificationOptionsHelper == null)
                {
                    notificationOptionsHelper = new NotificationOptionsHelper(userOptions);
                }
                // Reinitializes the helper. The Cancel button depends on this call to discard
                // edits that have not been persisted.
                notificationOptionsHelper.Initialize();

                // Populate wave sound combo box
                LoadComboSounds();

                // Set Trigger Selection to first item
                if (listNotifyTrigger.Items != null && listNotifyTrigger.Items.Count > 0)
                {
                    // Changing the index raises SelectionChanged, which picks the alert and fills
                    // the controls. If the index is already 0, no event is raised, so the explicit
                    // call below still refreshes the controls.
                    listNotifyTrigger.SelectedIndex = 0;
                }

                // Populate controls on trigger selection change
                PopulateControlsOnTriggerSelectionChange();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "NotificationSettingsControl:PopulateOptions", ex);
            }
        }

        /* Purpose:     Applies changes made to the options
         * Parameters:  None
         * Return:      bool
         */
        public bool ApplyChanges()
        {
            bool bFlag = true;

            // Returns false without persisting when validation fails. Returns false when
            // persisting throws, after the exception is logged.
            if (!ValidateAllControls())
            {
                return false;
            }

            try
            {
                // Record user changes
                notificationOptionsHelper.PersistChanges();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "NotificationSettingsControl:ApplyChanges", ex);
                bFlag = false;
            }

            return bFlag;
        }

        /* Purpose:     Validates values in all edit controls
         * Parameters:  None
         * Return:      bool
         */
        public bool ValidateAllControls()
        {
            bool bFlag = true;

            return bFlag;
        }

        /* Purpose:     Apply the themes from resource files
 * Parameters:  None
 * Return:      Nothing
 */
        public void ApplyTheme()
        {
            // Grid
            gridNotifications.Background = Application.Current.Resources["spFormBackground"] as System.Windows.Media.Brush;

            // Notify Me 
            // Text Block: Trigger
            textBlockTrigger.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            textBlockTrigger.Foreground = Application.Current.Resources["spLabelForeground"] as System.Windows.Media.Brush;

            // Separator1
            separator1.Background = Application.Current.Resources["spGroupSeparatorBackground"] as System.Windows.Media.Brush;

            // List: Notify Trigger
            listNotifyTrigger.ItemContainerStyle = Application.Current.Resources["FXIRadListboxItemStyle"] as Style;
            listNotifyTrigger.Style = Application.Current.Resources["FXIRadListBoxStyle"] as Style;

            // Text Block: Trigger
            textBlockTriggerType.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            textBlockTriggerType.Foreground = Application.Current.Resources["spLabelForeground"] as System.Windows.Media.Brush;

            // Separator2
            separator2.Background = Application.Current.Resources["spGroupSeparatorBackground"] as System.Windows.Media.Brush;

            // Trigger based notification: Popup information
            checkBoxPopup.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;

            // Trigger based notification: Provide Voice Trigger
            checkBoxVoice.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;

            // Trigger based notification: Play Sound
            checkBoxPlaySound.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;

            //Comboe Box: Alert Type
            comboSounds.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            comboSounds.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboSounds.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

            // Browse Button
            buttonBrowse.Style = Application.Current.Resources["FXIButtonStyle"] as Style;

            // Text Block: Trader or Organization
            textBlockTriggerReciepients.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            textBlockTriggerReciepients.Foreground = Application.Current.Resources["spLabelForeground"] as System.Windows.Media.Brush;

            // Radio: Trader
            rbTrader.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;

            // Radio: Organization
            rbOrg.Style = Application.Current.Resources["FXIRadioButtonStyle"] as Style;

            //Customer trades option for Brokers
            cbCustomerTrades.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;

            // Cancel button
            btnCancel.Style = Application.Current.Resources["FXIButtonStyle"] as Style;
        }


        /* Purpose:     Clears the source of the alert media player
        * Parameters:  None
        * Return:      Nothing
        */
        public void ClearAlertSource()
        {
            try
            {
                if (player != null)
                {
                    // ClearValue removes the Source so the player drops its reference to the sound
                    // file. Errors are swallowed so that cleanup never throws.
                    player.ClearValue(MediaElement.SourceProperty);
                }
            }
            catch (Exception)
            {
                // Dont throw
            }
        }

        #region Event Handlers

        /* Purpose:     Event handler to handle the play voice alert unchecked event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnPlayVoiceUnchecked(object sender, RoutedEventArgs e)
        {
            // updateOptions is false while the controls are being set from code. Each handler
            // checks it so that loading an alert does not write values back into that alert.
            if (!updateOptions)
                return;

            if (selectedNotificationAlert != null)
            {
                selectedNotificationAlert.PlayVoiceAlert = false;
                // The audio option on the alert is kept in step with the Play sound checkbox,
                // which is not changed here.
                selectedNotificationAlert.PlayAudioAlert = checkBoxPlaySound.IsChecked == true;
            }
        }

        /* Purpose:     Event handler to handle the play voice alert checked event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnPlayVoiceChecked(object sender, RoutedEventArgs e)
        {
            if (!updateOptions)
                return;

            if (selectedNotificationAlert != null)
            {
                selectedNotificationAlert.PlayVoiceAlert = true;
            }
        }

        /* Purpose:     Event handler to handle the show message box unchecked event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnPopupUnchecked(object sender, RoutedEventArgs e)
        {
            if (!updateOptions)
                return;

            if (selectedNotificationAlert != null)
            {
                selectedNotificationAlert.DisplayMessageBox = false;
            }
        }

        /* Purpose:     Event handler to handle the Show message box checked event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnPopupChecked(object sender, RoutedEventArgs e)
        {
            if (!updateOptions)
                return;

            if (selectedNotificationAlert != null)
            {
                selectedNotificationAlert.DisplayMessageBox = true;
            }
        }

        /* Purpose:     Event handler to handle the list box SelectionChanged event
         * Parameters:  object : The object which initiated the method call
         *              SelectionChangedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnNotifyTriggerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection becomes null when the list is cleared. In that case the current alert
            // and the controls are left unchanged.
            if (listNotifyTrigger.SelectedItem != null)
            {
                DealAlert alert = notificationOptionsHelper.GetAlertOptionsForEvent(listNotifyTrigger.SelectedItem.ToString());
                selectedNotificationAlert = alert;
                PopulateControlsOnTriggerSelectionChange();
            }
        }

        /* Purpose:     Populate all controls on notification trigger (listbox)  selection change
         * Parameters:  None
         * Return:      Nothing
         */
        void PopulateControlsOnTriggerSelectionChange()
        {
            if (selectedNotificationAlert != null)
            {
                // Suppress write-back while the controls are set to the alert's values. It is
                // restored at the end of this block.
                updateOptions = false;
                checkBoxPopup.IsChecked = selectedNotificationAlert.DisplayMessageBox;
                checkBoxVoice.IsChecked = selectedNotificationAlert.PlayVoiceAlert;
                checkBoxPlaySound.IsChecked = selectedNotificationAlert.PlayAudioAlert;

                // A wave file not in the list, such as a file browsed earlier but not reloaded,
                // shows the first entry. Because updateOptions is false here, that fallback is not
                // written to the alert.
                if (comboSounds.Items.Contains(selectedNotificationAlert.AlertWaveFile))
                {
                    comboSounds.SelectedItem = selectedNotificationAlert.AlertWaveFile;
                }
                else
                {
                    comboSounds.SelectedIndex = 0;
                }

                // Enable Alert For Organization option only for Chief dealers in Organizations
                if (selectedNotificationAlert.DealEvent == Converter.ConvertToString(TradeAlertEvents.TradeIsVerified))
                {
                    tradesPanel.IsEnabled = BrameVan.Portable.GlobalData.AppData.IsChiefDealerUser;
                    // Same precedence as in InitializePostLogin: the broker rule overrides the
                    // chief dealer rule.
                    if (BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.HideBlotterOrganizationView && BrameVan.Portable.GlobalData.AppData.IsBrokerOrganization)
                    {
                        tradesPanel.IsEnabled = false;
                    }
                    tradeTypesPanel.IsEnabled = true;
                    cbCustomerTrades.IsEnabled = true;
                }
                else
                {
                    tradesPanel.IsEnabled = false;
                    tradeTypesPanel.IsEnabled = false;
                    cbCustomerTrades.IsEnabled = false;
                }
                rbOrg.IsChecked = selectedNotificationAlert.AlertsForOrganization;
                // The two radio buttons always show opposite states, derived from the single
                // AlertsForOrganization flag.
                rbTrader.IsChecked = !rbOrg.IsChecked;
                cbCustomerTrades.IsChecked = selectedNotificationAlert.AlertForCustomerTrades;
                cbESP.IsChecked = selectedNotificationAlert.AlertForESP;
                cbRFS.IsChecked = selectedNotificationAlert.AlertForRFS;
                // Write-back is turned on again before EnablePlaySoundControls. That method only
                // changes IsEnabled, so it raises no write-back events.
                updateOptions = true;

                EnablePlaySoundControls();
            }
        }

        /* Purpose:     Event handler to handle button click event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnBrowseButtonClick(object sender, RoutedEventArgs e)
        {
            string sWaveFile = GetWaveFileName();

            // An empty string means the dialog was cancelled or failed. The combo is then left
            // unchanged.
            if (string.IsNullOrEmpty(sWaveFile))
                return;

            if (!comboSounds.Items.Contains(sWaveFile))
            {
                // A new file is inserted at the top and is not added twice. Selecting it raises
                // SelectionChanged, which stores the path on the current alert.
                comboSounds.Items.Insert(0, sWaveFile);
            }
            comboSounds.SelectedItem = sWaveFile;
        }

        /* Purpose:     Event handler to handle button click event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnPlaySoundButtonClick(object sender, RoutedEventArgs e)
        {
            if (comboSounds.SelectedItem == null || string.IsNullOrEmpty(comboSounds.SelectedItem.ToString()))
                return;

            string sSelecedSound = comboSounds.SelectedItem.ToString();
            // Default sounds are stored as bare file names and are resolved against
            // SystemDirectory by plain concatenation, so SystemDirectory must end with a
            // separator. For example, "C:\App\" + "a.wav" gives "C:\App\a.wav". Browsed files are
            // already full paths.
            if (userOptions.ICCOptionsObj.NotificationOptionsObj.DefaultSoundFiles.Contains(sSelecedSound))
            {
                sSelecedSound = BrameVan.Portable.GlobalData.AppData.SystemDirectory + sSelecedSound;
            }

            // Checking first shows a user-facing error instead of letting Uri or the player fail
            // on a missing file.
            if (!File.Exists(sSelecedSound))
            {
                FXIAlertWindow alertWindow = new FXIAlertWindow(ApplicationInfo.ApplicatiionTitle,
                    MessageDisplayUtils.Instance.GetDisplayText("ID_FILE_NOT_FOUND"), AlertImages.Error);
                alertWindow.ShowValidationError(null, ValidationErrorWindowButtons.OK,ValidationErrorWindowButtons.OK);
                return;
            }

            // Uri needs an absolute path here. Play works only because the player's LoadedBehavior
            // is Manual in the XAML.
            player.Source = new Uri(sSelecedSound);
            player.Play();
        }

        /* Purpose:     Event handler to handle the PlaySound unchecked event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnPlaySoundUnchecked(object sender, RoutedEventArgs e)
        {
            if (!updateOptions)
                return;

            // There is no null check, unlike the popup and voice handlers. This handler relies on
            // updateOptions being true only after an alert has been loaded.
            selectedNotificationAlert.PlayAudioAlert = false;
            EnablePlaySoundControls();
        }

        /* Purpose:     Event handler to handle the PlaySound checked event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnPlaySoundChecked(object sender, RoutedEventArgs e)
        {
            if (!updateOptions)
                return;

            selectedNotificationAlert.PlayAudioAlert = true;
            EnablePlaySoundControls();
        }

        /* Purpose:     Enable or disable all controls of play sound based on enabled option
         * Parameters:  None
         * Return:      Nothing
         */
        void EnablePlaySoundControls()
        {
            // IsChecked.Value assumes the checkbox is never in the indeterminate (null) state. The
            // controls are set from bool values, so that state is not produced here.
            comboSounds.IsEnabled = checkBoxPlaySound.IsChecked.Value;
            buttonPlaySound.IsEnabled = checkBoxPlaySound.IsChecked.Value;
            buttonBrowse.IsEnabled = checkBoxPlaySound.IsChecked.Value;
        }

        /* Purpose:     Event handler to handle the combo box SelectionChanged event
         * Parameters:  object : The object which initiated the method call
         *              SelectionChangedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnComboSoundsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!updateOptions)
                return;

            // SelectedItem is null after Items.Clear, but LoadComboSounds sets updateOptions to
            // false first, so this line is not reached in that case.
            selectedNotificationAlert.AlertWaveFile = comboSounds.SelectedItem.ToString();
        }

        /* Purpose:     Event handler to handle media player media ended event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnMediaPlayEnded(object sender, RoutedEventArgs e)
        {
            // Stopping at the end lets the same sound be replayed. The trailing comment says it
            // also releases the playing sound.
            player.Stop(); // release the playing sound
        }

        /* Purpose:     Event handler to handle the customer trade click event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnAlertForCustomerTradesClicked(object sender, RoutedEventArgs e)
        {
            if (!updateOptions)
                return;

            selectedNotificationAlert.AlertForCustomerTrades = cbCustomerTrades.IsChecked.Value;
        }

        /* Purpose:     Event handler to handle the alert option trader/organization rb click event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnAlertForOptionClicked(object sender, RoutedEventArgs e)
        {
            if (!updateOptions)
                return;

            // Both radio buttons share this handler. Reading rbOrg covers both, because the two
            // are exclusive.
            selectedNotificationAlert.AlertsForOrganization = rbOrg.IsChecked.Value;
        }


        /* Purpose:     Event handler for the cancel button click event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            // Reloads the panel from the global options. The reload discards edits only because
            // PopulateOptions reinitializes the helper.
            Options userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            PopulateOptions(userOptions);
        }

        /* Purpose:     Event handler to handle the RFS check box click event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnAlertForRFSClicked(object sender, RoutedEventArgs e)
        {
            if (!updateOptions)
                return;

            selectedNotificationAlert.AlertForRFS = cbRFS.IsChecked.Value;
        }

        /* Purpose:     Event handler to handle the ESP check box click event
         * Parameters:  object : The object which initiated the method call
         *              RoutedEventArgs : The event object instance
         * Return:      Nothing
         */
        void OnAlterForESPClicked(object sender, RoutedEventArgs e)
        {
            if (!updateOptions)
                return;

            selectedNotificationAlert.AlertForESP = cbESP.IsChecked.Value;
        }

        #endregion

        #region Helper Methods

        /* Purpose:     Subscribe to control events
         * Parameters:  None
         * Return:      Nothing
         */
        void SubscribeToControlEvents()
        {
            // List box
            listNotifyTrigger.SelectionChanged += OnNotifyTriggerSelectionChanged;

            // Check Boxes
            checkBoxPopup.Checked += OnPopupChecked;
            checkBoxPopup.Unchecked += OnPopupUnchecked;
            checkBoxVoice.Checked += OnPlayVoiceChecked;
            checkBoxVoice.Unchecked += OnPlayVoiceUnchecked;
            checkBoxPlaySound.Checked += OnPlaySoundChecked;
            checkBoxPlaySound.Unchecked += OnPlaySoundUnchecked;

            // Sound combo
            buttonPlaySound.Click += OnPlaySoundButtonClick;
            buttonBrowse.Click += OnBrowseButtonClick;
            comboSounds.SelectionChanged += OnComboSoundsSelectionChanged;

            // Media player
            player.MediaEnded += new RoutedEventHandler(OnMediaPlayEnded);

            // Alert for organization / trader radio buttons
            rbOrg.Click += OnAlertForOptionClicked;
            rbTrader.Click += OnAlertForOptionClicked;

            cbCustomerTrades.Click += OnAlertForCustomerTradesClicked;

            // Cancel button
            btnCancel.Click += OnCancelClicked;

            //ESP
            cbESP.Click += OnAlterForESPClicked;
            cbRFS.Click += OnAlertForRFSClicked;
        }

        /* Purpose:     Gets a user selected wave file
         * Parameters:  None
         * Return:      string
         */
        string GetWaveFileName()
        {
            string sWaveFile = string.Empty;
            try
            {
                OpenFileDialog openDialog = new OpenFileDialog();
                openDialog.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                // If the localized title cannot be found, the dialog keeps its default title
                // instead of failing.
                try
                {
                    openDialog.Title = MessageDisplayUtils.Instance.GetDisplayText("ID_WAVE_FILE_DLG_TITLE");
                }
                catch
                { }
                openDialog.Filter = "Sounds (*.wav)|*.wav";
                openDialog.FilterIndex = 1;
                // RestoreDirectory puts the process's current directory back after the dialog
                // closes. Relative paths elsewhere are therefore not affected by where the user
                // browsed.
                openDialog.RestoreDirectory = true;

                if (openDialog.ShowDialog() == true)
                {
                    sWaveFile = openDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at NotificationSettingsControl.GetWaveFileName(): ", ex);
            }
            // Returns string.Empty on cancel or on any exception, never null.
            return sWaveFile;
        }

        /* Purpose:     Populate the alert wave types
         * Parameters:  None
         * Return:      Nothing
         */
        void LoadComboSounds()
        {
            // Clearing and refilling raises SelectionChanged. Suppressing write-back keeps the
            // current alert's wave file from being overwritten.
            updateOptions = false;
            comboSounds.Items.Clear();
            List<string> defSoundFiles = userOptions.ICCOptionsObj.NotificationOptionsObj.DefaultSoundFiles;
            List<string> soundFilesList = new List<string>();
            soundFilesList.AddRange(defSoundFiles);

            // Add the custom sound file path from resource file to wave combo if any
            DealAlert tradeVerificationAlert = userOptions.ICCOptionsObj.NotificationOptionsObj.TradeVerificationAlert;
            // Custom wave files already set on these three alerts are added so that they can be
            // matched and selected. Empty or duplicate entries are skipped.
            if (tradeVerificationAlert != null && !string.IsNullOrEmpty(tradeVerificationAlert.AlertWaveFile))
            {
                // Check if the resource path wav is again part of the default wavs
                if (!soundFilesList.Contains(tradeVerificationAlert.AlertWaveFile))
                {
                    // Not contained - hence add to list
                    soundFilesList.Insert(0, tradeVerificationAlert.AlertWaveFile);
                }
            }

            DealAlert orderExpiryAlert = userOptions.ICCOptionsObj.NotificationOptionsObj.OrderExpiryAlert;
            if (orderExpiryAlert != null && !string.IsNullOrEmpty(orderExpiryAlert.AlertWaveFile))
            {
                // Check if the resource path wav is again part of the default wavs
                if (!soundFilesList.Contains(orderExpiryAlert.AlertWaveFile))
                {
                    // Not contained - hence add to list
                    soundFilesList.Insert(0, orderExpiryAlert.AlertWaveFile);
                }
            }

            DealAlert orderCancellationAlert = userOptions.ICCOptionsObj.NotificationOptionsObj.OrderCancellationAlert;
            if (orderCancellationAlert != null && !string.IsNullOrEmpty(orderCancellationAlert.AlertWaveFile))
            {
                // Check if the resource path wav is again part of the default wavs
                if (!soundFilesList.Contains(orderCancellationAlert.AlertWaveFile))
                {
                    // Not contained - hence add to list
                    soundFilesList.Insert(0, orderCancellationAlert.AlertWaveFile);
                }
            }

            foreach (string item in soundFilesList)
            {
                comboSounds.Items.Add(item);
            }

            // Write-back is turned on here, before an alert is selected. Handlers therefore rely
            // on selectedNotificationAlert already being set from an earlier selection.
            updateOptions = true;
        }

        #endregion
    }
}
