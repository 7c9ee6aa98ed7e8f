/*
 * Manages the project lifecycle for the view model. LoadProject clears the shared object manager
 * and fills a new view model from the file. SaveProject, ExportProject and GetApjStream resize and
 * recalculate everything before writing. CloseProject clears and disposes the segments and the
 * current project. The AddSegment overloads all go through InternalAddSegment, each with a
 * different source for the underlying project object. The current project and its save path are
 * shared state, and SetProjectFileParts derives the file name, folder name and folder path from
 * that path. The file also pushes chart defaults into stores and segments and round-trips the
 * measure map as JSON.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;

using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.ReservePro.ObjectModel;

using Newtonsoft.Json;

using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Project = Solrotec.ReservePro.ObjectModel.Project;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
    {
        /// <summary>
        /// Owned by this view model: LoadProject sets it, SaveProject replaces and disposes a
        /// different one, and CloseProject disposes it and sets it to null.
        /// </summary>
        public IAriusProject _currentProject;


        #region Properties

        /// <summary>
        /// Starts as an empty list, so the property returns null only if a caller assigns null.
        /// </summary>
        private List<Solrotec.LossReserving.UI.ViewModel.Model.ExternalFactorsLibrary> _externalFactorsLibraries = new List<Solrotec.LossReserving.UI.ViewModel.Model.ExternalFactorsLibrary>();

        #endregion

        /// <summary>
        /// Refreshes the chart option stores based on the new defaults
        /// </summary>
        /// <param name="rowSelections"></param>
        internal void ResetChartRowSelections(Solrotec.LossReserving.UI.ViewModel.VM.ChartOptionsViewModel rowSelections)
        {
            // The four object-type settings are copied into the shared defaults first, because the
            // stores and segments below read from _chartDefaultOptions.
            _chartDefaultOptions.UpdateInputs(rowSelections.GetSettings(DataObjectType.Inputs));
            _chartDefaultOptions.UpdateExhibits(rowSelections.GetSettings(DataObjectType.Exhibits));
            _chartDefaultOptions.UpdateMethods(rowSelections.GetSettings(DataObjectType.Methods));
            _chartDefaultOptions.UpdateReports(rowSelections.GetSettings(DataObjectType.Reports));

            // Each store is keyed by chart type, and that key selects which default setting the
            // store resolves.
            foreach (var kvp in _chartOptionStores)
            {
                ResetRecentPeriodsOption(_chartDefaultOptions, kvp.Value, kvp.Key);
            }

            foreach (var segment in Segments)
            {
                segment.ResetChartRowSelections(_chartDefaultOptions);
            }

        }

        /// <summary>
        /// Gives the store a resolver that receives its table list and looks up the first table's
        /// catalog entry. It returns the setting for this chart type and the entry's object type,
        /// or null when no entry exists. An empty table list makes First throw.
        /// </summary>
        private void ResetRecentPeriodsOption(Solrotec.LossReserving.UI.ViewModel.Options.ChartDefaultOptions newOptions, IChartOptionsStore store, string chartType)
        {
            store.UpdateDefaults(tables => {
                CatalogItem catalogEntry = ObjectDefinitionManager.GetCatalogEntry(tables.First(), DataObjectType.Reserve);
                if (catalogEntry != null)
                {
                    return newOptions.GetSetting(chartType, catalogEntry.DataObjectType);
                }
                return null;
            });
        }

        public bool CopySegment(string SegmentName, string NewSegmentName, string NewSegmentDescription)
        {
            // Matches the exact name; First throws InvalidOperationException when no segment has
            // that name.
            var copiedSegment = Segments.First(n => n.Name == SegmentName);
            var copyResult = CopySegmentForAPI(copiedSegment, NewSegmentName);
            // The description is applied only when the copy produced a segment, and the return
            // value reports that same condition.
            if (copyResult != null)
            {
                copyResult.Description = NewSegmentDescription;
            }
            return (copyResult != null);
        }

        #region Methods

        /// <summary>
        ///  Finishes initialization for a segment if additional initialization is necessary.
        /// </summary>
        /// <param name="seg"></param>
        /// <returns></returns>
        private Segment EnsureDefaultDimensions(Segment seg)
        {
            // Dimension values are filled in only once the project has initialized its dimensions;
            // otherwise the segment is returned unchanged.
            if (HasInitializedDimensions)
            {
                seg.InititalizeDimensionsValues();
            }

            return seg;
        }

        /// <summary>
        /// Create a new LOB and adds to the project
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="businessUnit"></param>
        /// <param name="description2"></param>
        /// <returns>the new segment created</returns>
        public Segment AddSegment(string name, string description, string businessUnit, string description2, bool Resize = true)
        {
            // Passes a null project object, leaving its creation to InternalAddSegment.
            return InternalAddSegment(name, description, businessUnit, description2, null, Resize);
        }

        public Segment AddSegment(string name, string description, Guid guid, bool Resize = true)
        {
            // Builds the project object from the caller's guid, so the segment's project identity
            // is chosen by the caller.
            var project = CreateProject(guid);
            return InternalAddSegment(name, description, null, null, project, Resize);
        }

        public Segment AddSegment(string name, string description)
        {
            // A fresh guid on each call means two calls never share a project identity; Resize
            // takes its default of true.
            return AddSegment(name, description, Guid.NewGuid());
        }

        public Segment AddSegment(string name, string description, string uid, string layer)
        {
            // Selects an existing engine project by uid and layer, and resize is always requested.
            var project = Solrotec.ReservePro.Services.XEngine.SelectProject(uid, layer);

            return InternalAddSegment(name, description, null, null, project, true);
        }

        internal Segment AddSegment(string name, string description, Project xProject)
        {
            // Uses an already built project object with resize turned off.
            return InternalAddSegment(name, description, null, null, xProject, false);
        }

        public ISegmentCloner CreateSegmentCloner()
        {
            return new Solrotec.LossReserving.UI.ViewModel.ProjectViewModel.SegmentCloner(this);
        }
        #endregion

        #region Export

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Project_ViewModel; }
        }

        #endregion


        public string[] SegmentNames
        {
            get {
                // Returns null when Segments is null; otherwise names come in Segments order, with
                // duplicates kept.
                if (Segments != null)
                {
                    List<string> names = new List<string>();
                    foreach(var segment in Segments)
                    {
                        names.Add(segment.Name);
                    }
                    return names.ToArray();
                }
                return null;
            }
        }

        public List<Tuple<string, string>> SegmentNameUIDs
        {
            get {
                // Unlike SegmentNames, there is no null check here, so a null Segments throws.
                List<Tuple<string, string>> nameUids = new List<Tuple<string, string>>();

                foreach (var segment in Segments)
                {
                    nameUids.Add(new Tuple<string, string>(segment.Name, segment.UID));
                }

                return nameUids;
            }
        }

        public IAriusProject CurrentProject { get => _currentProject; }

        public void CloseProject()
        {
            Id = 0;
            RecyclePropertyObservable();
            if (Segments != null)
            {
                // The snapshot lets the segments be cleaned and disposed after the collection
                // itself has been emptied.
                var segments = Segments.ToList();

                Action clearSegments = () =>
                {
                    Segments.Clear();
                };

                // Under automation with a dispatcher, the clear is queued with BeginInvoke. The
                // disposal loop below can then run before the collection is actually cleared.
                if (VMBase._dispatcher != null && ObjectManager.isFromAutomation)
                {
                    VMBase._dispatcher.BeginInvoke(clearSegments, Array.Empty<object>());
                }
                else
                {
                    clearSegments();
                }


                SelectedPrintedSegments.Clear();

                foreach(var segment in segments)
                {
                    // Formula-driven assumptions are cleaned before Dispose for each segment.
                    segment.CleanFormulaDrivenAssumptions();
                    segment.Dispose();
                }
            }
            // The save path is reset only when a project was open.
            if(_currentProject != null)
            {
                _currentProject.Dispose();
                _currentProject = null;
                ProjectSaveFilePath = string.Empty;
            }

            // Passing null resets the chart styles once nothing is loaded.
            Options.ChartStyleManager.UpdateStyles(null);
        }

        /// <summary>
        /// First updates all of the calculations, then saves the project file.
        /// </summary>
        /// <returns></returns>
        public bool SaveProject(IAriusProject project, bool export = false)
        {
            if (project == null)
            {
                throw new ArgumentNullException(nameof(project));
            }

            // An export leaves the current project and save path alone. Otherwise the given
            // project becomes current, any different previous one is disposed, and its path
            // becomes the save path.
            if (!export)
            {
                if (project != _currentProject)
                {
                    if(_currentProject != null)
                    {
                        _currentProject.Dispose();
                    }
                    _currentProject = project;
                }

                ProjectSaveFilePath = project.FilePath;
            }

            // Recalculation runs in both modes, so the written file always reflects current
            // results.
            RecalculateAllForOutput();
            ObjectManager.SaveProjectFile(project);
            return true;
        }


        private void RecalculateAllForOutput()
        {
            StatusBarHandler.ResetStatus();
            // The cached historical factor libraries are dropped, so they are rebuilt from the
            // recalculated data.
            _historicalFactorsLibraryDictionary.Clear();
            var calcStopWatch = new PerformanceDiagnostics("RecalculateAllSegments");
            // Always make sure the calcs are done.
            ObjectManager.Resize(ObjectManager.BehaviorScope.ALL, null);
            // Only the recalculation is bracketed by timing events; the resize above is not.
            calcStopWatch.LogEvent("Starting Recalc");
            ObjectManager.ReCalculate(ObjectManager.BehaviorScope.ALL, "Part: output write");
            calcStopWatch.LogEvent("Ended Recalc.");

        }


        /// <summary>
        /// Works like SaveProject with export set, leaving the current project untouched, but
        /// without the null check.
        /// </summary>
        public bool ExportProject(IAriusProject project)
        {

            RecalculateAllForOutput();

            ObjectManager.SaveProjectFile(project);
            return true;
        }

        /// <summary>
        /// Writes into the caller's stream after a full recalculation; the caller owns the stream
        /// and its position.
        /// </summary>
        public void GetApjStream(MemoryStream apjStream)
        {
            RecalculateAllForOutput();
            ObjectManager.GetApjStream(apjStream);
        }

        /// <summary>
        /// Loads a .APJ file from the file system and returns a ProjectViewModel based on the
        /// file contents.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="systemDefaults"></param>
        /// <returns></returns>
        public static ProjectViewModel LoadProject(IAriusProject project, ISystemDefaultSettings systemDefaults)
        {
            ObjectManager om = ObjectManager.Instance;
            // Everything the shared object manager held from any earlier project is removed before
            // reading.
            om.ClearAll();

            ProjectViewModel pVM = om.LoadProjectFile(project, new ProjectViewModel(systemDefaults));
            pVM._currentProject = project;
            pVM.ProjectSaveFilePath = project.FilePath;

            // Statistics options come from the first segment's engine project and apply to all
            // exhibit types; with no segments this step is skipped.
            var seg = pVM.Segments.FirstOrDefault();
            if(seg != null)
            {
                //Set stat options.
                var statOptions = seg.Project.GetRPProject().GetStatOptions();
                pVM.SetExhibitTypesStatistics(ExhibitType.All, statOptions);
            }

            foreach (var ls in pVM.Segments)
            {
                // Assigning the stored value back through the setter reapplies the extrapolation
                // periods after loading.
                ls.SetNumberOfPeriodsForPaymentPatternExtrapolation(ls.NumberOfPeriodsForPaymentPatternExtrapolation);
                // The segment's data has been read back, so its stochastic inputs now follow the
                // saved table choices.
                ls.Data?.SetMapping(pVM.Settings.StochasticTableMapper);
            }

            // When no structure object is found, structureUpdated stays false and the load is
            // treated as failed.
            var structure = om.FindObjectFromExportID(eDataObjectType.Project_Structure) as Structure;
            bool structureUpdated = false;
            if (structure != null)
            {
                structureUpdated = structure.StructureChanged();
            }

            // Recalculation runs only if the resize returned true. A false StructureChanged
            // discards the view model and reports an error.
            if (structureUpdated)
            {
                structureUpdated = structureUpdated && om.Resize(ObjectManager.BehaviorScope.ALL, null);
                structureUpdated = structureUpdated && om.ReCalculate(ObjectManager.BehaviorScope.ALL, "");
            }
            else
            {
                Belnevan.Client.Common.ErrorHandler.Report("Failed to update structure information - project not loaded.", null, Belnevan.Client.Common.ErrorHandler.ReportType.Error, null);
                pVM = null;
            }

            if (pVM != null)
            {
                // Selects the first segment in display order, or null for an empty project.
                pVM.CurrentLOB = pVM.OrderedSegments.FirstOrDefault();
            }
            // Runs even when the load failed and null is returned.
            RefreshNavigation();
            return pVM;
        }

        public void DeleteSegment(Segment Seg)
        {
            // A segment not found in OrderedSegments falls back to the last position.
            var index = OrderedSegments.IndexOf(Seg);
            if (index == -1)
            {
                index = OrderedSegments.Count - 1;
            }
            Segments.Remove(Seg);
            ObjectManager.RemoveSegment(Seg.UID);
            Seg.Dispose();
            //Always make sure the calcs are done.
            ObjectManager.Resize(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY, null);
            ObjectManager.ReCalculate(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY, "");

            // Deleting the last segment moves the selection to the new last one. If no segments
            // remain, the selection is cleared.
            if (OrderedSegments.Count > index)
            {
                CurrentLOB = OrderedSegments[index];
            }
            else
            {
                index = OrderedSegments.Count - 1;
                CurrentLOB = index >= 0 ? OrderedSegments[index] : null;
            }
        }

        /// <summary>
        /// Returns the index of a LOB found by its UID.  Note:  This function returns
        /// -1 if not found.
        /// </summary>
        /// <param name="UID"></param>
        /// <returns></returns>
        public int GetSegmentIndexFromUID(string UID)
        {
            for (int i = 0; i < Segments.Count; i++)
            {
                // The comparison ignores case, unlike ResolveSegmentById, which needs an exact UID
                // match.
                if (String.Compare(Segments[i].UID, UID, true) == 0)
                {
                    return i; //return early
                }
            }
            return -1; //not found
        }

        public Segment ResolveSegmentById(string UID)
        {
            if(Segments != null)
            {
                return Segments.FirstOrDefault((seg)=> seg.UID == UID);
            }
            return null;
        }

        #region IProjectViewModelData implementation
        [XmlIgnore]
        public string CompleteProjectFileName
        {
            get
            {
                return _completeProjectFileName;
            }
            set
            {
                _completeProjectFileName = value;
            }
        }

        [XmlIgnore]
        public string FolderPath
        {
            get
            {
                return _folderPath;
            }
            set
            {
                _folderPath = value;
            }
        }

        [XmlIgnore]
        public string FolderName
        {
            get
            {
                return _folderName;
            }
            set
            {
                _folderName = value;
            }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                // Setting the same value does nothing. The flag can go from false to true, but
                // going back to writable throws.
                if (_isReadOnly == value)
                {
                    return;
                }

                if (_isReadOnly)
                {
                    throw new InvalidOperationException("Cannot make a read-only ProjectViewModel writable.");
                }

                _isReadOnly = value;
            }
        }

        public void SetProjectFileParts()
        {
            if (String.IsNullOrWhiteSpace(ProjectSaveFilePath))
            {
                return;
            }
            // Splits on backslash only. For example, D:\Work\Q1\file.apj gives the file name
            // file.apj, the folder name Q1 and the folder path D:\Work\Q1.
            var filePath = ProjectSaveFilePath.Split('\\');

            // Split always returns at least one element, so the file name is always set here.
            if (filePath.Length > 0)
            {
                CompleteProjectFileName = filePath[filePath.Length - 1];
            }

            // With no backslash, FolderName and FolderPath are not touched and keep any earlier
            // values.
            if (filePath.Length > 1)
            {
                FolderName = filePath[filePath.Length - 2];
            }

            int lastindex = ProjectSaveFilePath.LastIndexOf("\\");
            if (lastindex >= 0)
            {
                FolderPath = ProjectSaveFilePath.Substring(0, lastindex);
            }
        }

        /// <summary>
        /// Fires off the property notifications that allow the control bindings to update after a paste operation.
        /// </summary>
        public void Refresh()
        {
            // Raising both notifications makes bindings reread the collection and the selection
            // after content changes in place.
            OnPropertyChanged(() => Segments);
            OnPropertyChanged(() => CurrentLOB);
        }

        #endregion

        public List<Model.ExternalFactorsLibrary> ExternalFactorsLibraries { get => _externalFactorsLibraries; set => _externalFactorsLibraries = value; }

        public virtual Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, Solrotec.LossReserving.UI.ViewModel.Model.HistoricalFactorsLibrary>> HistoricalFactorsLibraryDictionary
        {
            get => _historicalFactorsLibraryDictionary;
            set => SetProperty(ref _historicalFactorsLibraryDictionary, value);
        }

        internal void NotifyHistoricalFilterChanged()
        {
            // Announces a change to the dictionary without replacing it, for filter changes made
            // inside the existing instance.
            OnPropertyChanged("HistoricalFactorsLibraryDictionary");
        }

        internal string SerializedMeasureMap
        {
            // Serialized with Newtonsoft.Json; the setter reads the same JSON shape back as a list
            // of data fields.
            get { return JsonConvert.SerializeObject(MeasureMap); }
            set {
                try
                {
                    // A deserialization failure is logged and leaves MeasureMap unchanged.
                    MeasureMap = JsonConvert.DeserializeObject<IList<Solrotec.Data.Interfaces.DataField>>(value);
                }
                catch(Exception ex)
                {
                    Belnevan.Client.Common.ErrorHandler.Log("Cannot load MeasureMap: " + ex.Message, nameof(SerializedMeasureMap));
                }

        }
    }
       
    }
}
