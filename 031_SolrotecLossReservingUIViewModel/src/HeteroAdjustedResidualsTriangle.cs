/*
 * Stores one double matrix of ODP Bootstrap residuals after heteroscedasticity adjustment, one row
 * per exposure period and one column per development period. Assigning DataPart applies
 * EnforceSymTriangleShapeRule whenever ObjectManager.ProjectStructure is present, and construction
 * with a segment fills it with zeros. AddToMatlabInput writes a string form of the matrix under
 * the segment-prefixed "HSPResiduals" map name. LoadFromMatlabResults and LoadFromProjectKVPs read
 * it back from that same key, and Serialize persists it under the same label.
 */
using Solrotec.LossReserving.UI.Common;
using System;
using System.Collections.Generic;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class HeteroAdjustedResidualsTriangle : Triangle
    {
        protected override string InternalTitle
        {
            get { return String.Format("ODP Bootstrap Residuals After Heteroscedasticity Adjustment – {0}", GetSourceName(false)); }
        }

        /// <summary>
        /// Written only through the DataPart setter; read directly by AddToMatlabInput and Resize.
        /// </summary>
        private double[,] _dataPart;
        public override double[,] DataPart
        {
            get { return _dataPart; }
            set
            {
                _dataPart = value;
                // Without a project structure there is no mask to apply, so the value is kept as
                // assigned.
                if (ObjectManager.ProjectStructure != null)
                    EnforceSymTriangleShapeRule(ref _dataPart, DataInputMask);
            }
        }

        /// <summary>
        /// No default matrix here; _dataPart stays null until something assigns DataPart.
        /// </summary>
        public HeteroAdjustedResidualsTriangle() { }
        /// <summary>
        /// Calls SetToDefaultValues after base initialisation so the matrix matches the project's
        /// dimensions from the start.
        /// </summary>
        public HeteroAdjustedResidualsTriangle(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction) { SetToDefaultValues();  }

        protected override eDataObjectType _ExportID
        {
            get
            {
                // The export type follows the table's Paid or Incd kind; other kinds fall through
                // to Not_Set.
                var MethodObjChainEnum = this.GetTableTypeExEnum();
                if (MethodObjChainEnum == TableExtension.eMethodTableTypesEx.Paid) return eDataObjectType.Paid_Loss_HeteroAdjustedResidualsTriangle;
                if (MethodObjChainEnum == TableExtension.eMethodTableTypesEx.Incd) return eDataObjectType.Incd_Loss_HeteroAdjustedResidualsTriangle;
                return eDataObjectType.Not_Set;
            }
        }
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            if (ObjectManager.ProjectStructure != null)
            {
                // A project with 5 exposure and 5 development periods yields a 5×5 matrix of 0.0
                // before masking.
                DataPart = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(ObjectManager.ProjectStructure.NumExpPeriods, ObjectManager.ProjectStructure.NumDevPeriods, 0.0);
            }
        }

        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var Key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "HSPResiduals", true, true, true);
            // An element-wise copy, so forcing row 0 to 1.0 does not alter the residuals kept in
            // memory.
            double[,] dataCopy = new double[_dataPart.GetLength(0), _dataPart.GetLength(1)];

            for (var row = 0; row < _dataPart.GetLength(0); row++)
            {
                for (var col = 0; col < _dataPart.GetLength(1); col++)
                {
                    dataCopy[row, col] = _dataPart[row, col];
                }
            }

			// When the first exposure period holds all prior increments, every cell of exported
			// row 0 is sent as 1.0.
			if (ProjectSettings.IsFirstExpPerIncAllPrior)
            {
                for (var col = 0; col < dataCopy.GetLength(1); col++)
                    dataCopy[0, col] = 1.0;
            }

            var Value = SyvaLio.CalsavexMatlabFormatConversions.NN_ToMatrixString<double>(dataCopy);
            // AddOrUpdate replaces any earlier value under this key, so repeated exports do not
            // clash; the base then adds its own entries.
            KVPInfo.AddOrUpdate(Key, Value);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var Key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "HSPResiduals", true, true, true);
            // If the results lack this key, the previous residuals remain and only the base class
            // loads.
            if (KVPInfo.ContainsKey(Key))
                 DataPart = KVPInfo[Key].DoubleMatrixFromString();

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // The result passes through the setter, so the masking rule is reapplied at the new
            // size, with 0.0 as the fill value.
            DataPart = SyvaLio.CalsavexReDimensioning.N_ReDim<double>(_dataPart, NumberExposures, NumberDevelopmentPeriods, 0.0, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Clears the residuals to zeros first, then lets the base remove its own
            // service-provided data.
            SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Reuses the results loader because project files store the matrix under the same key.
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Persists only the matrix, under the label matching its map name.
            serializer.Serialize(() => DataPart, "HSPResiduals");
        }
    }
}
