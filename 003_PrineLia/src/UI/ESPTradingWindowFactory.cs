/*
 * Keeps a small static pool of pre-built trading windows so a new one can be handed out without
 * waiting for its construction. CreateInitialTradingWindows tops the queue up to two.
 * GetNewFXTradingWindow takes a window from the queue, or builds one if the queue is empty, and
 * when the queue has run dry it schedules one replacement, built on the UI dispatcher two seconds
 * later. The enqueues and dequeues in these creation and hand-out paths run under lockObj, and
 * ReleaseResources and ApplyTheme act only on windows still waiting in the queue.
 */
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Threading;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public class ESPTradingWindowFactory
    {
        static Queue<ESPTradingWindow> tradingWindowQueue = new Queue<ESPTradingWindow>();

        private static object lockObj = new object();

        private static int INITIAL_MAX_TRADING_WINDOW_COUNT = 2;
        private static Action createESPTradingWindowEx;

        public static void CreateInitialTradingWindows()
        {
            try
            {
                // With one window already queued this creates 2 - 1 = 1 window; with two or more
                // queued, the loop does not run. Construction errors are swallowed.
                int createNumWindows = INITIAL_MAX_TRADING_WINDOW_COUNT - tradingWindowQueue.Count;
                ESPTradingWindow FXTradingWindowObj;
                for (int i = 0; i < createNumWindows; i++)
                {
                    FXTradingWindowObj = new ESPTradingWindow();
                    lock (lockObj)
                    {
                        tradingWindowQueue.Enqueue(FXTradingWindowObj);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public static ESPTradingWindow GetNewFXTradingWindow()
        {
            ESPTradingWindow FXTradingWindowObj = null;
            if (tradingWindowQueue.Count > 0)
            {
                lock (lockObj)
                {
                    FXTradingWindowObj = tradingWindowQueue.Dequeue();
                }
            }

            // An empty queue means the caller pays for construction directly.
            if (FXTradingWindowObj == null)
            {
                FXTradingWindowObj = new ESPTradingWindow();
            }

            // Refilling is deferred: after a 2000 ms wait on a separate task, one window is
            // constructed through Application.Current.Dispatcher so the control is created on the
            // UI thread; construction errors are swallowed.
            if (tradingWindowQueue.Count == 0)
            {
                Action createFXTradingWindowEx = new Action(() =>
                    {
                        try
                        {
                            ESPTradingWindow FXTradingWindowObj1 = new ESPTradingWindow();
                            lock (lockObj)
                            {
                                tradingWindowQueue.Enqueue(FXTradingWindowObj1);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    });

                new Task(() =>
                {
                    Thread.Sleep(2000);
                    Application.Current.Dispatcher.BeginInvoke(createFXTradingWindowEx);
                }
                ).Start();
            }

            // The layout is refreshed without animation so the window's rows and columns match the
            // current layout before it is returned, whether it came from the pool or was newly
            // built.
            FXTradingWindowObj.UpdateOCXLayout(false);

            return FXTradingWindowObj;
        }

        public static void ReleaseResources()
        {
            // Queued windows are drained into a list first and then released; windows already
            // handed out are not touched.
            List<ESPTradingWindow> releasedFXTradingWindowObjList = new List<ESPTradingWindow>();
            int count;
            if (tradingWindowQueue.Count > 0)
            {
                count = tradingWindowQueue.Count;
                for (int i = 0; i < count; i++)
                {
                    releasedFXTradingWindowObjList.Add(tradingWindowQueue.Dequeue());
                }

                foreach (ESPTradingWindow win in releasedFXTradingWindowObjList)
                {
                    win.ReleaseResources();
                }
            }
        }

        public static void ApplyTheme()
        {
            // Windows waiting in the pool are re-themed so a later hand-out shows the current
            // theme.
            lock (lockObj)
            {
                foreach (ESPTradingWindow obj in tradingWindowQueue)
                {
                    obj.ApplyTheme();
                }
            }
        }
    }
}
