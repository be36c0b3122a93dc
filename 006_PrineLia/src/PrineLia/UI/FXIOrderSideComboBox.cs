/*
 * A fixed buy/sell selector. The constructor creates one item per side with theme-bound colour and
 * font, adds buy first and selects it. GetSelectedOrderSideText maps the selection back to the
 * side's display name. OnApplyTemplate swaps in a resource template for the selection box.
 */
using BrameVan.Portable.GridAPI;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using Telerik.Windows.Controls;

namespace PrineLia.UI
{
    public class FXIOrderSideComboBox : RadComboBox
    {
        public readonly RadComboBoxItem BUY_ITEM;
        public readonly RadComboBoxItem SELL_ITEM;

        public FXIOrderSideComboBox()
        {
            FontSize = 12;
            BUY_ITEM = new RadComboBoxItem()
            {
                Content = OrderSidesDisplayNameMap.BUY,
                FontSize = 12,
            };
            // SetResourceReference keeps the item tied to the resource key, so replacing
            // "buyForeColor" or the font resource restyles the item without rebuilding it.
            BUY_ITEM.SetResourceReference(Control.ForegroundProperty, "buyForeColor");
            BUY_ITEM.SetResourceReference(Control.FontFamilyProperty, "FXIFontName");

            SELL_ITEM = new RadComboBoxItem()
            {
                Content = OrderSidesDisplayNameMap.SELL,
                FontSize = 12,
            };
            SELL_ITEM.SetResourceReference(Control.ForegroundProperty, "sellForeColor");
            SELL_ITEM.SetResourceReference(Control.FontFamilyProperty, "FXIFontName");

            Items.Add(BUY_ITEM);
            Items.Add(SELL_ITEM);

            SelectedIndex = 0;

            SetStyle();
        }

        public void ApplyTheme()
        {
            SetStyle();
        }

        public string GetSelectedOrderSideText()
        {
            string OrderSide = string.Empty;

            if (SelectedItem != null)
            {
                // The check is by reference against BUY_ITEM; any other selection reads as sell,
                // and no selection gives an empty string.
                OrderSide = SelectedItem == BUY_ITEM ? OrderSidesDisplayNameMap.BUY : OrderSidesDisplayNameMap.SELL;
            }

            return OrderSide;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no ContentPresenter named "Content", the default selection
            // content template stays in place.
            ContentPresenter partContentPresenter = GetTemplateChild("Content") as ContentPresenter;
            if (partContentPresenter != null)
            {
                partContentPresenter.ContentTemplate = Application.Current.Resources["FXIOrderSideComboBoxSelectionBoxTemplate"] as DataTemplate;
            }
        }

        #region Private Methods

        private void SetStyle()
        {
            Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;
        }

        #endregion
    }
}
