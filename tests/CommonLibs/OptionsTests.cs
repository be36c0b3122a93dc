/*
 * Tests the option-handling code of the program: loading and saving options through files in
 * AppData.SystemDirectory, the table of default execution ranges, per-pair FXI options for metal
 * pairs and deep copies of them, and OptionsMigrationBootstrapper, which carries an old user
 * options document into a new defaults document. The base class RestoresGlobals installs the
 * program services and puts back the global options and reference data after each test. The
 * migration tests build both XML documents in memory from "path=value" lines through Doc, with the
 * Shared settings common to both. They then read the migrated values back by XPath through At.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Serialization;
using Xunit;

namespace Tests.CommonLibs
{
    /// <summary>
    /// The commonlibs collection turns off parallel runs, because these tests write global AppData
    /// and files on disk.
    /// </summary>
    [Collection("commonlibs")]
    public class OptionsTests : RestoresGlobals
    {
        /// <summary>
        /// Sets the user, organisation and server names and writes def_ICCOpt.xml with the date
        /// format dd/MM/yyyy; the tests then tell defaults from the saved user options by that date
        /// format.
        /// </summary>
        static void WriteDefaults()
        {
            UserInfo.UserOrganizationName = "ORG"; UserInfo.UserName = "user"; ServerInfo.ServerName = "srv";
            AppData.ConfigFilesDownloaded = null;
            var defaults = new Options { ICCOptionsObj = new ICCOptions(), FXIOptionsObj = new FXIOptions() };
            defaults.ICCOptionsObj.DateFormat = "dd/MM/yyyy";
            Directory.CreateDirectory(AppData.SystemDirectory);
            SerializationUtils.Instance.SerializeAsXML(AppData.SystemDirectory + "def_ICCOpt.xml", typeof(Options), defaults);
        }

        [Fact]
        public void SavedUserOptionsLoadBackFromTheLocalCache()
        {
            WriteDefaults();
            // Load(true) reads the defaults; the date format is then changed to yyyy-MM-dd and
            // saved as the user's file.
            Assert.True(Options.Load(true));
            ((Options)AppData.OptionsObj).ICCOptionsObj.DateFormat = "yyyy-MM-dd";
            Assert.True(Options.Save());
            Assert.True(File.Exists(AppFileInfoHelper.GetUserOptionsFileFullPath()));

            // With both files on disk, Load(true) returns the defaults and Load(false) the saved
            // user options.
            Options.Load(true);
            Assert.Equal("dd/MM/yyyy", ((Options)AppData.OptionsObj).ICCOptionsObj.DateFormat);
            Options.Load(false);
            Assert.Equal("yyyy-MM-dd", ((Options)AppData.OptionsObj).ICCOptionsObj.DateFormat);
        }

        [Fact]
        public void MissingDefaultsFailAndAnUnreadableUserFileFallsBackToDefaults()
        {
            WriteDefaults();
            // A user options file that is not well-formed XML.
            File.WriteAllText(AppFileInfoHelper.GetUserOptionsFileFullPath(), "<Options><broken");
            Options.Load(true);
            Options.Load(false);
            // The unreadable user file gives the default date format rather than a failure.
            Assert.Equal("dd/MM/yyyy", ((Options)AppData.OptionsObj).ICCOptionsObj.DateFormat);

            File.Delete(AppData.SystemDirectory + "def_ICCOpt.xml");
            // Clears the private static defaultOptions field through reflection, so that
            // Load(true) cannot reuse defaults held from the earlier load and must look for the
            // deleted file.
            typeof(Options).GetField("defaultOptions", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); // as at program start
            Assert.False(Options.Load(true));
            // A failed load leaves no options object at all.
            Assert.Null(AppData.OptionsObj);
        }

        [Fact]
        public void DefaultExecutionRangesComeFromTheEmbeddedTable()
        {
            DefaultFXIExecutionRangeHelper.Load();
            var ranges = DefaultFXIExecutionRangeHelper.GetExecutionRangeOptionsList("EUR/USD");
            // The table for EUR/USD holds four dealt sizes, from 5M to 50M.
            Assert.Equal(new[] { 5000000m, 10000000m, 20000000m, 50000000m }, ranges.Select(r => r.DealtSize.AbsoluteDecimalAmount));
            Assert.Equal(0.5, ranges[0].MarketRange);
            Assert.Equal(10, ranges[3].Expiry);
            ranges[0].MarketRange = 9; // copies: the table is unchanged
            Assert.Equal(0.5, DefaultFXIExecutionRangeHelper.GetExecutionRangeOptionsList("EUR/USD")[0].MarketRange);
            // A pair with no entry in the table gives an empty list, not null.
            Assert.Empty(DefaultFXIExecutionRangeHelper.GetExecutionRangeOptionsList("XAU/XAG"));
        }

        // A metal pair new in the reference data at a later login (the dealing page has set the
        // default tenor), as MainWindowHelper.UpdateUserOptions: it gets its own options with the
        // metal's sizes, and the pairs that follow the common options keep theirs.
        [Fact]
        public void NewMetalPairTakesTheMetalSizesAndTheOtherPairsKeepTheirs()
        {
            WriteDefaults();
            Assert.True(Options.Load(true));
            FXIOptions fxi = ((Options)AppData.OptionsObj).FXIOptionsObj;
            // The current default tenor is saved so the finally block can restore it for the other
            // tests.
            string tenor = AppData.DefaultTenor;
            AppData.DefaultTenor = "SPOT";
            // Gives the metals repository the pair list with two empty sets; the finally block
            // calls it again with nulls.
            MetalsRepository.Update(new List<string> { "EUR/USD", "XAU/USD" }, new HashSet<string>(), new HashSet<string>());
            try
            {
                fxi.SetCcyPairList(new List<string> { "EUR/USD", "XAU/USD" });
                fxi.CreateFXICcyPairOptionsForMetals();

                FXITenorOptions gold = fxi.GetFXICcyPairOptions("XAU/USD").GetFXITenorOptions("SPOT");
                // The metal pair gets "500" for both its last dealt bid size and its last offer
                // order size.
                Assert.Equal("500", gold.LastDealtBidSize);
                Assert.Equal("500", gold.LastOfferOrderSize);
                FXITenorOptions common = fxi.GetFXICcyPairOptions("EUR/USD").GetFXITenorOptions("SPOT");
                // The common pair's sizes are unchanged by the metal options.
                Assert.NotEqual("500", common.LastDealtBidSize);
                Assert.NotEqual("500", common.LastOfferOrderSize);
            }
            finally
            {
                AppData.DefaultTenor = tenor;
                MetalsRepository.Update(null, null, null);
            }
        }

        // A copy of a pair's options, as the settings dialog edits them, has tenor entries of its
        // own: a change to the copy that is never saved leaves the stored options as they were.
        [Fact]
        public void DeepCopyOfPairOptionsHasItsOwnTenorEntries()
        {
            var stored = new FXICcyPairOptions { CcyPairName = "EUR/USD" };
            stored.GetFXITenorOptions("SPOT").LastDealtBidSize = "1M";
            // If the copy shared the stored SPOT entry, this write would make the stored size read
            // 5M.
            FXICcyPairOptions.CreateDeepCopy(stored).GetFXITenorOptions("SPOT").LastDealtBidSize = "5M";
            Assert.Equal("1M", stored.GetFXITenorOptions("SPOT").LastDealtBidSize);
        }

        // Builds /Options/... elements from "path=value" lines; a step ending in '+' adds a new element.
        static XDocument Doc(params string[] lines)
        {
            var doc = new XDocument(new XElement("Options"));
            foreach (string line in lines)
            {
                string[] kv = line.Split(new[] { '=' }, 2);
                XElement node = doc.Root;
                // Skip(2) drops the empty string before the leading slash and "Options", which is
                // the root itself; for example "/Options/ICCOptionsObj/DealAlertList/DealAlert+"
                // walks ICCOptionsObj, DealAlertList, DealAlert+.
                foreach (string step in kv[0].Split('/').Skip(2))
                {
                    // Taking the last matching child sends a later line such as
                    // ".../DealAlert/DealEvent=..." into the element most recently added with '+'.
                    XElement next = node.Elements(step.TrimEnd('+')).LastOrDefault();
                    if (next == null || step.EndsWith("+")) node.Add(next = new XElement(step.TrimEnd('+')));
                    node = next;
                }
                // A line with no '=' only creates its elements, leaving them empty, as with
                // FXICcyPairOptionsList.
                if (kv.Length > 1) node.Value = kv[1];
            }
            return doc;
        }

        /// <summary>
        /// Settings with the same values in the old and the new document; the second migration test
        /// shows that a missing one, SelectedPrinter, makes Run throw.
        /// </summary>
        static readonly string[] Shared =
        {
            "/Options/ICCOptionsObj/TimeFormat=HH:mm", "/Options/ICCOptionsObj/AmountFormat=#", "/Options/ICCOptionsObj/DecimalIndicator=.",
            "/Options/ICCOptionsObj/LockTradingPanels=false", "/Options/ICCOptionsObj/DefaultLockingTime=5",
            "/Options/ICCOptionsObj/PriceTakingOptionsObj/RevertToDefaultSize=false", "/Options/ICCOptionsObj/DisableAutomaticUnitShortcuts=false",
            "/Options/ICCOptionsObj/AutoPrintDealTicket=false", "/Options/ICCOptionsObj/UseDefaultPrinterForAutoPrint=true", "/Options/ICCOptionsObj/SelectedPrinter=p",
            "/Options/ICCOptionsObj/PriceTakingOptionsObj/GTTForMarketOrder=5", "/Options/ICCOptionsObj/OrderExecutionOptionsObj/BuyTrigger=Offer",
            "/Options/ICCOptionsObj/OrderExecutionOptionsObj/SellTrigger=Bid", "/Options/FXIOptionsObj/SingleClickDealing=true",
            "/Options/FXIOptionsObj/SelectedCcyPair=EUR/USD", "/Options/FXIOptionsObj/FastMarketMultiplier=2", "/Options/FXIOptionsObj/FastMarketMultiplierOn=false",
        };

        /// <summary>
        /// The user's folder, used as the old layout path and as the folder of the old alert sound.
        /// </summary>
        static readonly string UserDir = Path.Combine(Path.GetTempPath(), "user");

        /// <summary>
        /// The old layout: ClearDoneOrders names, a SortedCurrencyPairsListObj holding USD/JPY then
        /// EUR/USD, and one DealAlert per event; tif is the market-order time in force under test.
        /// </summary>
        static XDocument OldUserOptions(string tif)
        {
            var lines = Shared.Concat(new[] {
                "/Options/ICCOptionsObj/DateFormat=yyyy-MM-dd", "/Options/ICCOptionsObj/PriceTakingOptionsObj/MarketOrderTimeInForce=" + tif,
                "/Options/ICCOptionsObj/UserLayoutPath=" + UserDir,
                "/Options/ICCOptionsObj/OrderEntryOptionsObj/ClearDoneOrders=true", "/Options/ICCOptionsObj/OrderEntryOptionsObj/TimeToClearDoneOrders=30",
                "/Options/FXIOptionsObj/SortedCurrencyPairsListObj/SortAlphabetically=true",
                "/Options/FXIOptionsObj/SortedCurrencyPairsListObj/CurrencyPairDetailsList/CurrencyPairName+=USD/JPY",
                "/Options/FXIOptionsObj/SortedCurrencyPairsListObj/CurrencyPairDetailsList/CurrencyPairName+=EUR/USD" }).ToList();
            // Each alert opens with a '+' line so that its fields land in its own new DealAlert
            // element; the audio is on only for TradeIsVerified.
            foreach (var ev in new[] { "TradeIsVerified", "OrderHasExpired", "OrderIsCancelled" })
            {
                lines.Add("/Options/ICCOptionsObj/DealAlertList/DealAlert+");
                // Concatenating the bool gives "True" or "False", which is why the migrated
                // PlayAudioAlert is expected as "True".
                foreach (var kv in new[] { "DealEvent=" + ev, "DisplayMessageBox=true", "AlertsForOrganization=false", "PlayAudioAlert=" + (ev == "TradeIsVerified"),
                                           "AlertWaveFile=" + Path.Combine(UserDir, "Sound2.wav") })
                    lines.Add("/Options/ICCOptionsObj/DealAlertList/DealAlert/" + kv);
            }
            return Doc(lines.ToArray());
        }

        /// <summary>
        /// The new layout: AutoClearDoneOrders names, a CurrencyPairList holding GBP/USD, and three
        /// notification alerts whose defaults differ from every old alert value.
        /// </summary>
        static XDocument NewDefaults()
        {
            var lines = Shared.Concat(new[] {
                "/Options/ICCOptionsObj/DateFormat=dd/MM/yyyy", "/Options/ICCOptionsObj/PriceTakingOptionsObj/MarketOrderTimeInForce=IOC",
                "/Options/ICCOptionsObj/OrderEntryOptionsObj/AutoClearDoneOrders=false", "/Options/ICCOptionsObj/OrderEntryOptionsObj/TimeToAutoClearDoneOrders=0",
                "/Options/FXIOptionsObj/SortCurrencyPairsAlphabetically=false", "/Options/FXIOptionsObj/CurrencyPairList/string=GBP/USD",
                "/Options/FXIOptionsObj/FXICcyPairOptionsList", "/Options/FXIOptionsObj/CommonFXICcyPairOptions" }).ToList();
            foreach (var alert in new[] { "TradeVerificationAlert", "OrderExpiryAlert", "OrderCancellationAlert" })
                foreach (var kv in new[] { "DisplayMessageBox=false", "AlertsForOrganization=true", "PlayAudioAlert=false", "AlertWaveFile=Sound1.wav" })
                    lines.Add("/Options/ICCOptionsObj/NotificationOptionsObj/" + alert + "/" + kv);
            return Doc(lines.ToArray());
        }

        /// <summary>
        /// Throws if the path matches nothing, so each call also asserts that the element exists.
        /// </summary>
        static string At(XDocument doc, string xpath) { return doc.XPathSelectElement(xpath).Value; }

        [Fact]
        public void BootstrapperMigratesOldUserOptionsIntoTheDefaults()
        {
            XDocument target = NewDefaults();
            // Run writes into target in place; the assertions read target.
            new OptionsMigrationBootstrapper(OldUserOptions("GTT"), target).Run();

            Assert.Equal("yyyy-MM-dd", At(target, "/Options/ICCOptionsObj/DateFormat"));
            // The old time in force GTT becomes GTD.
            Assert.Equal("GTD", At(target, "/Options/ICCOptionsObj/PriceTakingOptionsObj/MarketOrderTimeInForce"));
            Assert.Equal("true", At(target, "/Options/ICCOptionsObj/OrderEntryOptionsObj/AutoClearDoneOrders"));
            Assert.Equal("30", At(target, "/Options/ICCOptionsObj/OrderEntryOptionsObj/TimeToAutoClearDoneOrders"));
            // The old pair list replaces the default GBP/USD, keeping its order.
            Assert.Equal(new[] { "USD/JPY", "EUR/USD" }, target.XPathSelectElements("/Options/FXIOptionsObj/CurrencyPairList/string").Select(e => e.Value));
            // alerts: message box copied; the audio only where it was on, a bundled sound in the user's folder kept by name
            string alerts = "/Options/ICCOptionsObj/NotificationOptionsObj/";
            Assert.Equal("true", At(target, alerts + "OrderExpiryAlert/DisplayMessageBox"));
            Assert.Equal("True", At(target, alerts + "TradeVerificationAlert/PlayAudioAlert"));
            // Only the file name of the user's Sound2.wav is kept, not its folder.
            Assert.Equal("Sound2.wav", At(target, alerts + "TradeVerificationAlert/AlertWaveFile"));
            // The order-expiry alert had its audio off, so the default Sound1.wav stays.
            Assert.Equal("Sound1.wav", At(target, alerts + "OrderExpiryAlert/AlertWaveFile"));
        }

        [Fact]
        public void MigrationStopsOnAMissingNodeAndKeepsUnknownTimeInForce()
        {
            XDocument target = NewDefaults();
            new OptionsMigrationBootstrapper(OldUserOptions("FOK"), target).Run();
            // FOK is not carried over and the default IOC is kept.
            Assert.Equal("IOC", At(target, "/Options/ICCOptionsObj/PriceTakingOptionsObj/MarketOrderTimeInForce"));

            XDocument old = OldUserOptions("GTT");
            old.XPathSelectElement("/Options/ICCOptionsObj/SelectedPrinter").Remove();
            // With SelectedPrinter removed from the old document, the migration stops with an
            // XmlException.
            Assert.Throws<XmlException>(() => new OptionsMigrationBootstrapper(old, NewDefaults()).Run());
        }
    }
}
