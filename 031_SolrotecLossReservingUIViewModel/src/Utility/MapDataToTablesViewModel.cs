/*
 * Keeps an editable list of measure names, each paired with an input table, for a WPF view to bind
 * to, and stores that list in XML files or, through the project controller, in a database. The
 * constructor matches each incoming DataField's Target to an available table by name, ignoring
 * case. Later loads match either by table name (from files) or by table id (from the database).
 * Each load assigns a new collection to DataSource, so the view sees one property change. Dialogs
 * are reached by raising Prism interaction requests, and each command acts on Confirmed and on
 * whatever the handler left in the Confirmation. The limit text is checked through IDataErrorInfo,
 * and IsOk is true only while no field error is recorded.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    using Belnevan.Client.Common;
    using Prism.Interactivity.InteractionRequest;
    using Prism.Commands;
    using Prism.Mvvm;
    using Solrotec.Data.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Data;
    using System.Xml.Serialization;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;

    public class MapDataToTablesViewModel : BindableBase, IDataErrorInfo
    {
        public MapDataToTablesViewModel(IEnumerable<DataField> mapping, InputTableVM availableTables, bool hasLimits, bool treatMissingDataAsZero)
        {
            // When mapping is null the constructor returns before any field, collection, command
            // or interaction request is assigned, so all of them remain null.
            if (mapping == null)
            {
                return;
            }

            _hasLimits = hasLimits;
            AvailableTables = availableTables;
            if (_hasLimits)
            {
                // Seeding the text with "0" runs the setter's validation, so the error dictionary
                // starts empty and Limit starts at 0.
                LimitAsString = "0";
            }
            // Null when no tables are given; LoadMapping then leaves every loaded measure
            // unmapped.
            _idToTableRef = availableTables?.ToDictionary(t => t.GetId());
            // This map is used both here and when loading files; with no tables it is empty, so
            // every lookup fails and the measure stays unmapped. Two table names that differ only
            // in case make ToDictionary throw.
            _tblMap = ((IEnumerable<TableRef>)availableTables ?? new TableRef[0]).ToDictionary(t => t.TableName, t => t, StringComparer.OrdinalIgnoreCase);

            this.DataSource = new ObservableCollection<MapEntry>(mapping.Select(c =>
            {
                TableRef tbl = null;
                // A blank Target, or a name that no available table has, leaves Table null, which
                // means the measure is unmapped.
                if (!string.IsNullOrWhiteSpace(c.Target))
                {
                    _tblMap.TryGetValue(c.Target, out tbl);
                }

                return new MapEntry
                {
                    MeasureName = c.Name,
                    Table = tbl,
                    Incremental = c.Incremental
                };
            }));

            MapperCollection = new ObservableCollection<KeyValuePair<int, string>>();
            // The entry with key 0 and an empty name stands for "no mapper"; LoadMapping treats id
            // 0 the same as null and changes nothing.
            MapperCollection.Add(new KeyValuePair<int, string>(0, string.Empty));

            // The parameter carries the database id and an optional mapper id; the try/catch in
            // the async lambda reports failures through ErrorNotify instead of letting them escape
            // the command.
            _loadMapping = new DelegateCommand<Tuple<int, int?>>(
                async t =>
                {
                    try
                    {
                        await LoadMapping(t.Item1, t.Item2);
                    }
                    catch (Exception ex)
                    {
                        ErrorNotify("Failed to load mapping.", ex);
                    }
                });

            _treatMissingDataAsZero = treatMissingDataAsZero;
            SaveToFileCommand = new DelegateCommand(SaveToFile);
            LoadFromFileCommand = new DelegateCommand(LoadFromFile);
            ClearMappingCommand = new DelegateCommand(ClearMapping);
            // Both database commands can execute only while Controller is set, since they query
            // and update mappers through it.
            SaveToDbCommand = new DelegateCommand(SaveToDb, () => Controller != null);
            LoadFromDbCommand = new DelegateCommand(LoadFromDb, () => Controller != null);
            SaveMapperToDbRequest = new InteractionRequest<Confirmation>();
            LoadMapperFromDbRequest = new InteractionRequest<Confirmation>();
            PickFile = new InteractionRequest<Confirmation>();
            ErrorMessageRequest = new InteractionRequest<Notification>();
        }

        public ICommand SaveToFileCommand { get; private set; }
        public ICommand LoadFromFileCommand { get; private set; }
        public ICommand ClearMappingCommand { get; private set; }
        public ICommand SaveToDbCommand { get; private set; }
        public ICommand LoadFromDbCommand { get; private set; }

        /// <summary>
        /// Raised with a MeasureMappersViewModel of the workspace's measure mappers: the name to
        /// save the mapping under, or the mapper to load.
        /// </summary>
        public InteractionRequest<Confirmation> SaveMapperToDbRequest { get; private set; }
        public InteractionRequest<Confirmation> LoadMapperFromDbRequest { get; private set; }

        /// <summary>
        /// Raised with PickFileOptions as Content; the callers expect the handler to set Confirmed
        /// and replace Content with the chosen path string.
        /// </summary>
        public InteractionRequest<Confirmation> PickFile { get; set; }

        /// <summary>
        /// The callback to get the mapping of the measure to the mapper ID
        /// </summary>
        public Func<int, int, Task<IDictionary<string, int>>> GetMappingAsyncFunc { get; set; }

        /// <summary>
        /// The callback to get the mapping options for a given measure mapper and database
        /// </summary>
        public Func<int, int, Task<bool>> GetMappingMeasureMapperOptionsAsyncFunc { get; set; }

        public InteractionRequest<Notification> ErrorMessageRequest { get; set; }

        readonly DelegateCommand<Tuple<int, int?>> _loadMapping;
        public DelegateCommand<Tuple<int, int?>> LoadMappingCommand { get { return _loadMapping; } }

        ObservableCollection<MapEntry> _dataSource;
        public ObservableCollection<MapEntry> DataSource
        {
            get { return _dataSource; }
            private set
            {
                if (this._dataSource != value)
                {
                    this._dataSource = value;
                    this.OnPropertyChanged(() => DataSource);
                }
            }
        }

        bool _treatMissingDataAsZero;

        private readonly IDictionary<int, TableRef> _idToTableRef;

        private readonly Dictionary<string, TableRef> _tblMap;

        public InputTableVM AvailableTables { get; }

        private readonly bool _hasLimits;
        public bool HasLimits
        {
            get
            {
                return this._hasLimits;
            }
        }

        private int _limit;
        public int Limit
        {
            get { return _limit; }
            set
            {
                if (_limit == value)
                    return;
                _limit = value;
                this.OnPropertyChanged(() => Limit);
            }
        }

        private string _limitAsString;
        public string LimitAsString
        {
            get { return _limitAsString; }
            set
            {
                if (_limitAsString == value)
                    return;
                _limitAsString = value;
                int intLimit;
                if (!int.TryParse(_limitAsString, out intLimit))
                {
                    // Unparseable text and an out-of-range number record the same message under
                    // one key, and ContainsKey stops Add from throwing on a repeat. While the text
                    // is invalid, Limit keeps its last valid value. For example, "abc" and
                    // "1000000001" both record the error, while "500" clears it and sets Limit to
                    // 500.
                    if (!_errors.ContainsKey("LimitAsString"))
                    {
                        _errors.Add("LimitAsString", "Limit must be an integral number between 0 and 1,000,000,000.");
                    }
                }
                else
                {
                    if (intLimit < 0 || intLimit > 1000 * 1000 * 1000)
                    {
                        if (!_errors.ContainsKey("LimitAsString"))
                        {
                            _errors.Add("LimitAsString", "Limit must be an integral number between 0 and 1,000,000,000.");
                        }
                    }
                    else
                    {
                        if (_errors.ContainsKey("LimitAsString"))
                        {
                            _errors.Remove("LimitAsString");
                        }
                        this.Limit = intLimit;
                    }
                }

                this.OnPropertyChanged(() => LimitAsString);
                // IsOk is derived from _errors, so it is re-announced after every text change.
                this.OnPropertyChanged(() => this.IsOk);
            }
        }

        public bool TreatMissingDataAsZero
        {
            get { return _treatMissingDataAsZero; }
            set
            {
                if (_treatMissingDataAsZero == value)
                {
                    return;
                }

                _treatMissingDataAsZero = value;
                OnPropertyChanged(() => TreatMissingDataAsZero);
            }
        }

        public ProjectController Controller { get; set; }

        /// <summary>
        /// Only entries that have a table with a catalog item are returned, keyed by measure name
        /// ignoring case; two measure names that differ only in case make ToDictionary throw.
        /// </summary>
        public IDictionary<string, CatalogItem> GetMapping()
        {
            return this.DataSource
                .Where(e => e.Table != null && e.Table.CatalogItem != null)
                .ToDictionary(e => e.MeasureName, e => e.Table.CatalogItem, StringComparer.OrdinalIgnoreCase);
        }

        public IEnumerable<string> NamesOfMeasures
        {
            set
            {
                // Replaces every entry with an unmapped one; Table is TableRef(null) from the
                // MapEntry constructor rather than null.
                this.DataSource = new ObservableCollection<MapEntry>(value.Select(c => new MapEntry
                {
                    MeasureName = c
                }));
            }
        }

        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        public bool IsOk
        {
            get
            {
                return _errors.Count == 0;
            }
        }

        public ObservableCollection<KeyValuePair<int, string>> MapperCollection { get; private set; }
        /// <summary>
        /// The object as a whole never reports an error; validation works per field through the
        /// indexer, which returns null for a field without an error.
        /// </summary>
        public string Error { get { return string.Empty; } }
        public string this[string fieldName]
        {
            get
            {
                string result = null;
                if (_errors.ContainsKey(fieldName))
                {
                    result = _errors[fieldName];
                }
                return result;
            }
        }

        public int? CurrentMapperId
        {
            get
            {
                // Reads the current item of the default collection view, which any control bound
                // to MapperCollection shares, so the selection in the view decides the id. With no
                // current item the result is null; the placeholder entry gives 0.
                KeyValuePair<int, string>? mapperId = CollectionViewSource.GetDefaultView(MapperCollection)?.CurrentItem as KeyValuePair<int, string>?;
                return mapperId?.Key;
            }
        }

        public void AddMapper(int mapperId, string mapperName, bool select = true)
        {
            KeyValuePair<int, string> pair = new KeyValuePair<int, string>(mapperId, mapperName);
            MapperCollection.Add(pair);
            if (select)
                CollectionViewSource.GetDefaultView(MapperCollection)?.MoveCurrentTo(pair);
        }

        public void UpdateMapper(int mapperId, string mapperName)
        {
            KeyValuePair<int, string> pair = new KeyValuePair<int, string>(mapperId, mapperName);
            // The loop does not stop at the first match, so every entry with this key gets the new
            // name.
            for (int i = 0; i < MapperCollection.Count; ++i)
            {
                if (MapperCollection[i].Key == mapperId)
                {
                    MapperCollection[i] = pair;
                }
            }
        }

        /// <summary>
        /// Both steps are skipped when mapperId is null or 0, and each step also needs its callback
        /// to be set. Step 1 keeps the current measure names and their order and looks up each
        /// name's table id in the returned dictionary.
        /// </summary>
        public async Task LoadMapping(int dbId, int? mapperId)
        {
            // 1. load the mapping
            if (this.GetMappingAsyncFunc != null && mapperId != null && mapperId != 0)
            {
                var dict = await this.GetMappingAsyncFunc(dbId, mapperId.Value);

                var newMap = this.DataSource.Select(m =>
                {
                    TableRef tbl;

                    // A measure that is missing from the returned dictionary, or whose id matches
                    // no available table, gets TableRef(null). For example, {"Paid": 7} with table
                    // 7 present maps Paid to that table, while {"Paid": 9} with no table 9 leaves
                    // it unmapped.
                    if (!dict.ContainsKey(m.MeasureName)
                        || _idToTableRef == null
                        || !_idToTableRef.TryGetValue(dict[m.MeasureName], out tbl))
                    {
                        tbl = new TableRef(null);
                    }

                    return new MapEntry { MeasureName = m.MeasureName, Table = tbl };
                });

                // A new collection is assigned, so the view gets a single DataSource change
                // notification.
                DataSource = new ObservableCollection<MapEntry>(newMap);
            }

            // 2. load extra options
            if (this.GetMappingMeasureMapperOptionsAsyncFunc != null && mapperId != null && mapperId != 0)
            {
                // The boolean option the callback returns becomes TreatMissingDataAsZero.
                TreatMissingDataAsZero = await this.GetMappingMeasureMapperOptionsAsyncFunc(dbId, mapperId.Value);
            }
        }

        private async void SaveToFile()
        {
            try
            {
                var result = new Confirmation
                {
                    Content = new PickFileOptions
                    {
                        StartingFolder = Utilities.DataDir,
                        Filter = "Arius TOD Measure Mapper (*.atmm)|*.atmm",
                        IsSaving = true,
                        AddExtension = true,
                        DefaultExtension = ".atmm"
                    }
                };

                // Confirmed is read right after Raise, so this code relies on the handler
                // finishing the dialog before Raise returns.
                this.PickFile.Raise(result);

                if (result.Confirmed)
                {
                    // If the handler left Content as something other than a string, the path
                    // passed on is null.
                    SaveToFile(result.Content as string);
                }
            }
            catch (Exception ex)
            {
                ErrorNotify("Failed to Save Mapper to file.", ex);
            }
        }

        private void SaveToFile(string fileName)
        {
            var xmlSerializer = new XmlSerializer(typeof(DataSetDescriptor));

            var dsd = new DataSetDescriptor();
            dsd.TreatMissingDataAsZero = this.TreatMissingDataAsZero;
            // Each entry is written with its name, Incremental flag and table name; an unmapped
            // entry is written with a null Target.
            dsd.DataField = this.DataSource.Select(ds => new DataField
            {
                Name = ds.MeasureName,
                Incremental = ds.Incremental,
                Target = ds.Table?.TableName,
            }).ToArray();

            // FileMode.Create overwrites an existing file of the same name.
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (var writer = new StreamWriter(fs, System.Text.Encoding.UTF8))
            {
                xmlSerializer.Serialize(writer, dsd);
            }
        }

        private async void LoadFromFile()
        {
            try
            {
                var result = new Confirmation
                {
                    Content = new PickFileOptions
                    {
                        StartingFolder = Utilities.DataDir,
                        Filter = "Arius TOD Measure Mapper (*.atmm)|*.atmm",
                        IsSaving = false,
                        AddExtension = true,
                        DefaultExtension = ".atmm"
                    }
                };

                this.PickFile.Raise(result);

                if (result.Confirmed)
                {
                    LoadFromFile(result.Content as string);
                }
            }
            catch (Exception ex)
            {
                ErrorNotify("Failed to Load Mapper from file.", ex);
            }
        }

        private void LoadFromFile(string fileName)
        {
            var xmlSerializer = new XmlSerializer(typeof(DataSetDescriptor));
            // A null path or a file that does not exist returns quietly and leaves the mapping
            // unchanged.
            if (fileName == null || !File.Exists(fileName))
            {
                return;
            }

            using (var reader = new StringReader(File.ReadAllText(fileName, System.Text.Encoding.UTF8)))
            {
                var dsd = (DataSetDescriptor)xmlSerializer.Deserialize(reader);
                TreatMissingDataAsZero = dsd.TreatMissingDataAsZero;

                // Targets are resolved through the same name map the constructor uses. The
                // resulting dictionary uses the default case-sensitive comparer, and a measure
                // name that appears twice in the file makes it throw, which the caller reports.
                var newMap = dsd.DataField.Select(df =>
                {
                    TableRef tbl = null;
                    if (!string.IsNullOrWhiteSpace(df.Target))
                    {
                        this._tblMap.TryGetValue(df.Target, out tbl);
                    }

                    return new MapEntry
                    {
                        MeasureName = df.Name,
                        Table = tbl,
                        Incremental = df.Incremental
                    };
                })
                .ToDictionary(m => m.MeasureName, m => m);

                // The current measure list and its order are kept. A measure found in the file
                // takes the file's entry, a measure not in the file is cleared, and a file measure
                // not in the list is dropped. For example, current [A, B] with a file of [B→T1,
                // C→T2] gives [A unmapped, B→T1].
                var source =
                    DataSource
                    .Select(ds =>
                    {
                        if (newMap.TryGetValue(ds.MeasureName, out var me))
                        {
                            return me;
                        }
                        else
                        {
                            // The existing MapEntry object is changed in place before it goes into
                            // the new collection.
                            ds.Table = null;
                            return ds;
                        }
                    });

                DataSource = new ObservableCollection<MapEntry>(source);
            }
        }

        /// <summary>
        /// Needs Controller to be set. It initialises the controller's integration, reads the
        /// mappers of the selected workspace, and passes the current mapper id so that mapper can
        /// be preselected.
        /// </summary>
        private async Task<MeasureMappersViewModel> GetMappersFromDb()
        {
            await Controller.InitializeZentaBexIntegration();
            var mappers = await Controller.GetMeasureMappersFromDb(Controller.SelectedWorkspace.WorkspaceId);
            return new MeasureMappersViewModel(mappers, CurrentMapperId, Controller);
        }

        /// <summary>
        /// Saves the mapped measures (measure name to table id) as a new mapper, or over the
        /// mapper of the chosen name.
        /// </summary>
        private async void SaveToDb()
        {
            try
            {
                var mappers = await GetMappersFromDb();
                var request = new Confirmation { Title = "Save Measure Mapper", Content = mappers };
                SaveMapperToDbRequest.Raise(request);
                if (!request.Confirmed)
                {
                    return;
                }

                // Only entries whose table has a catalog item are saved, each as measure name to
                // table id; these are the ids that LoadMapping later resolves through
                // _idToTableRef.
                var mapping = DataSource.Where(e => e.Table?.CatalogItem != null).Select(e => new KeyValuePair<string, int>(e.MeasureName, e.Table.GetId())).ToList();
                var id = await Controller.UpdateMeasureMapperInDb(mappers.CurrentDatabaseId, mappers.CurrentMapperId, mappers.CurrentMapperName, mappers.CurrentMapperDescription, mapping, TreatMissingDataAsZero);
                // A mapper saved with no existing id is added to the list and selected; a mapper
                // that already had an id only has its name updated in the list.
                if (mappers.CurrentMapperId == null)
                    AddMapper(id, mappers.CurrentMapperName);
                else
                    UpdateMapper(id, mappers.CurrentMapperName);
            }
            catch (Exception ex)
            {
                ErrorNotify("Failed to Save Mapper to the database.", ex);
            }
        }

        private async void LoadFromDb()
        {
            try
            {
                var mappers = await GetMappersFromDb();
                var request = new Confirmation { Title = "Load Measure Mapper", Content = mappers };
                LoadMapperFromDbRequest.Raise(request);
                // Loading happens only when the dialog is confirmed with a mapper chosen; the
                // database and mapper chosen in the dialog are used, not the current selection.
                if (request.Confirmed && mappers.CurrentMapperId != null)
                {
                    await LoadMapping(mappers.CurrentDatabaseId, mappers.CurrentMapperId);
                }
            }
            catch (Exception ex)
            {
                ErrorNotify("Failed to Load Mapper from the database.", ex);
            }
        }

        private async void ErrorNotify(string context, Exception ex)
        {
            // The log gets the full exception text, while the user sees only the short context
            // message.
            ErrorHandler.Log($"{context}: {ex}");
            this.ErrorMessageRequest.Raise(new Notification { Title = "Error", Content = context });
        }

        private async void ClearMapping()
        {
            // Each existing entry's table is cleared in place, and the same entries are wrapped in
            // a new collection so the view refreshes.
            DataSource = new ObservableCollection<MapEntry>(DataSource.Select(ds =>
            {
                ds.Table = null;
                return ds;
            }));
        }
    }

    /// <summary>
    /// One row of the mapping: a measure name, its target table and an incremental flag. A new
    /// entry starts with TableRef(null) rather than null, so an unmapped entry can have either
    /// form; code that reads the mapping therefore checks both a null Table and a null CatalogItem.
    /// </summary>
    public class MapEntry
    {
        public MapEntry()
        {
            Table = new TableRef(null);
        }

        public string MeasureName { get; set; }
        public TableRef Table { get; set; }
        public bool Incremental { get; set; }
    }
}
