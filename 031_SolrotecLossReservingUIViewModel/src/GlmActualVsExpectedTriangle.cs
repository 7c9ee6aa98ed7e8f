/*
 * Holds a grid of actual-versus-expected paid-loss ratios for one segment and maps each cell to a
 * heat-map colour index. The grid is read from keyed string results and sized to exposure by
 * development periods, with NaN in empty cells. Each path that replaces the grid (construction,
 * loading, resizing, clearing, deserializing) then calls SetHeatMap, so the GlmHeatMapProvider
 * matches the current values. BackGroundIndex clamps a cell to 0.75–1.25 and shifts the provider's
 * signed step into a non-negative index.
 */
using Solrotec.LossReserving.UI.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using SyvaLio;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class GlmActualVsExpectedTriangle : Triangle, IProvideCellBackground
    {
        /// <summary>
        /// A struct field, so its bounds are all zero until SetHeatMap calls Initialize on it.
        /// </summary>
        private GlmHeatMapProvider _triangleHeatMapProvider;

        public GlmActualVsExpectedTriangle() { }

        public GlmActualVsExpectedTriangle(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            SetToDefaultValues();
            SetHeatMap();
        }

        protected override eDataObjectType _ExportID
        {
            get
            {
                return eDataObjectType.Glm_Actual_Vs_Expected_Triangle;
            }
        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();

            // Sized and NaN-filled only when a project structure exists; rows are exposure periods
            // and columns are development periods.
            if (ObjectManager.ProjectStructure != null)
                DataPart = NovusTypeConversions.MatrixSetToDefaultValues<double>(double.NaN,
                    ObjectManager.ProjectStructure.NumExpPeriods,
                    ObjectManager.ProjectStructure.NumDevPeriods);
        }

        // KvpInfo to this datapart

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // The key is the segment prefix plus the mapped PaidGlmAvE name; if it is missing, the
            // current grid and heat map stay as they are.
            var DP_KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "PaidGlmAvE", true, true, true);
            if (KVPInfo.ContainsKey(DP_KeyName))
            {
                string strDP = KVPInfo[DP_KeyName];
                DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(strDP);
                SetHeatMap();
            }

            // The base load runs whether or not the key was found, and it supplies the return
            // value.
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // Cells added by the resize are NaN; the heat map is rebuilt from the resized grid
            // before the base class resizes.
            DataPart = CalsavexReDimensioning.N_ReDim(DataPart, NumberExposures, NumberDevelopmentPeriods, double.NaN, rowOffset);
            SetHeatMap();
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            SetToDefaultValues();
            SetHeatMap();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Only the grid is stored, under PaidGlmAvE; the heat map is derived from it, so it is
            // rebuilt after loading.
            serializer.Serialize(() => DataPart, "PaidGlmAvE");

            if (isLoading)
                SetHeatMap();
        }

        // for IProvideCellBackground
        public int BackGroundIndex(int rowIndex, int columnIndex)
        {
            // Indices are 1-based, so cell (1,1) reads DataPart[0,0]. NaN gives -1. Other ratios
            // are clamped to 0.75–1.25, and the provider's step in -127..127 is shifted by 127
            // into 0..254. For example, 1.1 gives 0.1/0.25*127 = 50.8, which truncates to 50, so
            // 177; 0.9 gives -50, so 77; 1.0 gives 127.
            var v = DataPart[rowIndex - 1, columnIndex - 1];
            if (double.IsNaN(v))
            {
                return -1;
            }
            if (v < 0.75)
            {
                v = 0.75;
            }
            else if (v > 1.25)
            {
                v = 1.25;
            }

            return _triangleHeatMapProvider.GetIndexInRange(v, 127) + 127;
        }

        public void SetHeatMap()
        {
            List<double> distinctValues = new List<double>();

            for (int rowIndex = 0; rowIndex < DataPart.GetLength(0); rowIndex++)
            {
                for (int colIndex = 0; colIndex < DataPart.GetLength(1); colIndex++)
                {
                    // NaN fails both comparisons and passes through unclamped; infinities clamp to
                    // the bounds.
                    var v = DataPart[rowIndex, colIndex];
                    if (v < 0.75)
                    {
                        v = 0.75;
                    }
                    else if (v > 1.25)
                    {
                        v = 1.25;
                    }

                    if (!distinctValues.Contains(v))
                    {
                        distinctValues.Add(v);
                    }
                }
            }

            var positiveDistinctValues = distinctValues.Where(v => !double.IsInfinity(v) && !double.IsNaN(v));
            _triangleHeatMapProvider.Initialize(positiveDistinctValues);
        }

        public override string GetDataFormat()
        {
            return "N";
        }

        override protected string InternalTitle { get { return "GLM Actual vs Expected – Paid Loss"; } }
    }

    /// <summary>
    /// Turns a ratio into a signed step count around the midpoint, with separate linear scales
    /// below and above it.
    /// </summary>
    public struct GlmHeatMapProvider
    {
        private double min;

        private double max;

        private double med;

        public void Initialize(IEnumerable<double> series)
        {
            var values = series
                .Where(v => !DoubleUtils.AboutEqual(v, 0d) && !double.IsNaN(v))
                .Select(v => v < 0.75 ? 0.75 : v)
                .Select(v => v > 1.25 ? 1.25 : v)
                .Distinct()
                .ToArray();

            Array.Sort(values);

            // The bounds are fixed at 0.75 and 1.25, with midpoint 1.
            min = 0.75;
            max = 1.25;
            med = 1;
        }

        public int GetIndexInRange(double value, int steps)
        {
            if (double.IsNaN(value))
            {
                return -1;
            }

            // AboutEqual allows a tolerance, so values close to 0.75, 1 or 1.25 snap to -steps, 0
            // or steps.
            if (value < min || DoubleUtils.AboutEqual(value, min))
            {
                return -steps;
            }

            if (DoubleUtils.AboutEqual(value, med))
            {
                return 0;
            }

            if (value > max || DoubleUtils.AboutEqual(value, max))
            {
                return steps;
            }

            if (value < min)
            {
                value = min;
            }

            if (value > max)
            {
                value = max;
            }

            // Each half spans 0.25, so one step is 0.25/steps of ratio; the int cast truncates
            // toward zero on both sides.
            if (value >= med)
            {
                return (int)((value - med) / (max - med) * steps);
            }

            return (int)((value - med) / (med - min) * steps);
        }
    }
}
