/*
 * Edits the user's ordered list of currency pairs and the sort-alphabetically flag.
 * PopulateOptions copies the pairs into one observable collection that feeds both the list box and
 * the auto-complete box, so moves reorder what both show and an auto-complete pick selects the
 * same string in the list. Edits stay in that collection until ApplyChanges writes them to the
 * global options object, while Cancel reloads from that object. PopulateOptions has to run before
 * the move and auto-complete handlers, which read the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Media.Effects;
using Telerik.Windows.Controls;
using BrameVan.Common.RefData;
using BrameVan.Portable;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for CurrencyPairSettingsControl.xaml
    /// </summary>
    public partial class CurrencyPairSettingsControl : UserControl
    {
        /// <summary>
        /// Null until PopulateOptions runs, then replaced by a fresh copy on each call; it is the
        /// items source of both lbCcyPairs and autoCbCcyPair, so Move calls on it reorder the list
        /// box directly.
        /// </summary>
        private ObservableCollection<String> ccyPairsCollection;
        /// <summary>
        /// Last search text typed while the auto-complete box had no selection, kept so
        /// OnSearchTextChanged can put it back.
        /// </summary>
        private string searchText;
        public CurrencyPairSettingsControl()
        {
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            this.lbCcyPairs.GotFocus += new RoutedEventHandler(OnListBoxGotFocus);
            this.lbCcyPairs.LostFocus += new RoutedEventHandler(OnListBoxLostFocus);
            this.lbCcyPairs.SelectionChanged += new SelectionChangedEventHandler(OnCcyPairsSelectionChanged);

            this.btnMoveFirst.Click += new RoutedEventHandler(OnMoveFirstClicked);
            this.btnMoveUp.Click += new RoutedEventHandler(OnMoveUpClicked);
            this.btnMoveDown.Click += new RoutedEventHandler(OnMoveDownClicked);
            this.btnMoveLast.Click += new RoutedEventHandler(OnMoveLastClicked);

            this.autoCbCcyPair.SearchTextChanged += new EventHandler(OnSearchTextChanged);
            this.autoCbCcyPair.SelectionChanged += new SelectionChangedEventHandler(OnSelectionChanged);
            this.autoCbCcyPair.GotFocus += new RoutedEventHandler(OnGotFocus);

            this.btnCancel.Click += new RoutedEventHandler(OnCancelClicked);
        }

        void OnListBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is RadListBox)
            {
                RadListBox listbox = sender as RadListBox;
                listbox.BorderBrush = Application.Current.Resources["FXIListBoxBorderColor"] as SolidColorBrush;
            }
        }

        void OnListBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is RadListBox)
            {
                RadListBox listbox = sender as RadListBox;
                listbox.BorderBrush = Application.Current.Resources["FXIListBoxFocusedBorderBrushColor"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// Several selected items disable all four move buttons, the first item disables first and
        /// up, the last item disables down and last, and anything else, including no selection,
        /// enables all four. With five items and index 4 selected, first and up are on and down and
        /// last are off. A one-item list hits the first-item case, so down and last stay on, but
        /// the handlers' range checks make those clicks do nothing.
        /// </summary>
        private void OnCcyPairsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lbCcyPairs.SelectedItems.Count > 1)
            {
                this.btnMoveFirst.IsEnabled = false;
                this.btnMoveUp.IsEnabled = false;
                this.btnMoveDown.IsEnabled = false;
                this.btnMoveLast.IsEnabled = false;
            }
            else if (this.lbCcyPairs.SelectedItems.Count == 1 && this.lbCcyPairs.SelectedIndex == 0)
            {
                this.btnMoveFirst.IsEnabled = false;
                this.btnMoveUp.IsEnabled = false;
                this.btnMoveDown.IsEnabled = true;
                this.btnMoveLast.IsEnabled = true;
            }
            else if (this.lbCcyPairs.SelectedItems.Count == 1 && this.lbCcyPairs.SelectedIndex == this.lbCcyPairs.Items.Count - 1)
            {
                this.btnMoveFirst.IsEnabled = true;
                this.btnMoveUp.IsEnabled = true;
                this.btnMoveDown.IsEnabled = false;
                this.btnMoveLast.IsEnabled = false;
            }
            else
            {
                this.btnMoveFirst.IsEnabled = true;
                this.btnMoveUp.IsEnabled = true;
                this.btnMoveDown.IsEnabled = true;
                this.btnMoveLast.IsEnabled = true;
            }
        }

        private void OnMoveLastClicked(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 with no selection and the last item cannot move further, so both
            // are excluded; with five items and index 1, Move(1, 4) puts the item at the end.
            if (this.lbCcyPairs.SelectedIndex >= 0 && this.lbCcyPairs.SelectedIndex < this.lbCcyPairs.Items.Count - 1)
            {
                int oldIndex = this.lbCcyPairs.SelectedIndex;
                int newIndex = this.lbCcyPairs.Items.Count - 1;

                ccyPairsCollection.Move(oldIndex, newIndex);
                // Re-selecting at the new index keeps the moved item selected and fires
                // OnCcyPairsSelectionChanged, which updates the buttons for its new place.
                this.lbCcyPairs.SelectedIndex = newIndex;
            }
        }

        private void OnMoveDownClicked(object sender, RoutedEventArgs e)
        {
            if (this.lbCcyPairs.SelectedIndex >= 0 && this.lbCcyPairs.SelectedIndex < this.lbCcyPairs.Items.Count - 1)
            {
                int oldIndex = this.lbCcyPairs.SelectedIndex;
                int newIndex = oldIndex + 1;

                ccyPairsCollection.Move(oldIndex, newIndex);
                this.lbCcyPairs.SelectedIndex = newIndex;
            }
        }

        private void OnMoveUpClicked(object sender, RoutedEventArgs e)
        {
            // Index 0 is excluded because the first item cannot go higher, and -1 because nothing
            // is selected; index 3 moves to 2.
            if (this.lbCcyPairs.SelectedIndex > 0 && this.lbCcyPairs.SelectedIndex < this.lbCcyPairs.Items.Count)
            {
                int oldIndex = this.lbCcyPairs.SelectedIndex;
                int newIndex = oldIndex - 1;

                ccyPairsCollection.Move(oldIndex, newIndex);
                this.lbCcyPairs.SelectedIndex = newIndex;
            }
        }

        private void OnMoveFirstClicked(object sender, RoutedEventArgs e)
        {
            if (this.lbCcyPairs.SelectedIndex > 0 && this.lbCcyPairs.SelectedIndex < this.lbCcyPairs.Items.Count)
            {
                int oldIndex = this.lbCcyPairs.SelectedIndex;
                int newIndex = 0;

                ccyPairsCollection.Move(oldIndex, newIndex);
                this.lbCcyPairs.SelectedIndex = newIndex;
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Reopens the suggestions for text already in the box when it regains focus with the
            // drop-down closed; empty text does not populate.
            if (this.autoCbCcyPair.SearchText.Length > 0 && this.autoCbCcyPair.IsDropDownOpen == false)
                this.autoCbCcyPair.Populate(this.autoCbCcyPair.SearchText);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.autoCbCcyPair.SelectedItem != null)
            {
                String selectedItem = this.autoCbCcyPair.SelectedItem.ToString();
                // Finds the equal string in the shared collection so the list box selects that
                // very entry; if none matches, nothing in the list changes.
                String item = this.ccyPairsCollection.Where(i => i.Equals(selectedItem)).FirstOrDefault();

                if (item != null)
                {
                    this.lbCcyPairs.SelectedItem = item;
                    // Setting SelectedItem also runs OnCcyPairsSelectionChanged, so the move
                    // buttons match the picked pair.
                    this.lbCcyPairs.Focus();
                    this.lbCcyPairs.ScrollIntoView(this.lbCcyPairs.SelectedItem);
                }
            }
        }

        private void OnSearchTextChanged(object sender, EventArgs e)
        {
            if (this.autoCbCcyPair.SelectedItem == null)
            {
                searchText = this.autoCbCcyPair.SearchText;
                return;
            }

            // When the box text turns into the picked item, it is set back to the remembered typed
            // text, so the box keeps the fragment the user typed rather than the full pair.
            if (this.autoCbCcyPair.SearchText.Equals(this.autoCbCcyPair.SelectedItem))
            {
                // Unsubscribing around the assignment stops this handler from running again on its
                // own change.
                this.autoCbCcyPair.SearchTextChanged -= OnSearchTextChanged;
                this.autoCbCcyPair.SearchText = searchText;
                this.autoCbCcyPair.SearchTextChanged += OnSearchTextChanged;
            }
        }

        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            // Cancel discards edits by rebuilding the collection from the global options, which
            // ApplyChanges has not yet changed, and then clears the search text.
            Options currentUserOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

            PopulateOptions(currentUserOptions);
            this.autoCbCcyPair.SearchText = String.Empty;
        }

        public void InitializePostLogin()
        {

        }

        public void PopulateOptions(Options UserOptions)
        {
            this.cbSortAlphabetically.IsChecked = UserOptions.FXIOptionsObj.SortCurrencyPairsAlphabetically;

            // A new collection is bound each time; copying the strings one by one leaves the
            // options list untouched until ApplyChanges.
            ccyPairsCollection = new ObservableCollection<String>();
            List<String> currencyPairList = UserOptions.FXIOptionsObj.CurrencyPairList;

            foreach (String ccyPair in currencyPairList)
            {
                ccyPairsCollection.Add(ccyPair);
            }

            this.lbCcyPairs.ItemsSource = ccyPairsCollection;
            this.autoCbCcyPair.ItemsSource = ccyPairsCollection;
        }

        public Boolean ApplyChanges()
        {
            bool retval = true;

            try
            {
                // Writes the flag and a snapshot list of the current order back to the global
                // options.
                Options currentUserOptions = BrameVan.Portable.GlobalData.AppData.OptionsObj as Options;

                currentUserOptions.FXIOptionsObj.SortCurrencyPairsAlphabetically = this.cbSortAlphabetically.IsChecked.Value;

                currentUserOptions.FXIOptionsObj.CurrencyPairList = ccyPairsCollection.ToList();
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Failed to apply CurrencyPair settings changes", ex);
                retval = false;
            }

            return retval;
        }

        public Boolean ValidateControls()
        {
            return true;
        }

        /// <summary>
        /// Pulls brushes, styles and the font from application resources; a missing key or a value
        /// of another type assigns null through the 'as' cast.
        /// </summary>
        public void ApplyTheme()
        {
            //Themes!
            this.gridCcyPairSettings.Background = Application.Current.Resources["spFormBackground"] as SolidColorBrush;

            this.cbSortAlphabetically.Style = Application.Current.Resources["FXISettingsCheckBoxStyle"] as Style;

            this.tbCcyPairs.Foreground = Application.Current.Resources["spLabelForeground"] as SolidColorBrush;
            this.tbCcyPairs.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;

            this.autoCbCcyPair.Style = Application.Current.Resources["FXIAutoCompleteBoxStyle"] as Style;
            
            this.lbCcyPairs.Style = Application.Current.Resources["FXIRadListBoxStyle"] as Style;
            this.lbCcyPairs.ItemContainerStyle = Application.Current.Resources["FXICcyPairsListBoxItemStyle"] as Style;

            Style style = Application.Current.Resources["FXIButtonStyle"] as Style;
            this.btnMoveFirst.Style = style;
            this.btnMoveUp.Style = style;
            this.btnMoveDown.Style = style;
            this.btnMoveLast.Style = style;
            this.btnCancel.Style = style;
        }
    }
}
