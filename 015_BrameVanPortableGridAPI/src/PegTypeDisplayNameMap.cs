/*
 * Converts peg types to and from single-character codes, and lists the English labels for the peg
 * order panel. For a buy order Bid is "1", Offer "2" and Mid "3". For a sell order the Bid and
 * Offer codes are swapped, and the reverse lookup swaps them back the same way. A round trip with
 * the same BuyOrder flag therefore returns the starting type.
 */
using System.Collections.Generic;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    #region PegTypeDisplayNameMap
    public struct PegTypeDisplayNameMap
    {
        private const string BID_DISPLAY_NAME = "Bid";

        private const string OFFER_DISPLAY_NAME = "Offer";

        private const string MID_DISPLAY_NAME = "Mid";

        private const string BID_PEG_REMOTE_NAME = "1";

        private const string OFFER_PEG_REMOTE_NAME = "2";

        private const string MID_PEG_REMOTE_NAME = "3";

        public static List<string> GetDisplayNamesForPegOrderPanel()
        {
            // The labels are listed as Bid, Mid, Offer, not in the order the constants are
            // declared.
            var list = new List<string>();
            list.Add(BID_DISPLAY_NAME);
            list.Add(MID_DISPLAY_NAME);
            list.Add(OFFER_DISPLAY_NAME);

            return list;
        }

        public static string GetRemoteNameFromType(PegTypes PegType, bool BuyOrder)
        {
            // A peg type outside Bid, Offer and Mid yields an empty code.
            string remoteName = string.Empty;

            switch (PegType)
            {
                // For example, Bid with BuyOrder false gives "2", the same code that Offer gives
                // on a buy order.
                case PegTypes.Bid:
                    remoteName = BID_PEG_REMOTE_NAME;
                    if (!BuyOrder)
                    {
                        remoteName = OFFER_PEG_REMOTE_NAME;
                    }
                    break;
                case PegTypes.Offer:
                    remoteName = OFFER_PEG_REMOTE_NAME;
                    if (!BuyOrder)
                    {
                        remoteName = BID_PEG_REMOTE_NAME;
                    }
                    break;
                case PegTypes.Mid:
                    remoteName = MID_PEG_REMOTE_NAME;
                    break;
            }

            return remoteName;
        }

        public static PegTypes GetTypeFromRemoteName(string PegTypeRemoteName, bool BuyOrder)
        {
            // An unknown or null code falls through to Bid whatever BuyOrder is, so it cannot be
            // told apart from code "1" on a buy order.
            PegTypes pegType = PegTypes.Bid;

            switch (PegTypeRemoteName)
            {
                case BID_PEG_REMOTE_NAME:
                    pegType = PegTypes.Bid;
                    if (!BuyOrder)
                    {
                        pegType = PegTypes.Offer;
                    }
                    break;
                case OFFER_PEG_REMOTE_NAME:
                    pegType = PegTypes.Offer;
                    if (!BuyOrder)
                    {
                        pegType = PegTypes.Bid;
                    }
                    break;
                case MID_PEG_REMOTE_NAME:
                    pegType = PegTypes.Mid;
                    break;
            }

            return pegType;
        }
    }
    #endregion
}
