/*
 * Event data carrying the near tenor, far tenor and currency pair of a swap-points link.
 */
using System;

namespace PrineLia.UI
{
    public class SwapPointsLinkEventArgs : EventArgs
    {
        public string NearTenor { get; set; }
        public string FarTenor { get; set; }
        public string CcyPair { get; set; }
    }
}
