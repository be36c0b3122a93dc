/*
 * Styles toolbar items: a RadButton named buttonPrint gets the FXIImageButton application
 * resource, and every other item gets the base selector's style.
 */
using Telerik.Windows.Controls;
using System;
using System.Windows.Controls;
using System.Windows;

namespace PrineLia.UI
{
    public class RadToolBarItemContainerStyleSelector : ToolBarContainerStyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style containerStyle = null;
            // If that resource is missing or is not a Style, as yields null and the button gets no
            // style.
            if ((item is RadButton) && ((item as RadButton).Name.Equals("buttonPrint")))
                containerStyle = Application.Current.Resources["FXIImageButton"] as Style;
            else
                containerStyle = base.SelectStyle(item, container);
            return containerStyle;
        }
    }
}
