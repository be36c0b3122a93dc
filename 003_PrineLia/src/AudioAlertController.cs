/*
 * Plays a sound for trade notifications on a WPF MediaElement and signals an AutoResetEvent once
 * each notification is finished with, for whoever waits on AutoResetEventObj. IntializePostLogin
 * must run first to hand over the player and read the user's Options. PlayAlert then moves itself
 * onto the UI dispatcher, skips disabled or repeated notifications, resolves the sound file and
 * starts playback. The media ended and failed handlers, the error path and ReleaseResources go
 * through NotifyAutoReset, which sets the signal and clears the playing flag. IsAudioAlertEnabled
 * and GetAlertFile both read the per-event settings chosen by GetDealAlert.
 */
using BrameVan.Common.RefData;
using BrameVan.Portable;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using PrineLia.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PrineLia
{
    class AudioAlertController
    {
        /// <summary>
        /// Created once so PlayAlert can re-post itself to the dispatcher with the same argument.
        /// </summary>
        private PlayAlertEventHandler playAlertEventHandler;

        /// <summary>
        /// Holds keys from NotificationData.GetKey that have already been handled. PlayAlert and
        /// ReleaseResources touch it only after their CheckAccess passes, so it is used on the UI
        /// thread.
        /// </summary>
        private List<string> notificationKeys = new List<string>();
        /// <summary>
        /// Starts unsignaled. Being auto-reset, each Set releases one waiting thread and then
        /// resets.
        /// </summary>
        private AutoResetEvent autoReset = new AutoResetEvent(false);
        private Options userOptions;
        private MediaElement player;
        /// <summary>
        /// True from Play until NotifyAutoReset runs. ReleaseResources uses it to decide whether to
        /// call Stop.
        /// </summary>
        private bool audioPlaying;

        public AudioAlertController()
        {
            playAlertEventHandler = new PlayAlertEventHandler(PlayAlert);
        }

        public void IntializePostLogin(MediaElement MediaElementObj)
        {
            player = MediaElementObj;
            // A null or non-Options value leaves userOptions null. The settings lookups then throw
            // inside their catch blocks, so no alert plays.
            userOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            //subscribe to media ended event of media element
            if (player != null)
            {
                try
                {
                    // Removing before adding keeps a single subscription when this runs again
                    // after a later login. The finally re-adds the handlers even if removal
                    // throws.
                    player.MediaEnded -= OnMediaPlayingEnded;
                    player.MediaFailed -= OnMediaLoadFailed;
                }
                finally
                {
                    player.MediaEnded += OnMediaPlayingEnded;
                    player.MediaFailed += OnMediaLoadFailed;
                }
            }
        }

        public void PlayAlert(NotificationData NotificationDataObj)
        {
            //if no audio alert event received, return
            if (NotificationDataObj == null)
            {
                autoReset.Set();
                return;
            }

            if (!IsAudioAlertEnabled(NotificationDataObj))
            {
                autoReset.Set();
                return;
            }

            Dispatcher disp = null;

            disp = System.Windows.Application.Current.Dispatcher;
            
            if (!disp.CheckAccess())
            {
                // This off-thread call returns without signaling. The queued call on the UI thread
                // does the signaling later.
                disp.BeginInvoke(playAlertEventHandler, NotificationDataObj);
                return;
            }

            string keyval = NotificationDataObj.GetKey();

            // The key list grows for the whole session and is emptied only in ReleaseResources, so
            // a key plays at most once per login. A duplicate sets the signal and returns.
            if (notificationKeys.Contains(keyval))
            {
                MessageLogger.Instance.LogMessage("Audio Alert: Duplicate Message: " + keyval);
                autoReset.Set();
                return;
            }
            else
                notificationKeys.Add(keyval);

            try
            {
                Uri audioFile = GetAlertFile(NotificationDataObj.AlertEvent);
                // An unusable file path sets the signal and returns, and audioPlaying stays
                // false.
                if (audioFile == null)
                {
                    autoReset.Set();
                    return;
                }

                MessageLogger.Instance.LogMessage("Audio Alert: Playing for: " + keyval);

                // On success the signal is not set here. Completion arrives later through
                // MediaEnded or MediaFailed, which signal the event.
                player.Source = audioFile;
                player.Play();
                audioPlaying = true;
            }
            catch (Exception)
            {
                // A failure while setting the source or playing still signals and clears the
                // playing flag, so a waiter is not left blocked.
                NotifyAutoReset();
            }
        }

        internal void ReleaseResources()
        {
            //if control is not on UI thread call using invoke 
            try
            {
                Dispatcher disp = null;

                disp = System.Windows.Application.Current.Dispatcher;

                // The return inside try still runs the finally. The off-thread call therefore
                // signals at once, and the queued call signals again after releasing.
                if (!disp.CheckAccess())
                {
                    disp.BeginInvoke(new ClearUIEventHandler(ReleaseResources));
                    return;
                }

            
                if (audioPlaying)
                    player.Stop();

                player.Close();
              
                // Clearing the keys lets the same notifications play again after the next login.
                notificationKeys.Clear();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at AudioAlertController:Clear", ex);
            }
            finally
            {
                NotifyAutoReset();
            }
        }

        void OnMediaLoadFailed(object sender, ExceptionRoutedEventArgs e)
        {
            //signal the handle
            NotifyAutoReset();
        }

        void OnMediaPlayingEnded(object sender, RoutedEventArgs e)
        {
            //notify handle
            NotifyAutoReset();
        }

        /// <summary>
        /// Clearing audioPlaying here keeps ReleaseResources from calling Stop on a player that has
        /// already finished or failed.
        /// </summary>
        private void NotifyAutoReset()
        {
            if (autoReset != null)
                autoReset.Set();

            audioPlaying = false;
        }

        /// <summary>
        /// Maps the three handled events to their settings. Any other event gets null, which
        /// IsAudioAlertEnabled and GetAlertFile both treat as no alert.
        /// </summary>
        private DealAlert GetDealAlert(TradeAlertEvents TradeAlertEvent)
        {
            DealAlert dealAlert = null;

            if (TradeAlertEvent == TradeAlertEvents.Verification)
                dealAlert = userOptions.ICCOptionsObj.NotificationOptionsObj.TradeVerificationAlert;
            else if (TradeAlertEvent == TradeAlertEvents.OrderExpiry)
                dealAlert = userOptions.ICCOptionsObj.NotificationOptionsObj.OrderExpiryAlert;
            else if (TradeAlertEvent == TradeAlertEvents.OrderCancellation)
                dealAlert = userOptions.ICCOptionsObj.NotificationOptionsObj.OrderCancellationAlert;

            return dealAlert;
        }

        private bool IsAudioAlertEnabled(NotificationData NotificationDataObj)
        {
            bool retVal = false;
           
            try
            {
                TradeAlertEvents tradeAlertEvent = NotificationDataObj.AlertEvent;
                DealAlert dealAlert = GetDealAlert(tradeAlertEvent);

                // Verification alerts are narrowed further. RFS uses AlertForRFS, ESP uses
                // AlertForESP, and any other trading event keeps true.
                if (dealAlert != null && dealAlert.PlayAudioAlert && !string.IsNullOrEmpty(dealAlert.AlertWaveFile))
                {
                    retVal = true;

                    if (NotificationDataObj.AlertEvent == TradeAlertEvents.Verification)
                    {
                        if (NotificationDataObj.TradeObj.TradingEvent == TradingEvents.RFS)
                            retVal = dealAlert.AlertForRFS;
                        else if (NotificationDataObj.TradeObj.TradingEvent == TradingEvents.ESP)
                            retVal = dealAlert.AlertForESP;

                        // A false from the RFS/ESP flag ends here, without the file check. Past
                        // this point, with AlertsForOrganization off, a trade qualifies only if
                        // its Trader is the logged-in user and its CustomerOrg is the user's
                        // organization, or if it is a maker trade while AlertForCustomerTrades is
                        // on. Turning AlertsForOrganization on admits any trade from the user's
                        // organization. For example, a colleague's non-maker trade in the same
                        // organization alerts only when AlertsForOrganization is true.
                        if (!retVal)
                            return retVal;

                        //Checking if Deal is a direct trade (Trade from my organisation) or from other organisation(Trade from other organization)
                        if (!dealAlert.AlertsForOrganization)
                            retVal = ((NotificationDataObj.TradeObj.Trader == BrameVan.Portable.GlobalData.UserInfo.UserName && NotificationDataObj.TradeObj.CustomerOrg == BrameVan.Portable.GlobalData.UserInfo.OrganizationName) || (dealAlert.AlertForCustomerTrades && NotificationDataObj.TradeObj.Maker ));
                        else
                            retVal = (NotificationDataObj.TradeObj.CustomerOrg == BrameVan.Portable.GlobalData.UserInfo.OrganizationName) || (dealAlert.AlertForCustomerTrades && NotificationDataObj.TradeObj.Maker);
                    }

                    // Names listed in DefaultSoundFiles are taken relative to SystemDirectory by
                    // plain concatenation; other names are used as given. This existence check
                    // applies to every event type.
                    string alarmFile = dealAlert.AlertWaveFile;
                    if (userOptions.ICCOptionsObj.NotificationOptionsObj.DefaultSoundFiles.Contains(alarmFile))
                    {
                        alarmFile = BrameVan.Portable.GlobalData.AppData.SystemDirectory + alarmFile;
                    }

                    if (!System.IO.File.Exists(alarmFile))
                        retVal = false;
                }
            }
            catch
            {
            }

            // Any exception is swallowed, and retVal is returned as it stood when the exception
            // was thrown.
            return retVal;
        }

        /// <summary>
        /// Resolves the same path as IsAudioAlertEnabled, but as an absolute Uri. A non-default
        /// path that is not absolute makes the Uri constructor throw, which is caught and yields
        /// null.
        /// </summary>
        private Uri GetAlertFile(TradeAlertEvents AlertEvent)
        {
            string alarmFile = string.Empty;
            Uri waveFile = null;

            try
            {
                DealAlert dealAlert = GetDealAlert(AlertEvent);

                if (dealAlert != null && dealAlert.PlayAudioAlert && !string.IsNullOrEmpty(dealAlert.AlertWaveFile))                           
                {
                    alarmFile = dealAlert.AlertWaveFile;

                    if (userOptions.ICCOptionsObj.NotificationOptionsObj.DefaultSoundFiles.Contains(alarmFile))
                    {
                        waveFile = new Uri(BrameVan.Portable.GlobalData.AppData.SystemDirectory + alarmFile, UriKind.Absolute);
                    }
                    else
                        waveFile = new Uri(alarmFile, UriKind.Absolute);
                }
            }
            catch
            {
            }

            return waveFile;
        }

        /// <summary>
        /// Waiters block on this handle until the current notification has played, failed or been
        /// skipped.
        /// </summary>
        public AutoResetEvent AutoResetEventObj
        {
            get { return autoReset; }
        }

        public bool AudioPlaying
        {
            get { return audioPlaying; }
        }

        /// <summary>
        /// Matches PlayAlert's signature so Dispatcher.BeginInvoke can pass the NotificationData
        /// through.
        /// </summary>
        private delegate void PlayAlertEventHandler(NotificationData NotificationData);

    }
}
