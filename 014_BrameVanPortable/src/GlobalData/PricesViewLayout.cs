/*
 * Stores a list of currency-pair names for a prices view, empty but non-null when created.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrameVan.Portable.GlobalData
{
    public class PricesViewLayout
    {
        public List<string> CcyPairs { get; set; }

        public PricesViewLayout()
        {
            CcyPairs = new List<string>();
        }
    }
}
