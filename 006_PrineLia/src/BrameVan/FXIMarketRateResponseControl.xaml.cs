using System;
using System.Windows;
using System.Windows.Controls;
using PrineLia.Globals;
using BrameVan.Portable.ReferenceData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Globals;
using Telerik.Windows.Controls;

namespace BrameVan
{
    /// <summary>
    /// Represents the event data for an MRFQ button click.
    /// </summary>
    public class MRFQButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// Read-only after construction, so every handler sees the same request id.
        /// </summary>
        private string requestId = string.Empty;

        /// <summary>
        /// Stores Id unchanged; a null Id makes RequestId null, not empty.
        /// </summary>
        public MRFQButtonClickEventArgs(string Id)
        {
            requestId = Id;
        }

        /// <summary>
        /// Gets the request id.
        /// </summary>
        public string RequestId
        {
            get
            {
                return requestId;
            }
        }
    }
}

namespace PrineLia.UI
{
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for MarketRateResponseControl.xaml
    /// </summary>
    public partial class FXIMarketRateResponseControl : UserControl
    {
        #region Eventss
        /// <summary>
        /// Represents an event for MRFQ button click.
        /// </summary>
        public event EventHandler<MRFQButtonClickEventArgs> ButtonClick;
        #endregion
    }
}
