/*
 * Replaces the Telerik highlight behavior with one whose index lookup ignores all of its inputs.
 */
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;
using Telerik.Windows.Input;
using System.Windows.Input;
using Telerik.Windows.Automation;
using Telerik.Windows.Data;
using InputMouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace PrineLia.UI
{
    public class CcyPairHighlightBehavior : HighlightBehavior
    {
        public override int FindHighlightedIndex(string searchText, IList filteredItems, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            // Returning -1 whatever the search text, items or mode means no item index is ever
            // chosen for highlighting.
            return -1;
        }
    }
}
