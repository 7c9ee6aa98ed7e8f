/*
 * Holds the fitted incremental paid-loss grid for one segment, read from keyed string results and
 * stored under PaidGlmFitted. Resetting, clearing and resizing keep it sized to exposure by
 * development periods, with NaN in empty cells.
 */
using System;
using System.Collections.Generic;
using SyvaLio;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class GlmFittedIncrementalsTriangle : Triangle
    {
        /// <summary>
        /// Overridden as an auto-property, so this class keeps the grid in its own backing field.
        /// </summary>
        public override double[,] DataPart { get; set; }

        public GlmFittedIncrementalsTriangle() { }

        public GlmFittedIncrementalsTriangle(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            SetToDefaultValues();
        }

        protected override eDataObjectType _ExportID {
            get
            {
                return eDataObjectType.Glm_Fitted_Incrementals;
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
        private string _dataPart = string.Empty;

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // If the prefixed key is missing, the current grid stays; the base load still runs and
            // supplies the result.
            var DP_KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "PaidGlmFitted", true, true, true);
            if (KVPInfo.ContainsKey(DP_KeyName))
            {
                string strDP = KVPInfo[DP_KeyName];
                DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(strDP);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // Cells added by the resize are NaN; this grid is resized before the base class.
            DataPart = CalsavexReDimensioning.N_ReDim(DataPart, NumberExposures, NumberDevelopmentPeriods, double.NaN, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Clearing reuses the default reset.
            SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project values share the keys and parsing used for service results.
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Only the grid is stored.
            serializer.Serialize(() => DataPart, "PaidGlmFitted");
        }

        public override string GetDataFormat()
        {
            return "N";
        }

        override protected string InternalTitle { get { return "GLM Fitted Incremental Triangle – Paid Loss"; } }
    }
}
