using System.Collections.Generic;

namespace Prirebex.ViewModel
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using Prism.Mvvm;

    /// <summary>
    /// A model for a listbox that has two possible selection states.
    /// The listboxes will relflect the two states, and items can be moved from one to the other by a method call.
    /// When an item is selected, it is actually moved to the selected list.
    /// By default, <see cref="object.Equals(object)"/> is used for item comparisons
    /// </summary>
    /// <typeparam name="T">The listed type.</typeparam>
    public class DoubleListSelectorModel<T> : BindableBase
    {
        private IReadOnlyList<T> _source;
        private ObservableCollection<T> _available;
        private ObservableCollection<T> _selected;

        public DoubleListSelectorModel()
        {
            _available = new ObservableCollection<T>();
            Available = new ObservableCollectionReadOnlyWrapper<T>(_available);
            _selected = new ObservableCollection<T>();
            Selected = new ObservableCollectionReadOnlyWrapper<T>(_selected);
        }

        public IReadOnlyList<T> ItemsSource
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                InitializeLists();
            }
        }

        /// <summary>
        /// One tracker flag is kept for each source item, in the same order as the source. A new
        /// source clears any earlier selection.
        /// </summary>
        private void InitializeLists()
        {
            _selectionTracker.Clear();
            _selected.Clear();
            _available.Clear();

            // Setting ItemsSource to null makes this loop throw.
            foreach (T item in _source)
            {
                _selectionTracker.Add(false);
                _available.Add(item);
            }
        }

        public IObservableReadOnlyList<T> Available { get; }

        public IObservableReadOnlyList<T> Selected { get; }

        /// <summary>
        /// Gets or sets the comparer used to determine item eqality. Requires the source list be cast again to refresh changes.
        /// </summary>
        private IEqualityComparer<T> _comparer = EqualityComparer<T>.Default;

        private List<bool> _selectionTracker = new List<bool>();

        private int GetOriginalIndex(T item)
        {
            for (int i = 0; i < _source.Count; i++)
            {
                if (_comparer.Equals(_source[i], item))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// This gives the slot in Available for a given source index, by counting the unselected
        /// items that come before it. For example, with flags [false,true,false], source index 2
        /// maps to slot 1.
        /// </summary>
        private int GetAvailableIndex(int originalIndex)
        {
            int result = 0;
            for (int i = 0; i < originalIndex; i++)
            {
                if (!_selectionTracker[i])
                {
                    result++;
                }
            }

            return result;
        }

        public void SelectItem(T item, int position = int.MaxValue)
        {
            // If the item is not in Available, nothing happens, so selecting it twice is a no-op.
            if (!_available.Remove(item))
            {
                return;
            }

            int originalIndex = GetOriginalIndex(item);
            _selectionTracker[originalIndex] = true;
            // The default position int.MaxValue is clamped, so the item is appended to the end.
            _selected.Insert(System.Math.Min(position, _selected.Count), item);
        }

        public void DeselectItem(T item)
        {
            if (!_selected.Remove(item))
            {
                return;
            }

            int originalIndex = GetOriginalIndex(item);
            _selectionTracker[originalIndex] = false;
            int index = GetAvailableIndex(originalIndex);
            // A deselected item goes back to its original source order, not to the end of the
            // list.
            _available.Insert(index, item);
        }
    }
}
