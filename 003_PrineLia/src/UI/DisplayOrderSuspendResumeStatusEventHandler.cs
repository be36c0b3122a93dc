/*
 * Declares a void delegate that receives order suspend or resume acknowledgement arguments.
 */
using BrameVan.Portable.GridAPI;
using System;

namespace PrineLia.UI
{
    public delegate void DisplayOrderSuspendResumeStatusEventHandler( SuspendResumeOrderAckEventArgs EventArgs);
}
