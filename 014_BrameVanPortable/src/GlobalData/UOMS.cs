/*
 * Keeps a set of units as an array.
 */
using System.Collections.Generic;

namespace BrameVan.Portable.GlobalData
{
    public class UOMS
    {
        private UOM[] uoms;

        public UOMS(List<UOM> UOMList)
        {
            // ToArray copies, so later list changes aren't seen.
            uoms = UOMList.ToArray();
        }

        public UOM[] UOMSList
        {
            get { return this.uoms; }
        }
    }
}
