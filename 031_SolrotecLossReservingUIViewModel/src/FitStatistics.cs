/*
 * Holds a table of ODP bootstrap goodness-of-fit diagnostics: eighteen stored values plus editable
 * copies of the degrees of freedom and scale parameter. Values arrive from a string dictionary of
 * results through LoadFromMatlabResults and are saved and restored through Serialize.
 * SetToDefaultValues sets them to NaN and is called by both the segment constructor and
 * RemoveServiceProvidedData. Every load path copies PaidDoF and PaidScaleParameter into their
 * editable counterparts. The export type depends on whether the table is of the paid or incurred
 * kind.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.ReservePro.Services;
using SyvaLio;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class FitStatistics : Table
    {
        public override string TopLeftCorner => "Diagnostic";
        public string TopMiddleCorner => "Before Hetero";
        public string TopRightCorner => "After Hetero";

        /// <summary>
        /// Builds a new array of ten row labels on every access.
        /// </summary>
        public string[] RowHdrPart => new List<string>()
        {
            "N",
            "P Value",
            "R-Squared",
            "Mu",
            "Sigma",
            "AIC",
            "BIC",
            "Residual Sum Squared Error",
            "Degrees of Freedom",
            "Scale Parameter"
        }.ToArray();

        #region Fit Statistics
        public double PaidNormDataPriorN { get; set; }
        public double PaidNormDataPriorPValue { get; set; }
        public double PaidNormDataPriorRSqr { get; set; }
        public double PaidPriorMu { get; set; }
        public double PaidPriorSigma { get; set; }
        public double PaidAICPrior { get; set; }
        public double PaidBICPrior { get; set; }
        public double PaidPriorRSS { get; set; }
        public double PaidNormDataAfterN { get; set; }
        public double PaidNormDataAfterPValue { get; set; }
        public double PaidNormDataAfterRSqr { get; set; }
        public double PaidAfterMu { get; set; }
        public double PaidAfterSigma { get; set; }
        public double PaidAICAfter { get; set; }
        public double PaidBICAfter { get; set; }
        public double PaidAfterRSS { get; set; }
        public double PaidDoF { get; set; }
        public double PaidDoF2 { get; set; }
        public double PaidScaleParameter { get; set; }
        public double PaidScaleParameter2 { get; set; }

        #endregion

        /// <summary>
        /// Leaves every statistic at 0 rather than NaN, since only the segment constructor calls
        /// SetToDefaultValues.
        /// </summary>
        public FitStatistics()
        { }


        public FitStatistics(Segment theMyLOB, System.Action<Table> initAction) : base(theMyLOB, initAction) 
        {
            SetToDefaultValues();
        }

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Paid and incurred table types map to their own export types; any other type
                // yields Not_Set.
                switch (this.GetTableTypeExEnum())
                {
                    case TableExtension.eMethodTableTypesEx.Paid: return eDataObjectType.Paid_Loss_FitStatistics;
                    case TableExtension.eMethodTableTypesEx.Incd: return eDataObjectType.Incd_Loss_FitStatistics;
                    default: return eDataObjectType.Not_Set;
                }
            }
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Writes the 18 stored statistics in the same order as SetDataPart indexes 0 to 17;
            // the editable copies PaidDoF2 and PaidScaleParameter2 are not stored.
            serializer.Serialize(() => PaidNormDataPriorN, "");
            serializer.Serialize(() => PaidNormDataPriorPValue, "");
            serializer.Serialize(() => PaidNormDataPriorRSqr, "");
            serializer.Serialize(() => PaidPriorMu, "");
            serializer.Serialize(() => PaidPriorSigma, "");
            serializer.Serialize(() => PaidAICPrior, "");
            serializer.Serialize(() => PaidBICPrior, "");
            serializer.Serialize(() => PaidPriorRSS, "");
            serializer.Serialize(() => PaidNormDataAfterN, "");
            serializer.Serialize(() => PaidNormDataAfterPValue, "");
            serializer.Serialize(() => PaidNormDataAfterRSqr, "");
            serializer.Serialize(() => PaidAfterMu, "");
            serializer.Serialize(() => PaidAfterSigma, "");
            serializer.Serialize(() => PaidAICAfter, "");
            serializer.Serialize(() => PaidBICAfter, "");
            serializer.Serialize(() => PaidAfterRSS, "");
            serializer.Serialize(() => PaidDoF, "");
            serializer.Serialize(() => PaidScaleParameter, "");

            // Set editable values
            if (isLoading)
            {
                // On load the editable copies are rebuilt from the stored values, so any edit made
                // to them before saving is not restored.
                this.PaidDoF2 = this.PaidDoF;
                this.PaidScaleParameter2 = this.PaidScaleParameter;
            }
        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            double result = 0;
            // Looks up the segment-prefixed mapped key for tagName and, when present, parses it
            // into the shared result variable; callers read result right after a true return,
            // because the next call overwrites it.
            bool GetScalarResult(string tagName)
            {
                var k = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", tagName);
                if (KVPInfo.TryGetValue(k, out var v))
                {
                    result = v.StringToDouble();
                    return true;
                }
                return false;
            }

            // A missing key leaves that property unchanged, so a partial result set keeps earlier
            // values for the absent statistics.
            if (GetScalarResult("NormDataPriorN"))
                PaidNormDataPriorN = result;
            if (GetScalarResult("NormDataPriorPValue"))
                PaidNormDataPriorPValue = result;
            if (GetScalarResult("NormDataPriorRSqr"))
                PaidNormDataPriorRSqr = result;
            if (GetScalarResult("PriorMu"))
                PaidPriorMu = result;
            if (GetScalarResult("PriorSigma"))
                PaidPriorSigma = result;
            if (GetScalarResult("AicPrior"))
                PaidAICPrior = result;
            if (GetScalarResult("BicPrior"))
                PaidBICPrior = result;
            if (GetScalarResult("PriorRSS"))
                PaidPriorRSS = result;
            if (GetScalarResult("NormDataAfterN"))
                PaidNormDataAfterN = result;
            if (GetScalarResult("NormDataAfterPValue"))
                PaidNormDataAfterPValue = result;
            if (GetScalarResult("NormDataAfterRSqr"))
                PaidNormDataAfterRSqr = result;
            if (GetScalarResult("AfterMu"))
                PaidAfterMu = result;
            if (GetScalarResult("AfterSigma"))
                PaidAfterSigma = result;
            if (GetScalarResult("AicAfter"))
                PaidAICAfter = result;
            if (GetScalarResult("BicAfter"))
                PaidBICAfter = result;
            if (GetScalarResult("AfterRSS"))
                PaidAfterRSS = result;
            if (GetScalarResult("DoF"))
                PaidDoF = result;
            if (GetScalarResult("ScaleParameter"))
                PaidScaleParameter = result;

            // Set editable values
            this.PaidDoF2 = this.PaidDoF;
            // This runs on every load, so a user edit to PaidDoF2 or PaidScaleParameter2 is
            // overwritten even when the DoF and ScaleParameter keys are absent.
            this.PaidScaleParameter2 = this.PaidScaleParameter;

            // The base class gets the same dictionary and segment index after the statistics are
            // filled, and its return value becomes this method's result.
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Expects at least 18 entries in the fixed property order; a shorter array throws
        /// IndexOutOfRangeException partway, after the earlier properties have already been set.
        /// </summary>
        private void SetDataPart(double[] dataPart)
        {
            PaidNormDataPriorN = dataPart[0];
            PaidNormDataPriorPValue = dataPart[1];
            PaidNormDataPriorRSqr = dataPart[2];
            PaidPriorMu = dataPart[3];
            PaidPriorSigma = dataPart[4];
            PaidAICPrior = dataPart[5];
            PaidBICPrior = dataPart[6];
            PaidPriorRSS = dataPart[7];
            PaidNormDataAfterN = dataPart[8];
            PaidNormDataAfterPValue = dataPart[9];
            PaidNormDataAfterRSqr = dataPart[10];
            PaidAfterMu = dataPart[11];
            PaidAfterSigma = dataPart[12];
            PaidAICAfter = dataPart[13];
            PaidBICAfter = dataPart[14];
            PaidAfterRSS = dataPart[15];
            PaidDoF = dataPart[16];
            PaidScaleParameter = dataPart[17];

            // Set editable values
            this.PaidDoF2 = this.PaidDoF;
            this.PaidScaleParameter2 = this.PaidScaleParameter;
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Clears this table's statistics to NaN, then lets the base class remove its own
            // service-provided data.
            SetToDefaultValues();

            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override void SetToDefaultValues()
        {
            // Base defaults are applied first; then all 18 statistics and both editable copies
            // become NaN through SetDataPart.
            base.SetToDefaultValues();
            double[] defaultValues = new double[]{
                double.NaN, double.NaN, double.NaN, double.NaN, double.NaN,
                double.NaN, double.NaN, double.NaN, double.NaN, double.NaN,
                double.NaN, double.NaN, double.NaN, double.NaN, double.NaN,
                double.NaN, double.NaN, double.NaN
            };
            this.SetDataPart(defaultValues);
        }

        protected override string InternalTitle
        {
            get => $"ODP Bootstrap Goodness-of-fit Metrics – {GetSourceName()}";
        }
    }
}
