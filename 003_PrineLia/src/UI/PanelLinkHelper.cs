using System;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.RefData;
using System.Collections.Generic;

namespace PrineLia.UI
{
    /// <summary>
    /// Maintains the Link Group selection across the shell and panels
    /// </summary>
    internal class PanelLinkHelper
    {
        #region Private Members

        /// <summary>
        /// Shared by every caller; while true, UpdateLink ignores all updates, including the
        /// selected-pair option.
        /// </summary>
        static bool suspended = false;

        /// <summary>
        /// Dictionary that stores the ccypair value for the link group 1-6
        /// </summary>
        static Dictionary<PanelLinks, string> panelLinkDictionary = new Dictionary<PanelLinks, string>();

        /// <summary>
        /// Dictionary that stores the ccypair value for the link group 1-6 indexed by the FXTrading Window Id and the link
        /// </summary>
        static Dictionary<string, string> fxTradingWindowPanelLinkDictionary = new Dictionary<string, string>();

        #endregion

        #region Properties

        /// <summary>
        /// Read-only access to the FXTrading Window Panel link dictionary.
        /// </summary>
        public static Dictionary<string, string> TradingWindowPanelLinkDictionary
        {
            // Returns the live dictionary itself, so callers can still change its contents.
            get { return fxTradingWindowPanelLinkDictionary; }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised when a panel selects a CcyPair for a panel link group
        /// </summary>
        public static event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;

        #endregion

        #region Public Methods

        /// <summary>
        /// Update the linked ccypair
        /// </summary>
        public static void UpdateLink(PanelLinks PanelLink, string CcyPair, string FXTradingWindowId = "")
        {
            if (suspended)
                return;

            if (string.IsNullOrEmpty(CcyPair))
                return;

            // The selected pair is stored before the None check, so even unlinked panels update
            // it.
            if(AppData.OptionsObj != null)
            {
                (AppData.OptionsObj as Options).FXIOptionsObj.SelectedCcyPair = CcyPair;
            }

            if (PanelLink == PanelLinks.None)
                return; // No need to update link

            // Per-window entries are written even when the global entry below is unchanged and no
            // event is raised.
            if (!string.IsNullOrEmpty(FXTradingWindowId))
            {
                // If the FXTradingWindowId is provided, then
                // update the FXTradingWindowLink dictionary with the CcyPair for the givenFXTradingWindow for the given PanelLink
                UpdateFXTradingWindowLink(PanelLink, CcyPair, FXTradingWindowId);
            }

            string currCcyPair = string.Empty;
            // The first value for a link is stored with currCcyPair left empty, so the comparison
            // below differs and the event still fires.
            if (!panelLinkDictionary.ContainsKey(PanelLink))
            {
                panelLinkDictionary[PanelLink] = CcyPair;
            }
            else
            {
                currCcyPair = panelLinkDictionary[PanelLink];
            }

            // Comparison is case-sensitive; "EUR/USD" and "eur/usd" count as different pairs.
            if (currCcyPair == CcyPair)
                return;  // Nothing to do

            panelLinkDictionary[PanelLink] = CcyPair;
            // Raise event            
            if (CcyPairLinkUpdated != null)
            {
                // The sender is the link dictionary itself rather than this helper.
                CcyPairLinkUpdated(panelLinkDictionary, new CcyPairLinkEventArgs(CcyPair, FXIViews.Unknown, PanelLink));
            }
        }

        /// <summary>
        /// Given the PanelLink, CCyPair and FxTradingWindowId, 
        /// updates the FXTradingWindowPanelLinkDictionary . This dictionary holds the CCyPair
        /// for the given PanelLink for each of the FXTradingWindows available inside the application
        /// and is used to restore & populate CCyPairs for the Respective FXTradingWindows
        /// </summary>
        /// <remarks>
        /// If no FxTradingWindowId is provided, nothing is updated
        /// </remarks>
        private static void UpdateFXTradingWindowLink(PanelLinks PanelLink, string CcyPair, string FXTradingWindowId)
        {
            if (string.IsNullOrEmpty(FXTradingWindowId) || PanelLink == PanelLinks.None || string.IsNullOrEmpty(CcyPair))
                return;

            // Key format is "<windowId>|<link name>", for example "W1|Link2"; GetPanelLinkCcyPair
            // must build it the same way.
            string dictionaryKey = FXTradingWindowId + "|" + PanelLink.ToString();
            fxTradingWindowPanelLinkDictionary[dictionaryKey] = CcyPair;
        }

        /// <summary>
        /// Clears all link settings
        /// </summary>
        public static void Clear()
        {
            // Only the global links are cleared; per-window entries in
            // TradingWindowPanelLinkDictionary stay.
            panelLinkDictionary.Clear();
        }

        /// <summary>
        /// Gets the Panel link, CCyPair value
        /// </summary>
        ///<example>
        /// This method gets the CCy Pair info from the fxTradingWindowPanelLinkDictionary for the given link group and FXTradingWindow 
        /// as the key consists of the FXTradingWindowId and Link together with a "|" seperator.
        ///</example>
        public static string GetPanelLinkCcyPair(PanelLinks PanelLink, string FXTradingWindowId = "")
        {
            string currCcyPair = string.Empty;
            if (!string.IsNullOrEmpty(FXTradingWindowId))
            {
                // If the FXTradingWindowId is provided, get the CCyPair from the FXTradingWindowLink dictionary 
                // for the given FXTradingWindow for the given PanelLink
                string dictionaryKey = FXTradingWindowId + "|" + PanelLink.ToString();
                if (fxTradingWindowPanelLinkDictionary.ContainsKey(dictionaryKey))
                {
                    currCcyPair = fxTradingWindowPanelLinkDictionary[dictionaryKey];
                }
            }

            // Falls back to the global link value when the window has no entry or none was given;
            // returns empty if neither exists.
            if (string.IsNullOrEmpty(currCcyPair) && panelLinkDictionary.ContainsKey(PanelLink))
            {
                currCcyPair = panelLinkDictionary[PanelLink];
            }

            return currCcyPair;
        }

        /// <summary>
        /// Stop raising events for changes to link
        /// This is useful when the UI is restoring a saved layout and don't
        /// want to send spurious Link change events during initialization
        /// </summary>
        public static void SuspendLinking()
        {
            // Not reference-counted: one ResumeLinking call ends every earlier SuspendLinking.
            suspended = true;
        }

        /// <summary>
        /// Start raising events for changes to link
        /// </summary>
        public static void ResumeLinking()
        {
            suspended = false;
        }
        #endregion
    }
}
