/*
 * Logs the raw RFS request state text and builds an RFSRequestStateUpdate from it. Any constructor
 * failure is logged and yields null, so callers must check the result.
 */
using System;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Parser for incoming RFS request state messages
    /// </summary>
    internal class RFSRequestStateUpdateProcessor
    {
        public static RFSRequestStateUpdate Parse(string RFSUpdateResponseText)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "RFS request state update received|" + RFSUpdateResponseText);

            RFSRequestStateUpdate rFSRequestStateUpdate = null;

            try
            {
                // The constructor receives the unparsed text and does all the parsing.
                rFSRequestStateUpdate = new RFSRequestStateUpdate(RFSUpdateResponseText);
            }
            catch (Exception e)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at RFSRequestStateUpdateProcessor.Parse.", e);
            }
            return rFSRequestStateUpdate;
        }
    }
}
