/*
 * Hosts the optional "if done" follow-up order settings: a take-profit limit leg with its price
 * and show amount, and a stop-loss trigger leg with its price and trigger type. The owning order
 * panel pushes market prices, order side, currency pair, show size and number format in through
 * the public Update and Handle methods. User edits and those pushed updates both funnel into
 * NotifyParameterChange, which raises OrderParameterChanged, while expanding or collapsing the
 * section raises LayoutChanged so the host can resize. When the user lacks the if-done permission,
 * most methods return early and the control reports zero height.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public partial class IfDoneOrderConfigurationControl : UserControl
    {
        /// <summary>
        /// Row height used while the if-done section is collapsed, leaving room only for the header
        /// check box.
        /// </summary>
        public const double IF_DONE_CONFIG_COLLAPSED_HEIGHT = 24.0;
        /// <summary>
        /// Taken from the row height defined in the markup when the control is built, so expanding
        /// restores whatever height the layout designer set.
        /// </summary>
        public readonly double IF_DONE_CONFIG_EXPANDED_HEIGHT;

        private EventHandler m_LayoutChanged;
        private EventHandler m_OrderParameterChanged;

        /// <summary>
        /// Set by OnUnloaded when it forces the if-done box on, and consumed by the next OnLoaded,
        /// which turns it back off.
        /// </summary>
        private bool resetIfDoneOnLoad = false;
        /// <summary>
        /// Holds the last show amount that passed validation, from typing or from UpdateShowAmount.
        /// </summary>
        private Amount showAmount = null;

        /// <summary>
        /// Pair passed to amount validation and used to look up the default show size when
        /// reformatting fails.
        /// </summary>
        private string selectedCcyPair;

        public IfDoneOrderConfigurationControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the named row only exists once the markup
            // has been loaded.
            IF_DONE_CONFIG_EXPANDED_HEIGHT = rowIfDoneConfig.Height.Value;
            Loaded += OnLoaded;
            textBoxBuyShowAmount.TextChanged += OnShowAmountChanged;
            textBoxBuyShowAmount.LostFocus += OnShowAmountLostFocus;
            priceControlTPLimit.PriceChanged += OnTPLimitPriceChanged;
            priceControlSLTrigger.PriceChanged += OnSLTriggerPriceChanged;
            comboTriggerTypes.SelectionChanged += OnTriggeTypeChanged;
        }

        public event EventHandler LayoutChanged
        {
            add { m_LayoutChanged += value; }
            remove { m_LayoutChanged -= value; }
        }

        public event EventHandler OrderParameterChanged
        {
            add { m_OrderParameterChanged += value; }
            remove { m_OrderParameterChanged -= value; }
        }

        /// <summary>
        /// Returns zero height when if-done orders are not permitted, so the host can hide the
        /// whole row; otherwise the current expanded or collapsed row height.
        /// </summary>
        public GridLength GetControlHeight()
        {
            if(false == BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                return new GridLength(0.0);

            return rowIfDoneConfig.Height;
        }

        public void ApplyTheme()
        {
            if(false == BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                return;

            checkBoxTPLimit.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            checkBoxTPLimit.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
            checkBoxTPLimit.Style = Application.Current.Resources["FXICheckBoxStyle"] as Style;
            priceControlTPLimit.ApplyTheme();

            textBlockShowBuyAmountLabel.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
            textBoxBuyShowAmount.Style = Application.Current.Resources["FXITextBoxStyle"] as Style;

            checkBoxSLTrigger.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            checkBoxSLTrigger.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
            checkBoxSLTrigger.Style = Application.Current.Resources["FXICheckBoxStyle"] as Style;
            priceControlSLTrigger.ApplyTheme();

            textBlockTriggerLabel.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
            comboTriggerTypes.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            comboTriggerTypes.ItemContainerStyle = Application.Current.Resources["FXIComboItemContainerStyle"] as Style;

            expanderBorder.Background = Application.Current.Resources["oepBackColor"] as System.Windows.Media.SolidColorBrush;

            checkBoxIfDone.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            checkBoxIfDone.Foreground = Application.Current.Resources["oepTextForeColor"] as System.Windows.Media.SolidColorBrush;
            checkBoxIfDone.Style = Application.Current.Resources["FXICheckBoxStyle"] as Style;
        }

        public void UpdatePrice(string FormattedPrice)
        {
            if(false == BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                return;

            // The stop-loss control's price is read into the first local and the take-profit price
            // into the second; each is then tested in the block for the control it came from.
            decimal tpLimitPriceVal = priceControlSLTrigger.GetPrice();
            decimal slTriggerPriceVal = priceControlTPLimit.GetPrice();

            // A control keeps receiving market prices until the user overrides it with a nonzero
            // price, and is skipped while focused so a price being typed is not replaced.
            if(false == priceControlSLTrigger.PriceOverriden || tpLimitPriceVal == 0)
            {
                if(false == priceControlSLTrigger.IsFocusedEx)
                {
                    priceControlSLTrigger.UpdatePrice(FormattedPrice);
                }
            }

            if(false == priceControlTPLimit.PriceOverriden || slTriggerPriceVal == 0)
            {
                if(false == priceControlTPLimit.IsFocusedEx)
                {
                    priceControlTPLimit.UpdatePrice(FormattedPrice);
                }
            }

            // Listeners are told only when at least one enabled leg ends up with a nonzero price,
            // so ticks into a section with both legs off raise no event.
            if((checkBoxTPLimit.IsChecked == true && priceControlTPLimit.GetPrice() != 0)
                || (checkBoxSLTrigger.IsChecked == true && priceControlSLTrigger.GetPrice() != 0))
            {
                NotifyParameterChange();
            }
        }

        public void ResetAfterOrderSubmission()
        {
            if(false == BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                return;

            // Clearing the override flags lets UpdatePrice resume feeding market prices into both
            // legs for the next order.
            priceControlSLTrigger.PriceOverriden = false;
            priceControlTPLimit.PriceOverriden = false;
            checkBoxIfDone.IsChecked = false;
            checkBoxSLTrigger.IsChecked = false;
            checkBoxTPLimit.IsChecked = false;
        }

        public void UpdateShowAmount(string ShowSize)
        {
            if(false == BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                return;

            // Identical text is ignored, so repeated calls with the same size raise no event.
            if(textBoxBuyShowAmount.Text != ShowSize)
            {
                // The handler is detached while the text is set so the typing path does not
                // validate, reformat and notify a second time; one notification follows below.
                textBoxBuyShowAmount.TextChanged -= OnShowAmountChanged;
                textBoxBuyShowAmount.Text = ShowSize;
                string errroMesssage = string.Empty;
                string text = ShowSize;
                // The stored amount changes only when the new text is valid; otherwise the box
                // shows the text but the previous amount is kept.
                if(Amount.IsValid(ref text, false, out errroMesssage))
                {
                    this.showAmount = new Amount(ShowSize, false);
                }
                textBoxBuyShowAmount.TextChanged += OnShowAmountChanged;
                NotifyParameterChange();
            }
        }

        public void UpdateTrigger(OrderSides OrderSide)
        {
            if(false == BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                return;

            int selectedIndex = 0;
            // Buy selects the second trigger type and any other side selects the first; the event
            // fires only when the selection actually moves.
            if(OrderSide == OrderSides.Buy)
                selectedIndex = 1;
            else
                selectedIndex = 0;

            if(selectedIndex != comboTriggerTypes.SelectedIndex)
            {
                comboTriggerTypes.SelectedIndex = selectedIndex;
                NotifyParameterChange();
            }
        }

        /// <summary>
        /// Assigns consecutive indexes in visual order; starting at 10 gives the if-done box 10 and
        /// the trigger combo 16, seven in all.
        /// </summary>
        public void SetTabIndex(int TabOrder)
        {
            this.checkBoxIfDone.TabIndex = TabOrder++;
            this.checkBoxTPLimit.TabIndex = TabOrder++;
            this.priceControlTPLimit.TabIndex = TabOrder++;
            this.textBoxBuyShowAmount.TabIndex = TabOrder++;
            this.checkBoxSLTrigger.TabIndex = TabOrder++;
            this.priceControlSLTrigger.TabIndex = TabOrder++;
            this.comboTriggerTypes.TabIndex = TabOrder++;
        }

        public void UpdateNumberFormat()
        {
            if(false == BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
                return;

            // Both price controls pick up the current separators from the shared formatter so
            // typed prices parse under the new format.
            priceControlTPLimit.InitializeDecimalSeparator((NumberFormatInfo)FormatterBase.Instance.NumberFormatInfoObj,
                FormatterBase.Instance.NumberStyle);
            priceControlSLTrigger.InitializeDecimalSeparator((NumberFormatInfo)FormatterBase.Instance.NumberFormatInfoObj,
                FormatterBase.Instance.NumberStyle);
        }

        public void UpdateCcyPair(string CcyPair)
        {
            selectedCcyPair = CcyPair;
        }

        public void ApplySettings(ValidationResult ValidationResult)
        {
        }

        public void HandleNumberFormattingChange(string ShowAmountText)
        {
            // Empty or null text is left alone; otherwise the text is reformatted for the new
            // number format, and if that fails the pair's default show size replaces it.
            string updatedAmount = ShowAmountText;
            if(string.IsNullOrEmpty(updatedAmount) == false)
            {
                if(FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref updatedAmount, false) == true)
                {
                    if(textBoxBuyShowAmount.Text != updatedAmount)
                    {
                        // The change handler stays attached here, so a valid new text goes through
                        // the typing path and notifies listeners.
                        textBoxBuyShowAmount.Text = updatedAmount;
                    }
                }
                else
                {
                    Options fxiOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
                    textBoxBuyShowAmount.Text = fxiOptions.FXIOptionsObj.GetDefaultShowSize(selectedCcyPair);
                }
            }
        }

        public void ChangeShowAmountVisibility(bool IsVisible)
        {
            if(IsVisible)
            {
                textBlockShowBuyAmountLabel.Visibility = Visibility.Visible;
                textBoxBuyShowAmount.Visibility = Visibility.Visible;
            }
            else
            {
                textBlockShowBuyAmountLabel.Visibility = Visibility.Collapsed;
                textBoxBuyShowAmount.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A box that is already unchecked is checked here and flagged, so that OnLoaded can
        /// uncheck it again and produce a real unchecked transition.
        /// </summary>
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if(checkBoxIfDone.IsChecked == false)
            {
                checkBoxIfDone.IsChecked = true;
                resetIfDoneOnLoad = true;
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The config area fills whatever width the header column leaves; for example 300 wide
            // with an 80 wide header gives 220.
            double width = ActualWidth - columnIfDoneHeader.ActualWidth;
            configContainer.Width = width;
            columnIfDoneConfig.Width = new GridLength(width);

            if(resetIfDoneOnLoad == true)
            {
                resetIfDoneOnLoad = false;
                checkBoxIfDone.IsChecked = false;
            }
            else
            {
                if(checkBoxIfDone.IsChecked == false)
                {
                    // No state change happens in this branch, so the collapse handler is called
                    // directly to apply the collapsed height and hidden config area.
                    OnIfDoneUnchecked(this, e);
                }
            }
            // Enabled states are synced to the leg check boxes after the if-done state has been
            // settled above.
            UpdateTPLimitControlsState();
            UpdateSLTriggerControlsState();
        }

        void OnIfDoneChecked(object sender, RoutedEventArgs e)
        {
            configContainer.Visibility = Visibility.Visible;
            // Restores the height captured from the markup and turns both legs on, then lets the
            // host re-measure.
            rowIfDoneConfig.Height = new GridLength(IF_DONE_CONFIG_EXPANDED_HEIGHT, GridUnitType.Pixel);
            expanderIfDone.IsExpanded = true;
            checkBoxTPLimit.IsChecked = true;
            checkBoxSLTrigger.IsChecked = true;

            if(m_LayoutChanged != null)
            {
                m_LayoutChanged(this, new EventArgs());
            }
        }

        void OnIfDoneUnchecked(object sender, RoutedEventArgs e)
        {
            configContainer.Visibility = Visibility.Collapsed;
            // Collapsing also clears both legs, and unlike expanding, notifies parameter listeners
            // because the order no longer carries follow-up legs.
            rowIfDoneConfig.Height = new GridLength(IF_DONE_CONFIG_COLLAPSED_HEIGHT, GridUnitType.Pixel);
            expanderIfDone.IsExpanded = false;
            checkBoxTPLimit.IsChecked = false;
            checkBoxSLTrigger.IsChecked = false;

            if(m_LayoutChanged != null)
            {
                m_LayoutChanged(this, new EventArgs());
            }

            NotifyParameterChange();
        }

        void OnTPLimitChecked(object sender, RoutedEventArgs e)
        {
            UpdateTPLimitControlsState();
            NotifyParameterChange();
        }

        void OnTPLimitUnchecked(object sender, RoutedEventArgs e)
        {
            UpdateTPLimitControlsState();
            NotifyParameterChange();
        }

        void OnSLTriggerUnchecked(object sender, RoutedEventArgs e)
        {
            UpdateSLTriggerControlsState();
            NotifyParameterChange();
        }

        void OnSLTriggerChecked(object sender, RoutedEventArgs e)
        {
            UpdateSLTriggerControlsState();
            NotifyParameterChange();
        }

        /// <summary>
        /// On leaving the box the validator may normalise the text; the normalised form is written
        /// back and stored as the show amount, while invalid text is left unchanged and not stored.
        /// </summary>
        void OnShowAmountLostFocus(object sender, RoutedEventArgs e)
        {
            string text = textBoxBuyShowAmount.Text;
            string errorMessage = string.Empty;
            bool bIsValid = InputValidator.ValidateAmount(ref text, false, selectedCcyPair, out errorMessage);
            if(bIsValid == true)
            {
                if(textBoxBuyShowAmount.Text != text)
                {
                    textBoxBuyShowAmount.Text = text;
                }
                showAmount = new Amount(textBoxBuyShowAmount.Text, false);
            }
        }

        void OnShowAmountChanged(object sender, TextChangedEventArgs e)
        {
            // Only the validity result is used here; the normalised text from the validator is not
            // applied while typing, which is left to the focus-lost handler.
            FXITextBox textBox = sender as FXITextBox;
            string text = textBox.Text;
            string errorMessage = string.Empty;

            bool bIsValid = InputValidator.ValidateAmount(ref text, false, selectedCcyPair, out errorMessage);
            if(bIsValid == true)
            {
                string displayValue = textBox.Text;
                // The handler is detached while the reformatted text is written so the assignment
                // does not re-enter this method.
                if(ESPDealingUtils.ShouldAddThousandSeparator(displayValue) == true)
                {
                    displayValue = FormatterBase.Instance.AddThousandSeparator(displayValue);
                    if(displayValue != textBox.Text)
                    {
                        textBox.TextChanged -= OnShowAmountChanged;
                        //Fist set carect to current carret index.
                        int caretIndex = textBox.CaretIndex;
                        // Try to update index after value change.
                        caretIndex = caretIndex == textBox.Text.Length ? displayValue.Length + 1 : caretIndex;
                        textBox.Text = displayValue;
                        textBox.CaretIndex = caretIndex;
                        textBox.TextChanged += OnShowAmountChanged;
                    }
                }

                // Valid text notifies listeners whether or not it was reformatted; invalid text
                // raises nothing.
                NotifyParameterChange();
            }
        }

        void OnTPLimitPriceChanged(object sender, EventArgs e)
        {
            NotifyParameterChange();
        }

        void OnSLTriggerPriceChanged(object sender, EventArgs e)
        {
            NotifyParameterChange();
        }

        void OnTriggeTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            NotifyParameterChange();
        }

        void UpdateTPLimitControlsState()
        {
            // Show amount belongs to the take-profit leg, so it is enabled with that leg; the
            // check box must hold true or false, since a null state would make Value throw.
            priceControlTPLimit.IsEnabled = checkBoxTPLimit.IsChecked.Value;
            textBlockShowBuyAmountLabel.IsEnabled = checkBoxTPLimit.IsChecked.Value;
            textBoxBuyShowAmount.IsEnabled = checkBoxTPLimit.IsChecked.Value;
        }

        void UpdateSLTriggerControlsState()
        {
            // Trigger type belongs to the stop-loss leg and follows its check box in the same way.
            priceControlSLTrigger.IsEnabled = checkBoxSLTrigger.IsChecked.Value;
            textBlockTriggerLabel.IsEnabled = checkBoxSLTrigger.IsChecked.Value;
            comboTriggerTypes.IsEnabled = checkBoxSLTrigger.IsChecked.Value;
        }

        /// <summary>
        /// Single point through which every price, amount, trigger and leg change reaches the host;
        /// a fresh EventArgs is sent with no details, so listeners re-read the control's state.
        /// </summary>
        void NotifyParameterChange()
        {
            if(m_OrderParameterChanged != null)
            {
                m_OrderParameterChanged(this, new EventArgs());
            }
        }
    }
}
