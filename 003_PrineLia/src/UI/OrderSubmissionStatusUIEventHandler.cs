/*
 * Declares a void delegate that passes order update arguments to its handlers.
 */
using System;
using BrameVan.Common.OrderManagement;

namespace PrineLia.UI
{
    public delegate void OrderSubmissionStatusUIEventHandler( OrderUpdatedEventArgs EventArgs );
}
