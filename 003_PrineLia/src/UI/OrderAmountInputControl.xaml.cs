/*
 * A user control that takes an order side from a combo box, an amount in a text box and shows the
 * dealt currency on a button. The constructor builds the XAML tree, then puts a validation binding
 * on the amount box's Tag and hooks a Loaded handler. The amount box is sized in that handler,
 * once layout has run. Callers fill the sides through LoadOrderSideValues and read the choice back
 * as an OrderSides value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using BrameVan.Portable.GridAPI;
namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for OrderAmountInputControl.xaml
    /// </summary>
    public partial class OrderAmountInputControl : UserControl
    {
        public OrderAmountInputControl()
        {
            InitializeComponent();
            // Initialize must follow InitializeComponent, because textBoxAmount is only assigned
            // once the XAML has been loaded.
            Initialize();
        }

        /// <summary>
        /// Replaces any existing items. When the list has entries, the first is selected so
        /// GetSelectedOrderSide has an item to read. An empty list leaves nothing selected.
        /// </summary>
        public void LoadOrderSideValues(List<String> OrderSides)
        {
            this.comboBuySell.Items.Clear();
            foreach (String OrderSide in OrderSides)
            {
                this.comboBuySell.Items.Add(OrderSide);
            }
            if (comboBuySell.Items.Count > 0)
            {
                this.comboBuySell.SelectedIndex = 0;
            }
        }

        public void SetDealtCurrency(string DealtCcy)
        {
            this.buttonDealtCcy.Content = DealtCcy;
        }

        public void ApplyTheme()
        {
            // The "as" casts give null for a resource that is not a Style or FontFamily, which
            // clears the explicit value.
            this.comboBuySell.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            this.comboBuySell.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;
            this.textBoxAmount.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;
            this.textBoxAmount.SetValue(Validation.ErrorTemplateProperty, Application.Current.Resources["validationErrorTemplate"]);
            this.buttonDealtCcy.Style = Application.Current.Resources["FXIDealtCcyButtonStyle"] as Style;
            this.buttonDealtCcy.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
        }

        public OrderSides GetSelectedOrderSide()
        {
            // The combo holds display strings, so the selection is mapped back to an enum value
            // through the display-name map.
            String SelectedOrderSide = this.comboBuySell.SelectedItem.ToString();
            return OrderSidesDisplayNameMap.GetValueForDisplayName(SelectedOrderSide);
        }

        private void OnOrderAmountInputControlLoaded(object sender, RoutedEventArgs e)
        {
            SetTextBoxWidth();
        }

        private void Initialize()
        {
            UIHelpers.SetValidationBinding(textBoxAmount, TextBox.TagProperty);
            this.Loaded += new RoutedEventHandler(OnOrderAmountInputControlLoaded);
        }

        private void SetTextBoxWidth()
        {
            //Is size not specified
            if (Double.IsNaN(this.textBoxAmount.Width))
            {
                this.textBoxAmount.Width = this.colAmount.Width.Value - (this.textBoxAmount.Margin.Left + this.textBoxAmount.Margin.Left);
                this.textBoxAmount.MaxWidth = this.colAmount.Width.Value - (this.textBoxAmount.Margin.Left + this.textBoxAmount.Margin.Left);
            }
        }
    }
}
