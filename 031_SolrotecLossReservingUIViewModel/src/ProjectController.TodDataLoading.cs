/*
 * Loads triangle data from the selected external data source into the project, and manages the
 * measure mapping and segment links that loading depends on. StartLoadingTriangles checks the
 * source, the mapping and the load permission, then fetches the source's record descriptor and
 * segments under a spinner. It asks the user which segments to load and, where the source has a
 * limit, how much, then builds a DataLoadRequest and hands the loaded data to a caller-supplied
 * action such as ReportLoadResults. MapMeasures merges the source's measures with the project's or
 * stored mapping and saves the confirmed result through StoreMeasureMapping, which is where
 * StartLoadingTriangles later reads it. SetTodSource links project segments to source segments,
 * and the Edm property keeps the data manager's connection changes wired to the data server
 * commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Prirebex.Model.Interface;
using ZentaBex.DesktopIntegration.Dtos;
using ZentaBex.DesktopIntegration.WebApi.Sdk;
using CommonServiceLocator;
using Microsoft.Win32;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.Services;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel.Interactions;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Belnevan.Client.Common;
using Solrotec.LossReserving.UI.Common.Helpers;
using Solrotec.Data;
using MessageBox = System.Windows.MessageBox;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectController : INotifyPropertyChanged, IDrillDownDataProvider
    {
        /// <summary>
        /// Builds a per-segment count summary of a load result and shows it. Each element of data
        /// is a set of (segment name, triangles) pairs; one set holding ("A", 3 triangles) gives
        /// "Triangles loaded:\nSegment A: 3 triangles loaded\n".
        /// </summary>
        private void ReportLoadResults(IEnumerable<Tuple<string, IEnumerable<Tuple<string, double, double>>>>[] data)
        {
            string message;
            try
            {
                StringBuilder sb = new StringBuilder("Triangles loaded:\n");
                // Counting enumerates each segment's triangles, so if producing them throws, the
                // catch below replaces the summary with the error text instead of letting it
                // escape.
                foreach (var segset in data)
                {
                    foreach (var seg in segset)
                    {
                        sb.AppendFormat("Segment {0}: {1} triangles loaded\n", seg.Item1, seg.Item2.Count());
                    }
                }
                message = sb.ToString();
            }
            catch (Exception ex)
            {
                message = "Cannot load data: " + ex.Message;
                ErrorHandler.Log(ex.ToString(), "ReportLoadResults");
            }

            // Runs after both outcomes, so the navigation icons and the two commands reflect the
            // project's data even when the summary could not be built.
            RefreshNavigationTableIcons();
            RefreshTrianglesCommand.RaiseCanExecuteChanged();
            ShowDataTypesCommand.RaiseCanExecuteChanged();


            var notification = new Notification
            {
                Title = "Triangles created"
            };
            var vm = new LongTextMessageBoxViewModel {Message = message};

            notification.Content = vm;
            // The summary travels as the content of a LongTextMessageBoxViewModel raised through
            // MiracleRequest.
            MiracleRequest.Raise(notification);
        }

        /// <summary>
        /// Publishes ReserveProDataChangedEvent with a null payload through the global event
        /// aggregator, so subscribers receive only the signal that data changed.
        /// </summary>
        private static void RefreshNavigationTableIcons()
        {
            // — refresh navigation table icons
            var eventAggregator = ServiceLocator.Current
                                                .GetInstance<IEventAggregator>();

            var reserveProDataChangedEvent = eventAggregator
                .GetEvent<ReserveProDataChangedEvent>();

            reserveProDataChangedEvent.Publish(null);
        }

        private void ClearDataStore()
        {
            try
            {
                // A failure here is shown in a message box; it is neither logged nor rethrown.
                Edm.Current.Reset();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot clear data: " + ex.Message, "Sorry", MessageBoxButton.OK);
            }
        }

        // — import EDM from MEF
        [Import(typeof(ExternalDataManager))]
        public ExternalDataManager Edm
        {
            get { return edm; }
            // Moves the PropertyChanged subscription from the old manager to the new one, so only
            // the current manager's IsConnected changes reach UpdateDataServerCommands. Assigning
            // the same instance does nothing and so never subscribes twice, and assigning null
            // just detaches.
            set
            {
                if (edm != value)
                {
                    if (edm != null)
                    {
                        edm.PropertyChanged -= ExternalDataManagerPropertyChanged;
                    }

                    edm = value;

                    if (edm != null)
                    {
                        edm.PropertyChanged += ExternalDataManagerPropertyChanged;
                    }

                    NotifyPropertyChanged("Edm");
                }
            }
        }

        private void ExternalDataManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes of the manager are ignored.
            if (e.PropertyName == "IsConnected")
            {
                UpdateDataServerCommands();
            }
        }

        /// <summary>
        /// Reads the manager's selection each time, so two reads separated by an await can return
        /// different sources if the selection changes.
        /// </summary>
        public DataSourceRef DataSourceRef => Edm.Selected;

        private async void StartLoadingTriangles(Action<IEnumerable<Tuple<string, IEnumerable<Tuple<string, double, double>>>>[]> action)
        {
            // Passing the project's stored reference lets the notice name the source the project
            // last used.
            if (DataSourceRef == null)
            {
                NotifyDataSourceNotAvailable(ProjectVM.DataSourceRef);
                return;
            }

            Func<Task<Notification>> notifyNoMapping = () => ReportErrorRequest.RaiseAsync(new Notification { Title = "Error", Content = "No mapping specified for the currently selected database.  Please click the 'Map Measures' button." });
            // Loading needs a mapping either on the project or saved for the source; with neither,
            // the user is pointed to Map Measures.
            if (!DataConfigurationStore.HasConfig(DataSourceRef) && (ProjectVM.MeasureMap == null || ProjectVM.MeasureMap.Count <= 0))
            {
                await notifyNoMapping();
                return;
            }

            // This config is read below only when the project map is empty, and past the guard
            // above that case means the store holds a config for this source.
            Solrotec.Data.Interfaces.DataSetDescriptor config = DataConfigurationStore.Get(DataSourceRef);

            try
            {
                // Permission is checked before any data is fetched; a Ref whose tail is not a
                // number makes this call throw, and the last catch reports it.
                if (!await IsAuthorizadToLoadDatafromTod())
                {
                    await ReportErrorRequest.RaiseAsync(new Notification { Title = "Error", Content = "You are not authorized to Load Data." });
                    return;
                }

                var dataConnectionVm = new DataConnectionViewModel(false);

                IStatDataSource ds;
                bool hasLimit;
                ConfiguredDataMapping mapConfig;

                // The spinner scope ends when the using block exits, including on the early return
                // for an empty mapping.
                using (await DialogService.StartSpinning())
                {
                    ds = Edm.Current;

                    // Both requests run concurrently; awaiting WhenAll rethrows a failure from
                    // either one.
                    Task<RecordDefinition> taskRecordDef = ds.FetchDataDescriptorAsync(DataSourceRef.Ref);
                    Task<IEnumerable<ISegmentRef>> taskProfiles = ds.FetchSegmentsAsync(DataSourceRef.Ref);
                    await Task.WhenAll(taskRecordDef, taskProfiles);

                    DataField[] dataFields;
                    bool treatMissingDataAsZero;
                    // The project's own map wins; otherwise the stored config is copied onto the
                    // project so later loads and Map Measures start from it.
                    if (ProjectVM.MeasureMap != null && ProjectVM.MeasureMap.Count > 0)
                    {
                        dataFields = ProjectVM.MeasureMap.ToArray();
                        treatMissingDataAsZero = ProjectVM.TreatMissingDataAsZero;
                    }
                    else
                    {
                        dataFields = config.DataField;
                        ProjectVM.MeasureMap = config.DataField;

                        treatMissingDataAsZero = config.TreatMissingDataAsZero;
                        ProjectVM.TreatMissingDataAsZero = config.TreatMissingDataAsZero;
                    }

                    hasLimit = await ds.HasLimit(DataSourceRef.Ref);
                    // This view model is built only to turn the fields into a table mapping
                    // through GetMapping; nothing raises it as a dialog here.
                    var dataMappingVm = new MapDataToTablesViewModel(dataFields, new InputTableVM { ProjectVM = ProjectVM }, hasLimit, treatMissingDataAsZero);
                    mapConfig = new ConfiguredDataMapping
                    {
                        Mapping = dataMappingVm.GetMapping(),
                        TreatMissingDataAsZero = dataMappingVm.TreatMissingDataAsZero
                    };
                    // A map whose measures resolve to no tables is treated the same as having no
                    // map at all.
                    if (mapConfig.Mapping.Count == 0)
                    {
                        await notifyNoMapping();
                        return;
                    }

                    RecordDefinition recordDefinition = await taskRecordDef;
                    var profiles = await taskProfiles;
                    // ConfigureAwait(true) keeps the continuation on the captured UI context,
                    // which the dialogs raised below rely on.
                    await dataConnectionVm.Queries.Load(recordDefinition.ClassFields, profiles).ConfigureAwait(true);
                }

                var result = await SelectSegmentsRequest.RaiseAsync(new Confirmation { Content = dataConnectionVm, Title = "Select segments to load" });

                // Declining the segment dialog ends the load silently, leaving the project
                // unchanged.
                if (!result.Confirmed)
                {
                    return;
                }

                int limit = 0;
                // Automated runs skip the prompt and keep the limit at 0; interactive runs must
                // confirm a value, whose content is cast straight to int.
                if (hasLimit && !ObjectManager.isFromAutomation)
                {
                    var confirmation = await GetLimitAmountRequest.RaiseAsync(new Confirmation());
                    if (!confirmation.Confirmed)
                    {
                        return;
                    }
                    limit = (int)confirmation.Content;
                }

                DataLoadRequest req = new DataLoadRequest
                {
                    Dimensions = dataConnectionVm.Queries.GetDimensions(),
                    Segments = dataConnectionVm.Queries.GetSelected().ToArray(),
                    Mapping = mapConfig.Mapping,
                    TreatMissingDataAsZero = mapConfig.TreatMissingDataAsZero,
                    AsOf = Edm.SelectedAsOfDate,
                    ProjectConfiguration = CurrentProjectConfig,
                    HasLimit = hasLimit,
                    Limit = limit
                };

                IEnumerable<Tuple<string, IEnumerable<Tuple<string, double, double>>>>[] data = await LoadTriangleData(ds, req, ProjectVM);

                // if an exception was not raised, update the Source Data server for the project
                ProjectVM.DataSourceRef = DataSourceRef.Ref;
                ProjectVM.SourceDataServer = ds.Id;

                // The action runs last, so it sees the project's updated source reference and
                // server.
                action(data);
            }
            catch (TaskCanceledException ex)
            {
                // Cancellation is reported as a warning and is not logged.
                HandleCancelNotification(ex);
            }
            catch (AggregateException ex)
            {
                // Aggregate failures go through ReportAsyncException; every other exception is
                // logged and shown by the catch below.
                ReportAsyncException("Cannot load triangles", ex);
            }
            catch (Exception ex)
            {
                ErrorHandler.Log(ex.ToString(), "StartLoadingTriangles");
                ShowErrorNotification("Cannot load triangles: " + ex.Message);
            }
        }

        /// <summary>
        /// Map Measures: shows the selected source's measures with the tables they load into (as
        /// last mapped for this project or source) and stores the confirmed mapping where
        /// StartLoadingTriangles reads it.
        /// </summary>
        private async void MapMeasures()
        {
            if (DataSourceRef == null)
            {
                NotifyDataSourceNotAvailable(ProjectVM.DataSourceRef);
                return;
            }

            try
            {
                var source = DataSourceRef;
                DataField[] fields;
                MapDataToTablesViewModel vm;
                bool hasLimit;
                using (await DialogService.StartSpinning())
                {
                    var ds = Edm.Current;
                    // The project map takes precedence over the stored config; with neither, an
                    // empty list means every measure starts unmapped.
                    var mapped = (ProjectVM.MeasureMap != null && ProjectVM.MeasureMap.Count > 0 ? ProjectVM.MeasureMap.ToArray()
                        : DataConfigurationStore.HasConfig(source) ? DataConfigurationStore.Get(source).DataField : null) ?? new DataField[0];
                    // Lists every measure in the source descriptor, carrying over the target of
                    // the same-named mapped entry. With descriptor fields Paid and Incurred and a
                    // mapped Paid→"Paid Losses", Paid keeps "Paid Losses" and Incurred gets no
                    // target; mapped names absent from the descriptor are dropped.
                    fields = ((await ds.FetchDataDescriptorAsync(source.Ref)).DataFields ?? new DataField[0])
                        .Select(f => new DataField { Name = f.Name, Incremental = f.Incremental, Target = mapped.FirstOrDefault(m => m.Name == f.Name)?.Target })
                        .ToArray();
                    hasLimit = await ds.HasLimit(source.Ref);
                    // Unlike the load path, this view model comes from NewMappingViewModel, so the
                    // dialog can fetch stored measure mappers.
                    vm = NewMappingViewModel(fields, new InputTableVM { ProjectVM = ProjectVM }, hasLimit, ProjectVM.TreatMissingDataAsZero);
                }

                var result = await ConfigureDataMappingRequest.RaiseAsync(new ConfigureDataMapping { Title = "Map Measures", Content = vm, Mapping = fields, HasLimit = hasLimit });
                // Cancelling leaves both the project and the store untouched.
                if (!result.Confirmed)
                {
                    return;
                }

                var configured = (ConfiguredDataMapping)result.Content;
                // Saves to the store and puts the same fields on the project, so both places the
                // load path checks agree.
                ProjectVM.MeasureMap = StoreMeasureMapping(source, fields, configured);
                ProjectVM.TreatMissingDataAsZero = configured.TreatMissingDataAsZero;
            }
            catch (Exception ex)
            {
                ErrorHandler.Log(ex.ToString(), "MapMeasures");
                ShowErrorNotification("Cannot map measures: " + ex.Message);
            }
        }

        /// <summary>
        /// The mapping window's view model, reading and saving measure mappers through this
        /// controller.
        /// </summary>
        public MapDataToTablesViewModel NewMappingViewModel(IEnumerable<DataField> fields, InputTableVM tables, bool hasLimit, bool treatMissingDataAsZero)
        {
            // Each lookup fetches the mapper from the database again on every call, then extracts
            // either its mapping or its treat-missing-as-zero option.
            return new MapDataToTablesViewModel(fields, tables, hasLimit, treatMissingDataAsZero)
            {
                Controller = this,
                GetMappingAsyncFunc = async (databaseId, mapperId) => GetMappingFromMapper(await GetMeasureMapperFromDb(databaseId, mapperId)),
                GetMappingMeasureMapperOptionsAsyncFunc = async (databaseId, mapperId) => GetTreatMissingDataAsZeroFromMapper(await GetMeasureMapperFromDb(databaseId, mapperId))
            };
        }

        /// <summary>
        /// Stores a confirmed mapping as the source's data configuration: each measure's Target is
        /// the name of the table it was mapped to (none when unmapped). Returns the fields stored.
        /// </summary>
        public DataField[] StoreMeasureMapping(DataSourceRef source, IEnumerable<DataField> fields, ConfiguredDataMapping mapping)
        {
            // Keeps the given fields' order; the mapping is looked up by measure name, so a
            // measure absent from it is stored with no target.
            var stored = fields.Select(f => new DataField
            {
                Name = f.Name,
                Incremental = f.Incremental,
                Target = mapping.Mapping.TryGetValue(f.Name, out var table) ? table.Name : null
            }).ToArray();
            // The descriptor takes the source's name and holds the same array instance that is
            // returned below.
            DataConfigurationStore.Set(source, new DataSetDescriptor { Name = source.Name, DataField = stored, TreatMissingDataAsZero = mapping.TreatMissingDataAsZero });
            return stored;
        }

        private void HandleCancelNotification(TaskCanceledException ex)
        {
            string message = "No data loaded: " + ex.Message;
            ReportWarningRequest.Raise(new Notification { Content = message});
        }

        /// <summary>
        /// Lets the user link the project's segments to segments of the selected source; on
        /// confirmation each link is committed and the project records the source.
        /// </summary>
        private async void SetTodSource()
        {
            if (DataSourceRef == null)
            {
                NotifyDataSourceNotAvailable(ProjectVM.DataSourceRef);
                return;
            }

            try
            {
            IStatDataSource ds;
            SelectToDSourceForSegmentsVM vm;

            using (await DialogService.StartSpinning())
            {
                ds = Edm.Current;
                Task<RecordDefinition> recordDef = ds.FetchDataDescriptorAsync(DataSourceRef.Ref);
                Task<IEnumerable<ISegmentRef>> profiles = ds.FetchSegmentsAsync(DataSourceRef.Ref);
                await Task.WhenAll(recordDef, profiles);

                // A fetched segment already linked to a project segment (QueryRef equal to
                // DataRef) has lazy loading switched off. The break ends the search over project
                // segments once one match is switched; a match that does not support lazy loading
                // lets the search continue with no effect. Result is already complete after
                // WhenAll.
                foreach (ISegmentRef profile in profiles.Result)
                {
                    foreach (Segment segment in ProjectVM.Segments)
                    {
                        if (segment.DataLink != null && segment.DataLink.QueryRef == profile.DataRef)
                        {
                            var lazyLoading = profile as ISupportLazyLoading;
                            if (lazyLoading != null)
                            {
                                lazyLoading.ShouldLazyLoad = false;
                                break;
                            }
                        }
                    }
                }

                var vmtarget = new DataConnectionViewModel(true);
                await vmtarget.Queries.Load((await recordDef).ClassFields, await profiles);

                vm = new SelectToDSourceForSegmentsVM(ProjectVM.OrderedSegments, vmtarget);
            }

            var result = await SelectToDSourceForSegmentsRequest.RaiseAsync(
                new Confirmation { Content = vm });

            if (result.Confirmed)
            {
                // The project's source reference is updated only after every TargetSegment has
                // committed without throwing.
                foreach (TargetSegment ts in vm.Segments)
                {
                    ts.Commit();
                }
                // if an exception was not raised, update the Source Data server for the project
                ProjectVM.DataSourceRef = DataSourceRef.Ref;
                ProjectVM.SourceDataServer = ds.Id;

                RefreshTrianglesCommand.RaiseCanExecuteChanged();
                ShowDataTypesCommand.RaiseCanExecuteChanged();
            }
            }
            catch (Exception ex)
            {
                ErrorHandler.Log(ex.ToString(), "SetTodSource");
                ShowErrorNotification("Cannot link data source: " + ex.Message);
            }
        }


        /// <summary>
        /// Reads the database number after the last '/' of the selected Ref: for
        /// ".../databases/42", LastIndexOf finds the final slash, +1 steps past it, and "42" parses
        /// to 42. With no slash, -1 becomes 0 and the whole Ref must be a number; int.Parse throws
        /// on anything else.
        /// </summary>
        public async Task<bool> IsAuthorizadToLoadDatafromTod()
        {
            int index = edm.Selected.Ref.LastIndexOf("/");
            index = index + 1;
            int todFactDatabase = int.Parse(edm.Selected.Ref.Substring(index));

            // Looks up that database at the manager's URL.
            TodFactDatabaseDto response = await GetTodFactDatabase(todFactDatabase, edm.URL);


            // The load permission is judged from the fetched database's Permissions list alone.
            return HasLoadDataFromTodPermission(response.Permissions);
        }
    }
}
