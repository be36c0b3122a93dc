/*
 * Feeds a hand-written supportedCcypairs reply through the reference-data loader and checks the
 * FXIRefData left in AppData. LoadReply resets AppData with Loader.Load(true), then parses the
 * JSON, turns it into a collection and stores it, in that order. It calls each step by name
 * through TestEnv.CallStatic. The class runs in the commonlibs collection and derives from
 * RestoresGlobals, so the replaced global reference data is put back after each test.
 */
using System;
using System.Linq;
using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using Xunit;

namespace Tests.CommonLibs
{
    [Collection("commonlibs")]
    public class RefDataTests : RestoresGlobals
    {
        // a supportedCcypairs reply (protocol: GET refdata/supportedCcypairs)
        const string Reply = @"{""ccyPairRefData"":[
 {""instrument"":""EUR/USD"",""instrumentType"":""SPOT"",""spotPrecision"":5,""spotPointsPrecision"":1,""forwardPointsPrecision"":2,""pipsFactor"":10000,
  ""inverseSpotPrecision"":4,""inverseSpotPointsPrecision"":1,""inverseForwardPointsPrecision"":2,""inversePipsFactor"":10000,""nonDeliverable"":false,""spotValueDate"":""01/17/2025"",""aggregationProviders"":[""LP1""]},
 {""instrument"":""USD/JPY"",""instrumentType"":""SPOT"",""spotPrecision"":3,""spotPointsPrecision"":1,""forwardPointsPrecision"":2,""pipsFactor"":100,
  ""inverseSpotPrecision"":6,""inverseSpotPointsPrecision"":1,""inverseForwardPointsPrecision"":2,""inversePipsFactor"":1000000,""nonDeliverable"":true,""spotValueDate"":""01/17/2025""}],
 ""providerInfo"":{""LP1"":{""orgIdx"":1,""longName"":""Provider 1"",""rfsSupported"":""true""},""LP2"":{""orgIdx"":2,""longName"":""Provider 2"",""rfsSupported"":""false""}}}";

        static FXIRefData LoadReply(string reply)
        {
            Loader.Load(true); // puts a fresh FXIRefData in AppData, as before the server query
            // Type.GetType with an assembly-qualified name returns null when the type cannot be
            // found, and CallStatic would then fail on the null type.
            var parser = Type.GetType("BrameVan.Portable.GridAPI.ReferenceDataResponseProcessor, BrameVan.Portable.GridAPI");
            object parsed = TestEnv.CallStatic(parser, "ParseCcyPairsData", reply);
            object collection = TestEnv.CallStatic(typeof(Loader), "ProcessCcyPairRefData", parsed);
            TestEnv.CallStatic(typeof(Loader), "StoreCcyPairReferenceData", collection);
            // The result is read from AppData, where StoreCcyPairReferenceData left it, rather
            // than from the loader's return values.
            return (FXIRefData)AppData.FXIRefDataObj;
        }

        [Fact]
        public void SupportedCcyPairsReplyFillsPairsConventionsAndProviders()
        {
            FXIRefData refData = LoadReply(Reply);

            // The names are sorted before comparing, so the check does not depend on the order the
            // collection returns pairs in.
            Assert.Equal(new[] { "EUR/USD", "USD/JPY" }, refData.CurrencyPairs.GetCurrencyPairList().Select(p => p.Name).OrderBy(n => n));
            Assert.Equal("JPY", refData.GetCurrencyPair("USD/JPY").VariableCurrency);

            var eurusd = refData.GetQuoteConvention("EUR/USD");
            Assert.Equal(5, eurusd.SpotPrecision);
            Assert.Equal(4, eurusd.InverseSpotPrecision);
            // For EUR/USD the reply's spotPrecision 5, inverseSpotPrecision 4 and pipsFactor 10000
            // reach the quote convention unchanged.
            Assert.Equal(10000, eurusd.PipsFactor);
            Assert.True(refData.GetQuoteConvention("USD/JPY").NonDeliverable);

            var lp1 = refData.Organizations.Single(o => o.ShortName == "LP1");
            Assert.Equal("Provider 1", lp1.LongName);
            // The strings "true" and "false" in rfsSupported become IsRFSEnabled. LP2 appears only
            // in providerInfo and in no pair's aggregationProviders, yet it still becomes an
            // organization.
            Assert.True(lp1.IsRFSEnabled);
            Assert.False(refData.Organizations.Single(o => o.ShortName == "LP2").IsRFSEnabled);
        }

        [Fact]
        public void UnknownPairsAndCurrenciesFallBackToDefaults()
        {
            FXIRefData refData = LoadReply(Reply);

            // A pair that is absent from the reply gives null here, while GetQuoteConvention still
            // returns a convention whose base currency is taken from the name.
            Assert.Null(refData.GetCurrencyPair("GBP/CHF"));
            var made = refData.GetQuoteConvention("GBP/CHF"); // built on the fly, not stored
            Assert.NotNull(made);
            Assert.Equal("GBP", made.BaseCurrency);
            // An unknown currency code gets precision 2 and rounding type 6.
            Assert.Equal(2, refData.GetCurrencyPrecision("XXX"));
            Assert.Equal(6, refData.GetCurrencyRoundingType("XXX"));
        }
    }
}
