using System;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Cancels every order of a user, org or account (order/masscancel: "customer",
    /// "customerOrg", "customerAccount"; empty ones are left out).
    /// </summary>
    public class OrderBatchCancellationRequest
    {
        public string Customer { get; set; }
        public string CustomerOrganization { get; set; }
        public string CustomerAccount { get; set; }
    }
}
