/*
 * Defines an event-argument type that adds no data to EventArgs.
 */
using System;

namespace PrineLia.UI
{
    public class AmendEventArgs : EventArgs
    {
    }
}
