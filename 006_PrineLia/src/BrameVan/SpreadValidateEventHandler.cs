/*
 * Handlers get the validation args by ref, so their changes reach the code that raised the event.
 */
using System;

namespace BrameVan
{
    public delegate void SpreadValidationEventHandler(object sender, ref SpreadValidateEventArgs EventArgs);
}
