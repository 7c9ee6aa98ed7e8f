/*
 * Edits a working copy of a Composite for a view. The constructor clones the source's elements
 * into an observable list, and a weak collection-change listener keeps that list in step with the
 * source's Composites. The save command writes the edited name, description, dimensions and
 * elements back, or asks the owner list to create a new composite. The isUpdating flag stops
 * source changes from being mirrored while the editor itself writes, so its own saves do not echo
 * back into the working list.
 */
using System;
using System.Collections.ObjectModel;
using Solrotec.LossReserving.UI.Common;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System.Windows;
using Solrotec.LossReserving.UI.Common.Events;
using CommonServiceLocator;
using Solrotec.LossReserving;
using System.Linq;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.CompositesViewModel
{

    public class CompositeEditorVM : BindableBase, IWeakEventListener
    {
        private readonly ICompositeList _owner;
        private Composite _data;
        private string _name = "New collection";
        private int _rowCount = 3;
        private int _columnCount = 3;
        private string _description = "";
        private bool _nameChanged = false;
        private DelegateCommand _saveCommand;
        private readonly ObservableCollection<CompositeElement> _components = new ObservableCollection<CompositeElement>();
        private IEventAggregator _eventAggregator;
        private int _compositeID;
        private bool isUpdating = false;


        public double NameWidth { get; set; }


        public ICommand SaveChangesCommand
        {
            get { return _saveCommand; }
        }



        /// <summary>
        /// The owner is required, while data may be null to start a new composite. Any change to
        /// the working list re-evaluates whether saving is allowed.
        /// </summary>
        public CompositeEditorVM(ICompositeList owner, Composite data, IEventAggregator eventAggregator, int compositeID = 0)
        {
            this._eventAggregator = eventAggregator;
            this._compositeID = compositeID;

            if (owner == null)
                throw new ArgumentNullException("owner");

            _saveCommand = new DelegateCommand(SaveChanges, CanSaveChanges);
            _components.CollectionChanged += (s, e) => _saveCommand.RaiseCanExecuteChanged();

            _owner = owner;
            CopyData(StoreComposite(data));
        }

        /// <summary>
        /// Detaches the weak listener from the previous source before attaching it to the new one,
        /// so only the current source drives updates. It returns the stored value so callers can
        /// chain it.
        /// </summary>
        private Composite StoreComposite(Composite data)
        {
            if (_data != null)
            {
                CollectionChangedEventManager.RemoveListener(_data.Composites, this);
            }
            _data = data;
            if (_data != null)
            {
                CollectionChangedEventManager.AddListener(_data.Composites, this);
            }
            return _data;
        }

        /// <summary>
        /// Only registered with CollectionChangedEventManager, so the arguments are always
        /// collection-change arguments. Returning true marks the event as handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            CompositeCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
            return true;
        }

        private void CompositeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (isUpdating)
                return;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Inserts at matching positions, for example two items added at index 1 land
                    // at 1 and 2. These are the source's own element objects, not clones as in
                    // CopyData.
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        _components.Insert(e.NewStartingIndex + i, (CompositeElement)e.NewItems[i]);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removes by position from OldStartingIndex. Move and Replace actions have no
                    // case and leave the working list unchanged.
                    for (var i = 0; i < e.OldItems.Count; i++)
                    {
                        _components.RemoveAt(e.OldStartingIndex + i);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // On reset the working list is cleared and the source is copied again.
                    _components.Clear();
                    // CopyData also reloads the name, rows, columns and description from the
                    // source, overwriting unsaved edits.
                    CopyData(_data);
                    break;
            }
        }
        /// <summary>
        /// Requires a non-blank name, at least one element, and a name not held by another
        /// composite. Editing "A" under the name "A" finds its own UID and passes, but a new editor
        /// (_data null) using an existing name fails.
        /// </summary>
        private bool CanSaveChanges()
        {
            if (string.IsNullOrWhiteSpace(_name))
                return false;

            if (_components == null || _components.Count == 0)
                return false;

            Composite item = _owner.Find(_name);
            if (item != null)
            {
                if (_data == null || item.UID != _data.UID)
                    return false;
            }

            return true;
        }

        private void SaveChanges()
        {
            // Held while the source is changed so the resulting collection events are not mirrored
            // back into the working list.
            isUpdating = true;

            try
            {
                if (_data != null)
                {
                    // The name is only written back when it was changed through the Name setter.
                    if (_nameChanged)
                    {
                        _data.Name = _name;
                        _owner.Rename(_name);
                    }

                    _data.Description = Description;
                    _data.Rows = RowCount;
                    _data.Cols = ColumnCount;

                    _data.UpdateContent(_components);
                }
                else
                {
                    // A fresh list is passed so the created composite does not share the working
                    // list. StoreComposite then attaches the listener, and the ID comes from the
                    // new data.
                    StoreComposite(_owner.Create(Name, Description, RowCount, ColumnCount, new List<CompositeElement>(_components)));
                    _compositeID = _data.CompositeID;
                }
            }
            finally
            {
                isUpdating = false;
            }

            _nameChanged = false;

            if (_eventAggregator != null)
                _eventAggregator.GetEvent<CollectionUpdatedEvent>().Publish(new CollectionUpdateInfo(this._compositeID));
        }

        /// <summary>
        /// Clones each element, so edits stay local until saved. It does not clear on non-null
        /// input; callers start from an empty list or clear first.
        /// </summary>
        private void CopyData(Composite c)
        {
            if (c == null)
            {
                _components.Clear();
                return;
            }

            _name = c.Name;
            _rowCount = c.Rows;
            _columnCount = c.Cols;
            _description = c.Description;
            foreach (var compositeElement in c.Composites.Select(CloneComposite))
            {
                _components.Add(compositeElement);
            }
        }

        private static CompositeElement CloneComposite(ICompositeElement arg)
        {
            return ((CompositeElement)arg).Clone();
        }

        /// <summary>
        /// This setter and those for ColumnCount and RowCount raise no change notification and do
        /// not refresh the save command.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public int ColumnCount
        {
            get { return _columnCount; }
            set { _columnCount = value; }
        }

        public int RowCount
        {
            get { return _rowCount; }
            set { _rowCount = value; }
        }

        /// <summary>
        /// Only a real change marks the name dirty. Uniqueness depends on the name, so can-save is
        /// re-evaluated.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    _nameChanged = true;
                    _saveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public int CompositeId
        {
            get { return this._compositeID; }
        }

        public ObservableCollection<CompositeElement> Components
        {
            get { return _components; }
        }

        /// <summary>
        /// Replaces the working list with the given items without cloning them. Each add still
        /// refreshes the save command.
        /// </summary>
        public void UpdateContents(IEnumerable<CompositeElement> items)
        {
            isUpdating = true;
            try
            {
                _components.Clear();
                {
                    foreach (var compositeElement in items)
                    {
                        _components.Add(compositeElement);
                    }
                }
            }
            finally
            {
                isUpdating = false;
            }
        }

        private TableHeaderObject _TableHeader;
        /// <summary>
        /// Built on first read using the current line-of-business segment from the
        /// ProjectController. The parent reads Name through a lambda, so later renames are
        /// reflected.
        /// </summary>
        public TableHeaderObject TableHeader
        {
            get
            {
                if (_TableHeader == null)
                {
                    Segment segment = ServiceLocator.Current.GetInstance<ProjectController>().ProjectVM.CurrentLOB;
                    _TableHeader = new TableHeaderObject(new TableHeaderObjectParent(() => Name) { Segment = segment });
                }

                return _TableHeader;
            }


        }
    }
}
