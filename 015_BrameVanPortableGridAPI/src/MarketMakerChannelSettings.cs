/*
 * Holds one pair's workflow and channel switches, built directly or parsed from a JSON object.
 * Every property other than the pair name, ESP and RFS is treated as a channel, so a pair can
 * carry any set of channel names. Each value is parsed by name, ignoring case, into
 * MarketMakerChannelStates. The two workflow states stay settable after construction, while the
 * channel dictionary reference is fixed but its entries can still change.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Workflow and channel switches of one pair: {"CurrencyPair","ESP":"ON|OFF","RFS":"ON|OFF",
    /// "<channel>":"ON|OFF",...}.
    /// </summary>
    public class MarketMakerChannelSettings
    {
        /// <summary>
        /// The switch matches these names exactly, so a key such as "esp" in other casing falls
        /// into the default branch and is stored as a channel.
        /// </summary>
        private const string CCY_PAIR_KEY = "CurrencyPair";
        private const string ESP_KEY = "ESP";
        private const string RFS_KEY = "RFS";

        public MarketMakerChannelSettings(string CcyPairName, MarketMakerChannelStates ESPWorkflowState, MarketMakerChannelStates RFSWorkflowState, Dictionary<string, MarketMakerChannelStates> ChannelStates)
        {
            this.CcyPairName = CcyPairName;
            this.ESPWorkflowState = ESPWorkflowState;
            this.RFSWorkflowState = RFSWorkflowState;
            this.ChannelStates = ChannelStates;
        }

        public MarketMakerChannelSettings(JObject Data)
        {
            ChannelStates = new Dictionary<string, MarketMakerChannelStates>();
            // A missing "CurrencyPair" leaves CcyPairName null, and a missing ESP or RFS key
            // leaves that state at the enum's default value.
            foreach (JProperty property in Data.Properties())
            {
                switch (property.Name)
                {
                    case CCY_PAIR_KEY:
                        CcyPairName = (string)property.Value;
                        break;
                    case ESP_KEY:
                        ESPWorkflowState = ParseState(property.Value);
                        break;
                    case RFS_KEY:
                        RFSWorkflowState = ParseState(property.Value);
                        break;
                    default:
                        // Indexer assignment, not Add, so storing a name that is already present
                        // overwrites it instead of throwing.
                        ChannelStates[property.Name] = ParseState(property.Value);
                        break;
                }
            }
        }

        private static MarketMakerChannelStates ParseState(JToken Value)
        {
            // Enum.Parse is called with ignoreCase true, so "ON", "on" and "On" parse alike, but
            // an unknown name or a non-string value throws. Inside
            // MarketMakerChannelSettingsQueryResponse that exception is caught and logged.
            return (MarketMakerChannelStates)Enum.Parse(typeof(MarketMakerChannelStates), (string)Value, true);
        }

        public string CcyPairName { get; private set; }
        public MarketMakerChannelStates ESPWorkflowState { get; set; }
        public MarketMakerChannelStates RFSWorkflowState { get; set; }
        public Dictionary<string, MarketMakerChannelStates> ChannelStates { get; private set; }
    }
}
