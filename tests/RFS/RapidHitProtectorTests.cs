// Rapid-hit protection of RFS trading (003/UI/RapidHitProtector.cs): a pair dealt in turbo mode is
// blocked for further RFS trades (RFSTradingWindow.OnRFSTradeRequested asks IsTradingEnabled).
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using PrineLia.UI;
using Xunit;

namespace Tests.RFS
{
    public class RapidHitProtectorTests
    {
        [Fact]
        public void ABlockedPairIsAnnouncedOnceAndOtherPairsStayTradable()
        {
            // Program services are installed before the protector singleton is first used.
            ProgramServices.Install();
            var protector = RapidHitProtector.Instance;
            var notices = new List<List<string>>();
            // Each notice keeps the list of disabled pairs that the event carried.
            EventHandler<TradingCcyPairEventArgs> onUpdate = (s, e) => notices.Add(e.DisabledCcyPairs);
            protector.TradingCcyPairUpdated += onUpdate;
            try
            {
                protector.DisableTrading("RHP/ONE");
                // Blocking the same pair a second time must raise no second notice; the
                // Assert.Single below checks this.
                protector.DisableTrading("RHP/ONE");

                Assert.False(protector.IsTradingEnabled("RHP/ONE"));
                Assert.True(protector.IsTradingEnabled("RHP/TWO"));
                // An empty pair name is not blocked and counts as tradable.
                Assert.True(protector.IsTradingEnabled(""));
                Assert.Contains("RHP/ONE", protector.GetCcyPairsDisabledForTrading());
                var notice = Assert.Single(notices);
                // The one notice names the blocked pair.
                Assert.Contains("RHP/ONE", notice);
            }
            finally { protector.TradingCcyPairUpdated -= onUpdate; }
        }
    }
}
