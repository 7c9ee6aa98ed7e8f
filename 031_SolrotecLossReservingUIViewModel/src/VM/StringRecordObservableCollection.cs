/*
 * Presents the rows of a StringRecordSet as selectable items and supplies ITypedList column
 * descriptors, so data binding sees one column per field rather than the item's own properties.
 * Each row's string array is wrapped in a SelectableRecord; FieldDescriptor reads a column by
 * array position, while MissingFieldDescriptor stands in for requested columns absent from the
 * data and shows a marker value. The collection listens to each row's PropertyChanged, kept in
 * step with add, remove and replace notifications, and raises ChildSelectionChanged whenever an
 * IsSelected value changes. A lazy task can be attached and is run once through DoLazyAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Prirebex.ViewModel;
using Solrotec.Data.Interfaces;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <inheritdoc />
    /// <summary>
    /// Wraps a StringRecordSet as an ObservableCollection of SelectableItem&lt;string[]&gt;.
    /// </summary>
    public class StringRecordObservableCollection : ObservableCollection<SelectableItem<string[]>>, ITypedList, ISelectableItemContainer
    {
        /// <summary>
        /// Exposes one column of a record's string array as a string property, located by its
        /// position in the record set's FieldNames.
        /// </summary>
        private class FieldDescriptor : PropertyDescriptor
        {
            private readonly int index;
            private readonly bool readOnly;

            public FieldDescriptor(string name, int index, bool readOnly) : base(name, null)
            {
                this.index = index;
                this.readOnly = readOnly;
            }

            public override bool CanResetValue(object component)
            {
                return !readOnly;
            }

            public override object GetValue(object component)
            {
                if (component is SelectableItem<string[]> record)
                {
                    // Null or zero-length arrays read as an empty string for every column;
                    // otherwise the value comes straight from the array at this descriptor's
                    // index.
                    return record.Item != null && record.Item.Length != 0 ? record.Item[index] : string.Empty;
                }

                return string.Empty;
            }

            public override void ResetValue(object component)
            {
                // Every FieldDescriptor built by this collection's constructor passes readOnly
                // true, so ResetValue and SetValue throw for all of them.
                if (readOnly) throw new InvalidOperationException();
                if (component is SelectableItem<string[]> record)
                {
                    record.Item[index] = string.Empty;
                }
            }

            public override void SetValue(object component, object value)
            {
                if (readOnly) throw new InvalidOperationException(); 
                if (component is SelectableItem<string[]> record)
                {
                    record.Item[index] = value.ToString();
                }
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            public override Type ComponentType
            {
                get { return typeof(SelectableItem<string[]>); }
            }

            public override bool IsReadOnly
            {
                get { return readOnly; }
            }

            public override Type PropertyType
            {
                get { return typeof(string); }
            }
        }

        /// <summary>
        /// Stands in for a requested column that the record set lacks; it shows a fixed marker
        /// instead of row data and cannot be written.
        /// </summary>
        private class MissingFieldDescriptor : PropertyDescriptor
        {
            private bool _filtered;
            // ReSharper disable UnusedMember.Local
            private enum SpecialValue
            {
                [Description("*")]
                RolledUp,
                [Description("some")]
                Some
            }

            /// <summary>
            /// Leaves _filtered false, so this descriptor always yields RolledUp.
            /// </summary>
            public MissingFieldDescriptor(string name)
                : base(name, new Attribute[] { new BindableAttribute(BindableSupport.Yes, BindingDirection.OneWay), })
            { }
            public MissingFieldDescriptor(string name, bool filtered)
                : base(name, new Attribute[] { new BindableAttribute(BindableSupport.Yes, BindingDirection.OneWay), })
            {
                _filtered = filtered;
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            /// <summary>
            /// The same value for every row, since the component is ignored: Some when the column
            /// was listed as filtered, RolledUp otherwise.
            /// </summary>
            public override object GetValue(object component)
            {
                return _filtered ? SpecialValue.Some : SpecialValue.RolledUp;
            }

            public override void ResetValue(object component)
            {
                throw new NotSupportedException();
            }

            public override void SetValue(object component, object value)
            {
                throw new NotSupportedException();
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            public override Type ComponentType
            {
                get { return typeof(SelectableItem<string[]>); }
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override Type PropertyType
            {
                get { return typeof(SpecialValue); }
            }
        }

        private class SelectableRecord : SelectableItem<string[]>
        {
            public SelectableRecord(string[] item) : base(item)
            {
            }
        }

        /// <summary>
        /// Without a predicate every row starts unselected; with one, the predicate decides per row
        /// from the raw array.
        /// </summary>
        private static SelectableItem<string[]> InitializeItem(string[] record, Func<string[], bool> isSelected)
        {
            return new SelectableRecord(record) { IsSelected = isSelected != null && isSelected(record) };
        }

        /// <summary>
        /// Built once in the constructor and returned for every GetItemProperties call, so the
        /// column set and order are fixed for the collection's lifetime.
        /// </summary>
        private PropertyDescriptorCollection properties;
        public string[] FieldNames { get; private set; }

        /// <summary>
        /// The rows are wrapped by the base constructor before this body runs; the body then builds
        /// the column list in display order.
        /// </summary>
        public StringRecordObservableCollection(StringRecordSet data
                                                ,IEnumerable<string> columnNames = null
                                                ,Func<string[], bool> isSelected = null) : 
            base(data.Records.Select(r => InitializeItem(r, isSelected)))
        {

            this.FieldNames = data.FieldNames;
            // The extra slot leaves room for the optional IsSelected column.
            var properties = new List<PropertyDescriptor>(data.FieldNames.Length + 1);

            // The IsSelected column appears only when a selection predicate is given, and it comes
            // first: fields {"LOB","Year"} with a predicate and no columnNames give IsSelected,
            // LOB, Year.
            if (isSelected != null)
            {
                properties.Add(TypeDescriptor.GetProperties(typeof(SelectableItem<string[]>)).Find("IsSelected", false));
            }

            if (columnNames == null)
            {
                properties.AddRange(data.FieldNames.Select((t, i) => new FieldDescriptor(t, i, true)));
            }
            else
            {
                // Name-to-descriptor map; ToDictionary throws if the record set contains duplicate
                // field names.
                var fdMap = data.FieldNames.Select((t, i) => new FieldDescriptor(t, i, true)).ToDictionary(fd => fd.Name);
                // columnNames decides both order and subset, and unlisted fields are omitted:
                // fields {"LOB","Year"} with columns {"Year","Region"} give Year (array index 1),
                // then a marker column for Region.
                foreach (var columnName in columnNames)
                {
                    FieldDescriptor fd;
                    if (fdMap.TryGetValue(columnName, out fd))
                    {
                        properties.Add(fd);
                    }
                    else
                    {
                        // A null Filtered list counts as not filtered, so the marker column shows
                        // RolledUp.
                        bool isBindable = (data != null && data.Filtered?.Contains(columnName) == true);
                        properties.Add(new MissingFieldDescriptor(columnName, isBindable));
                    }
                }
            }
            
            this.properties = new PropertyDescriptorCollection(properties.ToArray(), true);
            // The ObservableCollection constructor copies the initial rows without raising
            // CollectionChanged, so they are hooked here directly.
            Subscribe(this);
        }
        
        /// <summary>
        /// True while an action is attached and has not yet been run by DoLazyAction.
        /// </summary>
        public bool IsLazy
        {
            get { return lazyAction != null; }
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            // Keeps the row handlers in step with add, remove and replace notifications.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    Subscribe(e.NewItems); break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    Unsubscribe(e.OldItems); break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    Unsubscribe(e.OldItems);
                    Subscribe(e.NewItems);
                    break;

            }
        }

        private void Unsubscribe(IList items)
        {
            if (items == null || items.Count == 0) return;
            foreach (var item in items)
                if (item is BindableBase bb) bb.PropertyChanged -= ItemPropertyChanged;
        }

        private void Subscribe(IList items)
        {
            if (items == null || items.Count == 0) return;
            foreach (var item in items)
                if (item is BindableBase bb) bb.PropertyChanged += ItemPropertyChanged;
        }

        void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected changes are forwarded; every other row property change is ignored.
            if (nameof(SelectableItem<string[]>.IsSelected).Equals(e.PropertyName))
            {
                OnChildSelectionChanged();
            }
        }

        public event EventHandler<EventArgs> ChildSelectionChanged;
        private void OnChildSelectionChanged()
        {
            ChildSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return null;
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return properties;
        }

        /// <summary>
        /// The first selected row in collection order, or null when none is selected.
        /// </summary>
        public object GetSelectedItem()
        {
            return this.Where(s => s.IsSelected).FirstOrDefault();
        }

        private Func<Task> lazyAction;

        public void SetLazyAction(Func<Task> lazyAction)
        {
            this.lazyAction = lazyAction;
        }

        /// <summary>
        /// The field is cleared before the call, so IsLazy turns false at once and the action runs
        /// at most once; callers must check IsLazy first, because with no action attached this
        /// invokes null.
        /// </summary>
        public Task DoLazyAction()
        {
            var a = lazyAction;
            lazyAction = null;
            return a();
        }
    }
}
