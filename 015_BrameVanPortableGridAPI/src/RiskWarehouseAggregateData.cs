/*
 * Parses the JSON reply of a risk warehouse aggregate query into a version string, an org-wide
 * summary and one snapshot per currency pair. The aggregate constructor drives everything: it
 * checks the status, builds the summary and each snapshot from their JSON objects, and all three
 * read their numbers through the shared ReadDecimal. Any parse failure is logged and swallowed, so
 * members that were not yet assigned stay null. The protected copy constructors let derived
 * display types start from parsed values.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Reply to rw/warehouse/aggregate:
    /// {"status":"OK","version":"..","summary":{..},"snapshots":[{..per pair..}]}.
    /// RiskWarehouseSnapshotCollection stays null unless the status is "OK" and "snapshots" is
    /// an array; Version changes when the org's risk settings change.
    /// </summary>
    public class RiskWarehouseAggregateData
    {
        public RiskWarehouseAggregateData(string JSONMessageText)
        {
            // Bad JSON, a non-object snapshot entry or an unknown risk mode all throw inside this
            // block and are only logged.
            try
            {
                JObject JSONObj = JObject.Parse(JSONMessageText);
                // A missing or non-"OK" status leaves Version, Summary and the snapshot list all
                // null.
                if ((string)JSONObj["status"] != "OK")
                    return;
                this.Version = (string)JSONObj["version"];
                JObject summary = JSONObj["summary"] as JObject;
                // When "summary" is absent or not an object, an all-zero summary is used instead
                // of null.
                this.Summary = summary == null ? new RiskWarehouseSummary() : new RiskWarehouseSummary(summary);
                JArray snapshots = JSONObj["snapshots"] as JArray;
                // Without a "snapshots" array, Version and Summary are set but the snapshot list
                // stays null.
                if (snapshots == null)
                    return;
                List<RiskWarehouseSnapshot> collection = new List<RiskWarehouseSnapshot>();
                for (int count = 0; count < snapshots.Count; count++)
                {
                    // The cast throws if an entry is not a JSON object, which aborts the whole
                    // list.
                    collection.Add(new RiskWarehouseSnapshot((JObject)snapshots[count]));
                }
                // The list is assigned only after every entry has parsed. If one entry fails, the
                // property stays null rather than holding a partial list.
                this.RiskWarehouseSnapshotCollection = collection;
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at RiskWarehouseAggregateData.RiskWarehouseAggregateData", e);
            }
        }

        public string Version { get; private set; }
        public RiskWarehouseSummary Summary { get; private set; }
        public List<RiskWarehouseSnapshot> RiskWarehouseSnapshotCollection { get; private set; }

        /// <summary>
        /// Returns 0 for a missing key or a JSON null, so absent figures and zero figures cannot be
        /// told apart.
        /// </summary>
        internal static decimal ReadDecimal(JObject Data, string Key)
        {
            JToken value = Data[Key];
            if (value == null || value.Type == JTokenType.Null)
                return 0;
            // The value is turned into text in Converter's default culture and then parsed back by
            // Converter, so numbers and numeric strings take the same path. An object or array
            // value fails the JValue cast and throws to the caller.
            return Converter.ConvertToDecimal(((JValue)value).ToString(Converter.GetDefaultCultureInfo()));
        }
    }

    /// <summary>
    /// Org-wide totals of the risk warehouse in the reporting currency ("realizedPnL",
    /// "unrealizedPnL", "volume").
    /// </summary>
    public class RiskWarehouseSummary
    {
        public RiskWarehouseSummary()
        {
        }

        public RiskWarehouseSummary(JObject Data)
        {
            RealizedPnL = RiskWarehouseAggregateData.ReadDecimal(Data, "realizedPnL");
            UnrealizedPnL = RiskWarehouseAggregateData.ReadDecimal(Data, "unrealizedPnL");
            Volume = RiskWarehouseAggregateData.ReadDecimal(Data, "volume");
        }

        /// <summary>Copy constructor for display types.</summary>
        protected RiskWarehouseSummary(RiskWarehouseSummary Other)
        {
            // A null source leaves all three totals at zero.
            if (Other == null)
                return;
            RealizedPnL = Other.RealizedPnL;
            UnrealizedPnL = Other.UnrealizedPnL;
            Volume = Other.Volume;
        }

        public decimal RealizedPnL { get; protected set; }
        public decimal UnrealizedPnL { get; protected set; }
        public decimal Volume { get; protected set; }
    }

    /// <summary>
    /// Risk warehouse position of one currency pair ("ccyPair", "riskMode" AUTO/MANUAL/OFF,
    /// "netOpenPosition", "positionRate", "realizedPnL", "unrealizedPnL", "volume", "yield",
    /// "skew").
    /// </summary>
    public class RiskWarehouseSnapshot
    {
        public RiskWarehouseSnapshot(JObject Data)
        {
            CcyPairName = (string)Data["ccyPair"];
            // An absent or empty "riskMode" keeps the enum's default value.
            string riskMode = (string)Data["riskMode"];
            if (!string.IsNullOrEmpty(riskMode))
                RiskMode = (RiskModes)Enum.Parse(typeof(RiskModes), riskMode, true);
            NetOpenPosition = RiskWarehouseAggregateData.ReadDecimal(Data, "netOpenPosition");
            PositionRate = RiskWarehouseAggregateData.ReadDecimal(Data, "positionRate");
            RealizedPnL = RiskWarehouseAggregateData.ReadDecimal(Data, "realizedPnL");
            UnrealizedPnL = RiskWarehouseAggregateData.ReadDecimal(Data, "unrealizedPnL");
            Volume = RiskWarehouseAggregateData.ReadDecimal(Data, "volume");
            Yield = RiskWarehouseAggregateData.ReadDecimal(Data, "yield");
            Skew = RiskWarehouseAggregateData.ReadDecimal(Data, "skew");
        }

        /// <summary>Copy constructor for display types.</summary>
        protected RiskWarehouseSnapshot(RiskWarehouseSnapshot Other)
        {
            // Unlike the summary copy constructor, this one has no null check: a null Other throws
            // here.
            CcyPairName = Other.CcyPairName;
            RiskMode = Other.RiskMode;
            NetOpenPosition = Other.NetOpenPosition;
            PositionRate = Other.PositionRate;
            RealizedPnL = Other.RealizedPnL;
            UnrealizedPnL = Other.UnrealizedPnL;
            Volume = Other.Volume;
            Yield = Other.Yield;
            Skew = Other.Skew;
        }

        public string CcyPairName { get; protected set; }
        public RiskModes RiskMode { get; protected set; }
        public decimal NetOpenPosition { get; protected set; }
        public decimal PositionRate { get; protected set; }
        public decimal RealizedPnL { get; protected set; }
        public decimal UnrealizedPnL { get; protected set; }
        public decimal Volume { get; protected set; }
        public decimal Yield { get; protected set; }
        public decimal Skew { get; protected set; }
    }
}
