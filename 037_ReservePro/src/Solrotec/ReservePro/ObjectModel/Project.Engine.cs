/*
 * Builds a Project around a native engine project. Its settings, catalogue, definitions and
 * table-library edits are forwarded to Module1 calls on m_hProject. The constructor caches the
 * project shape through LoadShape and sets the extrapolation count and the first-row flag. Every
 * operation that changes rows or columns then runs AfterShapeChange, which reloads the cached
 * shape and reconnects the adapters before notifying subscribers. An id passed in may carry a
 * graph part; DelGraphIDOf strips it before most engine lookups. The catalogue tree is rebuilt on
 * each GetCatalogRoot call, and summary-report options are derived from it.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;

namespace Solrotec.ReservePro.ObjectModel
{
    /// <summary>
    /// The members of Project that reach the engine through its catalogue, definitions, shape and
    /// settings; Project.cs holds the adapters and the refresh logic.
    /// </summary>
    public unsafe partial class Project
    {
        /// <summary>
        /// Base ids of the catalogue sections. AddNewInput adds into section 1000 and AddNewExhibit
        /// into section 5000.
        /// </summary>
        private static readonly int[] CatalogSections = { 1000, 4000, 5000, 6000, 7000, 8000, 9000 };

        /// <summary>
        /// The layer given becomes m_curLayer, which is used later to open objects and read their
        /// status.
        /// </summary>
        internal Project(CProject* project, int layer)
        {
            if (project == null)
            {
                throw new ArgumentNullException(nameof(project));
            }
            m_hProject = new RPHandle(project);
            m_curLayer = layer;
            m_shapeChanged = new Subject<RpShape>();
            m_dataStatusChanged = new Subject<RpDataStatus>();
            m_inputs = new Dictionary<int, CInputAdapterBase>();
            m_methods = new Dictionary<int, CMethodAdapter>();
            m_exhibits = new Dictionary<int, CExhibitAdapter>();
            // The shape fields are filled first, so the steps after this one see the real
            // dimensions.
            this.LoadShape();
            // A project without the payment pattern table has no extrapolation periods.
            if (this.GetCatalogEntry(801, DataObjectType.DO_CINPUT) != null)
            {
                // A negative setting is clamped to 0 before the cast to uint. For example, -3
                // gives 0 and 6 gives 6, where an unchecked cast of -3 would give 4294967293.
                m_numberOfExtrapolationPeriods = (uint)Math.Max(0, this.LoadExtrapolationSettings());
            }
            // The flag is computed from the stored all-prior setting, with no statistics options
            // passed.
            this.UpdateExcludingFirstRowFlag(this.HasAllPrior(), null);
        }

        public static Project LoadFileFromBinary(string uid, byte[] data)
        {
            // The binary is always opened on the Net layer, and Tag is set only after the
            // constructor has run.
            var project = new Project(Module1.RPLoadBinary(data), (int)Layer.Net);
            project.Tag = uid;
            return project;
        }

        public byte[] GetBinary()
        {
            var bytes = Module1.RPSaveBinary(m_hProject);
            GC.KeepAlive(this);
            return bytes;
        }

        private void LoadShape()
        {
            var shape = Module1.RPGetShape(m_hProject);
            // The engine returns the shape as an array read by position. Index 0 is the layer
            // count; indices 1 to 4 describe exposure periods, 5 to 7 development periods, and 8
            // the last calendar month. Each value is narrowed to ushort.
            m_numlayers = (ushort)shape[0];
            m_numexpprds = (ushort)shape[1];
            m_expprdlength = (ushort)shape[2];
            m_yrfirstexpprd = (ushort)shape[3];
            m_intervalfirstexpprd = (ushort)shape[4];
            m_numdevprds = (ushort)shape[5];
            m_devprdlength = (ushort)shape[6];
            m_nummonthsfirstdevprd = (ushort)shape[7];
            m_lastcalprdmonth = (ushort)shape[8];
            // The first exposure date is not part of the shape array and is read with a separate
            // call.
            m_firstExpoDate = Module1.RPGetFirstExposureDate(m_hProject);
        }

        #region Shape

        public int LastCalendarPeriodMonth => m_lastcalprdmonth;

        public int FirstDevelopmentPeriod => m_nummonthsfirstdevprd;

        /// <summary>
        /// The end of the first exposure period.
        /// </summary>
        public DateTime FirstExposureDate
        {
            get => m_firstExpoDate;
            set
            {
                // The engine is written first. If that call throws, the cached date keeps its old
                // value.
                Module1.RPSetFirstExposureDate(m_hProject, value);
                m_firstExpoDate = value;
            }
        }

        public AgeIncrementEnum PaymentPatternAgeIncrement
        {
            // The increment is stored in the engine as an integer property and cast to the enum in
            // both directions.
            get => (AgeIncrementEnum)Module1.RPGetInt(m_hProject, Module1.PROP_AGE_INCREMENT);
            set => Module1.RPSetInt(m_hProject, Module1.PROP_AGE_INCREMENT, (int)value);
        }

        public string WorkflowDescription
        {
            get => Module1.RPGetText(m_hProject, Module1.TEXT_WORKFLOW);
            set => Module1.RPSetText(m_hProject, Module1.TEXT_WORKFLOW, value);
        }

        public string Notes
        {
            get => Module1.RPGetText(m_hProject, Module1.TEXT_NOTES);
            set => Module1.RPSetText(m_hProject, Module1.TEXT_NOTES, value);
        }

        public string GetDescription()
        {
            return Module1.RPGetText(m_hProject, Module1.TEXT_DESCRIPTION);
        }

        public void SetDatesFormat(string format)
        {
            Module1.RPSetText(m_hProject, Module1.TEXT_DATES_FORMAT, format);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasAllPrior()
        {
            // Any nonzero stored value means the project has an all-prior row.
            var result = Module1.RPGetInt(m_hProject, Module1.PROP_ALL_PRIOR) != 0;
            GC.KeepAlive(this);
            return result;
        }

        public void SetHasAllPrior([MarshalAs(UnmanagedType.U1)] bool value)
        {
            Module1.RPSetInt(m_hProject, Module1.PROP_ALL_PRIOR, value ? 1 : 0);
            // The new value is passed straight to the flag update, without reading it back from
            // the engine.
            this.UpdateExcludingFirstRowFlag(value, null);
        }

        public void UpdateShape(int firstDevelopmentPeriod, int lastCalendarPeriodMonth)
        {
            Module1.ThrowOnError(Module1.RPUpdateShape(m_hProject, firstDevelopmentPeriod, lastCalendarPeriodMonth), "Cannot update the project shape");
            // Only development columns are reported as changed, with no exposure shift.
            this.AfterShapeChange(false, false, true);
        }

        public void AddNewEval([MarshalAs(UnmanagedType.U1)] bool addExposures, [MarshalAs(UnmanagedType.U1)] bool addDevelopments, [MarshalAs(UnmanagedType.U1)] bool clearSdfs)
        {
            // The flag is true only while the engine call runs. The finally block clears it even
            // when the call throws, and in that case AfterShapeChange is not reached.
            this.IsAddingNewEvaluation = true;
            try
            {
                Module1.ThrowOnError(Module1.RPAddNewEval(m_hProject, addExposures, addDevelopments, clearSdfs), "Cannot add an evaluation");
            }
            finally
            {
                this.IsAddingNewEvaluation = false;
            }
            // Exposures and developments are reported as changed exactly when they were asked to
            // be added.
            this.AfterShapeChange(false, addExposures, addDevelopments);
        }

        public void DelLastEval()
        {
            this.IsRemovingLastEvaluation = true;
            try
            {
                Module1.ThrowOnError(Module1.RPDelLastEval(m_hProject), "Cannot remove the last evaluation");
            }
            finally
            {
                this.IsRemovingLastEvaluation = false;
            }
            // Removing an evaluation is reported as an exposure change, not a development change.
            this.AfterShapeChange(false, true, false);
        }

        public void AppendPriorExp()
        {
            // Inserting at position 0 with false adds an ordinary prior period; AppendAllPriorRow
            // passes true to add the all-prior row.
            Module1.ThrowOnError(Module1.RPInsertExposure(m_hProject, 0, false), "Cannot add a prior exposure period");
            this.AfterShapeChange(true, true, true);
        }

        public void RemoveOldestExp(PriorRowAlgorithm priorOption)
        {
            Module1.ThrowOnError(Module1.RPRemoveOldestExposure(m_hProject, (int)priorOption), "Cannot remove the oldest exposure period");
            // The algorithm choice is passed to the engine as its integer value.
            this.AfterShapeChange(true, true, true);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AppendAllPriorRow([MarshalAs(UnmanagedType.U1)] bool clearSdfs)
        {
            // When the row already exists, false is returned without touching the engine.
            if (this.HasAllPrior())
            {
                return false;
            }
            // Any nonzero engine result returns false and skips the shape reload, so no subscriber
            // is notified.
            if (Module1.RPInsertExposure(m_hProject, 0, true) != 0)
            {
                return false;
            }
            this.AfterShapeChange(true, true, true);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveAllPriorRow([MarshalAs(UnmanagedType.U1)] bool clearSdfs)
        {
            // When there is no all-prior row, false is returned without touching the engine.
            if (!this.HasAllPrior())
            {
                return false;
            }
            if (Module1.RPRemoveAllPrior(m_hProject) != 0)
            {
                return false;
            }
            this.AfterShapeChange(true, true, true);
            return true;
        }

        /// <summary>
        /// 0 on success, else the engine's error code; the shape is reloaded only on success.
        /// </summary>
        public int CompressRows(int newExpPrdLen)
        {
            // A development length of 0 compresses only the rows. For example, a new length of 12
            // regroups exposure periods and leaves the columns alone.
            var rc = Module1.RPCompress(m_hProject, newExpPrdLen, 0, false, false);
            if (rc == 0)
            {
                this.AfterShapeChange(false, true, false);
            }
            return rc;
        }

        public int CompressCols(int newDevPrdLen, [MarshalAs(UnmanagedType.U1)] bool leaveCol1, [MarshalAs(UnmanagedType.U1)] bool clearSdf)
        {
            // An exposure length of 0 compresses only the columns; leaveCol1 and clearSdf go to
            // the engine as given.
            var rc = Module1.RPCompress(m_hProject, 0, newDevPrdLen, leaveCol1, clearSdf);
            if (rc == 0)
            {
                this.AfterShapeChange(false, false, true);
            }
            return rc;
        }

        /// <summary>
        /// Reloads the shape, reconnects the adapters to the resized tables and tells subscribers.
        /// </summary>
        private void AfterShapeChange(bool expoShift, bool expoChange, bool devChange)
        {
            // The shape cache and the first-row flag are refreshed before the adapters are
            // disconnected and reconnected. Subscribers are told last, so their handlers see the
            // new shape and reconnected adapters.
            this.LoadShape();
            this.UpdateExcludingFirstRowFlag(this.HasAllPrior(), null);
            this.DisconnectAdapters();
            this.ConnectAdapters(false);
            this.OnShapeChange(expoShift, expoChange, devChange, false);
        }

        public void ClearInput(int id)
        {
            var input = this.GetInput(id);
            // An unknown id is ignored without an error.
            if (input == null)
            {
                return;
            }
            // All the writes share one update. A 5 by 3 input gets fifteen NaN writes, and the
            // counts are read again on every loop test.
            input.BeginUpdate();
            try
            {
                for (int e = 0; e < input.ExposureCount; e++)
                {
                    for (int d = 0; d < input.DevelopmentCount; d++)
                    {
                        input.SetValue(e, d, double.NaN);
                    }
                }
            }
            finally
            {
                input.EndUpdate();
            }
        }

        /// <summary>
        /// Labels of kind 1 (exposures), 2 (development ages), 3 (age-to-age) or 4 (evaluations);
        /// count -1 gives all of them.
        /// </summary>
        internal string[] GetLabels(int kind, int count)
        {
            var labels = Module1.RPGetLabels(m_hProject, kind, count);
            GC.KeepAlive(this);
            return labels;
        }

        #endregion

        #region Catalogue

        public CatalogItem GetCatalogEntry(int id)
        {
            // DO_NONE searches every section, including folders.
            return this.GetCatalogEntry(id, DataObjectType.DO_NONE);
        }

        /// <summary>
        /// A short id (below 1000) names an object by its last three digits within the type's
        /// section; a full id must match. DO_NONE searches every section, folders included.
        /// </summary>
        public CatalogItem GetCatalogEntry(int id, DataObjectType type)
        {
            string name;
            string shortName;
            int section;
            // The graph part is stripped before the lookup. A result of 0 means not found;
            // otherwise it is the full id of the entry found.
            var found = Module1.RPFindCatalogEntry(m_hProject, Module1.DelGraphIDOf(id), XEngine.SectionOf(type), out name, out shortName, out section);
            GC.KeepAlive(this);
            if (found == 0)
            {
                return null;
            }
            // A graph id keeps its graph part, so the entry names the graph.
            if (XEngine.IsIDForGraph(id))
            {
                found = id;
            }
            return this.MakeCatalogItem(found, name, shortName, section);
        }

        private CatalogItem MakeCatalogItem(int id, string name, string shortName, int section)
        {
            var item = new CatalogItem(id, name, XEngine.TypeOfSection(section, id), null);
            item.IsRoot = false;
            // Section 0 gets NoData without asking the engine; every other entry's status is read
            // for the current layer.
            item.DataStatus = section == 0 ? DataObjectStatus.NoData : this.GetDataObjectStatus(id);
            return item;
        }

        /// <summary>
        /// The whole catalogue, built again on each call from the engine's tree. Hidden tables
        /// (XEngineConfig) are left out.
        /// </summary>
        public CatalogItem GetCatalogRoot()
        {
            // The root has id 0, and the engine's children of 0 are the sections.
            var root = new CatalogItem(0, "Catalog", DataObjectType.DO_NONE, null);
            var catalog = new Dictionary<int, CatalogItem>();
            var names = new Dictionary<int, string>();
            foreach (var sectionId in Module1.RPGetCatalogChildren(m_hProject, 0))
            {
                var section = this.BuildCatalogNode(catalog, names, sectionId);
                if (section != null)
                {
                    root.AddChild(section);
                }
            }
            GC.KeepAlive(this);
            return root;
        }

        private CatalogItem BuildCatalogNode(Dictionary<int, CatalogItem> catalog, Dictionary<int, string> names, int id)
        {
            // When GetItem gives null, the whole subtree under that id is dropped, since its
            // children are never visited.
            var item = this.GetItem(catalog, names, id);
            if (item == null)
            {
                return null;
            }
            item.IsRoot = false;
            // The recursion goes as deep as the catalogue tree.
            foreach (var childId in Module1.RPGetCatalogChildren(m_hProject, id))
            {
                var child = this.BuildCatalogNode(catalog, names, childId);
                if (child != null)
                {
                    item.AddChild(child);
                }
            }
            return item;
        }

        public DataObjectStatus GetDataObjectStatus(int id)
        {
            // The status is read for the current layer, with the graph part of the id removed.
            var result = Module1.RPGetObjectStatus(m_hProject, m_curLayer, Module1.DelGraphIDOf(id));
            GC.KeepAlive(this);
            return result;
        }

        public CatalogItem GetSourceTable(int id)
        {
            // Stripping the graph part first means a graph id gives the entry of the underlying
            // table, not an entry that keeps the graph id.
            return this.GetCatalogEntry(Module1.DelGraphIDOf(id), DataObjectType.DO_NONE);
        }

        public TableDefinition GetTableDefinition(int id)
        {
            var def = Module1.RPGetDefinition(m_hProject, Module1.DelGraphIDOf(id));
            GC.KeepAlive(this);
            return def;
        }

        public MethodDefinition GetMethodDefinition(int id)
        {
            var def = Module1.RPGetMethodDefinition(m_hProject, Module1.DelGraphIDOf(id));
            GC.KeepAlive(this);
            return def;
        }

        internal CMethod* GetMethodDefinitionObject(int id)
        {
            // The object is opened on the current layer with no notifier attached.
            var result = (CMethod*)Module1.RPOpenObject(m_hProject, id, m_curLayer, null);
            GC.KeepAlive(this);
            return result;
        }

        public int GetNextIndex(DataObjectType objType, int start)
        {
            return Module1.RPNextIndex(m_hProject, XEngine.SectionOf(objType), start);
        }

        public ObjectDescription FindExisting(string name, DataObjectType objType)
        {
            return this.FindByName(name, objType, false);
        }

        /// <summary>
        /// Only system tables (index 500 and below) are searched.
        /// </summary>
        public ObjectDescription FindExistingDuplicateUdoNameInSystemTables(string name, DataObjectType objType)
        {
            return this.FindByName(name, objType, true);
        }

        private ObjectDescription FindByName(string name, DataObjectType objType, bool systemOnly)
        {
            string longName;
            string shortName;
            // A returned id of 0 means no match and gives null.
            var id = Module1.RPFindByName(m_hProject, name, XEngine.SectionOf(objType), systemOnly, out longName, out shortName);
            GC.KeepAlive(this);
            return id == 0 ? null : new ObjectDescription(id, longName, shortName);
        }

        public void MoveIdToSubGroup(int tableId, int folderId)
        {
            Module1.ThrowOnError(Module1.RPMoveToFolder(m_hProject, tableId, folderId), "Cannot move table " + tableId);
        }

        public ValueShape GetFormulaShape(IList<FormulaToken> formula)
        {
            return this.GetFormulaShape(formula, false);
        }

        public ValueShape GetFormulaShape(IList<FormulaToken> formula, [MarshalAs(UnmanagedType.U1)] bool requestRow)
        {
            return Module1.RPGetFormulaShape(m_hProject, formula, requestRow);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFormulaValid(int? id, IList<FormulaToken> formula)
        {
            // The engine returns null for a valid formula. A missing id is passed as 0.
            return Module1.RPValidateFormula(m_hProject, id ?? 0, formula) == null;
        }

        /// <summary>
        /// Column id to error text, for each column whose formula the engine rejects.
        /// </summary>
        public IDictionary<int, string> ValidateFormulas(MethodDefinition methodDef)
        {
            var errors = new Dictionary<int, string>();
            // When there are no columns, the result is an empty dictionary. A column id that
            // appears twice keeps the last error found.
            if (methodDef.Columns != null)
            {
                foreach (var column in methodDef.Columns)
                {
                    var error = Module1.RPValidateFormula(m_hProject, methodDef.Id ?? 0, column.Formula);
                    if (error != null)
                    {
                        errors[column.Id] = error;
                    }
                }
            }
            return errors;
        }

        #endregion

        #region Table library

        public CatalogItem AddNewInput(int id, string name, string shortName, ValueShape shape, DisplayType dispType, short decimals, IList<FormulaToken> formula, [MarshalAs(UnmanagedType.U1)] bool isResizable)
        {
            var def = new TableDefinition
            {
                Name = name,
                ShortName = shortName,
                Shape = shape,
                DisplayType = dispType,
                DisplayDecimals = decimals != 0,
                Formula = formula,
                IsResizable = isResizable,
            };
            // The input is created in section 1000; the engine returns the new id, which AfterAdd
            // checks.
            var newId = Module1.RPAddObject(m_hProject, 1000, id, def, decimals);
            return this.AfterAdd(newId);
        }

        public CatalogItem AddNewExhibit(int id, string name, string shortName, DisplayType displayType, short decimals, [MarshalAs(UnmanagedType.U1)] bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
        {
            var def = new TableDefinition
            {
                Name = name,
                ShortName = shortName,
                DisplayType = displayType,
                DisplayDecimals = decimals != 0,
                HasSDF = hasSdf,
                Formula = formula,
                ExhibitType = exhibitType,
            };
            var newId = Module1.RPAddObject(m_hProject, 5000, id, def, decimals);
            return this.AfterAdd(newId);
        }

        /// <summary>
        /// A definition with a method type is a method; one without (report templates set none) is
        /// a report.
        /// </summary>
        public CatalogItem AddNewMethod(MethodDefinition methodDef)
        {
            var newId = Module1.RPAddMethod(m_hProject, methodDef);
            return this.AfterAdd(newId);
        }

        private CatalogItem AfterAdd(int newId)
        {
            // The engine result is mapped to an error code. For example, 1042 becomes 0 and the
            // entry for 1042 is returned; 0 becomes -1, and -7 stays -7.
            Module1.ThrowOnError(newId > 0 ? 0 : newId == 0 ? -1 : newId, "The table could not be added");
            GC.KeepAlive(this);
            return this.GetCatalogEntry(newId, DataObjectType.DO_NONE);
        }

        public void UpdateDefinition(int id, string name, string shortName, DisplayType displayType, [MarshalAs(UnmanagedType.U1)] bool displayDecimals, IList<FormulaToken> formula)
        {
            // An unknown id throws before the engine is touched.
            var def = this.GetTableDefinition(id) ?? throw new ArgumentException("Unknown table " + id, nameof(id));
            def.Name = name;
            def.ShortName = shortName;
            def.DisplayType = displayType;
            def.DisplayDecimals = displayDecimals;
            def.Formula = formula;
            // The decimals argument is -1 when decimals are shown and 0 when they are not.
            Module1.ThrowOnError(Module1.RPSetDefinition(m_hProject, id, def, displayDecimals ? (short)-1 : (short)0), "Cannot update table " + id);
            // Listeners receive the id with its graph part stripped.
            this.OnTableDefinitionUpdated(Module1.DelGraphIDOf(id));
        }

        public void UpdateExhibit(int id, string name, string shortName, DisplayType displayType, short decimals, [MarshalAs(UnmanagedType.U1)] bool hasSdf, IList<FormulaToken> formula)
        {
            var current = this.GetTableDefinition(id) ?? throw new ArgumentException("Unknown exhibit " + id, nameof(id));
            // The current exhibit type is kept. The definition is read here and again in the
            // overload.
            this.UpdateExhibit(id, name, shortName, displayType, decimals, hasSdf, formula, current.ExhibitType);
        }

        public void UpdateExhibit(int id, string name, string shortName, DisplayType displayType, short decimals, [MarshalAs(UnmanagedType.U1)] bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
        {
            var def = this.GetTableDefinition(id) ?? throw new ArgumentException("Unknown exhibit " + id, nameof(id));
            def.Name = name;
            def.ShortName = shortName;
            def.DisplayType = displayType;
            def.DisplayDecimals = decimals != 0;
            def.HasSDF = hasSdf;
            def.Formula = formula;
            def.ExhibitType = exhibitType;
            Module1.ThrowOnError(Module1.RPSetDefinition(m_hProject, id, def, decimals), "Cannot update exhibit " + id);
            this.OnTableDefinitionUpdated(Module1.DelGraphIDOf(id));
        }

        public void UpdateMethod(MethodDefinition methodDef)
        {
            if (!methodDef.Id.HasValue)
            {
                throw new ArgumentException("The method definition has no id.", nameof(methodDef));
            }
            var entry = this.GetCatalogEntry(methodDef.Id.Value, DataObjectType.DO_NONE) ?? throw new ArgumentException("Unknown method " + methodDef.Id.Value, nameof(methodDef));
            // The old method type is captured before it is overwritten; a missing definition
            // counts as type 0.
            var old = (METHODTYPES)(this.GetMethodDefinition(entry.Id)?.MethodType ?? 0);
            Module1.ThrowOnError(Module1.RPSetMethodDefinition(m_hProject, entry.Id, methodDef), "Cannot update method " + entry.Id);
            this.OnTableDefinitionUpdated(entry.Id);
            // The summary update runs after listeners have been told of the new definition, using
            // the type from before the change.
            this.UpdateSummaryReport(old);
        }

        /// <summary>
        /// Saves the options of summary report id for the given layer; with updateMethods the
        /// included ultimates are replaced as well, else the stored ones are kept.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool UpdateSummaryReport(int id, int layer, SummaryReportOptions options, [MarshalAs(UnmanagedType.U1)] bool updateMethods)
        {
            // Null options or an id that is not a summary report return false, and nothing is
            // written.
            if (options == null || !this.IsSummaryReport(id))
            {
                return false;
            }
            var current = this.GetSummaryReportOptions(id);
            // With updateMethods false, the stored ultimates are written back unchanged, so only
            // the flags and the row count can change.
            var included = updateMethods ? Module1.BuildSelectedUltimates(options, current, false) : current.IncludedUltimates;
            // RowCount is written to the engine but does not count as a change.
            var changed = Module1.SelectionsDiffer(current.IncludedUltimates, included)
                || current.ShowAverage != options.ShowAverage
                || current.ShowWeightedAverage != options.ShowWeightedAverage
                || current.ShowSelected != options.ShowSelected;
            var ids = included.Select(u => u.Ultimate.RPID).ToArray();
            // The options are written whether or not anything changed. Only the method adapter is
            // notified conditionally.
            Module1.ThrowOnError(Module1.RPSetSummaryOptions(m_hProject, Module1.DelGraphIDOf(id), options.ShowAverage, options.ShowWeightedAverage, options.ShowSelected, options.RowCount, ids), "Cannot update summary report " + id);
            if (changed)
            {
                CMethodAdapter adapter;
                // Adapters are keyed by stripped id. When none is cached, no notice is sent.
                if (this.m_methods.TryGetValue(Module1.DelGraphIDOf(id), out adapter))
                {
                    adapter.OnDefinitionChanged();
                }
            }
            return true;
        }

        public SummaryReportOptions GetSummaryReportOptions(int id)
        {
            if (!this.IsSummaryReport(id))
            {
                return null;
            }
            bool showAverage;
            bool showWeighted;
            bool showSelected;
            int rowCount;
            var included = Module1.RPGetSummaryOptions(m_hProject, Module1.DelGraphIDOf(id), out showAverage, out showWeighted, out showSelected, out rowCount);
            // This rebuilds the whole catalogue tree on every call.
            var methods = this.GetCatalogRoot().TraverseLeafs().Where(ci => ci.DataObjectType == DataObjectType.Method).ToList();
            var options = new SummaryReportOptions
            {
                ShowAverage = showAverage,
                ShowWeightedAverage = showWeighted,
                ShowSelected = showSelected,
                RowCount = rowCount,
                AvailableUltimates = methods.Select(m => m.CatalogRef).ToList(),
                IncludedUltimates = included
                    .Select(u => this.GetCatalogEntry(u, DataObjectType.DO_NONE))
                    .Where(ci => ci != null)
                    .Select(ci => new SelectedUltimate { Ultimate = ci.CatalogRef })
                    .ToArray(),
            };
            return options;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool GetShowWeightedAverages(int id)
        {
            var options = this.GetSummaryReportOptions(id);
            // A non-summary id gives false.
            return options != null && options.ShowWeightedAverage;
        }

        #endregion

        #region Statistics

        public StatOptions GetStatOptions()
        {
            // Slot -1 holds the general options; the other overload passes an exhibit type
            // instead.
            return Module1.RPGetStatOptions(m_hProject, -1);
        }

        public void SetStatOptions(StatOptions options)
        {
            Module1.RPSetStatOptions(m_hProject, -1, options);
            // The general options also drive the stored statistics flags and the first-row flag.
            this.SetStatisticsFlags(options.ExcludeAPInStats, options.AbbreviateLabels);
        }

        public void SetStatOptions(ExhibitType exhibitType, StatOptions options)
        {
            Module1.RPSetStatOptions(m_hProject, (int)exhibitType, options);
            // Options for one exhibit type are followed by a statistics refresh and object
            // invalidation, which the general overload does not do.
            this.RefreshStats();
            this.InvalidateObjects();
        }

        public void SetStatisticsFlags([MarshalAs(UnmanagedType.U1)] bool excludeAPInStats, [MarshalAs(UnmanagedType.U1)] bool abbreviateLabels)
        {
            Module1.RPSetInt(m_hProject, Module1.PROP_EXCLUDE_AP, excludeAPInStats ? 1 : 0);
            Module1.RPSetInt(m_hProject, Module1.PROP_ABBREVIATE, abbreviateLabels ? 1 : 0);
            // The options are read back after the flags are written, so the first-row flag sees
            // them.
            var options = this.GetStatOptions();
            this.UpdateExcludingFirstRowFlag(this.HasAllPrior(), options);
        }

        internal bool AbbreviateStatisticsLabels
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return Module1.RPGetInt(m_hProject, Module1.PROP_ABBREVIATE) != 0;
            }
        }

        internal string GetInterpolationLabel(int rowIndex)
        {
            return Module1.RPGetInterpolationLabel(m_hProject, rowIndex);
        }

        #endregion

        #region Footnotes, weights, historical factors

        internal string GetObjectFootnoteString(int id)
        {
            return Module1.RPGetFootnote(m_hProject, Module1.DelGraphIDOf(id));
        }

        internal void SetObjectFootnoteString(int id, string footnote)
        {
            Module1.RPSetFootnote(m_hProject, Module1.DelGraphIDOf(id), footnote);
        }

        internal CDataObject* LookupWeights(int weightObjectId)
        {
            // The weights object is opened on the current layer with no notifier attached.
            var result = (CDataObject*)Module1.RPOpenObject(m_hProject, weightObjectId, m_curLayer, null);
            GC.KeepAlive(this);
            return result;
        }

        public void SetWeights(int id1, int id2, IEnumerable<double> values)
        {
            // Rows are numbered from 0 in enumeration order, so three values update rows 0, 1 and
            // 2.
            var row = 0;
            foreach (var value in values)
            {
                this.UpdateWeight(id1, id2, row++, value);
            }
        }

        public void GetHistoricalSelectedFactorsLibrariesValuationDates(IList<HistoricalSelectedFactorsLibraryValuationDate> list)
        {
            // Entries are appended; the list is not cleared first.
            foreach (var entry in Module1.RPGetHistoricalLibraries(m_hProject))
            {
                list.Add(entry);
            }
        }

        public void GetExhibitHistoricalSelectedFactors(int exhibitId, IList<ExhibitHistoricalFactors> list)
        {
            foreach (var entry in Module1.RPGetHistoricalFactors(m_hProject, Module1.DelGraphIDOf(exhibitId)))
            {
                list.Add(entry);
            }
        }

        #endregion

        #region Objects

        /// <summary>
        /// Closes a native object opened for an adapter and detaches the adapter's notifier.
        /// </summary>
        internal void CloseObject(CFormula* pObject, CNotify* pNotify)
        {
            // The project handle is kept alive until the engine has closed the object.
            Module1.RPCloseObject(m_hProject, pObject, pNotify);
            GC.KeepAlive(this);
        }

        internal int CurrentLayer => m_curLayer;

        #endregion
    }
}
