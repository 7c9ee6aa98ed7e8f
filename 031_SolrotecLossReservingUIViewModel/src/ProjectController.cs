/*
 * Connects the project controller to the enterprise server through ZentaBexFacade, and turns
 * project data stored as JSON strings into view-model objects. It reads the server table library
 * version, checks projects out, undoes check-outs, and gates those commands on the connection and
 * check-out state. It also edits segment dimensions and calculated segments, stores measure
 * mappers, and loads and saves collection sets. Navigation JSON is type-checked before it is
 * deserialized. Most members work on the shared ProjectVM and SelectedWorkspace, and some calls
 * depend on order: UpdateExternalFactorsLibraries must fill the libraries before
 * UpdateSegmentExternalFactorsSets resolves segment mappings by id. Batch script handling leaves
 * its result in BatchScriptParameter for a later command to read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models;
using Solrotec.LossReserving.UI.ViewModel.Export;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.ReservePro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Belnevan.Client.Common;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using ZentaBex.DesktopIntegration.Dtos;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectController : INotifyPropertyChanged, Prirebex.Model.Interface.IDrillDownDataProvider
    {
        #region Enterprise Methods

        #region Table library

        /// <summary>
        /// When workspaceId is null, the id of SelectedWorkspace is used, so SelectedWorkspace must
        /// be set in that case. The version argument is passed to the facade unchanged, including
        /// null.
        /// </summary>
        private Task<WorkspaceUdoDefinitionsDto> GetServerTableLibrary(int? workspaceId, int? version = null)
        {
            return ZentaBexFacade.LoadWorkspaceUdoDefinitions(workspaceId ?? SelectedWorkspace.WorkspaceId, version);
        }

        public void ApplyNewTableLibrary()
        {
        }

        private async Task UpdateLocalTableLibrary(int workspaceId)
        {
            // The facade call runs on the thread pool and is awaited here. Of the returned
            // definitions, only the Version number is kept, in ProjectVM.TableLibraryVersion.
            var udoDefinitions = await Task.Run(async () => await GetServerTableLibrary(workspaceId));

            ProjectVM.TableLibraryVersion = udoDefinitions.Version;
        }

        #endregion

        #region Project

        public async Task<bool> CheckOutProjectFromDatabase(int workspaceId, int projectId)
        {
            return await ZentaBexFacade.CheckOutProject(workspaceId, projectId);
        }

        /// <summary>
        /// Returns false when the server is not connected, there is no ProjectVM, or the selected
        /// workspace lacks table library permission. Otherwise saving is allowed for a project with
        /// Id 0 or one whose table library has changed.
        /// </summary>
        private bool CanSaveEnterpriseTableLibrary()
        {
            if (!this.EnterpriseServerConnected || this.ProjectVM == null || !HasTableLibraryPermission(SelectedWorkspace))
                return false;

            return ProjectVM.Id == 0 || ProjectVM.TableLibraryChanged;
        }

        public bool CanSaveAndCheckInProjectToDatabase()
        {
            return CanSaveAndCheckInProjectToDb;
        }

        /// <summary>
        /// Saving and checking in needs a connection, a loaded project and a check-out that belongs
        /// to the current user; a check-out by someone else does not qualify.
        /// </summary>
        public bool CanSaveAndCheckInProjectToDb
        {
            get { return EnterpriseServerConnected && HasProject && _project.IsProjectCheckedOutForCurrentUser(); }
        }

        public async Task<bool> UndoCheckOut(int workspaceId, int projectId)
        {
            return await ZentaBexFacade.UndoCheckOutProject(workspaceId, projectId);
        }

        /// <summary>
        /// Uses the current ProjectVM and SelectedWorkspace with no null check, so callers must
        /// make sure both are set.
        /// </summary>
        public async Task<bool> UndoCheckOut()
        {
            ProjectViewModel pvm = ProjectVM;
            int wid = SelectedWorkspace.WorkspaceId;

            return await ZentaBexFacade.UndoCheckOutProject(wid, pvm.Id);
        }

        /// <summary>
        /// Does nothing unless the descriptor exists and carries a ProjectId. The server undo runs
        /// first and the local interim project is deleted only after it succeeds. Any failure from
        /// either step ends as an error notification with the exception message.
        /// </summary>
        private async Task UndoCheckOut(InterimProjectFileDescriptor ipfd)
        {
            if (ipfd == null || !ipfd.ProjectId.HasValue)
                return;

            try
            {
                // ThrowOnFalse turns a false result into an exception, so ExecuteTask closes the
                // progress task with the failure text and the deletion step below is skipped.
                await this.ExecuteTask(async () =>
                {
                    bool rc = await this.ZentaBexFacade.UndoCheckOutProject(ipfd.WorkspaceId, ipfd.ProjectId.Value);
                    return this.ThrowOnFalse(rc);
                }, "Undoing project checkout...", "Project check out undone", "Failed to undo project check out");

                await this.ExecuteTask(async () =>
                {
                    bool rc = await ZentaBexFacade.DeleteInterimProject(ipfd);
                    return this.ThrowOnFalse(rc);
                }, "Deleting local project", "Local project deleted", "Failed to delete local project");
            }
            catch (Exception e)
            {
                ShowErrorNotification(e.Message);
            }
        }

        /// <summary>
        /// Returns rc unchanged when it is true, so the call can be the return value of an
        /// ExecuteTask lambda; a false rc raises an exception carrying the message, which defaults
        /// to "Failed".
        /// </summary>
        private bool ThrowOnFalse(bool rc, string message = "Failed")
        {
            if (!rc)
                throw new Exception(message);

            return rc;
        }

        /// <summary>
        /// Wraps an async action in a progress task created by CreateNewTask. The task is started
        /// and given workingMessage inside ExecuteAsync, and the action runs on the thread pool.
        /// The task is then closed with doneMessage, or with failedMessage when anything throws.
        /// The exception is rethrown, so callers still see the failure and can stop any later
        /// steps.
        /// </summary>
        private async Task<TResult> ExecuteTask<TResult>(Func<Task<TResult>> action, string workingMessage,
            string doneMessage, string failedMessage)
        {
            var task = CreateNewTask();

            try
            {
                TResult rc = await task.ExecuteAsync(async () =>
                {
                    task.AsyncStart();
                    task.Status = workingMessage;
                    // The Task.Run overload that takes a Func<Task<TResult>> unwraps the inner
                    // task, so this awaits the action's own result rather than a nested task.
                    return await Task.Run(action);
                }, false);

                task.Close(doneMessage);

                return rc;
            }
            catch
            {
                task.Close(failedMessage);
                throw;
            }
        }

        /// <summary>
        /// Undoes the check-out on the server, then deletes the local interim project. Returns false when nothing was attempted, when the user cancels, or
        /// when the server undo fails. Returns true once the server undo succeeded, even if the
        /// second step fails, because the check-out is already gone at that point.
        /// </summary>
        public async Task<bool> UndoCheckOutProject(bool displayConfirmation = true, bool closeProject = true)
        {
            // The project is captured once, so both server calls and the interim descriptor refer
            // to the same view model across the awaits below.
            var projectViewModel = ProjectVM;

            if (projectViewModel == null)
            {
                return false;
            }

            if (SelectedWorkspace == null)
            {
                return false;
            }

            bool taskFailed = false;

            bool result = false;

            if (displayConfirmation)
            {
                var confirmation = new Confirmation
                {
                    Title = "Confirm Undo Check Out",
                    Content = "This action will discard the latest copy of this project saved locally." + Environment.NewLine + "Do you wish to continue?"
                };

                // Confirmed is read straight after Raise. If it is not set, it stays false and the
                // method returns false without touching the server.
                UndoProjectCheckOutConformationRequest.Raise(confirmation);

                if (!confirmation.Confirmed)
                {
                    return false;
                }
            }


            var task = CreateNewTask();

            // Undo check out
            try
            {
                // An exception from the facade is logged and then handled like a false result by
                // the check below; result stays false in that case.
                result = await task.ExecuteAsync(async () =>
                {
                    return await ZentaBexFacade.UndoCheckOutProject(SelectedWorkspace.WorkspaceId, projectViewModel.Id);

                }, false);


                task.Close(result ? "Project check out undone" : "Failed to undo project check out");
            }
            catch (Exception exc)
            {
                ErrorHandler.Log("Failed to undo project check out", exc, nameof(UndoCheckOutProject));
                task.Close("Failed to undo project check out");
            }

            // When the server undo fails, the local interim project is left in place, the commands
            // are refreshed so their enabled states match, and false is returned.
            if (taskFailed || !result)
            {
                UndoProjectCheckOutFailedNotificationRequest.Raise(
                    new Notification
                    {
                        Content = "Failed to undo project check out in database.",
                        Title = "Error"
                    });

                UpdateCommands();

                return false;
            }

            // Delete local interim project
            task = CreateNewTask();

            // Reached only after the server undo succeeded. The deletion uses the Descriptor of
            // the captured view model, not the current ProjectVM.
            try
            {
                result = await task.ExecuteAsync(async () =>
                {
                    return await ZentaBexFacade.DeleteInterimProject(projectViewModel.Descriptor);

                }, false);

                task.Close(result ? "Interim project deleted" : "Failed to delete interim project");
            }
            catch (Exception exc)
            {
                // Setting result to false sends an exception down the same path as a false return
                // from the facade: a notification, then an early return.
                result = false;

                task.Close("Project check out undone but failed to delete interim project");

                ErrorHandler.Log(
                    "Project check out undone but failed to delete interim project",
                    exc,

                    nameof(UndoCheckOutProject));
            }

            // When deletion fails, the project stays open and ProjectVM is not cleared. Only the
            // success path below closes it.
            if (!result)
            {
                DeleteInterimProjectFailedNotificationRequest.Raise(
                    new Notification
                    {
                        Content =
                            "Undo check out succeeded but the interim project file was not deleted.",
                        Title = "Error"
                    });

                UpdateCommands();

                return true;

            }

            // The project is closed when closeProject is true, or when the call does not come from
            // automation. For example, closeProject = false with isFromAutomation = false still
            // closes it, so only an automation caller passing false keeps the project open.
            if (closeProject || !ObjectManager.isFromAutomation)
            {
                //close Project
                ProjectVM.CloseProject();
                ProjectVM = null;
            }


            UpdateCommands();

            return true;

        }

        /// <summary>
        /// Any check-out is enough here, unlike CanSaveAndCheckInProjectToDb, which requires a
        /// check-out by the current user.
        /// </summary>
        public bool CanUndoCheckOutProject()
        {
            if (!EnterpriseServerConnected || !HasProject)
            {
                return false;
            }

            return this._project.IsProjectCheckedOut();
        }

        /// <summary>
        /// The first time it runs for a project, this initializes the project's dimensions and
        /// every segment's dimension values. It then shows a dialog over the ordered segments and,
        /// only on confirmation, writes the edited values back into each segment.
        /// </summary>
        private async void ShowDimensions()
        {
            ProjectViewModel pvm = ProjectVM;

            if (pvm == null)
            {
                return;
            }

            if (pvm.HasInitializedDimensions == false)
            {
                pvm.InitializeDimensions(this);

                foreach (var segment in pvm.Segments)
                {
                    segment.InititalizeDimensionsValues();
                }
            }

            // This one list feeds both the dialog and the write-back loop, so SegmentDimensions[i]
            // in the dialog's result lines up with orderedSegments[i]. Reordering either side
            // would assign values to the wrong segment.
            List<Segment> orderedSegments = ProjectVM.OrderedSegments.ToList();

            var dimensionsValues = new SegmentsDimensionsValuesViewModel(pvm.Dimensions, orderedSegments);

            var confirmation = new Confirmation { Content = dimensionsValues, Title = "Segments Dimensions Values" };

            OpenSegmentsDimensionsWindowRequest.Raise(confirmation);

            if (!confirmation.Confirmed)
            {
                return;
            }

            for (int i = 0; i < orderedSegments.Count; i++)
            {
                var segment = orderedSegments[i];
                var dimInfo = dimensionsValues.SegmentDimensions[i];

                // Each segment's DimensionInfo is cleared and then rebuilt from every dimension
                // name in the dialog. A dimension missing from the dialog's list therefore does
                // not survive on the segment.
                segment.DimensionInfo.Clear();

                for (int di = 0; di < dimensionsValues.Dimensions.Count; di++)
                {
                    string dimensionName = dimensionsValues.Dimensions[di];
                    segment.DimensionInfo.Define(dimensionName, dimInfo[dimensionName]);
                }
            }
        }

        /// <summary>
        /// The dialog needs segments, plus either a server connection or a check-out held by the
        /// current user.
        /// </summary>
        private bool CanShowDimensions()
        {
            return HasSegments && (EnterpriseServerConnected || this._project.IsProjectCheckedOutForCurrentUser());
        }

        /// <summary>
        /// Makes the current segment a sum or difference of the other segments (or, unticked, an
        /// ordinary segment again) and recalculates it.
        /// </summary>
        private void DefineCalculatedSegment()
        {
            var pvm = ProjectVM;
            var segment = pvm?.CurrentLOB;
            if (segment == null)
                return;

            // The current segment is left out of the choices, so it cannot be defined in terms of
            // itself.
            var others = pvm.OrderedSegments.Where(s => s != segment).Cast<ISegmentDescriptor>().ToList();
            var configuration = new CalculatedSegmentConfigurationViewModel(pvm.ObjectDefinitionManager, others, segment.CalculatedSegmentDefinition);
            var confirmation = new Confirmation { Content = configuration, Title = $"Calculated Segment '{segment.Name}'" };

            DefineCalculatedSegmentRequest.Raise(confirmation);

            if (!confirmation.Confirmed)
                return;

            // The new definition is stored even when the recalculation command cannot run; in that
            // case the segment is not recalculated here.
            segment.CalculatedSegmentDefinition = configuration.GetDefinition();
            if (pvm.RecalculateSegmentCommand.CanExecute(null))
                pvm.RecalculateSegmentCommand.Execute(null);
        }

        /// <summary>
        /// Rebuilds ProjectVM.Dimensions from the workspace's dimensions JSON: system names first,
        /// then user-defined names, skipping blank entries. For example, System ["Region", ""] and
        /// UserDefined ["Broker"] give Region, Broker. Afterwards every segment's values are
        /// reinitialized and HasInitializedDimensions is set, so ShowDimensions does not initialize
        /// them again.
        /// </summary>
        private void UpdateProjectDimensions()
        {
            ProjectViewModel pvm = ProjectVM;

            if (pvm == null)
            {
                return;
            }

            DimensionsDto dims = JsonConvert.DeserializeObject<DimensionsDto>(SelectedWorkspace.WorkspaceDimensions);

            pvm.Dimensions.Clear();

            foreach (string name in dims.System)
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    pvm.Dimensions.Add(name);
                }
            }

            foreach (string name in dims.UserDefined)
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    pvm.Dimensions.Add(name);
                }
            }

            foreach (var segment in pvm.Segments)
            {
                segment.InititalizeDimensionsValues();
            }

            pvm.HasInitializedDimensions = true;
        }
        #endregion

        #region General
        /// <summary>
        /// A project counts as an enterprise project when it exists and has a non-zero Id. Id 0 is
        /// the value CanSaveEnterpriseTableLibrary treats as a project not yet saved.
        /// </summary>
        public bool HasEnterpriseProject
        {
            get
            {
                return IsEnterpriseProject(ProjectVM);
            }
        }

        private bool IsEnterpriseProject(ProjectViewModel pvm)
        {
            return pvm != null && pvm.Id != 0;
        }

        /// <summary>
        /// The change notification is raised only when the value actually changes, so setting the
        /// same value again causes no UI refresh.
        /// </summary>
        public bool EnterpriseServerConnected
        {
            get
            {
                return _enterpriseServerConnected;
            }

            set
            {
                if (_enterpriseServerConnected != value)
                {
                    _enterpriseServerConnected = value;
                    NotifyPropertyChanged("EnterpriseServerConnected");
                }
            }
        }



        /// <summary>
        /// A loaded project counts as interim when it is checked out by anyone or opened in
        /// read-only mode.
        /// </summary>
        public bool IsInterimProject
        {
            get
            {
                if (!HasProject)
                    return false;

                return this._project.IsProjectCheckedOut() || this._project.IsReadOnlyMode();
            }
        }
        #endregion

        #region Measure Mappers

        /// <summary>
        /// Passing a null mapperId makes UpdateMeasureMapperInDb create a new mapper and return the
        /// id the server assigns.
        /// </summary>
        public async Task<int> CreateNewMeasureMapperInDb(int databaseId, string name, string description, IEnumerable<KeyValuePair<string, int>> mapping, bool treatMissingDataAsZero)
        {
            return await this.UpdateMeasureMapperInDb(databaseId, null, name, description, mapping, treatMissingDataAsZero);
        }

        /// <summary>
        /// Each mapping pair becomes one entry, every entry gets the same treatMissingDataAsZero
        /// flag, and the array is stored as JSON in Mapping. For example, {Paid: 12, Incurred: 15}
        /// with true gives two entries, both flagged true. A null mapperId creates the mapper and
        /// returns its new id; otherwise the existing mapper is updated and mapperId is returned
        /// unchanged.
        /// </summary>
        public async Task<int> UpdateMeasureMapperInDb(int databaseId, int? mapperId, string name, string description, IEnumerable<KeyValuePair<string, int>> mapping, bool treatMissingDataAsZero)
        {
            MeasureMapEntry[] entries = mapping
                .Select(kvp => new MeasureMapEntry() { MeasureName = kvp.Key, TableId = kvp.Value, TreatMissingDataAsZero = treatMissingDataAsZero })
                .ToArray();

            MeasureMapperDTO dto = new MeasureMapperDTO()
            {
                Name = name,
                Description = description,
                Mapping = JsonConvert.SerializeObject(entries)
            };
            if (mapperId == null)
            {
                int newId = await this.ZentaBexFacade.CreateNewMeasureMapper(databaseId, dto);
                mapperId = newId;
            }
            else
            {
                await this.ZentaBexFacade.UpdateMeasureMapper(databaseId, mapperId.Value, dto);
            }
            return mapperId.Value;
        }

        public async Task<IEnumerable<MeasureMapperDTO>> GetMeasureMappersFromDb(int databaseId)
        {
            return await this.ZentaBexFacade.GetMeasureMappers(databaseId);
        }

        public async Task<MeasureMapperDTO> GetMeasureMapperFromDb(int databaseId, int mapperId)
        {
            return await this.ZentaBexFacade.GetMeasureMapper(databaseId, mapperId);
        }

        /// <summary>
        /// Turns the stored JSON back into a name-to-table-id map. ToDictionary throws if two
        /// entries share a MeasureName.
        /// </summary>
        public IDictionary<string, int> GetMappingFromMapper(MeasureMapperDTO dto)
        {
            MeasureMapEntry[] entries = JsonConvert.DeserializeObject<MeasureMapEntry[]>(dto.Mapping);
            IDictionary<string, int> map = entries.ToDictionary(e => e.MeasureName, e => e.TableId);
            return map;
        }

        /// <summary>
        /// Mappers written by UpdateMeasureMapperInDb carry one flag on every entry, so the first
        /// entry stands for all of them. An empty mapping gives false.
        /// </summary>
        public bool GetTreatMissingDataAsZeroFromMapper(MeasureMapperDTO dto)
        {
            MeasureMapEntry[] entries = JsonConvert.DeserializeObject<MeasureMapEntry[]>(dto.Mapping);
            if (entries.Length == 0)
            {
                return false;
            }
            return entries[0].TreatMissingDataAsZero;
        }

        #endregion
        #endregion

        #region UI Support
        /// <summary>
        /// Any failure while building the JSON leaves NavigationDefinition as an empty string
        /// instead of passing the exception to the caller.
        /// </summary>
        protected void SaveNavigationDefinitionsAsString(ProjectViewModel projectViewModel)
        {
            try
            {
                string json = GetNavigationDefinitionAsString();

                projectViewModel.NavigationDefinition = json;
            }
            catch (Exception)
            {
                projectViewModel.NavigationDefinition = string.Empty;
            }
        }

        /// <summary>
        /// A token counts as existing when XEngine returns a source table for its id.
        /// </summary>
        public bool UdoExists(RPToken token)
        {
            XEngine.GetDataObjectType(token.Id);
            var source = XEngine.GetSourceTable(token.Id);
            if (source != null)
                return true;

            return false;
        }
        /// <summary>
        /// For each composite, keeps the elements whose token is not an RPToken, or is an RPToken
        /// that is not user-defined, or is a user-defined one that UdoExists confirms. Kept
        /// elements stay in their order. The loop walks a copied list and then clears and refills
        /// Composites, so the collection is never changed while it is being read.
        /// </summary>
        public void RemoveNonExistingUdosfromComposites(List<Composite> composites)
        {
            foreach (Composite composite in composites)
            {
                ObservableCollection<ICompositeElement> elements = new ObservableCollection<ICompositeElement>();
                foreach (ICompositeElement element in composite.Composites.ToList<ICompositeElement>())
                {
                    if (element.Token is RPToken)
                    {
                        var elementToken = element.Token;
                        if (!XEngine.IsUserDefined(elementToken.Id))
                        {
                            elements.Add(element);
                        }
                        else if (UdoExists((RPToken)elementToken))
                        {
                            elements.Add(element);
                        }

                    }
                    else
                    {
                        elements.Add(element);
                    }
                }
                composite.Composites.Clear();
                composite.Composites.AddRange(elements.ToList());
            }
        }

        /// <summary>
        /// The JSON uses camel-case names and may carry $type hints, because TypeNameHandling.Auto
        /// lets the deserializer create the type named in the JSON. If the definition deserializes
        /// to null, the existing tree and composites are left as they are. Otherwise the cloned
        /// tree replaces the root of the Navigation export object, and the composites, with missing
        /// Udos removed, replace ProjectVM's composites.
        /// </summary>
        protected void UpdateNavigationDefinitions(ProjectViewModel projectViewModel)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                TypeNameHandling = TypeNameHandling.Auto
            };

            // This check must come before DeserializeObject. It throws on any $type outside the
            // navigation model, so such JSON never reaches the deserializer.
            EnsureNavigationModelTypes(projectViewModel.NavigationDefinition);

            ZentaBex.Integration.Models.Navigation navigation = JsonConvert.DeserializeObject<ZentaBex.Integration.Models.Navigation>(projectViewModel.NavigationDefinition, settings);

            if (navigation == null)
                return;

            var navigationRoot = CloneNavigationTree(navigation.NavigationTree);
            var myExportVM = (UI.ViewModel.VM.Navigation)ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.Navigation);

            myExportVM.NavigationRoot = navigationRoot;

            var composites = CloneNavigationCompositesList(navigation.Composites);

            RemoveNonExistingUdosfromComposites(composites);

            projectViewModel.Composites.AllComposites = composites;
        }

        /// <summary>
        /// Empty or whitespace JSON, or JSON whose root is a plain value rather than an object or
        /// array, is not checked. Otherwise every $type property at any depth must name a type that
        /// Type.GetType can resolve and that passes IsNavigationModelType; a name that cannot be
        /// resolved is rejected as well.
        /// </summary>
        private static void EnsureNavigationModelTypes(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return;

            var container = JToken.Parse(json) as JContainer;
            if (container == null)
                return;

            foreach (var property in container.Descendants().OfType<JProperty>().Where(p => p.Name == "$type").ToList())
            {
                var type = Type.GetType(property.Value.ToString(), false);
                if (type == null || !IsNavigationModelType(type))
                    throw new JsonSerializationException("Unexpected type in navigation definition: " + property.Value);
            }
        }

        /// <summary>
        /// Arrays are judged by their element type. Generic types must come from the navigation
        /// model assembly or the core library, and every type argument must pass too. Any other
        /// type must be in the model assembly, a primitive, or string. For example, a List of a
        /// model type passes, while DateTime or decimal is rejected because neither is primitive.
        /// </summary>
        private static bool IsNavigationModelType(Type type)
        {
            var modelAssembly = typeof(ZentaBex.Integration.Models.Navigation).Assembly;

            if (type.IsArray)
                return IsNavigationModelType(type.GetElementType());

            if (type.IsGenericType)
                return (type.Assembly == modelAssembly || type.Assembly == typeof(object).Assembly)
                    && type.GetGenericArguments().All(IsNavigationModelType);

            return type.Assembly == modelAssembly || type.IsPrimitive || type == typeof(string);
        }

        #region Collection sets

        public ICommand LoadCollectionViewCommand => _loadCollectionViewCommand;

        public object FolderCollectionViewModel { get; set; }

        [Import]
        public CollectionViewFileAccessHelper CollectionViewFileAccessHelper { get; set; }

        /// <summary>
        /// The helper returns the chosen collection set JSON; an empty or whitespace result does
        /// nothing. After confirmation, the JSON becomes ProjectVM's NavigationDefinition and is
        /// parsed. The new navigation root and composites are then pushed into the folder view
        /// model and the Composite_Views object, and the composite manager is invalidated. Any
        /// exception, including a rejected $type, is logged and reported to the user.
        /// </summary>
        public async Task LoadCollectionView()
        {
            try
            {
                var collectionSetJson = await this.CollectionViewFileAccessHelper.LoadCollectionView(this);

                if (!string.IsNullOrWhiteSpace(collectionSetJson))
                {
                    var confirmation = new Confirmation
                    {
                        Title = "Load Collection Set",
                        Content = "Warning: The incoming Collection Set will replace all existing collections in this file. Consider saving a copy of the current Collection Set before loading a new one. " + Environment.NewLine + Environment.NewLine + "Do you wish to continue?"
                    };

                    ContinueLoadingCollectionSetConfirmationRequest.Raise(confirmation);

                    if (!confirmation.Confirmed)
                    {
                        return;
                    }

                    Telemetry?.TrackEvent("AriusDesktop.Load Collection Set From File");

                    // NavigationDefinition is assigned first because UpdateNavigationDefinitions
                    // reads the JSON from that property rather than taking it as an argument.
                    ProjectVM.NavigationDefinition = collectionSetJson;
                    UpdateNavigationDefinitions(ProjectVM);
                    var myExportVM = (UI.ViewModel.VM.Navigation)ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.Navigation);

                    ((Navigation.FolderCollectionViewModel)this.FolderCollectionViewModel).SourceData = myExportVM.NavigationRoot;
                    ((CompositeVMData)ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.Composite_Views)).AllComposites = ProjectVM.Composites.AllComposites;
                    InvalidateCompositeManager();
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.Log("Failed to load collection set", exc, nameof(LoadCollectionView));
                ReportErrorRequest.Raise(new Notification { Content = "Failed to load collection set.", Title = "Error" });
            }
        }

        /// <summary>
        /// Loading is always allowed; the only guard is the confirmation inside LoadCollectionView.
        /// </summary>
        private bool CanLoadCollectionView()
        {
            return true;
        }

        public ICommand SaveCollectionViewCommand => _saveCollectionViewCommand;

        /// <summary>
        /// Writes the current navigation definition, serialized by GetNavigationDefinitionAsString,
        /// through the file helper. A failure in either step is logged and reported, not rethrown.
        /// </summary>
        public async Task SaveCollectionView()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop.Save Collection Set To File");

                string json = GetNavigationDefinitionAsString();

                await this.CollectionViewFileAccessHelper.SaveCollectionView(this, json);
            }
            catch (Exception exc)
            {
                ErrorHandler.Log("Failed to save collection set", exc, nameof(SaveCollectionView));
                ReportErrorRequest.Raise(new Notification { Content = "Failed to save collection set.", Title = "Error" });
            }
        }

        private bool CanSaveCollectionView()
        {
            return true;
        }
        #endregion Collection sets

        #region HistoricalFactors

        /// <summary>
        /// Converts the stored historical factors JSON into model libraries and replaces
        /// ProjectVM's dictionary with the one built from them. If the JSON deserializes to null,
        /// the existing dictionary is left unchanged.
        /// </summary>
        public void UpdateHistoricalFactors(ProjectViewModel projectViewModel)
        {
            var historicalFactorsLibrariesFromJson =
                JsonConvert.DeserializeObject<IEnumerable<ZentaBex.Integration.Models.HistoricalFactorsLibrary>>(projectViewModel.HistoricalFactorsLibrariesAsString);

            if (historicalFactorsLibrariesFromJson == null)
            {
                return;
            }

            var historicalFactorsLibraries = new List<Model.HistoricalFactorsLibrary>();

            foreach (var historicalFactorsLibrary in historicalFactorsLibrariesFromJson)
            {
                var converted = new Model.HistoricalFactorsLibrary
                {
                    Display = historicalFactorsLibrary.Display,
                    Name = historicalFactorsLibrary.Name,
                    ValuationDate = historicalFactorsLibrary.ValuationDate,
                    SdfType = historicalFactorsLibrary.SdfType,
                    Comments = historicalFactorsLibrary.Comments,
                    FirstPeriod = historicalFactorsLibrary.FirstPeriod,
                    NumberOfPeriods = historicalFactorsLibrary.NumberOfPeriods,
                    PeriodName = historicalFactorsLibrary.PeriodName
                };

                // Interpolate is copied only when the source has a value, so a missing one keeps
                // whatever default the model object starts with.
                if (historicalFactorsLibrary.Interpolate.HasValue)
                {
                    converted.Interpolate = historicalFactorsLibrary.Interpolate;
                }

                historicalFactorsLibraries.Add(converted);
            }

            var historicalFactorsLibraryDictionary =
                projectViewModel.LoadHistoricalFactorsLibrariesFromList(historicalFactorsLibraries);

            projectViewModel.HistoricalFactorsLibraryDictionary = historicalFactorsLibraryDictionary;
        }

        #endregion HistoricalFactors

        #region External factors library

        /// <summary>
        /// Rebuilds each stored external factors library with its sets. Each set is constructed
        /// with its parent library, and the libraries are appended to
        /// ProjectVM.ExternalFactorsLibraries without clearing it first. Blank JSON does nothing.
        /// This must run before UpdateSegmentExternalFactorsSets, which looks libraries up by id in
        /// that collection.
        /// </summary>
        public void UpdateExternalFactorsLibraries(ProjectViewModel projectViewModel)
        {
            if (string.IsNullOrWhiteSpace(projectViewModel.ExternalFactorsLibrariesAsString))
            {
                return;
            }

            var externalFactorsLibraries = JsonConvert.DeserializeObject<IEnumerable<ZentaBex.Integration.Models.ExternalFactorsLibrary>>(
                projectViewModel.ExternalFactorsLibrariesAsString).ToList();

            foreach (var externalFactorsLibrary in externalFactorsLibraries)
            {
                var convertedExternalFactorsLibrary = new Model.ExternalFactorsLibrary
                {
                    Comments = externalFactorsLibrary.Comments,
                    CreatedBy = externalFactorsLibrary.CreatedBy,
                    CreatedOn = externalFactorsLibrary.CreatedOn,
                    Id = externalFactorsLibrary.Id,
                    LastModifiedBy = externalFactorsLibrary.LastModifiedBy,
                    LastModifiedOn = externalFactorsLibrary.LastModifiedOn,
                    Name = externalFactorsLibrary.Name,
                    SourceFile = externalFactorsLibrary.SourceFile
                };

                foreach (var externalFactorsSet in externalFactorsLibrary.ExternalFactorsSets)
                {
                    var convertedExternalFactorsSet = new Model.ExternalFactorsSet(convertedExternalFactorsLibrary)
                    {
                        ExhibitName = externalFactorsSet.ExhibitName,
                        FirstPeriod = externalFactorsSet.FirstPeriod,
                        Id = externalFactorsSet.Id,
                        Name = externalFactorsSet.Name,
                        PeriodLength = externalFactorsSet.PeriodLength,
                        Interpolate = externalFactorsSet.Interpolate
                    };

                    var convertedExternalFactors = new Model.ExternalFactors()
                    {
                        Id = externalFactorsSet.ExternalFactors.Id,
                        ExternalFactorsValues = externalFactorsSet.ExternalFactors.ExternalFactorsValues
                    };

                    convertedExternalFactorsSet.ExternalFactors = convertedExternalFactors;

                    convertedExternalFactorsLibrary.ExternalFactorsSets.Add(convertedExternalFactorsSet);
                }

                projectViewModel.ExternalFactorsLibraries.Add(convertedExternalFactorsLibrary);
            }
        }

        /// <summary>
        /// Matches each stored mapping to a segment by UID and links the sets found by library id
        /// and then set id. Mappings whose library or set id is not found are skipped without
        /// error.
        /// </summary>
        public void UpdateSegmentExternalFactorsSets(ProjectViewModel projectViewModel)
        {
            if (string.IsNullOrWhiteSpace(projectViewModel.SegmentExternalFactorsSetsAsString))
            {
                return;
            }

            var segmentExternalFactorsSets =
                JsonConvert.DeserializeObject<IEnumerable<SegmentExternalFactorsSets>>(projectViewModel.SegmentExternalFactorsSetsAsString)
                    .ToList();

            foreach (var segmentExternalFactorsSetsMapping in segmentExternalFactorsSets)
            {
                var segment = projectViewModel.Segments.FirstOrDefault(s => s.UID == segmentExternalFactorsSetsMapping.SegmentUid);

                foreach (var mapping in segmentExternalFactorsSetsMapping.Mappings)
                {
                    var libraryId = mapping.LibraryId;
                    var library = projectViewModel.LookUpExternalFactorsLibraryById(libraryId);
                    if (library != null)
                    {
                        var setId = mapping.ExternalFactorsSetId;
                        var setById = library.LookUpExternalFactorsSet(setId);
                        if (setById != null)
                        {
                            segment.ExternalFactorsSets.Add(setById);
                        }
                    }
                }
            }
        }
        #endregion External factors library

        #region Batch Script Commands


        public async Task<BatchScriptDto> GetBatchScript(int workspaceId, int batchScriptId)
        {
            return await this.ZentaBexFacade.GetBatchScript(workspaceId, batchScriptId);
        }
        public object BatchScriptParameter { get; set; }

        /// <summary>
        /// Builds a case-insensitive name-to-value map, and an empty one for null input. When names
        /// repeat, the later value wins and the first spelling of the key is kept. For example,
        /// Segment = A followed by segment = B gives {Segment: B}.
        /// </summary>
        private IDictionary<string, object> AsDictionary(List<BatchScriptParameterDTO> parameters)
        {
            var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            if (parameters != null)
            {
                foreach (var p in parameters)
                {
                    result[p.Name] = p.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// BatchScriptParameter is cleared first, so null parameters or an unlisted commandId leave
        /// it null. Ids 4 and 5 share the number-of-periods parser. Ids 13 and 14 share the segment
        /// selection builder, the only one given the dictionary form of the parameters; every other
        /// builder takes the list.
        /// </summary>
        public void PrepareBatchScriptCommandParameters(int commandId, List<BatchScriptParameterDTO> parameters)
        {
            this.BatchScriptParameter = null;

            if (parameters == null)
                return;

            switch (commandId)
            {
                case 1:
                    var appendEvaluationParameters = this.GetAppendEvaluationParameters(parameters);
                    this.BatchScriptParameter = appendEvaluationParameters;
                    break;

                case 4: // collapse by quarter
                    var CollapseByQuarterCommandParameters = this.GetNumberOfPeriodsParameter(parameters);
                    this.BatchScriptParameter = CollapseByQuarterCommandParameters;
                    break;

                case 5: // Expand By Quarter
                    var ExpandByQuarterCommandParameters = this.GetNumberOfPeriodsParameter(parameters);
                    this.BatchScriptParameter = ExpandByQuarterCommandParameters;
                    break;

                case 6: // Modify Date
                    var modifyDateParameters = this.GetModifyDateParameters(parameters);
                    this.BatchScriptParameter = modifyDateParameters;
                    break;

                case 2: // Load data from Tod
                    var loadDataFromTod = this.GetLoadDataFromTodParameters(parameters);
                    this.BatchScriptParameter = loadDataFromTod;
                    break;

                case 9: // Compress Columns
                    var compressColumnsParameters = this.GetCompressColumnsParameters(parameters);
                    this.BatchScriptParameter = compressColumnsParameters;
                    break;

                case 10: // Compress Rows
                    var compressRowsParameters = this.GetCompressRowsParameters(parameters);
                    this.BatchScriptParameter = compressRowsParameters;
                    break;

                case 13: // SelectSegment
                case 14: // UnselectSegment
                    var segmentSelecionParameters = this.GetSegmentSelecionParameters(AsDictionary(parameters));
                    this.BatchScriptParameter = segmentSelecionParameters;
                    break;

                case 15:
                    var newProjectSufixNameParameters = this.GetNewProjectNameSufixParameters(parameters);
                    this.BatchScriptParameter = newProjectSufixNameParameters;
                    break;

                case 16: // ClearManualSelections
                    var clearManualSelectionsParameters = this.GetClearManualSelectionsParameters(parameters);
                    this.BatchScriptParameter = clearManualSelectionsParameters;
                    break;

                case 19: // ModifyProjectStatus
                    this.BatchScriptParameter = this.GetModifyProjectStatusParameters(parameters);
                    break;

                case 20: // LoadCollectionSet
                    this.BatchScriptParameter = this.GetLoadCollectionSetParameters(parameters);
                    break;

                case 23: // ExhibitOptionsSet
                    this.BatchScriptParameter = this.GetExhibitOptionsSetParameters(parameters);
                    break;

                case 24: // DataDefaultsSet
                    this.BatchScriptParameter = this.GetDataDefaultsSetParameters(parameters);
                    break;

                case 25: // ExhibitDefaultsSet
                    this.BatchScriptParameter = this.GetExhibitDefaultsSetParameters(parameters);
                    break;
            }
        }

        /// <summary>
        /// Resets the value set by PrepareBatchScriptCommandParameters, so a later command does not
        /// see the previous command's parameters.
        /// </summary>
        public void ClearBatchScriptCommandParameters()
        {
            this.BatchScriptParameter = null;
        }

        #endregion Batch Script Commands

        #endregion //UI Support
    }
}
