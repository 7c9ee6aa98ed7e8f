/*
 * Keeps a matrix of actual-versus-expected ratios for a loss triangle, NaN-filled by default, and
 * turns each cell into a colour-scale index for display. Construction, loading, resizing, clearing
 * and deserializing each replace or reshape the matrix and then call SetHeatMap, keeping the
 * heat-map provider in step with the data. BackGroundIndex reads one cell, clamps it to 0.75–1.25
 * and shifts the provider's signed step to a non-negative index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public class ActualVsExpectedTriangle : Triangle, Common.IProvideCellBackground
    {              
		/// <summary>
		/// A struct held in a field, so the Initialize call in SetHeatMap updates this copy in
		/// place; copying it to a local first would lose the update.
		/// </summary>
		private OdpBootstrapHeatMapProvider _triangleHeatMapProvider;

        public ActualVsExpectedTriangle()
            : base()
        {
        }

        public ActualVsExpectedTriangle(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            this.SetToDefaultValues();
            this.SetHeatMap();
        }

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Paid and incurred triangles map to their own export types; any other kind yields
                // Not_Set.
                var t = TableExtension.GetTableTypeExEnum(this);
                if (t == TableExtension.eMethodTableTypesEx.Paid)
                    return eDataObjectType.Paid_Loss_ActualVsExpectedTriangle;

                if (t == TableExtension.eMethodTableTypesEx.Incd)
                    return eDataObjectType.Incd_Loss_ActualVsExpectedTriangle;

                return eDataObjectType.Not_Set;
            }
        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            // Without a project structure the period counts are unknown, so DataPart stays as the
            // base call left it.
            if (this.ObjectManager.ProjectStructure != null)
            {
                this.DataPart = SyvaLio.NovusTypeConversions.MatrixSetToDefaultValues(double.NaN, this.ObjectManager.ProjectStructure.NumExpPeriods, this.ObjectManager.ProjectStructure.NumDevPeriods);
            }
        }

        public override bool LoadFromMatlabResults(System.Collections.Generic.Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string prefix = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex);
            // The key is the segment prefix plus this table's "AvE" map name; if the key is
            // absent, the matrix and heat map are kept, but the base load still runs.
            string sKeyName = prefix + TableExtension.GetMapName(this, "", "AvE", true, true, true);

			if(KVPInfo.ContainsKey(sKeyName))
            {
                string sVal = KVPInfo[sKeyName];
                this.DataPart = SyvaLio.CalsavexMatlabFormatConversions.DoubleMatrixFromString(sVal);
                this.SetHeatMap();
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        /// <summary>
		/// Resized the underlying arrays.
		/// </summary>
		public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
		{
			// Added cells are filled with NaN, and the heat map is rebuilt before the base resize.
			this.DataPart = SyvaLio.CalsavexReDimensioning.N_ReDim(this.DataPart, NumberExposures, NumberDevelopmentPeriods, double.NaN, rowOffset);
			this.SetHeatMap();

			return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
		}

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            this.SetToDefaultValues();
			this.SetHeatMap();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool LoadFromProjectKVPs(System.Collections.Generic.Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Only the matrix is stored; the provider's state is not, so it is rebuilt after
            // loading.
            serializer.Serialize(() => this.DataPart, "AvE");

            if (isLoading)
            {
	            this.SetHeatMap();
            }
        }


        /// <summary>
        /// Indices are 1-based. NaN gives -1; other values map to -127..127, shifted to 0..254.
        /// Example: 0.8 gives (0.8-1)/0.25*127 = -101.6, truncated to -101, so 26; 1.0 gives 127.
        /// </summary>
        public int BackGroundIndex(int rowIndex, int columnIndex)
        {
	        var value = DataPart[rowIndex - 1, columnIndex - 1];

	        if (double.IsNaN(value))
		        return -1;

			if (value < .75)
				value = .75;
			else if (value > 1.25)
				value = 1.25;

			int index = _triangleHeatMapProvider.GetIndexInRange(value, 127);

			return index + 127;
        }

        public void SetHeatMap()
        {
	        var distinctSeries = new List<double>();

			for (int row = 0; row < DataPart.GetLength(0); ++row)
			{
				for (int column = 0; column < DataPart.GetLength(1); ++column)
				{
					var value = DataPart[row, column];

					if (value < .75)
						value = .75;
					else if (value > 1.25)
						value = 1.25;

					if (!distinctSeries.Contains(value))
						distinctSeries.Add(value);
				}
			}

            // NaN passes the clamp unchanged and is filtered out here, so the provider only sees
            // clamped finite values.
            var vectorized = distinctSeries.Where(v => !double.IsInfinity(v) && !double.IsNaN(v));
			_triangleHeatMapProvider.Initialize(vectorized);
		}

        public override string GetDataFormat()
        {
            return "N";
        }

		protected override string InternalTitle =>
	        string.Format("ODP Bootstrap Actual vs Expected – {0}", GetSourceName(false));
	}

	public struct OdpBootstrapHeatMapProvider
	{
		double min;
		double max;
		double med;

		/// <summary>
		/// The bounds are always set to 0.75, 1 and 1.25, whatever series is passed.
		/// </summary>
		public void Initialize(IEnumerable<double> series)
		{
			var distinct = series
				.Where(v => !DoubleUtils.AboutEqual(v, 0) && !Double.IsNaN(v))
				.Select(v => v < .75 ? .75 : v)
				.Select(v => v > 1.25 ? 1.25 : v)
				.Distinct()
				.ToArray();

			Array.Sort(distinct);

			min = .75;
			max = 1.25;
			med = 1;
		}

		/// <summary>
		/// Each side of med is scaled by its own half-range and truncated toward zero; e.g. steps
		/// 127 and 1.125 give 0.125/0.25*127 = 63.5, so 63. Values about equal to a bound return
		/// exactly ±steps.
		/// </summary>
		public int GetIndexInRange(double value, int steps)
		{
			if (double.IsNaN(value))
				return -1;

			if (value < min || DoubleUtils.AboutEqual(value, min))
				return -steps;

			if (DoubleUtils.AboutEqual(value, med))
				return 0;

			if (value > max || DoubleUtils.AboutEqual(value, max))
				return steps;

			if (value < min)
				value = min;

			if (value > max)
				value = max;

			if (value >= med)
				return (int)(((value - med) / (max - med)) * steps);

			return (int)(((value - med) / (med - min)) * steps);
		}
	}
}
