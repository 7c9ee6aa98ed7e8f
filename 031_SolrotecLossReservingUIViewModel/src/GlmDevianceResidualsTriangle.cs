/*
 * Holds a matrix of GLM standardized deviance residuals for paid losses as the triangle's
 * DataPart. The matrix is reset to NaN defaults sized from the project's exposure and development
 * period counts, and filled from a results dictionary keyed by the segment prefix. Resizing pads
 * it with NaN, and it is saved under a fixed serializer name. Project loading reuses the results
 * path, so both read the same key.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using SyvaLio;
    using Belnevan.Client.Common;

    public class GlmDevianceResidualsTriangle : Triangle
    {
        public GlmDevianceResidualsTriangle()
        { }
        public GlmDevianceResidualsTriangle(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            // Fills DataPart right after the base constructor has run, so a new instance starts
            // from the NaN defaults whenever a project structure exists.
            SetToDefaultValues();
        }

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Glm_Deviance_Residuals; }
        }
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            // Without a project structure there are no dimensions to size by, so DataPart keeps
            // whatever the base reset left.
            if (ObjectManager.ProjectStructure != null)
            {
                DataPart = NovusTypeConversions.MatrixSetToDefaultValues(
                    double.NaN,
                    ObjectManager.ProjectStructure.NumExpPeriods,
                    ObjectManager.ProjectStructure.NumDevPeriods);
            }
        }
        public override bool LoadFromMatlabResults(Dictionary<String, String> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var Key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "PaidGlmHSPResiduals", true, true, true);
            // A missing key leaves the current DataPart untouched; the base load still runs either
            // way.
            if (KVPInfo.ContainsKey(Key))
            {
                var StringTriangle = KVPInfo[Key];
                this.DataPart = StringTriangle.DoubleMatrixFromString();
            }
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // NaN is the fill value for new cells. rowOffset is passed to both the matrix resize
            // and the base resize.
            this.DataPart = DataPart.N_ReDim<double>(NumberExposures, NumberDevelopmentPeriods, double.NaN,rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments,rowOffset);
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Returns to the default NaN matrix first, then lets the base remove its own service
            // data.
            SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool LoadFromProjectKVPs(Dictionary<String, String> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project key-value pairs use the same key and parsing as results loading.
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // The same name is used for saving and loading; the lambda names the DataPart member
            // to read or write.
            serializer.Serialize(() => DataPart, "PaidGlmHSPResiduals");
        }

        protected override string InternalTitle
        {
            get
            {
                return "GLM Standardized Deviance Residuals – Paid Loss";
            }
        }
    }
}
