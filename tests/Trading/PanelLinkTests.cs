/*
 * Drives the internal PanelLinkHelper through reflection: a linked pair update is raised once,
 * stored per window, and dropped while linking is suspended. An unlinked update only sets the
 * selected pair on the options. All of this is static state, so the test clears it before and
 * after.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using PrineLia.UI;
using Xunit;

namespace Tests.Trading
{
    // Panel linking: a pair chosen in one linked panel reaches the others of its link group (PanelLinkHelper, internal to 003).
    public class PanelLinkTests
    {
        static readonly Type Helper = typeof(PrineLia.UI.PositionService).Assembly.GetType("PrineLia.UI.PanelLinkHelper");

        static object Call(string name, params object[] args)
        {
            // Only public static members are found, so each name passed in must match one exactly.
            return Helper.GetMethod(name, BindingFlags.Static | BindingFlags.Public).Invoke(null, args);
        }

        [Fact]
        public void LinkedPair_RaisedOnce_KeptPerWindow_IgnoredWhileSuspended()
        {
            ProgramServices.Install();
            object options = AppData.OptionsObj;
            // Fresh options give the unlinked update somewhere to write SelectedCcyPair; the
            // originals go back in the finally block.
            AppData.OptionsObj = new Options { ICCOptionsObj = new ICCOptions(), FXIOptionsObj = new FXIOptions() };
            Call("Clear");
            var raised = new List<string>();
            EventInfo linkUpdated = Helper.GetEvent("CcyPairLinkUpdated");
            EventHandler<CcyPairLinkEventArgs> onLink = (s, e) => raised.Add(e.CcyPairName);
            // The event is static, hence the null target.
            linkUpdated.AddEventHandler(null, onLink);
            try
            {
                Call("UpdateLink", PanelLinks.FirstLink, "EUR/USD", "W1");
                // Repeating the same pair for the same window raises nothing, so only two names
                // are expected below.
                Call("UpdateLink", PanelLinks.FirstLink, "EUR/USD", "W1");
                Call("UpdateLink", PanelLinks.FirstLink, "USD/JPY", "");
                Assert.Equal(new[] { "EUR/USD", "USD/JPY" }, raised);
                Assert.Equal("EUR/USD", Call("GetPanelLinkCcyPair", PanelLinks.FirstLink, "W1"));
                // W2 has no entry of its own yet reads USD/JPY, the pair last sent to the link
                // with an empty window id.
                Assert.Equal("USD/JPY", Call("GetPanelLinkCcyPair", PanelLinks.FirstLink, "W2"));

                // An unlinked panel only changes the selected pair.
                Call("UpdateLink", PanelLinks.None, "GBP/USD", "W1");
                Assert.Equal("GBP/USD", (AppData.OptionsObj as Options).FXIOptionsObj.SelectedCcyPair);
                Assert.Equal("", Call("GetPanelLinkCcyPair", PanelLinks.None, "W1"));

                // While suspended, the AUD/USD update is neither stored nor raised: the link still
                // reads USD/JPY and the count stays at 2.
                Call("SuspendLinking");
                Call("UpdateLink", PanelLinks.FirstLink, "AUD/USD", "");
                Call("ResumeLinking");
                Assert.Equal("USD/JPY", Call("GetPanelLinkCcyPair", PanelLinks.FirstLink, ""));
                Assert.Equal(2, raised.Count);
            }
            finally
            {
                linkUpdated.RemoveEventHandler(null, onLink);
                Call("Clear");
                AppData.OptionsObj = options;
            }
        }
    }
}
