/*
 * Holds two string lists of providers, available and selected, plus a modified flag, exposed
 * through plain properties that store whatever is assigned, null included.
 */
using System.Collections.Generic;

namespace BrameVan.Common.RefData
{
    public class FXIDefaultProviders
    {        
        private List<string> availableProviderList = new List<string>();      

        private List<string> selectedProviderList = new List<string>();
        
        private bool isModified = false;

        #region Public Members
        /// <summary>
        /// Recreates the lists the field initializers already built; SelectedProviderList goes
        /// through its property, which only assigns the field.
        /// </summary>
        public FXIDefaultProviders()
        {
            this.availableProviderList = new List<string>();
            this.SelectedProviderList = new List<string>(); 
            this.isModified = false;
        }

        public List<string> AvailableProviderList
        {
            get { return this.availableProviderList; }
            set { this.availableProviderList = value; }
        }

        public List<string> SelectedProviderList
        {
            get { return this.selectedProviderList; }
            set { this.selectedProviderList = value; }
        }

        /// <summary>
        /// Changing either list leaves this flag as it is; callers set it themselves.
        /// </summary>
        public bool IsModified
        {
            get { return this.isModified; }
            set { this.isModified = value; }
        }
        #endregion
    }
}
