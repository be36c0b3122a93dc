/*
 * Mutable value-type pairing of a message string with its display type; both properties are
 * settable, and a default instance has a null message.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Common.Data;
using PrineLia.GlobalData;

namespace PrineLia.UI
{
    internal struct DisplayMessageInfo
    {
        public String Message { get; set; }
        public MesssageDisplayTypes MesssageDisplayType { get; set; }
    }
}
