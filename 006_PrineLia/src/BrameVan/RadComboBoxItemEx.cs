using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.Utils;
using Telerik.Windows.Controls;

namespace BrameVan
{
    /// <summary>
    /// Represents Rad Combo Box Item for Market Rate Request.
    /// </summary>
    public class RadComboBoxItemEx
    {
        #region Properties

        /// <summary>
        /// Gets or sets the second ccy id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the tag attribute.
        /// </summary>
        public string Tag { get; set; }
        #endregion
    }
}
