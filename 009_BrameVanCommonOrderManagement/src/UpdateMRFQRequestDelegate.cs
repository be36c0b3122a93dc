/*
 * Handler signature taking a ManualRFQRequest and a list of strings.
 */
namespace BrameVan.Common.OrderManagement
{
    using System.Collections.Generic;

    using BrameVan.Portable.GridAPI;

    public delegate void UpdateMRFQRequestDelegate(ManualRFQRequest OrderObj, List<string> PropertyList);
}
