/*
 * Builds RiskNet reference data from a JSON array of venues and sorts each venue into the fixing,
 * non-fixing RiskNet or CLOB collection by its "fixing" flag. After sorting, the non-fixing group
 * needs GetRiskNetReferenceData to return a result or exactly one venue to promote as default. The
 * fixing group is cut down to its single default venue. Three enabled flags record the outcome and
 * are logged. The private helpers parse each venue's currency pair list and fixing details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    class REXReferenceDataResponseProcessor
    {
        public static RiskNetReferenceData ParseCcyPairsData(string JsonMessageText)
        {
            RiskNetDataCollection FixingDataCollection = new RiskNetDataCollection();
            RiskNetDataCollection NonFixingRiskNetDataCollection = new RiskNetDataCollection();
            RiskNetDataCollection ClobRiskNetDataCollection = new RiskNetDataCollection();

            RiskNetReferenceData RefDataCollectionObj = new RiskNetReferenceData(FixingDataCollection, NonFixingRiskNetDataCollection, ClobRiskNetDataCollection);
            // All three groups start enabled and are switched off only by the checks after the
            // loop. If an exception aborts parsing, these flags are never copied to the result.
            bool FixingEnabled = true, ClobEnabled = true, RiskNetEnabled = true;

            try
            {
                JArray RexCcyPairRefDataArray = JArray.Parse(JsonMessageText);
                for (int j = 0; j < RexCcyPairRefDataArray.Count; j++)
                {
                    JObject RexCcyPairRefData = RexCcyPairRefDataArray[j] as JObject;

                    string rEx = RexCcyPairRefData["rex"].ToString();
                    string fixingFlag = RexCcyPairRefData["fixing"].ToString();

                    // Entries with an empty flag are skipped. A missing "rex" or "fixing" key
                    // throws on ToString and aborts the whole parse.
                    if (!string.IsNullOrEmpty(fixingFlag))
                    {
                        JArray CcyPairDetailsArray = RexCcyPairRefData["ccyrefdata"] as JArray;
                        List<RiskNetCcyPairData> CcyPairDetails = ParseCcyPairDetailsList(CcyPairDetailsArray);

                        // "deFault" is optional and defaults to false. When it is present its text
                        // must parse as a boolean, such as "True" or "false", or the whole parse
                        // aborts.
                        var deFaultToken = RexCcyPairRefData["deFault"];

                        bool deFault = false;
                        if (deFaultToken != null)
                        {
                            deFault = Boolean.Parse(deFaultToken.ToString());
                        }

                        var RiskNetdata = new RiskNetData();

                        RiskNetdata.VenueName = rEx;
                        RiskNetdata.Default = deFault;

                        // The venue's match type comes from its first currency pair. With no pairs
                        // it keeps its default.
                        if (CcyPairDetails.Count > 0)
                        {
                            RiskNetdata.MatchType = CcyPairDetails[0].MatchType;
                        }

                        RiskNetdata.RiskNetCcyPairDataCollection = CcyPairDetails;
                        switch (fixingFlag)
                        {
                            case "0":
                                JObject FixingDetails = RexCcyPairRefData["fixingDetails"] as JObject;
                                RiskNetdata.FixingDetailsObj = ParseFixingDetails(FixingDetails);
                                RiskNetdata.FixingVenue = true;
                                FixingDataCollection.Add(rEx, RiskNetdata);
                                break;
                            case "1":
                                NonFixingRiskNetDataCollection.Add(rEx, RiskNetdata);
                                break;
                            case "2":
                                ClobRiskNetDataCollection.Add(rEx, RiskNetdata);
                                break;
                            // An unrecognised flag such as "3" skips the venue without adding it
                            // to any collection.
                            default:
                                continue;
                        }
                    }

                }
                // When GetRiskNetReferenceData returns null and there is a single non-fixing
                // venue, that venue is promoted to default. With zero venues, or two or more,
                // RiskNet is disabled instead.
                if (NonFixingRiskNetDataCollection.GetRiskNetReferenceData() == null)
                {
                    if (NonFixingRiskNetDataCollection.Count == 1)
                    {
                        NonFixingRiskNetDataCollection.Values.First().Default = true;
                    }
                    else
                    {
                        RiskNetEnabled = false;
                    }
                }

                

                if (FixingDataCollection.Count == 0)
                {
                    FixingEnabled = false;
                    MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "No Fixing Venues found in REX reference data..");
                }

                // With several fixing venues exactly one must be marked default. For A (default),
                // B and C the loop counts 1 and removes B and C, leaving only A. With no default
                // or with two defaults, fixing is disabled and all venues stay. A single fixing
                // venue is kept whether or not it is marked default.
                if(FixingDataCollection.Count > 1)
                {
                   
                    int defaultCount = 0;
                    List<String> nonDefaultVenueList = new List<string>();
                    foreach (var rexVenueName in FixingDataCollection.Keys)
                    {
                        if (FixingDataCollection[rexVenueName].Default)
                        {
                            defaultCount++;
                        }
                        else
                        {
                            nonDefaultVenueList.Add(rexVenueName);
                        }
                    }

                    if (defaultCount != 1)
                    {
                        FixingEnabled = false;
                        MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "No default Fixing venue found in REX reference data...");
                    }
                    else
                    {
                        foreach (var rexVenueName in nonDefaultVenueList)
                        {
                            FixingDataCollection.Remove(rexVenueName);
                        }
                    }
                }

                // CLOB has no default check and is enabled whenever at least one CLOB venue
                // exists.
                if (ClobRiskNetDataCollection.Count == 0)
                {
                    ClobEnabled = false;
                }

                RefDataCollectionObj.ClobEnabled = ClobEnabled;
                RefDataCollectionObj.FixingEnabled = FixingEnabled;
                RefDataCollectionObj.RiskNetEnabled = RiskNetEnabled;

                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "REX State: Fixing is " + (FixingEnabled ? "Enabled" : "Disabled"));
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "REX State: NonFixing RiskNet is " + (RiskNetEnabled ? "Enabled" : "Disabled"));
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "REX State: Clob is " + (ClobEnabled ? "Enabled" : "Disabled"));

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at REXReferenceDataResponseProcessor.ParseCcyPairsData. ", ex);
            }
            return RefDataCollectionObj;
        }

        private static List<RiskNetCcyPairData> ParseCcyPairDetailsList(JArray CcyPairDetailsArray)
        {
            List<RiskNetCcyPairData> CcyPairDetailsCollection = new List<RiskNetCcyPairData>();
            for (int i = 0; i < CcyPairDetailsArray.Count; i++)
            {
                JObject CcyPairDetails = CcyPairDetailsArray[i] as JObject;
                string ccyPair = CcyPairDetails["instrument"].ToString();
                decimal matchFrequency = 0;
                try
                {
                    // A missing or non-numeric "matchInterval" is swallowed here and leaves the
                    // frequency at 0. A missing "instrument" or "matchtype" key throws and aborts
                    // the caller.
                    matchFrequency = Converter.ConvertToDecimal(((JValue)(CcyPairDetails["matchInterval"])).ToString(Converter.GetDefaultCultureInfo()));
                }
                catch
                { }
                string matchType = CcyPairDetails["matchtype"].ToString();

                RiskNetCcyPairData RiskNetdata = new RiskNetCcyPairData(ccyPair);
                RiskNetdata.MatchFrequency = matchFrequency;
                // "0" means timed matching, and every other value falls to waterfall.
                RiskNetdata.MatchType = matchType == "0" ? RiskNetMatchTypes.TIMED : RiskNetMatchTypes.WATER_FALL;

                CcyPairDetailsCollection.Add(RiskNetdata);
            }
            return CcyPairDetailsCollection;
        }

        private static FixingDetails ParseFixingDetails(JObject FixingDetailsData)
        {
            FixingDetails FixingDetailsObj = new FixingDetails();
            // A fixing venue without "fixingDetails" gets an empty FixingDetails rather than null.
            if (FixingDetailsData == null)
            {
                return FixingDetailsObj;
            }
            FixingDetailsObj.Id = FixingDetailsData["idx"].ToString();
            FixingDetailsObj.Name = FixingDetailsData["name"].ToString();
            try
            {
                // An unparseable time is ignored and leaves FixingTime unset. Missing "idx",
                // "name" or "fixingTimeZone" keys throw.
                FixingDetailsObj.FixingTime = DateTime.Parse(FixingDetailsData["fixingTime"].ToString());
            }
            catch
            { }
            FixingDetailsObj.TimeZone = FixingDetailsData["fixingTimeZone"].ToString();

            return FixingDetailsObj;
        }
    }
}
