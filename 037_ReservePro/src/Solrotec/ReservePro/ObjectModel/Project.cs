/*
 * Wraps one native reserving project behind a managed object and hands out cached adapter objects
 * for its inputs, scalars, methods, reports and exhibits. Each Get call resolves an id through the
 * catalog and returns the cached adapter for the resulting key. On a cache miss it builds a new
 * adapter and connects it, caching it only when the connection succeeds or is deferred. Three
 * dictionaries hold these adapters, and layer switches, recalculation, deletion and disposal walk
 * all three in the same order: inputs, then methods, then exhibits. Every call into the native
 * project reads m_hProject and ends with GC.KeepAlive(this), so the finalizer cannot free the
 * project while a native call is still running. Shape changes and data-status changes are pushed
 * to subscribers through two Rx subjects.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Solrotec.ReservePro.ObjectModel
{
    public partial class Project : IDisposable
    {
        /// <summary>
        /// Fixed catalog ids of particular input tables, assigned once in the static constructor
        /// and used by the resize methods to look those tables up through GetInput.
        /// </summary>
        internal static int PaymentPatternTableRpid;
        internal static int EffectiveInterestRatioTableRpid;
        internal static int UlaePaymentPatternRpid;
        internal static int RatioOfAlaeToLossTableRpid;
        internal static int RatioOfSalvationAndSubrogationToLossTableRpid;
        internal static int AlaePaymentPatternTableRpid;
        internal static int SalvageAndSubrogationPaymentPatternTableRpid;
        internal static int InterestRateNetOfMarginPaymentPatternTableRpid;
        internal static int InputTable450Rpid;
        internal static int InputTable451Rpid;

        private string m_tag;

        /// <summary>
        /// Handle to the native project; every native call reads it, and ReleaseNativeProject
        /// deletes the project and resets it.
        /// </summary>
        internal RPHandle m_hProject;

        /// <summary>
        /// Index of the active layer, stored as the integer value of Layer; it is only changed
        /// through SelectLayer.
        /// </summary>
        private int m_curLayer;

        /// <summary>
        /// Subscribers reach this subject through ShapeChanged; DisposeManagedState completes it,
        /// disposes it and sets it to null.
        /// </summary>
        private Subject<RpShape> m_shapeChanged;

        /// <summary>
        /// Pushed to by PublishDataStatusChanged and exposed through DataStatusChanged; torn down
        /// in DisposeManagedState the same way as m_shapeChanged.
        /// </summary>
        private Subject<RpDataStatus> m_dataStatusChanged;

        private ushort m_numlayers;

        private ushort m_numexpprds;

        private ushort m_expprdlength;

        private ushort m_yrfirstexpprd;

        private ushort m_intervalfirstexpprd;

        private ushort m_numdevprds;

        private ushort m_devprdlength;

        private ushort m_nummonthsfirstdevprd;

        private ushort m_lastcalprdmonth;

        private DateTime m_firstExpoDate;

        /// <summary>
        /// Count of extrapolation columns past the last development period;
        /// ResizePaymentPatternTable sets it, and SelectLayer reloads it from table 801.
        /// </summary>
        private uint m_numberOfExtrapolationPeriods;

        private bool[,] m_trimask;

        /// <summary>
        /// Plain flags with public get/set; no code here reads them.
        /// </summary>
        private bool m_bIsAddingNewEvaluation;

        private bool m_bIsRemovingLastEvaluation;

        /// <summary>
        /// Recomputed by UpdateExcludingFirstRowFlag and exposed read-only through
        /// IsExcludingFirstRow.
        /// </summary>
        private bool m_IsExcludingFirstRow;

        /// <summary>
        /// Cache of input and scalar adapters. GetInput, GetScalar and GetMethodResult all write
        /// into it, so an id returned by any of them is served from here afterwards.
        /// </summary>
        private Dictionary<int, CInputAdapterBase> m_inputs;

        /// <summary>
        /// Cache shared by GetMethod and GetReport, keyed by the catalog id without graph
        /// stripping; a report and a method are told apart only by the catalog lookup that comes
        /// before the cache.
        /// </summary>
        private Dictionary<int, CMethodAdapter> m_methods;

        /// <summary>
        /// Cache of exhibit adapters, keyed by the graph-stripped catalog id.
        /// </summary>
        private Dictionary<int, CExhibitAdapter> m_exhibits;

        /// <summary>
        /// Opens a project file through the native loader and wraps it with the requested layer
        /// active. The layer name is matched case-insensitively against Layer; a null or unmatched
        /// name falls back to Layer.Gross, so "ceded" and "CEDED" select the same layer.
        /// </summary>
        public static unsafe Project LoadFile(string filename, string layer)
        {
            IntPtr ptr1;
            CProject* project1;
            Layer layer1;
            Layer layer3;
            // The native loader takes a BSTR, which is freed right after the call; the native side
            // must not keep the pointer.
            ptr1 = Marshal.StringToBSTR(filename);
            project1 = Module1.RPLoadFile((char*)ptr1.ToPointer());
            Marshal.FreeBSTR(ptr1);
            layer1 = default(Layer);
            if (Enum.TryParse<Layer>(layer, true, out layer1))
            {
                layer3 = layer1;
            }
            else
            {
                layer3 = Layer.Gross;
            }
            layer1 = layer3;
            return new Project(project1, (int)layer1);
        }

        /// <summary>
        /// Finds the catalog entry of type DO_CINPUT for id and returns its cached adapter, or
        /// creates and connects a new one. Returns null when the id is not in the catalog or when
        /// Connect(true) fails. A failed adapter is disposed and not cached, so a later call for
        /// the same id tries again.
        /// </summary>
        public IInputAdapter GetInput(int id)
        {
            CInputAdapterBase adapter;
            CatalogItem item1;
            int adapterId;
            adapter = null;
            // The id is graph-stripped before lookup, so a graph variant of an input and the plain
            // input resolve to the same catalog entry.
            item1 = this.GetCatalogEntry(Module1.DelGraphIDOf(id), DataObjectType.DO_CINPUT);
            if (object.ReferenceEquals(item1, null))
            {
                GC.KeepAlive(this);
                return null;
            }
            // The cache key is the stripped catalog id rather than the caller's id, so different
            // ids that reach the same entry share one adapter.
            adapterId = Module1.DelGraphIDOf(item1.Id);
            adapter = null;
            if (this.m_inputs.TryGetValue(adapterId, out adapter))
            {
                GC.KeepAlive(this);
                return adapter;
            }
            // The adapter is built before it is connected; it enters m_inputs only after
            // Connect(true) reports success.
            adapter = new CInputAdapter(this, adapterId);
            if (((CInputAdapter)adapter).Connect(true))
            {
                this.m_inputs[adapterId] = adapter;
                GC.KeepAlive(this);
                return adapter;
            }
            if (!object.ReferenceEquals(adapter, null))
            {
                adapter.Dispose();
            }
            GC.KeepAlive(this);
            return null;
        }

        public IInputAdapter GetInput(CatalogItem ci)
        {
            return this.GetInput(ci.Id);
        }

        public IInputAdapter GetScalar(CatalogItem ci)
        {
            return this.GetScalar(ci.Id);
        }

        /// <summary>
        /// Same lookup, cache and connect sequence as GetInput(int), but the entry must be a
        /// DO_CSCALAR and the adapter is a CScalarAdapter connected with Connect(). Scalars are
        /// stored in m_inputs alongside tables.
        /// </summary>
        public IInputAdapter GetScalar(int id)
        {
            CInputAdapterBase adapter;
            CatalogItem item1;
            int adapterId;
            adapter = null;
            item1 = this.GetCatalogEntry(Module1.DelGraphIDOf(id), DataObjectType.DO_CSCALAR);
            if (object.ReferenceEquals(item1, null))
            {
                GC.KeepAlive(this);
                return null;
            }
            adapterId = Module1.DelGraphIDOf(item1.Id);
            adapter = null;
            if (this.m_inputs.TryGetValue(adapterId, out adapter))
            {
                GC.KeepAlive(this);
                return adapter;
            }
            adapter = new CScalarAdapter(this, adapterId);
            if (((CScalarAdapter)adapter).Connect())
            {
                this.m_inputs[adapterId] = adapter;
                GC.KeepAlive(this);
                return adapter;
            }
            if (!object.ReferenceEquals(adapter, null))
            {
                adapter.Dispose();
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Connects eagerly; same as GetMethod(id, false).
        /// </summary>
        public IMethodAdapter GetMethod(int id)
        {
            return this.GetMethod(id, false);
        }

        /// <summary>
        /// Resolves a DO_METHOD catalog entry and returns its cached adapter from m_methods, or a
        /// new CMethodAdapter. With lazyConnect true the adapter is cached without calling Connect,
        /// and the caller gets an adapter that may not be connected yet. With lazyConnect false a
        /// failed Connect disposes the adapter and returns null.
        /// </summary>
        public IMethodAdapter GetMethod(int id, [MarshalAs(UnmanagedType.U1)] bool lazyConnect)
        {
            CMethodAdapter adapter;
            CatalogItem item1;
            int adapterId;
            adapter = null;
            item1 = this.GetCatalogEntry(Module1.DelGraphIDOf(id), DataObjectType.DO_METHOD);
            if (object.ReferenceEquals(item1, null))
            {
                GC.KeepAlive(this);
                return null;
            }
            // Unlike inputs and exhibits, the method cache key is the catalog id as returned,
            // without DelGraphIDOf.
            adapterId = item1.Id;
            adapter = null;
            if (this.m_methods.TryGetValue(adapterId, out adapter))
            {
                GC.KeepAlive(this);
                return adapter;
            }
            adapter = new CMethodAdapter(this, adapterId);
            // Short-circuit order matters: Connect runs only when lazyConnect is false.
            if (!lazyConnect && !adapter.Connect())
            {
                if (!object.ReferenceEquals(adapter, null))
                {
                    adapter.Dispose();
                }
                GC.KeepAlive(this);
                return null;
            }
            this.m_methods[adapterId] = adapter;
            GC.KeepAlive(this);
            return adapter;
        }

        public IMethodAdapter GetMethod(CatalogItem ci)
        {
            return this.GetMethod(ci.Id, false);
        }

        public IMethodAdapter GetMethod(CatalogItem ci, [MarshalAs(UnmanagedType.U1)] bool lazyConnect)
        {
            return this.GetMethod(ci.Id, lazyConnect);
        }

        /// <summary>
        /// Returns the input adapter that exposes a method's results. The method is found by the
        /// last three digits of the stripped id, and the adapter is cached in m_inputs under the
        /// catalog id minus 200000000. Returns null when the id fails the type check, the method is
        /// not in the catalog, or Connect(true) fails.
        /// </summary>
        public IInputAdapter GetMethodResult(int id)
        {
            CInputAdapterBase adapter;
            CatalogItem item1;
            int adapterId;
            adapter = null;
            // The parameter itself is overwritten, so every later step sees the graph-stripped id.
            id = Module1.DelGraphIDOf(id);
            if (id > 1000)
            {
                // Ids above 1000 are accepted only when GetIDDataType is 2 and GetIDDOType is 1,
                // 2, 3 or 4; any other combination returns null. Ids of 1000 or less skip this
                // check.
                if (((2 != Module1.GetIDDataType(id)) || ((3 != Module1.GetIDDOType(id)) && (4 != Module1.GetIDDOType(id)))) && ((2 != Module1.GetIDDataType(id)) || ((1 != Module1.GetIDDOType(id)) && (2 != Module1.GetIDDOType(id)))))
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            // id - (id / 1000) * 1000 keeps the last three digits; for example 5017 - 5 * 1000 =
            // 17, and the method is looked up by 17.
            item1 = this.GetCatalogEntry((id - ((id / 1000) * 1000)), DataObjectType.DO_METHOD);
            if (object.ReferenceEquals(item1, null))
            {
                GC.KeepAlive(this);
                return null;
            }
            // The result adapter's key is derived from the method's catalog id, so repeated calls
            // for the same method return one cached result adapter.
            adapterId = item1.Id - 200000000;
            adapter = null;
            if (this.m_inputs.TryGetValue(adapterId, out adapter))
            {
                GC.KeepAlive(this);
                return adapter;
            }
            adapter = new CInputAdapter(this, adapterId);
            if (((CInputAdapter)adapter).Connect(true))
            {
                this.m_inputs[adapterId] = adapter;
                GC.KeepAlive(this);
                return adapter;
            }
            if (!object.ReferenceEquals(adapter, null))
            {
                adapter.Dispose();
            }
            GC.KeepAlive(this);
            return null;
        }

        public IMethodAdapter GetReport(int id)
        {
            return this.GetReport(id, false);
        }

        /// <summary>
        /// Same flow as GetMethod(id, lazyConnect), but it resolves a DO_REPORT entry and stores it
        /// in the shared m_methods cache. When IsSummaryReport reports the id as a summary report,
        /// a CSummaryReportAdapter is built instead of a plain CMethodAdapter.
        /// </summary>
        public IMethodAdapter GetReport(int id, [MarshalAs(UnmanagedType.U1)] bool lazyConnect)
        {
            CMethodAdapter adapter;
            CatalogItem item1;
            int adapterId;
            CMethodAdapter newAdapter;
            adapter = null;
            item1 = this.GetCatalogEntry(Module1.DelGraphIDOf(id), DataObjectType.DO_REPORT);
            if (object.ReferenceEquals(item1, null))
            {
                GC.KeepAlive(this);
                return null;
            }
            adapterId = item1.Id;
            adapter = null;
            if (this.m_methods.TryGetValue(adapterId, out adapter))
            {
                GC.KeepAlive(this);
                return adapter;
            }
            // IsSummaryReport gets the caller's original id, not the stripped one; graph ids
            // therefore always get a plain CMethodAdapter.
            if (this.IsSummaryReport(id))
            {
                newAdapter = new CSummaryReportAdapter(this, adapterId);
            }
            else
            {
                newAdapter = new CMethodAdapter(this, adapterId);
            }
            adapter = newAdapter;
            // Connect is called on newAdapter, which is the same object as adapter, so the
            // disposal below releases the adapter that failed to connect.
            if (!lazyConnect && !newAdapter.Connect())
            {
                if (!object.ReferenceEquals(adapter, null))
                {
                    adapter.Dispose();
                }
                GC.KeepAlive(this);
                return null;
            }
            this.m_methods[adapterId] = adapter;
            GC.KeepAlive(this);
            return adapter;
        }

        public IMethodAdapter GetReport(CatalogItem ci, [MarshalAs(UnmanagedType.U1)] bool lazyConnect)
        {
            return this.GetReport(ci.Id, lazyConnect);
        }

        public IMethodAdapter GetReport(CatalogItem ci)
        {
            return this.GetReport(ci.Id, false);
        }

        /// <summary>
        /// Resolves a DO_EXHIBIT catalog entry and returns its cached CExhibitAdapter, or creates
        /// one and caches it only if Connect succeeds. On failure the new adapter is disposed and
        /// null is returned.
        /// </summary>
        public IExhibitAdapter GetExhibit(int id)
        {
            CExhibitAdapter adapter;
            CatalogItem item1;
            int adapterId;
            adapter = null;
            item1 = this.GetCatalogEntry(Module1.DelGraphIDOf(id), DataObjectType.DO_EXHIBIT);
            if (object.ReferenceEquals(item1, null))
            {
                GC.KeepAlive(this);
                return null;
            }
            adapterId = Module1.DelGraphIDOf(item1.Id);
            adapter = null;
            if (this.m_exhibits.TryGetValue(adapterId, out adapter))
            {
                GC.KeepAlive(this);
                return adapter;
            }
            adapter = new CExhibitAdapter(this, adapterId);
            if (adapter.Connect())
            {
                this.m_exhibits[adapterId] = adapter;
                GC.KeepAlive(this);
                return adapter;
            }
            if (!object.ReferenceEquals(adapter, null))
            {
                adapter.Dispose();
            }
            GC.KeepAlive(this);
            return null;
        }

        public IExhibitAdapter GetExhibit(CatalogItem ci)
        {
            return this.GetExhibit(ci.Id);
        }

        /// <summary>
        /// Asks the native project whether the named layer is calculated. Returns false when there
        /// is no native project. An unparseable name is checked as Layer.Gross, the same fallback
        /// LoadFile uses.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsCalculatedLayer(string layerName)
        {
            Layer layer1;
            Layer layer3;
            int isCalculated;
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                return false;
            }
            layer1 = default(Layer);
            if (Enum.TryParse<Layer>(layerName, true, out layer1))
            {
                layer3 = layer1;
            }
            else
            {
                layer3 = Layer.Gross;
            }
            layer1 = layer3;
            if (Module1.RPIsCalculatedLayer(project1, (int)layer1) == 0)
            {
                isCalculated = 0;
            }
            else
            {
                isCalculated = 1;
            }
            GC.KeepAlive(this);
            return isCalculated != 0;
        }

        /// <summary>
        /// Writes through GetInput, which returns null for unknown or unconnectable ids, so this
        /// call needs an id that resolves.
        /// </summary>
        public void SetCumulativeData(int id, IDataTable source)
        {
            this.GetInput(id).SetCumulativeValues(source);
        }

        /// <summary>
        /// Returns false without touching target when no input adapter can be obtained for id;
        /// otherwise fills target and returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetCumulativeData(int id, I2DDataTarget target)
        {
            IInputAdapter input1;
            input1 = this.GetInput(id);
            if (input1 == null)
            {
                return false;
            }
            input1.GetCumulativeValues(target);
            return true;
        }

        /// <summary>
        /// Always returns the Data of a fresh _2DDataTarget. When no input exists for id, the
        /// target is returned without being filled.
        /// </summary>
        public Double?[,] GetCumulativeData(int id)
        {
            _2DDataTarget target1;
            IInputAdapter input1;
            target1 = new _2DDataTarget();
            input1 = this.GetInput(id);
            if (input1 != null)
            {
                input1.GetCumulativeValues(target1);
            }
            return target1.Data;
        }

        /// <summary>
        /// Label lists come from GetLabels with a selector code: 2 for development ages, 1 for
        /// exposures, 4 for evaluation periods. This overload passes the caller's count, while the
        /// DevAges property passes -1.
        /// </summary>
        public string[] GetDevAges(int numdev)
        {
            return this.GetLabels(2, numdev);
        }

        public string[] GetExposures()
        {
            return this.GetLabels(1, -1);
        }

        public string[] GetEvaluationPeriods()
        {
            return this.GetLabels(4, -1);
        }

        /// <summary>
        /// True only when a native project exists, the native check reports the id as a summary
        /// report, and XEngine does not classify the id as a graph id.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsSummaryReport(int id)
        {
            int isSummaryReport;
            CProject* project1;
            project1 = this.m_hProject;
            if ((((project1 != null) && (0 != Module1.RPIsSummaryReport(project1, id))) && (!XEngine.IsIDForGraph(id))))
            {
                isSummaryReport = 1;
            }
            else
            {
                isSummaryReport = 0;
            }
            GC.KeepAlive(this);
            return ((byte)isSummaryReport != 0);
        }

        /// <summary>
        /// Both setters forward to the same update with the current layer. This one passes false as
        /// the last argument and SetSummaryReportMethods passes true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetSummaryReportOptions(int id, SummaryReportOptions options)
        {
            return this.UpdateSummaryReport(id, this.m_curLayer, options, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetSummaryReportMethods(int id, SummaryReportOptions options)
        {
            return this.UpdateSummaryReport(id, this.m_curLayer, options, true);
        }

        public bool IsExcludingFirstRow
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_IsExcludingFirstRow;
            }
        }

        /// <summary>
        /// Runs in two phases around the native recalculation. Every cached adapter is first
        /// marked, the project is recalculated, and then marked adapters refresh. Marking first
        /// lets each adapter record its state before the native data changes. Refresh, by contrast,
        /// recalculates without touching the adapters.
        /// </summary>
        public unsafe void UpdateAllObjects()
        {
            CProject* project1;
            project1 = this.m_hProject;
            this.MarkAdaptersForRefresh();
            if (project1 != null)
            {
                Module1.RPRecalculate(project1);
            }
            this.CompleteRefreshAdapters();
            GC.KeepAlive(this);
        }

        public CatalogItem GetCatalog()
        {
            return this.GetCatalogRoot();
        }

        /// <summary>
        /// Sets the number of extrapolation columns and widens the payment-pattern tables to match.
        /// It acts when the count read from table 801, or the stored count, differs from numcols,
        /// or when forceUpdate is true; otherwise it does nothing. The tables are resized to one
        /// row, and a shape change is published with only the extrapolation flag set.
        /// </summary>
        public void ResizePaymentPatternTable(int numcols, [MarshalAs(UnmanagedType.U1)] bool clearData, [MarshalAs(UnmanagedType.U1)] bool forceUpdate)
        {
            IInputAdapter adapter1;
            IInputAdapter adapter2;
            IInputAdapter adapter3;
            IInputAdapter adapter4;
            IInputAdapter adapter5;
            IInputAdapter adapter6;
            IInputAdapter adapter7;
            int columnCount;
            // LoadExtrapolationSettings reads the table's current width, so a table already at the
            // target width skips the work unless the stored count disagrees.
            if (((this.LoadExtrapolationSettings() != numcols) || (((int)(this.m_numberOfExtrapolationPeriods)) != numcols)) || forceUpdate)
            {
                this.m_numberOfExtrapolationPeriods = ((uint)(numcols));
                // Columns are development periods plus extrapolation periods; for example 10
                // development periods and numcols 5 give 15 columns.
                columnCount = ((int)(this.m_numdevprds)) + numcols;
                adapter1 = this.GetInput(PaymentPatternTableRpid);
                // Tables that are not in the catalog, do not connect, or report IsResizable false
                // are skipped silently.
                if ((adapter1 != null) && (adapter1.IsResizable))
                {
                    adapter1.Resize(1, columnCount);
                }
                adapter2 = this.GetInput(AlaePaymentPatternTableRpid);
                if ((adapter2 != null) && (adapter2.IsResizable))
                {
                    adapter2.Resize(1, columnCount);
                }
                adapter3 = this.GetInput(SalvageAndSubrogationPaymentPatternTableRpid);
                if ((adapter3 != null) && (adapter3.IsResizable))
                {
                    adapter3.Resize(1, columnCount);
                }
                adapter4 = this.GetInput(InterestRateNetOfMarginPaymentPatternTableRpid);
                if ((adapter4 != null) && (adapter4.IsResizable))
                {
                    adapter4.Resize(1, columnCount);
                }
                adapter5 = this.GetInput(UlaePaymentPatternRpid);
                if ((adapter5 != null) && (adapter5.IsResizable))
                {
                    adapter5.Resize(1, columnCount);
                }
                adapter6 = this.GetInput(InputTable450Rpid);
                if ((adapter6 != null) && (adapter6.IsResizable))
                {
                    adapter6.Resize(1, columnCount);
                }
                adapter7 = this.GetInput(InputTable451Rpid);
                if ((adapter7 != null) && (adapter7.IsResizable))
                {
                    adapter7.Resize(1, columnCount);
                }
                // Only the row arrays receive clearData; the named tables above are resized
                // without it.
                this.ResizeResizableRowArrays(columnCount, clearData);
                // Subscribers are told only that the extrapolation shape changed; exposure and
                // development flags stay false.
                this.OnShapeChange(false, false, false, true);
            }
        }

        public void ResizePaymentPatternTable(int numcols, [MarshalAs(UnmanagedType.U1)] bool clearData)
        {
            this.ResizePaymentPatternTable(numcols, clearData, false);
        }

        /// <summary>
        /// Resizes a single input to one row of numcols columns if it exists and reports
        /// IsResizable.
        /// </summary>
        public void ResizeResizableTable(int rpid, int numcols, [MarshalAs(UnmanagedType.U1)] bool clearData)
        {
            IInputAdapter adapter1;
            adapter1 = this.GetInput(rpid);
            if ((adapter1 != null) && (adapter1.IsResizable))
            {
                adapter1.Resize(1, numcols);
            }
        }

        public int NumberOfExtrapolationPeriods
        {
            get
            {
                return ((int)(this.m_numberOfExtrapolationPeriods));
            }
        }

        /// <summary>
        /// Recalculates the native project without marking or refreshing adapters; use
        /// UpdateAllObjects when cached adapters must pick up the new values.
        /// </summary>
        public unsafe void Refresh()
        {
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 != null)
            {
                Module1.RPRecalculate(project1);
            }
            GC.KeepAlive(this);
        }

        public Layer GetLayer()
        {
            return ((Layer)(this.m_curLayer));
        }

        /// <summary>
        /// Switching to the layer that is already active does nothing. Otherwise every cached
        /// adapter is disconnected while m_curLayer still holds the old layer, then reconnected
        /// after it changes. The extrapolation count is then reloaded, because table 801 can have a
        /// different width on the new layer.
        /// </summary>
        public void SelectLayer(Layer layer)
        {
            if (this.m_curLayer != ((int)(layer)))
            {
                this.DisconnectAdapters();
                this.m_curLayer = ((int)(layer));
                this.ConnectAdapters(false);
                // Reads table 801 through GetInput, so the result depends on the newly connected
                // adapters.
                this.m_numberOfExtrapolationPeriods = ((uint)(this.LoadExtrapolationSettings()));
            }
        }

        public unsafe void InitializeExhibitTypes()
        {
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 != null)
            {
                Module1.RPInitializeExhibitTypes(project1);
            }
            GC.KeepAlive(this);
        }

        public unsafe void DeInitializeExhibitTypes()
        {
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 != null)
            {
                Module1.RPDeInitializeExhibitTypes(project1);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// GC.KeepAlive runs only on the branch that makes the native call, since the other branch
        /// makes none.
        /// </summary>
        public unsafe void ResetExhibitsPriorSdfs()
        {
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 != null)
            {
                Module1.RPResetExhibitsPriorSdfs(project1);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns false when there is no native project; otherwise returns the native answer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool HasHistoricalSelectedFactordsLibraries()
        {
            bool hasLibraries;
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                return false;
            }
            hasLibraries = Module1.RPHasHistoricalSelectedFactorsLibraries(project1);
            GC.KeepAlive(this);
            return hasLibraries;
        }

        /// <summary>
        /// Subscribers receive an RpShape each time OnShapeChange runs with at least one flag set.
        /// </summary>
        public IObservable<RpShape> ShapeChanged
        {
            get
            {
                return this.m_shapeChanged;
            }
        }

        public IObservable<RpDataStatus> DataStatusChanged
        {
            get
            {
                return this.m_dataStatusChanged;
            }
        }

        /// <summary>
        /// Probes every id from 201000501 through 201000995 inclusive, 495 ids in all, and resizes
        /// each input that exists and reports IsResizable to one row of numcols columns. Each probe
        /// goes through GetInput, so every id that resolves and connects is left cached in
        /// m_inputs. clearData is not passed to the adapters.
        /// </summary>
        internal void ResizeResizableRowArrays(int numcols, [MarshalAs(UnmanagedType.U1)] bool clearData)
        {
            int rowArrayId;
            IInputAdapter adapter1;
            rowArrayId = 201000501;
            do
            {
                adapter1 = this.GetInput(rowArrayId);
                if (((adapter1 != null) && (adapter1.IsResizable)))
                {
                    adapter1.Resize(1, numcols);
                }
                rowArrayId = (rowArrayId + 1);
            }
            while (rowArrayId <= 201000995);
        }

        /// <summary>
        /// Deletes an object in the native project and returns the native result code. Only a
        /// result of 0 causes the cached adapters for the same id to be dropped from all three
        /// caches, notified and disposed. Any other code leaves the caches as they are.
        /// </summary>
        internal unsafe int DeleteObject(int id)
        {
            int deleteResult;
            deleteResult = Module1.RPDeleteObject(this.m_hProject, id);
            // The same id is tried against inputs, methods and exhibits, because the caller's id
            // is not matched to a single cache.
            if ((0 == deleteResult))
            {
                this.TryDisposeInput(id);
                this.TryDisposeMethod(id);
                this.TryDisposeExhibit(id);
            }
            GC.KeepAlive(this);
            return deleteResult;
        }

        /// <summary>
        /// Forwards the status to DataStatusChanged subscribers; m_dataStatusChanged is null once
        /// DisposeManagedState has run.
        /// </summary>
        internal void PublishDataStatusChanged(RpDataStatus status)
        {
            this.m_dataStatusChanged.OnNext(status);
        }

        public string Tag
        {
            get
            {
                return this.m_tag;
            }
            set
            {
                this.m_tag = value;
            }
        }

        public int NumLayers
        {
            get
            {
                return ((int)(this.m_numlayers));
            }
        }

        public int NumExposures
        {
            get
            {
                return ((int)(this.m_numexpprds));
            }
        }

        public int ExpoPeriodLength
        {
            get
            {
                return ((int)(this.m_expprdlength));
            }
        }

        public int YearFirstExpoPeriod
        {
            get
            {
                return ((int)(this.m_yrfirstexpprd));
            }
        }

        public int IntervalFirstExpoPeriod
        {
            get
            {
                return ((int)(this.m_intervalfirstexpprd));
            }
        }

        public int NumDevelopments
        {
            get
            {
                return ((int)(this.m_numdevprds));
            }
        }

        public int DevPeriodLength
        {
            get
            {
                return ((int)(this.m_devprdlength));
            }
        }

        public int NumMonthsFirstDevPeriod
        {
            get
            {
                return ((int)(this.m_nummonthsfirstdevprd));
            }
        }

        /// <summary>
        /// Passes -1 where GetDevAges passes a caller-supplied count; DevDevAges uses selector 3.
        /// </summary>
        public string[] DevAges
        {
            get
            {
                return this.GetLabels(2, -1);
            }
        }

        public string[] DevDevAges
        {
            get
            {
                return this.GetLabels(3, -1);
            }
        }

        public bool IsAddingNewEvaluation
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_bIsAddingNewEvaluation;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.m_bIsAddingNewEvaluation = value;
            }
        }

        public bool IsRemovingLastEvaluation
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_bIsRemovingLastEvaluation;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.m_bIsRemovingLastEvaluation = value;
            }
        }

        /// <summary>
        /// Hands the native project handle to the options object, which writes itself into the
        /// project.
        /// </summary>
        public unsafe void SaveInterpolationOptions(InterpolationOptions options)
        {
            options.InternalSave(this.m_hProject);
        }

        /// <summary>
        /// Forces every cached adapter in all three caches to update with RUT_SDF, without
        /// recalculating the native project.
        /// </summary>
        public void InvalidateObjects()
        {
            Dictionary<int, CInputAdapterBase>.ValueCollection.Enumerator enumerator1;
            Dictionary<int, CMethodAdapter>.ValueCollection.Enumerator enumerator2;
            Dictionary<int, CExhibitAdapter>.ValueCollection.Enumerator enumerator3;
            enumerator1 = this.m_inputs.Values.GetEnumerator();
            if (enumerator1.MoveNext())
            {
                do
                {
                    enumerator1.Current.ForceUpdate(RpUpdateType.RUT_SDF);
                }
                while (enumerator1.MoveNext());
            }
            enumerator2 = this.m_methods.Values.GetEnumerator();
            if (enumerator2.MoveNext())
            {
                do
                {
                    enumerator2.Current.ForceUpdate(RpUpdateType.RUT_SDF);
                }
                while (enumerator2.MoveNext());
            }
            enumerator3 = this.m_exhibits.Values.GetEnumerator();
            if (enumerator3.MoveNext())
            {
                do
                {
                    enumerator3.Current.ForceUpdate(RpUpdateType.RUT_SDF);
                }
                while (enumerator3.MoveNext());
            }
        }

        /// <summary>
        /// False when there is no native project; otherwise the native partial-period check.
        /// </summary>
        public unsafe bool IsPartialPeriod
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                int isPartial;
                CProject* project1;
                project1 = this.m_hProject;
                if (((project1 != null) && (Module1.RPIsPartialPeriod(project1))))
                {
                    isPartial = 1;
                }
                else
                {
                    isPartial = 0;
                }
                GC.KeepAlive(this);
                return ((byte)isPartial != 0);
            }
        }

        /// <summary>
        /// Returns the exhibit that owns a table entry, or ci itself. Only ids whose data type is 1
        /// or 7 and whose object type is 1 or 2 are redirected. They are looked up as an exhibit by
        /// their last three digits; for example an id ending in 045 looks up exhibit 45. If that
        /// exhibit is not in the catalog, ci is returned unchanged.
        /// </summary>
        public CatalogItem GetParentTable(CatalogItem ci)
        {
            int rpid;
            CatalogItem item1;
            rpid = ci.Id;
            if (((((1 == Module1.GetIDDataType(rpid)) && ((1 == Module1.GetIDDOType(rpid)) || (2 == Module1.GetIDDOType(rpid)))) || ((7 == Module1.GetIDDataType(rpid)) && ((1 == Module1.GetIDDOType(rpid)) || (2 == Module1.GetIDDOType(rpid))))) && (!object.ReferenceEquals((item1 = this.GetCatalogEntry((rpid - ((rpid / 1000) * 1000)), DataObjectType.DO_EXHIBIT)), null))))
            {
                GC.KeepAlive(this);
                return item1;
            }
            GC.KeepAlive(this);
            return ci;
        }

        public unsafe void RefreshStats()
        {
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 != null)
            {
                Module1.RPRefreshStats(project1);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Unlike the query methods, which return a default value, this and the following native
        /// calls throw InvalidOperationException when there is no native project. The returned
        /// pointer comes straight from the native call.
        /// </summary>
        public unsafe CDataObject* GetInterpolatedFactors(EXHIBITTYPE exhibitType, CDataObject* pDF, int iFirstPeriod, int iPeriodLen)
        {
            CProject* project1;
            CDataObject* object1;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                throw new InvalidOperationException();
            }
            object1 = Module1.RPGetInterpolatedFactors(project1, exhibitType, pDF, iFirstPeriod, iPeriodLen);
            GC.KeepAlive(this);
            return object1;
        }

        public unsafe CDataObject* GetInterpolatedFactorsForPPA(ENUM_CURVE_TYPE curveType, CDataObject* pDF, int iFirstPeriod, int iPeriodLen)
        {
            CProject* project1;
            CDataObject* object1;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                throw new InvalidOperationException();
            }
            object1 = Module1.RPGetInterpolatedFactorsForPPA(project1, curveType, pDF, iFirstPeriod, iPeriodLen);
            GC.KeepAlive(this);
            return object1;
        }

        /// <summary>
        /// The selection's curve and input types are cast to the native enums by numeric value, so
        /// both enum sets must stay aligned.
        /// </summary>
        public unsafe void SetHistoricalFactorsSettings(InterpolationSelection selection)
        {
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                throw new InvalidOperationException();
            }
            Module1.RPSetHistoricalFactorsSettings(project1, (ENUM_CURVE_TYPE)selection.CurveType, (ENUM_INPUT_TYPE)selection.InputType);
            GC.KeepAlive(this);
        }

        public unsafe void ClearWeights()
        {
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                throw new InvalidOperationException();
            }
            Module1.RPClearWeights(project1);
            GC.KeepAlive(this);
        }

        public unsafe void RefreshFormulasWithGetWeightsFunction()
        {
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                throw new InvalidOperationException();
            }
            Module1.RPRefreshFormulasWithGetWeightsFunction(project1);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Passes both ids, the row and the value through unchanged; any range checks happen on the
        /// native side.
        /// </summary>
        public unsafe void UpdateWeight(int id1, int id2, int row, Double value)
        {
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                throw new InvalidOperationException();
            }
            Module1.RPUpdateWeight(project1, id1, id2, row, value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Tears down in a fixed order. Exhibit types are deinitialized and the project is removed
        /// from XEngine first. Then every input, method and exhibit adapter is disposed and each
        /// cache cleared, and both subjects are completed and disposed. The native project is
        /// released last, after every adapter and subject has been torn down.
        /// </summary>
        private void DisposeManagedState()
        {
            Subject<RpDataStatus> subject1;
            Subject<RpDataStatus> subject2;
            Subject<RpShape> subject3;
            Subject<RpShape> subject4;
            CExhibitAdapter adapter1;
            CMethodAdapter adapter2;
            CInputAdapterBase adapter3;
            this.DeInitializeExhibitTypes();
            XEngine.Remove(this);
            List<CInputAdapterBase>.Enumerator enumerator1;
            // Values are copied into a list before disposal, so an adapter's Dispose can change
            // the dictionary without breaking the loop.
            enumerator1 = (from x in this.m_inputs.Values
                           select x).ToList<CInputAdapterBase>().GetEnumerator();
            if (enumerator1.MoveNext())
            {
                do
                {
                    adapter3 = enumerator1.Current;
                    if (!object.ReferenceEquals(adapter3, null))
                    {
                        adapter3.Dispose();
                    }
                }
                while (enumerator1.MoveNext());
            }
            this.m_inputs.Clear();
            List<CMethodAdapter>.Enumerator enumerator2;
            enumerator2 = (from x in this.m_methods.Values
                           select x).ToList<CMethodAdapter>().GetEnumerator();
            if (enumerator2.MoveNext())
            {
                do
                {
                    adapter2 = enumerator2.Current;
                    if (!object.ReferenceEquals(adapter2, null))
                    {
                        adapter2.Dispose();
                    }
                }
                while (enumerator2.MoveNext());
            }
            this.m_methods.Clear();
            List<CExhibitAdapter>.Enumerator enumerator3;
            enumerator3 = (from x in this.m_exhibits.Values
                           select x).ToList<CExhibitAdapter>().GetEnumerator();
            if (enumerator3.MoveNext())
            {
                do
                {
                    adapter1 = enumerator3.Current;
                    if (!object.ReferenceEquals(adapter1, null))
                    {
                        adapter1.Dispose();
                    }
                }
                while (enumerator3.MoveNext());
            }
            this.m_exhibits.Clear();
            // OnCompleted is sent before Dispose, so subscribers see the stream end rather than
            // simply stop.
            subject4 = this.m_shapeChanged;
            if (!object.ReferenceEquals(subject4, null))
            {
                subject4.OnCompleted();
                subject3 = this.m_shapeChanged;
                if (!object.ReferenceEquals(subject3, null))
                {
                    subject3.Dispose();
                }
                this.m_shapeChanged = null;
            }
            subject2 = this.m_dataStatusChanged;
            if (!object.ReferenceEquals(subject2, null))
            {
                subject2.OnCompleted();
                subject1 = this.m_dataStatusChanged;
                if (!object.ReferenceEquals(subject1, null))
                {
                    subject1.Dispose();
                }
                this.m_dataStatusChanged = null;
            }
            this.ReleaseNativeProject();
        }

        /// <summary>
        /// Creates a new native project from the triangle dimensions and wraps it with layer index
        /// 1 active. Both period lengths must be 1, 3, 6 or 12; for example an exposure period
        /// length of 4 returns null without creating anything.
        /// </summary>
        internal static unsafe Project Create(ushort numexpprds, ushort expprdlength, ushort yrfirstexpprd, ushort intervalfirstexpprd, ushort numdevprds, ushort devprdlength, ushort nummonthsfirstdevprd, ushort lastcalprdmonth)
        {
            int periodLength;
            periodLength = expprdlength;
            if ((((1 != periodLength) && (3 != periodLength)) && ((6 != periodLength) && (12 != periodLength))))
            {
                return null;
            }
            periodLength = devprdlength;
            if ((((1 != periodLength) && (3 != periodLength)) && ((6 != periodLength) && (12 != periodLength))))
            {
                return null;
            }
            // The lengths are cast to PRDLENGTH by value, which is why only the four checked
            // lengths are allowed through.
            return new Project(Module1.RPCreateFile(5, numexpprds, ((PRDLENGTH)(expprdlength)), yrfirstexpprd, intervalfirstexpprd, numdevprds, ((PRDLENGTH)(devprdlength)), nummonthsfirstdevprd, lastcalprdmonth), 1);
        }

        /// <summary>
        /// Allocates a fixed 272-byte block with the native allocator, constructs an interpolation
        /// helper in it, binds it to the project and returns it. Returns null when there is no
        /// native project. If the constructor throws, constructed stays false and the finally block
        /// frees the block, so no memory leaks on that path.
        /// </summary>
        internal unsafe CInterpolationHelper* GetInterpolationHelper()
        {
            CInterpolationHelper* helperPtr1;
            bool constructed;
            CProject* project1;
            CInterpolationHelper* helperPtr2;
            helperPtr1 = null;
            constructed = false;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                return null;
            }
            helperPtr2 = (CInterpolationHelper*)Module1.@new(272ul);
            try
            {
                if (helperPtr2 != null)
                {
                    helperPtr1 = Module1.RPConstructInterpolationHelper(helperPtr2);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete((void*)helperPtr2, 272ul);
                }
            }
            // Binding comes after construction and outside the try, so a failure here does not
            // free the helper.
            Module1.RPBindInterpolationHelper(helperPtr1, project1);
            GC.KeepAlive(this);
            return helperPtr1;
        }

        /// <summary>
        /// Returns 0 when there is no native project.
        /// </summary>
        internal unsafe int GetInterpolationCount()
        {
            int count;
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                return 0;
            }
            count = Module1.RPGetInterpolationCount(project1);
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// Throws InvalidOperationException when there is no native project; otherwise returns the
        /// native results for the given exhibit row.
        /// </summary>
        internal unsafe CDataObject* GetInterpolationResults(CExhibit* pNativeExhibit, int rowIndex)
        {
            CProject* project1;
            CDataObject* object1;
            project1 = this.m_hProject;
            if (project1 == null)
            {
                throw new InvalidOperationException();
            }
            object1 = Module1.RPGetInterpolationResults(project1, pNativeExhibit, rowIndex);
            GC.KeepAlive(this);
            return object1;
        }

        /// <summary>
        /// Deletes the native project and resets the handle. A second call finds the handle null
        /// and does not delete again, which makes the method safe to reach from both disposal
        /// paths.
        /// </summary>
        private unsafe void ReleaseNativeProject()
        {
            CProject* project1;
            project1 = this.m_hProject;
            if (project1 != null)
            {
                Module1.RPDeleteFile(project1);
            }
            this.m_hProject.Reset();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Assigns the fixed table ids before any Project is used and has XEngine update its
        /// executing directory once per process.
        /// </summary>
        static Project()
        {
            InputTable451Rpid = 101000451;
            InputTable450Rpid = 101000450;
            InterestRateNetOfMarginPaymentPatternTableRpid = 101000478;
            SalvageAndSubrogationPaymentPatternTableRpid = 101000477;
            AlaePaymentPatternTableRpid = 101000476;
            RatioOfSalvationAndSubrogationToLossTableRpid = 101000150;
            RatioOfAlaeToLossTableRpid = 101000145;
            UlaePaymentPatternRpid = 101000125;
            EffectiveInterestRatioTableRpid = 101000802;
            PaymentPatternTableRpid = 101000801;
            XEngine.UpdateExecutingDirectory();
        }

        /// <summary>
        /// Memoizing catalog lookup. A cached id is returned directly. Otherwise the catalog is
        /// queried with DO_NONE; if that yields nothing, a new item is built and named from
        /// namemap, or from the id's digits when the id is not in the map.
        /// </summary>
        private CatalogItem GetItem(Dictionary<int, CatalogItem> catalog, Dictionary<int, string> namemap, int id)
        {
            CatalogItem item1;
            string name1;
            item1 = null;
            if (!catalog.TryGetValue(id, out item1))
            {
                item1 = this.GetCatalogEntry(id, DataObjectType.DO_NONE);
                if (object.ReferenceEquals(item1, null))
                {
                    if (namemap.ContainsKey(id))
                    {
                        name1 = namemap[id];
                    }
                    else
                    {
                        name1 = id.ToString();
                    }
                    // Items built here get the object type derived from the id and no parent.
                    item1 = new CatalogItem(id, name1, Module1.GetDataObjectType(id), null);
                    // Id 1010 alone gets a child: the DO_CSCALAR catalog entry 803.
                    if (1010 == id)
                    {
                        item1.AddChild(this.GetCatalogEntry(803, DataObjectType.DO_CSCALAR));
                    }
                }
                // Hidden items return null and are not added to catalog, so each later call for
                // them repeats the lookup and the hidden check.
                if (XEngine.IsHidden(item1))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                catalog.Add(id, item1);
            }
            GC.KeepAlive(this);
            return item1;
        }

        /// <summary>
        /// The flag becomes true only when hasPriorRow is true and the options have
        /// ExcludeAPInStats set. A null statOpt falls back to GetStatOptions(), which is called
        /// only when hasPriorRow is true. Without a prior row the flag is always reset to false.
        /// </summary>
        private void UpdateExcludingFirstRowFlag([MarshalAs(UnmanagedType.U1)] bool hasPriorRow, StatOptions statOpt)
        {
            bool excludeFirstRow;
            StatOptions options1;
            excludeFirstRow = false;
            if (hasPriorRow)
            {
                if (!object.ReferenceEquals(statOpt, null))
                {
                    options1 = statOpt;
                }
                else
                {
                    options1 = this.GetStatOptions();
                }
                excludeFirstRow = options1.ExcludeAPInStats;
            }
            if ((excludeFirstRow != this.m_IsExcludingFirstRow))
            {
                this.m_IsExcludingFirstRow = excludeFirstRow;
            }
        }

        /// <summary>
        /// Removes the adapter from the cache before notifying it and disposing it, so nothing it
        /// triggers can reach it again through m_inputs. The method and exhibit versions below
        /// follow the same order.
        /// </summary>
        private void TryDisposeInput(int id)
        {
            CInputAdapterBase adapter;
            adapter = null;
            if (this.m_inputs.TryGetValue(id, out adapter))
            {
                this.m_inputs.Remove(id);
                if (!object.ReferenceEquals(adapter, null))
                {
                    adapter.NotifyDefinitionDeleted();
                    if (!object.ReferenceEquals(adapter, null))
                    {
                        adapter.Dispose();
                    }
                }
            }
        }

        private void TryDisposeMethod(int id)
        {
            CMethodAdapter adapter;
            adapter = null;
            if (this.m_methods.TryGetValue(id, out adapter))
            {
                this.m_methods.Remove(id);
                if (!object.ReferenceEquals(adapter, null))
                {
                    adapter.NotifyDefinitionDeleted();
                    if (!object.ReferenceEquals(adapter, null))
                    {
                        adapter.Dispose();
                    }
                }
            }
        }

        private void TryDisposeExhibit(int id)
        {
            CExhibitAdapter adapter;
            adapter = null;
            if (this.m_exhibits.TryGetValue(id, out adapter))
            {
                this.m_exhibits.Remove(id);
                if (!object.ReferenceEquals(adapter, null))
                {
                    adapter.NotifyDefinitionDeleted();
                    if (!object.ReferenceEquals(adapter, null))
                    {
                        adapter.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Publishes only when at least one flag is true, so a call with all four false sends
        /// nothing to subscribers.
        /// </summary>
        private void OnShapeChange([MarshalAs(UnmanagedType.U1)] bool expoShift, [MarshalAs(UnmanagedType.U1)] bool expoChange, [MarshalAs(UnmanagedType.U1)] bool devChange, [MarshalAs(UnmanagedType.U1)] bool extrapolation)
        {
            RpShape shape1;
            if (((expoChange || expoShift) || (devChange || extrapolation)))
            {
                shape1 = new RpShape();
                shape1.ExposureShifted = expoShift;
                shape1.ExposureChanged = expoChange;
                shape1.DevelopmentChanged = devChange;
                shape1.ExtrapolationChanged = extrapolation;
                this.m_shapeChanged.OnNext(shape1);
            }
        }

        /// <summary>
        /// Tells every cached adapter stored under id that its definition changed; one id can match
        /// an entry in each of the three caches.
        /// </summary>
        private void OnTableDefinitionUpdated(int id)
        {
            CExhibitAdapter adapter1;
            CMethodAdapter methodAdapter;
            adapter1 = null;
            CInputAdapterBase adapter2;
            adapter2 = null;
            if (this.m_inputs.TryGetValue(id, out adapter2))
            {
                adapter2.OnDefinitionChanged();
            }
            methodAdapter = null;
            if (this.m_methods.TryGetValue(id, out methodAdapter))
            {
                methodAdapter.OnDefinitionChanged();
            }
            adapter1 = null;
            if (this.m_exhibits.TryGetValue(id, out adapter1))
            {
                adapter1.OnDefinitionChanged();
            }
        }

        /// <summary>
        /// Reconnects every cached adapter. Inputs receive syncLinkedInputs, while methods and
        /// exhibits use their parameterless Connect. Connect results are ignored here, so an
        /// adapter that fails to reconnect stays cached.
        /// </summary>
        private void ConnectAdapters([MarshalAs(UnmanagedType.U1)] bool syncLinkedInputs)
        {
            Dictionary<int, CInputAdapterBase>.ValueCollection.Enumerator enumerator1;
            Dictionary<int, CMethodAdapter>.ValueCollection.Enumerator enumerator2;
            Dictionary<int, CExhibitAdapter>.ValueCollection.Enumerator enumerator3;
            enumerator1 = this.m_inputs.Values.GetEnumerator();
            if (enumerator1.MoveNext())
            {
                do
                {
                    enumerator1.Current.Connect(syncLinkedInputs);
                }
                while (enumerator1.MoveNext());
            }
            enumerator2 = this.m_methods.Values.GetEnumerator();
            if (enumerator2.MoveNext())
            {
                do
                {
                    enumerator2.Current.Connect();
                }
                while (enumerator2.MoveNext());
            }
            enumerator3 = this.m_exhibits.Values.GetEnumerator();
            if (enumerator3.MoveNext())
            {
                do
                {
                    enumerator3.Current.Connect();
                }
                while (enumerator3.MoveNext());
            }
        }

        /// <summary>
        /// Disconnects every cached adapter without removing it, so ConnectAdapters can reattach
        /// the same objects later.
        /// </summary>
        private void DisconnectAdapters()
        {
            Dictionary<int, CInputAdapterBase>.ValueCollection.Enumerator enumerator1;
            Dictionary<int, CMethodAdapter>.ValueCollection.Enumerator enumerator2;
            Dictionary<int, CExhibitAdapter>.ValueCollection.Enumerator enumerator3;
            enumerator1 = this.m_inputs.Values.GetEnumerator();
            if (enumerator1.MoveNext())
            {
                do
                {
                    enumerator1.Current.Disconnect();
                }
                while (enumerator1.MoveNext());
            }
            enumerator2 = this.m_methods.Values.GetEnumerator();
            if (enumerator2.MoveNext())
            {
                do
                {
                    enumerator2.Current.Disconnect();
                }
                while (enumerator2.MoveNext());
            }
            enumerator3 = this.m_exhibits.Values.GetEnumerator();
            if (enumerator3.MoveNext())
            {
                do
                {
                    enumerator3.Current.Disconnect();
                }
                while (enumerator3.MoveNext());
            }
        }

        /// <summary>
        /// First phase of UpdateAllObjects: flags every cached adapter before the native
        /// recalculation.
        /// </summary>
        private void MarkAdaptersForRefresh()
        {
            Dictionary<int, CInputAdapterBase>.ValueCollection.Enumerator enumerator1;
            Dictionary<int, CMethodAdapter>.ValueCollection.Enumerator enumerator2;
            Dictionary<int, CExhibitAdapter>.ValueCollection.Enumerator enumerator3;
            enumerator1 = this.m_inputs.Values.GetEnumerator();
            if (enumerator1.MoveNext())
            {
                do
                {
                    enumerator1.Current.MarkForRefresh();
                }
                while (enumerator1.MoveNext());
            }
            enumerator2 = this.m_methods.Values.GetEnumerator();
            if (enumerator2.MoveNext())
            {
                do
                {
                    enumerator2.Current.MarkForRefresh();
                }
                while (enumerator2.MoveNext());
            }
            enumerator3 = this.m_exhibits.Values.GetEnumerator();
            if (enumerator3.MoveNext())
            {
                do
                {
                    enumerator3.Current.MarkForRefresh();
                }
                while (enumerator3.MoveNext());
            }
        }

        /// <summary>
        /// Second phase of UpdateAllObjects: adapters marked in the first phase refresh after the
        /// recalculation.
        /// </summary>
        private void CompleteRefreshAdapters()
        {
            Dictionary<int, CInputAdapterBase>.ValueCollection.Enumerator enumerator1;
            Dictionary<int, CMethodAdapter>.ValueCollection.Enumerator enumerator2;
            Dictionary<int, CExhibitAdapter>.ValueCollection.Enumerator enumerator3;
            enumerator1 = this.m_inputs.Values.GetEnumerator();
            if (enumerator1.MoveNext())
            {
                do
                {
                    enumerator1.Current.RefreshIfMarked();
                }
                while (enumerator1.MoveNext());
            }
            enumerator2 = this.m_methods.Values.GetEnumerator();
            if (enumerator2.MoveNext())
            {
                do
                {
                    enumerator2.Current.RefreshIfMarked();
                }
                while (enumerator2.MoveNext());
            }
            enumerator3 = this.m_exhibits.Values.GetEnumerator();
            if (enumerator3.MoveNext())
            {
                do
                {
                    enumerator3.Current.RefreshIfMarked();
                }
                while (enumerator3.MoveNext());
            }
        }

        /// <summary>
        /// Maps the previous method type to a fixed report catalog id and tells that report's
        /// cached adapter that its definition changed. Types not listed return without doing
        /// anything, and so does a report that is not in the catalog or has no cached adapter.
        /// </summary>
        private void UpdateSummaryReport(METHODTYPES oldType)
        {
            int reportId;
            CatalogItem item1;
            CMethodAdapter adapter1;
            adapter1 = null;
            switch (oldType)
            {
                case METHODTYPES.UNKNOWN:
                {
                    reportId = 12;
                    break;
                }
                case METHODTYPES.CHAINLADDER:
                {
                    reportId = 21;
                    break;
                }
                case METHODTYPES.CAPECOD:
                {
                    reportId = 3;
                    break;
                }
                case METHODTYPES.BORNHUET:
                {
                    reportId = 28;
                    break;
                }
                case METHODTYPES.BFCAPEDCOD:
                {
                    reportId = 56;
                    break;
                }
                default:
                {
                    return;
                }
            }
            item1 = this.GetCatalogEntry(reportId, DataObjectType.DO_REPORT);
            if (!object.ReferenceEquals(item1, null))
            {
                adapter1 = null;
                if (this.m_methods.TryGetValue(item1.Id, out adapter1))
                {
                    adapter1.OnDefinitionChanged();
                }
            }
        }

        /// <summary>
        /// Extrapolation count = width of input table 801 minus the development periods; for
        /// example a table 15 columns wide with 10 development periods gives 5.
        /// </summary>
        private int LoadExtrapolationSettings()
        {
            CatalogItem item1;
            item1 = this.GetCatalogEntry(801, DataObjectType.DO_CINPUT);
            // Depends on entry 801 being in the catalog and on GetInput returning an adapter for
            // it.
            return ((this.GetInput(item1.Id).DevelopmentCount) - ((int)(this.m_numdevprds)));
        }

        /// <summary>
        /// Integer form of GetParentTable: returns the owning exhibit's catalog id under the same
        /// type and last-three-digit rules, or rpid unchanged.
        /// </summary>
        private int GetParentTableEntry(int rpid)
        {
            CatalogItem item1;
            if (((((1 == Module1.GetIDDataType(rpid)) && ((1 == Module1.GetIDDOType(rpid)) || (2 == Module1.GetIDDOType(rpid)))) || ((7 == Module1.GetIDDataType(rpid)) && ((1 == Module1.GetIDDOType(rpid)) || (2 == Module1.GetIDDOType(rpid))))) && (!object.ReferenceEquals((item1 = this.GetCatalogEntry((rpid - ((rpid / 1000) * 1000)), DataObjectType.DO_EXHIBIT)), null))))
            {
                GC.KeepAlive(this);
                return item1.Id;
            }
            GC.KeepAlive(this);
            return rpid;
        }

        /// <summary>
        /// With disposing true the whole managed teardown runs, and it releases the native project
        /// as its last step. With disposing false, on the finalizer path, only the native project
        /// is released, because the managed adapters and subjects may already have been finalized.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeManagedState();
                return;
            }
            this.ReleaseNativeProject();
        }

        /// <summary>
        /// Runs only when Dispose() was never called, since Dispose suppresses finalization.
        /// </summary>
        ~Project()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Full teardown, then finalization is suppressed so the native project is not released a
        /// second time from the finalizer.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
