/*
 * Holds a currency pair name with the providers and streams selected for it, each a list of
 * strings that starts empty.
 */
using System.Collections.Generic;
using BrameVan.Portable.GridAPI;


namespace BrameVan.Common.RefData
{
	public class MarketMakerCcyPairOptions
	{
        private List<string> selectedProvider;
        private List<string> selectedStreams;

        public MarketMakerCcyPairOptions()
        {
            Initialize();
        }

        public MarketMakerCcyPairOptions(string CcyPairName)
        {
            CcyPair = CcyPairName;
            Initialize();
        }

        /// <summary>
        /// Both constructors call this, so the lists start empty, not null.
        /// </summary>
        private void Initialize()
        {
            selectedProvider = new List<string>();
            selectedStreams = new List<string>();
        }

        public string CcyPair { get; set; }
        public List<string> SelectedProviders 
        { 
            get { return selectedProvider; }
            // Keeps the caller's list itself, not a copy; SelectedStreams does the same.
            set { selectedProvider = value; }
        }
        public List<string> SelectedStreams { 
            get { return selectedStreams; } 
            set { selectedStreams = value; } 
        }
	}
}
