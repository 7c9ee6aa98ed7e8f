/*
 * Feeds a pivot grid with totals from the current external data source. Selecting a dataset clears
 * Data and starts two tasks: one loads a base table into Data and raises DataLoaded on the UI
 * context, and the other builds Dimensions from the dataset's data profiles. Each dimension lists
 * its field's distinct sorted values after a leading "(All)" entry, and the "(All)" entry and the
 * individual values keep their selection states in step through events. The nested pivot engine
 * handles schema changes that override deferred layout in a particular way. It waits for both
 * tasks, fetches a totals table grouped by the pivot rows and columns and filtered by the selected
 * dimension values, and then lets the base engine apply the change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common.Model;
using Prism.Mvvm;
using Syncfusion.PivotAnalysis.Base;

namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    public class PowerPivotTotalsViewModel : BindableBase
    {
        public PowerPivotTotalsViewModel()
        {
            // The engine keeps a back-reference to this view model so that it can reach its tasks,
            // dimensions and totals fetch.
            PivotEngine = new InternalPivotEngineObject(this);

            _edm = ServiceLocator.Current.GetInstance<ExternalDataManager>();
            // The dataset list is read once here, so sources added later do not appear until
            // Datasets is reassigned.
            Datasets = _edm.DataSources.ToList();
        }

        public event EventHandler DataLoaded;

        public event EventHandler SchemaChanging;

        private readonly ExternalDataManager _edm;
        /// <summary>
        /// These two tasks are set on every dataset selection and awaited by the pivot engine
        /// before it requests totals.
        /// </summary>
        private Task _startTask1;
        private Task _startTask2;

        private DataTable _data;

        private List<PivotDimension> _dimensions;

        private List<DataSourceRef> _datasets;

        private DataSourceRef _selectedDataset;

        public DataTable Data
        {
            get { return _data; }
            set
            {
                // The comparison is by reference, so assigning the same table instance again
                // raises no notification.
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged(() => Data);
                }
            }
        }

        public List<PivotDimension> Dimensions
        {
            get { return _dimensions; }
            private set
            {
                if (_dimensions != value)
                {
                    _dimensions = value;
                    OnPropertyChanged(() => Dimensions);
                }
            }
        }

        public List<DataSourceRef> Datasets
        {
            get { return _datasets; }
            set
            {
                if (_datasets != value)
                {
                    _datasets = value;
                    OnPropertyChanged(() => Datasets);
                }
            }

        }

        public DataSourceRef SelectedDataset
        {
            get
            {
                return _selectedDataset;
            }
            set
            {
                if (_selectedDataset != value)
                {
                    _selectedDataset = value;
                    // The SelectedDataset change notification is raised inside
                    // OnSelectedDatasetChanged, together with the reloads.
                    OnSelectedDatasetChanged();
                }
            }
        }

        private string GetDataSourceRef()
        {
            // A null result makes FetchTotalsTableAsync skip the fetch and return false.
            return SelectedDataset == null ? null : SelectedDataset.Ref;
        }

        protected void OnSelectedDatasetChanged()
        {
            OnPropertyChanged(() => SelectedDataset);

            // Data is cleared first, so bound views show nothing from the previous dataset while
            // the new one loads.
            Data = null;
            var dataSource = _edm.Current;
            var datasetName = GetDataSourceRef();

            // GetBaseTableForTotals is awaited, so StartNew yields a nested task, and the
            // continuation is an async lambda on the UI context. Unwrap makes _startTask1 complete
            // only after Data has been set and DataLoaded raised.
            _startTask1 = Task.Factory
                       .StartNew(() => dataSource.GetBaseTableForTotals(datasetName))
                       .ContinueWith(async task =>
            {
                // task.Result here is the inner load task; awaiting it gives the table.
                var result = await task.Result;
                Data = result;

                DataLoaded?.Invoke(this, new EventArgs());
            }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();


            // GetDimensions runs on the default scheduler, and only the assignment to Dimensions
            // is moved to the UI context.
            _startTask2 = dataSource
                            .FetchDataProfiles(datasetName)
                            .ContinueWith(task => GetDimensions(task.Result))
                            .ContinueWith(task => Dimensions = task.Result, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Column i is taken from every record, then made distinct, sorted and wrapped. For
        /// example, fields F1 and F2 with records [A,X], [B,X] and [A,Y] give F1: (All), A, B and
        /// F2: (All), X, Y.
        /// </summary>
        private List<PivotDimension> GetDimensions(ProfileSet profiles)
        {
            var dimensions = new List<PivotDimension>();
            for (var i = 0; i < profiles.Fields.Length; i++)
            {
                var values = profiles.Records.Select(a => a[i])
                                             .Distinct()
                                             .OrderBy(a => a)
                                             .Select(v => CreatePivotValue(v))
                                             .ToList();

                // The "(All)" entry is built from the values before it is inserted, so it never
                // tracks itself.
                values.Insert(0, CreatePivotValueForAll(values));
                dimensions.Add(new PivotDimension
                {
                    FieldHeader = profiles.Fields[i],
                    FieldValues = values
                });
            }
            return dimensions;
        }

        private class InternalPivotValue : DimensionValue
        {
            public InternalPivotValue(string value) : base(value)
            {
            }

            /// <summary>
            /// The event is raised after the base handling, so listeners see the new IsSelected
            /// value.
            /// </summary>
            protected override void OnIsSelectedChanged()
            {
                base.OnIsSelectedChanged();
                IsSelectedChanged?.Invoke(this, new EventArgs());
            }

            public event EventHandler IsSelectedChanged;
        }

        private DimensionValue CreatePivotValue(string value)
        {
            return new InternalPivotValue(value);
        }

        private class InternalPivotValueAll : DimensionValue
        {
            public InternalPivotValueAll(IList<DimensionValue> values) : base("(All)")
            {
                Values = values;
            }

            public IList<DimensionValue> Values { get; set; }

            public bool IsUpdating { get; set; }

            /// <summary>
            /// This sets the state through the base handler only, bypassing the override below, so
            /// a state computed from the values is not pushed back down to them.
            /// </summary>
            public void SetIsSelectedDirect(bool? isSelected)
            {
                if (_isSelected != isSelected)
                {
                    _isSelected = isSelected;
                    base.OnIsSelectedChanged();
                }
            }

            protected override void OnIsSelectedChanged()
            {
                base.OnIsSelectedChanged();

                // IsUpdating blocks re-entry: each value's change handler sees the flag and
                // returns, so the "(All)" state is not recomputed partway through the loop.
                if (!IsUpdating)
                {
                    IsUpdating = true;
                    if (Values != null)
                        foreach (var value in Values)
                            value.IsSelected = IsSelected;
                    IsUpdating = false;
                }
            }
        }

        private DimensionValue CreatePivotValueForAll(IList<DimensionValue> orgvalues)
        {
            // retval.Values and the handlers share this copy, which holds only the individual
            // values.
            var values = orgvalues.ToList();
            var retval = new InternalPivotValueAll(values);

            foreach (var o in values)
            {
                var d0 = (InternalPivotValue) o;
                d0.IsSelectedChanged += (s, e) =>
                {
                    if (retval.IsUpdating)
                        return;     // skip, we were updating

                    // The tri-state is recomputed after each change. With three values and two
                    // selected, Any matches but All does not, so "(All)" becomes null.
                    if (values.All(v => v.IsSelected == true))
                    {
                        retval.SetIsSelectedDirect(true);
                    }
                    else if (values.Any(v => v.IsSelected == true))
                    {
                        retval.SetIsSelectedDirect(null);
                    }
                    else
                    {
                        retval.SetIsSelectedDirect(false);
                    }
                };
            }
            return retval;
        }

        /// <summary>
        /// Returns true when a table arrives, and false when there is no source or dataset or the
        /// source returns null.
        /// </summary>
        private async Task<bool> FetchTotalsTableAsync(IEnumerable<FieldCondition> filters, IEnumerable<ClassField> groupings)
        {
            var dataSource = _edm.Current;
            var datasetName = GetDataSourceRef();
            if (dataSource != null && datasetName != null)
            {
                try
                {
                    var table = await dataSource
                        .GetTotalsTable(datasetName, filters, groupings);
                    Data = table;
                    return table != null;
                }
                catch (Exception)
                {
                    // On failure, Data keeps its old table, but bindings are still told to
                    // refresh, and the method reports true.
                    OnPropertyChanged(() => Data);
                    return true;
                }
            }

            return false;
        }

        public PivotEngine PivotEngine { get; private set; }

        private void RaiseSchemaChangingEvent()
        {
            SchemaChanging?.Invoke(this, new EventArgs());
        }

        private class InternalPivotEngineObject : PivotEngine
        {
            public InternalPivotEngineObject(PowerPivotTotalsViewModel vm)
            {
                _vm = vm;
            }
            protected override void OnPivotSchemaChanged(PivotSchemaChangedArgs e)
            {
                // Only changes that override deferred layout go through FetchUpdates. It is not
                // awaited, so this override returns at once and the base handling runs once the
                // fetch finishes.
                if (e.OverrideDeferLayoutUpdate)
                {
                    FetchUpdates(e);
                    return;
                }
                else
                {
                    base.OnPivotSchemaChanged(e);
                }
            }

            private async Task FetchUpdates(PivotSchemaChangedArgs e)
            {
                // A schema change that arrives while a fetch is running is dropped, not queued.
                if (_isSchemaChanging)
                    return;

                _isSchemaChanging = true;
                try
                {
                _vm.RaiseSchemaChangingEvent();

                await Task.WhenAll(_vm._startTask1, _vm._startTask2);
                // Groupings are the mapping names of the pivot columns, combined with those of the
                // pivot rows.
                var cnames = PivotColumns.Select(p => new ClassField {Name = p.FieldMappingName}).Union(
                             PivotRows.Select(p => new ClassField {Name = p.FieldMappingName}));


                // This query is lazy and is evaluated when GetTotalsTable enumerates it. OfType
                // excludes the "(All)" entry, so only the chosen individual values become filter
                // values.
                var filterFields = _vm.Dimensions.Where(d => d.IsSelected)
                    .Select( d => new FieldCondition
                             {
                                Name = d.FieldHeader,
                                Values = d.FieldValues.OfType<InternalPivotValue>().Where(
                                    v => v.IsSelected == true).Select(v => v.Value).ToArray()
                            }
                    );
                await _vm.FetchTotalsTableAsync(filterFields, cnames);

                // The base engine applies the schema change only after Data holds the new totals.
                base.OnPivotSchemaChanged(e);
                }
                finally
                {
                // The flag is reset even when waiting or fetching throws, so later schema changes
                // are not blocked.
                _isSchemaChanging = false;
                }
            }

            private bool _isSchemaChanging;
            private readonly PowerPivotTotalsViewModel _vm;
        }
    }
}
