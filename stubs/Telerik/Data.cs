// Stand-in for the outside UI control library: the observable collection with batched updates and
// the filter descriptors, which build LINQ expressions that the grid turns into its view filter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Telerik.Windows.Data
{
    public interface ISuspendNotifications
    {
        void SuspendNotifications();
        void ResumeNotifications();
    }

    /// <summary>
    /// ObservableCollection whose change notifications can be held back: while suspended no event
    /// is raised, and resuming raises one Reset if anything changed. AddRange and RemoveRange are
    /// one such batch.
    /// </summary>
    public class RadObservableCollection<T> : ObservableCollection<T>, ISuspendNotifications
    {
        private int suspendCount;
        private bool changedWhileSuspended;

        public RadObservableCollection() { }

        public RadObservableCollection(IEnumerable<T> collection) : base(collection) { }

        public bool NotificationsSuspended { get { return suspendCount > 0; } }

        public void SuspendNotifications() { suspendCount++; }

        public void ResumeNotifications()
        {
            if (suspendCount == 0) return;
            if (--suspendCount > 0 || !changedWhileSuspended) return;
            changedWhileSuspended = false;
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException("items");
            SuspendNotifications();
            try { foreach (T item in items) Add(item); }
            finally { ResumeNotifications(); }
        }

        public virtual void RemoveRange(IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException("items");
            SuspendNotifications();
            try { foreach (T item in items.ToList()) Remove(item); }
            finally { ResumeNotifications(); }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (NotificationsSuspended) { changedWhileSuspended = true; return; }
            base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (NotificationsSuspended) { changedWhileSuspended = true; return; }
            base.OnPropertyChanged(e);
        }
    }

    public interface IFilterDescriptor : INotifyPropertyChanged
    {
        /// <summary>Boolean expression telling whether the object given by instance passes.</summary>
        Expression CreateFilterExpression(Expression instance);
    }

    public abstract class FilterDescriptorBase : IFilterDescriptor
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Expression CreateFilterExpression(Expression instance)
        {
            var parameter = instance as ParameterExpression;
            if (parameter != null) return CreateFilterExpression(parameter);
            parameter = Expression.Parameter(instance.Type, "item");
            return Expression.Invoke(Expression.Lambda(CreateFilterExpression(parameter), parameter), instance);
        }

        protected abstract Expression CreateFilterExpression(ParameterExpression parameterExpression);

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Compiles the descriptor into a test for items of the given type.</summary>
        internal Func<object, bool> Compile(Type itemType)
        {
            var item = Expression.Parameter(typeof(object), "o");
            var typed = Expression.Parameter(itemType, "item");
            var body = CreateFilterExpression(typed);
            var test = Expression.Lambda(body, typed);
            var call = Expression.Invoke(test, Expression.Convert(item, itemType));
            return Expression.Lambda<Func<object, bool>>(call, item).Compile();
        }
    }

    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        DoesNotContain,
        IsContainedIn,
        IsNotContainedIn,
        IsNull,
        IsNotNull,
        IsEmpty,
        IsNotEmpty
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or
    }

    public abstract class OperatorValueFilterDescriptorBase : FilterDescriptorBase
    {
        /// <summary>A value that makes the descriptor pass every item.</summary>
        public static readonly object UnsetValue = new object();

        private FilterOperator filterOperator;
        private object value = UnsetValue;

        public FilterOperator Operator
        {
            get { return filterOperator; }
            set { filterOperator = value; OnPropertyChanged("Operator"); }
        }

        public object Value
        {
            get { return value; }
            set { this.value = value; OnPropertyChanged("Value"); }
        }

        /// <summary>Compares the operand with Value by Operator; strings without case.</summary>
        protected Expression CreateComparison(Expression operand)
        {
            if (Value == UnsetValue) return Expression.Constant(true);
            // The comparison runs inside a delegate constant, so the tree only evaluates in memory
            // and a LINQ query provider cannot translate it. The library's descriptors build
            // operator expressions over the member instead.
            var test = (Func<object, bool>)(o => Compare(o, Operator, Value));
            return Expression.Invoke(Expression.Constant(test), Expression.Convert(operand, typeof(object)));
        }

        private static bool Compare(object left, FilterOperator op, object right)
        {
            // Matching here always ignores case, for text operators and ordering alike. The
            // library's descriptors have a case-sensitivity switch, which is off by default, so
            // only their default behaviour is matched.
            var comparison = StringComparison.CurrentCultureIgnoreCase;
            string leftText = left == null ? null : left.ToString();
            string rightText = right == null ? string.Empty : right.ToString();
            switch (op)
            {
                case FilterOperator.IsNull: return left == null;
                case FilterOperator.IsNotNull: return left != null;
                case FilterOperator.IsEmpty: return leftText == string.Empty;
                case FilterOperator.IsNotEmpty: return !string.IsNullOrEmpty(leftText);
                case FilterOperator.StartsWith: return leftText != null && leftText.StartsWith(rightText, comparison);
                case FilterOperator.EndsWith: return leftText != null && leftText.EndsWith(rightText, comparison);
                case FilterOperator.Contains: return leftText != null && leftText.IndexOf(rightText, comparison) >= 0;
                case FilterOperator.DoesNotContain: return leftText == null || leftText.IndexOf(rightText, comparison) < 0;
                case FilterOperator.IsContainedIn: return leftText != null && rightText.IndexOf(leftText, comparison) >= 0;
                case FilterOperator.IsNotContainedIn: return leftText == null || rightText.IndexOf(leftText, comparison) < 0;
            }
            int order = CompareValues(left, right, comparison);
            switch (op)
            {
                case FilterOperator.IsEqualTo: return order == 0;
                case FilterOperator.IsNotEqualTo: return order != 0;
                case FilterOperator.IsLessThan: return order < 0;
                case FilterOperator.IsLessThanOrEqualTo: return order <= 0;
                case FilterOperator.IsGreaterThan: return order > 0;
                default: return order >= 0;
            }
        }

        private static int CompareValues(object left, object right, StringComparison comparison)
        {
            if (left == null || right == null) return left == null ? (right == null ? 0 : -1) : 1;
            if (left is string || right is string) return string.Compare(left.ToString(), right.ToString(), comparison);
            var comparable = left as IComparable;
            if (comparable != null)
            {
                try { return comparable.CompareTo(left.GetType().IsInstanceOfType(right) ? right : Convert.ChangeType(right, left.GetType())); }
                catch (InvalidCastException) { }
                catch (FormatException) { }
            }
            return string.Compare(left.ToString(), right.ToString(), comparison);
        }
    }

    /// <summary>Tests the item's member (a dotted property path) against Value.</summary>
    public class FilterDescriptor : OperatorValueFilterDescriptorBase
    {
        private readonly string member;

        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue)
        {
            this.member = member;
            Operator = filterOperator;
            Value = filterValue;
        }

        protected override Expression CreateFilterExpression(ParameterExpression parameterExpression)
        {
            if (Value == UnsetValue) return Expression.Constant(true);
            // The member is read by reflection on each item's runtime type when the filter runs,
            // one dotted step at a time. For example, "Owner.Name" reads Owner and then Name from
            // it. The library binds the member into the expression itself.
            return CreateComparison(Expression.Invoke(Expression.Constant((Func<object, object>)(o => ReadMember(o, member))), Expression.Convert(parameterExpression, typeof(object))));
        }

        internal static object ReadMember(object item, string path)
        {
            object value = item;
            if (string.IsNullOrEmpty(path)) return value;
            foreach (string name in path.Split('.'))
            {
                if (value == null) return null;
                PropertyInfo property = value.GetType().GetProperty(name);
                if (property == null) return null;
                value = property.GetValue(value, null);
            }
            return value;
        }
    }

    /// <summary>Filters by a lambda over the item type.</summary>
    public class FilterDescriptor<T> : FilterDescriptorBase
    {
        private Expression<Func<T, bool>> filteringExpression;

        public Expression<Func<T, bool>> FilteringExpression
        {
            get { return filteringExpression; }
            set { filteringExpression = value; OnPropertyChanged("FilteringExpression"); }
        }

        protected override Expression CreateFilterExpression(ParameterExpression parameterExpression)
        {
            if (filteringExpression == null) return Expression.Constant(true);
            if (typeof(T).IsAssignableFrom(parameterExpression.Type)) return Expression.Invoke(filteringExpression, Expression.Convert(parameterExpression, typeof(T)));
            // An item of another type passes only if it is a T.
            var item = Expression.TypeAs(parameterExpression, typeof(T));
            return Expression.AndAlso(Expression.NotEqual(item, Expression.Constant(null, typeof(T))), Expression.Invoke(filteringExpression, item));
        }
    }

    /// <summary>Descriptors that tell their owner when they or their members change.</summary>
    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
        public event EventHandler FiltersChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null) foreach (IFilterDescriptor d in e.OldItems) d.PropertyChanged -= OnDescriptorChanged;
            if (e.NewItems != null) foreach (IFilterDescriptor d in e.NewItems) d.PropertyChanged += OnDescriptorChanged;
            base.OnCollectionChanged(e);
            FiltersChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void ClearItems()
        {
            foreach (IFilterDescriptor d in this) d.PropertyChanged -= OnDescriptorChanged;
            base.ClearItems();
        }

        private void OnDescriptorChanged(object sender, PropertyChangedEventArgs e) { FiltersChanged?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>The grid's filters: an item shows only when every descriptor passes it.</summary>
    public class CompositeFilterDescriptorCollection : FilterDescriptorCollection { }

    /// <summary>Joins its descriptors with LogicalOperator; with none it passes everything.</summary>
    public class CompositeFilterDescriptor : FilterDescriptorBase
    {
        private readonly FilterDescriptorCollection filterDescriptors = new FilterDescriptorCollection();
        private FilterCompositionLogicalOperator logicalOperator;

        public CompositeFilterDescriptor()
        {
            filterDescriptors.FiltersChanged += (s, e) => OnPropertyChanged("FilterDescriptors");
        }

        public FilterDescriptorCollection FilterDescriptors { get { return filterDescriptors; } }

        public FilterCompositionLogicalOperator LogicalOperator
        {
            get { return logicalOperator; }
            set { logicalOperator = value; OnPropertyChanged("LogicalOperator"); }
        }

        protected override Expression CreateFilterExpression(ParameterExpression parameterExpression)
        {
            Expression result = null;
            foreach (IFilterDescriptor descriptor in filterDescriptors)
            {
                Expression part = descriptor.CreateFilterExpression(parameterExpression);
                result = result == null ? part : logicalOperator == FilterCompositionLogicalOperator.Or ? Expression.OrElse(result, part) : Expression.AndAlso(result, part);
            }
            return result ?? Expression.Constant(true);
        }
    }

    /// <summary>The grid's items: the WPF item collection with its editing members made public.</summary>
    public class DataItemCollection : IList, INotifyCollectionChanged
    {
        private readonly System.Windows.Controls.ItemCollection items;

        public DataItemCollection(System.Windows.Controls.ItemCollection items)
        {
            this.items = items;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { ((INotifyCollectionChanged)items).CollectionChanged += value; }
            remove { ((INotifyCollectionChanged)items).CollectionChanged -= value; }
        }

        private IEditableCollectionView Editable { get { return items; } }

        public int Count { get { return items.Count; } }
        public object this[int index] { get { return items[index]; } set { items[index] = value; } }
        public object CurrentAddItem { get { return Editable.CurrentAddItem; } }
        public Predicate<object> Filter { get { return items.Filter; } set { items.Filter = value; } }

        public int Add(object item) { return items.Add(item); }
        public void Clear() { items.Clear(); }
        public bool Contains(object item) { return items.Contains(item); }
        public int IndexOf(object item) { return items.IndexOf(item); }
        public void Insert(int index, object item) { items.Insert(index, item); }
        public void Remove(object item) { items.Remove(item); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void Refresh() { items.Refresh(); }
        public void EditItem(object item) { Editable.EditItem(item); }
        public void CommitEdit() { Editable.CommitEdit(); }
        public void CancelNew() { Editable.CancelNew(); }
        public IEnumerator GetEnumerator() { return ((IEnumerable)items).GetEnumerator(); }

        bool IList.IsReadOnly { get { return ((IList)items).IsReadOnly; } }
        bool IList.IsFixedSize { get { return ((IList)items).IsFixedSize; } }
        int ICollection.Count { get { return items.Count; } }
        object ICollection.SyncRoot { get { return ((ICollection)items).SyncRoot; } }
        bool ICollection.IsSynchronized { get { return false; } }
        void ICollection.CopyTo(Array array, int index) { items.CopyTo(array, index); }
    }
}
