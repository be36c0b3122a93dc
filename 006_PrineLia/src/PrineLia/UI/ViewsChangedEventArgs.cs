using System;
using System.Collections.Generic;

namespace PrineLia.UI
{
    /// <summary>
    /// Represents the data for the event raised when Favorite Tiles settings change
    /// </summary>
    public class ViewsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the old set of filtered view id
        /// </summary>
        public IEnumerable<string> OldViewIds { get; set; }

        /// <summary>
        /// Gets or sets the new set of filtered view id
        /// </summary>
        public IEnumerable<string> NewViewIds { get; set; }

        /// <summary>
        /// Gets or sets the type of the change event.
        /// </summary>
        /// <value>
        /// The type of the event.
        /// </value>
        public ViewsChangedEventType EventType { get; set; }
    }
}
