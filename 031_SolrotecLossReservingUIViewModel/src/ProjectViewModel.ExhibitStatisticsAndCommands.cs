/*
 * Holds the project's per-exhibit-type statistic settings and per-exhibit statistics-visibility
 * and default-SDF flags, and pushes them to every segment and to XEngine. Exhibit ids are reduced
 * with `% 1000` before they are used as keys, so an rpid and any other rpid with the same last
 * three digits share one entry. `CompleteFileLoading` works in a fixed order: it records undefined
 * exhibits, sends type groups to XEngine and pushes statistics to segments. It then finishes
 * segment loading in parallel and only afterwards sends prior factors and weights. The rest covers
 * recalculation commands, bulk default and fill-blank operations that end in a full recalculation,
 * chart option stores and a lookup of dependent method tables across segments.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// ViewModel for the Project.
    /// </summary>
    public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
    {
        /// <exclude/>
        protected void InitializeExhibitTypesStatisticsDictionary()
        {
            // A new dictionary is built on every call, so calling this again resets any statistics
            // set through `SetExhibitTypesStatistics`. Exactly four types get keys, and `Add`
            // cannot collide because the dictionary starts empty.
            ExhibitTypesStatisticsDictionary = new Dictionary<ExhibitType, StatOptions>();
            // Loss exhibits get five volume-weighted items. The two items with 5 differ only by
            // the trailing `true` argument, and list order is the order the items are stored in.
            List<StatItem> lossStatItemList = new List<StatItem>()
            {
                CreateStatItem(StatTypeEnum.Wtd, StatWeightEnum.Volume, 0),
                CreateStatItem(StatTypeEnum.Wtd, StatWeightEnum.Volume, 7),
                CreateStatItem(StatTypeEnum.Wtd, StatWeightEnum.Volume, 5),
                CreateStatItem(StatTypeEnum.Wtd, StatWeightEnum.Volume, 5, true),
                CreateStatItem(StatTypeEnum.Wtd, StatWeightEnum.Volume, 3)
            };
            StatOptions lossStatOptions = new StatOptions() { Stats = lossStatItemList };
            ExhibitTypesStatisticsDictionary.Add(ExhibitType.Loss, lossStatOptions);

            // Ratio exhibits get five unweighted (`StatWeightEnum.None`) items. The third
            // arguments match the loss list, except that the flagged 5 is replaced by 1.
            List<StatItem> ratioStatItemList = new List<StatItem>()
            {
                CreateStatItem(StatTypeEnum.Wtd, StatWeightEnum.None, 0),
                CreateStatItem(StatTypeEnum.Wtd, StatWeightEnum.None, 7),
                CreateStatItem(StatTypeEnum.Wtd, StatWeightEnum.None, 5),
                CreateStatItem(StatTypeEnum.Wtd, StatWeightEnum.None, 3),
                CreateStatItem(StatTypeEnum.Wtd, StatWeightEnum.None, 1)
            };
            StatOptions ratioStatOptions = new StatOptions() { Stats = ratioStatItemList };
            ExhibitTypesStatisticsDictionary.Add(ExhibitType.Ratio, ratioStatOptions);

            // Factor exhibits get a single `Xpo` item.
            List<StatItem> factorStatItemList = new List<StatItem>()
            {
                CreateStatItem(StatTypeEnum.Xpo, StatWeightEnum.None, 0),
            };
            StatOptions factorStatOptions = new StatOptions() { Stats = factorStatItemList };
            ExhibitTypesStatisticsDictionary.Add(ExhibitType.Factor, factorStatOptions);

            // Amount gets an empty list rather than no key, so lookups and segment updates for
            // `Amount` work and simply carry no statistics.
            List<StatItem> amtStatItemList = new List<StatItem>();
            StatOptions amtStatOptions = new StatOptions() { Stats = amtStatItemList };
            ExhibitTypesStatisticsDictionary.Add(ExhibitType.Amount, amtStatOptions);
        }

        public InterpolationOptions GetInterpolationOptions()
        {
            return XEngine.CreateInterpolationOptions();
        }

        public StatOptions GetExhibitTypesStatistics(ExhibitType exhibitType)
        {
            // The dictionary indexer throws `KeyNotFoundException` for any `ExhibitType` other
            // than the four keys set up in `InitializeExhibitTypesStatisticsDictionary`.
            return ExhibitTypesStatisticsDictionary[exhibitType];
        }

        public void SetExhibitTypesStatistics(ExhibitType exhibitType, StatOptions statOptions)
        {
            // The project entry is replaced first and then copied to every existing segment, so
            // project and segments agree. A segment added later picks the new value up through
            // `UpdateExhibitTypeStatistics(Segment)`.
            ExhibitTypesStatisticsDictionary[exhibitType] = statOptions;
            foreach (Segment segment in Segments)
            {
                segment.UpdateExhibitStatistics(exhibitType, statOptions);
            }
        }

        public void SetupExhibitTypes()
        {
            // Order matters: undefined exhibits must be recorded in `_exhibitTypeMap` before
            // `UpdateUdoExhibitTypes` groups that map for XEngine.
            SetUndefinedExhibitTypeExhibits();
            UpdateUdoExhibitTypes();
            UpdateExhibitTypeStatistics();
        }

        public void CompleteFileLoading()
        {
            SetupExhibitTypes();

            // Each segment finishes loading on its own thread-pool task. `Wait` blocks the caller
            // until all are done, and a failure in any task surfaces as an `AggregateException`
            // from it.
            List<Task> tasks = new List<Task>();
            foreach (var segment in Segments)
            {
                tasks.Add(Task.Run(() => segment.CompleteFileLoading()));
            }
            Task.WhenAll(tasks).Wait();

            // Prior SDFs and weights are sent only after every segment has finished loading.
            SendPriorSdfToXEngine();
            PushWeightsToXEngine();
        }

        public IList<TableError> CheckIfProjectUdoNamesAreValid()
        {
            var checker = new DuplicateUdoNamesChecker(ObjectDefinitionManager, GetCatalogRoot());
            return checker.CheckIfProjectUdoNamesAreValid();
        }

        public void UpdateExhibitTypeStatistics()
        {
            // Every stored exhibit type is pushed to every segment, so with four types and three
            // segments this makes twelve `UpdateExhibitStatistics` calls.
            foreach (ExhibitType exhibitType in ExhibitTypesStatisticsDictionary.Keys)
            {
                StatOptions statOptions = ExhibitTypesStatisticsDictionary[exhibitType];
                foreach (Segment segment in Segments)
                {
                    segment.UpdateExhibitStatistics(exhibitType, statOptions);
                }
            }
        }

        /// <summary>
        /// Single-segment form of the loop above, pushing all current statistic options into one
        /// segment.
        /// </summary>
        public void UpdateExhibitTypeStatistics(Segment segment)
        {
            foreach (ExhibitType exhibitType in ExhibitTypesStatisticsDictionary.Keys)
            {
                StatOptions statOptions = ExhibitTypesStatisticsDictionary[exhibitType];
                segment.UpdateExhibitStatistics(exhibitType, statOptions);
            }
        }

        public void RecordExhibitType(ExhibitType exhibitType, int rpid)
        {
            // Only the last three digits are kept. For example, 12345 is stored under 345, and a
            // later rpid such as 7345 overwrites that entry. A negative rpid keeps its sign,
            // because C# remainder follows the dividend.
            int id = rpid % 1000;
            _exhibitTypeMap[id] = exhibitType;
        }

        public void RemoveRpidFromExhibitsPerExhibitTypesDictionary(int rpid)
        {
            int id = rpid % 1000;
            // `Dictionary.Remove` on a missing id returns false and changes nothing.
            _exhibitTypeMap.Remove(id);
        }

        private void UpdateUdoExhibitTypes()
        {
            foreach (var segment in Segments)
            {
                UpdateUdoExhibitTypes(segment);
            }
        }

        public void UpdateUdoExhibitTypes(Segment segment)
        {
            // Inverts the id-to-type map into groups of ids per type. For example, {101: Loss,
            // 205: Ratio, 330: Loss} becomes Loss → [101, 330] and Ratio → [205].
            var lookup = _exhibitTypeMap.ToLookup(i => i.Value, i => i.Key); //value* return sets of key with same value

            foreach (var i in lookup)
            {
                var exhibitIds = i.ToList();
                var exhibitType = i.Key;

                // One XEngine call is made per exhibit type that has at least one recorded id, and
                // types with no ids get no call. The project comes from the segment itself.
                XEngine.InitializeUdoExhibitTypes(segment.Project.GetRPProject(), exhibitType, exhibitIds);
            }
        }

        private void SetUndefinedExhibitTypeExhibits()
        {
            List<int> udoLossExhibits = new List<int>();
            List<int> udoRatioExhibits = new List<int>();
            // XEngine fills the two caller-owned lists, which start empty.
            XEngine.FindUndefinedExhibitTypesExhibits(udoLossExhibits, udoRatioExhibits);

            foreach (int exhibitId in udoLossExhibits)
            {
                RecordExhibitType(ExhibitType.Loss, exhibitId);
                // Undefined loss exhibits start with statistics visible.
                SetRpidToStatisticsVisibilityDictionary(exhibitId, true);
            }

            foreach (int exhibitId in udoRatioExhibits)
            {
                RecordExhibitType(ExhibitType.Ratio, exhibitId);
                // Undefined ratio exhibits start with statistics hidden.
                SetRpidToStatisticsVisibilityDictionary(exhibitId, false);
            }
        }

        public void InitializeStatisticsVisibilityFromRp(List<int> rpids)
        {
            // The keys are copied first so the loop does not enumerate the same collection it
            // writes to. Every known id is then turned off.
            foreach (int key in StatisticsVisibilityDictionary.Keys.ToList())
            {
                StatisticsVisibilityDictionary[key] = false;
            }

            // Only ids already in the dictionary are switched back on. Rpids with no entry are
            // ignored rather than added, so the visible set becomes known ids that match the given
            // rpids modulo 1000.
            foreach (int rpid in rpids)
            {
                int id = rpid % 1000;
                if (StatisticsVisibilityDictionary.ContainsKey(id))
                {
                    SetRpidToStatisticsVisibilityDictionary(id, true);
                }
            }
        }
        /// <summary>
        /// Keys are exhibit ids reduced with `% 1000`, and the value is whether statistics are
        /// shown.
        /// </summary>
        public Dictionary<int, bool> StatisticsVisibilityDictionary { get; private set; }

        public bool ShouldSuppressStatistics(int id)
        {
            // An exhibit is suppressed only when it has an entry set to false; an exhibit with no
            // entry is never suppressed. For example, id 2345 looks up 345, and if that value is
            // false the result is true.
            return StatisticsVisibilityDictionary.TryGetValue(id % 1000, out bool val) && !val;
        }

        /// <exclude/>
        public List<int> GetExhibitStatisticsVisibility(bool visibility)
        {
            // The returned values are the reduced keys, not the original rpids.
            return StatisticsVisibilityDictionary.Keys.ToList().Where(rpid => StatisticsVisibilityDictionary[rpid] == visibility).ToList();
        }

        /// <exclude/>
        internal void UpdateStatisticsVisibility(IEnumerable<Tuple<int, bool>> enumerable)
        {
            // The whole map is replaced instead of merged. Ids that collide after `% 1000` keep
            // the last tuple's value, and one property change is raised after the rebuild.
            StatisticsVisibilityDictionary.Clear();
            foreach (var tuple in enumerable)
            {
                StatisticsVisibilityDictionary[tuple.Item1 % 1000] = tuple.Item2;
            }

            OnPropertyChanged(nameof(StatisticsVisibilityDictionary));
        }

        private Dictionary<ExhibitTypeExhibit, bool> ExhibitDefaultSdfsDictionary { get; set; }

        public bool ShouldHaveDefaultSdfs(ExhibitTypeExhibit ete)
        {
            // On a miss `TryGetValue` leaves `val` false, so an unknown exhibit has no default
            // SDFs.
            _ = ExhibitDefaultSdfsDictionary.TryGetValue(ete, out var val);
            return val;
        }

        public List<int> GetExhibitsDefaultSdfs()
        {
            // Returns the `Rpid` of each entry flagged true, without reducing it with `% 1000`.
            return ExhibitDefaultSdfsDictionary.Keys.ToList().Where(key => ExhibitDefaultSdfsDictionary[key]).Select(key => key.Rpid).ToList();
        }

        public List<int> GetExhibitsDefaultSdfs(ExhibitType exhibitType)
        {
            // Same as the overload above, but also filtered to one exhibit type.
            return ExhibitDefaultSdfsDictionary.Keys.ToList().Where(key => key.ExhibitType == exhibitType && ExhibitDefaultSdfsDictionary[key]).Select(key => key.Rpid).ToList();
        }

        /// <exclude/>
        internal void UpdateExhibitDefaultSdfs(IEnumerable<Tuple<ExhibitTypeExhibit, bool>> exhibits)
        {
            // Also a wholesale replace. Keys are matched with `ExhibitTypeExhibit`'s own equality,
            // and duplicates keep the last flag.
            ExhibitDefaultSdfsDictionary.Clear();
            foreach (var tuple in exhibits)
            {
                ExhibitDefaultSdfsDictionary[tuple.Item1] = tuple.Item2;
            }

            OnPropertyChanged(nameof(ExhibitDefaultSdfsDictionary));
        }

        public ChartDefaultOptions ChartDefaultOptions
        {
            get { return _chartDefaultOptions; }
            set
            {
                _chartDefaultOptions = value;
            }
        }

        public IChartOptionsStore GetChartOptionsStore(string chartType)
        {
            // Null or whitespace names map to the empty-string store, and other names are trimmed,
            // so " Line " and "Line" share one store.
            chartType = string.IsNullOrWhiteSpace(chartType) ? string.Empty : chartType.Trim();
            if (!_chartOptionStores.TryGetValue(chartType, out var store))
            {
                // A store is created on first request and cached, so later calls with the same
                // name return the same instance.
                store = new ChartOptionsStore(null);
                _chartOptionStores[chartType] = store;
            }
            return store;
        }

        /// <exclude/>
        public void SetRpidToStatisticsVisibilityDictionary(int rpid, bool visible)
        {
            // Uses the same `% 1000` reduction as `RecordExhibitType`, so both maps key an exhibit
            // identically.
            int id = rpid % 1000;
            StatisticsVisibilityDictionary[id] = visible;
        }

        /// <exclude/>
        public void RemoveRpidFromStatisticsVisibilityDictionary(int rpid)
        {
            int id = rpid % 1000;
            StatisticsVisibilityDictionary.Remove(id);
        }

        private void SendPriorSdfToXEngine(DateTime priorDateTime, DateTime curValDate)
        {
            // Runs like `CompleteFileLoading`: one task per segment, with the caller blocked until
            // all tasks finish.
            List<Task> tasks = new List<Task>();
            foreach (var segment in Segments)
            {
                tasks.Add(Task.Run(() => segment.SendPriorSdfsToXEngine(priorDateTime, curValDate)));
            }
            Task.WhenAll(tasks).Wait();
        }

        public void GetHistoricalSelectedFactorsLibrariesValuationDates(IList<HistoricalSelectedFactorsLibraryValuationDate> hsflvdList)
        {
            // With no current LOB the caller's list is left untouched.
            if (CurrentLOB == null)
            {
                return;
            }

            CurrentLOB.GetHistoricalSelectedFactorsLibrariesValuationDates(hsflvdList);
        }

        /// <exclude/>
        public void SendPriorSdfToXEngine()
        {
            // A local copy is taken so the null check and both date reads see the same settings
            // instance.
            var settings = _settings;
            if (settings == null)
            {
                return;
            }
            // The prior date is `LenLastCalPeriod` months before the as-of date. For example, an
            // as-of day in May with a period of 3 gives a day in February, which
            // `GetAdjustedValDate` then moves to February's last day.
            DateTime priorDateTime = settings.AsOfDateAsDateTime.AddMonths(-settings.LenLastCalPeriod);
            var curDateTime = settings.AsOfDateAsDateTime;
            SendPriorSdfToXEngine(GetAdjustedValDate(priorDateTime), GetAdjustedValDate(curDateTime));
        }

        private static DateTime GetAdjustedValDate(DateTime newDate)
        {
            // `DaysInMonth` handles leap years. The result is the month's last day at midnight, so
            // any time of day is dropped.
            var days = DateTime.DaysInMonth(newDate.Year, newDate.Month);
            return new DateTime(newDate.Year, newDate.Month, days);
        }

        public void ResetPriorSdfInXEngine()
        {
            // Runs sequentially on the caller's thread, unlike the parallel send of prior SDFs.
            foreach (var segment in Segments)
            {
                segment.ResetPriorFactors();
            }
        }

        public ICommand RecalculateSegmentCommand
        {
            get
            {
                return _recalculateSegmentCommand;
            }
        }

        private void RecalculateSegment()
        {
            if(CurrentLOB != null)
            {
                // `Progress<string>` forwards each status string from the calculation to
                // `TaskManager` as a posted message.
                var progress = new Progress<string>((status) => { TaskManager.PostMessage(status); });
                var recalculator = new SegmentDependencyResolver(this);
                // Recalculates through `SegmentDependencyResolver` with the current LOB as the
                // starting segment.
                recalculator.Calculate(CurrentLOB, progress);
            }
        }

        /// <summary>
        /// The command is enabled only when a current LOB exists and is a calculated segment.
        /// </summary>
        private bool CanRecalculateSegment()
        {
            if (CurrentLOB == null)
            {
                return false;
            }

            return CurrentLOB.IsCalculatedSegment;
        }

        public ICommand RecalculateAllSegmentsCommand
        {
            get
            {
                return _recalculateAllSegmentsCommand;
            }
        }

        public void RecalculateAllSegments()
        {
            // One resolver instance is reused for every calculated segment, with
            // `CalculateSegment` as the callback it is given.
            var recalculator = new SegmentDependencyResolver(this);

            var segments = this.Segments.Where(a => a.IsCalculatedSegment);

            foreach (var seg in segments)
            {
                recalculator.Execute(seg, CalculateSegment);
            }
        }

        private void CalculateSegment(Segment seg)
        {
            // The guard means a non-calculated segment passed in by any caller is never
            // calculated.
            if (!seg.IsCalculatedSegment)
            {
                return;
            }

            // Perform all calculations on a background thread with TaskManager monitoring execution the operation.
            var task = TaskManager.CreateNewTask(false);
            // This status shows while the task runs, and the `Completed` handler replaces it
            // afterwards.
            task.Status = $"Recalculating segment '{seg.Name}'";
            task.Running += (a, b) => { seg.Calculate(); };
            task.Completed += (a, b) => { task.Status = $"Segment {seg.Name} was recalculated"; };
            // Without threading the calculation runs on the calling thread, so the segment is
            // recalculated when this method returns.
            task.Execute(false);
        }

        private bool CanRecalculateAllSegments()
        {
            // Returning false with no segment list keeps the command disabled instead of throwing
            // in `Any`.
            if (Segments == null)
            {
                return false;
            }
            return Segments.Any(a => a.IsCalculatedSegment);
        }

        public ExhibitDefaultsModel ExhibitDefaults
        {
            get
            {
                return _exhibitDefaultsModel;
            }
        }

        public async Task ApplyDefaultSelections(IEnumerable<Segment> segments)
        {
            // When `segments` is null every project segment is used. Segments are processed one
            // after another, and each `ApplyExhibitSelections` is awaited before the next segment
            // starts.
            await this.ExecuteLongRunningOperation(async (report) =>
            {
                List<Guid> selected = new List<Guid>();

                foreach (var s in segments ?? Segments)
                {
                    // `Guid.Parse` throws `FormatException` on a UID that is not a GUID, which
                    // ends the loop for the remaining segments.
                    selected.Add(Guid.Parse(s.UID));
                    await SelectionAutomationProcessor.ApplyExhibitSelections(s.Model, _exhibitDefaultsModel.GetAll());
                    report(s.Name + " exhibit defaults were applied");
                }

                // The processed segment ids replace the stored list. This is the same model object
                // whose defaults were just applied.
                ExhibitDefaults.Segments = selected;

                // All calculated segments in the project are recalculated, not only the ones just
                // processed.
                RecalculateAllSegments();

                return true;
            });
        }

        private List<CatalogItemReference> GetExhibitCatalogitems()
        {
            // Collects references for every catalog leaf of type `TableUIExhibit`.
            return ObjectDefinitionManager.GetCatalogRoot()
                .TraverseLeafs()
                .Where(i => i.DataObjectType == DataObjectTypes.TableUIExhibit)
                .Select(i => i.CatalogRef)
                .ToList();
        }

        private IEnumerable<int> GetDevelopmentExhibits()
        {
            var root = ObjectDefinitionManager.GetCatalogRoot();
            // A missing catalog root yields an empty sequence.
            if (root == null)
            {
                return Enumerable.Empty<int>();
            }

            // The result is lazy, so the catalog is read when it is enumerated, and ids come out
            // reduced with `% 1000`.
            return root.TraverseLeafs()
                .Where(IsDelevopmentExhibit)
                .Select(i => i.Id % 1000);

        }

        private bool IsDelevopmentExhibit(CatalogItem ci)
        {
            // `&&` short-circuits, so the table definition is fetched only for exhibit leaves.
            return ci.DataObjectType == DataObjectTypes.TableUIExhibit && ObjectDefinitionManager.GetTableDefinition(ci.Id).HasSDF;
        }

        private ExhibitDescriptionData CreateExhibitEntry(CatalogItem ci)
        {
            var tbldef = XEngine.GetTableDefinition(ci.Id);
            // The exhibit type comes from XEngine's table definition, and `Rpid` takes the catalog
            // item's `DisplayId`.
            return new ExhibitDescriptionData() { Rpid = ci.DisplayId, ExhibitType = tbldef.ExhibitType, ExhibitName = ci.Name };
        }
        protected List<CatalogItemReference> GetSelectedDefaultSdfsExhibits()
        {
            // Uses the same filter as `GetDevelopmentExhibits`, but returns catalog references
            // instead of reduced ids.
            return ObjectDefinitionManager.GetCatalogRoot()
                .TraverseLeafs()
                .Where(IsDelevopmentExhibit)
                .Select(i => i.CatalogRef)
                .ToList();
        }
        public FillBlanksModel FillBlanksSettings { get; private set; }

        public async Task FillBlanks(IEnumerable<Segment> segments)
        {
            // Mirrors `ApplyDefaultSelections`: sequential per-segment work, the stored segment
            // list replaced, then a full recalculation.
            await this.ExecuteLongRunningOperation(async (report) =>
           {
               var selectedSegments = new List<Guid>();

               foreach (var s in segments ?? Segments)
               {
                   selectedSegments.Add(Guid.Parse(s.UID));
                   await SelectionAutomationProcessor.FillBlanks(s.Model, FillBlanksSettings);
                   report(s.Name + " data defaults were applied");
               }

               FillBlanksSettings.Segments = selectedSegments;

               RecalculateAllSegments();

               return true;
           });
        }

        /// <exclude/>
        public global::ZentaBex.DesktopIntegration.Dtos.ProjectUniquenessDto ProjectUniqueness { get; set; }

        public void StoreCurrentDataStructure()
        {
            // Stores a snapshot of the project's current structure built by the factory.
            ProjectUniqueness = ZentaBex.Integration.ProjectUniquenessFactory.CreateProjectUniquenessDto(this);
        }

        public void UnlockAllTables()
        {
            ApplyToAllSegments(seg => seg.UnlockAllTables());
        }

        public void UpdateSalvageAndSubrogationSign()
        {
            double val = 1.0;
            // Every segment receives the same fixed value of 1.0.
            ApplyToAllSegments(seg => seg.UpdateSalvageAndSubrogationSign(val));
        }

        public bool CanTogglePreviewPane()
        {
            // Always true, so the toggle command is never disabled.
            return true;
        }

        public ICommand TogglePreviewPaneCommand
        {
            get { return _togglePreviewPaneCommand; }
        }

        public void TogglePreviewPane()
        {
            // The setting is flipped first, and then `SegmentChangedEvent` is published with the
            // selected segment so subscribers are notified.
            this.Settings.HideCollectionPreviewPane = !this.Settings.HideCollectionPreviewPane;

            _eventAggregator.GetEvent<SegmentChangedEvent>().Publish(_selectedSegment);
        }

        public Dictionary<int, IList<string>> GetFormulaDrivenAssumptionDependencies(int id)
        {
            Dictionary<int, IList<string>> retVal = new Dictionary<int, IList<string>>();

            ObjectDefinitionManager odm = lazyOdm.Value;
            // Input tables qualify only as auto-selected tables with Box or Generic shape. Methods
            // qualify when a method definition exists. Anything else returns an empty dictionary.
            if (XEngine.IsInput(id))
            {
                var def = odm.GetTableDefinition(id);
                if (def != null && def.TableType == TableTypes.AutoSelectedTable &&
                    (def.Shape == ValueShape.Box || def.Shape == ValueShape.Generic))
                {
                    return FindDependencies(id);
                }
            }
            else if (XEngine.IsMethod(id))
            {
                if (odm.GetMethodDefinition(id) != null)
                {
                    return FindDependencies(id);
                }
            }

            return retVal;
        }

        protected Dictionary<int, IList<string>> FindDependencies(int id)
        {
            Dictionary<int, IList<string>> retVal = new Dictionary<int, IList<string>>();
            // The result maps each matching table's RPID to the UIDs of the segments that load it,
            // in `OrderedSegments` order. For example, RPID 40 found in segments A and C gives 40
            // → [A, C].
            foreach (Segment seg in OrderedSegments)
            {
                var methodAssumptions = seg.Model.GetLoadedTables<IMethodModel>().Where(t => UltimateMatchesTableId(t, id));
                foreach (var assump in methodAssumptions)
                {
                    if (!retVal.ContainsKey(assump.CatalogRef.RPID))
                    {
                        retVal.Add(assump.CatalogRef.RPID, new List<string>() { seg.UID });
                    }
                    else
                    {
                        // A segment with two matching tables of the same RPID adds its UID twice.
                        retVal[assump.CatalogRef.RPID].Add(seg.UID);
                    }
                }
            }
            return retVal;
        }
    }
}
