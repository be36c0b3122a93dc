/*
 * Holds an organization's names, flags and position, and keeps three names linked: setting
 * ShortName derives DisplayName by cutting it to
 * SessionControlParameters.ProviderNameDisplayLength characters, and setting DisplayName in turn
 * refreshes the read-only upper-case copy through Converter.ConvertToUpper. So assigning ShortName
 * alone fills all three, while assigning DisplayName directly overrides the cut name.
 * LegalEntities is kept out of XML serialization.
 */
using System;
using BrameVan.Portable.Utils;
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    public class Organization
    {
        private string shortName;
        private string longName;
        private string namespaceString;
        private string displayName;
        private string displayNameInUpperCase;
        private bool isRFSEnabled;
        private int index;

        LegalEntity[] legalEntities;

        /// <summary>
        /// Strings start empty rather than null, so getters return "" before any assignment;
        /// legalEntities is left null.
        /// </summary>
        public Organization()
        {
            this.shortName = string.Empty;
            this.longName = string.Empty;
            this.namespaceString = string.Empty;
            this.displayName = string.Empty;
            this.displayNameInUpperCase = string.Empty;
            this.isRFSEnabled = false;
            this.index = 0;
        }

        public string ShortName
        {
            get { return shortName; }
            set
            {
                shortName = value;

                // A null or empty short name is stored, but DisplayName and its upper-case copy
                // keep their earlier values.
                if (shortName != null && shortName != string.Empty)
                {
                    if (shortName.Length > SessionControlParameters.ProviderNameDisplayLength)
                    {
                        // For example, with a limit of 8, a 12-character short name yields its
                        // first 8 characters as the display name.
                        DisplayName = shortName.Substring(0, SessionControlParameters.ProviderNameDisplayLength);
                    }
                    else
                    {
                        DisplayName = shortName;
                    }
                }
            }
        }

        public string LongName
        {
            get { return longName; }
            set { longName = value;  }
        }

        public string NamespaceString
        {
            get { return namespaceString; }
            set { namespaceString = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;

                // A null or empty value leaves displayNameInUpperCase holding the previous
                // upper-case name.
                if (displayName != null && displayName != string.Empty)
                {
                    displayNameInUpperCase = Converter.ConvertToUpper(displayName);
                }
            }
        }

        /// <summary>
        /// Has no setter, so it changes only as a side effect of assigning DisplayName.
        /// </summary>
        public string DisplayNameInUpperCase
        {
            get { return displayNameInUpperCase; }
        }

        public bool IsRFSEnabled
        {
            get { return isRFSEnabled; }
            set { isRFSEnabled = value; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// XmlSerializer skips this property, so after XML deserialization it stays null until set
        /// in code.
        /// </summary>
        [XmlIgnore]
        public LegalEntity[] LegalEntities
        {
            get { return legalEntities; }
            set { legalEntities = value; }
        }
    }
}
