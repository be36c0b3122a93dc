/*
 * Holds a display message and an RFS error type, which RFSUtils.GetErrorMessage fills in from a
 * server error code.
 */
using BrameVan.Common.OrderManagement;
using BrameVan.Common.RefData;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    internal struct RFSErrorDetails
    {
        public string ErrorMessage { get; set; }
        public RFSErrorTypes ErrorType { get; set; }
    }
}
