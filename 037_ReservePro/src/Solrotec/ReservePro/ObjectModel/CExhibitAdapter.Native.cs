using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;

namespace Solrotec.ReservePro.ObjectModel
{
    internal partial class CExhibitAdapter
    {
        /// <summary>Factor series of an exhibit, as the engine names them.</summary>
        private const int SelectedSeries = 0;
        private const int InterpolatedSeries = 1;

        /// <summary>Views of a factor series: the factors, their products to the tail, and ratios to ultimate.</summary>
        private const int FactorView = 0;
        private const int CumulativeView = 1;
        private const int RatioView = 2;

        private partial class SelectedAdapter
        {
            public SelectedAdapter(CExhibitAdapter owner)
            {
                m_owner = owner;
            }

            protected override unsafe CDataObject* GetDataObject() => m_owner.GetFactorObject(SelectedSeries, FactorView);

            protected override unsafe CDataObject* GetCumulativeObject() => m_owner.GetFactorObject(SelectedSeries, CumulativeView);

            protected override unsafe CDataObject* GetRatioObject() => m_owner.GetFactorObject(SelectedSeries, RatioView);
        }

        private partial class SelectedInterpolatedAdapter
        {
            public SelectedInterpolatedAdapter(CExhibitAdapter owner)
            {
                m_owner = owner;
            }

            protected override unsafe CDataObject* GetDataObject() => m_owner.GetFactorObject(InterpolatedSeries, FactorView);

            protected override unsafe CDataObject* GetCumulativeObject() => m_owner.GetFactorObject(InterpolatedSeries, CumulativeView);

            protected override unsafe CDataObject* GetRatioObject() => m_owner.GetFactorObject(InterpolatedSeries, RatioView);
        }

        private unsafe CDataObject* GetFactorObject(int series, int view)
        {
            var result = Module1.RPExhibitFactors(GetNativeObject(), series, view);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool Connect()
        {
            CheckIfCompleted();
            if (xObject == null)
            {
                var project = GetProject();
                xObject = (CExhibit*)Module1.RPOpenObject(project.m_hProject, GetId(), project.CurrentLayer, GetNotifier());
            }
            GC.KeepAlive(this);
            return xObject != null;
        }

        public virtual unsafe DataObjectStatus Status
        {
            get
            {
                var result = Module1.GetDataStatus(Module1.GetExhibitDataObject(GetNativeObject()));
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual unsafe IList<FormulaToken> GetFormula()
        {
            var result = Module1.RPGetFormula((CFormula*)GetNativeObject());
            GC.KeepAlive(this);
            return result;
        }

        public virtual IEnumerable<int> GetSources()
        {
            var formula = GetFormula();
            return formula == null ? Enumerable.Empty<int>() : formula.Where(t => t.RefId.HasValue).Select(t => t.RefId.Value).Distinct().ToList();
        }

        public virtual unsafe int ExposureCount
        {
            get
            {
                var result = Module1.RPGetRows(Module1.GetExhibitDataObject(GetNativeObject()));
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual unsafe int DevelopmentCount
        {
            get
            {
                var result = Module1.RPGetCols(Module1.GetExhibitDataObject(GetNativeObject()));
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual unsafe double GetTriangleValue(int row, int col)
        {
            var result = Module1.RPGetValue(Module1.GetExhibitDataObject(GetNativeObject()), row, col);
            GC.KeepAlive(this);
            return result;
        }

        public virtual unsafe CellState GetCellState(int expoIndex, int devIndex)
        {
            var result = (CellState)Module1.RPGetCellState(Module1.GetExhibitDataObject(GetNativeObject()), expoIndex, devIndex);
            GC.KeepAlive(this);
            return result;
        }

        public virtual unsafe void SetExcluded(int expoIndex, int devIndex, [MarshalAs(UnmanagedType.U1)] bool val)
        {
            var pdo = Module1.GetExhibitDataObject(GetNativeObject());
            EnsureBatchStarted(true, pdo);
            Module1.RPSetExcluded(pdo, expoIndex, devIndex, val);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool IsExcluded(int expoIndex, int devIndex)
        {
            var result = Module1.RPIsExcluded(Module1.GetExhibitDataObject(GetNativeObject()), expoIndex, devIndex);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Exhibits with SDFs have selected factors; the others have none.
        /// </summary>
        public virtual IFactorSeriesAdapter Selected
        {
            get
            {
                var def = GetProject().GetTableDefinition(GetId());
                return def != null && def.HasSDF ? m_selected : null;
            }
        }

        public virtual ExhibitType GetExhibitType()
        {
            var def = GetProject().GetTableDefinition(GetId());
            return def != null ? def.ExhibitType : ExhibitType.Undefined;
        }

        public virtual unsafe int StatisticsCount
        {
            get
            {
                var result = Module1.RPStatisticsCount(GetNativeObject());
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual unsafe int GetStatRowCount(int statIndex)
        {
            var result = Module1.RPStatisticsRows(GetNativeObject(), statIndex);
            GC.KeepAlive(this);
            return result;
        }

        public virtual unsafe double GetStatistics(int statIndex, int statRow, int devIndex)
        {
            var result = Module1.RPStatisticsValue(GetNativeObject(), statIndex, statRow, devIndex, GetProject().IsExcludingFirstRow);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 0 number, 1 currency, 2 percent; -1 keeps the exhibit's own format.
        /// </summary>
        public virtual int GetStatisticsDisplayType(int statIndex, int statRow)
        {
            return -1;
        }

        private unsafe string InternalGetStatisticsTitle(int statIndex, int statRow, bool abbreviate)
        {
            var result = Module1.RPStatisticsTitle(GetNativeObject(), statIndex, statRow, abbreviate);
            GC.KeepAlive(this);
            return result;
        }

        #region Tail factor analysis

        public virtual unsafe bool HasTailAnalysis
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                var result = Module1.RPGetTailCurves(GetNativeObject()).Count > 0;
                GC.KeepAlive(this);
                return result;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool IsFitCurveEnabled(TFACurveType ct)
        {
            var result = Module1.RPGetTailCurves(GetNativeObject()).Any(c => c.CurveType == ct && c.Enabled);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// TFACurveType has several names for one curve, so ToString may give any of them; the
        /// titles are the curves' own names.
        /// </summary>
        public virtual string GetFitCurveName(TFACurveType tFACurveType)
        {
            switch (tFACurveType)
            {
                case TFACurveType.InversePower:
                    return "Inverse Power";
                case TFACurveType.Exponential:
                    return "Exponential";
                case TFACurveType.Weibull:
                    return "Weibull";
                default:
                    return tFACurveType.ToString();
            }
        }

        public virtual unsafe double GetFitValue(TFACurveType tFACurveType, int secondaryIndex)
        {
            var result = Module1.RPTailFitValue(GetNativeObject(), tFACurveType, secondaryIndex);
            GC.KeepAlive(this);
            return result;
        }

        public virtual unsafe void DeleteTailFactorAnalysys()
        {
            Module1.RPGetTailCurves(GetNativeObject()).Clear();
            ForceUpdate((RpUpdateType)0x1000);
        }

        public virtual unsafe List<TFACurveData> GetTailFactorAnalysis()
        {
            var result = Module1.RPGetTailCurves(GetNativeObject()).ToList();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Stores the input of one curve of the tail factor analysis, replacing the curve of that
        /// type.
        /// </summary>
        public virtual unsafe void SetCurveData(TFACurveType ctype, int numpoints, double initialAge, double ageInc, [MarshalAs(UnmanagedType.U1)] bool fitNegative,
            IList<double> actPnts, IList<double> modPnts, IList<bool> excl, double cutoff, double constant, [MarshalAs(UnmanagedType.U1)] bool enabled)
        {
            var curves = Module1.RPGetTailCurves(GetNativeObject());
            curves.RemoveAll(c => c.CurveType == ctype);
            curves.Add(new TFACurveData
            {
                CurveType = ctype,
                NumPoints = numpoints,
                InitialAge = initialAge,
                AgeInc = ageInc,
                FitNegative = fitNegative,
                ActualPoints = actPnts?.ToList(),
                ModifiedPoints = modPnts?.ToList(),
                Exclude = excl?.ToList(),
                Cutoff = cutoff,
                Constant = constant,
                Enabled = enabled,
            });
            GC.KeepAlive(this);
        }

        public virtual unsafe void UpdateTailFactorAnalysis(IEnumerable<double> dataPoints)
        {
            Module1.RPTailRefit(GetNativeObject(), dataPoints.ToList());
            GC.KeepAlive(this);
        }

        #endregion

        #region Historical factors and smoothing

        public virtual unsafe void UpdateHistoricalFactors(HistoricalFactorsType type, IEnumerable<double> factors, int delta, [MarshalAs(UnmanagedType.U1)] bool isPrior)
        {
            Module1.RPSetHistoricalFactors(GetNativeObject(), (int)type, factors.ToArray(), delta, isPrior);
            GC.KeepAlive(this);
        }

        public virtual unsafe void ClearHistoricalFactors()
        {
            Module1.RPClearHistoricalFactors(GetNativeObject());
            GC.KeepAlive(this);
        }

        public virtual unsafe void AddSmoothingRange(int row, int startColumn, int endColumn, ExhibitSmoothingType type, [MarshalAs(UnmanagedType.U1)] bool update = true)
        {
            Module1.RPSmoothingRange(GetNativeObject(), row, startColumn, endColumn, (int)type, true);
            GC.KeepAlive(this);
        }

        public virtual unsafe void RemoveSmoothingRange(int row, int startColumn, int endColumn)
        {
            Module1.RPSmoothingRange(GetNativeObject(), row, startColumn, endColumn, 0, false);
            GC.KeepAlive(this);
        }

        #endregion

        #region Factors and interpolation

        private unsafe void SetFactor(int i, double val)
        {
            var pdo = GetFactorObject(SelectedSeries, FactorView);
            EnsureBatchStarted(true, Module1.GetExhibitDataObject(GetNativeObject()));
            Module1.RPSetValue(pdo, i, 0, val);
            GC.KeepAlive(this);
        }

        private unsafe void SetInterpolatedFactor(int i, double val)
        {
            var pdo = GetFactorObject(InterpolatedSeries, FactorView);
            EnsureBatchStarted(true, Module1.GetExhibitDataObject(GetNativeObject()));
            Module1.RPSetValue(pdo, i, 0, val);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fills the cache of interpolation rows, one engine result per row. Updates raised while
        /// it runs are only forced through, so the cache being built is kept.
        /// </summary>
        private unsafe void RefreshInterpolation()
        {
            if (m_interpolatedResults != null)
            {
                return;
            }
            var count = InterpolationCount;
            if (count == 0)
            {
                return;
            }
            m_InterpolationUpdateNestCounter++;
            try
            {
                var cols = DevelopmentCount;
                var results = new double[count, cols];
                for (int r = 0; r < count; r++)
                {
                    var pdo = GetProject().GetInterpolationResults(GetNativeObject(), r);
                    try
                    {
                        for (int c = 0; c < cols; c++)
                        {
                            results[r, c] = c < Module1.RPGetRows(pdo) ? Module1.RPGetValue(pdo, c, 0) : double.NaN;
                        }
                    }
                    finally
                    {
                        Module1.RPReleaseDataObject(pdo);
                    }
                }
                m_interpolatedResults = results;
            }
            finally
            {
                m_InterpolationUpdateNestCounter--;
            }
        }

        public virtual unsafe double?[] GetInterpolatedFactors(IEnumerable<double?> factors, int firstPeriod, int periodLength)
        {
            var source = Module1.RPCreateVector(factors.Select(f => f ?? double.NaN).ToArray());
            try
            {
                var pdo = GetProject().GetInterpolatedFactors((EXHIBITTYPE)(int)GetExhibitType(), source, firstPeriod, periodLength);
                try
                {
                    return Enumerable.Range(0, Module1.RPGetRows(pdo)).Select(i => Module1.RPGetValue(pdo, i, 0)).Select(v => double.IsNaN(v) ? (double?)null : v).ToArray();
                }
                finally
                {
                    Module1.RPReleaseDataObject(pdo);
                }
            }
            finally
            {
                Module1.RPReleaseDataObject(source);
            }
        }

        public virtual unsafe double[] GetInterpolatedFactorsForPPA(InterpolationCurveTypeEnum curveType, IEnumerable<double> factors, int firstPeriod, int periodLength, int ppaLength)
        {
            var source = Module1.RPCreateVector(factors.ToArray());
            try
            {
                var pdo = GetProject().GetInterpolatedFactorsForPPA((ENUM_CURVE_TYPE)(int)curveType, source, firstPeriod, periodLength);
                try
                {
                    return Enumerable.Range(0, ppaLength).Select(i => i < Module1.RPGetRows(pdo) ? Module1.RPGetValue(pdo, i, 0) : double.NaN).ToArray();
                }
                finally
                {
                    Module1.RPReleaseDataObject(pdo);
                }
            }
            finally
            {
                Module1.RPReleaseDataObject(source);
            }
        }

        #endregion
    }

    internal abstract partial class FactorSeriesAdapter
    {
        public virtual unsafe int Count
        {
            get
            {
                var result = Module1.RPGetRows(GetDataObject());
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual unsafe CellState GetCellState(int i)
        {
            var result = (CellState)Module1.RPGetCellState(GetDataObject(), i, 0);
            GC.KeepAlive(this);
            return result;
        }

        protected unsafe double GetValue(CDataObject* pdo, int devIndex)
        {
            var result = Module1.RPGetValue(pdo, devIndex, 0);
            GC.KeepAlive(this);
            return result;
        }

        public virtual IEnumerator<double> GetTypedEnumerator()
        {
            var result = Module1.GetSeriesEnumerator(this);
            GC.KeepAlive(this);
            return result;
        }
    }
}
