/*
 * Event data holding a public dictionary of value dates keyed by string.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace BrameVan.Portable.GridAPI
{
    public class ValueDateUpdateEventArgs
    {
        public Dictionary<string,string> ValueDates;
    }
}
