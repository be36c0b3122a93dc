/*
 * Lets the user choose which columns of a Telerik grid are shown, and in what order, through a
 * modal dialog. The window disables trading on the main window's dealing page while it is open and
 * re-enables it on close. The view model splits the grid's reorderable, headed columns into a
 * visible list and a hidden list keyed by header text, and keeps columns named in the filter list
 * aside. Commands move names between the two lists and reorder the visible list. On OK,
 * ApplyChanges writes visibility and DisplayIndex back to the grid. FXIRadListBox exposes the list
 * box's selected items as a bindable property so the view model can track the selection.
 */
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using System.Collections.Generic;


namespace PrineLia.UI
{
    public partial class ConfigureConlumnsWindow : FXIRadWindowBase
    {

        /// <summary>
        /// Dealing page found when the dialog opens; stays null if the main window has none, and
        /// every use checks for that.
        /// </summary>
        private DealingPageControl dealingPage;
        ConfigureColumnsViewModel vm;

        public ConfigureConlumnsWindow(GridViewDataControl GridView, List<string> FilteredColumns)
        {
            this.InitializeComponent();

            this.IsTopmost = true;

            // The style is looked up in application resources; if the key is missing, the cast
            // yields null and the window keeps its default style.
            this.Style = System.Windows.Application.Current.Resources["FXIWindowStyle"] as Style;

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // The view model gets the live grid, so its ApplyChanges changes the grid's columns
            // directly.
            this.vm = new ConfigureColumnsViewModel(GridView, FilteredColumns);
            this.DataContext = vm;

            this.btnOK.Click += OnOKClick;
            this.btnCancel.Click += OnCancelClick;
        }

        #region Events

        /// <summary>
        /// Re-enables trading however the window closes, including closes that bypass the OK and
        /// Cancel buttons.
        /// </summary>
        protected override void OnClosed()
        {
            base.OnClosed();
            if (this.dealingPage != null)
            {
                this.dealingPage.EnableTrading();
            }
        }

        #endregion Events

        /// <summary>
        /// Declared with new rather than override, so trading is only disabled when the call is
        /// made through a ConfigureConlumnsWindow reference; a call through the base type skips the
        /// dealing-page lookup.
        /// </summary>
        public new void ShowDialog()
        {
            // Takes the first DealingPageControl under the main window; any others are not
            // touched.
            this.dealingPage = Application.Current.MainWindow.ChildrenOfType<DealingPageControl>().FirstOrDefault();

            if (this.dealingPage != null)
            {
                this.dealingPage.DisableTrading();
            }

            base.ShowDialog();
        }

        // EVENTS -------------------------------------------------------------------------------------

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            // The dialog closes before the changes are applied, so the grid columns are updated
            // after the window is gone.
            CloseDialog();
            vm.ApplyChanges();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            CloseDialog();
        }

        private void CloseDialog()
        {
            this.Close();
            if (this.dealingPage != null)
            {
                this.dealingPage.EnableTrading();
            }
        }
    }

    #region ConfigureColumnsViewModel

    public class ConfigureColumnsViewModel : ViewModelBase
    {
        #region Private Members

        private GridViewDataControl gridView;

        private DelegateCommand addCommand;
        private DelegateCommand removeCommand;
        private DelegateCommand moveUpCommand;
        private DelegateCommand moveDownCommand;

        /// <summary>
        /// Live selections pushed in by FXIRadListBox bindings; the command CanExecute checks read
        /// these.
        /// </summary>
        private System.Collections.IList selectedColumnsSelectedItems;
        private System.Collections.IList availableColumnsSelectedItems;

        /// <summary>
        /// Single-item selections two-way bound to the lists; the move commands act on the
        /// visible-list value.
        /// </summary>
        private string selectedColumnsSelectedItem;
        private string availableColumnsSelectedItem;

        /// <summary>
        /// Maps header text to its column; if two columns share a header, the later column
        /// overwrites the earlier one.
        /// </summary>
        private Dictionary<string, GridViewColumn> columns;

        // store the filter columns
        private List<GridViewColumn> filteredColumns = new List<GridViewColumn>();

        #endregion Private Members

        #region Public Members

        public ConfigureColumnsViewModel(GridViewDataControl GridView, List<string> FilteredColumns)
        {
            this.gridView = GridView;
            this.columns = new Dictionary<string, GridViewColumn>();

            this.SelectedColumns = new System.Collections.ObjectModel.ObservableCollection<string>();
            this.AvailableColumns = new System.Collections.ObjectModel.ObservableCollection<string>();

            // set the filter columns
            filteredColumns = new List<GridViewColumn>();

            // Only reorderable columns are offered, taken in current on-screen order so each list
            // starts in display order.
            List<GridViewColumn> sortedColumns 
                = gridView.Columns.ToList().Where(i => i.IsReorderable).OrderBy(i => i.DisplayIndex).ToList();

            foreach (GridViewColumn gridCol in sortedColumns)
            {
                // Columns with a null or blank header are skipped entirely, so ApplyChanges never
                // changes their visibility or index.
                if (gridCol.Header != null && !string.IsNullOrWhiteSpace(gridCol.Header.ToString()))
                {
                    // Matching uses UniqueName, while the lists and dictionary use header text.
                    if (FilteredColumns.Contains(gridCol.UniqueName))
                    {
                        filteredColumns.Add(gridCol);
                    }
                    else
                    {
                        string columns = gridCol.Header.ToString();

                        if (gridCol.IsVisible)
                        {
                            this.SelectedColumns.Add(columns);
                        }
                        else
                        {
                            this.AvailableColumns.Add(columns);
                        }

                        this.columns[columns] = gridCol as GridViewColumn;
                    }
                }
            }

            this.addCommand = new DelegateCommand(ExecuteAddCommand, CanExecuteAddCommand);
            this.removeCommand = new DelegateCommand(ExecuteRemoveCommand, CanExecuteRemoveCommand);
            this.moveUpCommand = new DelegateCommand(ExecuteMoveUpCommand, CanExecuteMoveUpCommand);
            this.moveDownCommand = new DelegateCommand(ExecuteMoveDownCommand, CanExecuteMoveDownCommand);

            // Pre-selects the first hidden column if there is one; otherwise it pre-selects the
            // first visible column.
            if (this.AvailableColumns.Count > 0)
            {
                this.AvailableColumnsSelectedItem = this.AvailableColumns.FirstOrDefault();
            }
            else
            {
                this.SelectedColumnsSelectedItem = this.SelectedColumns.FirstOrDefault();
            }
        }

        public void ApplyChanges()
        {

            // Numbering starts after the count of non-reorderable columns. Example: with 2
            // non-reorderable columns, visible [A, B], hidden [C] and filtered [F], A gets 2, B
            // gets 3, C gets 4 and F gets 5.
            int i = gridView.Columns.ToList().Where(k => !k.IsReorderable).Count();

            for (int j = 0; j < this.SelectedColumns.Count; j++)
            {
                string k = this.SelectedColumns[j];
                this.columns[k].IsVisible = true;
                this.columns[k].DisplayIndex = i++;
            }

            foreach (string k in this.AvailableColumns)
            {
                // Hidden columns still get indexes, placed after every visible column in their
                // list order.
                this.columns[k].IsVisible = false;
                this.columns[k].DisplayIndex = i++;
            }

            // apply the new display index for the filter columns
            foreach (GridViewColumn filteredColumn in filteredColumns)
            {
                // Filtered columns keep their visibility and are always moved to the end, in their
                // original display order.
                filteredColumn.DisplayIndex = i++;
            }
        }

        #endregion Public Members

        #region Public Properties

        public System.Collections.IList AvailableColumnsSelectedItems
        {
            get
            {
                return this.availableColumnsSelectedItems;
            }
            set
            {
                // The setter only refreshes the add command's CanExecute and raises no
                // PropertyChanged, because it is fed by the list box rather than read by the view.
                this.availableColumnsSelectedItems = value;
                this.addCommand.InvalidateCanExecute();
            }
        }

        public System.Collections.IList SelectedColumnsSelectedItems
        {
            get
            {
                return this.selectedColumnsSelectedItems;
            }
            set
            {
                // A new selection can change the outcome of remove, move up and move down, so all
                // three are re-evaluated.
                this.selectedColumnsSelectedItems = value;
                this.removeCommand.InvalidateCanExecute();
                this.moveUpCommand.InvalidateCanExecute();
                this.moveDownCommand.InvalidateCanExecute();
            }
        }

        public string AvailableColumnsSelectedItem
        {
            get
            {
                return this.availableColumnsSelectedItem;
            }
            set
            {
                this.availableColumnsSelectedItem = value;
                this.OnPropertyChanged("AvailableColumnsSelectedItem");
            }
        }

        public string SelectedColumnsSelectedItem
        {
            get
            {
                return this.selectedColumnsSelectedItem;
            }
            set
            {
                this.selectedColumnsSelectedItem = value;
                this.OnPropertyChanged("SelectedColumnsSelectedItem");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> AvailableColumns { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<string> SelectedColumns { get; set; }

        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                return this.addCommand;
            }
        }
        public System.Windows.Input.ICommand RemoveCommand
        {
            get
            {
                return this.removeCommand;
            }
        }
        public System.Windows.Input.ICommand MoveUpCommand
        {
            get
            {
                return this.moveUpCommand;
            }
        }
        public System.Windows.Input.ICommand MoveDownCommand
        {
            get
            {
                return this.moveDownCommand;
            }
        }

        #endregion Public Properties

        #region Command Callbacks

        private bool CanExecuteAddCommand(object Parameter)
        {
            // Add is enabled when at least one hidden column is selected.
            return this.availableColumnsSelectedItems != null && this.availableColumnsSelectedItems.Count >= 1;
        }

        private void ExecuteAddCommand(object Parameter)
        {
            if (this.availableColumnsSelectedItems != null)
            {
                // Takes a snapshot, because removing names from AvailableColumns can change the
                // bound list box selection while it is being enumerated.
                foreach (string item in this.availableColumnsSelectedItems.OfType<string>().ToArray())
                {
                    this.AvailableColumns.Remove(item.ToString());
                    this.SelectedColumns.Add(item.ToString());
                }

                this.AvailableColumnsSelectedItem = null;
                // After adding, selection moves to the first visible column rather than to the
                // added ones.
                this.SelectedColumnsSelectedItem = this.SelectedColumns.FirstOrDefault();
            }
        }

        private bool CanExecuteRemoveCommand(object Parameter)
        {
            // Remove requires at least one visible column to stay. Example: with 3 visible columns
            // and all 3 selected, the counts are equal and remove is disabled; with 2 of the 3
            // selected, it is enabled.
            return this.selectedColumnsSelectedItems != null && this.selectedColumnsSelectedItems.Count >= 1 && this.SelectedColumns.Count > 1 && this.SelectedColumns.Count != this.selectedColumnsSelectedItems.Count;
        }

        private void ExecuteRemoveCommand(object Parameter)
        {
            if (this.selectedColumnsSelectedItems != null)
            {
                foreach (string item in this.selectedColumnsSelectedItems.OfType<string>().ToArray())
                {
                    this.SelectedColumns.Remove(item.ToString());
                    this.AvailableColumns.Add(item.ToString());
                }

                this.SelectedColumnsSelectedItem = null;
                this.AvailableColumnsSelectedItem = this.AvailableColumns.FirstOrDefault();
            }
        }

        private bool CanExecuteMoveUpCommand(object Parameter)
        {
            // Move up needs exactly one selected column that is not already first.
            return this.selectedColumnsSelectedItems != null && this.selectedColumnsSelectedItems.Count == 1 && 0 != this.SelectedColumns.IndexOf(this.selectedColumnsSelectedItems[0].ToString());
        }

        private void ExecuteMoveUpCommand(object Parameter)
        {
            // Acts on the single bound selection rather than on the selected-items list checked by
            // CanExecute.
            if (this.SelectedColumnsSelectedItem != null)
            {
                int sourceIndex = this.SelectedColumns.IndexOf(this.SelectedColumnsSelectedItem);
                int destIndex = sourceIndex - 1;
                if (destIndex >= 0)
                {
                    this.SelectedColumns.Move(sourceIndex, destIndex);
                    // Re-selects the moved name at its new index so repeated clicks keep moving
                    // the same column.
                    this.SelectedColumnsSelectedItem = this.SelectedColumns[destIndex];
                }
            }
        }

        private bool CanExecuteMoveDownCommand(object Parameter)
        {
            // Move down needs exactly one selected column that is not already last, at index Count
            // - 1.
            return this.selectedColumnsSelectedItems != null && this.selectedColumnsSelectedItems.Count == 1 && this.SelectedColumns.Count - 1 != this.SelectedColumns.IndexOf(this.selectedColumnsSelectedItems[0].ToString());
        }

        private void ExecuteMoveDownCommand(object Parameter)
        {
            if (this.SelectedColumnsSelectedItem != null)
            {
                int sourceIndex = this.SelectedColumns.IndexOf(this.SelectedColumnsSelectedItem);
                int destIndex = sourceIndex + 1;
                // The bound check stops a move past the end if the command is invoked without
                // CanExecute.
                if (destIndex < this.SelectedColumns.Count)
                {
                    this.SelectedColumns.Move(sourceIndex, destIndex);
                    this.SelectedColumnsSelectedItem = this.SelectedColumns[destIndex];
                }
            }
        }

        #endregion Command Callbacks
    }

    #endregion ConfigureColumnsViewModel

    #region FXIRadListBox

    public class FXIRadListBox : RadListBox
    {
        /// <summary>
        /// Bindable copy of the list box's SelectedItems, which the view model binds to its
        /// selection lists.
        /// </summary>
        public static readonly DependencyProperty SelectedItemListProperty =
        DependencyProperty.Register("SelectedItemList", typeof(System.Collections.IList), typeof(FXIRadListBox), new PropertyMetadata(null));

        public FXIRadListBox() : base() { }

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedItems returns the same collection each time, so setting it alone would leave
            // the value unchanged and raise no change. Clearing it first forces bindings to push
            // the collection again, which re-runs the view model setters and their CanExecute
            // checks.
            this.SelectedItemList = null;
            this.SelectedItemList = this.SelectedItems;
            base.OnSelectionChanged(e);
        }

        public System.Collections.IList SelectedItemList
        {
            get { return (System.Collections.IList)GetValue(SelectedItemListProperty); }
            set { SetValue(SelectedItemListProperty, value); }
        }
    }

    #endregion FXIRadListBox
}
