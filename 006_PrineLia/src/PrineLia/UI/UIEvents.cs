/*
 * Argument types for UI events: a routed-event argument carrying a tear-off flag for panel button
 * clicks, and a plain event argument carrying a new title.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;
using Telerik.Windows.Controls.Input;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Common.Data;

namespace PrineLia.UI
{
    public class PanelButtonClickedEventArgs : System.Windows.RoutedEventArgs
    {
        public PanelButtonClickedEventArgs(System.Windows.RoutedEvent RoutedEventObj)
            : base(RoutedEventObj)
        {
        }

        /// <summary>
        /// False until the code raising the event sets it.
        /// </summary>
        public bool TearOffState
        {
            get;
            set;
        }
    }


    public class TitleChangeEventArgs : System.EventArgs
    {
        /// <summary>
        /// Null unless the code raising the event sets it.
        /// </summary>
        public string NewTitle { get; set; }
    }    
        
}
