// Stand-in for the outside UI control library: the data grid and tree list, built on WPF's
// DataGrid. Columns, items, selection, filters, sorting, validation and CSV export are mapped onto
// the DataGrid's own columns, item collection view and editing events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public enum SortingState
    {
        None,
        Ascending,
        Descending
    }

    public enum ExportFormat
    {
        Csv,
        Text
    }

    /// <summary>Column width in pixels; converts to the DataGrid's length.</summary>
    public struct GridViewLength
    {
        /// <summary>
        /// Only fixed pixel widths exist in this stub. The library's GridViewLength also has Auto,
        /// star, size-to-cells and size-to-header units.
        /// </summary>
        public GridViewLength(double value) { Value = value; }

        public double Value { get; private set; }

        public static implicit operator DataGridLength(GridViewLength length) { return new DataGridLength(length.Value); }
    }

    /// <summary>A grid column: header, visibility, unique name, filter and sort state over a DataGrid template column.</summary>
    [System.Windows.Markup.RuntimeNameProperty("Name")]
    public class GridViewColumn : DataGridTemplateColumn
    {
        /// <summary>The column's x:Name.</summary>
        public string Name { get; set; }

        private string uniqueName;
        private ColumnFilterDescriptor columnFilterDescriptor;
        private TextAlignment headerTextAlignment;

        public GridViewColumn()
        {
            IsFilterable = true;
        }

        /// <summary>Name the code finds the column by; defaults to the bound property path, then to the x:Name.</summary>
        public virtual string UniqueName
        {
            get { return uniqueName ?? Name; }
            set { uniqueName = value; }
        }

        internal string ExplicitUniqueName { get { return uniqueName; } }

        public bool IsVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsFilterable { get; set; }

        public bool IsReorderable
        {
            get { return CanUserReorder; }
            set { CanUserReorder = value; }
        }

        /// <summary>Alignment of the cell text.</summary>
        public TextAlignment TextAlignment { get; set; }

        /// <summary>Alignment of the header text (put into the header style).</summary>
        public TextAlignment HeaderTextAlignment
        {
            get { return headerTextAlignment; }
            set
            {
                headerTextAlignment = value;
                var style = new Style(typeof(DataGridColumnHeader), HeaderStyle);
                style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, value == TextAlignment.Center ? HorizontalAlignment.Center : value == TextAlignment.Right ? HorizontalAlignment.Right : value == TextAlignment.Justify ? HorizontalAlignment.Stretch : HorizontalAlignment.Left));
                HeaderStyle = style;
            }
        }

        /// <summary>The filter the user (or code) sets on this column's values.</summary>
        public IColumnFilterDescriptor ColumnFilterDescriptor
        {
            get { return columnFilterDescriptor ?? (columnFilterDescriptor = new ColumnFilterDescriptor(this)); }
        }

        internal ColumnFilterDescriptor ColumnFilterIfAny { get { return columnFilterDescriptor; } }

        public SortingState SortingState
        {
            get { return SortDirection == null ? SortingState.None : SortDirection == ListSortDirection.Ascending ? SortingState.Ascending : SortingState.Descending; }
            set { SortDirection = value == SortingState.None ? (ListSortDirection?)null : value == SortingState.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending; }
        }

        /// <summary>The column's value for a row item (null when the column is not bound).</summary>
        internal virtual object GetValue(object item) { return null; }
    }

    /// <summary>Column bound to a property of the row item through DataMemberBinding.</summary>
    public class GridViewBoundColumnBase : GridViewColumn
    {
        private Binding dataMemberBinding;

        public Binding DataMemberBinding
        {
            get { return dataMemberBinding; }
            set
            {
                dataMemberBinding = value;
                if (value != null && value.Path != null && string.IsNullOrEmpty(SortMemberPath)) SortMemberPath = value.Path.Path;
            }
        }

        public Style EditorStyle { get; set; }

        public DataTemplate CellEditTemplate
        {
            get { return CellEditingTemplate; }
            set { CellEditingTemplate = value; }
        }

        public override string UniqueName
        {
            get { return ExplicitUniqueName ?? (dataMemberBinding != null && dataMemberBinding.Path != null ? dataMemberBinding.Path.Path : Name); }
            set { base.UniqueName = value; }
        }

        internal override object GetValue(object item)
        {
            return dataMemberBinding != null && dataMemberBinding.Path != null ? FilterDescriptor.ReadMember(item, dataMemberBinding.Path.Path) : null;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null || CellTemplateSelector != null || dataMemberBinding == null) return base.GenerateElement(cell, dataItem);
            return CreateDisplayElement();
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (CellEditingTemplate != null || CellEditingTemplateSelector != null) return base.GenerateEditingElement(cell, dataItem);
            if (dataMemberBinding == null || IsReadOnly) return GenerateElement(cell, dataItem);
            return CreateEditingElement();
        }

        protected virtual FrameworkElement CreateDisplayElement()
        {
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment };
            text.SetBinding(TextBlock.TextProperty, dataMemberBinding);
            return text;
        }

        protected virtual FrameworkElement CreateEditingElement()
        {
            var box = new TextBox();
            if (EditorStyle != null) box.Style = EditorStyle;
            box.SetBinding(TextBox.TextProperty, dataMemberBinding);
            return box;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            var box = editingElement as TextBox;
            if (box != null)
            {
                box.Focus();
                box.SelectAll();
            }
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }
    }

    public class GridViewDataColumn : GridViewBoundColumnBase { }

    /// <summary>Bound column shown as a check box.</summary>
    public class GridViewCheckBoxColumn : GridViewBoundColumnBase
    {
        protected override FrameworkElement CreateDisplayElement()
        {
            var box = new CheckBox { IsEnabled = false, HorizontalAlignment = HorizontalAlignment.Center };
            box.SetBinding(ToggleButton.IsCheckedProperty, DataMemberBinding);
            return box;
        }

        protected override FrameworkElement CreateEditingElement()
        {
            var box = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center };
            if (EditorStyle != null) box.Style = EditorStyle;
            box.SetBinding(ToggleButton.IsCheckedProperty, DataMemberBinding);
            return box;
        }
    }

    /// <summary>The grid's columns, found by position or by UniqueName.</summary>
    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        public GridViewColumn this[string uniqueName]
        {
            get { return this.FirstOrDefault(c => c.UniqueName == uniqueName) ?? this.FirstOrDefault(c => c.Name == uniqueName); }
        }
    }

    public class GridViewCellInfo
    {
        public GridViewCellInfo(object item, GridViewColumn column, GridViewDataControl dataControl)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; private set; }
        public GridViewColumn Column { get; private set; }
    }

    public class GridViewCellValidationResult
    {
        public string PropertyName { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class GridViewExportOptions
    {
        public GridViewExportOptions()
        {
            ShowColumnHeaders = true;
            Encoding = Encoding.UTF8;
        }

        public ExportFormat Format { get; set; }
        public IEnumerable Items { get; set; }
        public bool ShowColumnHeaders { get; set; }
        public bool ShowColumnFooters { get; set; }
        public bool ShowGroupFooters { get; set; }
        public Encoding Encoding { get; set; }
    }

    public class SelectionChangeEventArgs : EventArgs
    {
        public SelectionChangeEventArgs(IList<object> addedItems, IList<object> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList<object> AddedItems { get; private set; }
        public IList<object> RemovedItems { get; private set; }
    }

    public class GridViewCellValidatingEventArgs : RoutedEventArgs
    {
        public GridViewCellValidatingEventArgs(GridViewCell cell, GridViewRow row, FrameworkElement editingElement, object newValue)
        {
            Cell = cell;
            Row = row;
            EditingElement = editingElement;
            NewValue = newValue;
            IsValid = true;
        }

        public GridViewCell Cell { get; private set; }
        public GridViewRow Row { get; private set; }
        public FrameworkElement EditingElement { get; private set; }
        public object NewValue { get; private set; }
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class GridViewCellEditEndedEventArgs : RoutedEventArgs
    {
        public GridViewCellEditEndedEventArgs(GridViewCell cell, GridViewEditAction editAction, FrameworkElement editingElement, object newData)
        {
            Cell = cell;
            EditAction = editAction;
            EditingElement = editingElement;
            NewData = newData;
        }

        public GridViewCell Cell { get; private set; }
        public GridViewEditAction EditAction { get; private set; }
        public FrameworkElement EditingElement { get; private set; }
        public object NewData { get; private set; }
    }

    public class GridViewRowValidatingEventArgs : EventArgs
    {
        public GridViewRowValidatingEventArgs(GridViewRow row)
        {
            Row = row;
            IsValid = true;
            ValidationResults = new List<GridViewCellValidationResult>();
        }

        public GridViewRow Row { get; private set; }
        public bool IsValid { get; set; }
        public IList<GridViewCellValidationResult> ValidationResults { get; private set; }
    }

    public class GridViewRowEditEndedEventArgs : EventArgs
    {
        public GridViewRowEditEndedEventArgs(GridViewRow row, GridViewEditAction editAction, IList<GridViewCellValidationResult> errors)
        {
            Row = row;
            EditAction = editAction;
            UserDefinedErrors = errors;
        }

        public GridViewRow Row { get; private set; }
        public GridViewEditAction EditAction { get; private set; }
        public IList<GridViewCellValidationResult> UserDefinedErrors { get; private set; }
    }

    public class GridViewAddingNewEventArgs : CancelEventArgs
    {
        public GridViewAddingNewEventArgs(GridViewDataControl owner) { OwnerGridViewItemsControl = owner; }

        public object NewObject { get; set; }
        public GridViewDataControl OwnerGridViewItemsControl { get; private set; }
    }

    public class GridViewDeletedEventArgs : EventArgs { }

    public class GridViewPreparingCellForEditEventArgs : EventArgs
    {
        public GridViewPreparingCellForEditEventArgs(GridViewRow row, GridViewColumn column)
        {
            Row = row;
            Column = column;
        }

        public GridViewRow Row { get; private set; }
        public GridViewColumn Column { get; private set; }
    }

    /// <summary>Level of a tree list: where the children of each row come from.</summary>
    public class TreeListViewTableDefinition : FrameworkContentElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(object), typeof(TreeListViewTableDefinition));

        /// <summary>Set with a binding evaluated against each row item, giving that row's children.</summary>
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
    }

    /// <summary>
    /// Grid whose rows have child rows (read through the ChildTableDefinitions' ItemsSource
    /// binding): each row is followed by its children, all levels expanded, and the list follows
    /// changes of the source and of every child collection.
    /// </summary>
    public class RadTreeListView : GridViewDataControl
    {
        private readonly ObservableCollection<TreeListViewTableDefinition> childTableDefinitions = new ObservableCollection<TreeListViewTableDefinition>();
        private readonly ObservableCollection<object> rows = new ObservableCollection<object>();
        private readonly List<INotifyCollectionChanged> watched = new List<INotifyCollectionChanged>();
        private IEnumerable hierarchy;

        public Collection<TreeListViewTableDefinition> ChildTableDefinitions { get { return childTableDefinitions; } }

        /// <summary>
        /// Nothing in this stub raises this event. The library raises it when a column's filtering
        /// control loads its operators.
        /// </summary>
        public event EventHandler<FilterOperatorsLoadingEventArgs> FilterOperatorsLoading;

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (newValue != null && newValue != rows && childTableDefinitions.Count > 0)
            {
                hierarchy = newValue;
                UpdateRows();
                ItemsSource = rows;
                return;
            }
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        /// <summary>The children of a row item, read through the first table definition's ItemsSource binding.</summary>
        private IEnumerable GetChildren(object item)
        {
            var definition = childTableDefinitions.FirstOrDefault();
            var binding = definition != null ? BindingOperations.GetBinding(definition, TreeListViewTableDefinition.ItemsSourceProperty) : null;
            if (binding == null || binding.Path == null || item == null) return null;
            return FilterDescriptor.ReadMember(item, binding.Path.Path) as IEnumerable;
        }

        private void UpdateRows()
        {
            foreach (var source in watched) source.CollectionChanged -= OnSourceChanged;
            watched.Clear();
            var wanted = new List<object>();
            Flatten(hierarchy, wanted);
            for (int i = rows.Count - 1; i >= 0; i--) if (!wanted.Contains(rows[i])) rows.RemoveAt(i);
            for (int i = 0; i < wanted.Count; i++)
            {
                int at = rows.IndexOf(wanted[i]);
                if (at < 0) rows.Insert(i, wanted[i]);
                else if (at != i) rows.Move(at, i);
            }
        }

        /// <summary>
        /// Every level is listed expanded, with no expander and no indentation. The library's tree
        /// list lets each row with children be expanded and collapsed.
        /// </summary>
        private void Flatten(IEnumerable items, List<object> into)
        {
            if (items == null) return;
            var changing = items as INotifyCollectionChanged;
            if (changing != null)
            {
                changing.CollectionChanged += OnSourceChanged;
                watched.Add(changing);
            }
            foreach (object item in items)
            {
                if (into.Contains(item)) continue;
                into.Add(item);
                Flatten(GetChildren(item), into);
            }
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Dispatcher.CheckAccess()) UpdateRows(); else Dispatcher.BeginInvoke(new Action(UpdateRows));
        }
    }

    /// <summary>The data grid: GridViewDataControl plus the grid-only options and editing events.</summary>
    public class RadGridView : GridViewDataControl
    {
        public RadGridView()
        {
            HeadersVisibility = DataGridHeadersVisibility.All;
        }

        /// <summary>The grid has no grouping area; false (the only state) is kept for the markup that sets it.</summary>
        public bool ShowGroupPanel { get; set; }

        /// <summary>
        /// Only stored: no column is frozen and no freeze handle is shown. The library lets the
        /// user freeze columns when this is true.
        /// </summary>
        public bool CanUserFreezeColumns { get; set; }

        public Visibility RowIndicatorVisibility
        {
            get { return (HeadersVisibility & DataGridHeadersVisibility.Row) != 0 ? Visibility.Visible : Visibility.Collapsed; }
            set { HeadersVisibility = value == Visibility.Visible ? HeadersVisibility | DataGridHeadersVisibility.Row : HeadersVisibility & ~DataGridHeadersVisibility.Row; }
        }

        /// <summary>
        /// This and CanUserInsertRows both set the DataGrid's CanUserAddRows, so setting one
        /// changes the other. In the library they are separate: the first shows an insert row and
        /// the second lets the user insert rows.
        /// </summary>
        public bool ShowInsertRow
        {
            get { return CanUserAddRows; }
            set { CanUserAddRows = value; }
        }

        public bool CanUserInsertRows
        {
            get { return CanUserAddRows; }
            set { CanUserAddRows = value; }
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public enum ExportElement
    {
        HeaderRow,
        HeaderCell,
        Row,
        Cell
    }

    public enum GridViewEditAction
    {
        Commit,
        Cancel
    }

    public class GridViewElementExportingEventArgs : EventArgs
    {
        public GridViewElementExportingEventArgs(ExportElement element, object context, object value)
        {
            Element = element;
            Context = context;
            Value = value;
        }

        public ExportElement Element { get; private set; }
        /// <summary>The column for header cells and cells.</summary>
        public object Context { get; private set; }
        public object Value { get; set; }
        public bool Cancel { get; set; }
    }

    public class GridViewDistinctValuesLoadingEventArgs : EventArgs
    {
        public GridViewDistinctValuesLoadingEventArgs(GridViewColumn column, IEnumerable itemsSource)
        {
            Column = column;
            ItemsSource = itemsSource;
        }

        public GridViewColumn Column { get; private set; }
        public IEnumerable ItemsSource { get; set; }
    }

    public class FilterOperatorsLoadingEventArgs : EventArgs
    {
        public FilterOperatorsLoadingEventArgs(GridViewColumn column, ICollection<FilterOperator> availableOperators)
        {
            Column = column;
            AvailableOperators = availableOperators;
        }

        public GridViewColumn Column { get; private set; }
        public ICollection<FilterOperator> AvailableOperators { get; private set; }
    }

    public class GridViewRowDetailsEventArgs : EventArgs
    {
        public GridViewRowDetailsEventArgs(GridViewRow row, FrameworkElement detailsElement)
        {
            Row = row;
            DetailsElement = detailsElement;
            Visibility = row != null ? row.DetailsVisibility : (Visibility?)null;
        }

        public GridViewRow Row { get; private set; }
        public FrameworkElement DetailsElement { get; private set; }
        public Visibility? Visibility { get; private set; }
    }

    /// <summary>Export options of a cell range (used by the print helpers).</summary>
    public class CellSelectionStyle
    {
        public Telerik.Windows.Documents.Spreadsheet.Model.CellBorders CellBorders { get; set; }
        public double? FontSize { get; set; }
        public bool? IsBold { get; set; }
        public bool? IsWrapped { get; set; }
        public Telerik.Windows.Documents.Spreadsheet.Model.RadVerticalAlignment VerticalAlignment { get; set; }
    }

    public class ColumnSortDescriptor
    {
        public GridViewColumn Column { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    /// <summary>Sort order of the grid; applied to its item view in order.</summary>
    public class SortDescriptorCollection : ObservableCollection<ColumnSortDescriptor> { }

    public interface IDistinctValuesFilterDescriptor
    {
        void AddDistinctValue(object value);
        void Clear();
    }

    /// <summary>
    /// Only the distinct-values part of a column filter is here. The library's column filter also
    /// has a field filter with operator conditions, which this stub lacks.
    /// </summary>
    public interface IColumnFilterDescriptor : IFilterDescriptor, ISuspendNotifications
    {
        GridViewColumn Column { get; }
        IDistinctValuesFilterDescriptor DistinctFilter { get; }
        void Clear();
    }

    /// <summary>A column's filter: the row passes when the column's value is one of the distinct values chosen (or none is chosen).</summary>
    internal class ColumnFilterDescriptor : FilterDescriptorBase, IColumnFilterDescriptor, IDistinctValuesFilterDescriptor, ISuspendNotifications
    {
        private readonly List<object> values = new List<object>();
        private int suspendCount;
        private bool changed;

        public ColumnFilterDescriptor(GridViewColumn column) { Column = column; }

        public GridViewColumn Column { get; private set; }
        public IDistinctValuesFilterDescriptor DistinctFilter { get { return this; } }
        public bool IsActive { get { return values.Count > 0; } }
        public bool NotificationsSuspended { get { return suspendCount > 0; } }

        public void AddDistinctValue(object value) { if (!values.Contains(value)) { values.Add(value); Changed(); } }
        public void Clear() { if (values.Count > 0) { values.Clear(); Changed(); } }

        public void SuspendNotifications() { suspendCount++; }

        public void ResumeNotifications()
        {
            if (suspendCount > 0 && --suspendCount == 0 && changed)
            {
                changed = false;
                OnPropertyChanged("DistinctFilter");
            }
        }

        private void Changed()
        {
            if (NotificationsSuspended) changed = true; else OnPropertyChanged("DistinctFilter");
        }

        protected override System.Linq.Expressions.Expression CreateFilterExpression(System.Linq.Expressions.ParameterExpression parameterExpression)
        {
            var test = (Func<object, bool>)(item => values.Count == 0 || values.Any(v => Equals(v, Column.GetValue(item)) || (v != null && Equals(v.ToString(), Convert.ToString(Column.GetValue(item), CultureInfo.CurrentCulture)))));
            return System.Linq.Expressions.Expression.Invoke(System.Linq.Expressions.Expression.Constant(test), System.Linq.Expressions.Expression.Convert(parameterExpression, typeof(object)));
        }
    }

    /// <summary>Row container of the grids; base of GridViewRow.</summary>
    public class RadRowItem : DataGridRow { }

    public class GridViewRow : RadRowItem
    {
        /// <summary>True on every second row (the grid alternates rows in twos).</summary>
        public bool IsAlternating { get { return ItemsControl.GetAlternationIndex(this) % 2 == 1; } }

        public bool IsInEditMode { get { return IsEditing; } }

        /// <summary>The row's cells now shown.</summary>
        public IList<GridViewCellBase> Cells
        {
            get { return this.ChildrenOfType<DataGridCell>().Select(c => c as GridViewCellBase).Where(c => c != null).ToList(); }
        }
    }

    public class GridViewCellBase : DataGridCell { }

    public class GridViewCell : GridViewCellBase
    {
        public new GridViewColumn Column { get { return base.Column as GridViewColumn; } }

        public GridViewRow ParentRow { get { return this.ParentOfType<GridViewRow>(); } }
    }

    public class GridViewHeaderCell : DataGridColumnHeader
    {
        public new GridViewColumn Column { get { return base.Column as GridViewColumn; } }
    }

    /// <summary>Makes the cells of a row GridViewCells.</summary>
    public class GridViewCellsPresenter : DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride() { return new GridViewCell(); }
    }

    /// <summary>Makes the column headers GridViewHeaderCells.</summary>
    public class GridViewHeaderCellsPresenter : DataGridColumnHeadersPresenter
    {
        protected override DependencyObject GetContainerForItemOverride() { return new GridViewHeaderCell(); }
    }

    /// <summary>
    /// Base of RadGridView and RadTreeListView: a DataGrid whose Columns, Items and SelectedItems are
    /// the library's collections (kept in step with the DataGrid's own), with filter and sort
    /// descriptors, distinct values, CSV export and editing events carrying the library's types.
    /// </summary>
    public class GridViewDataControl : DataGrid
    {
        private readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        private readonly ObservableCollection<object> selectedItems = new ObservableCollection<object>();
        private readonly CompositeFilterDescriptorCollection filterDescriptors = new CompositeFilterDescriptorCollection();
        private readonly SortDescriptorCollection sortDescriptors = new SortDescriptorCollection();
        private readonly Dictionary<Type, Func<object, bool>> compiledFilters = new Dictionary<Type, Func<object, bool>>();
        private readonly DataItemCollection items;
        private bool syncing;
        private List<GridViewCellValidationResult> rowErrors = new List<GridViewCellValidationResult>();

        static GridViewDataControl()
        {
            RowStyleProperty.OverrideMetadata(typeof(GridViewDataControl), new FrameworkPropertyMetadata(Templates.RowStyle));
        }

        public GridViewDataControl()
        {
            items = new DataItemCollection(base.Items);
            AlternationCount = 2;
            columns.CollectionChanged += OnColumnsChanged;
            base.Columns.CollectionChanged += OnBaseColumnsChanged;
            selectedItems.CollectionChanged += OnSelectedItemsChanged;
            filterDescriptors.FiltersChanged += (s, e) => RefreshFilter();
            sortDescriptors.CollectionChanged += (s, e) => ApplySort();
        }

        /// <summary>Puts in the grid template with the library's header cells unless a style gave the grid its own template.</summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var source = DependencyPropertyHelper.GetValueSource(this, TemplateProperty).BaseValueSource;
            if (source == BaseValueSource.Default || source == BaseValueSource.DefaultStyle) SetCurrentValue(TemplateProperty, Templates.Grid);
        }

        public new GridViewColumnCollection Columns { get { return columns; } }

        public new DataItemCollection Items { get { return items; } }

        public new ObservableCollection<object> SelectedItems { get { return selectedItems; } }

        public CompositeFilterDescriptorCollection FilterDescriptors { get { return filterDescriptors; } }

        public SortDescriptorCollection SortDescriptors { get { return sortDescriptors; } }

        public GridViewCellInfo CurrentCellInfo
        {
            get { return CurrentItem != null ? new GridViewCellInfo(CurrentItem, base.CurrentColumn as GridViewColumn, this) : null; }
            set
            {
                if (value == null) return;
                CurrentCell = new DataGridCellInfo(value.Item, value.Column);
                ScrollIntoView(value.Item, value.Column);
            }
        }

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;
        /// <summary>Raised by a column filter list as it loads its values (this grid has no filter list of its own, so nothing raises it).</summary>
        public event EventHandler<GridViewDistinctValuesLoadingEventArgs> DistinctValuesLoading;
        public event EventHandler<GridViewElementExportingEventArgs> ElementExporting;
        public event EventHandler<GridViewCellValidatingEventArgs> CellValidating;
        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;
        public event EventHandler<GridViewRowValidatingEventArgs> RowValidating;
        public event EventHandler<GridViewRowEditEndedEventArgs> RowEditEnded;
        public event EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem;
        public new event EventHandler<GridViewPreparingCellForEditEventArgs> PreparingCellForEdit;
        public new event EventHandler<GridViewRowDetailsEventArgs> LoadingRowDetails;
        public new event EventHandler<GridViewRowDetailsEventArgs> RowDetailsVisibilityChanged;

        /// <summary>Re-reads the items and applies the filters again.</summary>
        public void Rebind()
        {
            compiledFilters.Clear();
            RefreshFilter();
        }

        /// <summary>Adds the given items to the selection.</summary>
        public void Select(IEnumerable itemsToSelect)
        {
            foreach (object item in itemsToSelect) if (!selectedItems.Contains(item)) selectedItems.Add(item);
        }

        /// <summary>The different values of the column, over the items that pass the other filters when filter is true, else over all items.</summary>
        public IEnumerable GetDistinctValues(GridViewColumn column, bool filter)
        {
            IEnumerable source = filter ? (IEnumerable)base.Items : (ItemsSource ?? base.Items);
            var values = new List<object>();
            foreach (object item in source)
            {
                if (item == CollectionView.NewItemPlaceholder) continue;
                object value = column.GetValue(item);
                if (value != null && !values.Contains(value)) values.Add(value);
            }
            return values;
        }

        /// <summary>Writes the visible columns of the items (options.Items, or all shown) as CSV (or tab-separated text).</summary>
        public void Export(Stream stream, GridViewExportOptions options)
        {
            char separator = options.Format == ExportFormat.Csv ? ',' : '\t';
            // Only header cells and cells raise ElementExporting here, never the HeaderRow or Row
            // elements. ShowColumnFooters and ShowGroupFooters are not read. The library also
            // raises the event for rows and exports footers when asked.
            var shown = columns.Where(c => c.IsVisible).OrderBy(c => c.DisplayIndex).ToList();
            var writer = new StreamWriter(stream, options.Encoding ?? Encoding.UTF8, 1024, true);
            if (options.ShowColumnHeaders) WriteLine(writer, separator, shown.Select(c => Exporting(ExportElement.HeaderCell, c, c.Header)));
            foreach (object item in options.Items ?? base.Items)
            {
                if (item == CollectionView.NewItemPlaceholder) continue;
                WriteLine(writer, separator, shown.Select(c => Exporting(ExportElement.Cell, c, Convert.ToString(c.GetValue(item), CultureInfo.CurrentCulture))));
            }
            writer.Flush();
        }

        private object Exporting(ExportElement element, GridViewColumn column, object value)
        {
            var args = new GridViewElementExportingEventArgs(element, column, value);
            ElementExporting?.Invoke(this, args);
            // A cancelled element still becomes an empty field between separators, so the later
            // columns keep their positions. The library leaves a cancelled element out of the
            // export.
            return args.Cancel ? null : args.Value;
        }

        private static void WriteLine(TextWriter writer, char separator, IEnumerable<object> values)
        {
            writer.WriteLine(string.Join(separator.ToString(), values.Select(v =>
            {
                string text = Convert.ToString(v, CultureInfo.CurrentCulture) ?? string.Empty;
                return text.IndexOfAny(new[] { separator, '"', '\n', '\r' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
            })));
        }

        /// <summary>Sets the view filter: an item shows when every descriptor and every active column filter passes it.</summary>
        private void RefreshFilter()
        {
            compiledFilters.Clear();
            var active = filterDescriptors.Cast<FilterDescriptorBase>().Concat(columns.Select(c => c.ColumnFilterIfAny).Where(f => f != null && f.IsActive)).ToList();
            Predicate<object> predicate = null;
            if (active.Count > 0)
            {
                predicate = item =>
                {
                    if (item == null || item == CollectionView.NewItemPlaceholder) return true;
                    Func<object, bool> test;
                    if (!compiledFilters.TryGetValue(item.GetType(), out test))
                    {
                        var tests = active.Select(d => d.Compile(item.GetType())).ToList();
                        test = o => tests.All(t => t(o));
                        compiledFilters[item.GetType()] = test;
                    }
                    return test(item);
                };
            }
            try
            {
                base.Items.Filter = predicate;
            }
            catch (InvalidOperationException)
            {
                // The view refuses a new filter while a row is being edited or added: set it once the edit is over.
                Dispatcher.BeginInvoke(new Action(RefreshFilter), DispatcherPriority.Background);
            }
        }

        private void ApplySort()
        {
            base.Items.SortDescriptions.Clear();
            foreach (var column in columns) column.SortDirection = null;
            foreach (var descriptor in sortDescriptors)
            {
                if (descriptor.Column == null || string.IsNullOrEmpty(descriptor.Column.SortMemberPath)) continue;
                base.Items.SortDescriptions.Add(new SortDescription(descriptor.Column.SortMemberPath, descriptor.SortDirection));
                descriptor.Column.SortDirection = descriptor.SortDirection;
            }
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (syncing) return;
            syncing = true;
            try
            {
                base.Columns.Clear();
                foreach (var column in columns)
                {
                    base.Columns.Add(column);
                    var filter = column.ColumnFilterDescriptor;
                    filter.PropertyChanged -= OnColumnFilterChanged;
                    filter.PropertyChanged += OnColumnFilterChanged;
                }
            }
            finally { syncing = false; }
        }

        private void OnColumnFilterChanged(object sender, PropertyChangedEventArgs e) { RefreshFilter(); }

        private void OnBaseColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (syncing) return;
            syncing = true;
            try
            {
                columns.Clear();
                foreach (var column in base.Columns.OfType<GridViewColumn>()) columns.Add(column);
            }
            finally { syncing = false; }
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);
            if (!e.Cancel && !(e.Column is GridViewColumn))
            {
                e.Column = new GridViewDataColumn { Header = e.Column.Header, DataMemberBinding = new Binding(e.PropertyName), IsReadOnly = e.Column.IsReadOnly };
            }
        }

        protected override DependencyObject GetContainerForItemOverride() { return new GridViewRow(); }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!syncing)
            {
                syncing = true;
                try
                {
                    foreach (object item in e.RemovedItems) selectedItems.Remove(item);
                    foreach (object item in e.AddedItems) if (!selectedItems.Contains(item)) selectedItems.Add(item);
                }
                finally { syncing = false; }
            }
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(e.AddedItems.Cast<object>().ToList(), e.RemovedItems.Cast<object>().ToList()));
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (syncing) return;
            syncing = true;
            try
            {
                if (SelectionUnit == DataGridSelectionUnit.Cell) return;
                if (e.Action == NotifyCollectionChangedAction.Reset) base.SelectedItems.Clear();
                if (e.OldItems != null) foreach (object item in e.OldItems) base.SelectedItems.Remove(item);
                if (e.NewItems != null)
                {
                    foreach (object item in e.NewItems)
                    {
                        if (!base.Items.Contains(item)) continue;
                        if (SelectionMode == DataGridSelectionMode.Single) SelectedItem = item;
                        else if (!base.SelectedItems.Contains(item)) base.SelectedItems.Add(item);
                    }
                }
            }
            finally { syncing = false; }
        }

        protected override void OnAddingNewItem(AddingNewItemEventArgs e)
        {
            var args = new GridViewAddingNewEventArgs(this);
            AddingNewDataItem?.Invoke(this, args);
            if (args.NewObject != null) e.NewItem = args.NewObject;
            base.OnAddingNewItem(e);
        }

        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            base.OnPreparingCellForEdit(e);
            PreparingCellForEdit?.Invoke(this, new GridViewPreparingCellForEditEventArgs(e.Row as GridViewRow, e.Column as GridViewColumn));
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            var cell = CellOf(e.Row, e.Column);
            var row = e.Row as GridViewRow;
            var editingElement = e.EditingElement as FrameworkElement;
            if (e.EditAction == DataGridEditAction.Commit && !e.Cancel)
            {
                var args = new GridViewCellValidatingEventArgs(cell, row, editingElement, EditedValue(editingElement));
                CellValidating?.Invoke(this, args);
                if (cell != null) cell.ToolTip = args.IsValid ? null : args.ErrorMessage;
                if (!args.IsValid)
                {
                    e.Cancel = true;
                    return;
                }
            }
            var action = e.EditAction == DataGridEditAction.Commit ? GridViewEditAction.Commit : GridViewEditAction.Cancel;
            object newData = EditedValue(editingElement);
            Dispatcher.BeginInvoke(new Action(() => CellEditEnded?.Invoke(this, new GridViewCellEditEndedEventArgs(cell, action, editingElement, newData))), DispatcherPriority.Background);
        }

        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            base.OnRowEditEnding(e);
            var row = e.Row as GridViewRow;
            if (e.EditAction == DataGridEditAction.Commit && !e.Cancel)
            {
                var args = new GridViewRowValidatingEventArgs(row);
                RowValidating?.Invoke(this, args);
                rowErrors = args.ValidationResults.ToList();
                if (row != null) row.ToolTip = rowErrors.Count > 0 ? string.Join(Environment.NewLine, rowErrors.Select(r => r.ErrorMessage)) : null;
                if (!args.IsValid || rowErrors.Count > 0)
                {
                    e.Cancel = true;
                    return;
                }
            }
            var action = e.EditAction == DataGridEditAction.Commit ? GridViewEditAction.Commit : GridViewEditAction.Cancel;
            var errors = rowErrors;
            rowErrors = new List<GridViewCellValidationResult>();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                RowEditEnded?.Invoke(this, new GridViewRowEditEndedEventArgs(row, action, errors));
                if (row != null && errors.Count == 0) row.ToolTip = null;
            }), DispatcherPriority.Background);
        }

        protected override void OnLoadingRowDetails(DataGridRowDetailsEventArgs e)
        {
            base.OnLoadingRowDetails(e);
            LoadingRowDetails?.Invoke(this, new GridViewRowDetailsEventArgs(e.Row as GridViewRow, e.DetailsElement as FrameworkElement));
        }

        protected override void OnRowDetailsVisibilityChanged(DataGridRowDetailsEventArgs e)
        {
            base.OnRowDetailsVisibilityChanged(e);
            RowDetailsVisibilityChanged?.Invoke(this, new GridViewRowDetailsEventArgs(e.Row as GridViewRow, e.DetailsElement as FrameworkElement));
        }

        private static GridViewCell CellOf(DataGridRow row, DataGridColumn column)
        {
            var content = column.GetCellContent(row);
            return content != null ? content.ParentOfType<GridViewCell>() : null;
        }

        /// <summary>The value an editor now holds: a number box's value, a check box's state, a selector's item or a text box's text.</summary>
        private static object EditedValue(FrameworkElement editingElement)
        {
            if (editingElement == null) return null;
            var element = editingElement as RadNumericUpDown ?? editingElement.ChildrenOfType<RadNumericUpDown>().FirstOrDefault();
            if (element != null) return element.Value;
            var toggle = editingElement as ToggleButton ?? editingElement.ChildrenOfType<ToggleButton>().FirstOrDefault();
            if (toggle != null) return toggle.IsChecked;
            var selector = editingElement as Selector ?? editingElement.ChildrenOfType<Selector>().FirstOrDefault();
            if (selector != null) return selector.SelectedItem;
            var box = editingElement as TextBox ?? editingElement.ChildrenOfType<TextBox>().FirstOrDefault();
            return box != null ? box.Text : null;
        }
    }

    /// <summary>DataGrid and row templates that use the presenters above, so headers and cells are the library's types.</summary>
    internal static class Templates
    {
        internal static readonly ControlTemplate Grid = Parse<ControlTemplate>(
            "<ControlTemplate TargetType='DataGrid' {0}>" +
            "<Border Background='{{TemplateBinding Background}}' BorderBrush='{{TemplateBinding BorderBrush}}' BorderThickness='{{TemplateBinding BorderThickness}}' Padding='{{TemplateBinding Padding}}' SnapsToDevicePixels='True'>" +
            "<ScrollViewer x:Name='DG_ScrollViewer' Focusable='False'><ScrollViewer.Template><ControlTemplate TargetType='ScrollViewer'>" +
            "<Grid><Grid.ColumnDefinitions><ColumnDefinition Width='Auto'/><ColumnDefinition Width='*'/><ColumnDefinition Width='Auto'/></Grid.ColumnDefinitions>" +
            "<Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='*'/><RowDefinition Height='Auto'/></Grid.RowDefinitions>" +
            "<Button Command='{{x:Static DataGrid.SelectAllCommand}}' Focusable='False' Width='{{Binding CellsPanelHorizontalOffset, RelativeSource={{RelativeSource AncestorType=DataGrid}}}}' Visibility='{{Binding HeadersVisibility, RelativeSource={{RelativeSource AncestorType=DataGrid}}, Converter={{x:Static DataGrid.HeadersVisibilityConverter}}, ConverterParameter={{x:Static DataGridHeadersVisibility.All}}}}'/>" +
            "<t:GridViewHeaderCellsPresenter x:Name='PART_ColumnHeadersPresenter' Grid.Column='1' Visibility='{{Binding HeadersVisibility, RelativeSource={{RelativeSource AncestorType=DataGrid}}, Converter={{x:Static DataGrid.HeadersVisibilityConverter}}, ConverterParameter={{x:Static DataGridHeadersVisibility.Column}}}}'/>" +
            "<ScrollContentPresenter x:Name='PART_ScrollContentPresenter' Grid.Row='1' Grid.ColumnSpan='2' CanContentScroll='{{TemplateBinding CanContentScroll}}'/>" +
            "<ScrollBar x:Name='PART_VerticalScrollBar' Grid.Row='1' Grid.Column='2' Orientation='Vertical' Maximum='{{TemplateBinding ScrollableHeight}}' ViewportSize='{{TemplateBinding ViewportHeight}}' Value='{{Binding VerticalOffset, Mode=OneWay, RelativeSource={{RelativeSource TemplatedParent}}}}' Visibility='{{TemplateBinding ComputedVerticalScrollBarVisibility}}'/>" +
            "<Grid Grid.Row='2' Grid.Column='1'><Grid.ColumnDefinitions><ColumnDefinition Width='{{Binding NonFrozenColumnsViewportHorizontalOffset, RelativeSource={{RelativeSource AncestorType=DataGrid}}}}'/><ColumnDefinition Width='*'/></Grid.ColumnDefinitions>" +
            "<ScrollBar x:Name='PART_HorizontalScrollBar' Grid.Column='1' Orientation='Horizontal' Maximum='{{TemplateBinding ScrollableWidth}}' ViewportSize='{{TemplateBinding ViewportWidth}}' Value='{{Binding HorizontalOffset, Mode=OneWay, RelativeSource={{RelativeSource TemplatedParent}}}}' Visibility='{{TemplateBinding ComputedHorizontalScrollBarVisibility}}'/></Grid>" +
            "</Grid></ControlTemplate></ScrollViewer.Template>" +
            "<ItemsPresenter SnapsToDevicePixels='{{TemplateBinding SnapsToDevicePixels}}'/></ScrollViewer></Border></ControlTemplate>");

        internal static readonly Style RowStyle = CreateRowStyle();

        private static Style CreateRowStyle()
        {
            var style = new Style(typeof(DataGridRow));
            style.Setters.Add(new Setter(Control.TemplateProperty, Parse<ControlTemplate>(
                "<ControlTemplate TargetType='DataGridRow' {0}>" +
                "<Border x:Name='DGR_Border' Background='{{TemplateBinding Background}}' BorderBrush='{{TemplateBinding BorderBrush}}' BorderThickness='{{TemplateBinding BorderThickness}}' SnapsToDevicePixels='True'>" +
                "<SelectiveScrollingGrid><SelectiveScrollingGrid.ColumnDefinitions><ColumnDefinition Width='Auto'/><ColumnDefinition Width='*'/></SelectiveScrollingGrid.ColumnDefinitions>" +
                "<SelectiveScrollingGrid.RowDefinitions><RowDefinition Height='*'/><RowDefinition Height='Auto'/></SelectiveScrollingGrid.RowDefinitions>" +
                "<t:GridViewCellsPresenter Grid.Column='1' ItemsPanel='{{TemplateBinding ItemsPanel}}' SnapsToDevicePixels='{{TemplateBinding SnapsToDevicePixels}}'/>" +
                "<DataGridDetailsPresenter Grid.Column='1' Grid.Row='1' SelectiveScrollingGrid.SelectiveScrollingOrientation='Vertical' Visibility='{{TemplateBinding DetailsVisibility}}'/>" +
                "<DataGridRowHeader Grid.RowSpan='2' SelectiveScrollingGrid.SelectiveScrollingOrientation='Vertical' Visibility='{{Binding HeadersVisibility, RelativeSource={{RelativeSource AncestorType=DataGrid}}, Converter={{x:Static DataGrid.HeadersVisibilityConverter}}, ConverterParameter={{x:Static DataGridHeadersVisibility.Row}}}}'/>" +
                "</SelectiveScrollingGrid></Border></ControlTemplate>")));
            return style;
        }

        private static T Parse<T>(string xaml)
        {
            string namespaces = "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' " +
                "xmlns:t='clr-namespace:Telerik.Windows.Controls.GridView;assembly=Telerik.Windows.Controls'";
            return (T)System.Windows.Markup.XamlReader.Parse(string.Format(xaml, namespaces));
        }
    }
}
