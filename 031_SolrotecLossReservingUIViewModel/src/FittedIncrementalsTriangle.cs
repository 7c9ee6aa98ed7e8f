/*
 * Holds one double matrix, exposure periods by development periods, titled as ODP Bootstrap fitted
 * incrementals, and moves it between the UI model and text key/value dictionaries. Every write
 * goes through the DataPart setter, which reshapes the matrix with EnforceSymTriangleShapeRule
 * once a project structure exists. Export, results loading and project loading all use one key:
 * the segment prefix joined to the map name built from "PredIncTri". Serialization stores the
 * matrix under the same name, so all four paths read and write the same data.
 */
using Solrotec.LossReserving.UI.Common;
using System;
using System.Collections.Generic;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class FittedIncrementalsTriangle : Triangle
    {
        protected override string InternalTitle
        {
            get { return String.Format("ODP Bootstrap Fitted Incremental – {0}", GetSourceName(false)); }
        }

        /// <summary>
        /// Backing field; it is only assigned through DataPart, so the shape rule always runs, and
        /// it is passed by ref so the rule can replace the array.
        /// </summary>
        private double[,] _dataPart;
        public override double[,] DataPart
        {
            get { return _dataPart; }
            set
            {
                _dataPart = value;
                // Before a project structure exists, the matrix is stored exactly as given, with
                // no shape enforcement.
                if (ObjectManager.ProjectStructure != null)
                    EnforceSymTriangleShapeRule(ref _dataPart, DataInputMask);
            }
        }

        /// <summary>
        /// Leaves _dataPart null; it must be set through DataPart before AddToMatlabInput, which
        /// reads its dimensions.
        /// </summary>
        public FittedIncrementalsTriangle() { }
        /// <summary>
        /// The base constructor runs first, then SetToDefaultValues allocates a zero matrix sized
        /// to the project.
        /// </summary>
        public FittedIncrementalsTriangle(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction) { SetToDefaultValues();  }

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Only the Paid and Incd table kinds map to an export type; any other kind yields
                // Not_Set.
                var MethodObjChainEnum = this.GetTableTypeExEnum();
                if (MethodObjChainEnum == TableExtension.eMethodTableTypesEx.Paid) return eDataObjectType.Paid_Loss_FittedIncrementalsTriangle;
                if (MethodObjChainEnum == TableExtension.eMethodTableTypesEx.Incd) return eDataObjectType.Incd_Loss_FittedIncrementalsTriangle;
                return eDataObjectType.Not_Set;
            }
        }
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            if (ObjectManager.ProjectStructure != null)
            {
                // With 10 exposure and 12 development periods this gives a 10×12 zero matrix, then
                // the setter applies the shape rule.
                DataPart = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(ObjectManager.ProjectStructure.NumExpPeriods, ObjectManager.ProjectStructure.NumDevPeriods, 0.0);
            }
        }

        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var Key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "PredIncTri", true, true, true);
            // Works on a copy so that the row-0 override below changes only the exported string,
            // not the stored matrix.
            double[,] dataCopy = new double[_dataPart.GetLength(0), _dataPart.GetLength(1)];

            for (var row = 0; row < _dataPart.GetLength(0); row++)
            {
                for (var col = 0; col < _dataPart.GetLength(1); col++)
                {
                    dataCopy[row, col] = _dataPart[row, col];
                }
            }

			// With a 3-column matrix, the exported row 0 becomes [1, 1, 1] whatever was stored.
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
            var Key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "PredIncTri", true, true, true);
            // A missing key leaves the current matrix untouched, and the base load still runs.
            if (KVPInfo.ContainsKey(Key))
                 DataPart = KVPInfo[Key].DoubleMatrixFromString();

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // Goes through the setter so the resized matrix, padded with 0.0, is reshaped to the
            // triangle rule again.
            DataPart = SyvaLio.CalsavexReDimensioning.N_ReDim<double>(_dataPart, NumberExposures, NumberDevelopmentPeriods, 0.0, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Resets the matrix to zeros before the base class clears its own service data.
            SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project data and model results share the same key, so one loader serves both.
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Only DataPart is persisted and the base Serialize is not called; the same lambda
            // handles both loading and saving.
            serializer.Serialize(() => DataPart, "PredIncTri");
        }
    }
}
