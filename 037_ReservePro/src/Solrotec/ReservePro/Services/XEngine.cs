/*
 * Keeps the engine's list of open projects and routes every call through it. Catalogue queries,
 * formula checks and reads of shared settings go to one project: the first open project, or a
 * lazily built stand-alone project while the list is empty. Table-library edits and shared
 * settings either go through forward operations to every open project or run on that stand-alone
 * project. Deletes and dependency queries walk the catalogue of each open project first, so the
 * caller learns which segments use a table. A batching counter holds back the refresh of all
 * objects until the outermost batch ends.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.ReservePro.ObjectModel;

namespace Solrotec.ReservePro.Services
{
    /// <summary>
    /// The engine as the application sees it: the open projects (one per segment), the table
    /// library they share and the settings applied to all of them. Library changes go to every
    /// open project (the Forward* operations); queries read the first open project, or the
    /// engine's own library project while none is open.
    /// </summary>
    public static unsafe class XEngine
    {
        /// <summary>
        /// The catalogue type of summary (comparison of ultimates) reports.
        /// </summary>
        public const DataObjectType USER_COMPARISON_REPORTS_UI = DataObjectType.SummaryReport;

        /// <summary>
        /// Threshold for IsIDForGraph: 1000000000 and above count as graph ids, 999999999 does not.
        /// </summary>
        private const int GraphOffset = 1000000000;

        /// <summary>
        /// Registration order matters: index 0 is the project that Library, and with it every query
        /// and the Create library copy, reads from.
        /// </summary>
        internal static readonly List<Project> m_projects = new List<Project>();

        /// <summary>
        /// Built on first use while no project is open and kept afterwards; it is never added to
        /// m_projects, so it stops being used once a project opens.
        /// </summary>
        private static Project s_library;
        /// <summary>
        /// Nesting depth of StartSegmentBatching calls; the refresh runs only when it falls back to
        /// zero.
        /// </summary>
        private static int s_segmentBatching;
        /// <summary>
        /// Cache of hidden table ids, built on the first IsHidden call and never rebuilt, so later
        /// configuration changes are not seen.
        /// </summary>
        private static HashSet<int> s_hidden;

        #region Projects

        /// <summary>
        /// A new project of the given shape, registered with the engine and given the default
        /// statistics and the user-defined objects of the table library (the first open project's).
        /// Null when a period length is not 1, 3, 6 or 12.
        /// </summary>
        public static Project Create(ushort numexpprds, ushort expprdlength, ushort yrfirstexpprd, ushort intervalfirstexpprd, ushort numdevprds, ushort devprdlength, ushort nummonthsfirstdevprd, ushort lastcalprdmonth, bool firstExposureIsAllPrior)
        {
            // Returns null for an unsupported shape before anything is registered, so a failed
            // Create leaves the engine unchanged.
            var project = Project.Create(numexpprds, expprdlength, yrfirstexpprd, intervalfirstexpprd, numdevprds, devprdlength, nummonthsfirstdevprd, lastcalprdmonth);
            if (project == null)
            {
                return null;
            }
            project.SetHasAllPrior(firstExposureIsAllPrior);
            Module1.ConfigureStatOptions(project);
            // The library copy has to come before Register: once the new project is in the list
            // and no other project is open, Library would return the new project itself. The first
            // project ever created gets no copy from the stand-alone library project.
            if (m_projects.Count > 0)
            {
                Module1.RPAddLibraryObjects(project.m_hProject, Library.m_hProject);
            }
            // Only fully configured projects join the list, so later forward operations reach them
            // too.
            Register(project);
            return project;
        }

        /// <summary>
        /// Loads a stored project and registers it like Create does, but skips the statistics
        /// defaults and the library copy, so its own stored objects are kept.
        /// </summary>
        public static Project LoadProjectFromBinary(string uid, byte[] data)
        {
            var project = Project.LoadFileFromBinary(uid, data);
            Register(project);
            return project;
        }

        /// <summary>
        /// The open project whose tag is uid, switched to the named layer; null when none is open.
        /// </summary>
        public static Project SelectProject(string uid, string layer)
        {
            // Tags must match exactly, including case.
            var project = m_projects.FirstOrDefault(p => string.Equals(p.Tag, uid, StringComparison.Ordinal));
            if (project != null)
            {
                Layer l;
                // The layer name is parsed case-insensitively; null, empty or unknown names select
                // Gross. Numeric strings parse as enum values.
                project.SelectLayer(Enum.TryParse(layer, true, out l) ? l : Layer.Gross);
            }
            return project;
        }

        /// <summary>
        /// Adding the same project twice leaves only one entry, so forward operations never run
        /// twice on it.
        /// </summary>
        private static void Register(Project project)
        {
            if (!m_projects.Contains(project))
            {
                m_projects.Add(project);
            }
        }

        /// <summary>
        /// Once the last project is removed, queries fall back to the stand-alone library project.
        /// </summary>
        internal static void Remove(Project project)
        {
            m_projects.Remove(project);
        }

        private static Project Library
        {
            get
            {
                // While projects are open, the first one stands for the whole library, on the
                // basis that forward operations keep all of them alike.
                if (m_projects.Count > 0)
                {
                    return m_projects[0];
                }
                if (s_library == null)
                {
                    // Fixed shape used only to host catalogue and settings queries when no segment
                    // is open.
                    s_library = Project.Create(10, 12, 2000, 12, 10, 12, 12, 12);
                }
                return s_library;
            }
        }

        /// <summary>
        /// Always yields at least one project, so loops over it and the count checks in
        /// DeleteObject and GetDependents never see an empty set.
        /// </summary>
        private static IEnumerable<Project> OpenProjects => m_projects.Count > 0 ? (IEnumerable<Project>)m_projects : new[] { Library };

        /// <summary>
        /// Batches nest: two Starts need two Stops before the refresh runs.
        /// </summary>
        public static void StartSegmentBatching()
        {
            s_segmentBatching++;
        }

        public static void StopSegmentBatching()
        {
            // A Stop with no open batch is ignored and the counter cannot go below zero. Example:
            // Start, Start, Stop leaves 1 and nothing runs; the next Stop reaches 0 and refreshes
            // all objects in every project.
            if (s_segmentBatching > 0 && --s_segmentBatching == 0)
            {
                new ForwardUpdateAllObjects().RunForAllProjects();
            }
        }

        internal static void UpdateExecutingDirectory()
        {
            // Passes the folder that holds this assembly's file to the native layer.
            Module1.RPSetExecutingDirectory(Path.GetDirectoryName(typeof(XEngine).Assembly.Location));
        }

        #endregion

        #region Ids and catalogue

        public static bool IsIDForGraph(int id)
        {
            return id >= GraphOffset;
        }

        /// <summary>
        /// Objects the user added: index (last three digits) above 500, except the system tables
        /// 801 to 804.
        /// </summary>
        public static bool IsUserDefined(int id)
        {
            // Negative ids give a zero or negative remainder and count as not user-defined.
            // Examples: index 501 and 805 are user-defined; 500 and 803 are not.
            var index = id % 1000;
            return index > 500 && (index < 801 || index > 804);
        }

        /// <summary>
        /// Each of these four checks is false when no open project knows the id, since FindSection
        /// then returns 0.
        /// </summary>
        public static bool IsInput(int id) => FindSection(id) == 1000;

        public static bool IsScalar(int id) => FindSection(id) == 4000;

        public static bool IsMethod(int id) => FindSection(id) == 6000;

        public static bool IsReport(int id) => FindSection(id) == 7000;

        private static int FindSection(int id)
        {
            // The first project whose catalogue holds the id decides the section; later projects
            // are not consulted.
            foreach (var project in OpenProjects)
            {
                var entry = project.GetCatalogEntry(id, DataObjectType.DO_NONE);
                if (entry != null)
                {
                    return SectionOf(entry.DataObjectType);
                }
            }
            return 0;
        }

        /// <summary>
        /// The catalogue type of id, or the type its digits give when no project knows it.
        /// </summary>
        public static DataObjectType GetDataObjectType(int id)
        {
            var entry = GetCatalogEntry(id, DataObjectType.DO_NONE);
            // Only the Library project is asked here, unlike FindSection, which tries every open
            // project.
            return entry != null ? entry.DataObjectType : Module1.GetDataObjectType(id);
        }

        public static CatalogItem GetCatalog()
        {
            // This and the lookups below read from the Library project only, so they describe the
            // first open segment.
            return Library.GetCatalogRoot();
        }

        public static CatalogItem GetCatalogEntry(int id, DataObjectType type)
        {
            return Library.GetCatalogEntry(id, type);
        }

        public static CatalogItem GetSourceTable(int id)
        {
            return Library.GetSourceTable(id);
        }

        public static CatalogItem GetParentTable(CatalogItem ci)
        {
            return Library.GetParentTable(ci);
        }

        public static TableDefinition GetTableDefinition(int id)
        {
            return Library.GetTableDefinition(id);
        }

        public static MethodDefinition GetMethodDefinition(int id)
        {
            return Library.GetMethodDefinition(id);
        }

        public static bool IsSummaryReport(CatalogItem ci)
        {
            return Library.IsSummaryReport(ci.Id);
        }

        /// <summary>
        /// True when id stands for the selected or interpolated factors of an exhibit with SDFs:
        /// data type 1 or 7, object type 1 or 2, the exhibit found by the last three digits.
        /// </summary>
        public static bool IsSelectedOrInterpolatedSdf(int id)
        {
            var dataType = Module1.GetIDDataType(id);
            var doType = Module1.GetIDDOType(id);
            // Both id parts must match before any catalogue lookup, so ids of other kinds are
            // rejected without touching a project.
            if ((dataType != 1 && dataType != 7) || (doType != 1 && doType != 2))
            {
                return false;
            }
            // The exhibit is found from the last three digits alone: an id ending in 512 looks up
            // catalogue entry 512 as an exhibit, then reads the definition under that entry's own
            // Id.
            var exhibit = Library.GetCatalogEntry(id % 1000, DataObjectType.DO_EXHIBIT);
            // A missing definition counts as having no SDFs.
            return exhibit != null && Library.GetTableDefinition(exhibit.Id)?.HasSDF == true;
        }

        public static int GetNextIndex(DataObjectType objType, int start)
        {
            return Library.GetNextIndex(objType, start);
        }

        public static ObjectDescription FindExisting(string name, DataObjectType objType)
        {
            return Library.FindExisting(name, objType);
        }

        public static ObjectDescription FindExistingDuplicateUdoNameInSystemTables(string name, DataObjectType objType)
        {
            return Library.FindExistingDuplicateUdoNameInSystemTables(name, objType);
        }

        public static ValueShape GetFormulaShape(IList<FormulaToken> formula, bool requestRow)
        {
            return Library.GetFormulaShape(formula, requestRow);
        }

        public static bool IsFormulaValid(int? id, IList<FormulaToken> formula)
        {
            return Library.IsFormulaValid(id, formula);
        }

        public static IDictionary<int, string> ValidateFormulas(MethodDefinition methodDef)
        {
            return Library.ValidateFormulas(methodDef);
        }

        /// <summary>
        /// Hidden tables come from the hiddenTables list of the XEngineConfig configuration
        /// section: an entry hides the table with its id (and its type, when one is given).
        /// </summary>
        internal static bool IsHidden(CatalogItem item)
        {
            if (s_hidden == null)
            {
                var hidden = new HashSet<int>();
                // A missing or differently typed section leaves the set empty, so nothing is
                // hidden.
                var config = ConfigurationManager.GetSection(nameof(XEngineConfig)) as XEngineConfig;
                if (config != null)
                {
                    foreach (HiddenTable entry in config.HiddenTables)
                    {
                        hidden.Add(entry.Id);
                    }
                }
                s_hidden = hidden;
            }
            // Null items are never hidden.
            return item != null && s_hidden.Contains(item.Id);
        }

        /// <summary>
        /// The catalogue section (1000, 4000, 5000, 6000, 7000) a type names; 0 for any.
        /// </summary>
        internal static int SectionOf(DataObjectType type)
        {
            var value = (int)type;
            // Enum members whose numeric value already equals a section number pass through
            // unchanged.
            if (value == 1000 || value == 4000 || value == 5000 || value == 6000 || value == 7000)
            {
                return value;
            }
            if (type == DataObjectType.DO_CINPUT || type == DataObjectType.Input || type == DataObjectType.ReservePro_InputVM)
            {
                return 1000;
            }
            if (type == DataObjectType.DO_CSCALAR || type == DataObjectType.Scalar || type == DataObjectType.ReservePro_Scale)
            {
                return 4000;
            }
            if (type == DataObjectType.DO_EXHIBIT || type == DataObjectType.Exhibit || type == DataObjectType.ReservePro_Exhibit)
            {
                return 5000;
            }
            if (type == DataObjectType.DO_METHOD || type == DataObjectType.Method || type == DataObjectType.ReservePro_Method)
            {
                return 6000;
            }
            // Summary reports share section 7000 with reports, so IsReport also holds for them.
            if (type == DataObjectType.DO_REPORT || type == DataObjectType.Report || type == DataObjectType.SummaryReport)
            {
                return 7000;
            }
            return 0;
        }

        /// <summary>
        /// The type a catalogue item of the section gets; folders and other ids take the type
        /// their digits give.
        /// </summary>
        internal static DataObjectType TypeOfSection(int section, int id)
        {
            // Items in section 7000 always become SummaryReport, never plain Report.
            switch (section)
            {
                case 1000: return DataObjectType.Input;
                case 4000: return DataObjectType.Scalar;
                case 5000: return DataObjectType.Exhibit;
                case 6000: return DataObjectType.Method;
                case 7000: return DataObjectType.SummaryReport;
                // Ids below 100000000 outside a known section get DO_NONE rather than a type
                // worked out from their digits.
                default: return id >= 100000000 ? Module1.GetDataObjectType(id) : DataObjectType.DO_NONE;
            }
        }

        #endregion

        #region Table library

        public static CatalogItem AddNewInput(int id, string name, string shortName, ValueShape shape, DisplayType dispType, short decimals, IList<FormulaToken> formula, bool isResizable)
        {
            // The add methods return the catalogue item from the stand-alone project when none is
            // open, or whatever the operation's Do gives otherwise.
            return Apply(new ForwardAddNewInputToProjects(id, name, shortName, shape, dispType, decimals, formula, isResizable));
        }

        public static CatalogItem AddNewExhibit(int id, string name, string shortName, DisplayType displayType, short decimals, bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
        {
            return Apply(new ForwardAddNewExhibitToProjects(id, name, shortName, displayType, decimals, hasSdf, formula, exhibitType));
        }

        public static CatalogItem AddNewMethod(MethodDefinition methodDef)
        {
            return Apply(new ForwardAddNewMethodToProjects(methodDef));
        }

        public static void UpdateDefinition(int id, string name, string shortName, DisplayType displayType, bool displayDecimals, IList<FormulaToken> formula)
        {
            Apply(new ForwardUpdateDefinitionToProjects(id, name, shortName, displayType, displayDecimals, formula));
        }

        public static void UpdateExhibit(int id, string name, string shortName, DisplayType displayType, short decimals, bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
        {
            Apply(new ForwardUpdateExhibitToProjects(id, name, shortName, displayType, decimals, hasSdf, formula, exhibitType));
        }

        public static void UpdateMethod(MethodDefinition methodDef)
        {
            Apply(new ForwardUpdateMethodToProjects(methodDef));
        }

        public static void MoveIdToSubGroup(int tableId, int folderId)
        {
            // Runs directly on each project rather than through a forward operation. With none
            // open, the move lands in the stand-alone library project.
            foreach (var project in OpenProjects)
            {
                project.MoveIdToSubGroup(tableId, folderId);
            }
        }

        /// <summary>
        /// Deletes id from every project. When tables in the projects use it in their formulas, or
        /// the caller reports uses of its own (dependent id to segment tags), nothing is deleted
        /// and a DependencyException lists the dependent tables with the projects concerned.
        /// </summary>
        public static int DeleteObject(int id, IDictionary<int, IList<string>> dependenciesFoundInAriusIds)
        {
            // A snapshot, so the project count used for the uniform check below matches the
            // projects that were searched.
            var projects = OpenProjects.ToList();
            var details = new Dictionary<int, IList<Project>>();
            foreach (var project in projects)
            {
                foreach (var dependent in FindDependents(project, id))
                {
                    IList<Project> list;
                    if (!details.TryGetValue(dependent, out list))
                    {
                        details[dependent] = list = new List<Project>();
                    }
                    list.Add(project);
                }
            }
            if (dependenciesFoundInAriusIds != null)
            {
                // Each caller entry adds its key to the map even when none of its tags names an
                // open project, so any caller entry blocks the delete.
                foreach (var kvp in dependenciesFoundInAriusIds)
                {
                    IList<Project> list;
                    if (!details.TryGetValue(kvp.Key, out list))
                    {
                        details[kvp.Key] = list = new List<Project>();
                    }
                    foreach (var tag in kvp.Value ?? new List<string>())
                    {
                        // Tags that match no open project are dropped from the dependent's list.
                        var p = projects.FirstOrDefault(x => x.Tag == tag);
                        if (p != null && !list.Contains(p))
                        {
                            list.Add(p);
                        }
                    }
                }
            }
            if (details.Count > 0)
            {
                // Uniform when each dependent is used in every searched project. Example: with
                // three projects, a table listed for all three keeps it true; a caller entry whose
                // tags match no open project has a count of 0 and makes it false.
                var uniform = details.Values.All(l => l.Count == projects.Count);
                throw new DependencyException("Table " + id + " is used by other tables.", details, uniform);
            }
            // Only checked after the dependency scan, so a blocked delete changes nothing in
            // either branch.
            if (m_projects.Count == 0)
            {
                return Library.DeleteObject(id);
            }
            return new ForwardDeleteObjectToProjects(id).RunForAllProjects();
        }

        /// <summary>
        /// The tables whose formulas use id, each with the tags of the segments where it does; an
        /// empty list means every segment. The caller's own dependencies (formula-driven
        /// assumptions, dependent id to segment tags) are merged in.
        /// </summary>
        public static DependencyCollection GetDependents(int id, Dictionary<int, IList<string>> formulaDrivenDependencies)
        {
            // With no project open this holds only the stand-alone library project, whose single
            // tag then counts as every segment.
            var projects = OpenProjects.ToList();
            var found = new Dictionary<int, List<string>>();
            foreach (var project in projects)
            {
                foreach (var dependent in FindDependents(project, id))
                {
                    List<string> tags;
                    if (!found.TryGetValue(dependent, out tags))
                    {
                        found[dependent] = tags = new List<string>();
                    }
                    tags.Add(project.Tag);
                }
            }
            IDictionary<int, IList<string>> dependencies = new Dictionary<int, IList<string>>();
            foreach (var kvp in found)
            {
                // A table found in every project gets an empty list, meaning all segments.
                // Example: with projects A and B, table 120 found in both maps to an empty list,
                // and table 130 found only in A maps to A's tag.
                dependencies[kvp.Key] = kvp.Value.Count == projects.Count ? new List<string>() : kvp.Value;
            }
            // Computed before the caller's entries are merged in; each caller entry can only turn
            // it false.
            var uniform = found.Values.All(tags => tags.Count == projects.Count);
            if (formulaDrivenDependencies != null)
            {
                foreach (var kvp in formulaDrivenDependencies)
                {
                    IList<string> existing;
                    // Per-segment lists are widened by union without duplicates. A key already
                    // mapped to an empty list stays "every segment" whatever the caller lists.
                    if (dependencies.TryGetValue(kvp.Key, out existing) && existing.Count > 0)
                    {
                        dependencies[kvp.Key] = existing.Union(kvp.Value ?? new List<string>()).ToList();
                    }
                    else if (!dependencies.ContainsKey(kvp.Key))
                    {
                        dependencies[kvp.Key] = kvp.Value ?? new List<string>();
                    }
                    // Any caller entry naming specific segments makes the result non-uniform.
                    uniform &= kvp.Value == null || kvp.Value.Count == 0;
                }
            }
            return new DependencyCollection(dependencies, uniform);
        }

        /// <summary>
        /// A lazy iterator: the project's catalogue is walked only while the caller enumerates, and
        /// both callers do so at once.
        /// </summary>
        private static IEnumerable<int> FindDependents(Project project, int id)
        {
            var comparer = new ReserverProIdComparer();
            foreach (var item in project.GetCatalogRoot().TraverseLeafs())
            {
                // The table itself is skipped by the comparer's notion of equal ids, so a
                // self-reference never blocks its own delete.
                if (comparer.Equals(item.Id, id))
                {
                    continue;
                }
                IEnumerable<FormulaToken> formula = null;
                if (item.DataObjectType == DataObjectType.Method || item.DataObjectType == DataObjectType.SummaryReport)
                {
                    var md = project.GetMethodDefinition(item.Id);
                    // Methods and summary reports have no table formula; their column formulas are
                    // joined into one token sequence, and columns without a formula are skipped.
                    formula = md?.Columns?.Where(c => c.Formula != null).SelectMany(c => c.Formula);
                }
                else
                {
                    formula = project.GetTableDefinition(item.Id)?.Formula;
                }
                // A table is yielded once, however many of its tokens refer to id.
                if (formula != null && formula.Any(t => t.RefId.HasValue && comparer.Equals(t.RefId.Value, id)))
                {
                    yield return item.Id;
                }
            }
        }

        private static CatalogItem Apply(ProjectOperation operation)
        {
            // With no project open the change lands in the stand-alone library project, which a
            // project created later copies its library objects from.
            return m_projects.Count == 0 ? operation.Execute(Library) : operation.Do();
        }

        private static void Apply(ProjectForwardBase operation)
        {
            if (m_projects.Count == 0)
            {
                operation.Execute(Library);
            }
            else
            {
                operation.RunForAllProjects();
            }
        }

        /// <summary>
        /// A manager for previewing table-library changes on a copy of the engine's library;
        /// resetting starts from a new project instead, without the user-defined tables and with
        /// no stored shapes or display totals.
        /// </summary>
        public static IObjectDefinitionManager CreatePreviewObjectManager(bool resetUserDefined, IDictionary<int, ValueShape> extendedShapes, IDictionary<int, bool> fdaDisplayTotals)
        {
            // With reset, the given shapes and display totals are not passed on.
            return resetUserDefined ? new PreviewLibraryManager(null, null) : new PreviewLibraryManager(Library, extendedShapes, fdaDisplayTotals);
        }

        /// <summary>
        /// A preview manager that continues from another preview's project and maps.
        /// </summary>
        public static IObjectDefinitionManager CreatePreviewObjectManager(Project source, IDictionary<int, ValueShape> extendedShapes, IDictionary<int, bool> fdaDisplayTotals)
        {
            return new PreviewLibraryManager(source, extendedShapes, fdaDisplayTotals);
        }

        #endregion

        #region Settings shared by the projects

        public static void SetStatOptions(StatOptions options)
        {
            // Shared settings go through the same Apply routing, so with no project open they land
            // in the stand-alone library project.
            Apply(new ForwardSetStatOptions(options));
        }

        public static void SetStatisticsFlags(bool excludeAPInStats, bool abbreviateLabels)
        {
            Apply(new ForwardStatisticsFlags(excludeAPInStats, abbreviateLabels));
        }

        public static void SetStatisticsFlags(Project project, bool excludeAPInStats, bool abbreviateLabels)
        {
            // Changes only the given project, unlike the overload above.
            project.SetStatisticsFlags(excludeAPInStats, abbreviateLabels);
        }

        public static StatFlags GetStatisticsFlags()
        {
            // Read from the Library project only.
            var options = Library.GetStatOptions();
            return new StatFlags { ExcludeAPInStats = options.ExcludeAPInStats, AbbreviateLabels = options.AbbreviateLabels };
        }

        public static InterpolationOptions CreateInterpolationOptions()
        {
            // Built from the Library project's native handle.
            return InterpolationOptions.Load(Library.m_hProject);
        }

        public static void SetInterpolationOptions(InterpolationOptions options)
        {
            Apply(new ForwardSetInterpolationOptions(options));
        }

        public static void SetSalvageAndSubrogationSignOneOrMinusOne(Project project, double sign)
        {
            // Affects only the given project; the sign is passed to the native layer as given.
            Module1.RPSetSalvageSign(project.m_hProject, sign);
        }

        public static void InitializeUdoExhibitTypes(Project project, ExhibitType exhibitType, List<int> exhibitIds)
        {
            foreach (var id in exhibitIds)
            {
                // Every type is set before the project reinitializes its exhibit types, so the
                // project rebuilds them once from the full set.
                Module1.RPSetExhibitType(project.m_hProject, id, (int)exhibitType);
            }
            project.InitializeExhibitTypes();
        }

        /// <summary>
        /// User-defined exhibits with no exhibit type: those with SDFs count as loss exhibits, the
        /// others as ratio exhibits.
        /// </summary>
        public static void FindUndefinedExhibitTypesExhibits(List<int> lossExhibits, List<int> ratioExhibits)
        {
            // Only the Library project is scanned. Results are appended, so the caller's lists
            // keep any entries they already held.
            foreach (var item in Library.GetCatalogRoot().TraverseLeafs().Where(i => i.DataObjectType == DataObjectType.Exhibit && IsUserDefined(i.Id)))
            {
                var def = Library.GetTableDefinition(item.Id);
                if (def == null || def.ExhibitType != ExhibitType.Undefined)
                {
                    continue;
                }
                (def.HasSDF ? lossExhibits : ratioExhibits).Add(item.Id);
            }
        }

        public static void GetFirstDevelopmentAgeOfIterpolatedHistoricalSelectedFactor(FirstAgeOfInterpolatedHistoricalFactors result)
        {
            // The caller's result object is filled from the Library project's native handle.
            Module1.RPGetFirstInterpolatedAge(Library.m_hProject, result);
        }

        #endregion
    }
}
