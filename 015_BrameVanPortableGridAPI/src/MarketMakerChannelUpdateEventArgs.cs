/*
 * Event data carrying MarketMakerChannelSettings keyed by string, given at construction and
 * exposed only through a getter.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    public class MarketMakerChannelUpdateEventArgs
    {
        private Dictionary<String, MarketMakerChannelSettings> channelStateUpdates;

        public MarketMakerChannelUpdateEventArgs(Dictionary<String, MarketMakerChannelSettings> ChannelStatesUpdateCollection)
        {
            // The caller's dictionary reference is stored as is, so later changes to that
            // dictionary show through ChannelStateUpdates.
            channelStateUpdates = ChannelStatesUpdateCollection;
        }

        public Dictionary<String, MarketMakerChannelSettings> ChannelStateUpdates
        {
            get { return channelStateUpdates; }
        }
    }
}
