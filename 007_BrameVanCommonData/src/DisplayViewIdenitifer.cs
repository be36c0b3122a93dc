/*
 * Groups the keys of one display view (tenor name, provider list, size, dealt currency and an ID),
 * with a constructor that turns null names into empty strings and starts an empty provider
 * dictionary.
 */
using System.Collections.Generic;

namespace BrameVan.Common.Data
{
    #region 'DisplayViewIdenitifer'
    
    /// <summary>
    /// As a struct, copies share one ProviderList dictionary, and a default-constructed value has
    /// null fields.
    /// </summary>
    internal struct DisplayViewIdenitifer
    {
        public string TenorName;
        public Dictionary<string, int> ProviderList;
        public string Size;
        public string DealtCurrency;
        public string UID;

        public DisplayViewIdenitifer(string TenorName, string ID)
        {
            this.TenorName = string.Empty;
            if (TenorName != null)
            {
                this.TenorName = TenorName;
            }

            this.UID = string.Empty;
            if (ID != null)
            {
                this.UID = ID;
            }

            this.ProviderList = new Dictionary<string, int>();
            this.Size = string.Empty;
            this.DealtCurrency = string.Empty;
        }
    }
    #endregion
}
