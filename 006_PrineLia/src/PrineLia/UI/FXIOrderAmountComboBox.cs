/*
 * An editable combo box for an order amount that loads size choices for a currency pair from the
 * global options and reformats what the user types. Setting CcyPair triggers Load, which fills the
 * drop-down and then restores either the current text or the pair's default size. Each keystroke
 * goes through OnTextChanged, which adds group separators. Losing focus expands unit shortcuts
 * through InputValidator.ValidateAmount. Every write the control makes to its own text is wrapped
 * in muteTextChangedEvent, so that write is not processed again as user input. Options come from
 * AppData.OptionsObj cast to Options, and these paths use that cast result directly.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using Telerik.Windows.Controls;

using BrameVan.Common.RefData;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;


namespace PrineLia.UI
{
    public class FXIOrderAmountComboBox : FXIComboBox
    {
        /// <summary>
        /// Set true only around the control's own text writes. While it is true, OnTextChanged
        /// returns before formatting and before the base handler.
        /// </summary>
        private bool muteTextChangedEvent = false;
        private static PropertyChangedCallback dp;
        /// <summary>
        /// Only a non-null, non-blank new pair reloads the size list and resets the text to that
        /// pair's default size. The new value is passed to Load explicitly. Clearing the pair to
        /// null or blank leaves the list and the text as they were.
        /// </summary>
        public static readonly DependencyProperty CcyPairProperty = DependencyProperty.Register("CcyPair", typeof(string), typeof(FXIOrderAmountComboBox), new PropertyMetadata(null, new PropertyChangedCallback((obj, args) =>
        {
            FXIOrderAmountComboBox amtCombo = obj as FXIOrderAmountComboBox;
            if (args.NewValue != null)
            {
                string CcyPair = args.NewValue.ToString();
                if (!string.IsNullOrWhiteSpace(CcyPair))
                {
                    amtCombo.Load(true, CcyPair);
                }
            }
        })));

        public FXIOrderAmountComboBox()
        {
            IsEditable = true;

            SetStyle();
        }

        /// <summary>
        /// Grouping runs before the base handler, so by the time base processing happens the text
        /// box may already hold the regrouped text.
        /// </summary>
        protected override void OnTextChanged(string oldValue, string newValue)
        {
            if (muteTextChangedEvent)
            {
                return;
            }

            AddThousandSeparator();

            base.OnTextChanged(oldValue, newValue);
        }

        /// <summary>
        /// Shortcuts are expanded only when editing ends, not on every keystroke, so partial input
        /// is never expanded mid-typing.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {

            AddUnitShortcut();
            base.OnLostKeyboardFocus(e);
        }

        /// <summary>
        /// Prefers the live text box text. It falls back to the selected item's ToString when the
        /// template has not produced a text box, and returns empty when neither exists.
        /// </summary>
        public string GetOrderAmountText()
        {
            string AmountText = string.Empty;
            if (EditableTextBox != null)
            {
                AmountText = EditableTextBox.Text;
            }
            else if (SelectedItem != null)
            {
                AmountText = SelectedItem.ToString();
            }

            return AmountText;
        }

        /// <summary>
        /// Resets to the default size only when the revert-after-price-taking option is on;
        /// otherwise the typed amount survives the reload. Text search follows the unit-shortcut
        /// option. The current text is then re-expanded under the new settings.
        /// </summary>
        public void ApplySettings()
        {
            Options UserOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            bool SetDefaultSize = UserOptions.RevertToDefaultSizeAfterPriceTaking();
            Load(SetDefaultSize);

            IsTextSearchEnabled = !UserOptions.ICCOptionsObj.DisableAutomaticUnitShortcuts;
            AddUnitShortcut();
        }

        /// <summary>
        /// The formatter rewrites a copy of the text for the new number format, and the copy is
        /// written back muted only when it differs. If the formatter returns false, the text is
        /// replaced by the pair's default size. Without a text box nothing happens.
        /// </summary>
        public void HandleNumberFormatChange()
        {
            if (EditableTextBox != null)
            {
                string FormattedAmountText = EditableTextBox.Text;
                if (FormatterBase.Instance.GetFormattedAmountOnNumberFormatChange(ref FormattedAmountText))
                {
                    if (EditableTextBox.Text != FormattedAmountText)
                    {
                        muteTextChangedEvent = true;
                        EditableTextBox.Text = FormattedAmountText;
                        muteTextChangedEvent = false;
                    }
                }
                else
                {
                    SetDefaultSize();
                }
            }
        }

        public void ApplyTheme()
        {
            SetStyle();
        }

        public string CcyPair
        {
            get { return (string)GetValue(CcyPairProperty); }
            set { SetValue(CcyPairProperty, value); }
        }

        /// <summary>
        /// Does nothing while CcyPair is blank. Otherwise it writes the same default size to both
        /// Text and the text box under the mute flag, so no separator or shortcut handling runs on
        /// it.
        /// </summary>
        public void SetDefaultSize()
        {
            if (!string.IsNullOrWhiteSpace(CcyPair))
            {
                Options UserOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

                muteTextChangedEvent = true;
                Text = EditableTextBox.Text = UserOptions.FXIOptionsObj.GetDefaultOrderSize(CcyPair);
                muteTextChangedEvent = false;
            }
        }

        #region

        /// <summary>
        /// A blank CurrencyPair falls back to the CcyPair property; the property callback passes
        /// the new value instead. When the options return a null or empty size list, neither the
        /// items nor the text are touched.
        /// </summary>
        private void Load(bool SetDefaultSize, string CurrencyPair = "")
        {
            if (string.IsNullOrWhiteSpace(CurrencyPair))
            {
                CurrencyPair = CcyPair;
            }

            Options UserOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;
            List<string> BSSizes = UserOptions.FXIOptionsObj.GetBuySellSizes(CurrencyPair);

            if (BSSizes != null)
            {
                if (BSSizes != null && BSSizes.Count > 0)
                {
                    // Read before LoadDropDownList so that the amount shown before the reload can
                    // be put back after it, unless a default size replaces it.
                    string AmountText = GetOrderAmountText();
                    OptionsHelper.LoadDropDownList(this, BSSizes);

                    muteTextChangedEvent = true;
                    if (SetDefaultSize)
                    {
                        AmountText = UserOptions.FXIOptionsObj.GetDefaultOrderSize(CurrencyPair);
                    }
                    if (EditableTextBox != null)
                    {
                        EditableTextBox.Text = AmountText;
                    }
                    Text = AmountText;
                    muteTextChangedEvent = false;
                }
            }
        }

        /// <summary>
        /// Each value is looked up by key in application resources with an as-cast, so a missing
        /// key or a resource of the wrong type sets that property to null.
        /// </summary>
        private void SetStyle()
        {
            Style = Application.Current.Resources["IntelliComboStyle"] as Style;
            FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
            ItemContainerStyle = Application.Current.Resources["FXComboDealtAmountItemStyle"] as Style;
            TextBoxStyle = Application.Current.Resources["Win8ComboTextStyle"] as Style;
        }

        /// <summary>
        /// Validation runs on a copy, so any expanded form it produces is thrown away; only
        /// grouping is applied to the raw text, and only when the amount is valid.
        /// </summary>
        private void AddThousandSeparator()
        {
            string AmountText = EditableTextBox.Text;

            string tradableAmountText = AmountText;
            string ErrorCode = string.Empty;
            bool IsValidAmount = InputValidator.ValidateAmount(ref tradableAmountText, false, CcyPair, out ErrorCode, null);
            if (IsValidAmount && ESPDealingUtils.ShouldAddThousandSeparator(AmountText))
            {
                AmountText = FormatterBase.Instance.AddThousandSeparator(AmountText);
                if (AmountText != EditableTextBox.Text)
                {
                    int CaretIndex = EditableTextBox.CaretIndex;
                    // A caret at the end of the old text moves to AmountText.Length + 1, and any
                    // other index is kept as it was. Example: typing "1234" with the caret at 4
                    // gives "1,234" and a caret index of 6.
                    CaretIndex = CaretIndex == EditableTextBox.Text.Length ? AmountText.Length + 1 : CaretIndex;
                    muteTextChangedEvent = true;
                    EditableTextBox.Text = AmountText;
                    EditableTextBox.CaretIndex = CaretIndex;
                    muteTextChangedEvent = false;
                }
            }

        }

        /// <summary>
        /// Writes the expanded text only when the amount is valid and validation changed it;
        /// invalid text stays as typed. The write is muted, so grouping is not re-run through
        /// OnTextChanged.
        /// </summary>
        private void AddUnitShortcut()
        {
            string AmountText = GetOrderAmountText();

            string tradableAmountText = AmountText;
            string ErrorCode = string.Empty;
            bool IsValid = InputValidator.ValidateAmount(ref tradableAmountText, false, CcyPair, out ErrorCode, null);
            if (IsValid && AmountText != tradableAmountText)
            {
                muteTextChangedEvent = true;
                EditableTextBox.Text = tradableAmountText;
                muteTextChangedEvent = false;
            }

        }

        #endregion
    }
}
