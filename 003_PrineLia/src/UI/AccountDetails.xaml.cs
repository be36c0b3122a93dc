/*
 * Shows the account balance, current balance, margin available, margin used and unrealized
 * profit-and-loss figures in five text blocks and keeps them current from grid API push updates.
 * InitializePostLogin caches the user options and starts a background task that subscribes for
 * updates. Each update batch is stored either as organization-level data or under its legal
 * entity. GetAccountDetailsData picks the entry for the default or selected legal entity, falling
 * back to the organization-level one. UpdateUI shows that entry, moving to the UI thread when
 * needed and showing N/A when nothing is available. ReleaseResources cancels the subscription on
 * another background task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Common.GridAPI;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Common.RefData;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for AccountDetails.xaml
    /// </summary>
    public partial class AccountDetails : UserControl
    {
        /// <summary>
        /// Latest update per legal entity, keyed by LegalEntity; a newer update for the same entity
        /// replaces the older one.
        /// </summary>
        private Dictionary<string, AccountDetailsData> accountDetailsDataCollection = new Dictionary<string, AccountDetailsData>();
        /// <summary>
        /// Latest update that carried no legal entity; used whenever the chosen legal entity has no
        /// entry of its own.
        /// </summary>
        private AccountDetailsData orgAccountDetailsData;
        /// <summary>
        /// Set only by InitializePostLogin; GetAccountDetailsData reads it, so Update,
        /// ApplySettings and incoming updates depend on that call having run first.
        /// </summary>
        private Options userOptions;
        /// <summary>
        /// Delegate back to UpdateUI, so a call made off the UI thread can queue itself on the
        /// dispatcher with its argument.
        /// </summary>
        private Action<AccountDetailsData> uiUpdater;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountDetails"/> class.
        /// </summary>
        public AccountDetails()
        {
            InitializeComponent();
            uiUpdater = new Action<AccountDetailsData>(UpdateUI);
            // Starts every field at N/A until the first update arrives.
            ClearUI();
        }

        /// <summary>
        /// To subscibe for account details update
        /// </summary>
        private void SubscribeForAccountDetailsData()
        {
            Action SubscribeAccountDetailsAction = () =>
            {
                // Up to five attempts; an exception ends the loop at once, while a failed or null
                // response waits ten seconds and tries again.
                for (int index = 0; index < 5; ++index)
                {
                    AccountDetailsSubscriptionRequest subRequest = new AccountDetailsSubscriptionRequest(new List<string>());
                    AccountDetailsSubscriptionResponse subResponse = null;

                    try
                    {
                        subResponse = GridAPIClient.Instance.SubscribeForAccountDetailsUpdates(subRequest);
                    }
                    catch (Exception ex)
                    {
                        MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while subcribing for account details updates", ex);
                        break;
                    }

                    if (subResponse != null)
                    {
                        if (subResponse.IsSuccessful == true)
                        {
                            // The update handler is attached only after the server accepts the
                            // subscription, so no updates are processed before that.
                            GridAPIClient.Instance.AccountDetailsUpdateReceived += new AccountDetailsUpdateEventHandler(OnAccountDetailsUpdateReceived);
                            break;
                        }

                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFORMATION, subResponse.ErrorMessage);
                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFORMATION, "Retrying subscription for account details updates Count:" + index);
                    }
                    // Reached only after a failed or null response, including the fifth one, so a
                    // run that never succeeds takes about fifty seconds.
                    Thread.Sleep(new TimeSpan(0, 0, 10));
                }
            };

            // Runs on a thread-pool task so the ten-second retry waits never block the caller,
            // which is the UI during login.
            Task task1 = new Task(SubscribeAccountDetailsAction);
            task1.Start();
        }

        /// <summary>
        /// To unsubscibe for account details update
        /// </summary>
        private void UnsubscribeAccountDetailsUpdate()
        {
            Action UnsubscribeOrderUpdatesAction = () =>
            {
                // Same retry pattern as the subscription: five tries, ten seconds apart, with an
                // exception stopping at once.
                for (int index = 0; index < 5; ++index)
                {
                    AccountDetailsSubscriptionRequest accDetailsUnSubRequest = new AccountDetailsSubscriptionRequest(new List<string>());
                    AccountDetailsSubscriptionResponse accDetilsSubResponse = null;

                    try
                    {
                        accDetilsSubResponse = GridAPIClient.Instance.CancelAccountDetailsSubscription(accDetailsUnSubRequest);
                    }
                    catch (Exception ex)
                    {
                        MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception while cancelling subscription for account details updates", ex);
                        break;
                    }

                    if (accDetilsSubResponse != null)
                    {
                        if (accDetilsSubResponse.IsSuccessful == true)
                        {
                            break;
                        }

                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFORMATION, accDetilsSubResponse.ErrorMessage);
                        MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFORMATION, "Retrying unsubscription for account details updates Count:" + index);
                    }
                    Thread.Sleep(new TimeSpan(0, 0, 10));
                }
            };

            Task unsubscribeTask = new Task(UnsubscribeOrderUpdatesAction);
            unsubscribeTask.Start();
        }

        /// <summary>
        /// Updates UI with the given account details
        /// </summary>
        /// <param name="AccountDetailsDataObj">Account details to display</param>
        private void UpdateUI(AccountDetailsData AccountDetailsDataObj)
        {
            // Updates can arrive on a non-UI thread; the call is queued to the dispatcher and
            // re-enters this method there, where CheckAccess is true.
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(uiUpdater, AccountDetailsDataObj);
            }
            else
            {
                if (AccountDetailsDataObj != null)
                {
                    textBlockAccountBalanceValue.Text = AccountDetailsDataObj.DisplayAccountBalance;
                    textBlockCurrentBalanceValue.Text = AccountDetailsDataObj.DisplayCurrentBalance;
                    textBlockMarginAvailableValue.Text = AccountDetailsDataObj.DisplayMarginAvailable;
                    textBlockMarginUsedValue.Text = AccountDetailsDataObj.DisplayMarginUsed;
                    textBlockUnrealizedAmtValue.Text = AccountDetailsDataObj.DisplayUnrealizedPnL;
                }
                else
                {
                    // A null entry means no data for the chosen legal entity or the organization,
                    // so the fields go back to N/A.
                    ClearUI();
                }
            }
        }

        /// <summary>
        /// Clears UI
        /// </summary>
        private void ClearUI()
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.BeginInvoke(new Action(ClearUI));
            }
            else
            {
                textBlockAccountBalanceValue.Text = "N/A";
                textBlockCurrentBalanceValue.Text = "N/A";
                textBlockMarginAvailableValue.Text = "N/A";
                textBlockMarginUsedValue.Text = "N/A";
                textBlockUnrealizedAmtValue.Text = "N/A";
            }
        }

        /// <summary>
        /// Apply theme to the UserControl
        /// </summary>
        internal void ApplyTheme()
        {
            // Each brush lookup uses "as", so a missing key or a brush of another type sets the
            // property to null.
            borderAccountDetails.Background = Application.Current.Resources["adBackgroundColor"] as System.Windows.Media.SolidColorBrush;

            System.Windows.Media.SolidColorBrush keyForeground = Application.Current.Resources["adKeyForegroundColor"] as System.Windows.Media.SolidColorBrush;
            textBlockAccountBalance.Foreground = keyForeground;
            textBlockCurrentBalance.Foreground = keyForeground;
            textBlockMarginAvailable.Foreground = keyForeground;
            textBlockMargineUsed.Foreground = keyForeground;
            textBlockUnrealizedAmt.Foreground = keyForeground;

            System.Windows.Media.SolidColorBrush valueForeground = Application.Current.Resources["adValueForegroundColor"] as System.Windows.Media.SolidColorBrush;
            textBlockAccountBalanceValue.Foreground = valueForeground;
            textBlockCurrentBalanceValue.Foreground = valueForeground;
            textBlockMarginAvailableValue.Foreground = valueForeground;
            textBlockMarginUsedValue.Foreground = valueForeground;
            textBlockUnrealizedAmtValue.Foreground = valueForeground;
        }

        /// <summary>
        /// Initialize post login
        /// </summary>
        internal void InitializePostLogin()
        {
            userOptions = AppData.OptionsObj as Options;
            SubscribeForAccountDetailsData();
        }

        /// <summary>
        /// Apply the settings
        /// </summary>
        internal void ApplySettings()
        {
            // Runs ApplyFormatting on every cached entry, including the organization-level one,
            // before the current entry is displayed again.
            foreach (AccountDetailsData obj in accountDetailsDataCollection.Values)
            {
                obj.ApplyFormatting();
            }

            if (orgAccountDetailsData != null)
            {
                orgAccountDetailsData.ApplyFormatting();
            }

            UpdateUI(GetAccountDetailsData());
        }

        /// <summary>
        /// Clears
        /// </summary>
        internal void Clear()
        {
            ClearUI();
        }

        /// <summary>
        /// Release resources
        /// </summary>
        internal void ReleaseResources()
        {
            UnsubscribeAccountDetailsUpdate();
        }

        internal void Update()
        {
            UpdateUI(GetAccountDetailsData());
        }

        /// <summary>
        /// Triggered on Account details update
        /// </summary>
        private void OnAccountDetailsUpdateReceived(object sender, List<AccountDetailsData> AccountDetailsUpdateDataCollection)
        {
            try
            {
                // A null or empty batch changes nothing and leaves the display as it was.
                if (AccountDetailsUpdateDataCollection == null || AccountDetailsUpdateDataCollection.Count == 0)
                {
                    return;
                }

                foreach (AccountDetailsData accData in AccountDetailsUpdateDataCollection)
                {
                    // Entries without a currency are ignored; entries with no legal entity become
                    // the organization-level data.
                    if (accData != null && !string.IsNullOrEmpty(accData.Currency))
                    {
                        if (string.IsNullOrEmpty(accData.LegalEntity))
                        {
                            orgAccountDetailsData = accData;
                        }
                        else
                        {
                            accountDetailsDataCollection[accData.LegalEntity] = accData;
                        }
                    }
                }

                // Redisplays once after the whole batch, so a batch with several entities
                // refreshes the UI only once.
                UpdateUI(GetAccountDetailsData());
            }
            catch (Exception ex)
            {
                // Exceptions are logged here rather than passed back to whatever raised the update
                // event.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Error while processing account details. ", ex);
            }
        }

        private AccountDetailsData GetAccountDetailsData()
        {
            AccountDetailsData accountDetails = null;
            // Users without legal-entity trading permission always see their default legal entity;
            // with permission, the one they selected.
            String selectedLE = userOptions.ICCOptionsObj.DefaultLegalEntity;
            if(AppData.UserPermissionsObj.AllowLegalEntityTrading)
            {
                selectedLE = userOptions.ICCOptionsObj.SelectedLegalEntity;
            }

            // For example, if "LE1" is selected but no update for it has arrived, accountDetails
            // stays null and the organization-level data is used instead, or null if that is
            // missing too.
            if(!String.IsNullOrEmpty(selectedLE) && accountDetailsDataCollection.ContainsKey(selectedLE))
            {
                accountDetails = accountDetailsDataCollection[selectedLE];
            }
            if(accountDetails == null)
            {
                accountDetails = orgAccountDetailsData;
            }

            return accountDetails;
        }
    }
}
