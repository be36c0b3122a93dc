/*
 * Extends an editable Telerik combo box so typed text is checked against the item list and
 * reported through its own events, rather than only through the base selection. Typing in OnKeyUp
 * completes currency-pair prefixes. Return, Up/Down, focus loss, a code assignment to Text and the
 * base SelectionChanged handler can each raise SelectedIndexChanged, but only for text that
 * exactly matches an item and differs from lastSelectedText. Text that matches no item raises
 * ItemNotFoundInList, and the subscriber's Cancel and ResetValue flags decide whether the control
 * refocuses, restores lastSelectedText or keeps the text as the last valid value. Item text always
 * comes from GetItem, which reads strings directly or reads the DisplayMemberPath property through
 * reflection.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Linq;
using BrameVan.Portable.Finance;
using System.Windows.Media;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    public class FXIComboBox : RadComboBox
    {
        private const int KEY_CODE_OEM2=191;
        private const int DEFAULT_MAX_TEXT_LENGTH = 15;
        /// <summary>
        /// Backing delegates for the three custom events; they stay null until something subscribes
        /// and are invoked only by this class's own handlers.
        /// </summary>
        private FXIComboBoxValidateEventHandler itemNotFoundInList;
        private EventHandler selectionChanged;
        private TextChangedEventHandler textChanged;
        /// <summary>
        /// Text last reported through SelectedIndexChanged. Comparing against it stops the same
        /// item from being announced twice, and clearing it makes the next valid entry get
        /// announced.
        /// </summary>
        private string lastSelectedText;
        /// <summary>
        /// True only while the Text setter assigns, so OnIntelliComboSelectionChanged treats a
        /// selection change caused by that assignment as a real one.
        /// </summary>
        private bool isTextUpdated = false;
        private bool invalidInput;
        private Brush backgroundBrush;
        /// <summary>
        /// previousValidText and previousValidAmount hold the last text accepted after
        /// ItemNotFoundInList, or the first item as a fallback, together with its parsed Amount.
        /// </summary>
        private string previousValidText;
        private bool alwaysRaiseItemNotFoundInListEvent=false;
        private bool inEditMode = true;
        private Amount previousValidAmount;

        /// <summary>
        /// Hooks load, focus-loss, selection and mouse handlers; the inner text box is wired later
        /// in InitializeControl, once the template exists.
        /// </summary>
        public FXIComboBox()
        {
            Loaded += new RoutedEventHandler(OnIntelliComboLoaded);
            LostKeyboardFocus += new KeyboardFocusChangedEventHandler(OnIntelliComboLostFocus);
            SelectionChanged += new SelectionChangedEventHandler(OnIntelliComboSelectionChanged);
            PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnPreviewMouseLeftButtonDown);
            MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
        }

        /// <summary>
        /// Occurs when the entered text is not found in the items.
        /// </summary>
        public event FXIComboBoxValidateEventHandler ItemNotFoundInList
        {
            add
            {
                this.itemNotFoundInList = (FXIComboBoxValidateEventHandler)Delegate.Combine(this.itemNotFoundInList, value);
            }
            remove
            {
                this.itemNotFoundInList = (FXIComboBoxValidateEventHandler)Delegate.Remove(this.itemNotFoundInList, value);
            }
        }

        /// <summary>
        /// Occurs when the selected item is changed.
        /// </summary>
        public event EventHandler SelectedIndexChanged
        {
            add
            {
                this.selectionChanged = (EventHandler)Delegate.Combine(this.selectionChanged, value);
            }
            remove
            {
                this.selectionChanged = (EventHandler)Delegate.Remove(this.selectionChanged, value);
            }
        }

        /// <summary>
        /// Hides the base TextChanged; subscribers get the inner text box's TextChangedEventArgs,
        /// forwarded by OnTextChanged only while IsEditable.
        /// </summary>
        public new event TextChangedEventHandler TextChanged
        {
            add
            {
                this.textChanged = (TextChangedEventHandler)Delegate.Combine(this.textChanged, value);
            }
            remove
            {
                this.textChanged = (TextChangedEventHandler)Delegate.Remove(this.textChanged, value);
            }
        }

        /// <summary>
        /// When true, OnKeyUp completes a typed prefix to the first matching item and turns a
        /// four-character entry such as "EURU" into "EUR/U" before matching.
        /// </summary>
        public bool EnableCcyPairIntelliSense { get; set; }

        /// <summary>
        /// Hides the base Text so that assignments from code are validated the same way as focus
        /// loss.
        /// </summary>
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Set before base.Text so that any SelectionChanged raised during the assignment
                // counts as a deliberate change; it is cleared at the end.
                isTextUpdated = true;
                base.Text = value;
                int _foundedIndex = FindExactMatchItemIndex(base.Text);
                if (_foundedIndex == -1)
                {
                    if (this.itemNotFoundInList != null)
                    {
                        FXIComboBoxValidateEventArgs _data = new FXIComboBoxValidateEventArgs();
                        this.itemNotFoundInList(this,out _data);
                        // With neither flag set, the subscriber has accepted the text, so it
                        // becomes the last valid value and its Amount is parsed; empty text is not
                        // stored here.
                        if (!_data.Cancel && !_data.ResetValue && !string.IsNullOrEmpty(Text))
                        {
                            previousValidText=Text;
                            SetLastValidSelectedAmount();
                        }
                        if (_data.Cancel)
                        {
                            this.Focus();
                        }
                        if (_data.ResetValue)
                        {
                            // Reset text to last selected value
                            base.Text = GetLastSelectedText();
                            string _errorMessage=string.Empty;
                            // The restored text replaces previousValidAmount only when it parses
                            // as an Amount; previousValidText is left unchanged.
                            if (Amount.IsValid(Text,out _errorMessage))
                            {
                                previousValidAmount=new Amount(Text);
                            }
                        }
                    }
                }
                isTextUpdated = false;
            }
        }

        public TextBox EditableTextBox
        {
            get
            {
                // Null until the template has been applied, or when the template has no part with
                // this name.
                return GetTemplateChild("PART_EditableTextBox") as TextBox;
            }
        }

        public int MaxLength
        {
            get
            {
                // Before the text box exists, the getter reports the default of 15 characters and
                // the setter does nothing; the setter also ignores 0.
                if (EditableTextBox != null)  return EditableTextBox.MaxLength;
                return DEFAULT_MAX_TEXT_LENGTH;
            }
            set
            {
                if (EditableTextBox != null && EditableTextBox.MaxLength != value && value != 0)
                {
                    EditableTextBox.MaxLength = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the state whether no item found event to be raised always.
        /// default false.
        /// </summary>
        public bool AlwaysRaiseItemNotFoundInListEvent
        {
            get
            {
                return alwaysRaiseItemNotFoundInListEvent;
            }
            set
            {
                if (alwaysRaiseItemNotFoundInListEvent != value)
                {
                    alwaysRaiseItemNotFoundInListEvent = value;
                }
            }
        }

        public bool InvalidInput
        {
            get
            {
                return this.invalidInput;
            }
            set
            {
                if (value != this.invalidInput)
                {
                    // The first change saves the current background so that clearing the invalid
                    // state restores it; later Background changes made elsewhere are not picked
                    // up.
                    if (this.backgroundBrush == null)
                    {
                        this.backgroundBrush = this.Background;
                    }
                    this.invalidInput = value;
                    this.Background = this.invalidInput ? Brushes.Red : this.backgroundBrush;
                }
            }
        }

        /// <summary>
        /// Called from OnIntelliComboLoaded for editable combos; it needs a template that can be
        /// applied.
        /// </summary>
        public void InitializeControl()
        {
            // Applying the template first lets FindChildByType find the template's TextBox.
            this.ApplyTemplate();
            TextBox _editableTextBox = this.FindChildByType<TextBox>();
            if (_editableTextBox != null)
            {
                // Removing the handler before adding it keeps OnTextChanged attached once, even
                // though this runs on every Loaded.
                _editableTextBox.TextChanged  -= new TextChangedEventHandler(OnTextChanged);
                _editableTextBox.MaxLength = 0;
                _editableTextBox.TextChanged += new TextChangedEventHandler(OnTextChanged);
                // Input ends up capped at DEFAULT_MAX_TEXT_LENGTH (15) characters; in WPF a
                // MaxLength of 0 means no limit.
                _editableTextBox.MaxLength = DEFAULT_MAX_TEXT_LENGTH;
                // A double-click selects the whole text through OnPreviewMouseDoubleClick.
                _editableTextBox.PreviewMouseDoubleClick += new MouseButtonEventHandler(OnPreviewMouseDoubleClick);
            }
        }

        /// <summary>
        /// Occurs when a key is pressed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Escape goes through the Text setter, so restored text that matches no item still
            // raises ItemNotFoundInList.
            if (e.Key == Key.Escape)
            {
                // Reset text to last selected value
                Text = GetLastSelectedText();
                base.OnKeyUp(e);
                return;
            }
            else if (e.Key == Key.Tab)
            {
                // An exactly matching item ends handling here; otherwise Tab falls through to the
                // completion block below.
                int _foundedIndex = this.FindExactMatchItemIndex(Text);
                if (_foundedIndex > -1)
                {
                    base.OnKeyUp(e);
                    return;
                }
            }
            else if (e.Key == Key.Return)
            {
                string _previousText = Text;
                int _foundedIndex = this.FindExactMatchItemIndex(_previousText);
                // Return announces an exact match only when it differs from the last announced
                // text, then selects all text so the next keystroke replaces it.
                if (lastSelectedText != Text && _foundedIndex > -1)
                {
                    lastSelectedText = Text;
                    if (this.selectionChanged != null)
                    {
                        this.selectionChanged(this, new EventArgs());
                    }
                    // select all existing text 
                    TextBox _editableTextBox = this.EditableTextBox;
                    if (_editableTextBox != null)
                    {
                        _editableTextBox.Select(0, _editableTextBox.Text.Length);
                    }
                }
                base.OnKeyUp(e);
                return;
            }
            else if (e.Key == Key.Up || e.Key == Key.Down)
            {
                string _previousText = Text;
                int _foundedIndex = FindExactMatchItemIndex(Text);
               
                // Arrow keys announce an exact match that differs from lastSelectedText; when a
                // handler exists the method returns without calling base.OnKeyUp, and otherwise it
                // falls through to the completion block.
                if (lastSelectedText != Text && _previousText.Length == Text.Length && _foundedIndex > -1)
                {
                    lastSelectedText = Text;
                    if (this.selectionChanged != null)
                    {
                        this.selectionChanged(this, new EventArgs());
                        //text is selected in this.selectionChanged()
                        return;
                    }
                }
            }
            else if (e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right ||
             e.Key == Key.End || e.Key == Key.Home || e.Key == Key.LeftShift
             || e.Key == Key.RightShift)
            {
                // Editing and caret keys skip completion, so Backspace can shorten "EUR/USD"
                // without the tail being filled back in.
                base.OnKeyUp(e);
                return;
            }
            // Completion works only on the typed part: RemoveFromEnd strips the selected,
            // auto-filled tail, so Text "EUR/USD" with "SD" selected gives "EUR/U".
            if (inEditMode && this.EnableCcyPairIntelliSense)
            {
                TextBox _editableTextBox = this.EditableTextBox;
                string _selecedText = _editableTextBox.SelectedText;

                string inputText = this.Text;

                if (!string.IsNullOrEmpty(inputText) && !string.IsNullOrEmpty(_selecedText))
                {
                    inputText = this.RemoveFromEnd(inputText, _selecedText);
                }

                // A fifth character of '/' or '\' is dropped so the four-character rule below
                // rebuilds the separator.
                if (this.EnableCcyPairIntelliSense && inputText.Length == 5)
                {
                    if (inputText[4] == '/' || inputText[4] == '\\')
                    {
                        inputText = inputText.Substring(0, 4);
                    }
                }
                int _matchedItemIndex = this.FindMatchedItemIndex(inputText);


                string _fixedText;
                // Runs when no item starts with the four characters, or when the match is the
                // first item, since index 0 also passes "<= 0". For example, "EURU" finds nothing,
                // becomes "EUR/U" and is matched again; "EUR\" becomes "EUR/"; "EUR/" stays as
                // typed.
                if (this.EnableCcyPairIntelliSense && _matchedItemIndex <= 0 && inputText.Length == 4)
                {
                    _fixedText = inputText.Substring(0, 3);

                    //EUDS, -> EUR/DS
                    if (inputText[3] == '\\')
                    {
                        _fixedText += "/";
                    }
                    else if (inputText[3] != '/')
                    {
                        _fixedText += "/" + inputText[3].ToString().ToUpper();
                    }
                    else
                    {
                        _fixedText += inputText[3];
                    }

                    _matchedItemIndex = FindMatchedItemIndex(_fixedText);
                    inputText = _fixedText;
                }

                if (_matchedItemIndex > -1)
                {
                    // Both this.Text, which validates, and the text box receive the full item;
                    // inputText.Length marks where the completed tail starts.
                    string _itemFound = GetItem(_matchedItemIndex);
                    this.Text = _editableTextBox.Text = _itemFound;
                    int _startIdx = inputText.Length;

                    // For typed "EUR/U" and item "EUR/USD", the selection starts at 5, so the next
                    // keystroke overwrites the suggested "SD".
                    if (_editableTextBox.Text.Length - _startIdx > 0)
                    {
                        _editableTextBox.Select(_startIdx, _editableTextBox.Text.Length);
                    }
                    //Date Field of the ticket will not shown correctly after the code is pasted to EUR ticket's CCY pair intelli-sense textboc control. 
                    //Filed gets distorted if any other field is selected hereafter
                    if (_selecedText.Length == 0 && lastSelectedText != Text && inputText.Length == base.Text.Length)
                    {
                        // Announces only when nothing was selected before the key, the typed text
                        // already spans the whole item, and it differs from the last announcement.
                        lastSelectedText = base.Text;
                        if (this.selectionChanged != null)
                        {
                            this.selectionChanged(this, new EventArgs());
                        }
                    }
                }

            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Wiring of the text box waits for Loaded and is skipped for non-editable combos.
        /// </summary>
        private void OnIntelliComboLoaded(object sender, RoutedEventArgs e)
        {
            if (this.IsEditable)
            {
                this.InitializeControl();
            }
        }

        private void OnIntelliComboLostFocus(object sender, RoutedEventArgs e)
        {
            // Focus moving between parts inside the control is ignored; only leaving the control
            // as a whole validates the text.
            FXIComboBox _sender = sender as FXIComboBox;

            // Raise Event ItemNotFoundInList only if combo control has lost focus to some other control outside.
            // This is to prevent exception thrown by Enter/Return key while keyboard focus is inside combo control
            if (!_sender.IsKeyboardFocusWithin)
            {
                string _foundText = Text;
                int _foundedIndex = FindExactMatchItemIndex(_foundText);
                // AlwaysRaiseItemNotFoundInListEvent lets subscribers validate even text that
                // matches an item.
                if (_foundedIndex == -1 || alwaysRaiseItemNotFoundInListEvent)
                {
                    // Not found in items. raise event. Let subscriber decide what to do
                    if (this.itemNotFoundInList != null)
                    {
                        FXIComboBoxValidateEventArgs _data = new FXIComboBoxValidateEventArgs();
                        this.itemNotFoundInList(this, out _data);
                        // Unlike the Text setter, this path can also accept empty text as the last
                        // valid value.
                        if (!_data.Cancel && !_data.ResetValue)
                        {
                            previousValidText = Text;
                            SetLastValidSelectedAmount();
                        }

                        // Cancel marks the focus event handled and pulls focus back, so the user
                        // must correct the entry before leaving.
                        if (_data.Cancel)
                        {
                            // cancle requested bu user.. put the focus back to control.
                            e.Handled = true;
                            this.Focus();
                        }
                        else if (!_data.ResetValue)
                        {
                            //FXIPro 1.2.10.3 - DV AllocatorPane: user enter any invalid symbol in combobox; click outside; click Cancel button.
                            //combobox may show previous selected valid symbol but selectedItem is empty.
                            //after that, user enter correct symbol, system will not raise selectedIndex event so application will not work correctly.

                            lastSelectedText = string.Empty;//clear last selcted text if item not found
                        }
                        // The reset goes through the Text setter, which raises ItemNotFoundInList
                        // again if the restored text matches no item.
                        if (_data.ResetValue)
                        {
                            //select last text
                            Text = GetLastSelectedText();
                        }
                    }
                }
                else
                {
                    // An exact match that has changed since the last announcement is reported
                    // here.
                    if (lastSelectedText != Text)
                    {
                        lastSelectedText = Text;
                        if (this.selectionChanged != null)
                        {
                            selectionChanged(this, new EventArgs());
                        }
                    }
                }
            }
        }

        private void OnIntelliComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as FXIComboBox).Text != null)
            {
                string _InputText = (sender as FXIComboBox).Text.ToString();
                TextBox _editableTextBox = this.EditableTextBox;
                int _foundedIndex = FindExactMatchItemIndex(_InputText);
                if (_editableTextBox != null && _foundedIndex > -1)
                {

                    string _selectedText = _editableTextBox.SelectedText;
                    // Reports an exact match only when nothing comes before the selected part of
                    // the text box (all text selected, or the box empty) or when the change came
                    // from the Text setter; while typing leaves an unselected prefix, OnKeyUp
                    // decides instead.
                    string _beforeText = RemoveFromEnd(_editableTextBox.Text, _editableTextBox.SelectedText);

                    //If text is deleted, _beforeText will be empty, this is new clear case
                    if (_beforeText.Length == 0 || isTextUpdated)
                    {
                        lastSelectedText = _InputText;
                        if (this.selectionChanged != null)
                        {
                            selectionChanged(this, new EventArgs());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Occours when the text is changed.
        /// </summary>
        /// <param name="e"></param>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.IsEditable)
            {
                // Forwards only while the combo is editable, passing this control as the sender.
                if (this.textChanged != null)
                {
                    textChanged(this, e);
                }
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// If Mouse Down is on dropdown button, toggle the dropdown state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Template parts are looked up by name; any exception here is logged at DEBUG
                // level and not rethrown.
                RadToggleButton _dropDownButton = (RadToggleButton)this.Template.FindName("PART_DropDownButton", this);
                TextBox _editableTextBox = (TextBox)this.Template.FindName("PART_EditableTextBox", this);

                if (_dropDownButton != null && _dropDownButton.IsMouseOver)
                {
                    // A press on the drop-down button only opens a closed list; marking it handled
                    // stops further routing of the same click.
                    if (!this.IsDropDownOpen)
                    {
                        this.IsDropDownOpen = true;
                        this.Focus();
                        e.Handled = true;
                    }
                }
                else if (_editableTextBox != null && _editableTextBox.IsMouseOver)
                {
                    FXIComboBox _sender = sender as FXIComboBox;
                    // The first click in the text while focus is outside only focuses the control
                    // and is consumed.
                    if (!_sender.IsKeyboardFocusWithin)
                    {
                        this.Focus();
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at FXIComboBox:OnPreviewMouseLeftButtonDown", ex);
            }
        }

        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }

        public string GetLastValidSelectedText()
        {
            // Falls back to the first item when nothing valid has been recorded, storing it and
            // parsing its Amount; with no items it returns the stored value, which may be null or
            // empty.
            if (string.IsNullOrEmpty(previousValidText) && this.Items.Count > 0)
            {
                previousValidText = GetItem(0);
                SetLastValidSelectedAmount();
            }
            return previousValidText;
        }

        /// <summary>
        /// Returns the same text plus the Amount parsed when it was last accepted; the amount keeps
        /// its earlier value if that text did not parse.
        /// </summary>
        public string GetLastValidSelectedText(out Amount LastValidAmount)
        {
            string _value=GetLastValidSelectedText();
            LastValidAmount = previousValidAmount;
            return _value;
        }

        /// <summary>
        /// After clearing, the next GetLastValidSelectedText call falls back to the first item
        /// again.
        /// </summary>
        public void ClearLastValidSelectedText()
        {
            previousValidText = string.Empty;
            previousValidAmount = new Amount();
        }

        /// <summary>
        /// Returns the first item whose display text starts with InputText, ignoring case under the
        /// invariant culture, so "eur/u" matches "EUR/USD"; null or empty input gives -1 instead of
        /// matching every item.
        /// </summary>
        private int FindMatchedItemIndex(string InputText)
        {
            if (string.IsNullOrEmpty(InputText))
            {
                return -1;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                string _itemToCheck = GetItem(i);
                if (_itemToCheck.StartsWith(InputText, StringComparison.InvariantCultureIgnoreCase))
                {   
                    return i;
                    
                }
            }
            return -1;
        }

        /// <summary>
        /// Compares the whole text ignoring case: "eur/usd" matches "EUR/USD" but "EUR/US" does
        /// not. Null or empty input gives -1.
        /// </summary>
        private int FindExactMatchItemIndex(string InputText)
        {
            if (string.IsNullOrEmpty(InputText))
            {
                return -1;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                string _itemToCheck = GetItem(i); 
                if (_itemToCheck.Equals(InputText, StringComparison.InvariantCultureIgnoreCase))
                {
                    return i;

                }
            }
            return -1;
        }

        private string GetLastSelectedText()
        {
            // Falls back to the first item and stores it, so later comparisons treat it as already
            // announced even though no event was raised; with no items it returns the stored
            // value, possibly null or empty.
            if (string.IsNullOrEmpty(lastSelectedText) && this.Items.Count > 0)
            {
                lastSelectedText = GetItem(0);
            }
            return lastSelectedText;
        }

        /// <summary>
        /// Strips SelectedText only when it is the suffix: "EUR/USD" with "SD" gives "EUR/U", an
        /// empty selection returns the string unchanged, and a selection elsewhere leaves it whole.
        /// </summary>
        private string RemoveFromEnd(string ActualString, string SelectedText)
        {
            if (ActualString.EndsWith(SelectedText))
            {
                return ActualString.Substring(0, ActualString.Length - SelectedText.Length);
            }
            return ActualString;
        }

        private void SetLastValidSelectedAmount()
        {
            string _errorMessage = string.Empty;
            string _text = this.previousValidText;
            // IsValid takes the text by ref, so the Amount is built from the text it hands back;
            // invalid text leaves previousValidAmount untouched.
            if (Amount.IsValid(ref _text, false, out _errorMessage))
            {
                previousValidAmount = new Amount(_text);
            }
        }

        private string GetItem(int Index)
        {
            // Display text of an item, or empty when the index lookup fails, when no public
            // instance property is named exactly DisplayMemberPath, or when that property holds
            // null; failures are logged at DEBUG level.
            string _value = string.Empty;
            try
            {
                if (this.Items[Index] is string)
                {
                    _value = this.Items[Index].ToString();
                }
                else // should be INameValueBase
                {
                    object _item = this.Items[Index];
                    PropertyInfo[] _infos = _item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    PropertyInfo _info = _infos.Where(i => i.Name.Equals(this.DisplayMemberPath)).FirstOrDefault();
                    if (_info != null)
                    {
                        object _returnValue = _info.GetValue(_item);
                        if (_returnValue != null)
                        {
                            _value = _returnValue.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FXIComboBox:Failed to get item for given Index", ex);                
            }
            return _value;
        }
    }
}
