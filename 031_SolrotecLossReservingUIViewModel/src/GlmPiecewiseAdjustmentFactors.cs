/*
 * Keeps the editable table of piecewise tail adjustment nodes for a GLM, where each node pairs a
 * tail development period with an adjustment point. Both columns are held as full arrays of
 * NumberNotifier objects and split into a first row, interior rows and a last row for binding; the
 * interior arrays share the objects of the full arrays. Initialize grows or shrinks the node count
 * and re-subscribes to every notifier, so later node edits ask the GLM to rebuild its tail string.
 * Serialize stores both full columns and, on load, rebuilds them and re-initializes the GLM's tail
 * parameterization.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using SyvaLio;
    using Belnevan.Client.Common;
    using System.ComponentModel;

    public class GlmPiecewiseAdjustmentFactors : Table
    {
        private const int MinimumPeriodsOfTailExtrapolation = 2;
        private const int MinimumNumberOfAdustmentNodes = 2;
        private readonly GLM _glm;
        /// <summary>
        /// First tail period, fixed at 1 and shown as Col1Row1Data rather than read from the array.
        /// </summary>
        private readonly int adjustmentDevPeriod0 = 1;
        private bool _isEnabledPiecewiseAdjustmentFactorsTable;
        private string _lastDataError;
        /// <summary>
        /// Used as the last tail period only when the dev-period array is set to null.
        /// </summary>
        private int _periodsOfTailExtrapolation;
        private string[] _rowHeaderPart;
        /// <summary>
        /// Node count including the first and last rows; only Initialize (when enabled) and loading
        /// change it.
        /// </summary>
        private int _numberOfAdjustmentNodes;
        /// <summary>
        /// Full tail-period column, first and last row included.
        /// </summary>
        private NumberNotifier[] _allAdjustmentDevPeriods;
        /// <summary>
        /// Interior rows only, sharing the objects of the full array.
        /// </summary>
        private NumberNotifier[] _adjustmentDevPeriods;
        /// <summary>
        /// Last tail period as an int, copied out of the full array; setting Col1RowNData does not
        /// write it back.
        /// </summary>
        private int _adjustmentDevPeriodN;
        private NumberNotifier[] _allAdjustmentPoints;
        private NumberNotifier _adjustmentPoint0;
        private NumberNotifier[] _adjustmentPoints;
        private NumberNotifier _adjustmentPointN;

        public GlmPiecewiseAdjustmentFactors(GLM glm)
        {
            _glm = glm;

            _isEnabledPiecewiseAdjustmentFactorsTable = false;

            // Starts with the minimum two nodes: periods 1 and 2 with adjustment points 1 and 1,
            // so there are no interior rows.
            _numberOfAdjustmentNodes = MinimumNumberOfAdustmentNodes;
            _allAdjustmentDevPeriods = new NumberNotifier[_numberOfAdjustmentNodes];
            _allAdjustmentDevPeriods[0] = new NumberNotifier(1, "N");
            _allAdjustmentDevPeriods[1] = new NumberNotifier(MinimumPeriodsOfTailExtrapolation, "N");
            _adjustmentDevPeriods = new NumberNotifier[0];

            _allAdjustmentPoints = new NumberNotifier[_numberOfAdjustmentNodes];
            _adjustmentPoints = new NumberNotifier[0];
            for (var i = 0; i < _numberOfAdjustmentNodes; i++)
            {
                _allAdjustmentPoints[i] = new NumberNotifier(1, "N");
            }

            // Passing the arrays through the setters fills the first, interior and last slots and
            // raises their notifications.
            AdjustmentDevPeriods = _allAdjustmentDevPeriods;
            AdjustmentPoints = _allAdjustmentPoints;
        }

        /// <summary>
        /// Attached to every node notifier; any change asks the GLM to rebuild its tail string with
        /// the current enabled flag.
        /// </summary>
        private void Bn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _glm.SetTailParameterizationGlmString(IsEnabledPiecewiseAdjustmentFactorsTable);
        }

        protected NumberNotifier[] AdjustmentDevPeriods
        {
            get
            {
                return _allAdjustmentDevPeriods;
            }
            set
            {
                _allAdjustmentDevPeriods = value;
                if (_allAdjustmentDevPeriods == null)
                {
                    _adjustmentDevPeriods = new NumberNotifier[0];
                    _adjustmentDevPeriodN = _periodsOfTailExtrapolation;
                }
                else
                {
                    var len = _allAdjustmentDevPeriods.GetLength(0);
                    // The last value is cast to int, dropping any fraction, so the array must hold
                    // at least one entry. For [1, 2, 3, 8] the interior is [2, 3] and the last
                    // period is 8; with two or fewer entries the interior is empty.
                    _adjustmentDevPeriodN = (int)_allAdjustmentDevPeriods[len - 1].Value;
                    if (len > 2)
                    {
                        _adjustmentDevPeriods = new NumberNotifier[len - 2];
                        for (var i = 1; i < len - 1; i++)
                        {
                            _adjustmentDevPeriods[i - 1] = _allAdjustmentDevPeriods[i];
                        }
                    }
                    else
                    {
                        _adjustmentDevPeriods = new NumberNotifier[0];
                    }
                }
                // Goes through the bound setters so the grid is notified.
                Col1Data = _adjustmentDevPeriods;
                Col1RowNData = _adjustmentDevPeriodN;
            }
        }
        protected NumberNotifier[] AdjustmentPoints
        {
            get
            {
                return _allAdjustmentPoints;
            }
            set
            {
                _allAdjustmentPoints = value;
                if (_allAdjustmentDevPeriods == null)
                {
                    _adjustmentPoint0 = new NumberNotifier(0, "N");
                    _adjustmentPoints = new NumberNotifier[0];
                    _adjustmentPointN = new NumberNotifier(0, "N");
                }
                else
                {
                    // The first and last points are the same objects as in the full array, so
                    // edits to them reach it; a one-entry array makes them the same object.
                    _adjustmentPoint0 = _allAdjustmentPoints[0];
                    var len = _allAdjustmentPoints.GetLength(0);
                    _adjustmentPointN = _allAdjustmentPoints[len - 1];
                    if (len > 2)
                    {
                        _adjustmentPoints = new NumberNotifier[len - 2];
                        for (var i = 1; i < len - 1; i++)
                        {
                            _adjustmentPoints[i - 1] = _allAdjustmentPoints[i];
                        }
                    }
                    else
                    {
                        _adjustmentPoints = new NumberNotifier[0];
                    }
                }
                Col2Row1Data = _adjustmentPoint0;
                Col2Data = _adjustmentPoints;
                Col2RowNData = _adjustmentPointN;
            }
        }
        public bool IsEnabledPiecewiseAdjustmentFactorsTable
        {
            get
            {
                return _isEnabledPiecewiseAdjustmentFactorsTable;
            }
            set
            {
                if (_isEnabledPiecewiseAdjustmentFactorsTable == value)
                {
                    return;
                }
                _isEnabledPiecewiseAdjustmentFactorsTable = value;

                RaisePropertyChanged();
            }
        }
        public override string TopLeftCorner
        {
            get { return "Bend Point"; }
        }
        public string Col1Header
        {
            get { return "Tail Period"; }
        }
        public string Col2Header
        {
            get { return "Adjustment Point"; }
        }
        public string Row1Header
        {
            get { return "1"; }
        }
        public string[] RowHdrPart
        {
            get { return _rowHeaderPart; }
            set
            {
                _rowHeaderPart = value;
                RaisePropertyChanged();
                // RowNHeader is refreshed too, so the last row's label updates with the interior
                // labels.
                RaisePropertyChanged(nameof(RowNHeader));
            }
        }
        public string RowNHeader
        {
            // Labels the last row with the node count when enabled, else with 2; five enabled
            // nodes give rows labelled 1, 2, 3, 4, 5.
            get { return (_isEnabledPiecewiseAdjustmentFactorsTable ? _numberOfAdjustmentNodes : MinimumNumberOfAdustmentNodes).ToString(); }
        }
        public int Col1Row1Data
        {
            get { return adjustmentDevPeriod0; }
        }
        public NumberNotifier[] Col1Data
        {
            get
            {
                return _adjustmentDevPeriods;
            }
            set
            {
                // Replaces only the interior array; the full array keeps its old entries.
                _adjustmentDevPeriods = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(Col1RowNData));
            }
        }
        public int Col1RowNData
        {
            get { return _adjustmentDevPeriodN; }
            set
            {
                _adjustmentDevPeriodN = value;
                RaisePropertyChanged();
            }
        }
        public NumberNotifier Col2Row1Data
        {
            get { return _adjustmentPoint0; }
            set
            {
                _adjustmentPoint0 = value;
                RaisePropertyChanged();
                // Written back into the full array so serialization sees the replaced object.
                _allAdjustmentPoints[0] = value;
            }
        }
        public NumberNotifier[] Col2Data
        {
            get
            {
                return _adjustmentPoints;
            }
            set
            {
                _adjustmentPoints = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(Col2RowNData));
            }
        }
        public NumberNotifier Col2RowNData
        {
            get { return _adjustmentPointN; }
            set
            {
                _adjustmentPointN = value;
                RaisePropertyChanged();
                _allAdjustmentPoints[_allAdjustmentPoints.Length - 1] = value;
            }
        }

        /// <summary>
        /// Writes 1 at index 0 and the tail period (or 2 when disabled) at the last used slot; the
        /// array must hold at least that many elements.
        /// </summary>
        private void InitializeDataPart1(int[] tempDevPeriods, int periodsOfTailExtrapolation, int numberOfAdjustmentNodes)
        {
            tempDevPeriods[0] = 1;
            var len = _isEnabledPiecewiseAdjustmentFactorsTable ? numberOfAdjustmentNodes : MinimumNumberOfAdustmentNodes;
            tempDevPeriods[len - 1] = _isEnabledPiecewiseAdjustmentFactorsTable ? periodsOfTailExtrapolation : MinimumPeriodsOfTailExtrapolation;
        }

        public string LastDataError
        {
            get { return _lastDataError; }
            set
            {
                if (_lastDataError == value)
                {
                    return;
                }
                _lastDataError = value;

                RaisePropertyChanged();
            }
        }
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Saving writes both full columns under their property names, with tail periods cast
            // to int.
            if (isLoading == false)
            {
                int[] tempDevPeriods = AdjustmentDevPeriods.Select(x => (int)x.Value).ToArray();
                serializer.Serialize(() => tempDevPeriods, nameof(AdjustmentDevPeriods));
                double[] tempAdjustmentPoints = _allAdjustmentPoints.Select(x => x.Value).ToArray();
                serializer.Serialize(() => tempAdjustmentPoints, nameof(AdjustmentPoints));
            }
            else
            {
                {
                    // The stored arrays need at least one entry each, as the setters read their
                    // last element.
                    int[] devPeriods = new int[] { };
                    {
                        serializer.Serialize(() => devPeriods, nameof(AdjustmentDevPeriods));
                        var tempAdjustmentDevPeriods = new NumberNotifier[devPeriods.Length];
                        tempAdjustmentDevPeriods = devPeriods.ToList().Select(x => new NumberNotifier(x, "N")).ToArray();
                        AdjustmentDevPeriods = tempAdjustmentDevPeriods;
                        // Besides Initialize, this is the only place the node count changes; here
                        // it comes from the stored period count.
                        _numberOfAdjustmentNodes = tempAdjustmentDevPeriods.Length;
                    }

                    double[] adjPoints = new double[] { };
                    {
                        serializer.Serialize(() => adjPoints, nameof(AdjustmentPoints));
                        var tempAdjustmentPoints = adjPoints.ToList().Select(x => new NumberNotifier(x, "N")).ToArray();
                        AdjustmentPoints = tempAdjustmentPoints;
                    }

                    // Loaded notifiers are new objects, so they are subscribed here; edits after
                    // loading then reach the GLM.
                    foreach (var fn in _allAdjustmentDevPeriods)
                    {
                        if (fn != null)
                            fn.PropertyChanged += Bn_PropertyChanged;
                    }
                    foreach (var fn in _allAdjustmentPoints)
                    {
                        if (fn != null)
                            fn.PropertyChanged += Bn_PropertyChanged;
                    }

                    // Interior labels start at 2: five stored periods give "2", "3", "4"; two or
                    // fewer give none.
                    var ct = devPeriods.Length <= 2 ? 0 : devPeriods.Length - 2;
                    RowHdrPart = Enumerable.Range(MinimumPeriodsOfTailExtrapolation, ct).Select(a => a.ToString()).ToArray();
                }
                // Runs after the columns are rebuilt, so the GLM sees the loaded nodes. The
                // enabled flag is not stored and keeps its current value.
                _glm.InitializeGlmTailParameterization(IsEnabledPiecewiseAdjustmentFactorsTable);
                _glm.SetTailParameterizationGlmString(IsEnabledPiecewiseAdjustmentFactorsTable);
            }
        }

        /// <summary>
        /// When enabled, resizes both columns to numberOfAdjustmentNodes, rewrites the last tail
        /// period and re-subscribes all notifiers. When disabled, only the flag and stored period
        /// change, and the handlers stay removed, so edits no longer reach the GLM until the next
        /// enabled call or load.
        /// </summary>
        public void Initialize(bool enabledPiecewiseAdjustmentFactorsTable, int periodsOfTailExtrapolation, int numberOfAdjustmentNodes)
        {
            IsEnabledPiecewiseAdjustmentFactorsTable = enabledPiecewiseAdjustmentFactorsTable;

            _periodsOfTailExtrapolation = periodsOfTailExtrapolation;
            var preNumberOfAdjustmentNodes = _numberOfAdjustmentNodes;
            if (enabledPiecewiseAdjustmentFactorsTable)
            {
                _numberOfAdjustmentNodes = numberOfAdjustmentNodes;
            }
            // Interior row count for the requested size: 5 nodes give 3, and 2 or fewer give 0.
            var ct = numberOfAdjustmentNodes <= MinimumNumberOfAdustmentNodes ? 0 : numberOfAdjustmentNodes - 2;

            // Removing the handler first keeps surviving notifiers from being subscribed twice
            // when handlers are added back at the end.
            foreach (var fn in _allAdjustmentDevPeriods)
            {
                if (fn != null)
                    fn.PropertyChanged -= Bn_PropertyChanged;
            }
            foreach (var fn in _allAdjustmentPoints)
            {
                if (fn != null)
                    fn.PropertyChanged -= Bn_PropertyChanged;
            }
            if (enabledPiecewiseAdjustmentFactorsTable)
            {
                var deltaNumberOfAdjustmentNodes = _numberOfAdjustmentNodes - preNumberOfAdjustmentNodes;
                // Growing appends blank period slots and then renumbers every interior slot as its
                // index plus one, replacing earlier interior periods: going from 2 nodes [1, 8] to
                // 4 gives [1, 2, 3, blank], and the blank last slot is set to the tail period
                // below.
                if (deltaNumberOfAdjustmentNodes > 0)
                {
                    List<NumberNotifier> allAdjustmentDevPeriods = new List<NumberNotifier>();
                    allAdjustmentDevPeriods.AddRange(_allAdjustmentDevPeriods);
                    for (var i = 0; i < deltaNumberOfAdjustmentNodes; i++)
                    {
                        allAdjustmentDevPeriods.Add(new NumberNotifier());
                    }
                    for (var i = 1; i < allAdjustmentDevPeriods.Count - 1; i++)
                    {
                        allAdjustmentDevPeriods[i] = new NumberNotifier(i + 1, "N");
                    }
                    _allAdjustmentDevPeriods = allAdjustmentDevPeriods.ToArray();

                    List<NumberNotifier> allAdjustmentPoints = new List<NumberNotifier>();
                    allAdjustmentPoints.AddRange(_allAdjustmentPoints);
                    for (var i = 0; i < deltaNumberOfAdjustmentNodes; i++)
                    {
                        // Each new point is NaN and inserted just before the last point, so the
                        // first and last keep their values: [1, 1] grown by two becomes [1, NaN,
                        // NaN, 1].
                        allAdjustmentPoints.Insert(preNumberOfAdjustmentNodes - 1, new NumberNotifier(double.NaN, "N"));
                    }
                    _allAdjustmentPoints = allAdjustmentPoints.ToArray();
                }
                else if (deltaNumberOfAdjustmentNodes < 0)
                {
                    var allAdjustmentDevPeriods = _allAdjustmentDevPeriods.ToList();
                    // Shrinking removes the entries just before the last one: from 5 to 3 nodes
                    // delta is -2, so indexes 2 and 3 go and indexes 0, 1 and 4 stay.
                    allAdjustmentDevPeriods.RemoveRange(allAdjustmentDevPeriods.Count - 1 + deltaNumberOfAdjustmentNodes, -(deltaNumberOfAdjustmentNodes));
                    _allAdjustmentDevPeriods = allAdjustmentDevPeriods.ToArray();

                    // This local shadows the field of the same name, hence the this. prefix when
                    // writing back.
                    var _allAdjustmentPoints = this._allAdjustmentPoints.ToList();
                    _allAdjustmentPoints.RemoveRange(_allAdjustmentPoints.Count - 1 + deltaNumberOfAdjustmentNodes, -(deltaNumberOfAdjustmentNodes));
                    this._allAdjustmentPoints = _allAdjustmentPoints.ToArray();
                }
                RowHdrPart = Enumerable.Range(MinimumPeriodsOfTailExtrapolation, ct).Select(a => a.ToString()).ToArray();

                // Sets the displayed last period. The full array gets its own new notifier next,
                // and the setter below copies that value back here.
                Col1RowNData = periodsOfTailExtrapolation;

                var len = numberOfAdjustmentNodes;

                // Inside this branch the flag is already true, so the tail period is always used;
                // len equals the new node count, which is also the array length.
                _allAdjustmentDevPeriods[len - 1] = _isEnabledPiecewiseAdjustmentFactorsTable ? new NumberNotifier(periodsOfTailExtrapolation, "N")
                                                                             : new NumberNotifier(MinimumPeriodsOfTailExtrapolation, "N");

                // Re-running the setters splits the resized arrays into first, interior and last
                // rows and notifies the grid.
                AdjustmentDevPeriods = _allAdjustmentDevPeriods;
                AdjustmentPoints = _allAdjustmentPoints;

                foreach (var fn in _allAdjustmentDevPeriods)
                {
                    if (fn != null)
                        fn.PropertyChanged += Bn_PropertyChanged;
                }
                foreach (var fn in _allAdjustmentPoints)
                {
                    if (fn != null)
                        fn.PropertyChanged += Bn_PropertyChanged;
                }
            }
        }
        /// <summary>
        /// Builds one "_period,point" pair per node, with points formatted in the invariant "N"
        /// format: periods [1, 2, 10] with points [1, 0.5, 1] give "_1,1.00_2,0.50_10,1.00". The
        /// interior arrays must hold at least the node count minus two entries.
        /// </summary>
        public string GetTailParameterizationString()
        {
            string s = string.Empty;
            s = "_" + Col1Row1Data.ToString(CultureInfo.InvariantCulture) + "," + Col2Row1Data.Value.ToString("N", CultureInfo.InvariantCulture);

            var ct = _numberOfAdjustmentNodes - 2;
            for (var i = 0; i < ct; ++i)
            {
                s = s + "_" + ((int)Col1Data[i].Value).ToString(CultureInfo.InvariantCulture) + "," + Col2Data[i].Value.ToString("N", CultureInfo.InvariantCulture);
            }

            s = s + "_" + Col1RowNData.ToString(CultureInfo.InvariantCulture) + "," + Col2RowNData.Value.ToString("N", CultureInfo.InvariantCulture);
            return s;
        }

        /// <summary>
        /// Sets the first node-count points to 1; if each Value change raises PropertyChanged, the
        /// GLM string is rebuilt once per subscribed point.
        /// </summary>
        public void ResetAdjustmentPoints()
        {
            for (var i = 0; i < _numberOfAdjustmentNodes; i++)
            {
                _allAdjustmentPoints[i].Value = 1;
            }
        }

        protected override string InternalTitle
        {
            get
            {
                return "Piecewise Adjustment Factors";
            }
        }
    }
}
