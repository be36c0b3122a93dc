/*
 * Runs a dedicated thread that requests risk warehouse updates for the user's selected pair,
 * waiting at least 2000 ms between requests (30000 ms while DisConnected). After each request it
 * blocks on an AutoResetEvent until the store calls Set on AutoResetEventObj, usually once the
 * response has been handled. The store also sets DisConnected; the poller never reads responses
 * itself. Disponse raises a stop flag that the loop checks after each interval wait.
 */
using System;
using System.Threading;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Common.GridAPI;

namespace BrameVan.Common.Data
{
    class RiskWarehousePoller
    {
        const int POLLING_INTERVAL = 2000;
        const int DISCONNECTED_POLLING_INTERVAL = 30000;
        DateTime timeLastPollingRequestSent = DateTime.Now;             // Start first polling immediately
        /// <summary>
        /// Created by the polling thread itself, so AutoResetEventObj returns null until
        /// StartPolling has run.
        /// </summary>
        AutoResetEvent autoResetEvent;
        bool stopPolling = false;
        Options userOptions;
        Thread pollingThread;
        bool disConnected;

        #region Instance Methods

        public void IntializePostLogin()
        {
        }

        /// <summary>
        /// Ends any running polling thread and disposes its event, then starts a new thread, which
        /// creates its own event.
        /// </summary>
        public void Start()
        {
            if (pollingThread != null && pollingThread.IsAlive)
            {
                try
                {
                    pollingThread.Abort();
                }
                catch (ThreadAbortException) { }

                finally
                {
                    if (autoResetEvent != null)
                        autoResetEvent.Dispose();                    
                }
            }
            
            stopPolling = false;

            pollingThread = new Thread(new ThreadStart(StartPolling));
            pollingThread.Start();            
        }

        public void Disponse()
        {
            stopPolling = true;
        }

        private void StartPolling()
        {
            // Created signalled, so the first interval wait returns at once and the first request
            // goes out immediately.
            autoResetEvent = new AutoResetEvent(true);

            MessageLogger.Instance.LogMessage("Starting Risk warehouse snapshot & summary poller.");

            while (true)
            {
                // If the last request went out 500 ms ago and the interval is 2000 ms, the thread
                // waits up to 1500 ms; a Set from the store ends the wait early.
                double timeElapsed = DateTime.Now.Subtract(timeLastPollingRequestSent).TotalMilliseconds;
                int pollingInterval = GetPollingInterval();
                #region Wait for predefined polling interval before sending next snapshot request
                if (timeElapsed < pollingInterval)
                    autoResetEvent.WaitOne(pollingInterval - (int)timeElapsed);
                #endregion

                // Checked only after the interval wait, not while the thread is waiting for a
                // response.
                if (stopPolling)
                    break;

                userOptions = AppData.OptionsObj as Options;
                // With no selected pair no request is sent, but the time is still stamped, so the
                // check repeats after one more interval.
                if (userOptions != null && !string.IsNullOrEmpty(userOptions.ICCOptionsObj.MarketMakerOptionsObj.SelectedCcyPair))
                {
                    timeLastPollingRequestSent = DateTime.Now;
                    GridAPIClient.Instance.GetRiskWarehouseDataUpdates(userOptions.ICCOptionsObj.MarketMakerOptionsObj.SelectedCcyPair);
                    #region Stop polling till previous update response is received
                    // No timeout: the thread stays here until the store calls Set on the event.
                    autoResetEvent.WaitOne();
                    #endregion
                }
                else
                    timeLastPollingRequestSent = DateTime.Now;
            }
            MessageLogger.Instance.LogMessage("Stopped Risk warehouse snapshot & summary poller.");
        }

        /// <summary>
        /// Returns the longer interval while DisConnected is true, so a lost session is polled less
        /// often.
        /// </summary>
        private int GetPollingInterval()
        {
            if (disConnected)
                return DISCONNECTED_POLLING_INTERVAL;
            return POLLING_INTERVAL;
        }
        #endregion

        #region Instance Properties

        public bool StopPolling
        {
            get { return stopPolling; }
            set { stopPolling = value; }
        }

        public AutoResetEvent AutoResetEventObj
        {
            get { return autoResetEvent; }
        }

        public bool DisConnected
        {
            get { return disConnected; }
            set { disConnected = value; }
        }
        #endregion
    }
}
