/*
 * Handler signature taking an Order and a list of strings.
 */
namespace BrameVan.Common.OrderManagement
{
    using System.Collections.Generic;

    using BrameVan.Common.GridAPI;

    public delegate void UpdateOrderDelegate(Order OrderObj, List<string> PropertyList);
}
