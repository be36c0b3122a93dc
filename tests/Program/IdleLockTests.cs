/*
 * Checks that the idle detector, given options with trading-panel locking on and a locking time of
 * zero, raises its lock event within eight seconds of Initialize.
 */
using System.Threading;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using PrineLia;
using Tests.CommonLibs;
using Xunit;

namespace Tests.Program
{
    /// <summary>The idle screen lock (AppIdleDetector, started after login and fed by MainWindow's message hook).</summary>
    [Collection("commonlibs")]
    public class IdleLockTests : RestoresGlobals
    {
        [Fact]
        public void TradingPanelsLockOnceTheSetIdleMinutesHavePassed()
        {
            var options = new Options { ICCOptionsObj = new ICCOptions { LockTradingPanels = true, DefaultLockingTime = 0 } };
            AppData.OptionsObj = options;
            // The handler sets this event, so the test can block until the lock fires.
            var locked = new ManualResetEventSlim();
            var detector = new AppIdleDetector();
            detector.LockTradingPanelOnTimeout += (s, e) => locked.Set();

            detector.Initialize();
            // Wait returns false once 8000 ms pass without the event being set, which fails the
            // test.
            Assert.True(locked.Wait(8000));
            detector.ReleaseResource();
        }
    }
}
