/*
 * Forwards project, workspace, settings, measure-mapper, batch-job and export-list calls to an
 * injected SDK, and turns a project view model into a ProjectDto for creating, updating, checking
 * in or saving a local interim copy. Assigning the SDK property also builds an
 * EnterpriseProjectCache around that SDK. The cache backs interim-project storage and supplies
 * workspaces when the server is unreachable. Every save path goes through BuildProjectDto, which
 * can first recalculate all segments. It then builds one segment DTO per segment in parallel,
 * serializing scalars, triangles, methods, exhibits and reports from six catalog branches into
 * table data. Comparison-of-ultimates data for method triangles and summary reports comes from
 * GetComparisonModelData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Prirebex.Model.ReservePro;
using ZentaBex.DesktopIntegration.Dtos;
using ZentaBex.DesktopIntegration.WebApi.Sdk;
using Solrotec.Data.Net;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;
using Prirebex.Model;
using Prirebex.Model.Interface;
using DataDto = ZentaBex.DesktopIntegration.Dtos.DataDto;
using TableDataDto = ZentaBex.DesktopIntegration.Dtos.TableDataDto;
using TfaCurveDataDto = ZentaBex.DesktopIntegration.Dtos.TfaCurveDataDto;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
    /// <summary>
    /// Exported as a single shared instance, so every importer of IZentaBexFacade uses the same SDK
    /// and the same cache object.
    /// </summary>
    [Export(typeof(IZentaBexFacade))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ZentaBexFacade : IZentaBexFacade
    {
        /// <summary>
        /// The remote SDK that all pass-through members call; it is assigned only through the
        /// ZentaBexSdk property, which also rebuilds the cache.
        /// </summary>
        private IZentaBexSdk _zentaBexSdk;
        /// <summary>
        /// Created only in the ZentaBexSdk setter, so it stays null until the import has been
        /// assigned; GetWorkspaces and every interim-project member depend on it.
        /// </summary>
        private IEnterpriseProjectCache _projectCache;

        /// <summary>
        /// Parameterless so the composition container can construct the part; dependencies arrive
        /// afterwards through the imported property.
        /// </summary>
        public ZentaBexFacade()
        {
        }

        /// <summary>
        /// Each assignment replaces the cache with a new EnterpriseProjectCache bound to the
        /// incoming SDK, so the facade's SDK and cache always refer to the same instance.
        /// </summary>
        [Import(typeof(IZentaBexSdk))]
        public virtual IZentaBexSdk ZentaBexSdk
        {
            get => _zentaBexSdk;
            set { _zentaBexSdk = value; _projectCache = new EnterpriseProjectCache(_zentaBexSdk); }
        }

        /// <summary>
        /// This and the similar one-line members below await the SDK and return its result
        /// unchanged; exceptions thrown by the SDK propagate to the caller.
        /// </summary>
        public async Task<TodFactDatabaseDto> GetTodFactDatabase(int todFactDatabaseId)
            => await _zentaBexSdk.GetTodFactDatabase(todFactDatabaseId);

        public async Task<ProjectDto> LoadProject(int workspaceId, int projectId)
            => await _zentaBexSdk.GetProject(workspaceId, projectId);

        public async Task<WorkspaceUdoDefinitionsDto> LoadWorkspaceUdoDefinitions(int workspaceId, int? version) =>
            await _zentaBexSdk.GetWorkspaceUdoDefinitions(workspaceId, version);

        /// <summary>
        /// Builds the DTO with the current user and a full recalculation, because suppressRecalc is
        /// left false. A project that has never been saved, or one opened read-only, is created as
        /// a new project; any other project is updated in place.
        /// </summary>
        public async Task<bool> SaveProject(int workspaceId, ProjectViewModel projectViewModel,
            string projectComment = "")
        {
            // The user lookup is awaited before the DTO is built, because its UserId becomes both
            // CreatedBy and UpdatedBy.
            var project = BuildProjectDto(workspaceId, projectViewModel, await GetCurrentUser(), projectComment);

            // A read-only project takes the create branch, so its current contents are stored as a
            // new project rather than written over the existing one.
            if (!projectViewModel.IsSavedInTheDatabase || projectViewModel.IsReadOnlyMode())
            {
                // A null result means creation failed; false is returned and neither the project
                // id nor the segment ids are changed.
                var createdProjectDto = await _zentaBexSdk.CreateProject(project);
                if (createdProjectDto is null)
                    return false;

                // The server-assigned project id is written back onto the view model so it
                // identifies the stored project.
                projectViewModel.Id = createdProjectDto.ProjectId;
                // Server ids are copied onto local segments by exact name match. FirstOrDefault
                // gives the id only to the first of any same-named local segments, and a server
                // segment with no local match is skipped.
                foreach (var segment in createdProjectDto.Segments)
                {
                    var monimanSegment = projectViewModel.Segments.FirstOrDefault(s => s.Name == segment.SegmentName);
                    if (monimanSegment != null) // can be null for "Current Valuation" segments on initial creation. should not happen when duplicating...
                        monimanSegment.Id = segment.SegmentId;
                }
                return true;
            }

            // The update path changes no ids on the view model and returns the SDK's success flag
            // as-is.
            var isSuccessful = await _zentaBexSdk.UpdateProject(project);
            return isSuccessful;
        }

        /// <summary>
        /// Does the same as the create branch of SaveProject, but without checking saved or
        /// read-only state, so it always creates a new project.
        /// </summary>
        public async Task<bool> CreateProject(int workspaceId, ProjectViewModel pvm, string comment = "")
        {
            // As in SaveProject, building the DTO recalculates every segment first.
            var projectDto = BuildProjectDto(workspaceId, pvm, await GetCurrentUser(), comment);

            var createdProjectDto = await _zentaBexSdk.CreateProject(projectDto);
            if (createdProjectDto is null)
                return false;

            pvm.Id = createdProjectDto.ProjectId;
            foreach (var segment in createdProjectDto.Segments)
            {
                // Name-based id matching works as in SaveProject: only the first same-named local
                // segment receives the server id.
                var monimanSegment = pvm.Segments.FirstOrDefault(s => s.Name == segment.SegmentName);
                if (monimanSegment != null) // can be null for "Current Valuation" segments on initial creation. should not happen when duplicating...
                    monimanSegment.Id = segment.SegmentId;
            }
            return true;
        }

        public async Task<bool> SaveProjectSegmentDimensions(int workspaceId, int projectId, int segmentId, DimensionValuesDto dimensions) =>
            await _zentaBexSdk.CreateSegmentDimensions(workspaceId, projectId, segmentId, dimensions);

        public async Task<TableLibraryVersionDto> SaveWorkspaceUdoDefinitions(int workspaceId, WorkspaceUdoDefinitionsDto udoDefinitions) =>
            await _zentaBexSdk.SetWorkspaceUdoDefinitions(workspaceId, udoDefinitions);

        public async Task<SettingsDto> GetSettings(int workspaceId, int databaseId, int projectId) => await _zentaBexSdk.GetSettings(workspaceId, databaseId, projectId);

        public async Task<ProjectInfoDto> GetProjectInfo(int databaseId, int projectId) =>
            await _zentaBexSdk.GetProjectInfo(databaseId, projectId);

        /// <summary>
        /// Builds the DTO with recalculation, then updates and checks in within one SDK call. As
        /// with the other server saves, no uniqueness DTO is passed, so ProjectUniqueness stays
        /// null.
        /// </summary>
        public async Task<bool> SaveAndCheckInProject(int workspaceId, ProjectViewModel projectViewModel, string projectComment = "") =>
            await _zentaBexSdk.UpdateAndCheckInProject(BuildProjectDto(workspaceId, projectViewModel, await GetCurrentUser(), projectComment));

        /// <summary>
        /// The check-in, check-out and undo members pass only workspace and project ids; no DTO is
        /// built and nothing is recalculated.
        /// </summary>
        public async Task<bool> CheckInProject(int workspaceId, int projectId) => await _zentaBexSdk.CheckInProject(workspaceId, projectId);

        public async Task<bool> CheckOutProject(int workspaceId, int projectId) => await _zentaBexSdk.CheckOutProject(workspaceId, projectId);

        public async Task<bool> UndoCheckOutProject(int workspaceId, int projectId) => await _zentaBexSdk.UndoCheckOutProject(workspaceId, projectId);

        public async Task<bool> CheckProjectUniqueness(int workspaceId, ProjectUniquenessDto projectUniqueness) => 
            await _zentaBexSdk.CheckProjectUniqueness(workspaceId, projectUniqueness);

        public async Task<bool> UpdateProjectStatus(int workspaceId, int projectId, string status) => await _zentaBexSdk.UpdateProjectStatus(workspaceId, projectId, status);

        /// <summary>
        /// Not marked async: the SDK's task is returned directly instead of being awaited here.
        /// </summary>
        public Task<IEnumerable<object>> GetCheckoutStatus(int workspaceId, int[] projects) => _zentaBexSdk.GetCheckoutStatus(workspaceId, projects);

        /// <summary>
        /// Returns the workspace list plus a flag that is true when the list came from the server
        /// and false when it came from the local cache.
        /// </summary>
        public async Task<Tuple<IEnumerable<global::ZentaBex.DesktopIntegration.Dtos.WorkspaceDto>, bool>> GetWorkspaces()
        {
            try
            {
                // The sequence is materialized once with ToList so the same list can be both
                // cached and returned without enumerating the SDK result twice.
                var workspaces = (await _zentaBexSdk.GetWorkspaces())?.ToList();
                // A null list from the server is not cached; the caller receives an empty sequence
                // that is still flagged as online.
                if (workspaces != null)
                    _projectCache.SaveWorkspaces(workspaces);
                return Tuple.Create(workspaces ?? Enumerable.Empty<global::ZentaBex.DesktopIntegration.Dtos.WorkspaceDto>(), true);
            }
            catch (Exception e) when (e is NotConnectedException || e.InnerException is NotConnectedException)
            {
                // Only a NotConnectedException, thrown directly or wrapped one level as an inner
                // exception, switches to the cache. Any other exception propagates.
                return Tuple.Create(_projectCache.LoadWorkspaces(), false);
            }
        }

        public async Task<global::ZentaBex.DesktopIntegration.Dtos.WorkspaceDto> GetWorkspace(int workspaceId) => await _zentaBexSdk.GetWorkspace(workspaceId);

        public async Task<bool> GetWorkspaceUdoLibraryLockStatus(int workspaceId) => await _zentaBexSdk.GetWorkspaceUdoLibraryLockStatus(workspaceId);

        /// <summary>
        /// Used by every save path to stamp the creating and updating user onto the project DTO.
        /// </summary>
        public async Task<global::ZentaBex.DesktopIntegration.Dtos.CurrentUserDto> GetCurrentUser() => await _zentaBexSdk.GetCurrentUser();

        /// <summary>
        /// Saves a local interim copy through the cache instead of the server. The recalculation
        /// flag is passed through so callers can store the model without recalculating it.
        /// </summary>
        public async Task<InterimProjectFileDescriptor> SaveInterimProject(int workspaceId,
            ProjectViewModel projectViewModel, bool suppressRecalc = false)
        {
            CurrentUserDto current;
            // Any failure to reach the user service falls back to a fixed local user id, so an
            // interim save still proceeds while disconnected.
            try
            {
                current = await GetCurrentUser();
            }
            catch
            {
                current = new CurrentUserDto { UserId = "Local user" };
            }

            // Uses the uniqueness data already on the view model, or builds it from the view model
            // when none is set. Unlike the server saves, the interim DTO always carries uniqueness
            // data.
            var uniqueness = projectViewModel.ProjectUniqueness ?? ProjectUniquenessFactory.CreateProjectUniquenessDto(projectViewModel);
            var projectDto = BuildProjectDto(workspaceId, projectViewModel, current, string.Empty, uniqueness, suppressRecalc);

            // Table-library data is attached only when the view model reports a changed library.
            // Otherwise TableLibrary and TableLibraryChanged are left as DtoFactory produced them.
            if (projectViewModel.TableLibraryChanged)
            {
                projectDto.TableLibraryChanged = true;
                // The template processor receives the project's object definition manager and null
                // for its second argument, and produces the UDO library template as a JObject.
                var templateProcessor = new TemplateProcessor(projectViewModel.ObjectDefinitionManager, null);
                var template = templateProcessor.GetUdoLibraryTemplate();
                projectDto.TableLibrary = SaveChangedTables(projectViewModel, template);
            }

            return await _projectCache.SaveInterimProject(projectDto);
        }

        /// <summary>
        /// Adds a "changed" array holding the ids of the tables from GetUpdatedTables(true) to the
        /// template, then returns the same template object. JObject.Add rejects a second property
        /// with the same name, so the template must not already contain "changed".
        /// </summary>
        private JObject SaveChangedTables(ProjectViewModel projectViewModel, JObject template)
        {
            var rpids = projectViewModel.GetUpdatedTables(true).Select(i => i.Id).ToList();
            template.Add("changed", JArray.FromObject(rpids));
            return template;
        }



        /// <summary>
        /// The interim-project members delegate to the cache and never contact the server directly;
        /// LoadInterimProject is synchronous.
        /// </summary>
        public async Task<InterimProjectFileDescriptor[]> GetAllSavedInterimProjects() => await _projectCache.GetAllSavedInterimProjects();

        public ProjectDto LoadInterimProject(InterimProjectFileDescriptor projectDescriptor) => _projectCache.LoadInterimProject(projectDescriptor);

        public async Task<bool> DeleteInterimProject(InterimProjectFileDescriptor projectDescriptor) => await _projectCache.DeleteInterimProject(projectDescriptor);

        /// <summary>
        /// Measure-mapper, batch-script, batch-job and export-list members are plain SDK
        /// pass-throughs keyed by database or workspace id.
        /// </summary>
        public async Task<int> CreateNewMeasureMapper(int databaseId, MeasureMapperDTO dto) => await _zentaBexSdk.CreateNewMeasureMapper(databaseId, dto);

        public async Task<IEnumerable<MeasureMapperDTO>> GetMeasureMappers(int databaseId) => await _zentaBexSdk.GetMeasureMappers(databaseId);

        public async Task UpdateMeasureMapper(int databaseId, int mapperId, MeasureMapperDTO dto) => await _zentaBexSdk.UpdateMeasureMapper(databaseId, mapperId, dto);

        public async Task<MeasureMapperDTO> GetMeasureMapper(int databaseId, int mapperId) => await _zentaBexSdk.GetMeasureMapper(databaseId, mapperId);

        public async Task<BatchScriptDto> GetBatchScript(int workspaceId, int batchScriptId) => await _zentaBexSdk.GetBatchScript(workspaceId, batchScriptId);

        public async Task<bool> IsBatchJobCancelled(int databaseId, Guid batchJobId) => await _zentaBexSdk.IsBatchJobCancelled(databaseId, batchJobId);

        public async Task<IEnumerable<ExportListDTO>> GetExportedLists(int databaseId, string exportListType) => await _zentaBexSdk.GetExportedLists(databaseId, exportListType);

        public async Task<int> CreateExportedList(int databaseId, NewExportListDTO exportedList) => await _zentaBexSdk.CreateExportedList(databaseId, exportedList);

        public async Task<bool> UpdateExportedListData(int databaseId, UpdateExportListDataDTO exportedList) => await _zentaBexSdk.UpdateExportedListData(databaseId, exportedList);

        public async Task<bool> CheckExportListUniqueness(int workspaceId, ExportListUniquenessDto exportListUniqueness) => await _zentaBexSdk.CheckExportListUniqueness(workspaceId, exportListUniqueness);

        /// <summary>
        /// Returns false and leaves the SDK untouched when the URL already matches. Otherwise it
        /// sets the new URL and returns true. The comparison is ordinal and case-sensitive, so URLs
        /// that differ only in letter case count as different.
        /// </summary>
        public bool Connect(string siteUrl)
        {
            if (_zentaBexSdk.SiteUrl == siteUrl)
                return false;

            _zentaBexSdk.SiteUrl = siteUrl;
            return true;
        }
        
        /// <summary>
        /// Recalculation runs first, so the serialized segment data reflects the current inputs.
        /// The base DTO then comes from DtoFactory, and its comments, uniqueness, creator, updater,
        /// segments and format version are overwritten here.
        /// </summary>
        protected ProjectDto BuildProjectDto(int workspaceId, ProjectViewModel projectViewModel, CurrentUserDto user,
            string projectComment = "", ProjectUniquenessDto projectUniqueness = null, bool suppressRecalc = false)
        {
            // RecalculateAllSegments changes the view model itself, not just the DTO; passing
            // suppressRecalc skips it and serializes whatever values are currently held.
            if (!suppressRecalc)
                projectViewModel.RecalculateAllSegments();

            var projectDto = DtoFactory.CreateProjectDto(workspaceId, projectViewModel);
            projectDto.Comments = projectComment;
            projectDto.ProjectUniqueness = projectUniqueness;
            // The same user id is written to both CreatedBy and UpdatedBy, on creation and on
            // update alike.
            projectDto.CreatedBy = user.UserId;
            projectDto.UpdatedBy = user.UserId;
            // BuildSegmentList blocks the calling thread until every segment has been serialized.
            projectDto.Segments = BuildSegmentList(projectViewModel);
            // Stamps the format version from the AriusProject constant, not from any value stored
            // on the view model.
            projectDto.ProjectFormatVersion = AriusProject.ProjectFormatVersion;
            return projectDto;
        }
        
        /// <summary>
        /// Collects the leaf catalog items of six named root branches, then serializes each segment
        /// on its own thread-pool task against that shared item list.
        /// </summary>
        private IEnumerable<SegmentDto> BuildSegmentList(ProjectViewModel projectViewModel)
        {
            var root = projectViewModel.ObjectDefinitionManager.GetCatalogRoot();
            // Single requires each of the six names to appear exactly once under the catalog root,
            // or it throws. The concatenation order fixes the order of tables inside each
            // segment's table array.
            var tables = root.Children.Single(item => item.Name == "Triangles").TraverseLeafs()
                .Concat(root.Children.Single(item => item.Name == "Selected Ultimates").TraverseLeafs())
                .Concat(root.Children.Single(item => item.Name == "Selecteds").TraverseLeafs())
                .Concat(root.Children.Single(item => item.Name == "Exhibits").TraverseLeafs())
                .Concat(root.Children.Single(item => item.Name == "Methods").TraverseLeafs())
                .Concat(root.Children.Single(item => item.Name == "Reports").TraverseLeafs()).ToList();

            var tasks = new List<Task<SegmentDto>>();

            // One task per segment; each task reads only its own segment, the view model and the
            // shared item list, which is fully built before any task starts.
            foreach (var segment in projectViewModel.Segments)
            {
                tasks.Add(Task.Run<SegmentDto>(() =>
                {
                    var dto = DtoFactory.CreateSegmentDto(segment);
                    // Passes 0 as the segment id and the segment's model as the data source.
                    var tableData = BuildSegmentTableDataDto(projectViewModel, 0, segment.Model, tables);
                    dto.Tables = JArray.FromObject(tableData);
                    return dto;
                }));
            }

            // Result blocks until all tasks finish. WhenAll returns results in task order, which
            // matches projectViewModel.Segments, and an exception in any task surfaces wrapped in
            // an AggregateException.
            return Task.WhenAll(tasks).Result;
        }

        /// <summary>
        /// Walks the catalog items in order, fetches the matching object from the segment by item
        /// id, and converts it according to the item's data type. Items whose object is missing
        /// from the segment are skipped, so the list can be shorter than the item list.
        /// </summary>
        protected List<TableDataDto> BuildSegmentTableDataDto(ProjectViewModel projectViewModel, int segmentId, ISegmentModel segment, IEnumerable<CatalogItem> itemsWithData)
        {
            var tableDataDtos = new List<TableDataDto>();

            // The shape descriptor and a single TableDataProcessor are created once and reused for
            // every triangle in this segment.
            var tableShapeDescriptor = DtoFactory.BuildTableShapeDescriptor(projectViewModel);
            var tableDataProcessor = new TableDataProcessor(tableShapeDescriptor);

            // A null segment yields null rather than an empty list, after the shape descriptor has
            // already been built.
            if (segment == null)
                return null;

            foreach (var item in itemsWithData)
            {
                // A data type matched by none of the cases falls through the switch, so that item
                // produces no entry.
                var itemId = (ObjectType) item.DataObjectType;
                switch (itemId)
                {
                    // A scalar becomes a one-by-one data grid; only the note at row 1, column 0 is
                    // checked and exported.
                    case ObjectType.Scalar:
                    {
                        var scalar = segment.GetScalar(item.Id);
                        if (scalar != null)
                        {
                            CellNoteDto[] cellNoteDtos = null;
                            // The exported note keeps the fixed position row 1, column 0 used for
                            // the lookup.
                            if (scalar.HasCellNote(1, 0))
                            {
                                cellNoteDtos = new[] {new CellNoteDto{Row = 1, Column = 0, Note = scalar.GetCellNote(1, 0)}};
                            }

                            var scalarTableDataProcessor = new ScalarTableDataProcessor(scalar);

                            // Read-only scalars are flagged as calculated and editable ones as
                            // editable, using the ReadOnly enum values as integers.
                            var dataDto = new DataDto
                            {
                                Data = new[] {new[] {scalarTableDataProcessor.Data}},
                                IsCalculated = scalar.IsReadOnly ? (int)ReadOnly.ReadOnly : (int)ReadOnly.Editable,
                                DataType = (int) TableDataType.Scalar,
                                CellNotes = cellNoteDtos
                            };

                            var tableDataDto = new TableDataDto
                            {
                                TableId = item.Id,
                                TableName = item.Name,
                                TableData = dataDto
                            };

                            tableDataDtos.Add(tableDataDto);
                        }
                        break;
                    }

                    // Triangle inputs export their data grid, incremental data, notes and
                    // footnote. Adjustment and method triangles also carry extra data.
                    case ObjectType.Triangle:
                    {
                        var triangle = segment.GetInput(item.Id);
                        if (triangle != null)
                        {
                            CellNoteDto[] cellNoteDtos = null;
                            // Cell notes are collected only for editable triangles; a read-only
                            // triangle is exported with CellNotes left null.
                            if (!triangle.IsReadOnly)
                            {
                                // The triangle must implement ICellNoteContainer, or the cast
                                // throws.
                                var tmpNotes = ((ICellNoteContainer)triangle).GetCellNotes().ToList();
                                var count = tmpNotes.Count;
                                // With no notes, CellNotes stays null rather than becoming an
                                // empty array.
                                if (count > 0)
                                {
                                    cellNoteDtos = new CellNoteDto[count];
                                    for (int i = 0; i < count; i++)
                                    {
                                        cellNoteDtos[i] = new CellNoteDto
                                        {
                                            Row = tmpNotes[i].Key.Row,
                                            Column = tmpNotes[i].Key.Col,
                                            Note = tmpNotes[i].Value
                                        };
                                    }
                                }
                            }

                            // Subtype 1 is the default. A single development column gives 2, and a
                            // single exposure row gives 3. Development is checked first, so a
                            // one-by-one triangle gets 2. Example: 10 exposures by 1 development
                            // period gives 2; 1 by 8 gives 3; 10 by 10 gives 1.
                            var dataSubType = 1;
                            if (triangle.DevelopmentAxis.Count == 1)
                                dataSubType = 2;
                            else if (triangle.ExposureAxis.Count == 1)
                                dataSubType = 3;

                            // LoadData overwrites Data and Incremental from the previous triangle,
                            // so it must run before those properties are read for this one.
                            tableDataProcessor.LoadData(triangle);

                            var dataDto = new DataDto
                            {
                                Data = tableDataProcessor.Data,
                                Incremental = tableDataProcessor.Incremental,
                                IsCalculated = triangle.IsReadOnly ? (int)ReadOnly.ReadOnly : (int)ReadOnly.Editable,
                                DataType = (int) TableDataType.Triangle,
                                DataSubType = dataSubType,
                                CellNotes = cellNoteDtos,
                                Footnote = triangle.Footnote
                            };

                            var tableDataDto = new TableDataDto
                            {
                                TableId = item.Id,
                                TableName = item.Name,
                                TableData = dataDto
                            };

                            // Adjustment triangles also carry cutoff, base index and factors. Only
                            // the first GetCount() factors are kept, so any extra storage beyond
                            // that count is not exported.
                            if (triangle is IAdjustmentModel adjustment)
                            {
                                var extendedData = new AdjustmentModelData
                                {
                                    CutoffIndex = adjustment.CutOff,
                                    DiagonalIndex = adjustment.Base,
                                    Factors = adjustment.Factors.Take(adjustment.Factors.GetCount()).ToArray()
                                };
                                // The adjustment data is serialized into a JToken and stored on
                                // the DataDto already attached to this table.
                                tableDataDto.TableData.ExtendedData = JToken.FromObject(extendedData);
                            }

                            // Triangles that are also methods get comparison-of-ultimates data,
                            // built with the summary-report options the segment holds for the
                            // method's reference.
                            if (triangle is IMethodModel method)
                            {
                                var options = segment.GetSummaryReportOptions(method.GetReference());
                                tableDataDto.TableData.ComparisonOfUltimatesReport = GetComparisonModelData(method, options);
                            }
                            
                            tableDataDtos.Add(tableDataDto);
                        }
                        break;
                    }

                    // Method ultimates are exported as read-only grids. The try/finally makes sure
                    // the segment releases the method even when building the data throws, and the
                    // exception still propagates.
                    case ObjectType.Method:
                    {
                        // A method returned by GetMethod is released in the finally block below; a
                        // null method skips both the export and the release.
                        var method = segment.GetMethod(item.Id);
                        if (method != null)
                        {
                            try
                            {
                                var methodUltimateTableDataProcessor = new MethodUltimateTableDataProcessor(method);

                                var dataDto = new DataDto
                                {
                                    Data = methodUltimateTableDataProcessor.Data,
                                    IsCalculated = (int)ReadOnly.ReadOnly,
                                    DataType = (int)TableDataType.Method,
                                    Footnote = method.Footnote
                                };

                                var tableWithDataDto = new TableDataDto
                                {
                                    TableId = item.Id,
                                    TableName = item.Name,
                                    TableData = dataDto
                                };

                                tableDataDtos.Add(tableWithDataDto);
                            }
                            finally
                            {
                                segment.Release(method);
                            }
                        }
                        break;
                    }

                    // Exhibits carry no data grid. Their factors, exclusions, notes, history,
                    // selections, tail analysis and smoothing all go into an ExhibitDto.
                    case ObjectType.Exhibit:
                    {
                        var exhibit = segment.GetExhibit(item.Id);
                        if (exhibit != null)
                        {
                            var exhibitDto = new ExhibitDto
                            {
                                DefaultFactor = exhibit.DefaultFactor,
                                Ceiling = exhibit.Ceiling,
                                Floor = exhibit.Floor
                            };

                            // The first exposure row is left out of the exclusion scan only when
                            // both the first-exposure-all-prior setting and the all-prior
                            // exclusion flag are on.
                            var isFirstExpPerIncAllPrior = projectViewModel.Settings.IsFirstExpPerIncAllPrior && projectViewModel.ExcludeAllPriorRowFromStatistics;
                            var excludeFactors = new List<CellPositionDto>();
                            // Exclusions are recorded as (exposure row, development column).
                            // Example: a 3 by 4 exhibit with the flag on scans only rows 1 and 2,
                            // and adds a position for each excluded cell there.
                            for (int j = 0; j < exhibit.ExposureAxis.Count; j++)
                            {
                                if (j == 0 && isFirstExpPerIncAllPrior)
                                    continue;

                                for (int i = 0; i < exhibit.DevelopmentAxis.Count; i++)
                                {
                                    var excluded = exhibit.GetExcluded(j, i);
                                    if (excluded)
                                        excludeFactors.Add(new CellPositionDto(j, i));
                                }
                            }
                            exhibitDto.ExcludedFactors = excludeFactors.ToArray();

                            CellNoteDto[] factorCellNoteDtos = null;
                            // Notes on the Factors block are copied one-to-one; with none,
                            // FactorsCellNotes stays null rather than an empty array.
                            var factorsCellNotes = exhibit.GetCellNotes(ExhibitBlockType.Factors).GetCellNotes().ToList();
                            {
                                var count = factorsCellNotes.Count;
                                if (count > 0)
                                {
                                    factorCellNoteDtos = new CellNoteDto[count];
                                    for (int i = 0; i < count; i++)
                                    {
                                        factorCellNoteDtos[i] = new CellNoteDto
                                        {
                                            Row = factorsCellNotes[i].Key.Row,
                                            Column = factorsCellNotes[i].Key.Col,
                                            Note = factorsCellNotes[i].Value
                                        };
                                    }
                                }
                            }
                            exhibitDto.FactorsCellNotes = factorCellNoteDtos;

                            HistoricalFactorsDto[] historyDtos = null;
                            // Each historical factor set is copied field by field, with its type
                            // written as the enum's name; an empty history leaves
                            // HistoricalFactors null.
                            var history = exhibit.GetHistory().ToList();
                            {
                                var count = history.Count;
                                if (count > 0)
                                {
                                    historyDtos = new HistoricalFactorsDto[count];
                                    for (int i = 0; i < count; i++)
                                    {
                                        historyDtos[i] = new HistoricalFactorsDto
                                        {
                                            ValuationDate = history[i].ValuationDate,
                                            ExposureType = history[i].ExposureType,
                                            Factors = history[i].Factors,
                                            FirstPeriod = history[i].FirstPeriod,
                                            NumberOfDevelopmentPeriods = history[i].NumberOfDevelopmentPeriods,
                                            NumberOfExposurePeriods = history[i].NumberOfExposurePeriods,
                                            LengthOfDevelopmentPeriod = history[i].LengthOfDevelopmentPeriod,
                                            LengthOfExposurePeriod = history[i].LengthOfExposurePeriod,
                                            Type = history[i].Type.ToString()
                                        };
                                    }
                                }
                            }
                            exhibitDto.HistoricalFactors = historyDtos;

                            // A missing tail factor reference stays null in the DTO.
                            exhibitDto.TailAnalysisSource = CreateReference(exhibit.GetTailFactorReference());

                            // The SDF array, notes, green boxes and overrides of the Selected
                            // block are exported only when that block exists.
                            if (exhibit.Selected != null)
                            {
                                // One value per development column, each read from row 3 of the
                                // Selected block and converted to double.
                                var sdfs = new double[exhibit.DevelopmentAxis.Count];
                                for (int i = 0; i < exhibit.DevelopmentAxis.Count; i++)
                                {
                                    sdfs[i] = (double)exhibit.GetValue(ExhibitBlockType.Selected, 3, i);
                                }
                                exhibitDto.SelectedSdfs = sdfs;

                                // Only notes on the Selected block are copied here; with none, the
                                // property stays null.
                                CellNoteDto[] manualOverrideCellNoteDtos = null;
                                var manualOverrideCellNotes = exhibit.GetCellNotes(ExhibitBlockType.Selected).GetCellNotes().ToList();
                                {
                                    var count = manualOverrideCellNotes.Count;
                                    if (count > 0)
                                    {
                                        manualOverrideCellNoteDtos = new CellNoteDto[count];
                                        for (int i = 0; i < count; i++)
                                        {
                                            manualOverrideCellNoteDtos[i] = new CellNoteDto
                                            {
                                                Row = manualOverrideCellNotes[i].Key.Row,
                                                Column = manualOverrideCellNotes[i].Key.Col,
                                                Note = manualOverrideCellNotes[i].Value
                                            };
                                        }
                                    }
                                }
                                exhibitDto.SelectedManualOverrideCellNotes = manualOverrideCellNoteDtos;

                                // A green box is recorded for each development column whose
                                // selection references another block. It holds the referenced
                                // block's name and index and the column; columns without a
                                // reference are skipped.
                                var selectedGreenBoxDtos = new List<ExhibitGreenBoxDto>();
                                for (int j = 0; j < exhibit.DevelopmentAxis.Count; j++)
                                {
                                    var exhibitReference = exhibit.Selected.GetReference(j);
                                    if (exhibitReference != null)
                                    {
                                        var exhibitGreenBoxDto = new ExhibitGreenBoxDto(exhibitReference.Block.ToString(), exhibitReference.Index, j);
                                        selectedGreenBoxDtos.Add(exhibitGreenBoxDto);
                                    }
                                }
                                exhibitDto.SelectedGreenBoxes = selectedGreenBoxDtos.ToArray();

                                // Override values are copied only when the block reports a
                                // positive count; otherwise SelectedManualOverride is left unset.
                                if (exhibit.Selected.GetCount() > 0) // manual override
                                {
                                    var count = exhibit.Selected.GetCount();
                                    var manualOverride = new double[count];
                                    for (int i = 0; i < count; i++)
                                    {
                                        manualOverride[i] = exhibit.Selected.GetOverride(i);
                                    }
                                    exhibitDto.SelectedManualOverride = manualOverride;
                                }
                            }


                            // The Interpolated block is exported the same way as Selected, with
                            // notes, green boxes and overrides, but without an SDF array.
                            if (exhibit.Interpolated != null)
                            {
                                CellNoteDto[] manualOverrideCellNoteDtos = null;
                                var manualOverrideCellNotes = exhibit.GetCellNotes(ExhibitBlockType.Interpolated).GetCellNotes().ToList();
                                {
                                    var count = manualOverrideCellNotes.Count;
                                    if (count > 0)
                                    {
                                        manualOverrideCellNoteDtos = new CellNoteDto[count];
                                        for (int i = 0; i < count; i++)
                                        {
                                            manualOverrideCellNoteDtos[i] = new CellNoteDto
                                            {
                                                Row = manualOverrideCellNotes[i].Key.Row,
                                                Column = manualOverrideCellNotes[i].Key.Col,
                                                Note = manualOverrideCellNotes[i].Value
                                            };
                                        }
                                    }
                                }
                                exhibitDto.InterpolatedSelectedManualOverrideCellNotes = manualOverrideCellNoteDtos;

                                var selectedGreenBoxDtos = new List<ExhibitGreenBoxDto>();
                                for (int j = 0; j < exhibit.DevelopmentAxis.Count; j++)
                                {
                                    // References are read per development column from the
                                    // Interpolated block and stored in the interpolated green-box
                                    // property.
                                    var exhibitReference = exhibit.Interpolated.GetReference(j);
                                    if (exhibitReference != null)
                                    {
                                        var exhibitGreenBoxDto = new ExhibitGreenBoxDto(exhibitReference.Block.ToString(), exhibitReference.Index, j);
                                        selectedGreenBoxDtos.Add(exhibitGreenBoxDto);
                                    }
                                }
                                exhibitDto.InterpolatedSelectedGreenBoxes = selectedGreenBoxDtos.ToArray();

                                // As with Selected, overrides are copied only for a positive
                                // count, with one value per counted entry.
                                if (exhibit.Interpolated.GetCount() > 0) // manual override
                                {
                                    var count = exhibit.Interpolated.GetCount();
                                    var manualOverride = new double[count];
                                    for (int i = 0; i < count; i++)
                                    {
                                        manualOverride[i] = exhibit.Interpolated.GetOverride(i);
                                    }
                                    exhibitDto.InterpolatedSelectedManualOverride = manualOverride;
                                }
                            }

                            // A null analysis leaves TfaAnalysis unset. Otherwise each curve is
                            // copied field by field, with its curve type written as the enum's
                            // name.
                            var analysisCurves = exhibit.GetTailFactorAnalysis();
                            if (analysisCurves != null)
                            {
                                exhibitDto.TfaAnalysis = analysisCurves.Select(tfaCurveData => new TfaCurveDataDto
                                {
                                    CurveType = tfaCurveData.CurveType.ToString(),
                                    NumPoints = tfaCurveData.NumPoints,
                                    InitialAge = tfaCurveData.InitialAge,
                                    AgeInc = tfaCurveData.AgeInc,
                                    ActualPoints = tfaCurveData.ActualPoints,
                                    ModifiedPoints = tfaCurveData.ModifiedPoints,
                                    Exclude = tfaCurveData.Exclude,
                                    Cutoff = tfaCurveData.Cutoff,
                                    Constant = tfaCurveData.Constant,
                                    Enabled = tfaCurveData.Enabled,
                                    FitNegative = tfaCurveData.FitNegative
                                }).ToArray();
                            }

                            // SmoothingRanges must not be null here; ranges are exported only when
                            // at least one exists, with types written as enum names.
                            if (exhibit.SmoothingRanges.Count > 0)
                            {
                                exhibitDto.SmoothingRanges = exhibit.SmoothingRanges.Select(r => new ExhibitSmoothingRangeDto()
                                {
                                    SmoothingType = r.SmoothingType.ToString(),
                                    BlockType = r.BlockType.ToString(),
                                    Row = r.Row,
                                    StartingColumn = r.StartingColumn,
                                    EndingColumn = r.EndingColumn
                                }).ToArray();
                            }

                            // The exhibit's table entry is always flagged read-only and carries
                            // only the ExhibitDto and the footnote, with no Data grid.
                            var dataDto = new DataDto
                            {
                                IsCalculated = (int)ReadOnly.ReadOnly,
                                DataType = (int)TableDataType.Exhibit,
                                Exhibit = exhibitDto,
                                Footnote = exhibit.Footnote
                            };

                            var tableWithDataDto = new TableDataDto
                            {
                                TableId = item.Id,
                                TableName = item.Name,
                                TableData = dataDto
                            };
                            tableDataDtos.Add(tableWithDataDto);
                        }
                        break;
                    }

                    // Reports are either summary reports, exported with comparison data, or usual
                    // reports. The try/finally releases the report from the segment on both paths.
                    case ObjectType.Report:
                    {
                        var report = segment.GetReport(item.Id);
                        if (report != null)
                        {
                            try
                            {
                                if (report.IsSummaryReport)
                                {
                                    // The reference and options are looked up through the report's
                                    // own segment, using its catalog RPID.
                                    var reference = report.Segment.GetReference(report.CatalogRef.RPID);
                                    var options = report.Segment.GetSummaryReportOptions(reference);
                                    var dto = GetComparisonModelData(report, options);

                                    // The report's ultimate grid is produced by its own processor,
                                    // and the comparison DTO is attached to the same DataDto.
                                    var dataProcessor = 
                                        new ComparisonOfUltimatesReportUltimateTableDataProcessor(report);
                                    
                                    var dataDto = new DataDto
                                    {
                                        Data = dataProcessor.Data,
                                        IsCalculated = (int)ReadOnly.ReadOnly,
                                        DataType = (int)TableDataType.Report,
                                        ComparisonOfUltimatesReport = dto,
                                        Footnote = report.Footnote
                                    };

                                    var tableWithDataDto = new TableDataDto
                                    {
                                        TableId = item.Id,
                                        TableName = item.Name,
                                        TableData = dataDto
                                    };

                                    tableDataDtos.Add(tableWithDataDto);

                                    // continue skips the usual-report block and moves on to the
                                    // next item; the finally block still releases the report
                                    // first.
                                    continue;
                                }

                                // Usual Report
                                {

                                    // Usual reports start as a data-less UsualReport entry with
                                    // the footnote, and are changed only by the aggregate check
                                    // below.
                                    var dataDto = new DataDto
                                    {
                                        IsCalculated = (int) ReadOnly.ReadOnly,
                                        DataType = (int) TableDataType.UsualReport,
                                        Footnote = report.Footnote
                                    };

                                    // A null column collection leaves the report as a data-less
                                    // UsualReport entry.
                                    if (report.Columns != null)
                                    {
                                        // The report becomes an AggregateTriangle only if some
                                        // column formula starts with "Payout" and no column
                                        // formula starts with "MatrixTotal". Columns whose title
                                        // starts with "Total" are then dropped, and each remaining
                                        // column's values become one inner array. Example: columns
                                        // titled 2019, 2020 and Total give two arrays.
                                        if (report.Columns.Any(c => c.Formula.Any(f => f.Internal.StartsWith("Payout"))))
                                        {
                                            if (!report.Columns.Any(c=> c.Formula.Any(f => f.Internal.StartsWith("MatrixTotal"))))
                                            {
                                                var columns = report.Columns.Where(c => !c.Title.StartsWith("Total"))
                                                    .ToArray();

                                                int count = columns.Length;
                                                var columnList = new double[count][];
                                                for (int i = 0; i < count; i++)
                                                {
                                                    var doubles = columns[i].GetValues().ToArray();
                                                    columnList[i] = doubles;
                                                }

                                                dataDto.DataType = (int) TableDataType.AggregateTriangle;
                                                dataDto.Data = columnList;
                                            }
                                        }
                                    }

                                    var tableDataDto = new TableDataDto
                                    {
                                        TableId = item.Id,
                                        TableName = item.Name,
                                        TableData = dataDto
                                    };


                                    // The usual report's entry is added whether or not it was
                                    // converted to an aggregate triangle.
                                    tableDataDtos.Add(tableDataDto);

                                }
                            }
                            finally
                            {
                                // Runs on both report paths, including after the continue, so
                                // every fetched report is released.
                                segment.Release(report);
                            }
                        }
                        break;
                    }
                }
            }

            return tableDataDtos;
        }

        /// <summary>
        /// Builds the comparison-of-ultimates DTO from the report options plus the model's auto
        /// selector and columns. The same method serves method triangles and summary reports.
        /// </summary>
        private ComparisonOfUltimatesReportDto GetComparisonModelData(IMethodModel reportModel,
            SummaryReportOptions options)
        {
            // ManualOverride is sized by RowCount and stays all zeros when there is no auto
            // selector. Floor starts as the option's value, with null read as 0.
            var reportDto = new ComparisonOfUltimatesReportDto()
            {
                ShowSelected = options.ShowSelected,
                ShowAverage = options.ShowAverage,
                ShowWeightedAverage = options.ShowWeightedAverage,
                ShowWeights = options.ShowWeights,
                ManualOverride = new double[options.RowCount],
                UseFloor = options.UseFloor,
                Floor = options.Floor.GetValueOrDefault(),
            };

            // Green boxes, the floor reference, override values and notes come from the auto
            // selector; without one, these keep their defaults.
            if (reportModel.AutoSelector != null)
            {
                var auto = new List<GreenBoxForComparisonOfUltimatesReportDto>();
                for (int i = 0; i < options.RowCount; i++)
                {
                    // For each row, the selected source is compared by reference against every
                    // column. A match gives a one-based box, so row 0 and column 2 become (1, 3).
                    // A row whose source matches no column gets no box.
                    var source = reportModel.AutoSelector.GetSelectedSource(i);
                    for (int j = 0; j < reportModel.Columns.Count; j++)
                    {
                        if (source == reportModel.Columns[j])
                        {
                            auto.Add(new GreenBoxForComparisonOfUltimatesReportDto(i + 1, j + 1));
                        }
                    }
                }
                reportDto.GreenBoxes = auto.ToArray();
                // Floor is replaced by the RPID of the selector's floor object, or by 0 when it
                // has none, overriding the value copied from the options.
                reportDto.Floor = reportModel.AutoSelector.Floor?.CatalogRef.RPID ?? 0;

                for (int i = 0; i < options.RowCount; i++)
                {
                    // One override per row, read from the selector's override column and converted
                    // to double.
                    reportDto.ManualOverride[i] = (double) reportModel.AutoSelector.Override.GetValue(i);
                }

                CellNoteDto[] manualOverrideCellNoteDtos = null;
                // The auto selector must implement ICellNoteContainer, or the cast throws; with no
                // notes, ManualOverrideCellNotes stays null.
                var manualOverrideCellNotes = ((ICellNoteContainer)reportModel.AutoSelector).GetCellNotes().ToList();
                {
                    var count = manualOverrideCellNotes.Count;
                    if (count > 0)
                    {
                        manualOverrideCellNoteDtos = new CellNoteDto[count];
                        for (int i = 0; i < count; i++)
                        {
                            manualOverrideCellNoteDtos[i] = new CellNoteDto
                            {
                                Row = manualOverrideCellNotes[i].Key.Row,
                                Column = manualOverrideCellNotes[i].Key.Col,
                                Note = manualOverrideCellNotes[i].Value
                            };
                        }
                    }
                }
                reportDto.ManualOverrideCellNotes = manualOverrideCellNoteDtos;
            }

            // The first dimension of IncludedUltimates gives the method count. Each entry becomes
            // one DTO holding the ultimate's identity and its Latest weights as an array.
            var numberOfIncludedMethods = options.IncludedUltimates.GetLength(0);
            if (numberOfIncludedMethods > 0)
            {
                reportDto.IncludedUltimates = new SelectedMethodForComparisonOfUltimatesReportDto[numberOfIncludedMethods];
                for (int i = 0; i < numberOfIncludedMethods; i++)
                {
                    var selectedUltimate = options.IncludedUltimates[i];
                    var method = new SelectedMethodForComparisonOfUltimatesReportDto()
                    {
                        Rpid = selectedUltimate.Ultimate.RPID,
                        Name = selectedUltimate.Ultimate.Name,
                        ShortName = selectedUltimate.Ultimate.ShortName,
                        ObjectType = selectedUltimate.Ultimate.ObjectType.ToString(),
                        WeightsData = selectedUltimate.Latest.ToArray()
                    };
                    reportDto.IncludedUltimates[i] = method;
                }
            }

            // Available ultimates are copied as identity only, with no weights; an empty list
            // leaves AvailableUltimates null.
            var availableUltimates = options.AvailableUltimates.Count;
            if (availableUltimates > 0)
            {
                reportDto.AvailableUltimates = new AvailableMethodForComparisonOfUltimatesReportDto[availableUltimates];
                for (int i = 0; i < availableUltimates; i++)
                {
                    var catalogItemReference = options.AvailableUltimates[i];
                    var ultimite = new AvailableMethodForComparisonOfUltimatesReportDto()
                    {
                        Rpid = catalogItemReference.RPID,
                        Name = catalogItemReference.Name,
                        ShortName = catalogItemReference.ShortName,
                        ObjectType = catalogItemReference.ObjectType.ToString(),
                    };
                    reportDto.AvailableUltimates[i] = ultimite;
                }
            }

            // Columns are laid out as the included methods (two per method when a weighted average
            // is shown), then the straight average if shown, then the weighted average. Example:
            // three methods with both averages shown gives the average at index 6 and the weighted
            // average at 7; with only the weighted average, it sits at 6.
            if (reportModel.Columns.Count > 0)
            {
                var averageColumn = numberOfIncludedMethods * (options.ShowWeightedAverage ? 2 : 1);
                var weightedAverageColumn = averageColumn;
                if (options.ShowAverage)
                {
                    weightedAverageColumn++;
                    reportDto.StraightAverage = new double[options.RowCount];
                    for (int i = 0; i < options.RowCount; i++)
                    {
                        // The straight average is read from the column straight after the method
                        // columns, one value per row.
                        reportDto.StraightAverage[i] = (double) reportModel.Columns[averageColumn].GetValue(i);
                    }
                }

                if (options.ShowWeightedAverage)
                {
                    reportDto.WeightedAverage = new double[options.RowCount];
                    for (int i = 0; i < options.RowCount; i++)
                    {
                        // The weighted average index was advanced past the straight average only
                        // when that column is shown.
                        reportDto.WeightedAverage[i] = (double) reportModel.Columns[weightedAverageColumn].GetValue(i);
                    }
                }
            }

            return reportDto;
        }

        /// <summary>
        /// Maps an exhibit reference to its DTO: block name, index as Row and the auto-refresh flag
        /// as Auto. A null reference gives null.
        /// </summary>
        private ExhibitReferenceDto CreateReference(ExhibitReference exhibitReference)
        {
            if (exhibitReference == null)
                return null;

            return new ExhibitReferenceDto
            {
                Block = exhibitReference.Block.ToString(),
                Row = exhibitReference.Index,
                Auto = exhibitReference.AutoRefresh
            };
        }
    }
}
