/*
 * Holds two string lists of currency pairs, one available and one selected, plus a modified flag,
 * all read and replaced through plain properties with no checks.
 */
using System.Collections.Generic;

namespace BrameVan.Common.RefData
{
    public class FXIDefaultCurrencyPairs
    {
        private List<string> availableCcyPairList = new List<string>();
        private List<string> selectedCcyPairList = new List<string>();
        /// <summary>
        /// Replacing a list does not touch this flag, so callers must set IsModified themselves.
        /// </summary>
        private bool isModified = false;

        public List<string> AvailableCcyPairList
        {
            get { return this.availableCcyPairList; }
            set { this.availableCcyPairList = value; }
        }

        public List<string> SelectedCcyPairList
        {
            get { return this.selectedCcyPairList; }
            set { this.selectedCcyPairList = value; }
        }

        public bool IsModified
        {
            get { return this.isModified; }
            set { this.isModified = value; }
        }
    }
}
