/*
 * Tracks when the user last pressed a key, clicked, scrolled or moved the mouse, and raises an
 * event when the configured idle time passes. ProcessMessage is a window message hook that stamps
 * the shared static dtLastActivity for input messages. Initialize must run before ApplySettings or
 * ReleaseResource, since it creates the five-second timer they use. On each tick,
 * OnLockTimerElapsed compares the idle time with the configured minutes, then fires
 * LockTradingPanelOnTimeout and resets the stamp. The hook also passes window-minimize commands on
 * to TearOffHelper.
 */
namespace PrineLia
{
    using PrineLia.UI;
    using BrameVan.Common.RefData;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.Utils;
    using System;
    using System.Threading;
    using System.Timers;
    using System.Windows;

    public class AppIdleDetector
    {    
        /// <summary>
        /// Backing delegate for LockTradingPanelOnTimeout, changed only through the
        /// compare-exchange loops in its accessors.
        /// </summary>
        private EventHandler dh;
        private static AppIdleDetector instance;
        private int x;
        private int y;
        private System.Timers.Timer LockTimer;
        private TimeSpan timeSpan;
        private Options userOptions;
        /// <summary>
        /// Lets the first mouse-move message set the starting position without counting it as
        /// activity.
        /// </summary>
        private bool isFirstTime = true;
        public AppIdleDetector()
        {
           
        }

        public static AppIdleDetector Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        instance = new AppIdleDetector();
                    }
                }
                return instance;
            }
        }

        private static Point mousePosition = new Point(0, 0);
        private static object lockObj = new object();
        /// <summary>
        /// Only the time of day is kept, so the idle check wraps the elapsed time across
        /// midnight.
        /// </summary>
        private static TimeSpan dtLastActivity = DateTime.Now.TimeOfDay;
        /// <summary>
        /// Always returns zero and leaves Handled false, so the window still handles every message
        /// normally.
        /// </summary>
        public IntPtr ProcessMessage(IntPtr Hwnd, int Msg, IntPtr WParam, IntPtr LParam, ref bool Handled)
        {
            try
            {
                switch (Msg)
                {
                    case 0x100: //WM_KEYDOWN
                    case 0x101: //WM_KEYUP
                    case 0x104: //WM_SYSKEYDOWN
                    case 0x105: //WM_SYSKEYUP
                    case 0x201: //WM_LBUTTONDOWN
                    case 0x202: //WM_LBUTTONUP
                    case 0x203: //WM_LBUTTONDBLCLK
                    case 0x204: //WM_RBUTTONDOWN
                    case 0x205: //WM_RBUTTONUP
                    case 0x206: //WM_RBUTTONDBLCLK
                    case 0x207: //WM_MBUTTONDOWN
                    case 0x208: //WM_MBUTTONUP 
                    case 0x209: //WM_MBUTTONDBLCLK
                    case 0x20A: //WM_MOUSEWHEEL
                    case 0x20B: //WM_XBUTTONDOWN
                        dtLastActivity = DateTime.Now.TimeOfDay;
                        break;
                    case 0x200:
                        // The low 16 bits of LParam hold x and the high 16 bits hold y; the casts
                        // to short keep negative coordinates signed.
                        x = (short)(int)LParam;
                        y = (short)((int)LParam >> 16);
                        if (isFirstTime == true)
                        {
                            mousePosition = new Point(x, y);
                            isFirstTime = false;
                        }
                        // Only a real change of position counts as activity, so a move message at
                        // the same position keeps the idle clock running.
                        if (mousePosition.X != x || mousePosition.Y != y)
                        {
                            dtLastActivity = DateTime.Now.TimeOfDay;
                            mousePosition = new Point(x, y);
                        }
                        break;
                    // Character messages are ignored because the key-down and key-up messages
                    // before them already stamped activity.
                    case 0x102: //WM_CHAR
                        break;
                    case 0x103: //WM_DEADCHAR
                        break;
                }
                const int WM_SYSCOMMAND = 0x0112;
                const int SC_MINIMIZE = 0xF020;

                // The low four bits of a system command's WParam are masked off before comparing
                // with SC_MINIMIZE.
                if (Msg == WM_SYSCOMMAND && (((int)WParam) & 0xFFF0) == SC_MINIMIZE)
                {
                    TearOffHelper.HandleMainWindowStateChange(WindowState.Minimized);
                }
                Handled = false;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR,"Exception at AppIdleDetector.ProcessMessage ", ex);
            }
            return IntPtr.Zero;
        }

        public void Initialize()
        {
            userOptions = AppData.OptionsObj as Options;
            if (userOptions == null)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR,
                    "ERROR: Options Object is null, AppIdleDetector not started.");
                return;
            }

            LockTimer = new System.Timers.Timer();
            LockTimer.Interval = 5000; // 5sec
            LockTimer.Elapsed += OnLockTimerElapsed;
            // The timer only runs while panel locking is switched on in the options.
            LockTimer.Enabled = userOptions.ICCOptionsObj.LockTradingPanels;
            
            // Resets the stamp so idle time counted before startup does not trigger an early lock.
            dtLastActivity = DateTime.Now.TimeOfDay; // reset time to last activity
        }

        /// <summary>
        /// Reads the options again and starts or stops the timer to match the current locking
        /// setting.
        /// </summary>
        public void ApplySettings()
        {
            userOptions = AppData.OptionsObj as Options;
            LockTimer.Enabled = userOptions.ICCOptionsObj.LockTradingPanels;
        }

        public void ReleaseResource()
        {
            if (LockTimer.Enabled) LockTimer.Enabled = false;            
        }

        /// <summary>
        /// Runs on a thread-pool thread every five seconds, because no SynchronizingObject is set,
        /// so handlers of the event run there too.
        /// </summary>
        private void OnLockTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (((Options)AppData.OptionsObj).ICCOptionsObj.LockTradingPanels)
            {
                // Adding a day and taking the remainder of a day wraps the difference across
                // midnight. For example, with last activity at 23:58 and now 00:03, the difference
                // is -23:55, plus one day gives 0:05, and the remainder is five minutes.
                timeSpan = new TimeSpan(0,((Options)AppData.OptionsObj).ICCOptionsObj.DefaultLockingTime,0);
                //Is more than (Configuwred minutes) since last activity
                if ((DateTime.Now.TimeOfDay - dtLastActivity + TimeSpan.FromDays(1)).Ticks % TimeSpan.TicksPerDay > timeSpan.Ticks)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Locked panels at following time () = " + dtLastActivity);
                    // The stamp is reset after the event fires, so the next lock comes only after
                    // another full idle period.
                    dtLastActivity = DateTime.Now.TimeOfDay;
                    if (dh != null) dh(this, new EventArgs());
                }
            }
            else
            {
                // With locking off, the stamp keeps moving forward, so switching locking on does
                // not lock at once.
                dtLastActivity = DateTime.Now.TimeOfDay;
            }
        }

        public event EventHandler LockTradingPanelOnTimeout
        {
            add
            {
                EventHandler handler = dh;
                EventHandler handler2;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    // If another thread changed dh after it was read, CompareExchange returns that
                    // newer value and the loop tries again with it.
                    handler = Interlocked.CompareExchange(ref dh, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                EventHandler handler = dh;
                EventHandler handler2;
                do
                {
                    handler2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange(ref dh, handler3, handler2);
                }
                while (handler != handler2);
            }
        }
    } //End Class
} //End Namespace
