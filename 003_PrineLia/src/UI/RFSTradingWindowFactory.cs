/*
 * Keeps a static queue of pre-built ESPTradingWindow instances, so a caller can be handed a window
 * that already exists instead of waiting for one to be constructed. CreateInitialTradingWindows
 * fills the queue up to two windows. GetNewFXTradingWindow takes one from the queue, or builds one
 * if the queue is empty, and when that leaves the queue empty it schedules a replacement.
 * ApplyTheme and ReleaseResources reach only the windows still waiting in the queue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public class RFSTradingWindowFactory
    {
        private static object lockObj = new object();
        private static Queue<ESPTradingWindow> tradingWindowQueue = new Queue<ESPTradingWindow>();
        private static int INITIAL_MAX_TRADING_WINDOW_COUNT = 2;

        public static void CreateInitialTradingWindows()
        {
            try
            {
                // The loop tops the queue up rather than always adding two: with one window
                // already queued, createCount is 2 − 1 = 1; with two or more it is zero or less,
                // and nothing is created.
                var createCount = INITIAL_MAX_TRADING_WINDOW_COUNT - tradingWindowQueue.Count;
                for (var i = 0; i < createCount; i++)
                {
                    var tw = new ESPTradingWindow();
                    lock (lockObj)
                    {
                        tradingWindowQueue.Enqueue(tw);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Get a new instance of the trading window
        /// </summary>
        /// <returns></returns>
        public static ESPTradingWindow GetNewFXTradingWindow()
        {
            ESPTradingWindow tw = null;
            if (tradingWindowQueue.Count != 0) //Get a pre-created window
            {
                lock (lockObj)
                {
                    tw = tradingWindowQueue.Dequeue();
                }
            }
            // When the queue was empty, a window is built on the calling thread instead.
            if (tw == null)
                tw = new ESPTradingWindow();

            //Recreate one for queueing.
            if (tradingWindowQueue.Count == 0)
            {
                // The replacement is built on the application dispatcher thread, because WPF
                // objects belong to the thread that creates them.
                Action createFXTradingWindowEx = () =>
                {
                    try
                    {
                        var lTradingWindow = new ESPTradingWindow();
                        lock (lockObj)
                        {
                            tradingWindowQueue.Enqueue(lTradingWindow);
                        }

                    }
                    catch (Exception ex)
                    {
                    }
                };
                var lTask = new System.Threading.Tasks.Task(() =>
                {
                    // The background task only sleeps about two seconds and then posts the
                    // creation, so the refill starts after the returned window is in use.
                    System.Threading.Thread.Sleep(2000);
                    Dispatcher myDispatcher = null;
                    myDispatcher = Application.Current.Dispatcher;
                    myDispatcher.BeginInvoke(createFXTradingWindowEx);
                });
                lTask.Start();
            }
            // Every returned window gets this call, whether it came from the queue or was newly
            // built.
            tw.UpdateOCXLayout(false);

            return tw;
        }

        public static void ReleaseResources()
        {
            var trdWindowList = new List<ESPTradingWindow>();
            if (tradingWindowQueue.Count != 0)
            {
                // The count is captured first because each Dequeue shrinks Count. The queue is
                // empty once the loop finishes.
                for (int i = 0, count = tradingWindowQueue.Count; i < count; i++)
                {
                    trdWindowList.Add(tradingWindowQueue.Dequeue());
                }

                foreach (var item in trdWindowList)
                {
                    item.ReleaseResources();
                }
            }
        }

        public static void ApplyTheme()
        {
            lock (lockObj)
            {
                // Windows already handed out by GetNewFXTradingWindow are no longer in the queue,
                // so this loop does not reach them.
                foreach (var item in tradingWindowQueue)
                {
                    item.ApplyTheme();
                }
            }
        }
    }
}
