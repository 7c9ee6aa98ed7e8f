/*
 * Keeps a double matrix of ODP Bootstrap outlier flags per exposure and development period, and
 * turns it into an int flag grid for callers. The DataPart setter applies
 * EnforceSymTriangleShapeRule when a project structure exists, and a segment-aware constructor
 * starts it as zeros. Export writes a string form of the matrix under a key from the segment
 * prefix and the "Outliers" map name built with an underscore separator; results and project
 * loading read the same key. GetOutliersAsInt treats only cells equal to exactly 1 as flagged, and
 * both export and GetOutliersAsInt mark every cell of row 0 when the first exposure period holds
 * all prior data.
 */
using Solrotec.LossReserving.UI.Common;
using System;
using System.Collections.Generic;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class OutlierTable : Triangle, IOutlierTable
    {
        protected override string InternalTitle
        {
            get { return String.Format("ODP Bootstrap Outliers – {0}", GetSourceName(false)); }
        }

        /// <summary>
        /// Assigned only through DataPart so the shape rule always runs; it is passed by ref so the
        /// rule can swap the array.
        /// </summary>
        private double[,] _dataPart;

        public override double[,] DataPart
        {
            get { return _dataPart; }
            set
            {
                _dataPart = value;
                // With no project structure, no mask exists and the matrix is kept as assigned.
                if (ObjectManager.ProjectStructure != null)
                    EnforceSymTriangleShapeRule(ref _dataPart, DataInputMask);
            }
        }

        /// <summary>
        /// Leaves the matrix null; GetOutliersAsInt and AddToMatlabInput need DataPart set first.
        /// </summary>
        public OutlierTable() { }
        public OutlierTable(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction) { SetToDefaultValues(); }

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Only Paid and Incd tables have an outlier export type; other kinds give Not_Set.
                var MethodObjChainEnum = this.GetTableTypeExEnum();
                if (MethodObjChainEnum == TableExtension.eMethodTableTypesEx.Paid) return eDataObjectType.Paid_Loss_Outlier;
                if (MethodObjChainEnum == TableExtension.eMethodTableTypesEx.Incd) return eDataObjectType.Incd_Loss_Outlier;
                return eDataObjectType.Not_Set;
            }
        }
        
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            if (ObjectManager.ProjectStructure != null) {
                // A zero matrix means no cell is flagged, because GetOutliersAsInt marks only
                // cells equal to 1.
                DataPart = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(ObjectManager.ProjectStructure.NumExpPeriods, ObjectManager.ProjectStructure.NumDevPeriods, 0.0);
            }
        }

        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Unlike the residual and fitted tables, the map name here is built with an "_"
            // separator.
            var Key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("_", "Outliers", true, true, true);
            // The copy keeps the row-0 override below out of the stored flags.
            double[,] dataCopy = new double[_dataPart.GetLength(0), _dataPart.GetLength(1)];

            for (var row = 0; row < _dataPart.GetLength(0); row++)
            {
                for (var col = 0; col < _dataPart.GetLength(1); col++)
                {
                    dataCopy[row, col] = _dataPart[row, col];
                }
            }

            // With 4 development columns, the exported row 0 becomes [1, 1, 1, 1].
            if (ProjectSettings.IsFirstExpPerIncAllPrior)
            {
                for (var col = 0; col < dataCopy.GetLength(1); col++)
                    dataCopy[0, col] = 1.0;
            }

            var Value = SyvaLio.CalsavexMatlabFormatConversions.NN_ToMatrixString<double>(dataCopy);
            KVPInfo.AddOrUpdate(Key, Value);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);

        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var Key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("_", "Outliers", true, true, true);
            // If the key is missing, the existing flags are kept and only the base loads.
            if (KVPInfo.ContainsKey(Key))
                DataPart = KVPInfo[Key].DoubleMatrixFromString();
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // The setter reapplies the shape rule to the resized matrix, which uses 0.0 as its
            // fill value.
            DataPart = SyvaLio.CalsavexReDimensioning.N_ReDim<double>(_dataPart, NumberExposures, NumberDevelopmentPeriods, 0.0, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Does not reset DataPart, so the flags survive; only base data is removed.
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project data uses the same key as model results, so loading is shared.
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Gets the outliers as int.
        /// </summary>
        /// <returns>System.Int32[].</returns>
        public int[,] GetOutliersAsInt()
        {
            // Sizes come from the bounds, so a 6×6 matrix gives a 6×6 result.
            var numCols = DataPart.GetUpperBound(1) - DataPart.GetLowerBound(1) + 1;
            var numRows = DataPart.GetUpperBound(0) - DataPart.GetLowerBound(0) + 1;
            var outliersArray = new int[numRows, numCols];
            for (int col = 0; col < numCols; col++)
            {
                // Comparison is exact: 1.0 maps to 1, while 0.0, 0.9 or 2.0 map to 0.
                for (int row = 0; row < numRows; row++)
                    outliersArray[row, col] = (DataPart[row, col] == 1) ? 1 : 0;
            }
            // Row 0 is forced to 1 after the conversion, so it overrides whatever the matrix held
            // there.
            if (ProjectSettings.IsFirstExpPerIncAllPrior)
            {
                for (var col = 0; col < outliersArray.GetLength(1); col++)
                    outliersArray[0, col] = 1;
            }
            return outliersArray;
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Only the matrix is persisted, under the "Outliers" label.
            serializer.Serialize(() => DataPart, "Outliers");
        }

        public override string GetDataFormat()
        {
            // The standard .NET "N0" format shows the flags as whole numbers without decimals.
            return "N0";
        }
    }
}
