/*
 * Converts one order contingency to and from a flat string map with fixed keys, and the map
 * constructor reverses GetSeralizationData. Linked order ids travel as one comma-joined string.
 */
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// One contingency of an order: its type, the server group id and the linked order ids
    /// (JSON "type", "groupId", "linkedOrderIds").
    /// </summary>
    [Serializable]
    public class ContingencyParams
    {
        private const string TYPE_KEY = "ContingencyType";
        private const string GROUP_KEY = "GroupId";
        private const string LINKS_KEY = "LinkedOrderIds";

        public ContingencyParams()
        {
        }

        /// <summary>
        /// Rebuilds the object from the map written by GetSeralizationData.
        /// </summary>
        public ContingencyParams(Dictionary<string, string> SerializedData)
        {
            string value;
            // A missing key leaves the property at its default, while a type name that is not an
            // OrderContingencyTypes member makes Enum.Parse throw.
            if (SerializedData.TryGetValue(TYPE_KEY, out value))
                ContingencyType = (OrderContingencyTypes)Enum.Parse(typeof(OrderContingencyTypes), value);
            if (SerializedData.TryGetValue(GROUP_KEY, out value))
                GroupId = value;
            // Empty entries are dropped, so "" gives an empty list, e.g. "A,,B" becomes [A, B].
            if (SerializedData.TryGetValue(LINKS_KEY, out value) && value != null)
                LinkedOrderIds = new List<string>(value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public OrderContingencyTypes ContingencyType { get; set; }
        public string GroupId { get; set; }
        public List<string> LinkedOrderIds { get; set; }

        public Dictionary<string, string> GetSeralizationData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data[TYPE_KEY] = ContingencyType.ToString();
            data[GROUP_KEY] = GroupId;
            // A null list writes no key, so reading the map back keeps LinkedOrderIds null.
            if (LinkedOrderIds != null)
                data[LINKS_KEY] = string.Join(",", LinkedOrderIds);
            return data;
        }
    }
}
